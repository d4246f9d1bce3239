/*
 * Represents one station of a robot cell, either built from a RAPID station record located by path
 * or, for the robot itself, from the task's GUI settings with no record behind it. Change sources
 * all funnel into one dirty flag: the station record's value-changed event, the ready/busy/error
 * status object, the remote-enable signal and the Enabled and RobotInsideStation setters. The
 * controller's TimerUpdate2Event then raises StationdataChanged at most once per tick. Signals and
 * variables are loaded lazily on first access from RAPID arrays named after the station, such as
 * NAME_SIGNALS. Live value-change subscriptions exist only between Activate and Deactivate, and
 * Dispose detaches everything.
 */
using System;
using String = System.String;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Helper;
using static DRAVEVIO.Robotics.Helper.Declaration;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Taf;
using Rapid = DRAVEVIO.Robotics.Controllers.RapidDomain;

namespace TpsViewSYMERIA
{
    public class Station : IDisposable, ITpsViewActivation
    {
        #region Declaration of eventhandlers
        /// <summary>
        /// Raised only from the timer tick, never directly by a change handler, so subscribers
        /// always run on the timer's call path and see several changes as one event.
        /// </summary>
        public event EventHandler StationdataChanged;
        #endregion

        #region Declaration of variables
        /// <summary>
        /// Dirty flag shared by every change handler and setter; the timer handler clears it before
        /// raising StationdataChanged.
        /// </summary>
        private bool _bEventStationDataChanged;
        private DravevioController _dravevioCtrl;
        private RapidTask _rapTask = null;
        /// <summary>
        /// Set false when the station record has Row and Column both equal to -1. The robot
        /// constructor never assigns it, so Valid reads false for the robot station.
        /// </summary>
        private bool _bValid;
        private bool _bIsRobot;
        private readonly RapidVariablePath _rvpStationDataPath;
        private readonly string _strTaskName;
        private StationData _theStationdata;
        private Collection<StationSignal> _liStationSignals;
        private Collection<StationVariable> _liStationVariables1;
        private Collection<StationVariable> _liStationVariables2;
        private Collection<StationVariable> _liStationVariables3;
        private Collection<StationVariable> _liStationVariables4;
        private StationStatus _theStationState;
        private bool _bRobotInsideStation;
        private ExternalApplications _extApps;
        private RapidData _rpdStationData;
        private StationStatusSignal _statusRemoteEnable;
        /// <summary>
        /// Assigned only in the constructors, so a remote-enable setup failure is permanent for
        /// this instance; it forces Enabled false and ConfigError true.
        /// </summary>
        private readonly bool _bRemoteEnableError;
        #endregion

        #region Methods that fire message events
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void OnStationdataChanged(EventArgs e)
        {
            // Copies the delegate to a local so an unsubscribe between the null check and the loop
            // cannot leave a null reference to invoke.
            var eventStation = StationdataChanged;
            if (eventStation != null)
            {
                // Invokes each subscriber separately, so an exception in one handler is logged and
                // the remaining handlers still run.
                foreach (EventHandler d in eventStation.GetInvocationList())
                {
                    try
                    {
                        d(this, e);
                    }
                    catch (ObjectDisposedException)
                    {
                        // A disposed subscriber is skipped; the handlers after it in the
                        // invocation list still run.
                        continue;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.HandleException(this, "OnStationDataChanged", ex);
                    }
                }
            }
        }
        #endregion

        #region Constructors, Destructor, Dispose
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal Station(RapidTask task, RapidVariablePath variablepath)
        {
            // Any failure other than in remote-enable setup is logged and rethrown, so the caller
            // gets no half-built station.
            try
            {
                _bIsRobot = false;
                _bValid = true;
                _rapTask = task;
                _strTaskName = task.TaskName;
                _rvpStationDataPath = variablepath;
                _dravevioCtrl = DravevioController.GetInstance();
                _rpdStationData = _dravevioCtrl.GetRapidData(_rvpStationDataPath);
                _theStationdata = new StationData((UserDefined)_rpdStationData.Value);
                // A record with Row = -1 and Column = -1 returns here with no external apps,
                // status, remote enable or timer subscription; every later member must tolerate
                // those nulls. A record with Row = -1 and Column = 0 still counts as valid.
                if ((_theStationdata.Row == -1) && (_theStationdata.Column == -1))
                {
                    _bValid = false;
                    return;
                }
                _extApps = new ExternalApplications();
                _theStationState = new StationStatus(this, _theStationdata.ReadyState, _theStationdata.BusyState,
                                                    _theStationdata.ErrorState);
                if (_theStationState != null)
                    _theStationState.StatusValueChanged += _StationState_StatusValueChanged;
                try
                {
                    _bRemoteEnableError = false;
                    // Remote enable is used only when the record names a signal. A signal object
                    // that reports itself invalid sets the error flag rather than throwing.
                    if (!string.IsNullOrEmpty(_theStationdata.RemoteEnable))
                    {
                        _statusRemoteEnable = new StationStatusSignal(this, StationStatusType.Enable, _theStationdata.RemoteEnable);
                        if ((_statusRemoteEnable != null) && (_statusRemoteEnable.Valid))
                            _statusRemoteEnable.StatusValueChanged += _statusRemoteEnable_StatusValueChanged;
                        else
                            _bRemoteEnableError = true;
                    }
                }
                catch (Exception ex)
                {
                    // Remote-enable errors are contained: the partial signal is disposed and the
                    // station is still built. Setting Enabled false writes the record back to the
                    // controller and sets the dirty flag.
                    ErrLog.WriteToLog(ErrorCategory.Startup, "Station.Constructor", _rvpStationDataPath.ToString(), ex);
                    if (_statusRemoteEnable != null)
                        _statusRemoteEnable.Dispose();
                    _statusRemoteEnable = null;
                    _bRemoteEnableError = true;
                    Enabled = false;
                }
                // Must follow the creation of _extApps, because ReadExternalApps adds into that
                // collection.
                ReadExternalApps();
                // Subscribed last, so a constructor that throws earlier leaves no timer handler
                // pointing at a half-built object.
                if (_dravevioCtrl != null)
                    _dravevioCtrl.TimerUpdate2Event += _dravevioCtrl_TimerUpdate2Event;
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Startup, "Station.Constructor", _rvpStationDataPath.ToString(), ex);
                throw;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal Station(RapidTask task)
        {
            // Robot pseudo-station: it has no RAPID record, state object or remote-enable signal.
            // Status therefore reports Ready, StatusReady is true and StatusBusy and StatusError
            // are false.
            _bIsRobot = true;
            _rapTask = task;
            _strTaskName = task.TaskName;
            _bRemoteEnableError = false;
            _rvpStationDataPath = RapidVariablePath.Empty;
            _dravevioCtrl = DravevioController.GetInstance();
            // Subscribed before the try, so the robot station receives ticks even if reading the
            // GUI settings fails.
            _dravevioCtrl.TimerUpdate2Event += _dravevioCtrl_TimerUpdate2Event;
            try
            {
                _rpdStationData = null;
                _theStationdata = StationData.Empty;
                _theStationdata.Name = "ROBOT";
                _theStationdata.Label = _rapTask.ConfigGuiSettings.TabPageText;
                _theStationdata.Column = _rapTask.ConfigGuiSettings.RobotIconColumn;
                _theStationdata.Row = _rapTask.ConfigGuiSettings.RobotIconRow;
                _theStationState = null;
                _statusRemoteEnable = null;
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Startup, "Station.Constructor", _rvpStationDataPath.ToString(), ex);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public string ValidateSignalName(string signalName)
        {
            // Returns the real signal name of the first signal whose alias matches
            // case-insensitively; for example, an alias "Clamp" requested as "CLAMP" yields that
            // entry's SignalName. With no match, or on error, the input comes back unchanged.
            // First use also triggers the lazy load of StationSignals.
            try
            {
                foreach (var signal in StationSignals)
                {
                    if (!string.IsNullOrEmpty(signal.AliasName) && !string.IsNullOrEmpty(signal.SignalName))
                        if (signal.AliasName.Equals(signalName, StringComparison.OrdinalIgnoreCase))
                            return signal.SignalName;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "ValidateSignalName", ex);
            }
            return signalName;
        }

        /// <summary>
        /// Single-suffix form; the empty second suffix means no fallback lookup.
        /// </summary>
        private RapidData GetStationRapidData(string datatype, string varNameSuffix, out RapidVariablePath rvp)
        {
            return GetStationRapidData(datatype, varNameSuffix, string.Empty, out rvp);
        }

        private RapidData GetStationRapidData(string datatype, string varNameSuffix1, string varNameSuffix2,
                                              out RapidVariablePath rvp)
        {
            // Builds the RAPID name from station name plus suffix; for example, Name "ST1" and
            // suffix "_SIGNALS" give "ST1_SIGNALS". That name is looked up in this task for the
            // given data type.
            rvp = _dravevioCtrl.GetRapidVariablePath(_strTaskName, datatype,
                                                string.Format(CultureInfo.InvariantCulture, "{0}{1}",
                                                              _theStationdata.Name, varNameSuffix1));
            try
            {
                // The first suffix wins; the second is tried only when the first name is not
                // declared. Both misses return null with rvp left Empty, which callers use to stay
                // silent for stations without that data. The caller owns and disposes the returned
                // object.
                if (!rvp.Equals(RapidVariablePath.Empty))
                    return _dravevioCtrl.GetRapidData(rvp);
                if (!string.IsNullOrEmpty(varNameSuffix2))
                {
                    rvp = _dravevioCtrl.GetRapidVariablePath(_strTaskName, datatype,
                                                        string.Format(CultureInfo.InvariantCulture, "{0}{1}",
                                                                      _theStationdata.Name, varNameSuffix2));
                    if (!rvp.Equals(RapidVariablePath.Empty))
                        return _dravevioCtrl.GetRapidData(rvp);
                }
            }
            catch (Exception ex)
            {
                // ReThrowException is followed by an explicit throw, so the method ends in an
                // exception on this path whatever that helper does.
                ExceptionHandler.ReThrowException(this, "GetStationRapidData", ex);
                throw;
            }
            return null;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void ReadExternalApps()
        {
            var rvp = RapidVariablePath.Empty;
            try
            {
                // Station external tools come from the array NAME_APPLICATIONS. A missing
                // declaration yields null and nothing is added.
                using (var apprapiddata = GetStationRapidData(DataType.StationApp, "_APPLICATIONS", out rvp))
                {
                    if (apprapiddata != null)
                    {
                        if (apprapiddata.IsArray)
                        {
                            var ad = (ArrayData)apprapiddata.Value;
                            // Indexes run from 1 to Length inclusive, following RAPID's one-based
                            // arrays.
                            for (var i = 1; i <= ad.Length; i++)
                            {
                                // Each tool is named station name plus its array index; station
                                // "ST1" gives "ST11", "ST12" and so on.
                                var app = new ExternalApplication(string.Format(CultureInfo.InvariantCulture, "{0}{1}", Name, i), (UserDefined)ad[i]);
                                // When the collection rejects the entry, it is disposed here,
                                // because nothing else would own it.
                                if (!_extApps.Add(app))
                                    app.Dispose();
                            }
                        }
                        else
                        {
                            ErrLog.WriteToLog(ErrorCategory.Startup, "Station.ReadExternalApps", string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_NOT_AN_ARRAY"), rvp));
                        }
                    }
                }
            }
            catch (DllNotFoundException ex)
            {
                ExceptionHandler.HandleException(this, "ReadExternalApps.Dllnotfound", ex);
            }
            catch (System.IO.FileNotFoundException ex)
            {
                ExceptionHandler.HandleException(this, "ReadExternalApps.FileNotfound", ex);
            }
            catch (Exception ex)
            {
                // Other failures are logged only when the array was actually found, so a station
                // without external tools produces no log entry.
                if (!rvp.Equals(RapidVariablePath.Empty))
                    ErrLog.WriteToLog(ErrorCategory.Parameter, "Station.StationSignals", ex);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _dravevioCtrl_TimerUpdate2Event(object sender, EventArgs e)
        {
            try
            {
                // Clearing before raising means a change made while handlers run sets the flag
                // again and is reported on the next tick, not lost. Five changes between two ticks
                // produce one event.
                if (_bEventStationDataChanged)
                {
                    _bEventStationDataChanged = false;
                    OnStationdataChanged(e);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "_dravevioCtrl_TimerUpdate2Event", ex);
            }
        }

        private void _StationState_StatusValueChanged(object sender, EventArgs e)
        {
            // Only marks the station dirty; notification waits for the next timer tick.
            _bEventStationDataChanged = true;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _rpdStationData_ValueChanged(object sender, DataValueChangedEventArgs e)
        {
            try
            {
                // Rebuilds the whole cached record from the controller, so Name, Label, Enabled
                // and the position follow edits made in RAPID. This handler is attached only
                // between Activate and Deactivate.
                _theStationdata = new StationData((UserDefined)_rpdStationData.Value);
                _bEventStationDataChanged = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "_rpdStationData_ValueChanged", ex);
            }
        }

        private void _statusRemoteEnable_StatusValueChanged(object sender, EventArgs e)
        {
            _bEventStationDataChanged = true;
        }
        #endregion

        #region Properties
        public bool Valid
        {
            get { return _bValid; }
            private set { _bValid = value; }
        }

        public RapidTask Task
        {
            get { return _rapTask; }
        }

        internal StationData Data
        {
            get { return _theStationdata; }
        }

        internal StationStatusType Status
        {
            // A station without a status object, which is always the case for the robot station,
            // reads as Ready.
            get { return _theStationState == null ? StationStatusType.Ready : _theStationState.Value; }
        }

        public string Name
        {
            get { return _theStationdata.Name; }
        }

        public string Label
        {
            // Falls back to the station name when no label is configured.
            get { return string.IsNullOrEmpty(_theStationdata.Label) ? _theStationdata.Name : _theStationdata.Label; }
        }

        public bool Enabled
        {
            // Priority order: a remote-enable error gives false. Next, a valid remote signal
            // decides, unless the task is in test mode. Otherwise the record decides: a station
            // with AllowDisable false is always enabled, and with AllowDisable true its Enabled
            // field decides.
            get
            {
                if (_bRemoteEnableError)
                    return false;
                if ((_statusRemoteEnable != null) && (_statusRemoteEnable.Valid) && (!_rapTask.TestMode))
                    return _statusRemoteEnable.Value;
                return (!_theStationdata.AllowDisable) || (_theStationdata.Enabled);
            }
            set
            {
                // Writes the whole record, serialized by StationData.ToString, back to the station
                // path. The robot station's path is Empty.
                _theStationdata.Enabled = value;
                _dravevioCtrl.WriteRapidUserDefValue(_theStationdata.ToString(), _rvpStationDataPath);
                _bEventStationDataChanged = true;
            }
        }

        public bool RemoteEnableValid
        {
            get { return !_bRemoteEnableError; }
        }

        public bool RemoteEnableInUse
        {
            // Reflects configuration only; RemoteEnableValid tells whether the signal could
            // actually be set up.
            get { return !string.IsNullOrEmpty(_theStationdata.RemoteEnable); }
        }

        public bool StatusReadyValid
        {
            get { return ((_theStationState == null) || (_theStationState.ReadyStateValid)); }
        }

        public bool StatusBusyValid
        {
            get { return ((_theStationState == null) || (_theStationState.BusyStateValid)); }
        }

        public bool StatusErrorValid
        {
            get { return ((_theStationState == null) || (_theStationState.ErrorStateValid)); }
        }

        public bool ConfigError
        {
            // True when the status object reports a configuration error or remote-enable setup
            // failed.
            get { return (((_theStationState != null) && _theStationState.ConfigError) || _bRemoteEnableError); }
        }

        public bool StatusError
        {
            get { return ((_theStationState != null) && (_theStationState.ErrorState)); }
        }

        public bool StatusBusy
        {
            get { return ((_theStationState != null) && (_theStationState.BusyState)); }
        }

        public bool StatusReady
        {
            get { return ((_theStationState == null) || (_theStationState.ReadyState)); }
        }

        public bool RobotInsideStation
        {
            get { return _bRobotInsideStation; }
            set
            {
                // The dirty flag is set only on an actual change, so repeated writes of the same
                // value cause no event.
                if (_bRobotInsideStation != value)
                    _bEventStationDataChanged = true;
                _bRobotInsideStation = value;
            }
        }

        internal RapidVariablePath StationVariablePath
        {
            get { return _rvpStationDataPath; }
        }

        public bool IsRobot
        {
            get { return _bIsRobot; }
            private set { _bIsRobot = value; }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal Collection<StationSignal> StationSignals
        {
            get
            {
                // Built once and then cached even when loading fails part way, so a later read
                // returns the same, possibly partial or empty, collection.
                if (_liStationSignals == null)
                {
                    _liStationSignals = new Collection<StationSignal>();
                    var rvp = RapidVariablePath.Empty;
                    try
                    {
                        using (var stationRD_Signals = GetStationRapidData(DataType.StationSignal, "_SIGNALS", out rvp))
                        {
                            if (stationRD_Signals != null)
                            {
                                if (stationRD_Signals.IsArray)
                                {
                                    var ad = (ArrayData)stationRD_Signals.Value;
                                    // Entries equal to StationSignal.Empty are skipped, so unused
                                    // slots of a fixed-size RAPID array are not listed.
                                    for (var i = 1; i <= ad.Length; i++)
                                    {
                                        var signal = new StationSignal((UserDefined)ad[i]);
                                        if (!signal.Equals(StationSignal.Empty))
                                            _liStationSignals.Add(signal);
                                    }
                                }
                                else
                                {
                                    ErrLog.WriteToLog(ErrorCategory.Startup, "Station.StationSignals",
                                        String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_NOT_AN_ARRAY"), rvp));
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged only when the NAME_SIGNALS array exists; a station
                        // without signals is silent and gets an empty collection.
                        if (!rvp.Equals(RapidVariablePath.Empty))
                            ErrLog.WriteToLog(ErrorCategory.Parameter, "Station.StationSignals", ex);
                    }
                }
                return _liStationSignals;
            }
        }

        public StationStatus State
        {
            get { return _theStationState; }
        }

        internal Collection<StationVariable> StationVariables1
        {
            get
            {
                // Reading any of the four lists while it is null loads all four in one pass.
                if (_liStationVariables1 == null)
                    UpdateStationVariables();
                return _liStationVariables1;
            }
        }

        internal Collection<StationVariable> StationVariables2
        {
            get
            {
                if (_liStationVariables2 == null)
                    UpdateStationVariables();
                return _liStationVariables2;
            }
        }

        internal Collection<StationVariable> StationVariables3
        {
            get
            {
                if (_liStationVariables3 == null)
                    UpdateStationVariables();
                return _liStationVariables3;
            }
        }

        internal Collection<StationVariable> StationVariables4
        {
            get
            {
                if (_liStationVariables4 == null)
                    UpdateStationVariables();
                return _liStationVariables4;
            }
        }

        private void UpdateStationVariables()
        {
            // Lists are created once and then cleared and refilled, so references handed out
            // earlier stay in use and see the new contents.
            if (_liStationVariables1 == null)
                _liStationVariables1 = new Collection<StationVariable>();
            if (_liStationVariables2 == null)
                _liStationVariables2 = new Collection<StationVariable>();
            if (_liStationVariables3 == null)
                _liStationVariables3 = new Collection<StationVariable>();
            if (_liStationVariables4 == null)
                _liStationVariables4 = new Collection<StationVariable>();

            _liStationVariables1.Clear();
            _liStationVariables2.Clear();
            _liStationVariables3.Clear();
            _liStationVariables4.Clear();

            // Finds module-level data of the station-variable type whose names start with the
            // station name followed by "_VARIABLES". The symbol mask removes Var and Unknown from
            // All.
            var variableRVPs = _dravevioCtrl.GetAllRapidData(RapidDataFilter.Module, _rapTask.TaskName, DataType.StationVariable,
                string.Format(CultureInfo.InvariantCulture, "{0}_VARIABLES.*", _theStationdata.Name),
                SymbolTypes.All ^ SymbolTypes.Var ^ SymbolTypes.Unknown);

            foreach (var variableRVP in variableRVPs)
            {
                // Name routing: NAME_VARIABLES and NAME_VARIABLES1 both feed list 1, and
                // NAME_VARIABLES2 to NAME_VARIABLES4 feed lists 2 to 4. Other matching names are
                // ignored. If both of the list-1 names exist, the second one found replaces the
                // first, because GetStationVariables clears the list before filling it.
                if ((variableRVP.VariableName.Equals(string.Format(CultureInfo.InvariantCulture, "{0}_VARIABLES",
                          _theStationdata.Name), StringComparison.OrdinalIgnoreCase)) ||
                    (variableRVP.VariableName.Equals(string.Format(CultureInfo.InvariantCulture, "{0}_VARIABLES1",
                          _theStationdata.Name), StringComparison.OrdinalIgnoreCase)))
                    GetStationVariables(variableRVP, _liStationVariables1);
                else if (variableRVP.VariableName.Equals(string.Format(CultureInfo.InvariantCulture, "{0}_VARIABLES2",
                    _theStationdata.Name), StringComparison.OrdinalIgnoreCase))
                    GetStationVariables(variableRVP, _liStationVariables2);
                else if (variableRVP.VariableName.Equals(string.Format(CultureInfo.InvariantCulture, "{0}_VARIABLES3",
                    _theStationdata.Name), StringComparison.OrdinalIgnoreCase))
                    GetStationVariables(variableRVP, _liStationVariables3);
                else if (variableRVP.VariableName.Equals(string.Format(CultureInfo.InvariantCulture, "{0}_VARIABLES4",
                    _theStationdata.Name), StringComparison.OrdinalIgnoreCase))
                    GetStationVariables(variableRVP, _liStationVariables4);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void GetStationVariables(RapidVariablePath rvp, Collection<StationVariable> variableList)
        {
            if (variableList == null)
                variableList = new Collection<StationVariable>();
            try
            {
                // Clearing first means each call replaces the list's contents rather than
                // appending to them.
                variableList.Clear();
                using (var stationRD_Variables = _dravevioCtrl.GetRapidData(rvp))
                {
                    if (stationRD_Variables != null)
                    {
                        if (stationRD_Variables.IsArray)
                        {
                            var ad = (ArrayData)stationRD_Variables.Value;
                            for (var i = 1; i <= ad.Length; i++)
                            {
                                var variable = new StationVariable(_strTaskName, (UserDefined)ad[i]);
                                if (!variable.Equals(StationVariable.Empty))
                                {
                                    // Entries without a variable name are dropped silently; only
                                    // names that cannot be resolved are logged.
                                    if (!string.IsNullOrEmpty(variable.VariablePath.VariableName))
                                    {
                                        // A variable given without a module is looked up by name
                                        // within its task with no data-type filter. The entry is
                                        // kept only if that lookup finds a declaration.
                                        if (string.IsNullOrEmpty(variable.VariablePath.ModuleName))
                                        {
                                            variable.VariablePath = _dravevioCtrl.GetRapidVariablePath(variable.VariablePath.TaskName, "", variable.VariablePath.VariableName);
                                        }
                                        if (!variable.VariablePath.Equals(RapidVariablePath.Empty))
                                        {
                                            variableList.Add(variable);
                                        }
                                        else
                                        {
                                            ErrLog.WriteToLog(ErrorCategory.Startup, "Station.GetStationVariables",  string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_VAR_NOT_DEFINED"), rvp));
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            ErrLog.WriteToLog(ErrorCategory.Startup, "Station.GetStationVariables", string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_NOT_AN_ARRAY"), rvp));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged only for a non-empty path; the entries read before the
                // failure stay in the list.
                if (!rvp.Equals(RapidVariablePath.Empty))
                    ErrLog.WriteToLog(ErrorCategory.Startup, "Station.GetStationVariables", string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_VARIABLE"), rvp), ex);
            }
        }

        public ExternalApplications ExternalApps
        {
            get { return _extApps; }
            private set { _extApps = value; }
        }
        #endregion

        #region Public methods
#pragma warning disable 1591
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (_dravevioCtrl != null)
                    {
                        // The timer is unsubscribed first, so no tick can raise StationdataChanged
                        // while the other members are being torn down.
                        _dravevioCtrl.TimerUpdate2Event -= _dravevioCtrl_TimerUpdate2Event;
                        _dravevioCtrl = null;
                    }
                    if (_liStationSignals != null)
                    {
                        _liStationSignals.Clear();
                        _liStationSignals = null;
                    }
                    if (_liStationVariables1 != null)
                    {
                        _liStationVariables1.Clear();
                        _liStationVariables1 = null;
                    }
                    if (_liStationVariables2 != null)
                    {
                        _liStationVariables2.Clear();
                        _liStationVariables2 = null;
                    }
                    if (_liStationVariables3 != null)
                    {
                        _liStationVariables3.Clear();
                        _liStationVariables3 = null;
                    }
                    if (_liStationVariables4 != null)
                    {
                        _liStationVariables4.Clear();
                        _liStationVariables4 = null;
                    }
                    if (_extApps != null)
                    {
                        _extApps.Dispose();
                        _extApps = null;
                    }
                    if (_theStationState != null)
                    {
                        // Each handler is detached before its source is disposed, so a late status
                        // change cannot set the dirty flag on a disposed station.
                        _theStationState.StatusValueChanged -= _StationState_StatusValueChanged;
                        _theStationState.Dispose();
                        _theStationState = null;
                    }
                    if (_statusRemoteEnable != null)
                    {
                        _statusRemoteEnable.StatusValueChanged -= _statusRemoteEnable_StatusValueChanged;
                        _statusRemoteEnable.Dispose();
                        _statusRemoteEnable = null;
                    }
                    if (_rpdStationData != null)
                    {
                        _rpdStationData.Dispose();
                        _rpdStationData = null;
                    }
                    _rapTask = null;
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(this, "Dispose", ex);
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Activate()
        {
            try
            {
                // Each call adds another subscription, so Activate and Deactivate must be called
                // in pairs. Otherwise a record change runs the handler more than once.
                if (_rpdStationData != null)
                    _rpdStationData.ValueChanged += _rpdStationData_ValueChanged;
                // The null checks let the robot station and stations with no remote enable pass
                // through Activate and Deactivate without work.
                if (_theStationState != null)
                    _theStationState.Activate();
                if (_statusRemoteEnable != null)
                    _statusRemoteEnable.Activate();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "Activate", ex);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Deactivate()
        {
            try
            {
                // Stops record and status monitoring while inactive. The timer subscription stays,
                // so a change flagged just before this call is still reported on the next tick.
                if (_rpdStationData != null)
                    _rpdStationData.ValueChanged -= _rpdStationData_ValueChanged;
                if (_theStationState != null)
                    _theStationState.Deactivate();
                if (_statusRemoteEnable != null)
                    _statusRemoteEnable.Deactivate();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "Deactivate", ex);
            }
        }
#pragma warning restore 1591
        #endregion
    }
}
