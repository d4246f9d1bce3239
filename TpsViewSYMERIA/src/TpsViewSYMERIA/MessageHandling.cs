/*
 * Keeps a 20-slot copy of the robot program's operator message array and picks which message to
 * show, raising MessageChanged for the pendant screen. Initialize binds the controller and the
 * RAPID data. Activate subscribes to value changes of that data and to controller system-failure
 * log entries, and each change rereads the array and selects a message again. Deactivate and then
 * Dispose undo this in turn. Selection scans from the slot after the current one, so messages of
 * the top severity take turns, and a thread-pool timer drives this when more than one message is
 * present. A pendant-raised info message or a system failure overrides the rotation until it is
 * cleared, and hidden message numbers are never announced.
 */
using System;
using String = System.String;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading;

using DRAVEVIO.Robotics.Controllers.EventLogDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Helper;
using static DRAVEVIO.Robotics.Helper.Declaration;
using DRAVEVIO.Robotics.Tps.Resources;
using System.Collections.ObjectModel;
using System.Globalization;

namespace TpsViewSYMERIA
{
    /// <summary>
    /// Carries a menu text string to event handlers; the constructor goes through the public
    /// setter, so the value can still be changed afterwards.
    /// </summary>
    internal class MenuTextChangedEventArgs : EventArgs
    {
        #region Data Members
        private string menuText;
        #endregion

        #region Properties
        // -------------------------------------------------------------------------------------
        // MenuText
        // -------------------------------------------------------------------------------------
        public string MenuText
        {
            get { return this.menuText; }
            set { this.menuText = value; }
        }
        #endregion

        #region Constructor
        // -------------------------------------------------------------------------------------
        // constructor
        // -------------------------------------------------------------------------------------
        public MenuTextChangedEventArgs(string menuText)
        {
            this.MenuText = menuText;
        }
        #endregion
    }

    /// <summary>
    /// All state is static, so there is one message view per process; Initialize must run before
    /// the rest, since several members quietly skip their work while the fields are still null.
    /// </summary>
    internal static class MessageHandling
    {
        #region Data Members
        /// <summary>
        /// Backing delegate for MessageChanged; ShowNextMessage reads it directly and skips
        /// selection entirely when nobody is subscribed.
        /// </summary>
        private static EventHandler<MessageChangedEventArgs> messageChanged;

        internal static event EventHandler<MessageChangedEventArgs> MessageChanged
        {
            // Synchronized on a static accessor locks on the type, so concurrent subscribe and
            // unsubscribe calls cannot lose a delegate from the combined list.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { messageChanged += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { messageChanged -= value; }
        }

        //-------------------------------------------------------------
        // private static int Constants
        //-------------------------------------------------------------
        internal const int SystemErrorIndex = 21; // reserved for system failure messages

        //-------------------------------------------------------------
        // private static variables
        //-------------------------------------------------------------
        private static int _iActiveMessage;
        /// <summary>
        /// Gate for all display: while false, ShowNextMessage returns at once and
        /// MessageClearRequest sends an empty message instead.
        /// </summary>
        private static bool _bShowMessages;
        /// <summary>
        /// Set after the first malformed record is logged so later rereads do not flood the log;
        /// only Initialize resets it.
        /// </summary>
        private static bool _bArgOutOfRangeException;
        /// <summary>
        /// Message numbers the operator chose to hide; null before Initialize and after Dispose,
        /// and then nothing counts as hidden.
        /// </summary>
        private static Collection<int> _liSupressedMsgNo;

        private static DravevioController _dravevioCtrl;
        /// <summary>
        /// Number of slots with a non-empty header from the last read; 0 makes ShowNextMessage
        /// clear the display, and more than 1 starts the rotation timer.
        /// </summary>
        private static int _iMessageCount;
        /// <summary>
        /// Slot i holds RAPID array element i + 1; the array also serves as the lock shared by
        /// timer callbacks, controller events and clear requests.
        /// </summary>
        private static IntMsgData[] _arrRapidMessages;
        private static RapidData _rpdMessages;
        /// <summary>
        /// Created only on demand and set to null on stop, so StartMessageTimer can tell whether
        /// one is running.
        /// </summary>
        private static Timer _timMessageTimer;

        private static IntMsgData activeMessage;
        /// <summary>
        /// Message raised by the pendant itself; while it is not Empty it takes priority and keeps
        /// ShowNextMessage from selecting a robot message.
        /// </summary>
        private static IntMsgData guiInfoMessage;
        #endregion

        #region Events
        // -------------------------------------------------------------------------------------
        // OnMessageChanged
        // -------------------------------------------------------------------------------------
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static void OnMessageChanged(MessageChangedEventArgs e)
        {
            // Copying the delegate first means a listener removed on another thread during the
            // loop cannot leave this call holding null.
            EventHandler<MessageChangedEventArgs> handler = messageChanged;

            if (handler != null)
            {
                // Each listener is called on its own so one that throws is logged and the rest
                // still run; the sender passed is always null.
                foreach (Delegate listener in handler.GetInvocationList())
                {
                    try
                    {
                        ((EventHandler<MessageChangedEventArgs>)listener)(null, e);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.HandleException("MessageHandling", "OnMessageChanged", ex);
                    }
                }
            }
        }
        #endregion

        #region Properties
        // -------------------------------------------------------------------------------------
        // ActiveMessage
        // -------------------------------------------------------------------------------------
        internal static IntMsgData ActiveMessage
        {
            get { return activeMessage; }
            private set { activeMessage = value; }
        }

        // -------------------------------------------------------------------------------------
        // GuiInfoMessage
        // -------------------------------------------------------------------------------------
        internal static IntMsgData GuiInfoMessage
        {
            get { return guiInfoMessage; }
            private set { guiInfoMessage = value; }
        }
        #endregion

        #region Public Methods
        // -------------------------------------------------------------------------------------
        // Dispose
        // -------------------------------------------------------------------------------------
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static void Dispose()
        {
            // Call Deactivate first, as this releases the list, timer and RAPID handle but does
            // not unsubscribe the handlers; afterwards ReadMessages returns early until Initialize
            // runs again.
            try
            {
                if (_liSupressedMsgNo != null)
                {
                    _liSupressedMsgNo.Clear();
                    _liSupressedMsgNo = null;
                }

                if (_timMessageTimer != null)
                {
                    _timMessageTimer.Dispose();
                    _timMessageTimer = null;
                }

                if (_rpdMessages != null)
                {
                    _rpdMessages.Dispose();
                    _rpdMessages = null;
                }

                _dravevioCtrl = null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException("MessageHandling", "Dispose", ex);
            }
        }

        // -------------------------------------------------------------------------------------
        // Initialize
        // -------------------------------------------------------------------------------------
        public static void Initialize()
        {
            // Resets all state, so display stays off until ShowMessages or ShowInfoMsg turns it
            // on; any failure is rethrown to the caller.
            try
            {
                _liSupressedMsgNo = new Collection<int>();

                // Empty rather than null, so comparisons against IntMsgData.Empty report nothing
                // pending from the start.
                ActiveMessage = IntMsgData.Empty;
                GuiInfoMessage = IntMsgData.Empty;

                _bShowMessages = false;
                _bArgOutOfRangeException = false;

                // -1 means no slot is active, so the first scan begins at slot 0.
                _iActiveMessage = -1;
                _iMessageCount = 0;

                _dravevioCtrl = DravevioController.GetInstance();

                // The handle is bound here, but its ValueChanged event is subscribed only in
                // Activate.
                _rpdMessages = _dravevioCtrl.GetRapidData(VariablePath.InfoMessages);

                // Twenty slots match the RAPID elements 1 to 20 that ReadMessages reads.
                _arrRapidMessages = new IntMsgData[20];
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException("MessageHandling", "MessageHandling", ex);
                throw;
            }
        }

        // -------------------------------------------------------------------------------------
        // SupressMessage
        // -------------------------------------------------------------------------------------
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static void SupressMessage(params int[] msgNo)
        {
            try
            {
                // Duplicates are skipped and all numbers are ignored before Initialize; no
                // MessageChanged is raised here, so a message already on screen stays until a
                // later selection or clear request.
                for (int i = 0; i < msgNo.Length; i++)
                {
                    if (_liSupressedMsgNo != null)
                        if (_liSupressedMsgNo.IndexOf(msgNo[i]) == -1)
                        {
                            _liSupressedMsgNo.Add(msgNo[i]);
                        }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException("MessageHandling", "SupressMsgNo", ex);
            }
        }

        // -------------------------------------------------------------------------------------
        // ClearSupressedMessages
        // -------------------------------------------------------------------------------------
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static void ClearSupressedMessages()
        {
            try
            {
                if (_liSupressedMsgNo != null)
                {
                    _liSupressedMsgNo.Clear();

                    // Re-announcing through MessageClearRequest lets a previously hidden active
                    // message appear straight away.
                    MessageClearRequest();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException("MessageHandling", "ClearSupressedMsgNo", ex);
            }
        }

        // -------------------------------------------------------------------------------------
        // ShowInfoMsg
        // -------------------------------------------------------------------------------------
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static void ShowInfoMsg(string text)
        {
            try
            {
                // Turns display on even if it was hidden, so a later clear request takes the
                // showing branch.
                _bShowMessages = true;
                GuiInfoMessage = new IntMsgData(text, MsgType.Gui);
                // 50 lies past the last slot, 19, so once the info message is cleared the next
                // scan goes 50 to 51, wraps and starts at slot 0.
                _iActiveMessage = 50;
                OnMessageChanged(new MessageChangedEventArgs(GuiInfoMessage));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException("MessageHandling", "ClearInfoMsg", ex);
            }
        }

        // -------------------------------------------------------------------------------------
        // ClearInfoMsg
        // -------------------------------------------------------------------------------------
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static void ClearInfoMsg()
        {
            try
            {
                // MessageClearRequest drops the GUI message and then re-sends or reselects the
                // robot message.
                MessageClearRequest();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException("MessageHandling", "ClearInfoMsg", ex);
            }
        }

        // -------------------------------------------------------------------------------------
        // ShowMessages
        // -------------------------------------------------------------------------------------
        public static void ShowMessages()
        {
            try
            {
                _bShowMessages = true;

                // Re-announcing makes listeners show the current or next message at once; the
                // array is not reread here.
                MessageClearRequest();
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException("MessageHandling", "ShowMessages", ex);
                throw;
            }
        }

        // -------------------------------------------------------------------------------------
        // HideMessages
        // -------------------------------------------------------------------------------------
        public static void HideMessages()
        {
            try
            {
                _bShowMessages = false;

                // With display off, MessageClearRequest sends an empty message so listeners hide
                // it; the timer keeps ticking, but its callback then does nothing.
                MessageClearRequest();
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException("MessageHandling", "HideMessages", ex);
                throw;
            }
        }
        #endregion

        #region Private Methods

        // -------------------------------------------------------------------------------------
        // ClearTaskMessage
        // -------------------------------------------------------------------------------------
        public static void ClearTaskMessage(IntMsgData msg)
        {
            // Handles the operator acknowledging a message. A system failure message has no RAPID
            // slot, so only the rotation moves on.
            try
            {
                if (msg.Message.TaskIndex == SystemErrorIndex)
                {
                    if (_bShowMessages) // valda meddelanden
                    {
                        ShowNextMessage(); // uppdatera visningen
                    }
                }
                else
                {
                    // Finds the first slot whose TaskIndex matches and stops there; only an exact
                    // match is emptied locally and in RAPID, while the button flag is written to
                    // the named task on any TaskIndex match.
                    lock (_arrRapidMessages)
                    {
                        for (int i = 0; i < _arrRapidMessages.Length; i++)
                        {
                            if (msg.Message.TaskIndex == _arrRapidMessages[i].Message.TaskIndex)
                            {
                                if (_arrRapidMessages[i].Equals(msg))
                                {
                                    _arrRapidMessages[i] = IntMsgData.Empty;

                                    // This calls the int overload with the slot number, which
                                    // writes RAPID element i + 1; it is not a recursive call.
                                    ClearTaskMessage(i);
                                }

                                if (string.IsNullOrEmpty(msg.TaskName) == false)
                                {
                                    // Signals the press to the robot task by writing 1; when
                                    // subscribed, the resulting change to the message array comes
                                    // back as a reread through _rpdMessages_ValueChanged.
                                    _dravevioCtrl.WriteRapidInt32Value(1, new RapidVariablePath(msg.TaskName, VariablePath.MsgBtnPressed));
                                }

                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.General, "MessageHandling:ClearTaskMessage", ex);
                ExceptionHandler.ReThrowException("MessageHandling", "ClearTaskMessage", ex);
                throw;
            }
        }

        // -------------------------------------------------------------------------------------
        // ClearTaskMessage
        // -------------------------------------------------------------------------------------
        public static void ClearTaskMessage(int taskIndex)
        {
            try
            {
                // Slot numbers outside 0 to 19 are ignored; RAPID arrays are 1-based, so slot 0
                // writes element 1 and slot 19 writes element 20.
                if (taskIndex >= 0 && taskIndex < _arrRapidMessages.Length)
                {
                    _dravevioCtrl.WriteUserDefArrayValue(taskIndex + 1, IntMsgData.Empty.ToRapidString(), VariablePath.InfoMessages);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException("MessageHandling", "ClearTaskMessage", ex);
                throw;
            }
        }

        // -------------------------------------------------------------------------------------
        // StartMessageTimer
        // -------------------------------------------------------------------------------------
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static void StartMessageTimer()
        {
            try
            {
                // Only one timer exists at a time, first ticking after 5 s and then every 10 s;
                // System.Threading.Timer calls back on a thread-pool thread, so MessageChanged can
                // be raised off the UI thread.
                if (_timMessageTimer == null)
                {
                    _timMessageTimer = new Timer(UpDateMessageTimer, null, 5000, 10000);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException("MessageHandling", "StartMessageTimer", ex);
            }
        }

        // -------------------------------------------------------------------------------------
        // StopMessageTimer
        // -------------------------------------------------------------------------------------
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static void StopMessageTimer()
        {
            try
            {
                if (_timMessageTimer != null)
                {
                    _timMessageTimer.Dispose();
                    // avoid triggering UpDateMessageTimer to show next message again
                    _timMessageTimer = null;
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException("MessageHandling", "StopMessageTimer", ex);
            }
        }

        // -------------------------------------------------------------------------------------
        // UpDateMessageTimer
        // -------------------------------------------------------------------------------------
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static void UpDateMessageTimer(object obj)
        {
            // Timer callback: only advances the rotation over the slots already read, without
            // rereading RAPID.
            try
            {
                if (_bShowMessages) // valda meddelanden
                {
                    ShowNextMessage(); // uppdatera visningen
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException("MessageHandling", "UpDateMessageTimer", ex);
            }
        }

        // -------------------------------------------------------------------------------------
        // UpdateGuiMessage
        // -------------------------------------------------------------------------------------
        public static void UpdateGuiMessage()
        {
            try
            {
                // Does nothing while display is off, so changes that arrive while hidden are read
                // only at a later call.
                if (_bShowMessages) // valda meddelanden
                {
                    ReadMessages(); // läs in meddelanden
                    ShowNextMessage(); // uppdatera visningen
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException("MessageHandling", "UpdateGuiMessage", ex);
                throw;
            }
        }

        // -------------------------------------------------------------------------------------
        // ReadMessages
        // -------------------------------------------------------------------------------------
        private static void ReadMessages()
        {
            try
            {
                // Stopping first makes the rotation restart after each reread, with the first tick
                // again 5 s later.
                StopMessageTimer();

                if (_arrRapidMessages == null || _rpdMessages == null)
                {
                    return;
                }

                // Recounted from scratch on every read.
                _iMessageCount = 0;

                lock (_arrRapidMessages)
                {
                    // The whole RAPID array is read once inside the lock, so ShowNextMessage never
                    // sees a mix of old and new slots.
                    ArrayData msgData = (ArrayData)_rpdMessages.Value;

                    // i runs from 1 to 20 because the RAPID array is 1-based; slot i - 1 receives
                    // element i.
                    for (int i = 1; i <= _arrRapidMessages.Length; i++)
                    {
                        try
                        {
                            _arrRapidMessages[(i - 1)] = new IntMsgData(i, (UserDefined)msgData[i]);

                            // Slots with an empty header count as free, and ShowNextMessage skips
                            // them.
                            if (string.IsNullOrEmpty(_arrRapidMessages[(i - 1)].Message.Header) == false)
                            {
                                _iMessageCount++;
                            }
                        }
                        catch (ArgumentOutOfRangeException ex)
                        {
                            // A record that the IntMsgData constructor rejects with
                            // ArgumentOutOfRangeException is emptied; only the first such case
                            // since Initialize is logged, with its element number.
                            if (!_bArgOutOfRangeException)
                            {
                                _bArgOutOfRangeException = true;

                                ErrLog.WriteToLog(ErrorCategory.Parameter, "MessageHandling.ReadMessages", string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_MSG_FORMAT_WRONG"), i), ex);
                            }

                            _arrRapidMessages[(i - 1)] = IntMsgData.Empty;
                        }
                    }
                }

                // aktivera timer
                if (_iMessageCount > 1)
                {
                    // With a single message there is nothing to rotate, so the timer stays
                    // stopped.
                    StartMessageTimer();
                }
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Controller, "MessageHandling.ReadMessages", ex);
                ExceptionHandler.ReThrowException("MessageHandling", "ReadMessages", ex);
                throw;
            }

        }

        // -------------------------------------------------------------------------------------
        // ShowNextMessage
        // -------------------------------------------------------------------------------------
        private static void ShowNextMessage()
        {
            // Picks the message to show: a pending GUI message blocks selection, a count of zero
            // clears the display, and otherwise the scan below picks by severity.
            if (_bShowMessages == false)
            {
                return;
            }

            // Kept so that MessageChanged is raised only when the selection actually changes.
            IntMsgData oldActiveMessage = ActiveMessage;

            try
            {
                if (_arrRapidMessages == null)
                {
                    return;
                }

                // prio gui meddelanden
                if (GuiInfoMessage.Equals(IntMsgData.Empty) == false)
                {
                    return;
                }

                // Without listeners the selection is not updated at all, so ActiveMessage can lag
                // until someone subscribes.
                if (messageChanged != null)
                {
                    int oldMsgIndex = _iActiveMessage;
                    int errorIndex = -1;
                    int warningIndex = -1;
                    int infoIndex = -1;

                    // The clearing event is raised only if something was active before, so
                    // repeated empty reads stay silent.
                    if (_iMessageCount == 0)
                    {
                        ActiveMessage = IntMsgData.Empty;
                        _iActiveMessage = -1;

                        if (oldMsgIndex > -1)
                        {
                            OnMessageChanged(new MessageChangedEventArgs());
                        }

                        return;
                    }

                    // hitta nästa meddelande att visa
                    lock (_arrRapidMessages)
                    {
                        int i, index;
                        // The scan starts one past the current slot and visits each slot once,
                        // wrapping any index outside 0 to 19 to 0; -1, 19 and 50 all lead to slot
                        // 0.
                        index = _iActiveMessage;

                        for (i = 0; i < _arrRapidMessages.Length; i++)
                        {
                            index++;
                            if (index < 0 || index > _arrRapidMessages.Length - 1)
                            {
                                index = 0;
                            }

                            if (string.IsNullOrEmpty(_arrRapidMessages[index].Message.Header))
                            {
                                continue;
                            }

                            MsgData msg = _arrRapidMessages[index].Message;

                            // The first slot of each severity in scan order is kept, so messages
                            // of equal severity take turns. For example, with slot 3 active and
                            // errors in slots 1 and 7, slot 7 is picked; the next call starts at
                            // 8, wraps, and picks 1.
                            switch (msg.MsgType)
                            {
                                case MsgType.Error:
                                    if (errorIndex == -1)
                                    {
                                        errorIndex = index;
                                    }
                                    break;
                                case MsgType.Warning:
                                    if (warningIndex == -1)
                                    {
                                        warningIndex = index;
                                    }
                                    break;
                                case MsgType.Info:
                                case MsgType.None:
                                    if (infoIndex == -1)
                                    {
                                        infoIndex = index;
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }

                        // Error outranks Warning, which outranks Info or None; Gui and any other
                        // type are never picked from the array.
                        if (errorIndex > -1)
                        {
                            _iActiveMessage = errorIndex;
                            ActiveMessage = _arrRapidMessages[errorIndex];
                        }
                        else if (warningIndex > -1)
                        {
                            _iActiveMessage = warningIndex;
                            ActiveMessage = _arrRapidMessages[warningIndex];
                        }
                        else if (infoIndex > -1)
                        {
                            _iActiveMessage = infoIndex;
                            ActiveMessage = _arrRapidMessages[infoIndex];
                        }
                        else
                        {
                            // Reached when no non-empty slot has a selectable type; the count
                            // alone does not rule this out, since ClearTaskMessage empties slots
                            // without lowering it.
                            _iActiveMessage = -1;
                            ActiveMessage = IntMsgData.Empty;

                            if (oldMsgIndex > -1)
                            {
                                OnMessageChanged(new MessageChangedEventArgs());
                            }

                            return;
                        }
                    }

                    // A hidden number is still stored as ActiveMessage, so the rotation moves past
                    // it, but listeners are not told and the screen keeps what it showed before.
                    if (IsMsgNoSupressed(ActiveMessage.Message.Number) == false)
                    {
                        if (oldActiveMessage.Equals(ActiveMessage) == false)
                        {
                            OnMessageChanged(new MessageChangedEventArgs(ActiveMessage));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException("MessageHandling", "ShowNextMessage", ex);
                throw;
            }
        }

        // -------------------------------------------------------------------------------------
        // MessageClearRequest
        // -------------------------------------------------------------------------------------
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static void MessageClearRequest()
        {
            try
            {
                // Dropping the GUI message first is what lets ShowNextMessage select robot
                // messages again.
                GuiInfoMessage = IntMsgData.Empty;

                if (_bShowMessages)
                {
                    // An active message that is not hidden is re-sent even if unchanged, so
                    // listeners redraw it; a hidden or missing one makes ShowNextMessage pick
                    // another.
                    if (ActiveMessage.Equals(IntMsgData.Empty) == false)
                    {
                        if (IsMsgNoSupressed(ActiveMessage.Message.Number) == false)
                        {
                            OnMessageChanged(new MessageChangedEventArgs(ActiveMessage));
                        }
                        else
                        {
                            ShowNextMessage();
                        }
                    }
                    else
                    {
                        ShowNextMessage();
                    }
                }
                else
                {
                    // Listeners receive an empty message with ShowMessage set to false and hide
                    // the display.
                    OnMessageChanged(new MessageChangedEventArgs(IntMsgData.Empty));
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException("MessageHandling", "MessageClearRequest", ex);
            }
        }

        // -------------------------------------------------------------------------------------
        // IsMsgNoSupressed
        // -------------------------------------------------------------------------------------
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static bool IsMsgNoSupressed(int msgNo)
        {
            try
            {
                // Linear search over the numbers added by SupressMessage; errors also yield false,
                // so a failure here shows the message rather than hiding it.
                if (_liSupressedMsgNo != null)
                    if (_liSupressedMsgNo.IndexOf(msgNo) > -1)
                    {
                        return true;
                    }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException("MessageHandling", "IsMsgNoSupressed", ex);
            }

            return false;
        }
        #endregion

        #region Controller Event Handlers
        // -------------------------------------------------------------------------------------
        // _dravevioCtrl_SystemFailMessageChanged
        // -------------------------------------------------------------------------------------
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static void _dravevioCtrl_SystemFailMessageChanged(object sender, MessageWrittenEventArgs e)
        {
            try
            {
                // Only log entries of category 11 with type Information become system failure
                // messages; all other entries are ignored.
                if (e.Message.CategoryId == 11 && e.Message.Type == EventLogEntryType.Information)
                {
                    IntMsgData sysFailMsg;

                    try
                    {
                        // ClearTaskMessage checks Message.TaskIndex against SystemErrorIndex to
                        // treat such a message as having no RAPID slot.
                        sysFailMsg = new IntMsgData(SystemErrorIndex, e.Message);

                        sysFailMsg.Buttons = MsgButton.OK;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.HandleException("MessageHandling", "_dravevioCtrl_SystemFailMessageChanged", ex);

                        // Fallback text built from the log entry, combining its category and
                        // number as CategoryId * 10000 + Number; for example, category 11 and
                        // number 42 give 110042.
                        sysFailMsg = new IntMsgData(String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ERR_ERRLOG"), e.Message.CategoryId * 10000 + e.Message.Number), MsgType.Warning);
                    }

                    // Replaces whatever was active, even while a GUI message is pending; 50 makes
                    // the next rotation start at slot 0.
                    ActiveMessage = sysFailMsg;
                    _iActiveMessage = 50;

                    if (_bShowMessages)
                    {
                        // Unlike the rotation, this is announced whether or not it differs from
                        // the previous message.
                        if (IsMsgNoSupressed(sysFailMsg.Message.Number) == false)
                        {
                            OnMessageChanged(new MessageChangedEventArgs(ActiveMessage));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException("MessageHandling", "_dravevioCtrl_SystemFailMessageChanged", ex);
            }
        }

        // -------------------------------------------------------------------------------------
        // _rpdMessages_ValueChanged
        // -------------------------------------------------------------------------------------
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static void _rpdMessages_ValueChanged(object sender, DataValueChangedEventArgs e)
        {
            try
            {
                // UpdateGuiMessage rethrows, so errors are caught and logged here instead of being
                // passed back into the controller's event dispatch.
                UpdateGuiMessage();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException("MessageHandling", "_rpdMessages_ValueChanged", ex);
            }
        }
        #endregion

        #region Activate/Deactivate Methods
        // -------------------------------------------------------------------------------------
        // Activate
        // -------------------------------------------------------------------------------------
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static void Activate()
        {
            try
            {
                // Each call adds another subscription, so every Activate must be paired with one
                // Deactivate.
                if (_dravevioCtrl != null)
                {
                    _dravevioCtrl.SystemFailMessageChanged += new EventHandler<MessageWrittenEventArgs>(_dravevioCtrl_SystemFailMessageChanged);
                }

                if (_rpdMessages != null)
                {
                    _rpdMessages.ValueChanged += new DataValueChangedEventHandler(_rpdMessages_ValueChanged);
                }

                // The initial read shows something only if ShowMessages or ShowInfoMsg has already
                // turned display on.
                if (_arrRapidMessages != null)
                {
                    // läs in Rapidtmeddelanden
                    UpdateGuiMessage();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException("MessageHandling", "Activate", ex);
            }
        }

        // -------------------------------------------------------------------------------------
        // Deactivate
        // -------------------------------------------------------------------------------------
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static void Deactivate()
        {
            try
            {
                // The timer stops first; the fresh delegates below still unsubscribe, because
                // delegates compare equal by target and method.
                StopMessageTimer();

                if (_dravevioCtrl != null)
                {
                    _dravevioCtrl.SystemFailMessageChanged -= new EventHandler<MessageWrittenEventArgs>(_dravevioCtrl_SystemFailMessageChanged);
                }

                if (_rpdMessages != null)
                {
                    _rpdMessages.ValueChanged -= new DataValueChangedEventHandler(_rpdMessages_ValueChanged);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException("MessageHandling", "Deactivate", ex);
            }
        }
        #endregion
    }

    /// <summary>
    /// Tells listeners what to show: the parameterless form means clear, and ShowMessage is true
    /// only for a non-empty header, so sending Empty also hides the display.
    /// </summary>
    internal class MessageChangedEventArgs : EventArgs
    {
        #region Data Members
        private IntMsgData msg;
        private bool show;
        #endregion

        #region Properties
        // -------------------------------------------------------------------------------------
        // Message
        // -------------------------------------------------------------------------------------
        public IntMsgData Message
        {
            get { return this.msg; }
            private set { this.msg = value; }
        }

        // -------------------------------------------------------------------------------------
        // ShowMessage
        // -------------------------------------------------------------------------------------
        public bool ShowMessage
        {
            get { return this.show; }
            private set { this.show = value; }
        }
        #endregion

        #region Constructor
        // -------------------------------------------------------------------------------------
        // constructor
        // -------------------------------------------------------------------------------------
        public MessageChangedEventArgs()
        {
            this.Message = IntMsgData.Empty;
            ShowMessage = false;
        }
        public MessageChangedEventArgs(IntMsgData msg)
        {
            this.Message = msg;
            ShowMessage = String.IsNullOrEmpty(msg.Message.Header) == false;
        }
        #endregion
    }
}
