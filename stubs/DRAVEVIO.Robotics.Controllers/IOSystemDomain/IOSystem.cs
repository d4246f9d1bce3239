// Stand-in for the controller API's I/O system: the simulated controller's signals (EIO
// EIO_SIGNAL: name, type, access, default), held in memory; writes, Invert and Pulse change them
// and raise Changed on every subscribed handle.

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading;
using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;

namespace DRAVEVIO.Robotics.Controllers.IOSystemDomain
{
    /// <summary>Kind of signal.</summary>
    public enum SignalType
    {
        /// <summary>DI.</summary>
        DigitalInput,
        /// <summary>DO.</summary>
        DigitalOutput,
        /// <summary>AI.</summary>
        AnalogInput,
        /// <summary>AO.</summary>
        AnalogOutput,
        /// <summary>GI.</summary>
        GroupInput,
        /// <summary>GO.</summary>
        GroupOutput,
    }

    /// <summary>Signal filter of IOSystem.GetSignals.</summary>
    [Flags]
    public enum IOFilterTypes
    {
        /// <summary>Digital inputs.</summary>
        DigitalInput = 0x1,
        /// <summary>Digital outputs.</summary>
        DigitalOutput = 0x2,
        /// <summary>Digital inputs and outputs.</summary>
        AnyDigital = DigitalInput | DigitalOutput,
        /// <summary>Analog signals.</summary>
        Analog = 0x4,
        /// <summary>Group signals.</summary>
        Group = 0x8,
        /// <summary>All signals.</summary>
        All = 0xF,
    }

    /// <summary>Handler of Signal.Changed.</summary>
    public delegate void SignalChangedEventHandler(object sender, SignalChangedEventArgs e);

    /// <summary>Arguments of Signal.Changed.</summary>
    public class SignalChangedEventArgs : EventArgs
    {
        internal SignalChangedEventArgs(SignalState state)
        {
            NewSignalState = state;
        }

        /// <summary>The signal's new state.</summary>
        public SignalState NewSignalState { get; private set; }
    }

    /// <summary>The state of a signal at a change.</summary>
    public class SignalState
    {
        internal SignalState(float value)
        {
            Value = value;
        }

        /// <summary>Value.</summary>
        public float Value { get; private set; }

        /// <summary>Value of a group signal.</summary>
        public uint GroupValue
        {
            get { return (uint)Math.Max(0f, Value); }
        }
    }

    /// <summary>A collection of signals.</summary>
    public class SignalCollection : Collection<Signal>
    {
    }

    /// <summary>The I/O system of the controller.</summary>
    public class IOSystem : IDisposable
    {
        private readonly SimState _state;

        internal IOSystem(SimState state)
        {
            _state = state;
        }

        /// <summary>The signal of that name (a DigitalSignal, AnalogSignal or GroupSignal), or null.</summary>
        public Signal GetSignal(string name)
        {
            SignalModel model = _state.FindSignal(name);
            return model == null ? null : Signal.Create(model);
        }

        /// <summary>The signals that pass the filter, in configuration order.</summary>
        public SignalCollection GetSignals(IOFilterTypes filter)
        {
            SignalCollection list = new SignalCollection();
            foreach (SignalModel model in _state.Signals)
            {
                IOFilterTypes kind = model.Type == SignalType.DigitalInput ? IOFilterTypes.DigitalInput
                    : model.Type == SignalType.DigitalOutput ? IOFilterTypes.DigitalOutput
                    : model.Type == SignalType.AnalogInput || model.Type == SignalType.AnalogOutput ? IOFilterTypes.Analog : IOFilterTypes.Group;
                if ((filter & kind) != 0)
                {
                    list.Add(Signal.Create(model));
                }
            }
            return list;
        }

        /// <summary>Nothing to release.</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>A signal as configured and its value.</summary>
    internal sealed class SignalModel
    {
        internal readonly string Name;
        internal readonly SignalType Type;
        internal readonly float Min;
        internal readonly float Max;
        internal float Value;
        internal readonly List<Signal> Watchers = new List<Signal>();

        internal SignalModel(SimState state, CfgInstance inst)
        {
            Name = inst.Name;
            switch ((inst.Get("SignalType") ?? string.Empty).ToUpperInvariant())
            {
                case "DI": Type = SignalType.DigitalInput; break;
                case "DO": Type = SignalType.DigitalOutput; break;
                case "AI": Type = SignalType.AnalogInput; break;
                case "AO": Type = SignalType.AnalogOutput; break;
                case "GI": Type = SignalType.GroupInput; break;
                case "GO": Type = SignalType.GroupOutput; break;
                default: throw new GeneralException("Signal " + Name + " has an unknown SignalType " + inst.Get("SignalType"));
            }
            if (Type == SignalType.AnalogInput || Type == SignalType.AnalogOutput)
            {
                Min = Number(inst.Get("MinLog"), 0);
                Max = Number(inst.Get("MaxLog"), 10);
            }
            else if (Type == SignalType.GroupInput || Type == SignalType.GroupOutput)
            {
                string[] map = (inst.Get("DeviceMap") ?? "0-15").Split('-');
                int bits = map.Length == 2 ? Math.Abs((int)Number(map[1], 0) - (int)Number(map[0], 0)) + 1 : 1;
                Max = (float)(Math.Pow(2, Math.Min(bits, 32)) - 1);
            }
            else
            {
                Max = 1;
            }
            Value = Number(inst.Get("Default"), 0);
        }

        private static float Number(string text, float fallback)
        {
            float f;
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : fallback;
        }

        internal bool IsInput
        {
            get { return Type == SignalType.DigitalInput || Type == SignalType.AnalogInput || Type == SignalType.GroupInput; }
        }

        /// <summary>Sets the value (inputs only when <paramref name="device"/>) and raises Changed.</summary>
        internal void Write(float value, bool device)
        {
            Signal[] watchers;
            lock (SimState.Sync)
            {
                if (IsInput && !device)
                {
                    throw new GeneralException("Signal " + Name + " is an input and cannot be written.");
                }
                bool digital = Type == SignalType.DigitalInput || Type == SignalType.DigitalOutput;
                bool group = Type == SignalType.GroupInput || Type == SignalType.GroupOutput;
                if (value < Min || value > Max || (digital && value != 0 && value != 1) || (group && value != Math.Floor(value)))
                {
                    throw new GeneralException(string.Format(CultureInfo.InvariantCulture, "Value {0} out of range for signal {1}.", value, Name));
                }
                Value = value;
                watchers = Watchers.ToArray();
            }
            foreach (Signal s in watchers)
            {
                s.OnChanged(new SignalState(value));
            }
        }
    }

    /// <summary>An I/O signal handle.</summary>
    public class Signal : IDisposable
    {
        private SignalChangedEventHandler _changed;

        internal Signal(SignalModel model)
        {
            Model = model;
        }

        internal SignalModel Model { get; private set; }

        internal static Signal Create(SignalModel model)
        {
            switch (model.Type)
            {
                case SignalType.DigitalInput:
                case SignalType.DigitalOutput:
                    return new DigitalSignal(model);
                case SignalType.AnalogInput:
                case SignalType.AnalogOutput:
                    return new AnalogSignal(model);
                default:
                    return new GroupSignal(model);
            }
        }

        /// <summary>Raised after every change of the value, by any client or device.</summary>
        public event SignalChangedEventHandler Changed
        {
            add
            {
                lock (SimState.Sync)
                {
                    _changed += value;
                    if (!Model.Watchers.Contains(this))
                    {
                        Model.Watchers.Add(this);
                    }
                }
            }
            remove
            {
                lock (SimState.Sync)
                {
                    _changed -= value;
                    if (_changed == null)
                    {
                        Model.Watchers.Remove(this);
                    }
                }
            }
        }

        internal void OnChanged(SignalState state)
        {
            SignalChangedEventHandler handler = _changed;
            if (handler != null)
            {
                handler(this, new SignalChangedEventArgs(state));
            }
        }

        /// <summary>Signal name.</summary>
        public string Name
        {
            get { return Model.Name; }
        }

        /// <summary>Signal type.</summary>
        public SignalType Type
        {
            get { return Model.Type; }
        }

        /// <summary>Value; only outputs can be written.</summary>
        public float Value
        {
            get { return Model.Value; }
            set { Model.Write(value, false); }
        }

        /// <summary>Ends the event subscriptions of this handle.</summary>
        public void Dispose()
        {
            lock (SimState.Sync)
            {
                _changed = null;
                Model.Watchers.Remove(this);
            }
        }
    }

    /// <summary>A digital signal (DI/DO).</summary>
    public class DigitalSignal : Signal
    {
        /// <summary>Timers of running pulses, kept alive until they fire.</summary>
        private static readonly List<Timer> Pulses = new List<Timer>();

        internal DigitalSignal(SignalModel model)
            : base(model)
        {
        }

        /// <summary>Sets the output to 1.</summary>
        public void Set()
        {
            Value = 1;
        }

        /// <summary>Sets the output to 0.</summary>
        public void Reset()
        {
            Value = 0;
        }

        /// <summary>Inverts the output.</summary>
        public void Invert()
        {
            Value = Value == 0 ? 1 : 0;
        }

        /// <summary>Sets the output to 1 and back to 0 after <paramref name="milliseconds"/>.</summary>
        public void Pulse(int milliseconds)
        {
            Set();
            SignalModel model = Model;
            Timer timer = null;
            lock (Pulses)
            {
                timer = new Timer(_ =>
                {
                    lock (Pulses)
                    {
                        Pulses.Remove(timer);
                    }
                    timer.Dispose();
                    model.Write(0, false);
                }, null, Timeout.Infinite, Timeout.Infinite);
                Pulses.Add(timer);
                timer.Change(Math.Max(milliseconds, 1), Timeout.Infinite);
            }
        }
    }

    /// <summary>An analog signal (AI/AO).</summary>
    public class AnalogSignal : Signal
    {
        internal AnalogSignal(SignalModel model)
            : base(model)
        {
        }

        /// <summary>Largest value (EIO MaxLog).</summary>
        public float MaxValue
        {
            get { return Model.Max; }
        }

        /// <summary>Smallest value (EIO MinLog).</summary>
        public float MinValue
        {
            get { return Model.Min; }
        }
    }

    /// <summary>A group signal (GI/GO).</summary>
    public class GroupSignal : Signal
    {
        internal GroupSignal(SignalModel model)
            : base(model)
        {
        }

        /// <summary>Value as an unsigned number; only outputs can be written.</summary>
        public uint GroupValue
        {
            get { return (uint)Value; }
            set { Value = value; }
        }

        /// <summary>Largest value (from the bit width of DeviceMap).</summary>
        public float GroupMaxValue
        {
            get { return Model.Max; }
        }
    }
}
