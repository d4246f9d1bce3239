// Stand-in for the controller API's event log: the simulated controller's event-log messages
// (from simulation.txt and Simulation.WriteEventLogMessage), grouped in categories by their
// category id; MessageWritten is raised when a message is written.

using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Controllers.EventLogDomain
{
    /// <summary>Kind of event-log message.</summary>
    public enum EventLogEntryType
    {
        /// <summary>Information.</summary>
        Information,
        /// <summary>Warning.</summary>
        Warning,
        /// <summary>Error.</summary>
        Error,
    }

    /// <summary>Handler of EventLog.MessageWritten.</summary>
    public delegate void MessageWrittenEventHandler(object sender, MessageWrittenEventArgs e);

    /// <summary>Arguments of EventLog.MessageWritten.</summary>
    public class MessageWrittenEventArgs : EventArgs
    {
        internal MessageWrittenEventArgs(EventLogMessage message)
        {
            Message = message;
        }

        /// <summary>The message written.</summary>
        public EventLogMessage Message { get; private set; }
    }

    /// <summary>An event-log message.</summary>
    public class EventLogMessage
    {
        /// <summary>The message as the controller's messaging layer holds it (with its arguments).</summary>
        private readonly DclMessage _dclMessage;

        internal EventLogMessage(int categoryId, int number, EventLogEntryType type, string title, string body, object[] arguments)
        {
            CategoryId = categoryId;
            Number = number;
            Type = type;
            Title = title ?? string.Empty;
            Body = body ?? string.Empty;
            _dclMessage = new DclMessage(arguments ?? new object[0]);
        }

        /// <summary>Category (domain) number.</summary>
        public int CategoryId { get; private set; }

        /// <summary>Message number within the category.</summary>
        public int Number { get; private set; }

        /// <summary>Kind of message.</summary>
        public EventLogEntryType Type { get; private set; }

        /// <summary>Title.</summary>
        public string Title { get; private set; }

        /// <summary>Body (XML with Description, Consequences, Causes, Actions).</summary>
        public string Body { get; private set; }
    }

    /// <summary>The messaging layer's form of a message: its arguments.</summary>
    internal sealed class DclMessage
    {
        private readonly object[] _arguments;

        internal DclMessage(object[] arguments)
        {
            _arguments = arguments;
        }
    }

    /// <summary>An event-log category and its messages.</summary>
    public class EventLogCategory
    {
        internal EventLogCategory(int id, EventLogMessage[] messages)
        {
            Id = id;
            Messages = messages;
        }

        /// <summary>Category id.</summary>
        public int Id { get; private set; }

        /// <summary>Messages of the category, oldest first.</summary>
        public EventLogMessage[] Messages { get; private set; }
    }

    /// <summary>The event log of the controller.</summary>
    public class EventLog
    {
        private readonly SimState _state;
        private MessageWrittenEventHandler _written;

        internal EventLog(SimState state)
        {
            _state = state;
        }

        /// <summary>Raised when a message is written.</summary>
        public event MessageWrittenEventHandler MessageWritten
        {
            add { lock (SimState.Sync) { _written += value; } }
            remove { lock (SimState.Sync) { _written -= value; } }
        }

        internal void OnMessageWritten(EventLogMessage message)
        {
            MessageWrittenEventHandler handler = _written;
            if (handler != null)
            {
                handler(this, new MessageWrittenEventArgs(message));
            }
        }

        /// <summary>The category with that id (empty when it holds no messages).</summary>
        public EventLogCategory GetCategory(int categoryId)
        {
            lock (SimState.Sync)
            {
                return new EventLogCategory(categoryId, _state.Messages.FindAll(m => m.CategoryId == categoryId).ToArray());
            }
        }

        /// <summary>The categories that hold messages, by id.</summary>
        public EventLogCategory[] GetCategories()
        {
            SortedSet<int> ids = new SortedSet<int>();
            lock (SimState.Sync)
            {
                _state.Messages.ForEach(m => ids.Add(m.CategoryId));
            }
            List<EventLogCategory> list = new List<EventLogCategory>();
            foreach (int id in ids)
            {
                list.Add(GetCategory(id));
            }
            return list.ToArray();
        }
    }
}
