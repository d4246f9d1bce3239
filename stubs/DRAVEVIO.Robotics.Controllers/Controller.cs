// Stand-in for the controller API's Controller class and its controller-level types (operating
// mode, controller state, grants, backup and restart, events): a connection to the simulated
// controller. Every Controller in the process shares the one simulated state (see SimState).

using System;
using System.IO;
using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;
using DRAVEVIO.Robotics.Controllers.EventLogDomain;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;

namespace DRAVEVIO.Robotics.Controllers
{
    #region Enumerations

    /// <summary>Operating mode of the controller (key switch).</summary>
    public enum ControllerOperatingMode
    {
        /// <summary>Starting up.</summary>
        Init,
        /// <summary>Automatic.</summary>
        Auto,
        /// <summary>Manual, reduced speed.</summary>
        ManualReducedSpeed,
        /// <summary>Manual, full speed.</summary>
        ManualFullSpeed,
    }

    /// <summary>State of the controller.</summary>
    public enum ControllerState
    {
        /// <summary>Not known.</summary>
        Unknown,
        /// <summary>Starting up.</summary>
        Init,
        /// <summary>Motors off.</summary>
        MotorsOff,
        /// <summary>Motors on.</summary>
        MotorsOn,
        /// <summary>Safeguard stop.</summary>
        GuardStop,
        /// <summary>Emergency stop.</summary>
        EmergencyStop,
        /// <summary>Emergency stop reset, waiting for motors on.</summary>
        EmergencyStopReset,
        /// <summary>System failure.</summary>
        SystemFailure,
    }

    /// <summary>Controller grants of the logged-on user.</summary>
    public enum Grant
    {
        /// <summary>Every grant.</summary>
        FullAccess,
        /// <summary>Administrate the system.</summary>
        AdministrateSystem,
        /// <summary>Start, stop and call RAPID.</summary>
        ExecuteRapid,
        /// <summary>Load and delete programs.</summary>
        LoadRapidProgram,
        /// <summary>Change RAPID data values.</summary>
        ModifyRapidDataValue,
        /// <summary>Change RAPID positions.</summary>
        ModifyRapidPosition,
        /// <summary>Write the configuration.</summary>
        WriteConfiguration,
        /// <summary>Write I/O signals.</summary>
        WriteIO,
    }

    /// <summary>Kind of restart.</summary>
    public enum RestartMode
    {
        /// <summary>Warm start.</summary>
        Warm,
        /// <summary>Cold start.</summary>
        Cold,
        /// <summary>Shut down.</summary>
        Shutdown,
    }

    #endregion

    #region Events

    /// <summary>Handler of Controller.OperatingModeChanged.</summary>
    public delegate void OperatingModeChangedEventHandler(object sender, OperatingModeChangedEventArgs e);

    /// <summary>Arguments of Controller.OperatingModeChanged.</summary>
    public class OperatingModeChangedEventArgs : EventArgs
    {
        internal OperatingModeChangedEventArgs(ControllerOperatingMode mode)
        {
            NewOperatingMode = mode;
        }

        /// <summary>The new operating mode.</summary>
        public ControllerOperatingMode NewOperatingMode { get; private set; }
    }

    /// <summary>Handler of Controller.StateChanged.</summary>
    public delegate void StateChangedEventHandler(object sender, StateChangedEventArgs e);

    /// <summary>Arguments of Controller.StateChanged.</summary>
    public class StateChangedEventArgs : EventArgs
    {
        internal StateChangedEventArgs(ControllerState state)
        {
            NewState = state;
        }

        /// <summary>The new controller state.</summary>
        public ControllerState NewState { get; private set; }
    }

    /// <summary>Handler of Controller.BackupFinished.</summary>
    public delegate void BackupEventHandler(object sender, BackupEventArgs e);

    /// <summary>Arguments of Controller.BackupFinished.</summary>
    public class BackupEventArgs : EventArgs
    {
    }

    #endregion

    /// <summary>A connection to the (simulated) robot controller.</summary>
    public class Controller : IDisposable
    {
        private readonly SimState _state;
        private Rapid _rapid;
        private EventLog _eventLog;
        private FileSystem _fileSystem;
        private OperatingModeChangedEventHandler _modeChanged;
        private StateChangedEventHandler _stateChanged;
        private BackupEventHandler _backupFinished;

        /// <summary>Connects to the controller; the first connection reads the system folder.</summary>
        public Controller()
        {
            _state = SimState.Current;
            lock (SimState.Sync)
            {
                _state.Controllers.Add(this);
            }
        }

        /// <summary>Raised when the operating mode changes.</summary>
        public event OperatingModeChangedEventHandler OperatingModeChanged
        {
            add { lock (SimState.Sync) { _modeChanged += value; } }
            remove { lock (SimState.Sync) { _modeChanged -= value; } }
        }

        /// <summary>Raised when the controller state changes.</summary>
        public event StateChangedEventHandler StateChanged
        {
            add { lock (SimState.Sync) { _stateChanged += value; } }
            remove { lock (SimState.Sync) { _stateChanged -= value; } }
        }

        /// <summary>Raised when a backup has been written.</summary>
        public event BackupEventHandler BackupFinished
        {
            add { lock (SimState.Sync) { _backupFinished += value; } }
            remove { lock (SimState.Sync) { _backupFinished -= value; } }
        }

        /// <summary>Operating mode.</summary>
        public ControllerOperatingMode OperatingMode
        {
            get { return _state.OperatingMode; }
        }

        /// <summary>Controller state.</summary>
        public ControllerState State
        {
            get { return _state.State; }
        }

        /// <summary>The RAPID domain.</summary>
        public Rapid Rapid
        {
            get { return _rapid ?? (_rapid = new Rapid(_state)); }
        }

        /// <summary>The event log.</summary>
        public EventLog EventLog
        {
            get { return _eventLog ?? (_eventLog = new EventLog(_state)); }
        }

        /// <summary>The I/O system.</summary>
        public IOSystem IOSystem
        {
            get { return new IOSystem(_state); }
        }

        /// <summary>The controller file system (its local and remote directories belong to this connection).</summary>
        public FileSystem FileSystem
        {
            get { return _fileSystem ?? (_fileSystem = new FileSystem(_state)); }
        }

        /// <summary>The motion system.</summary>
        public MotionSystem MotionSystem
        {
            get { return new MotionSystem(_state); }
        }

        /// <summary>The configuration database.</summary>
        public ConfigurationDatabase Configuration
        {
            get { return new ConfigurationDatabase(_state); }
        }

        /// <summary>The grants of the logged-on user.</summary>
        public AuthorizationSystem AuthorizationSystem
        {
            get { return new AuthorizationSystem(_state); }
        }

        /// <summary>Controller clock.</summary>
        public DateTime DateTime
        {
            get { return DateTime.Now; }
        }

        /// <summary>True while a backup is being written.</summary>
        public bool BackupInProgress
        {
            get { return _state.BackupInProgress; }
        }

        /// <summary>Name of the logged-on user.</summary>
        public string CurrentUser
        {
            get { return _state.User; }
        }

        /// <summary>
        /// Writes a backup: a copy of the system folder (without its backup folder) at
        /// <paramref name="path"/>, with a <c>system.xml</c> naming the system; then raises
        /// BackupFinished.
        /// </summary>
        public void Backup(string path)
        {
            string target = _state.ResolvePath(path, null);
            lock (SimState.Sync)
            {
                if (_state.BackupInProgress)
                {
                    throw new GeneralException("A backup is already in progress.");
                }
                if (Directory.Exists(target))
                {
                    throw new GeneralException("The backup folder already exists: " + path);
                }
                _state.BackupInProgress = true;
            }
            try
            {
                CopyFolder(_state.Folder, target, new[] { target, _state.EnvironmentFolder("BACKUP") });
                File.WriteAllText(Path.Combine(target, "system.xml"), string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<System Name=\"{0}\" SerialNumber=\"{1}\" Date=\"{2:yyyy-MM-dd HH:mm:ss}\" />\r\n",
                    _state.SystemName, _state.SerialNumber, DateTime.Now));
            }
            finally
            {
                _state.BackupInProgress = false;
            }
            foreach (Controller c in _state.LiveControllers())
            {
                BackupEventHandler handler = c._backupFinished;
                if (handler != null)
                {
                    handler(c, new BackupEventArgs());
                }
            }
        }

        private static void CopyFolder(string source, string target, string[] skip)
        {
            foreach (string s in skip)
            {
                if (Path.GetFullPath(source).TrimEnd('/', '\\').Equals(Path.GetFullPath(s).TrimEnd('/', '\\'), StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
            }
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
            }
            foreach (string dir in Directory.GetDirectories(source))
            {
                CopyFolder(dir, Path.Combine(target, Path.GetFileName(dir)), skip);
            }
        }

        /// <summary>Restarts: execution stops, the state passes Init and ends at motors off.</summary>
        public void Restart(RestartMode mode)
        {
            Rapid.Stop(StopMode.Immediate);
            _state.SetState(ControllerState.Init);
            _state.SetState(ControllerState.MotorsOff);
        }

        internal Rapid CreatedRapid
        {
            get { return _rapid; }
        }

        internal EventLog CreatedEventLog
        {
            get { return _eventLog; }
        }

        internal void OnOperatingModeChanged(ControllerOperatingMode mode)
        {
            OperatingModeChangedEventHandler handler = _modeChanged;
            if (handler != null)
            {
                handler(this, new OperatingModeChangedEventArgs(mode));
            }
        }

        internal void OnStateChanged(ControllerState state)
        {
            StateChangedEventHandler handler = _stateChanged;
            if (handler != null)
            {
                handler(this, new StateChangedEventArgs(state));
            }
        }

        /// <summary>Disconnects: this connection raises no more events.</summary>
        public void Dispose()
        {
            lock (SimState.Sync)
            {
                _state.Controllers.Remove(this);
                _modeChanged = null;
                _stateChanged = null;
                _backupFinished = null;
            }
        }
    }

    /// <summary>The grants of the logged-on user (simulation.txt <c>Grant</c> lines).</summary>
    public class AuthorizationSystem
    {
        private readonly SimState _state;

        internal AuthorizationSystem(SimState state)
        {
            _state = state;
        }

        /// <summary>True when the user holds the grant (or FullAccess).</summary>
        public bool CheckDemandGrant(Grant grant)
        {
            return CheckDemandGrant(grant.ToString());
        }

        /// <summary>True when the user holds the named grant (or FullAccess).</summary>
        public bool CheckDemandGrant(string grant)
        {
            string value;
            return CheckDemandGrant(grant, out value);
        }

        /// <summary>True when the user holds the named grant (or FullAccess); <paramref name="value"/> is the grant's value (default 255).</summary>
        public bool CheckDemandGrant(string grant, out string value)
        {
            lock (SimState.Sync)
            {
                if (_state.Grants.TryGetValue(grant ?? string.Empty, out value) || _state.Grants.TryGetValue(Grant.FullAccess.ToString(), out value))
                {
                    return true;
                }
            }
            value = string.Empty;
            return false;
        }
    }
}
