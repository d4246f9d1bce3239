using System;
using System.Collections.ObjectModel;
using System.Text;
using System.IO;
using System.Xml;
using System.Threading;
using System.Windows.Forms;
using System.Globalization;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;

using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
using DRAVEVIO.Robotics.Controllers.EventLogDomain;

using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

using Timer = System.Threading.Timer;
using String = System.String;
using Module = DRAVEVIO.Robotics.Controllers.RapidDomain.Module;



namespace DRAVEVIO.Robotics.Helper
{
    /// <summary>
    /// The DravevioController class offers additional controller functionality
    /// in addition to the basic controller functions.
    /// </summary>
    public class DravevioController :IDisposable
    {
        /// <summary>
        /// Holds the single shared instance handed out by GetInstance. Dispose resets it to null,
        /// so a later GetInstance call builds and connects a new one.
        /// </summary>
        private static DravevioController _dravevioController = null;
        /// <summary>
        /// Lock object that guards creation of the shared instance when GetInstance is called from
        /// several threads at once.
        /// </summary>
        private static readonly object ObjLock = new object();

        #region Private member variables
        
        /// <summary>the controller</summary>
        private Controller _dravevioCtrl;
        /// <summary>
        /// Thread-pool timer behind TimerUpdate1Event. It is null while stopped, which is how
        /// StartUpdateTimer1 knows not to create a second timer.
        /// </summary>
        private Timer _timUpdateTimer1;
        /// <summary>
        /// Thread-pool timer behind TimerUpdate2Event. It follows the same null-means-stopped rule
        /// as the first timer.
        /// </summary>
        private Timer _timUpdateTimer2;

        /// <summary>
        /// Holds the digital output between WriteDigitalSignal and DoSignalOnChanged during a flank
        /// write, so the Changed handler can invert it back. It is null whenever no flank write is
        /// pending, and it is disposed and cleared on every exit path of that sequence.
        /// </summary>
        private DigitalSignal _doSignal;

        /// <summary>
        /// Cached controller state. It is set once in CreateController and afterwards only by the
        /// StateChanged handler, so reading CtrlStatus never sends a request to the controller.
        /// </summary>
        private ControllerState _ctrlStatus;
        /// <summary>
        /// Cached operating mode. It is set once in CreateController and then kept current by the
        /// OperatingModeChanged handler.
        /// </summary>
        private ControllerOperatingMode _ctrlOpMode;
        /// <summary>
        /// Cached RAPID execution status, kept current by Rapid_ExecutionStatusChanged.
        /// CallRapidRoutine does not use this cache; it reads the live status from the controller
        /// instead.
        /// </summary>
        private ExecutionStatus _ctrlRapidExecStatus;

        /// <summary>
        /// Routine name remembered from the most recent CallRapidRoutine, so the message-box
        /// callbacks can repeat the call after the user answers. A second CallRapidRoutine made
        /// before the dialog closes overwrites it, and the callback then uses the newer name.
        /// </summary>
        private string _strCallRoutineName = "";
        /// <summary>
        /// Task name remembered together with the routine name for the same retry through the
        /// dialog callbacks.
        /// </summary>
        private string _strCallRoutineTaskName = "";
        #endregion

        #region Events

        /// <summary>
        /// Event to register the start and stop of back up.
        /// </summary>
        public event EventHandler<BackupEventArgs> BackupFinished;

        /// <summary>
        /// Event to register a rapid execution status change.
        /// </summary>
        public event EventHandler<ExecutionStatusChangedEventArgs> RapidExecStatusChanged;

        /// <summary>
        /// Timer event which is fired every second.
        /// </summary>
        public event EventHandler TimerUpdate1Event;
        /// <summary>
        /// Timer event which is fired every second.
        /// </summary>
        public event EventHandler TimerUpdate2Event;

        /// <summary> 
        /// Event which is fired when any entry is added to the eventlog
        /// - will be notified when system failures occur 
        /// </summary>
        public event EventHandler<MessageWrittenEventArgs> SystemFailMessageChanged;

        /// <summary> 
        /// Event which is fired when the controller state has changed.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Op")]
        public event EventHandler<OperatingModeChangedEventArgs> CtrlOpModeChanged;

        /// <summary>
        /// Event which is fired when the rapid state has changed.
        /// </summary>
        public event EventHandler<StateChangedEventArgs> CtrlStateChanged;

        #endregion

        #region Public member functions

        /// <summary>
        /// Public singleton read-access to the only instance of this class
        /// </summary>
        /// <returns>An instance of this class</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public static DravevioController GetInstance()
        {
            // Any failure, including a failed connection in the constructor, goes through
            // ExceptionHandler and then leaves this method.
            try
            {
                // Serializes first-time creation, so two threads that arrive together cannot each
                // build their own controller connection.
                lock (ObjLock)
                {
                    // Creates the instance only on first use. Because the constructor connects
                    // through CreateController, the first call is the one that can fail when the
                    // controller is unreachable.
                    return _dravevioController ?? (_dravevioController = new DravevioController());
                }
            }
            catch (Exception t)
            {
                // Lets the shared handler record the failure. If the handler returns, the
                // following throw rethrows the original exception with its stack trace intact.
                ExceptionHandler.ReThrowException("DravevioController", "GetInstance", t);
				throw;
            }
        }

        /// <summary>
        /// Contains the current controller state.
        /// </summary>
        public ControllerState CtrlStatus
        {
            get 
            {
                // Read ctrlState (field) not controller.state (property) 
                // for optimal performance.
                return _ctrlStatus;
            }
            // Only CreateController and the StateChanged handler assign this value; outside code
            // sees it read-only.
            private set 
            {
                _ctrlStatus = value;
            }
        }

        /// <summary>
        /// Contains the current controller operating mode.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Op")]
        public ControllerOperatingMode CtrlOpMode
        {
            get
            {
                // Read ctrlOpMode (field) not controller.operatingMode (property)
                // for optimal performance.
                return _ctrlOpMode;
            }
            // Only CreateController and the OperatingModeChanged handler assign this value.
            private set
            {
                _ctrlOpMode = value;
            }
        }

        /// <summary>
        /// Contains the current rapid execution status.
        /// </summary>
        public ExecutionStatus CtrlRapidExecStatus
        {
            get 
            {
                // Read ctrlRapidExecStatus (field) not controller.rapid.executionStatus (property) 
                // for optimal performance.
                return _ctrlRapidExecStatus;
            }
            // Only CreateController and Rapid_ExecutionStatusChanged assign this value.
            private set
            {
                _ctrlRapidExecStatus = value;
            }
        }

        /// <summary>
        /// Get the execution state of the specified task
        /// </summary>
        /// <param name="taskName">taskname</param>
        /// <returns>the execution state</returns>
        public ExecutionState TaskExecutionState(string taskName)
        {
            // Fetches a fresh Task object on every call and disposes it right after reading. The
            // state returned is therefore a snapshot taken at the moment of the call, not a cached
            // value.
            CreateController();
            using (Task task = _dravevioCtrl.Rapid.GetTask(taskName))
            {
                return task.ExecutionState;
            }
        }

        /// <summary>
        /// Get the execution type of the specified task
        /// </summary>
        /// <param name="taskName">taskname</param>
        /// <returns>the execution type</returns>
        public ExecutionType TaskExecutionType(string taskName)
        {
            // Works like TaskExecutionState: a new task handle per call, read once and then
            // disposed.
            CreateController();
            using (Task task = _dravevioCtrl.Rapid.GetTask(taskName))
            {
                return task.ExecutionType;
            }
        }

        /// <summary>
        /// Property that returns the controller
        /// </summary>
        public Controller Ctrl
        {
            get
            {
                // Connects on first use. The returned controller is owned by this class and is
                // disposed in Dispose, so callers should use it without disposing it themselves.
                CreateController();
                return _dravevioCtrl;
            }
        }

        /// <summary>
        /// Returns the robot system name
        /// </summary>
        public string SystemName
        {
            get
            {
                // SystemInfo is a static SDK class. CreateController runs first so that a
                // connection exists before the system name is read.
                this.CreateController();
                return DRAVEVIO.Robotics.Controllers.SystemInfoDomain.SystemInfo.SystemName;
            }
        }

        /// <summary>
        /// Returns the serial number of the robot
        /// </summary>
        public string SerialNumber
        {
            get
            {
                // Reads the static SystemInfo the same way, after making sure the connection
                // exists.
                this.CreateController();
                return DRAVEVIO.Robotics.Controllers.SystemInfoDomain.SystemInfo.SerialNumber;
            }
        }

        /// <summary>
        /// Returns true if the system is virtual
        /// </summary>
        public static bool IsVirtual
        {
            get
            {
                // True on every platform other than Windows CE, that is, whenever this code is not
                // running on the device itself. RemoteFileExists uses the same platform test to
                // choose between the controller file system and the local one.
                return !(Environment.OSVersion.Platform == PlatformID.WinCE);
            }
        }

        /// <summary>
        /// Checks wether the specified routine exists
        /// addign "^" and "$" to get an exact hit.
        /// </summary>
        /// <param name="taskName"></param>
        /// <param name="routineName"></param>
        /// <returns></returns>
        public bool RapidRoutineExists(string taskName, string routineName)
        {
            // The routine name is searched as given unless it carries a module prefix, which the
            // next step splits off.
            string searchStr = routineName;
            string moduleName = string.Empty;

            // A name of the form "Module:Routine" limits the hit to that module. For example,
            // "MainMod:Init" gives moduleName "MAINMOD" and searchStr "Init". With more than one
            // colon, the first part is the module and the last part is the routine, so "A:B:C"
            // searches for "C" in module "A".
            if (routineName.IndexOf(':') > -1)
            {
                string[] strArr = routineName.Split(':');
                moduleName = strArr[0].ToUpper(CultureInfo.InvariantCulture);
                searchStr = strArr[strArr.Length - 1];
            }

            Collection<RapidVariablePath> routineList;
            // Without a module, only global procedures count. With a module, local procedures are
            // searched as well, and the module comparison below picks the hit that belongs to the
            // named module.
            if (String.IsNullOrEmpty(moduleName))
            {
                // The pattern is anchored at both ends, so "Init" does not also match "InitAll" or
                // "DoInit".
                routineList = this.GetAllRapidData(
                    RapidDataFilter.GlobalInTask,
                    taskName,
                    string.Empty,
                    string.Format(CultureInfo.InvariantCulture, @"^{0}$", searchStr),
                    SymbolTypes.RapidProcedure);
            }
            else
            {
                routineList = this.GetAllRapidData(
                    RapidDataFilter.GlobalAndLocalInTask,
                    taskName,
                    string.Empty,
                    string.Format(CultureInfo.InvariantCulture, @"^{0}$", searchStr),
                    SymbolTypes.RapidProcedure);
            }

            try
            {
                // A null or empty result means no procedure with that exact name exists in the
                // task.
                if (routineList != null && routineList.Count > 0)
                {
                    // Without a module prefix, any hit is enough to answer true.
                    if (String.IsNullOrEmpty(moduleName))
                    {
                        return true;
                    }

                    for (int count = 0; count < routineList.Count; count++)
                    {
                        // The module is compared ignoring case, so the upper-casing done earlier
                        // has no effect on the outcome of this comparison.
                        if (routineList[count].ModuleName.Equals(moduleName, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                    // Procedures were found, but none of them lives in the requested module.
                    return false;
                }
                return false;
            }
            finally
            {
                // Clears the search result on every exit path. The answer has already been reduced
                // to a bool by this point.
                if (routineList != null)
                {
                    routineList.Clear();
                }
            }
        }
        /// <summary>
        /// Finds a variable of the given data type anywhere in the task, global or local, by its
        /// exact name. It returns the first match in search order, or RapidVariablePath.Empty when
        /// there is none.
        /// </summary>
        internal RapidVariablePath GetRapidVariablePath(string task, string dataType, string variableName)
        {
            Collection<RapidVariablePath> varsList = this.GetAllRapidData(
                RapidDataFilter.GlobalAndLocalInTask,
                task,
                dataType,
                string.Format(CultureInfo.InvariantCulture, @"^{0}$", variableName));
            try
            {
                // When several modules declare the same name, only the first path returned by the
                // search is used.
                if (varsList != null && varsList.Count > 0)
                {
                    return varsList[0];
                }
                // RapidVariablePath.Empty is the "not found" marker; callers compare against it
                // instead of checking for null.
                return RapidVariablePath.Empty;
            }
            finally
            {
                // The list is cleared after the chosen path has been taken out of it.
                if (varsList != null)
                {
                    varsList.Clear();
                }
            }
        }
        /// <summary>
        /// Gets a list of all data matching the filters.
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="task"></param>
        /// <param name="dataType"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Collection<RapidVariablePath> GetAllRapidData(RapidDataFilter filter, string task, string dataType)
        {
            // Convenience overload that searches persistents, variables and constants with no name
            // pattern, so every symbol of the data type matches. Routines are excluded from this
            // search.
            return GetAllRapidData(filter, task, dataType, String.Empty, SymbolTypes.RapidPersistent | SymbolTypes.RapidVariable | SymbolTypes.RapidConstant);
        }

        /// <summary>
        /// Convenience overload with no name pattern but with caller-chosen symbol kinds.
        /// </summary>
        internal Collection<RapidVariablePath> GetAllRapidData(RapidDataFilter filter, string task, string dataType, SymbolTypes types)
        {
            return GetAllRapidData(filter, task, dataType, String.Empty, types);
        }
        /// <summary>
        /// Convenience overload with a name pattern, searching the three data declaration kinds.
        /// </summary>
        internal Collection<RapidVariablePath> GetAllRapidData(RapidDataFilter filter, string task, string dataType, string regex)
        {
            return this.GetAllRapidData(filter, task, dataType, regex, SymbolTypes.RapidPersistent | SymbolTypes.RapidVariable | SymbolTypes.RapidConstant);
        }
        /// <summary>
        /// Core symbol search. It builds search properties from the filter, runs one pass (or two
        /// for InTask), turns each symbol's scope into a RapidVariablePath, and keeps the paths
        /// whose variable or routine name matches the pattern. The returned collection belongs to
        /// the caller. SDK failures are wrapped in an exception whose message names the task, the
        /// data type and the pattern.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        internal Collection<RapidVariablePath> GetAllRapidData(RapidDataFilter filter, string task, string dataType, string regex, SymbolTypes types)
        {
            // Makes sure the controller connection exists before any task is fetched.
            CreateController();

            // Baseline for every filter: a recursive regular-expression search for the requested
            // symbol kinds over local symbols only. The switch below then widens or narrows this.
            RapidSymbolSearchProperties props = RapidSymbolSearchProperties.CreateDefault();

            props.IsInUse = false;
            props.Recursive = true;
            props.GlobalRapidSymbol = false;
            props.LocalRapidSymbol = true;
            props.SymbolType = types;
            props.SearchMethod = SymbolSearchMethod.RegularExpression;

            // Number of search passes. It is 1 for every filter except InTask, which runs two
            // passes.
            int iRecursiveCounter = 1;

            switch (filter)
            {
                // InTask: the first pass covers global and local symbols by pattern. The second
                // pass, set up inside the loop, covers local symbols by data type. Both passes add
                // to the same result collection.
                case RapidDataFilter.InTask:
                    props.GlobalRapidSymbol = true;
                    iRecursiveCounter = 2;
                    break;

                // SharedInTask: a single pass over local symbols, matched by data type instead of
                // by the name pattern.
                case RapidDataFilter.SharedInTask:
                    props.SearchMethod = SymbolSearchMethod.RapidDataType;
                    break;

                // GlobalInTask: global symbols only, matched by pattern.
                case RapidDataFilter.GlobalInTask:
                    props.LocalRapidSymbol = false;
                    props.GlobalRapidSymbol = true;
                    break;

                // GlobalAndLocalInTask: both scopes, matched by pattern. Any filter value not
                // listed in this switch keeps the local-only baseline.
                case RapidDataFilter.GlobalAndLocalInTask:
                    props.GlobalRapidSymbol = true;
                    break;

                // Task: the whole task, global and local symbols of every module, matched by
                // pattern.
                case RapidDataFilter.Task:
                    props.GlobalRapidSymbol = true;
                    break;

                // Module: data declared at module level only, global and local, matched by
                // pattern; the search does not descend into routines.
                case RapidDataFilter.Module:
                    props.GlobalRapidSymbol = true;
                    props.Recursive = false;
                    break;
            }

            RapidSymbol[] arrRapidSymbols = null;
            // Collects the results of all passes. On a GeneralException it is cleared before the
            // wrapped exception is thrown.
            Collection<RapidVariablePath> arrPaths = new Collection<RapidVariablePath>();

            try
            {
                // The task handle is disposed when the search ends, whether it returns or throws.
                using (Task ctrlTask = _dravevioCtrl.Rapid.GetTask(task))
                {
                    do
                    {
                        // Runs only on the second InTask pass, after the counter has dropped from
                        // 2 to 1. It switches the search to local symbols matched by data type.
                        if ((filter == RapidDataFilter.InTask) && (iRecursiveCounter == 1))
                        {
                            props.GlobalRapidSymbol = false;
                            props.LocalRapidSymbol = true;
                            props.SearchMethod = SymbolSearchMethod.RapidDataType;
                        }
                        
                        // Asks the controller for symbols of dataType whose names match regex,
                        // using the properties set up above.
                        arrRapidSymbols = ctrlTask.SearchRapidSymbol(props, dataType, regex);

                        // Problem in the SDK that varCON declares are not found, therefore it is solved manually
                        if (arrRapidSymbols.Length == 0 && !string.IsNullOrEmpty(regex))
                        {
                            // The retry fetches every symbol of the type, and the pattern is then
                            // applied on this side by the Regex below. When the first search did
                            // return hits, regex is cleared instead, so the local filter passes
                            // everything. An InTask second pass and the error message then both
                            // see an empty pattern.
                            arrRapidSymbols = ctrlTask.SearchRapidSymbol(props, dataType, string.Empty);
                        }
                        else
                        {
                            regex = string.Empty;
                        }

                        // Built after the possible clearing of regex. An empty pattern matches
                        // every name, and matching ignores case, so "init" and "Init" both pass an
                        // "^Init$" filter.
                        System.Text.RegularExpressions.Regex regExp = new System.Text.RegularExpressions.Regex(regex, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        for (int count = 0; count < arrRapidSymbols.Length; count++)
                        {
                            if(arrRapidSymbols[count] != null)
                            {
                                RapidVariablePath path;
                                // Each symbol's scope array is turned into a path according to its
                                // length; lengths other than 1, 3 and 4 are skipped.
                                if(arrRapidSymbols[count].Scope.Length == 1)
                                {
                                    path = new RapidVariablePath(arrRapidSymbols[count].Scope[0]);
                                }
                                else if (arrRapidSymbols[count].Scope.Length == 3)
                                {
                                    // Routine searches use the four-argument form with an empty
                                    // last part, which is the same form MotionPointer builds for a
                                    // task, module and routine. Data searches use the
                                    // three-argument form, which is the same form
                                    // GetRapidData(task, module, variable) builds.
                                    if (types == SymbolTypes.RapidFunction ||
                                        types == SymbolTypes.RapidProcedure ||
                                        types == SymbolTypes.RapidTrap ||
                                        types == (SymbolTypes.RapidFunction | SymbolTypes.RapidProcedure | SymbolTypes.RapidTrap))
                                    {
                                        path = new RapidVariablePath(arrRapidSymbols[count].Scope[0], arrRapidSymbols[count].Scope[1], arrRapidSymbols[count].Scope[2],
                                            string.Empty);
                                    }
                                    else
                                    {
                                        path = new RapidVariablePath(arrRapidSymbols[count].Scope[0], arrRapidSymbols[count].Scope[1], arrRapidSymbols[count].Scope[2]);
                                    }
                                }
                                else if (arrRapidSymbols[count].Scope.Length == 4)
                                {
                                    // A four-part scope is passed through unchanged.
                                    path = new RapidVariablePath(arrRapidSymbols[count].Scope[0], arrRapidSymbols[count].Scope[1], arrRapidSymbols[count].Scope[2], arrRapidSymbols[count].Scope[3]);
                                }
                                else
                                {
                                    // Symbols with any other scope length produce no path and are
                                    // not added to the result.
                                    arrRapidSymbols[count].Dispose();
                                    arrRapidSymbols[count] = null;
                                    continue;
                                }
                                
                                // Paths that came out empty are dropped rather than added to the
                                // result.
                                if (!path.Equals(RapidVariablePath.Empty))
                                {
                                    // The routine branch applies only when types equals one of
                                    // these exact values. A combination such as procedure plus
                                    // function does not match any of them, so it is filtered by
                                    // VariableName instead.
                                    if (types == SymbolTypes.RapidFunction || 
                                        types == SymbolTypes.RapidProcedure || 
                                        types == SymbolTypes.RapidTrap ||
                                        types == (SymbolTypes.RapidFunction | SymbolTypes.RapidProcedure | SymbolTypes.RapidTrap))
                                    {
                                        // Routine searches test the pattern against RoutineName.
                                        if (string.IsNullOrEmpty(regex) || regExp.IsMatch(path.RoutineName))
                                        {
                                            arrPaths.Add(path);
                                        }
                                    }
                                    else if (string.IsNullOrEmpty(regex) || regExp.IsMatch(path.VariableName))
                                    {
                                        arrPaths.Add(path);
                                    }
                                }
                            }
                            
                            // Each symbol is released and its slot cleared as soon as its path has
                            // been taken.
                            arrRapidSymbols[count].Dispose();
                            arrRapidSymbols[count] = null;
                        }
                        // Dropping the array means the finally block disposes symbols only when an
                        // exception interrupted the loop.
                        arrRapidSymbols = null;
                        
                        // Counts down the passes. InTask loops once more after its first pass;
                        // every other filter ends here.
                        iRecursiveCounter--;
                    }
                    while (iRecursiveCounter > 0);

                    return arrPaths;
                }
            }
            catch (GeneralException ex)
            {
                // Only GeneralException from the SDK is translated here, and partial results are
                // discarded first. Other exception types leave the method unchanged.
                arrPaths.Clear();
                throw new Exception(string.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_SYMBOL_SEARCH"),
                    task,
                    dataType,
                    regex),  ex);
            }
            finally
            {
                // Runs only when the loop was interrupted, because a completed pass sets
                // arrRapidSymbols to null.
                if (arrRapidSymbols != null)
                {
                    for (int count = 0; count < arrRapidSymbols.Length; count++)
                    {
                        arrRapidSymbols[count].Dispose();
                        arrRapidSymbols[count] = null;
                    }
                }
            }
        }
        #endregion

        #region Protected member functions

        /// <summary>
        /// The default constructor creates an object of this class
        /// </summary>
        protected DravevioController()
        {
            // The constructor is protected so that instances come from GetInstance or a subclass.
            // It connects immediately, so a failure shows up at creation time.
            try
            {
                CreateController();
            }
            catch (Exception t)
            {
                // Records the failure through ExceptionHandler, then rethrows so that GetInstance
                // sees it too.
                ExceptionHandler.ReThrowException(this, "DravevioController", t);
                throw;
            }
        }

        /// <summary>
        /// Create the controller object
        /// This is done when the object is created,
        /// but can be forced if needed at any time.
        /// </summary>
        private void CreateController()
        {
            try
            {
                // Makes every later call cheap. Once the connection exists, this method returns at
                // once.
                if (_dravevioCtrl != null)
                {
                    return;
                }

                // create controller handler
                _dravevioCtrl = new Controller();

                // The initial values are read once here. Afterwards only the change events update
                // them, which is why the handlers are attached immediately after.
                if (_dravevioCtrl != null)
                {
                    CtrlOpMode = _dravevioCtrl.OperatingMode;
                    CtrlStatus = _dravevioCtrl.State;
                    CtrlRapidExecStatus = _dravevioCtrl.Rapid.ExecutionStatus;

                    // Four subscriptions keep the caches and the event log forwarding alive.
                    // Dispose removes exactly these four.
                    _dravevioCtrl.OperatingModeChanged += new OperatingModeChangedEventHandler(_dravevioController_OperatingModeChanged);
                    _dravevioCtrl.StateChanged += new StateChangedEventHandler(_dravevioController_StateChanged);
                    _dravevioCtrl.Rapid.ExecutionStatusChanged += new ExecutionStatusChangedEventHandler(Rapid_ExecutionStatusChanged);
                    _dravevioCtrl.EventLog.MessageWritten += new MessageWrittenEventHandler(EventLogDomain_MessageWritten);
                }
            }
            catch (Exception t)
            {
                // A failed connection is recorded and rethrown, and _dravevioCtrl keeps whatever value
                // it had reached.
                ExceptionHandler.ReThrowException(this, "CreateController", t);
				throw;
            }
        }


        #endregion

        #region Controller events

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void Rapid_ExecutionStatusChanged(object sender, ExecutionStatusChangedEventArgs e)
        {
            // Any failure while updating the cache or walking the list is logged; none escapes
            // back into the SDK.
            try
            {
                // The cache is updated before subscribers run, so a subscriber that reads
                // CtrlRapidExecStatus already sees the new value.
                CtrlRapidExecStatus = e.NewStatus;

                if (RapidExecStatusChanged != null)
                {
                    // walk through the list of subscribers
                    foreach (EventHandler<ExecutionStatusChangedEventArgs> handler in RapidExecStatusChanged.GetInvocationList())
                    {
                        // Each subscriber is called inside its own try, so one that throws is
                        // logged and the remaining subscribers still run.
                        try
                        {
                            handler(sender, e);
                        }
                        catch (Exception t)
                        {
                            ExceptionHandler.HandleException(this, "Rapid_ExecutionStatusChanged", t);
                        }
                    }
                }
            }
            catch (Exception t)
            {
                // Catches failures outside the per-handler tries, such as a failure while building
                // the invocation list.
                ExceptionHandler.HandleException(this, "Rapid_ExecutionStatusChanged", t);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void EventLogDomain_MessageWritten(object sender, MessageWrittenEventArgs e)
        {
            // Every message written to the event log is forwarded without filtering, and this
            // instance, not the SDK object, is passed as the sender. Subscribers decide which
            // messages matter to them.
            if (SystemFailMessageChanged != null)
            {
                // walk through the list of subscribers
                foreach (EventHandler<MessageWrittenEventArgs> handler in SystemFailMessageChanged.GetInvocationList())
                {
                    try
                    {
                        // Like the other forwarders, each subscriber runs alone, so a throwing
                        // subscriber cannot block the rest.
                        handler(this, e);
                    }
                    catch (Exception t)
                    {
                        ExceptionHandler.HandleException(this, "EventLogDomain_MessageWritten", t);
                    }
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _dravevioController_StateChanged(object sender, StateChangedEventArgs e)
        {
            // The cached state is updated before subscribers are notified, so CtrlStatus already
            // holds the new state while they run.
            CtrlStatus = e.NewState;

            if (CtrlStateChanged != null)
            {
                // walk through the list of subscribers
                foreach (EventHandler<StateChangedEventArgs> handler in CtrlStateChanged.GetInvocationList())
                {
                    try
                    {
                        // The SDK's sender and arguments are passed through unchanged.
                        handler(sender, e);
                    }
                    catch (Exception t)
                    {
                        ExceptionHandler.HandleException(this, "_dravevioController_StateChanged", t);
                    }
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _dravevioController_OperatingModeChanged(object sender, OperatingModeChangedEventArgs e)
        {
            // The cached mode is updated before subscribers are notified, so CtrlOpMode already
            // holds the new mode while they run.
            CtrlOpMode = e.NewOperatingMode;

            if (CtrlOpModeChanged != null)
            {
                // walk through the list of subscribers
                foreach (EventHandler<OperatingModeChangedEventArgs> handler in CtrlOpModeChanged.GetInvocationList())
                {
                    try
                    {
                        // Subscribers receive the SDK's original sender and event arguments.
                        handler(sender, e);
                    }
                    catch (Exception t)
                    {
                        ExceptionHandler.HandleException(this, "_dravevioController_OperatingModeChanged", t);
                    }
                }
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Standard dispose pattern. Finalization is suppressed because all cleanup has already
            // happened at this point.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected virtual void Dispose(bool disposing)
        {
            // Only managed cleanup exists. The class declares no finalizer, so a call with
            // disposing false does nothing.
            if (disposing)
            {
                try
                {
                    // A pending flank write is unhooked first, so DoSignalOnChanged no longer runs
                    // for that signal once it has been disposed.
                    if (_doSignal != null)
                    {
                        _doSignal.Changed -= new SignalChangedEventHandler(DoSignalOnChanged);
                        _doSignal.Dispose();
                        _doSignal = null;
                    }
                    // Stops both timers. A callback that is already running may still finish after
                    // this.
                    if (_timUpdateTimer1 != null)
                    {
                        _timUpdateTimer1.Dispose();
                        _timUpdateTimer1 = null;
                    }
                    if (_timUpdateTimer2 != null)
                    {
                        _timUpdateTimer2.Dispose();
                        _timUpdateTimer2 = null;
                    }
                    if (_dravevioCtrl != null)
                    {
                        // Removing a new delegate instance works because delegates compare equal
                        // when their target and method match.
                        _dravevioCtrl.OperatingModeChanged -= new OperatingModeChangedEventHandler(_dravevioController_OperatingModeChanged);
                        _dravevioCtrl.StateChanged -= new StateChangedEventHandler(_dravevioController_StateChanged);
                        _dravevioCtrl.Rapid.ExecutionStatusChanged -= new ExecutionStatusChangedEventHandler(Rapid_ExecutionStatusChanged);
                        _dravevioCtrl.EventLog.MessageWritten -= new MessageWrittenEventHandler(EventLogDomain_MessageWritten);
                        // The controller connection itself is released last, after everything that
                        // depends on it.
                        _dravevioCtrl.Dispose();
                        _dravevioCtrl = null;
                    }
                    // Clears the shared instance so that the next GetInstance creates and connects
                    // a new one.
                    _dravevioController = null;
                }
                catch (Exception t)
                {
                    // Cleanup errors are logged, not thrown, so Dispose never fails for its
                    // caller.
                    ExceptionHandler.HandleException(this, "Dispose", t);
                }
            }
        }
        #endregion

        #region Timer Functions
        public void StartUpdateTimer1()
        {
            // The timer fires first after 1000 ms and then every 1000 ms on a thread-pool thread,
            // so subscribers that touch UI controls must marshal to the UI thread themselves.
            // Calling this again while running does nothing.
            if (_timUpdateTimer1 == null)
            {
                _timUpdateTimer1 = new Timer(new TimerCallback(UpDateTimerEvent1), null, 1000, 1000);
            }
        }

        public void StopUpdateTimer1()
        {
            // Disposing stops further callbacks. Clearing the field lets StartUpdateTimer1 create
            // a new timer later.
            if (_timUpdateTimer1 != null)
            {
                _timUpdateTimer1.Dispose();
                _timUpdateTimer1 = null;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void UpDateTimerEvent1(object obj)
        {
            // Failures outside the per-handler try are logged as well, so the thread-pool callback
            // never throws.
            try
            {
                // use the EventHandler.Invoke() with the EventArgs as Parameter
                if (TimerUpdate1Event != null)
                {
                    // walk through the list of subscribers
                    foreach (EventHandler handler in TimerUpdate1Event.GetInvocationList())
                    {
                        try
                        {
                            // obj is the timer state, which is always null here. EventArgs is
                            // passed as null rather than EventArgs.Empty, so subscribers must not
                            // dereference it.
                            handler(obj, (EventArgs)null);
                        }
                        catch (Exception t)
                        {
                            ExceptionHandler.HandleException(this, "UpDateTimerEvent1", t);
                        }
                    }
                }
            }
            catch (Exception t)
            {
                ExceptionHandler.HandleException(this, "UpDateTimerEvent1", t);
            }
        }

        /// <summary>
        /// StartUpdateTimer2
        /// </summary>
        public void StartUpdateTimer2()
        {
            if (_timUpdateTimer2 == null)
            {
                // Same one-second schedule on a thread-pool thread. Calling this while the timer
                // is running has no effect.
                _timUpdateTimer2 = new Timer(new TimerCallback(UpDateTimerEvent2), null, 1000, 1000);
            }
        }

        public void StopUpdateTimer2()
        {
            if (_timUpdateTimer2 != null)
            {
                // Stops the second timer and marks it as stopped.
                _timUpdateTimer2.Dispose();
                _timUpdateTimer2 = null;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void UpDateTimerEvent2(object obj)
        {
            // use the EventHandler.Invoke() with the EventArgs as Parameter
            if (TimerUpdate2Event != null)
            {
                // walk through the list of subscribers
                foreach (EventHandler handler in TimerUpdate2Event.GetInvocationList())
                {
                    try
                    {
                        // Same calling convention as the first timer: null state and null
                        // EventArgs. Unlike the first timer, there is no outer try around the
                        // loop.
                        handler(obj, (EventArgs)null);
                    }
                    catch (Exception t)
                    {
                        ExceptionHandler.HandleException(this, "UpDateTimerEvent2", t);
                    }
                }
            }
        }

        #endregion

        #region Rapid Data

        public void CallRapidRoutine(string routineName)
        {
            // Uses the task name "T_ROB1" when no task is given.
            CallRapidRoutine("T_ROB1", routineName);
        }

        public void CallRapidRoutine(string taskName, string routineName)
        {
            // Connects first, because the live execution status is read below.
            CreateController();
            // Stored before the call so that a dialog callback can repeat it with a regain mode.
            // The callbacks always use the values from the most recent call.
            _strCallRoutineName = routineName;
            _strCallRoutineTaskName = taskName;

            try
            {
                // only if the rapid execution status is runnable the "callRoutine" command can be executed
                if (_dravevioCtrl.Rapid.ExecutionStatus == ExecutionStatus.Runnable)
                {
                    StartResult startResult;
                    using (Task task = _dravevioCtrl.Rapid.GetTask(taskName))
                    {
                        // For the two not-started cases, CallRoutine reports them through its
                        // StartResult instead of throwing, and the switch below handles them.
                        startResult = task.CallRoutine(routineName);
                    }

                    switch (startResult)
                    {
                        // The dialog does not block; the answer arrives in
                        // CallRoutineMsgBox1_Closing, which may retry the call with a regain mode.
                        case StartResult.CouldNotBeStarted:
                        case StartResult.NotStartedDueToIncorrectMode:
                            // This is a rare situation. Generally no acknowledgement is needed.
                            // The result is most probably, the robot in manual mode is not at the path.
                            // Return back to path is probably needed. The user should show to see it.
                            GTPUMessageBox.Show(
                                null, 
                                new MessageBoxEventHandler(this.CallRoutineMsgBox1_Closing),
                                GRM.GetString("TXT_ABBCTRL_CALLROUT_BACK_TO_PATH"),
                                GRM.GetString("TXT_ABBCTRL_CALLROUT_TITLE"),
                                MessageBoxIcon.Question,
                                MessageBoxButtons.YesNoCancel);
                            break;
                        
                        // Started OK
                        default:
                            // Any other result, including a successful start, needs no further
                            // action.
                            break;
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                // An InvalidOperationException is shown with its own text, and a GeneralException
                // with a fixed localized text. Any other exception is recorded and rethrown to the
                // caller.
                GTPUMessageBox.Show(
                                null,
                                null,
                                ex.Message,
                                GRM.GetString("TXT_ABBCTRL_CALLROUT_TITLE"),
                                MessageBoxIcon.Exclamation,
                                MessageBoxButtons.OK);
            }
            catch (GeneralException)
            {
                GTPUMessageBox.Show(
                                null,
                                null,
                            GRM.GetString("TXT_ABBCTRL_CALLROUT_ERROR2"),
                                GRM.GetString("TXT_ABBCTRL_CALLROUT_TITLE"),
                                MessageBoxIcon.Exclamation,
                                MessageBoxButtons.OK);
            }
            catch (Exception t)
            {
                ExceptionHandler.ReThrowException(this, "CallRapidRoutine", t);
                throw;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void CallRoutineMsgBox1_Closing(object sender, MessageBoxEventArgs e)
        {
            try
            {
                // Processes pending window messages before talking to the controller, so the
                // closed dialog is fully handled first.
                Application.DoEvents();

                // Yes repeats the call and regains from the closest motion pointer. No leads to a
                // second question. Cancel or any other answer ends the sequence without a call.
                if (e.DialogResult == DialogResult.Yes)
                {
                    using (Task task = _dravevioCtrl.Rapid.GetTask(_strCallRoutineTaskName))
                    {
                        // Uses the task and routine names stored by the most recent
                        // CallRapidRoutine.
                        task.CallRoutine(_strCallRoutineName, RegainMode.ContinueFromClosestMotionPointer);
                    }
                }
                else if (e.DialogResult == DialogResult.No)
                {
                    // The second dialog's answer is handled in CallRoutineMsgBox2_Closing.
                    GTPUMessageBox.Show(
                                null,
                                new MessageBoxEventHandler(this.CallRoutineMsgBox2_Closing),
                                GRM.GetString("TXT_ABBCTRL_CALLROUT_CONT_MOVE"),
                                GRM.GetString("TXT_ABBCTRL_CALLROUT_TITLE"),
                                MessageBoxIcon.Question,
                                MessageBoxButtons.OKCancel);
                }

            }
            catch (InvalidOperationException ex)
            {
                // Errors here are shown on screen rather than thrown, because no caller waits on
                // this callback.
                GTPUMessageBox.Show(
                    null,
                                null,
                                ex.Message,
                                GRM.GetString("TXT_ABBCTRL_CALLROUT_TITLE"),
                                MessageBoxIcon.Exclamation,
                                MessageBoxButtons.OK);
            }
            catch (GeneralException)
            {
                GTPUMessageBox.Show(
                    null,
                                null,
                            GRM.GetString("TXT_ABBCTRL_CALLROUT_ERROR2"),
                                GRM.GetString("TXT_ABBCTRL_CALLROUT_TITLE"),
                                MessageBoxIcon.Exclamation,
                                MessageBoxButtons.OK);
            }
            catch (Exception t)
            {
                // Exceptions of any other type are only logged, since throwing from a dialog
                // callback would reach no caller.
                ExceptionHandler.HandleException(this, "CallRoutineMsgBox1_Closing", t);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void CallRoutineMsgBox2_Closing(object sender, MessageBoxEventArgs e)
        {
            try
            {
                // Processes pending messages first, as in the first callback.
                Application.DoEvents();

                using (Task task = _dravevioCtrl.Rapid.GetTask(_strCallRoutineTaskName))
                {
                    // OK repeats the call with RegainMode.ContinueAnywhere. Cancel ends the
                    // sequence, although the task handle is still fetched and then disposed.
                    if (e.DialogResult == DialogResult.OK)
                    {
                        task.CallRoutine(_strCallRoutineName, RegainMode.ContinueAnywhere);
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                // The same error display as in the first callback: the exception text or a fixed
                // localized message.
                GTPUMessageBox.Show(
                 null,
                                null,
                                ex.Message,
                                GRM.GetString("TXT_ABBCTRL_CALLROUT_TITLE"),
                                MessageBoxIcon.Exclamation,
                                MessageBoxButtons.OK);
            }
            catch (GeneralException)
            {
                GTPUMessageBox.Show(
                    null,
                                null,
                            GRM.GetString("TXT_ABBCTRL_CALLROUT_ERROR2"),
                                GRM.GetString("TXT_ABBCTRL_CALLROUT_TITLE"),
                                MessageBoxIcon.Exclamation,
                                MessageBoxButtons.OK);
            }
            catch (Exception t)
            {
                ExceptionHandler.HandleException(this, "CallRoutineMsgBox2_Closing", t);
            }
        }


        public void CancelRapidRoutine()
        {
            // Cancels in the default task "T_ROB1".
            CancelRapidRoutine("T_ROB1");
        }

        public void CancelRapidRoutine(string taskName)
        {
            try
            {
                CreateController();
                using (Task task = _dravevioCtrl.Rapid.GetTask(taskName))
                {
                    // Cancels the routine started by a routine call in that task.
                    task.CancelRoutine();
                }
            }
            catch (Exception t)
            {
                // Failures are recorded and rethrown to the caller.
                ExceptionHandler.ReThrowException(this, "CancelRapidRoutine", t);
				throw;
            }
        }

        /// <summary>
        /// Returns the routine with a specified name
        /// </summary>
        /// <param name="taskName">The task to search within</param>
        /// <param name="moduleName">A mandatory module name</param>
        /// <param name="routineName">The name of the routine</param>
        /// <returns></returns>
        public Routine GetRapidRoutine(string taskName, string moduleName, string routineName)
        {
            try
            {
                // Finds a procedure by pattern and returns it as a Routine object. Unlike
                // RapidRoutineExists, the pattern is not anchored here, so "Init" also matches
                // "InitAll".
                using (Task task = _dravevioCtrl.Rapid.GetTask(taskName))
                {
                    RapidSymbolSearchProperties searchProp = RapidSymbolSearchProperties.CreateDefault();
            
                    searchProp.SymbolType = SymbolTypes.RapidProcedure;
                    searchProp.IsInUse = false;
                    searchProp.SearchMethod = SymbolSearchMethod.RegularExpression;

                    // Searches all procedures in the task whose names match routineName as a
                    // regular expression.
                    RapidSymbol[] foundList = task.SearchRapidSymbol(searchProp, "", routineName);

                    try
                    {
                        // The first matching procedure in search order wins.
                        foreach (RapidSymbol symbol in foundList)
                        {
                            // Only procedures are accepted, so functions and traps are never
                            // returned.
                            if (symbol.Type == SymbolTypes.RapidProcedure)
                            {
                                if (!String.IsNullOrEmpty(moduleName))
                                {
                                    // In this search's result, Scope[1] is used as the module name
                                    // and Scope[2] as the routine name. The module name is
                                    // compared ignoring case.
                                    if (symbol.Scope[1].Equals(moduleName, StringComparison.OrdinalIgnoreCase))
                                    {
                                        using (Module module = task.GetModule(symbol.Scope[1]))
                                        {
                                            // The module handle is disposed once the routine has
                                            // been taken from it. The returned Routine belongs to
                                            // the caller.
                                            return module.GetRoutine(symbol.Scope[2]);
                                        }
                                    }
                                }
                                else
                                {
                                    // Without a module name, the first procedure found is
                                    // returned, whichever module it is in.
                                    using (Module module = task.GetModule(symbol.Scope[1]))
                                    {
                                        return module.GetRoutine(symbol.Scope[2]);
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        // Every symbol found is disposed, including the one whose routine is being
                        // returned.
                        foreach (RapidSymbol symbol in foundList)
                        {
                            symbol.Dispose();
                        }
                    }
                }
            }
            catch (Exception t)
            {
                ExceptionHandler.ReThrowException(this, "GetRapidRoutine", t);
				throw;
            }

            // Reached when no procedure matched, or when none was in the requested module.
            return null;
        }

        /// <summary>
        /// Returns the motion pointer of the specified task.
        /// </summary>
        /// <returns></returns>
        public ProgramPointer MotionPointer(string taskName)
        {
            CreateController();
            using (Task task = _dravevioCtrl.Rapid.GetTask(taskName))
            {
                // Returns the task's motion pointer, read while the temporary task handle is still
                // open.
                return task.MotionPointer;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal RapidVariablePath MotionPointer(string taskName, out string robtargetName)
        {
            CreateController();
            robtargetName = string.Empty;
            try
            {
                using (Task task = _dravevioCtrl.Rapid.GetTask(taskName))
                {
                    // The motion pointer names the module, routine and text range of the
                    // instruction the robot is moving on.
                    ProgramPointer moveInstrPointer = task.MotionPointer;

                    using (Module module = task.GetModule(moveInstrPointer.Module))
                    {
                        // The source text between the pointer's start and end is returned through
                        // robtargetName, so the caller gets the instruction text as it appears in
                        // the module.
                        robtargetName = module.GetText(moveInstrPointer.Start, moveInstrPointer.End);
                    }

                    // Built with an empty last part, the same form GetAllRapidData uses for
                    // routine hits.
                    return new RapidVariablePath(taskName, moveInstrPointer.Module, moveInstrPointer.Routine, string.Empty);
                }
            }
            catch
            {
                // Any failure returns Empty instead of throwing. robtargetName stays empty unless
                // the text had already been read before the failure.
                return RapidVariablePath.Empty;
            }
        }

        /// <summary>
        /// Returns a list of all tasks names
        /// </summary>
        public Collection<string> GetTaskList
        {
            get
            {
                CreateController();
                // Fetches a handle for every task. All of them are disposed in the finally block
                // below, on success and on failure.
                Task[] aTasks = _dravevioCtrl.Rapid.GetTasks();
                Collection<string> taskList = new Collection<string>();
                try
                {
                    foreach (Task t in aTasks)
                    {
                        // Only the names are kept, so nothing in the returned collection needs
                        // disposing.
                        taskList.Add(t.Name);
                    }
                    return taskList;
                }
                catch (Exception)
                {
                    // Discards the partial list before rethrowing.
                    taskList.Clear();
                    throw;
                }
                finally
                {
                    // Never forget to dispose; not doing this results in OutOfMemoryException.
                    for (int count = 0; count < aTasks.Length; count++)
                    {
                        aTasks[count].Dispose();
                        aTasks[count] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Get the Count of the motion tasks
        /// </summary>
        public int GetMotionTaskCount
        {
            get
            {
                Collection<Task> taskList = null;
                try
                {
                    // Builds a task object for each TCP robot unit only in order to count them,
                    // and disposes them in the finally block.
                    taskList = GetMotionTaskList;
                    return taskList.Count;
                }
                finally
                {
                    if (taskList != null)
                    {
                        foreach (Task t in taskList)
                        {
                            t.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get the Count of the tasks
        /// </summary>
        public int GetTaskCount
        {
            get
            {
                Task[] tasks = null;
                try
                {
                    // Counts every task the controller reports, of any type, and disposes each
                    // handle afterwards.
                    tasks = _dravevioCtrl.Rapid.GetTasks();
                    return tasks.Length;
                }
                finally
                {
                    if (tasks != null)
                    {
                        foreach (Task t in tasks)
                        {
                            t.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the number of program modules
        /// </summary>
        /// <param name="taskName"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public int ProgramModuleCount(string taskName)
        {
            // Stays at zero when the task has no program modules.
            int count = 0;
            Module[] modules = null;
            CreateController();
            try
            {
                using (Task task = _dravevioCtrl.Rapid.GetTask(taskName))
                {
                    // Gets all modules in the task; each one is disposed in the finally block.
                    modules = task.GetModules();

                    foreach (Module module in modules)
                    {
                        // Only program modules are counted; system modules are skipped.
                        if (module.ModuleType == ModuleType.ProgramModule)
                        {
                            count++;
                        }
                    }
                    return count;
                }
            }
            catch
            {
                // Any failure returns -1, which a caller can tell apart from a task that has zero
                // program modules.
                return -1;
            }
            finally
            {
                if (modules != null)
                {
                    for (int i = 0; i < modules.Length; i++)
                    {
                        modules[i].Dispose();
                        modules[i] = null;
                    }
                }
            }
        }

        public int GetLineNoOfFirstRoutine(string taskName, string moduleName)
        {
            CreateController();

            Routine[] routines = null;
            Module currMod = null;
            try
            {
                using (Task ctrlTask = _dravevioCtrl.Rapid.GetTask(taskName))
                {
                    currMod = ctrlTask.GetModule(moduleName);
                    routines = currMod.GetRoutines();

                    // Starts from the module's row count as an upper bound and keeps the smallest
                    // first row of any routine. For example, with 120 rows and routines beginning
                    // at rows 40 and 15, the result is 15.
                    int firstRoutineLine = currMod.RowCount;
                    foreach (Routine routine in routines)
                    {
                        if (routine.TextRange.Begin.Row < firstRoutineLine)
                        {
                            firstRoutineLine = routine.TextRange.Begin.Row;
                        }
                    }
                    // With no routines in the module, the row count itself is returned.
                    return firstRoutineLine;
                }
            }
            catch (Exception t)
            {
                ExceptionHandler.ReThrowException(this, "GetLineNoOfFirstRoutine", t);
				throw;
            }
            finally
            {
                // Routines and the module are released on every exit path, in that order.
                if (routines != null)
                {
                    for (int i = 0; i < routines.Length; i++)
                    {
                        routines[i].Dispose();
                        routines[i] = null;
                    }
                }
                if (currMod != null)
                {
                    currMod.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns a string array with all modules names of a selected task
        /// </summary>
        /// <param name="taskName"></param>
        /// <returns></returns>
        public string[] GetModulesInTask(string taskName)
        {
            CreateController();
            Module[] modules = null;
            try
            {
                using (Task task = _dravevioCtrl.Rapid.GetTask(taskName))
                {
                    modules = task.GetModules();
                    // Names are returned in the order the task returned its modules, with one
                    // entry per module of any type.
                    string[] moduleNameList = new string[modules.Length];

                    for (int i = 0; i < modules.Length; i++)
                    {
                        // Only the name is copied out of each module object, so the returned array
                        // holds no SDK handles.
                        moduleNameList[i] = modules[i].Name;
                    }
                    return moduleNameList;
                }
            }
            catch (Exception t)
            {
                ExceptionHandler.ReThrowException(this, "GetModulesInTask", t);
				throw;
            }
            finally
            {
                // Every module handle is disposed on return or failure.
                if (modules != null)
                {
                    for (int i = 0; i < modules.Length; i++)
                    {
                        modules[i].Dispose();
                        modules[i] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Delete a variable or a persistent value in the Rapid program
        /// </summary>
        /// <param name="taskName"></param>
        /// <param name="moduleName"></param>
        /// <param name="variableName"></param>
        /// <param name="dataType"></param>
        /// <returns></returns>
        public bool DeleteRapidData(string taskName, string moduleName, string variableName, string dataType)
        {
            CreateController();
            try
            {
                using (Task task = _dravevioCtrl.Rapid.GetTask(taskName))
                {
                    using (Module module = task.GetModule(moduleName))
                    {
                        // The SDK's own result is returned unchanged. Failures are recorded and
                        // rethrown.
                        return module.DeleteRapidData(variableName, dataType);
                    }
                }
            }
            catch (Exception t)
            {
                ExceptionHandler.ReThrowException(this, "DeleteRapidData", t);
				throw;
            }
        }

        /// <summary>
        /// Returns a list of motion tasks.
        /// </summary>
        /// <returns></returns>
        public Collection<Task> GetMotionTaskList
        {
            get
            {
                CreateController();
                // The collected tasks are returned to the caller, who must dispose each one.
                Collection<Task> motionCartesian = new Collection<Task>();
                try
                {
                    using (MotionSystem ctrlMotionSys = _dravevioCtrl.MotionSystem)
                    {
                        // Every mechanical unit is visited. Each unit object is disposed right
                        // after it has been checked.
                        MechanicalUnitCollection mechanicalUnits = ctrlMotionSys.GetMechanicalUnits();

                        foreach (MechanicalUnit mu in mechanicalUnits)
                        {
                            try
                            {
                                // Only TCP robot units contribute a task; units of any other type
                                // are skipped.
                                if (mu.Type == MechanicalUnitType.TcpRobot)
                                {
                                    // Adds a new Task object for each unit. Two robot units that
                                    // run in the same task therefore give two entries.
                                    motionCartesian.Add(_dravevioCtrl.Rapid.GetTask(mu.Task));
                                }
                            }
                            finally
                            {
                                mu.Dispose();
                            }
                        }

                        return motionCartesian;
                    }
                }
                catch (Exception t)
                {
                    // On failure, the tasks already collected are disposed so none of them is left
                    // open, and then the exception is recorded and rethrown.
                    for (int i = 0; i < motionCartesian.Count; i++)
                    {
                        motionCartesian[i].Dispose();
                        motionCartesian[i] = null;
                    }
                    motionCartesian.Clear();
                    ExceptionHandler.ReThrowException(this, "GetMotionTaskList", t);
					throw;
                }
            }
        }

        /// <summary>
        /// Returns the name of the task the given motion task belongs to
        /// </summary>
        /// <returns></returns>
        public string GetMotionTaskName(string mechanicalUnitName)
        {
            CreateController();
            using (MotionSystem ctrlMotionSys = _dravevioCtrl.MotionSystem)
            {
                MechanicalUnitCollection aMechUnits = ctrlMotionSys.GetMechanicalUnits();

                try
                {
                    foreach (MechanicalUnit mu in aMechUnits)
                    {
                        // Unit names are compared ignoring case.
                        if (mu.Name.Equals(mechanicalUnitName, StringComparison.OrdinalIgnoreCase))
                        {
                            return mu.Task;
                        }
                    }
                    // An empty string means no unit has that name.
                    return string.Empty;
                }
                finally
                {
                    // All units are disposed, including the one whose task name is being returned.
                    foreach (MechanicalUnit mu in aMechUnits)
                    {
                        mu.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Get the motion task for the given mechanical unit name
        /// </summary>
        /// <param name="mechanicalUnitName"></param>
        /// <returns></returns>
        public Task GetMotionTask(string mechanicalUnitName)
        {
            CreateController();
            // Resolves the unit name to its task name first.
            string taskName = GetMotionTaskName(mechanicalUnitName);

            if (string.IsNullOrEmpty(taskName))
            {
                // Null when no unit has that name, so the caller must check for null before using
                // the result.
                return null;
            }

            // A new task handle that the caller owns and must dispose.
            return _dravevioCtrl.Rapid.GetTask(taskName);
        }


        /// <summary>
        /// Get the robot task with the given name
        /// </summary>
        /// <param name="taskName"></param>
        /// <returns></returns>
        public Task GetRobotTask(string taskName)
        {
            CreateController();

            // A null or empty name returns null instead of asking the controller.
            if (string.IsNullOrEmpty(taskName))
            {
                return null;
            }
            // A new task handle owned by the caller.
            return _dravevioCtrl.Rapid.GetTask(taskName);
        }


        /// <summary>
        /// Load a rapid module in the specified task.
        /// </summary>
        /// <param name="taskName"></param>
        /// <param name="fileName"></param>
        /// <param name="mode"></param>
        public void LoadRapidModule(string taskName, string fileName, RapidLoadMode mode)
        {
            CreateController();
            try
            {
                // Stops all RAPID execution with the default stop mode before loading, even when
                // the target task was idle. The load mode from the caller decides how the file is
                // loaded.
                _dravevioCtrl.Rapid.Stop();
                using (Task task = _dravevioCtrl.Rapid.GetTask(taskName))
                {
                    // The file path is passed to the SDK unchanged.
                    task.LoadModuleFromFile(fileName, mode);
                }
            }
            catch (Exception t)
            {
                ExceptionHandler.ReThrowException(this, "LoadRapidModule", t);
				throw;
            }
        }

        /// <summary>
        /// Load a rapid program in the specified task.
        /// </summary>
        /// <param name="taskName"></param>
        /// <param name="fileName"></param>
        /// <param name="mode"></param>
        public void LoadRapidProgram(string taskName, string fileName, RapidLoadMode mode)
        {
            CreateController();
            try
            {
                // Stops execution the same way before loading a whole program into the task.
                _dravevioCtrl.Rapid.Stop();
                using (Task task = _dravevioCtrl.Rapid.GetTask(taskName))
                {
                    task.LoadProgramFromFile(fileName, mode);
                }
            }
            catch (Exception t)
            {
                ExceptionHandler.ReThrowException(this, "LoadRapidProgram", t);
				throw;
            }
        }

        /// <summary>
        /// Save a rapid program from the specified task.
        /// </summary>
        /// <param name="taskName"></param>
        /// <param name="progName"></param>
        /// <param name="directory"></param>
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public void SaveRapidProgram(string taskName, string progName, string directory)
        {
            CreateController();
            try
            {
                using (Task task = _dravevioCtrl.Rapid.GetTask(taskName))
                {
                    // Execution is stopped before the program is saved.
                    _dravevioCtrl.Rapid.Stop();
                    // The task's program name is set before saving, so the saved program carries
                    // progName. The task keeps the new name afterwards.
                    task.ProgramName = progName;
                    task.SaveProgramToFile(directory);
                }
            }
            catch (Exception t)
            {
                // Any failure is wrapped in a message naming the program and the directory.
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_SAVE_PROG"),
                    progName, directory), t);
            }
        }

        /// <summary>
        /// Delete the ram part of a specified task.
        /// </summary>
        /// <param name="taskName"></param>
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public void DeleteProgram(string taskName)
        {
            CreateController();
            try
            {
                using (Task task = _dravevioCtrl.Rapid.GetTask(taskName))
                {
                    // Removes the program from the task; failures are wrapped with the task name.
                    task.DeleteProgram();
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_DEL_PROG"),
                    taskName), t);
            }
        }

        /// <summary>
        /// Obtain the name of the loaded program from the specified task.
        /// </summary>
        /// <param name="taskName"></param>
        /// <returns></returns>
        public string GetProgramName(string taskName)
        {
            CreateController();
            try
            {
                using (Task task = _dravevioCtrl.Rapid.GetTask(taskName))
                {
                    // A null task handle yields an empty name instead of an exception.
                    return task == null ? string.Empty : task.ProgramName;
                }
            }
            catch (Exception t)
            {
                ExceptionHandler.ReThrowException(this, "GetProgramName", t);
				throw;
            }
        }

        /// <summary>
        /// Sets the name of the loaded program for the specified task.
        /// </summary>
        /// <param name="taskName"></param>
        /// <param name="programName"></param>
        public void SetProgramName(string taskName, string programName)
        {
            CreateController();
            try
            {
                using (Task task = _dravevioCtrl.Rapid.GetTask(taskName))
                {
                    // A null task handle silently skips the rename.
                    if (task != null)
                    {
                        task.ProgramName = programName;
                    }
                }
            }
            catch (Exception t)
            {
                ExceptionHandler.ReThrowException(this, "SetProgramName", t);
				throw;
            }
        }

        /// <summary>
        /// Save a specified module to the file system.
        /// </summary>
        /// <param name="taskName"></param>
        /// <param name="moduleName"></param>
        /// <param name="fileName"></param>
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public void SaveModule(string taskName, string moduleName, string fileName)
        {
            CreateController();
            try
            {
                using (Task task = _dravevioCtrl.Rapid.GetTask(taskName))
                {
                    using (Module module = task.GetModule(moduleName))
                    {
                        // A null module is skipped without error, so nothing tells the caller that
                        // nothing was saved.
                        if ((module != null))
                        {
                            module.SaveToFile(fileName);
                        }
                    }
                }
            }
            catch (Exception t)
            {
                // The error message names the module, the task and the target file.
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture, 
                    GRM.GetString("TXT_ABBCTRL_SAVE_MODULE"),
                    moduleName, taskName, fileName), t);
            }
        }

        #endregion

        #region Rapid Variable Data
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal RapidDataType GetRapidDataType(RapidVariablePath variablePath)
        {
            CreateController();
            try
            {
                using (Rapid rapid = _dravevioCtrl.Rapid)
                {
                    // The path object is turned into the controller's path text by Path().
                    return rapid.GetRapidDataType(variablePath.Path());
                }
            }
            catch (Exception e)
            {
                // The wrapped message includes the path so the failing symbol can be identified.
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture, 
                    GRM.GetString("TXT_ABBCTRL_DATATYPE_UNKNOWN"), 
                    variablePath), e);
            }
        }

        internal RapidData GetRapidData(RapidVariablePath variablePath)
        {
            try
            {
                CreateController();
                using (Rapid rapid = _dravevioCtrl.Rapid)
                {
                    // Every reader and writer in this region resolves its target through this
                    // call.
                    RapidData data = rapid.GetRapidData(variablePath.Path());
                    // A missing symbol is not treated as an error here: it is traced and null is
                    // returned. Callers that do not check for null then fail when they use the
                    // value and report it as their own read or write error.
                    if (data == null)
                    {
                        DRAVEVIO.Robotics.Diagnostics.Trace.WriteLine(String.Format(
                            CultureInfo.InvariantCulture,
                            GRM.GetString("TXT_ABBCTRL_VARIABLE_NOTDEF"),
                            variablePath));
                    }
                    return data;
                }
            }
            catch (Exception t)
            {
                ExceptionHandler.ReThrowException(this, "GetRapidData", t);
				throw;
            }
        }

        public RapidData GetRapidData(string taskName, string moduleName,
            string variableName)
        {
            // Builds the three-part path for a task, module and variable, and delegates to the
            // internal lookup.
            return GetRapidData(new RapidVariablePath(taskName, moduleName, variableName));
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        internal void ReadStringArray(ref Collection<string> stringArray, RapidVariablePath variablePath)
        {
            // Locks this instance, so the two string-array readers cannot run at the same time.
            // The other readers and writers do not take this lock.
            lock (this)
            {
                // The list is cleared first, so after a failure the caller's list holds only the
                // items read before the error.
                stringArray.Clear();
                CreateController();
                try
                {
                    using (RapidData rapidData = GetRapidData(variablePath))
                    {
                        // A value that is not an array leaves the list empty without an error.
                        if (rapidData.IsArray)
                        {
                            ArrayData arrayData = (ArrayData)rapidData.Value;
                            // RAPID arrays are indexed from 1, so an array of length 3 is read as
                            // items 1, 2 and 3.
                            for (int index = 1; index <= arrayData.Length; index++)
                            {
                                string stringValue = (string)(DRAVEVIO.Robotics.Controllers.RapidDomain.String)rapidData.ReadItem(index);
                                // Surrounding double quotes are removed; for example, the text
                                // "\"abc\"" becomes "abc". Quotes inside the text are kept.
                                stringArray.Add(stringValue.Trim(new char[] { '"' }));
                            }
                        }
                    }
                }
                catch (Exception t)
                {
                    throw new Exception(String.Format(
                        CultureInfo.InvariantCulture,
                        GRM.GetString("TXT_ABBCTRL_VAR_READ_NOK"), variablePath), t);
                }
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Collection<string> ReadStringArray(RapidVariablePath variablePath, params int[] index)
        {
            lock (this)
            {
                // A new list is returned on each call, so this overload never changes a caller's
                // collection.
                Collection<string> stringArray = new Collection<string>();
                CreateController();
                try
                {
                    using (RapidData rapidData = GetRapidData(variablePath))
                    {
                        if (rapidData.IsArray)
                        {
                            ArrayData arrayData = (ArrayData)rapidData.Value;
                            // The length of the last dimension is used. A 3 by 5 array gives 5
                            // items per row.
                            int length = arrayData.GetLength(arrayData.Rank - 1);
                            for (int item = 1; item <= length; item++)
                            {
                                // The number of indexes chooses the array shape. One index reads a
                                // row of a two-dimensional array, two indexes read a line of a
                                // three-dimensional array, and none reads a one-dimensional array.
                                // For example, index {2} on a 3 by 5 array reads [2,1] through
                                // [2,5].
                                switch (index.Length)
                                {
                                    case 1:
                                        stringArray.Add(arrayData[index[0], item].ToString().Trim(new char[] { '"' }));
                                        break;
                                    case 2:
                                        stringArray.Add(arrayData[index[0], index[1], item].ToString().Trim(new char[] { '"' }));
                                        break;
                                    default:
                                        // Any other index count, including none, falls back to
                                        // plain one-dimensional access.
                                        stringArray.Add(arrayData[item].ToString().Trim(new char[] { '"' }));
                                        break;
                                }
                            }
                        }
                    }
                    return stringArray;
                }
                catch (Exception t)
                {
                    throw new Exception(String.Format(
                        CultureInfo.InvariantCulture,
                        GRM.GetString("TXT_ABBCTRL_VAR_READ_NOK"), variablePath), t);
                }
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal void ReadBoolArray(ref Collection<bool> boolList, RapidVariablePath variablePath)
        {
            // Cleared first, as in the string reader; this reader takes no lock.
            boolList.Clear();
            CreateController();
            try
            {
                using (RapidData rapidData = GetRapidData(variablePath))
                {
                    if (rapidData.IsArray)
                    {
                        ArrayData arrayData = (ArrayData)rapidData.Value;
                        for (int index = 1; index <= arrayData.Length; index++)
                        {
                            // Items are read one by one, from 1 up to the array length.
                            boolList.Add((bool)(DRAVEVIO.Robotics.Controllers.RapidDomain.Bool)rapidData.ReadItem(index));
                        }
                    }
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_VAR_READ_NOK"), variablePath), t);
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        internal int GetRapidArraySize(RapidVariablePath variablePath)
        {
            CreateController();
            try
            {
                using (RapidData rapidData = GetRapidData(variablePath))
                {
                    // Returns 0 for a missing symbol or for a value that is not an array.
                    if (rapidData != null && rapidData.IsArray)
                    {
                        ArrayData arrayData = (ArrayData)rapidData.Value;
                        return arrayData.Length;
                    }
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_VAR_READ_NOK"), variablePath), t);
            }
            return 0;
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ArrayData ReadRapidArray(RapidVariablePath variablePath)
        {
            CreateController();
            try
            {
                using (RapidData rapidData = GetRapidData(variablePath))
                {
                    if (rapidData != null && rapidData.IsArray)
                    {
                        // The array value itself is returned, and null when the symbol is missing
                        // or not an array.
                        return (ArrayData)rapidData.Value;
                    }
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_VAR_READ_NOK"), variablePath), t);
            }
            return null;
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal void WriteArrayValue(RapidVariablePath variablePath, IRapidData ridNewValue, params int[] index)
        {
            CreateController();
            try
            {
                using (RapidData rapidData = GetRapidData(variablePath))
                {
                    // The indexes are passed to WriteItem as given, so they follow RAPID's
                    // numbering from 1.
                    rapidData.WriteItem(ridNewValue, index);
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_ERR_WRITE_VAR"),
                    variablePath), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal void WriteStringArray(Collection<string> stringArray, RapidVariablePath variablePath)
        {
            CreateController();
            try
            {
                using (RapidData rapidData = GetRapidData(variablePath))
                {
                    if (rapidData.IsArray)
                    {
                        ArrayData arrayData = (ArrayData)rapidData.Value;

                        // Writes only as many items as fit in both. Three strings into an array of
                        // 5 set items 1 to 3 and leave 4 and 5 unchanged; seven strings into the
                        // same array write only the first five.
                        int length = stringArray.Count < arrayData.Length ? stringArray.Count : arrayData.Length;
                        for (int index = 0; index < length; index++)
                        {
                            DRAVEVIO.Robotics.Controllers.RapidDomain.String stringValue = new DRAVEVIO.Robotics.Controllers.RapidDomain.String(stringArray[index]);
                            // List position 0 goes to RAPID item 1, so index + 1 maps the
                            // zero-based list onto the array.
                            rapidData.WriteItem(stringValue, index + 1);
                        }
                    }
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_ERR_WRITE_VAR"),
                    variablePath), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        internal UserDefined ReadRapidUserDefArrayValue(int index, RapidVariablePath variablePath)
        {
            CreateController();
            try
            {
                using (RapidData rapidData = GetRapidData(variablePath))
                {
                    // The returned record belongs to the caller, who should dispose it.
                    UserDefined udValue = (UserDefined)rapidData.ReadItem(index);
                    return udValue;
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                     CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_VAR_READ_NOK"),
                    variablePath), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal void WriteUserDefArrayValue(int index, int component, string value, RapidVariablePath variablePath)
        {
            CreateController();
            try
            {
                using (RapidData rapidData = GetRapidData(variablePath))
                {
                    // Reads the whole record item, changes one component, and writes the whole
                    // item back.
                    UserDefined userDefData = (UserDefined)rapidData.ReadItem(index);
                    try
                    {
                        // The text is parsed into the component at the given position of
                        // Components, and the record is then stored at the same index.
                        userDefData.Components[component].FillFromString(value);
                        rapidData.WriteItem(userDefData, index);
                    }
                    finally
                    {
                        // The temporary record is disposed whether or not the write succeeded.
                        userDefData.Dispose();
                    }
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_ERR_WRITE_VAR"), variablePath), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal void WriteUserDefArrayValue(int index, UserDefined value, RapidVariablePath variablePath)
        {
            CreateController();
            try
            {
                using (RapidData rapidData = GetRapidData(variablePath))
                {
                    // Replaces the whole record at the given index with the caller's value.
                    rapidData.WriteItem(value, index);
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_ERR_WRITE_VAR"), variablePath), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        internal void WriteUserDefArrayValue(int index, string userDefined, RapidVariablePath variablePath)
        {
            CreateController();
            try
            {
                using (RapidData rapidData = GetRapidData(variablePath))
                {
                    UserDefined userDefData = (UserDefined)rapidData.ReadItem(index);

                    try
                    {
                        // The whole record is filled from the text in one step and then written
                        // back.
                        userDefData.FillFromString(userDefined);
                        rapidData.WriteItem(userDefData, index);
                    }
                    finally
                    {
                        userDefData.Dispose();
                    }

                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_ERR_WRITE_VAR"), variablePath), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        internal void WriteRapidString(string value, RapidVariablePath variablePath)
        {
            CreateController();
            try
            {
                using (RapidData rapidData = GetRapidData(variablePath))
                {
                    // Replaces the entire value with a new RAPID string built from the text.
                    rapidData.Value = new DRAVEVIO.Robotics.Controllers.RapidDomain.String(value);
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_ERR_WRITE_VAR"), variablePath), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal void WriteRapidNumValue(double value, RapidVariablePath variablePath)
        {
            CreateController();
            try
            {
                using (RapidData rapidData = GetRapidData(variablePath))
                {
                    // Stores the double as a RAPID num.
                    rapidData.Value = new Num(value);
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_ERR_WRITE_VAR"), variablePath), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal void WriteRapidDNumValue(double value, RapidVariablePath variablePath)
        {
            CreateController();
            try
            {
                using (RapidData rapidData = GetRapidData(variablePath))
                {
                    // Stores the double as a Dnum value.
                    rapidData.Value = new Dnum(value);
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_ERR_WRITE_VAR"), variablePath), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        internal void WriteRapidInt32Value(Int32 value, RapidVariablePath variablePath)
        {
            CreateController();
            try
            {
                using (RapidData rapidData = GetRapidData(variablePath))
                {
                    // The integer is converted to a double and stored as a num.
                    rapidData.Value = new Num((double)value);
                }
            }
            catch (GeneralException ex)
            {
                // SDK failures are passed to GenerateException with the localized message. If that
                // handler returns, the original GeneralException is rethrown.
                ExceptionHandler.GenerateException(this, "RapidInt32Value", ex,
                    String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ABBCTRL_ERR_WRITE_VAR"), variablePath));
                throw;
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_ERR_WRITE_VAR"), variablePath), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        internal void WriteRapidBoolValue(bool value, RapidVariablePath variablePath)
        {
            CreateController();
            try
            {
                using (RapidData rapidData = GetRapidData(variablePath))
                {
                    // Replaces the value with a RAPID bool.
                    rapidData.Value = new DRAVEVIO.Robotics.Controllers.RapidDomain.Bool(value);
                }
            }
            catch(Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_ERR_WRITE_VAR"), variablePath), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal void WriteRobTargetValue(RobTarget value, RapidVariablePath variablePath)
        {
            CreateController();
            try
            {
                using (RapidData rapidData = GetRapidData(variablePath))
                {
                    // The robtarget object replaces the whole value.
                    rapidData.Value = value;
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_ERR_WRITE_VAR"), variablePath), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal void WriteRapidData(IRapidData value, RapidVariablePath variablePath)
        {
            CreateController();
            try
            {
                using (RapidData rapidData = GetRapidData(variablePath))
                {
                    // Any RAPID value object can be written here; the SDK decides whether it fits
                    // the declared type.
                    rapidData.Value = value;
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_ERR_WRITE_VAR"), variablePath), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        internal bool ReadRapidBooleanValue(RapidVariablePath variablePath)
        {
            CreateController();
            try
            {
                using (RapidData rapidData = GetRapidData(variablePath))
                {
                    // The value is converted from the RAPID bool type; a value of any other type
                    // fails the cast and is reported as a read error.
                    return (DRAVEVIO.Robotics.Controllers.RapidDomain.Bool)rapidData.Value;
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_VAR_READ_NOK"), variablePath), t);
            }
        }

        internal Int32 ReadRapidInt32Value(RapidVariablePath variablePath)
        {
            // Convert.ToInt32 rounds to the nearest integer with ties going to the even one, so
            // 2.5 gives 2 and 3.5 gives 4. Values outside the Int32 range throw OverflowException,
            // which is raised outside the wrapped read and so is not wrapped.
            return Convert.ToInt32(ReadRapidNumValue(variablePath));
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        internal double ReadRapidNumValue(RapidVariablePath variablePath)
        {
            CreateController();
            try
            {
                using (RapidData rapidData = GetRapidData(variablePath))
                {
                    // A value that is not a num fails the cast and is reported as a read error.
                    return (Num)rapidData.Value;
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_VAR_READ_NOK"), variablePath), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal string ReadRapidStringValue(RapidVariablePath variablePath)
        {
            CreateController();
            try
            {
                using (RapidData rapidData = GetRapidData(variablePath))
                {
                    // The value's text with surrounding double quotes removed.
                    return rapidData.Value.ToString().Trim(new char[] { '"' });
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_VAR_READ_NOK"), variablePath), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal string ReadRapidVariable(RapidVariablePath variablePath)
        {
            CreateController();
            try
            {
                using (RapidData rapidData = GetRapidData(variablePath))
                {
                    // The raw text of the value, with quotes and any structure text kept as the
                    // controller formats it.
                    return rapidData.Value.ToString();
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_VAR_READ_NOK"), variablePath), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal string[] ReadRapidStringValues(params RapidVariablePath[] variablePath)
        {
            // One result per path, in the same order as the arguments.
            string[] resultValues = new string[variablePath.Length];
            RapidVariablePath currSysNamePath = RapidVariablePath.Empty;
            CreateController();
            try
            {
                for (int i = 0; i < variablePath.Length; i++)
                {
                    // Remembers the current path so the error message names the one that failed.
                    currSysNamePath = variablePath[i];
                    using (RapidData rapidData = GetRapidData(variablePath[i]))
                    {
                        // A missing symbol gives an empty string instead of stopping the loop. A
                        // value that is not a string fails the cast and stops the whole read.
                        resultValues[i] = rapidData == null ? string.Empty : (string)(DRAVEVIO.Robotics.Controllers.RapidDomain.String)rapidData.Value;
                    }

                }
                return resultValues;
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_VAR_READ_NOK"), currSysNamePath), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal RobTarget ReadRapidRobTargetValue(RapidVariablePath variablePath)
        {
            CreateController();
            try
            {
                using (RapidData rapidData = GetRapidData(variablePath))
                {
                    // A value that is not a robtarget fails the cast and is reported as a read
                    // error.
                    return (RobTarget)rapidData.Value;
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_VAR_READ_NOK"), variablePath), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        internal UserDefined ReadRapidUserDefValue(RapidVariablePath variablePath)
        {
            CreateController();
            try
            {
                using (RapidData rapidData = GetRapidData(variablePath))
                {
                    // The returned record belongs to the caller.
                    return (UserDefined)rapidData.Value;
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_VAR_READ_NOK"), variablePath), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal void WriteRapidUserDefValue(int component, string value, RapidVariablePath variablePath)
        {
            CreateController();
            try
            {
                using (RapidData rapidData = GetRapidData(variablePath))
                {
                    // Reads the whole record, replaces one component, and writes the whole value
                    // back. The temporary record is disposed afterwards.
                    using (UserDefined userDefData = (UserDefined)rapidData.Value)
                    {
                        // The text is parsed into the component at the given position.
                        userDefData.Components[component].FillFromString(value);
                        rapidData.Value = userDefData;
                    }
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_ERR_WRITE_VAR"), variablePath), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal void WriteRapidUserDefValue(int component, bool value, RapidVariablePath variablePath)
        {
            CreateController();
            try
            {
                using (RapidData rapidData = GetRapidData(variablePath))
                {
                    using (UserDefined userDefData = (UserDefined)rapidData.Value)
                    {
                        // The component is replaced by a RAPID bool.
                        userDefData.Components[component] = new DRAVEVIO.Robotics.Controllers.RapidDomain.Bool(value);
                        rapidData.Value = userDefData;
                    }
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_ERR_WRITE_VAR"), variablePath), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal void WriteRapidUserDefValue(int component, double value, RapidVariablePath variablePath)
        {
            CreateController();
            try
            {
                using (RapidData rapidData = GetRapidData(variablePath))
                {
                    using (UserDefined userDefData = (UserDefined)rapidData.Value)
                    {
                        // The component is replaced by a num.
                        userDefData.Components[component] = new Num(value);
                        rapidData.Value = userDefData;
                    }
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_ERR_WRITE_VAR"), variablePath), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal void WriteRapidUserDefValue(int component, decimal value, RapidVariablePath variablePath)
        {
            CreateController();
            try
            {
                using (RapidData rapidData = GetRapidData(variablePath))
                {
                    using (UserDefined userDefData = (UserDefined) rapidData.Value)
                    {
                        // The decimal is converted to a double first, so digits beyond double
                        // precision are lost.
                        userDefData.Components[component] = new Num(Convert.ToDouble(value));
                        rapidData.Value = userDefData;
                    }
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_ERR_WRITE_VAR"), variablePath), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        internal void WriteRapidUserDefValue(string userDefined, RapidVariablePath variablePath)
        {
            CreateController();
            try
            {
                using (RapidData rapidData = GetRapidData(variablePath))
                {
                    // Constants are rejected before anything is changed, with a GeneralException
                    // carrying the wrong-declaration message.
                    if (rapidData.Type == SymbolTypes.RapidConstant)
                    {
                        throw new GeneralException(
                            String.Format(CultureInfo.InvariantCulture,
                                GRM.GetString("TXT_ABBCTRL_WRONG_DECLARATION"), variablePath),
                            "WriteRapidUserDefValue",
                            "DravevioController",
                            string.Empty);
                    }
                    UserDefined userDefData = (UserDefined)rapidData.Value;

                    try
                    {
                        // The whole record is filled from the text and then written back as one
                        // value.
                        userDefData.FillFromString(userDefined);
                        rapidData.Value = userDefData;
                    }
                    finally
                    {
                        userDefData.Dispose();
                    }
                }
            }
            catch (GeneralException ex)
            {
                // GeneralException, including the constant refusal above, goes through
                // ExceptionHandler and is rethrown unwrapped. Every other failure is wrapped
                // below.
                ExceptionHandler.ReThrowException(this, "WriteRapidUserDefValue", ex);
                throw;
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_ERR_WRITE_VAR"), variablePath), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public void CreateRapidData(
            string taskName, string moduleName, 
            string variableName, string dataType, 
            DRAVEVIO.Robotics.Controllers.RapidDomain.Scope scope, DRAVEVIO.Robotics.Controllers.RapidDomain.StorageType storage)
        {
            CreateController();
            try
            {
                using (Task task = _dravevioCtrl.Rapid.GetTask(taskName))
                {
                    using (Module module = task.GetModule(moduleName))
                    {
                        // A missing module, or a creation call that returns false, falls through
                        // to the bare exception below.
                        if (module != null)
                        {
                            if (module.CreateRapidData(variableName, dataType, scope, storage))
                            {
                                return;
                            }
                        }
                        // Thrown only to reach the catch, which replaces it with a message naming
                        // the task, module and variable.
                        throw new Exception();
                    }
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_CREATE_RAPIDDATA"),
                    new RapidVariablePath(taskName, moduleName, variableName)), t);
            }
        }
        #endregion

        #region DRAVEVIO IO

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public bool IsOutputWritable(Signal signal)
        {
            bool readWite = false;
            bool readWriteManMode = false;
            try
            {
                // The out parameters come back in the order manual, then auto. readWite receives
                // the manual flag and readWriteManMode the auto flag.
                IsOutputWritable(signal, out readWite,  out readWriteManMode);
            }
            catch(Exception e)
            {
                // Failures are logged and both flags stay false, so the signal is reported as not
                // writable.
                ExceptionHandler.HandleException(this, "IsOutputWritable", e);
            }

            // True only when the output is writable in both manual and auto mode. Writable in
            // manual only, for example, gives false.
            return readWite ? readWriteManMode: false;
        }

        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "2#")]
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "1#")]
        public void IsOutputWritable(Signal signal, out bool writableInManual, out bool writableInAuto)
        {
            CreateController();

            // Both flags start as false, and they stay false for inputs or for any signal type not
            // listed below.
            writableInManual = false;
            writableInAuto = false;

            try
            {
                // Only analog, digital and group outputs have their access checked.
                switch (signal.Type)
                {
                    case SignalType.AnalogOutput:
                    case SignalType.DigitalOutput:
                    case SignalType.GroupOutput:
                    {
                            // The signal's Access attribute names an EIO_ACCESS instance, and that
                            // instance's LocalManual and LocalAuto attributes hold the flags. A
                            // failed read returns an empty string rather than throwing.
                            string accessStr = ReadParameter(new ConfigDataPath("EIO", "EIO_SIGNAL", signal.Name, "Access"));
                            string localManStr = ReadParameter(new ConfigDataPath("EIO", "EIO_ACCESS", accessStr, "LocalManual"));
                            string localAutoStr = ReadParameter(new ConfigDataPath("EIO", "EIO_ACCESS", accessStr, "LocalAuto"));

                            // Convert.ToBoolean accepts "true" and "false" in any case. An empty
                            // string from a failed read throws FormatException, which the catch
                            // below records and rethrows.
                            writableInAuto = Convert.ToBoolean(localAutoStr, CultureInfo.InvariantCulture);
                            writableInManual = Convert.ToBoolean(localManStr, CultureInfo.InvariantCulture);
                        break;
                    }
                }
            }
            catch (Exception t)
            {
                ExceptionHandler.ReThrowException(this, "IsOutputWritable", t);
				throw;
            }
        }

        public void WriteDigitalSignal(string signalName, int value)
        {
            // A plain write, with no flank.
            WriteDigitalSignal(signalName, value, false);
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public void WriteDigitalSignal(string signalName, int value, bool flank)
        {
            CreateController();
            try
            {
                
                // An earlier flank write that is still pending is released here, so its restoring
                // inversion never happens.
                if (_doSignal != null)
                {
                    _doSignal.Changed -= new SignalChangedEventHandler(DoSignalOnChanged);
                    _doSignal.Dispose();
                }

                // The cast to DigitalSignal throws InvalidCastException for a signal of another
                // type. Only GeneralException is caught below, so that exception leaves the method
                // unchanged.
                _doSignal = (DigitalSignal)_dravevioCtrl.IOSystem.GetSignal(signalName);

                if (_doSignal == null)
                {
                    // This plain exception is not caught by the GeneralException handler below, so
                    // it reaches the caller as it is.
                    throw new Exception(String.Format(
                        CultureInfo.InvariantCulture,
                        GRM.GetString("TXT_ABBCTRL_SIGNAL_NOTDEF"),
                        signalName));
                }

                // With a flank, a signal that already holds the requested value is toggled to make
                // an edge. For example, a signal at 1 with a requested 1 is set to 0, and
                // DoSignalOnChanged then sets it back to 1.
                if (flank && value == (int)_doSignal.Value)
                {
                    // The handler is attached before Invert so that the change caused by the
                    // inversion is not missed.
                    _doSignal.Changed += new SignalChangedEventHandler(DoSignalOnChanged);
                    _doSignal.Invert();
                }
                else
                {
                    // Without a flank, or when the value differs, the value is written directly
                    // and the signal is released at once.
                    _doSignal.Value = value;

                    _doSignal.Dispose();
                    _doSignal = null;
                }
            }
            catch (GeneralException e)
            {
                // On an SDK failure, the pending signal is unhooked and released before the
                // wrapped exception is thrown.
                if (_doSignal != null)
                {
                    _doSignal.Changed -= new SignalChangedEventHandler(DoSignalOnChanged);
                    _doSignal.Dispose();
                    _doSignal = null;
                }

                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_ERR_WRITE_OUTP"),
                    signalName), e);
            }
        }

        private void DoSignalOnChanged(object sender, SignalChangedEventArgs e)
        {
            try
            {
                // Runs on the first Changed notification after the Invert. It unhooks itself,
                // inverts again to restore the requested level, and releases the signal.
                if (_doSignal != null)
                {
                    _doSignal.Changed -= new SignalChangedEventHandler(DoSignalOnChanged);
                    _doSignal.Invert();
                    _doSignal.Dispose();
                    _doSignal = null;
                }
            }
            catch (GeneralException e2)
            {
                // An SDK failure during the restoring inversion is logged only, because no caller
                // waits on this notification.
                ExceptionHandler.HandleException(this, "DoSignalOnChanged", e2);
            }
        }

        public void WriteDigitalSignal(string signalName, bool value)
        {
            // true becomes 1 and false becomes 0.
            WriteDigitalSignal(signalName, Convert.ToInt16(value));
        }

        public void PulseDigitalSignal(string signalName, int pulseDuration)
        {
            CreateController();
            try
            {
                // A signal of a type other than digital fails the cast.
                using (DigitalSignal signal = (DigitalSignal)_dravevioCtrl.IOSystem.GetSignal(signalName))
                {
                    if (signal != null)
                    {
                        // The pulse duration is passed to the SDK unchanged.
                        signal.Pulse(pulseDuration);
                    }
                    else
                    {
                        // This GeneralException is caught by the catch just below and wrapped
                        // again with the write-output message.
                        throw new GeneralException(String.Format(
                            CultureInfo.InvariantCulture,
                            GRM.GetString("TXT_ABBCTRL_SIGNAL_NOTDEF"),
                            signalName),
                            "PulseDigitalSignal", "DravevioController", string.Empty);
                    }
                }
            }
            catch (GeneralException t)
            {
                throw new GeneralException(t, "PulseDigitalSignal", "DravevioController", String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_ERR_WRITE_OUTP"),
                    signalName));
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public string[] GetSignalValues(params string[] signalNames)
        {
            // One result per signal name, in the same order as the arguments.
            string[] resultValues = new string[signalNames.Length];

            string currentSignal = "";
            CreateController();
            try
            {
                for (int i = 0; i < signalNames.Length; i++)
                {
                    // Remembers the current signal so the error message names the one that failed.
                    currentSignal = signalNames[i];
                    using (Signal signal = _dravevioCtrl.IOSystem.GetSignal(signalNames[i]))
                    {
                        // A missing signal reports "0". Values are formatted with the invariant
                        // culture, so a decimal point is always a dot.
                        resultValues[i] = signal != null ? signal.Value.ToString(CultureInfo.InvariantCulture) : "0";
                    }
                }

                return resultValues;
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_SIG_READ_NOK"), currentSignal), t);
            }
        }

        public Signal GetSignal(string signalName)
        {
            CreateController();

            try
            {
                using (IOSystem ioSysCtrl = _dravevioCtrl.IOSystem)
                {
                    // The caller owns the returned signal. An SDK GeneralException returns null
                    // instead of throwing.
                    return ioSysCtrl.GetSignal(signalName);
                }
            }
            catch (DRAVEVIO.Robotics.GeneralException)
            {
                return null;
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public void WriteSignal(string signalName, float value)
        {
            CreateController();
            try
            {
                using (Signal signal = _dravevioCtrl.IOSystem.GetSignal(signalName))
                {
                    if (signal != null)
                    {
                        // The value is written as a float, whatever the signal's type.
                        signal.Value = value;
                    }
                    else
                    {
                        // A missing signal throws a plain exception, which the GeneralException
                        // catch does not wrap. Only SDK failures get the write-output message.
                        throw new Exception(String.Format(
                            CultureInfo.InvariantCulture,
                            GRM.GetString("TXT_ABBCTRL_SIGNAL_NOTDEF"),
                            signalName));
                    }
                }
            }
            catch (GeneralException t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_ERR_WRITE_OUTP"),
                    signalName), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public void WriteGroupSignal(string signalName, uint newValue)
        {
            CreateController();
            try
            {
                using (GroupSignal signal = (GroupSignal)_dravevioCtrl.IOSystem.GetSignal(signalName))
                {
                    if (signal != null)
                    {
                        // Sets the whole group as an unsigned value.
                        signal.GroupValue = newValue;
                    }
                    else
                    {
                        throw new Exception(String.Format(
                            CultureInfo.InvariantCulture,
                            GRM.GetString("TXT_ABBCTRL_SIGNAL_NOTDEF"),
                            signalName));
                    }
                }
            }
            catch (GeneralException t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_ERR_WRITE_OUTP"),
                    signalName), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public void WriteAnalogSignal(string signalName, float newValue)
        {
            CreateController();
            try
            {
                using (AnalogSignal signal = (AnalogSignal)_dravevioCtrl.IOSystem.GetSignal(signalName))
                {
                    if (signal != null)
                    {
                        // Sets the analog value directly.
                        signal.Value = newValue;
                    }
                    else
                    {
                        throw new Exception(String.Format(
                            CultureInfo.InvariantCulture,
                            GRM.GetString("TXT_ABBCTRL_SIGNAL_NOTDEF"),
                            signalName));
                    }
                }
            }
            catch (GeneralException t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_ERR_WRITE_OUTP"),
                    signalName), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public float ReadSignalValue(string signalName)
        {
            CreateController();
            try
            {
                // A null or empty name returns 0 without contacting the controller.
                if (!string.IsNullOrEmpty(signalName))
                {
                    using (Signal signal = _dravevioCtrl.IOSystem.GetSignal(signalName))
                    {
                        if (signal != null)
                        {
                            return signal.Value;
                        }
                        // Thrown inside the try, so a missing signal is reported wrapped in the
                        // read-failure message.
                        throw new Exception(String.Format(
                            CultureInfo.InvariantCulture,
                            GRM.GetString("TXT_ABBCTRL_SIGNAL_NOTDEF"),
                            signalName));
                    }
                }
                return 0;
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_SIG_READ_NOK"), signalName), t);
            }
        }

        public SignalCollection GetAllDigitalInputs
        {
            get
            {
                CreateController();
                // Returns all digital inputs as a collection owned by the caller.
                SignalCollection signals = _dravevioCtrl.IOSystem.GetSignals(IOFilterTypes.DigitalInput);
                return signals;
            }
        }

        public SignalCollection GetAllDigitalOutputs
        {
            get
            {
                CreateController();
                // Returns all digital outputs, owned by the caller.
                SignalCollection signals = _dravevioCtrl.IOSystem.GetSignals(IOFilterTypes.DigitalOutput);
                return signals;
            }
        }

        
        public SignalCollection GetAllDigitalSignals
        {
            get
            {
                CreateController();
                // Returns every digital signal, inputs and outputs together, owned by the caller.
                SignalCollection signals = _dravevioCtrl.IOSystem.GetSignals(IOFilterTypes.AnyDigital);
                return signals;
            }
        }

        #endregion

        #region Filesystem functions

        /// <summary> 
        /// Local PC path 
        /// </summary>
        public string LocalFilePath
        {
            get
            {
                CreateController();
                // Each access gets a FileSystem object and disposes it afterwards.
                using (FileSystem fileSystem = _dravevioCtrl.FileSystem)
                {
                    return fileSystem.LocalDirectory;
                }
            }

            set
            {
                CreateController();
                using (FileSystem fileSystem = _dravevioCtrl.FileSystem)
                {
                    // Each set gets a FileSystem object, assigns the directory, and disposes the
                    // object afterwards.
                    fileSystem.LocalDirectory = value;
                }

            }
        }

        /// <summary> 
        /// Controller file and folder path 
        /// </summary>
        public string RemoteFilePath
        {
            get
            {
                CreateController();
                using (FileSystem fileSystem = _dravevioCtrl.FileSystem)
                {
                    return fileSystem.RemoteDirectory;
                }
            }

            set
            {
                CreateController();
                using (FileSystem fileSystem = _dravevioCtrl.FileSystem)
                {
                    fileSystem.RemoteDirectory = value;
                }
            }
        }

        internal string GetEnvironmentPath(EnvironmentPath path)
        {
            CreateController();

            try
            {
                using (FileSystem fileSystem = _dravevioCtrl.FileSystem)
                {
                    // Each enum value is mapped to a controller environment variable name.
                    switch (path)
                    {
                        case EnvironmentPath.Home:
                            return fileSystem.GetEnvironmentVariableValue("HOME");
                        case EnvironmentPath.System:
                            return fileSystem.GetEnvironmentVariableValue("SYSTEM");
                        case EnvironmentPath.Internal:
                            return fileSystem.GetEnvironmentVariableValue("INTERNAL");
                        case EnvironmentPath.Release:
                            return fileSystem.GetEnvironmentVariableValue("RELEASE");
                        case EnvironmentPath.Temp:
                            return fileSystem.GetEnvironmentVariableValue("TEMP");
                        default:
                            // Any other enum value returns an empty string.
                            return string.Empty;
                    }
                }
            }
            catch (Exception t)
            {
                ExceptionHandler.ReThrowException(this, "GetEnvironmentPath", t);
				throw;
            }
        }

        public string SystemPath
        {
            get
            {
                // Returns the controller's SYSTEM environment path.
                return GetEnvironmentPath(EnvironmentPath.System);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public void CopyFileFromController(string ctrlSubDir, string remoteFileName, string localFileName)
        {
            CreateController();
            try
            {
                using (FileSystem fileSystem = _dravevioCtrl.FileSystem)
                {
                    string localPath = fileSystem.LocalDirectory;
                    string systemDir;
                    // With a subfolder, the remote folder is "{RemoteDirectory}/{ctrlSubDir}";
                    // without one, it is RemoteDirectory itself.
                    if (!string.IsNullOrEmpty(ctrlSubDir))
                    {
                        systemDir = String.Format(CultureInfo.InvariantCulture,
                        "{0}/{1}", fileSystem.RemoteDirectory, ctrlSubDir);
                    }
                    else
                    {
                        systemDir = fileSystem.RemoteDirectory;
                    }

                    // make sure the directory exists
                    try
                    {
                        // A GeneralException from creating the remote folder is ignored, so a
                        // folder that is already there does not stop the copy.
                        fileSystem.CreateDirectory(systemDir);
                    }
                    catch (GeneralException)
                    {
                    }

                    // With RemoteDirectory "R", subfolder "S" and files "a.cfg" and "b.cfg", this
                    // copies "R/S/a.cfg" to "{LocalDirectory}/b.cfg".
                    fileSystem.GetFile(
                        String.Format(CultureInfo.InvariantCulture, "{0}/{1}", systemDir,
                                      remoteFileName),
                        String.Format(CultureInfo.InvariantCulture, "{0}/{1}", localPath,
                                      localFileName));
                }
            }
            catch (Exception t)
            {
                // The error message names only the remote file.
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_COPY_FROM_REMOTE"), remoteFileName), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public void CopyFileFromController(string remoteFileName, string localFileName)
        {
            CreateController();
            try
            {
                // A path starting with "/USB" is treated as a local drive and copied with
                // File.Copy, which overwrites the target.
                if (IsLocalUsb(remoteFileName))
                {
                    File.Copy(remoteFileName, localFileName, true);
                }
                else
                {
                    using (FileSystem fileSystem = _dravevioCtrl.FileSystem)
                    {
                        // Every other path is fetched from the controller with the two paths
                        // exactly as given.
                        fileSystem.GetFile(remoteFileName, localFileName);
                    }
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_COPY_FROM_REMOTE"), remoteFileName), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public void CopyFilesFromController(string ctrlSubDir, params string[] fileName)
        {
            string currentFileName = "";
            CreateController();
            try
            {
                using (FileSystem fileSystem = _dravevioCtrl.FileSystem)
                {
                    string localPath = fileSystem.LocalDirectory;
                    string systemDir;

                    if (!string.IsNullOrEmpty(ctrlSubDir))
                    {
                        systemDir = String.Format(CultureInfo.InvariantCulture,
                        "{0}/{1}", fileSystem.RemoteDirectory, ctrlSubDir);
                    }
                    else
                    {
                        systemDir = fileSystem.RemoteDirectory;
                    }

                    // Each file keeps its name on both sides. The loop stops at the first failure,
                    // and files copied before it remain.
                    for (int i = 0; i < fileName.Length; i++)
                    {
                        // Remembers the current file so the error message names the one that
                        // failed.
                        currentFileName = fileName[i];
                        fileSystem.GetFile(
                            String.Format(CultureInfo.InvariantCulture, "{0}/{1}", systemDir, fileName[i]),
                            String.Format(CultureInfo.InvariantCulture, "{0}/{1}", localPath, fileName[i]));
                    }
                }
            } 
            catch (Exception t)
            {
                throw new Exception(string.Format(
                    CultureInfo.InvariantCulture, GRM.GetString("TXT_ABBCTRL_COPY_FROM_REMOTE"), currentFileName), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public void CopyFilesToController(string ctrlSubDir, params string[] fileName)
        {
            string currentFileName = "";
            CreateController();
            try
            {
                using (FileSystem fileSystem = _dravevioCtrl.FileSystem)
                {
                    string localPath = fileSystem.LocalDirectory;
                    string systemDir;

                    if (!string.IsNullOrEmpty(ctrlSubDir))
                    {
                        systemDir = String.Format(CultureInfo.InvariantCulture,
                        "{0}/{1}", fileSystem.RemoteDirectory, ctrlSubDir);
                    }
                    else
                    {
                        systemDir = fileSystem.RemoteDirectory;
                    }

                    // The result of CreateRemoteDirectory is ignored; if the folder is really
                    // missing, PutFile reports it.
                    CreateRemoteDirectory(systemDir);
                    for (int i = 0; i < fileName.Length; i++)
                    {
                        currentFileName = fileName[i];
                        // Each local file from LocalDirectory is written under the same name into
                        // the remote folder.
                        fileSystem.PutFile(
                                String.Format(CultureInfo.InvariantCulture, "{0}/{1}", localPath, fileName[i]),
                            String.Format(CultureInfo.InvariantCulture, "{0}/{1}", systemDir, fileName[i]));
                    }
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_COPY_TO_REMOTE"), currentFileName), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public void CopyFileToController(string localPathFileName, string remotePathFileName)
        {
            CreateController();
            try
            {
                using (FileSystem fileSystem = _dravevioCtrl.FileSystem)
                {
                    // Creates the parent folder of the target first, ignoring the result.
                    CreateRemoteDirectory(Path.GetDirectoryName(remotePathFileName));
                    // Removes any existing target first. Its result is ignored, so a target that
                    // does not exist is fine.
                    DeleteRemoteFile(remotePathFileName);
                    // Both paths are passed as given; the local one is not joined with
                    // LocalDirectory.
                    fileSystem.PutFile(localPathFileName, remotePathFileName);
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_COPY_TO_REMOTE"), remotePathFileName), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public void CopyLocalFileToController(string localFileName, string remotePathFileName)
        {
            CreateController();
            try
            {
                using (FileSystem fileSystem = _dravevioCtrl.FileSystem)
                {
                    // Unlike the previous overload, the local name is relative to LocalDirectory.
                    string localPath = fileSystem.LocalDirectory;
                    CreateRemoteDirectory(Path.GetDirectoryName(remotePathFileName));
                    DeleteRemoteFile(remotePathFileName);
                    fileSystem.PutFile(
                        String.Format(CultureInfo.InvariantCulture, "{0}/{1}", localPath, localFileName), remotePathFileName);
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_COPY_TO_REMOTE"), remotePathFileName), t);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public void CopyFileToController(string fileName, string localSubDir, string remoteSubDir)
        {
            CreateController();
            string dirRemote = "";
            try
            {
                using (FileSystem fileSystem = _dravevioCtrl.FileSystem)
                {
                    string sourceDir;
                    string destinationDir;

                    // Each optional subfolder is appended to its base directory with a forward
                    // slash; an empty one means the base itself.
                    if (!string.IsNullOrEmpty(localSubDir))
                    {
                        sourceDir = String.Format(CultureInfo.InvariantCulture,
                        "{0}/{1}", fileSystem.LocalDirectory, localSubDir);
                    }
                    else
                    {
                        sourceDir = fileSystem.LocalDirectory;
                    }

                    if (!string.IsNullOrEmpty(remoteSubDir))
                    {
                        destinationDir = String.Format(CultureInfo.InvariantCulture,
                        "{0}/{1}", fileSystem.RemoteDirectory, remoteSubDir);
                    }
                    else
                    {
                        destinationDir = fileSystem.RemoteDirectory;
                    }
                    dirRemote = destinationDir;
                    // The destination folder is created first and the result is ignored.
                    CreateRemoteDirectory(dirRemote);
                    // The file keeps its name on both sides.
                    fileSystem.PutFile(
                        String.Format(CultureInfo.InvariantCulture, "{0}/{1}", sourceDir, fileName),
                        String.Format(CultureInfo.InvariantCulture, "{0}/{1}", dirRemote, fileName));
                }
            }
            catch (Exception t)
            {
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ABBCTRL_COPY_TO_REMOTE"),
                    new object[1]{String.Format(CultureInfo.InvariantCulture,
                        "{0}/ {1}", dirRemote, fileName)}),t);
            }
        }

        public void CopyFileOnController(string fileName, string sourceDirectory, string targetDirectory)
        {
            // Joins each folder with the file name and delegates to the two-path overload.
            CopyFileOnController(
                String.Format(CultureInfo.InvariantCulture, "{0}/{1}", sourceDirectory, fileName),
                String.Format(CultureInfo.InvariantCulture, "{0}/{1}", targetDirectory, fileName));
        }

        public void CopyFileOnController(string sourceFileName, string targetFileName)
        {
            try
            {
                // Copies on the controller by going through a local temporary file named
                // "Copy.tmp": first downloaded, then uploaded to the target.
                CopyFileFromController(sourceFileName, "Copy.tmp");
                CopyFileToController("Copy.tmp", targetFileName);
            }
            finally
            {
                // The temporary file is deleted even when either step fails. File.Delete does not
                // throw when the file is absent.
                File.Delete(
                    String.Format(CultureInfo.InvariantCulture, "{0}/{1}", LocalFilePath, "Copy.tmp"));
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public bool DeleteRemoteDirectory(string path)
        {
            CreateController();
            try
            {
                using (FileSystem ctrlFileSys = _dravevioCtrl.FileSystem)
                {
                    // Removes the remote folder; any failure returns false instead of throwing.
                    ctrlFileSys.RemoveDirectory(path);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public bool DeleteRemoteFile(string path)
        {
            CreateController();
            try
            {
                // Removes the remote file; any failure, including a missing file, returns false.
                using (FileSystem ctrlFileSys = _dravevioCtrl.FileSystem)
                {
                    ctrlFileSys.RemoveFile(path);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public bool RemoteFileExists(string path)
        {
            CreateController();
            try
            {
                // On Windows CE the controller file system is used, otherwise the local file system.
                if (Environment.OSVersion.Platform == PlatformID.WinCE)
                {
                    using (FileSystem ctrlFileSys = _dravevioCtrl.FileSystem)
                    {
                        // On the device, backslashes are turned into forward slashes before the
                        // controller file system is asked.
                        return ctrlFileSys.Exists(path.Replace("\\", "/"));
                    }
                }

                // On a PC, the path is checked on the local file system.
                return File.Exists(path);
            }
            catch (Exception t)
            {
                // Failures are traced and reported as "does not exist".
                ExceptionHandler.TraceHandledSystemExceptions(this, "RemoteFileExists", t);
                return false;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public bool CreateRemoteDirectory(string path)
        {
            CreateController();
            try
            {
                using (FileSystem ctrlFileSys = _dravevioCtrl.FileSystem)
                {
                    // True when the folder was created. Any failure, including an existing folder,
                    // returns false.
                    ctrlFileSys.CreateDirectory(path);
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        public static string SetDirSeparator(string pathName)
        {
            // Appends the platform separator when it is missing, so "C:\temp" becomes "C:\temp\"
            // on Windows and an existing trailing separator is left alone.
            if (!pathName.EndsWith(
                Path.DirectorySeparatorChar.ToString(CultureInfo.InvariantCulture),
                StringComparison.OrdinalIgnoreCase))
            {
                return string.Format(CultureInfo.InvariantCulture,
                    "{0}{1}", pathName, Path.DirectorySeparatorChar);
            }
            return pathName;
        }

        public static bool IsLocalUsb(string path)
        {
            bool isUsb = false;
            // Paths of three characters or fewer are never treated as USB. For example,
            // "/USB1/prog.mod" and "/usb" both give true, and "USB/x" gives false.
            if (path != null && path.Length > 3)
            {
                // The comparison ignores case under the current culture.
                isUsb = path.StartsWith("/USB", StringComparison.CurrentCultureIgnoreCase);
            }
            return isUsb;
        }

        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "0#")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "1#")]
        public bool CreateBackup(out string backupName, out string backupPath)
        {
            // Both outputs are set before anything can fail, so the caller always gets defined
            // strings.
            backupName = "";
            backupPath = "";
            CreateController();

            try
            {
                int counter = 0;
                string suffix = "";

                // create date time string
                string prefix = String.Format(CultureInfo.InvariantCulture,
                    "Backup_{0:yyyy_MM_dd}", _dravevioCtrl.DateTime);

                // The name prefix uses the controller's clock, not the PC's, formatted as
                // "Backup_" followed by the year, month and day with underscores.
                using (FileSystem ctrlFileSys = _dravevioCtrl.FileSystem)
                {
                    // Backups are placed under the controller location "(BACKUP$)". This value is
                    // also the drive passed to the second overload.
                    ctrlFileSys.RemoteDirectory = "(BACKUP$)";
                    // check if backup name is exist
                    try
                    {
                        // Probes for a system.xml in each candidate folder. If "Backup_<date>" and
                        // "Backup_<date>_V1" already exist, the loop ends with "Backup_<date>_V2".
                        while (ctrlFileSys.Exists(
                            String.Format(CultureInfo.InvariantCulture,
                                @"{0}\{1}{2}\system.xml", ctrlFileSys.RemoteDirectory, prefix, suffix)))
                        {
                            // backup with the same date already exists
                            counter++;
                            suffix = String.Format(CultureInfo.InvariantCulture, "_V{0}", counter);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure while probing is logged, the loop stops, and the suffix
                        // reached so far is used.
                        ExceptionHandler.HandleException(this, "CreateBackup", ex);
                    }

                    backupName = String.Format(CultureInfo.InvariantCulture,
                        "{0}{1}", prefix, suffix);
                    // The path handed back uses a forward slash, while the probe above used a
                    // backslash.
                    backupPath = String.Format(CultureInfo.InvariantCulture,
                        "{0}/{1}", ctrlFileSys.RemoteDirectory, backupName);
                    // The result tells whether the backup was started.
                    return CreateBackup(ctrlFileSys.RemoteDirectory, backupName);
                }
            }
            catch (Exception t)
            {
                ExceptionHandler.ReThrowException(this, "CreateBackup", t);
                throw;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public bool CreateBackup(string backupDrive, string backupPath)
        {
            CreateController();
            // Delete folder if it already exist
            try
            {
                // An existing folder with the same name is removed first, so the backup never
                // merges with an older one; a failure here is only logged.
                using (FileSystem ctrlFileSys = _dravevioCtrl.FileSystem)
                {
                    ctrlFileSys.RemoveDirectory(
                        String.Format(CultureInfo.InvariantCulture,
                            "{0}/{1}", backupDrive, backupPath));
                }
            }
            catch (Exception t)
            {
                ExceptionHandler.HandleException(this, "CreateBackup", t);
            }

            try
            {
                // The completion handler is attached before Backup is called, so a quick
                // completion cannot be missed.
                _dravevioCtrl.BackupFinished += new BackupEventHandler(_dravevioController_BackupFinished);
                _dravevioCtrl.Backup(
                    String.Format(CultureInfo.InvariantCulture,
                        "{0}/{1}", backupDrive, backupPath));
                // True means the request was accepted. Completion is reported later through
                // BackupFinished.
                return true;
            }
            catch
            {
                // When the start fails, the handler is removed again and false is returned.
                _dravevioCtrl.BackupFinished -= new BackupEventHandler(_dravevioController_BackupFinished);
                return false;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _dravevioController_BackupFinished(object sender, BackupEventArgs e)
        {
            try
            {
                // remove NewBackup
                _dravevioCtrl.BackupFinished -= new BackupEventHandler(_dravevioController_BackupFinished);
                // trigger BackupFinished to application
                if (BackupFinished != null)
                {
                    // The SDK's sender and arguments are forwarded unchanged to the application.
                    BackupFinished(sender, e);
                }
            }
            catch (Exception t)
            {
                ExceptionHandler.HandleException(this, "_dravevioController_BackupFinished", t);
            }
        }

        public bool BackupInProgress
        {
            get
            {
                CreateController();
                // Read live from the controller on every call.
                return _dravevioCtrl.BackupInProgress;
            }
        }
        #endregion

        #region Authorization functions
        /// <summary>
        /// Get the authorization to execute the user task
        /// Administrator has all access
        /// </summary>
        public bool GetAuthorizationSystemUserState(string grant)
        {
            CreateController();
            // The grant is checked by its name as a string, for the current user.
            return _dravevioCtrl.AuthorizationSystem.CheckDemandGrant(grant);
        }

        public bool GetAuthorizationSystemUserState(Grant grant)
        {
            CreateController();
            // The grant is checked as a Grant value, for the current user.
            return _dravevioCtrl.AuthorizationSystem.CheckDemandGrant(grant);
        }

        /// <summary>
        /// Check if the current user is administrator
        /// </summary>
        /// <returns></returns>
        public bool IsUserIsAdmin()
        {
            CreateController();
            // Checks the AdministrateSystem grant for the current user.
            return _dravevioCtrl.AuthorizationSystem.CheckDemandGrant(Grant.AdministrateSystem);
        }

        /// <summary>
        /// Check the given grant.
        /// </summary>
        /// <param name="grant"></param>
        /// <returns></returns>
        public static bool CheckControllerGrant(Grant grant)
        {
            // Static, so it opens a temporary controller connection of its own and disposes it,
            // independent of the shared instance.
            using (Controller ctrl = new Controller())
            {
                return ctrl.AuthorizationSystem.CheckDemandGrant(grant);
            }
        }

        /// <summary>
        /// Check if the current user has the right to save and load
        /// </summary>
        /// <returns></returns>
        public static bool CheckControllerGrants()
        {
            using (Controller ctrl = new Controller())
            {
                // Both WriteIO and ModifyRapidDataValue are required. The second check runs only
                // when the first passes.
                return ctrl.AuthorizationSystem.CheckDemandGrant(Grant.WriteIO) &&
                       ctrl.AuthorizationSystem.CheckDemandGrant(Grant.ModifyRapidDataValue);
            }
        }

        public void RestartController(RestartMode mode)
        {
            CreateController();
            // Restarts the controller in the given mode.
            _dravevioCtrl.Restart(mode);
        }

        #endregion Authorization functions

        #region Execution functions

        public void PPtoMain()
        {
            Task[] allRobotTasks = null;
            CreateController();
            try
            {
                // Resets the program pointer of all tasks at once. The catch below handles the
                // case where the controller refuses.
                _dravevioCtrl.Rapid.ResetProgramPointer();
            }
            catch (Exception) 
            {
                // Special treatment for external axes. If a step instruction on the external axes
                // is currently running, RAPID refuses PP to main. This way all such external
                // axis tasks are searched in order to cancel them before sending PPM.
                // There is no need to search for programs because program with other
                // execution types (i.e. Forward) could not be running at the same time.
                bool atLeastOneExtAxCancelled = false;
                // The task handles are disposed in the finally block below, on every exit path.
                allRobotTasks = _dravevioCtrl.Rapid.GetTasks();
                for (int count = 0; count < allRobotTasks.Length; count++)
                {
                    // Only normal tasks with external execution type that are currently running
                    // are cancelled.
                    if (allRobotTasks[count].TaskType == TaskType.Normal
                        && allRobotTasks[count].ExecutionType == ExecutionType.External
                        && allRobotTasks[count].ExecutionState == ExecutionState.Running)
                    {
                        atLeastOneExtAxCancelled = true;
                        this.CancelRapidRoutine(allRobotTasks[count].Name);
                    }
                }

                // When no such task existed, the original exception is rethrown. When at least one
                // was cancelled, the exception is swallowed and the program pointer is reset
                // again.
                if (!atLeastOneExtAxCancelled)
                {
                    throw;
                }
                _dravevioCtrl.Rapid.ResetProgramPointer();
            }
            finally
            {
                if (allRobotTasks != null)
                {
                    for (int count = 0; count < allRobotTasks.Length; count++)
                    {
                        // Every task handle fetched in the catch is released.
                        allRobotTasks[count].Dispose();
                        allRobotTasks[count] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Set the program pointers of the specified task to main
        /// </summary>
        /// <param name="taskName"></param>
        public void PPtoMain(string taskName)
        {
            // Forces the reset, whatever the task's execution state.
            PPtoMain(taskName, true);
        }

        public void PPtoMain(string taskName, bool forceReset)
        {
            try
            {
                CreateController();
                using (Task currTask = _dravevioCtrl.Rapid.GetTask(taskName))
                {
                    // Without forcing, the reset happens only when the task is in the Ready state;
                    // otherwise the method returns quietly.
                    if (!forceReset && (currTask.ExecutionState !=
                        DRAVEVIO.Robotics.Controllers.RapidDomain.ExecutionState.Ready))
                    {
                        return;
                    }
                    // A running routine in a normal task with external execution type is cancelled
                    // first, as the all-task variant does after a refusal.
                    if (currTask.TaskType == TaskType.Normal 
                        && currTask.ExecutionType == ExecutionType.External 
                        && currTask.ExecutionState == ExecutionState.Running)
                    {
                            currTask.CancelRoutine();
                    }
                    // Moves this task's program pointer to main.
                    currTask.ResetProgramPointer();
                }
            }
            catch (Exception t)
            {
                ExceptionHandler.ReThrowException(this, "PPtoMain", t);
				throw;
            }
        }

        public void ProgramStart()
        {
            CreateController();
            // Starts RAPID execution.
            _dravevioCtrl.Rapid.Start();
        }

        public void ProgramStop()
        {
            CreateController();
            // Stops all RAPID execution immediately, using StopMode.Immediate.
            _dravevioCtrl.Rapid.Stop(StopMode.Immediate);
        }
        #endregion

        #region Cross reference handling
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal void SetProgramPointer(RapidVariablePath variablePath)
        {
            // Takes the task, module and routine parts of the path.
            SetProgramPointer(variablePath.TaskName, variablePath.ModuleName, variablePath.RoutineName);
        }

        public void SetProgramPointer(string taskName, string moduleName, string routineName)
        {
            CreateController();
            using (Task task = _dravevioCtrl.Rapid.GetTask(taskName))
            {
                // Moves the program pointer of the given task to the routine in the named module.
                task.SetProgramPointer(moduleName, routineName);
            }
        }
        #endregion

        #region Configuration parameters

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal string ReadParameter(ConfigDataPath configPath)
        {
            try
            {
                CreateController();
                using (ConfigurationDatabase configDb = _dravevioCtrl.Configuration)
                {
                    // The path object is turned into the string array that the configuration
                    // database expects.
                    return configDb.Read(configPath.ToArray());
                }
            }
            catch (Exception t)
            {
                ExceptionHandler.HandleException(this, "ReadParameter", t);
                // Failures are logged and reported as an empty string, which callers such as
                // IsOutputWritable then see as the parameter's value.
                return string.Empty;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public double ReadParameter(double defaultValue, params string[] configPath)
        {
            try
            {
                // Delegates to the string overload, which itself returns an empty string on
                // failure.
                string value = ReadParameter(configPath);
                if (string.IsNullOrEmpty(value))
                {
                    return defaultValue;
                }
                // Parsed with the invariant culture, so "0.5" gives 0.5. Text such as "abc"
                // throws, and the catch returns the default.
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            catch (Exception t)
            {
                ExceptionHandler.HandleException(this, "ReadParameter", t);
                // Any failure falls back to defaultValue.
                return defaultValue;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public string ReadParameter(params string[] configPath)
        {
            try
            {
                CreateController();
                using (ConfigurationDatabase configDb = _dravevioCtrl.Configuration)
                {
                    return configDb.Read(configPath);
                }
            }
            catch (Exception t)
            {
                // Joins the path parts with backslashes for the log entry; for example,
                // {"EIO","EIO_SIGNAL","x","Access"} becomes "EIO\EIO_SIGNAL\x\Access".
                StringBuilder pathText = new StringBuilder();
                for (int i = 0; i < configPath.Length; i++)
                {
                    pathText.Append(configPath[i]);
                    if (i < configPath.Length - 1)
                    {
                        pathText.Append("\\");
                    }
                }
                ExceptionHandler.HandleException(this,
                    String.Format(CultureInfo.InvariantCulture, "ReadParameter: {0}", pathText), t);
                // The failure is logged with the joined path and reported as an empty string.
                return string.Empty;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal void WriteParameter(string value, ConfigDataPath configPath)
        {
            try
            {
                CreateController();
                using (ConfigurationDatabase configDb = _dravevioCtrl.Configuration)
                {
                    // Writes the value at the path given by the ConfigDataPath.
                    configDb.Write(value, configPath.ToArray());
                }
            }
            catch (Exception t)
            {
                // The failure goes to GenerateException with the path text attached.
                ExceptionHandler.GenerateException(this, "WriteParameter", t,
                    String.Format(CultureInfo.InvariantCulture, "Parameter: {0}", configPath.ToString()));
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public void WriteParameter(string value, params string[] configPath)
        {
            try
            {
                CreateController();
                using (ConfigurationDatabase configDb = _dravevioCtrl.Configuration)
                {
                    // Writes the value at the path given by the string parts.
                    configDb.Write(value, configPath);
                }
            }
            catch (Exception t)
            {
                StringBuilder pathText = new StringBuilder("");
                for (int i = 0; i < configPath.Length; i++)
                {
                    pathText.Append(configPath[i]);
                    if (i < configPath.Length - 1)
                    {
                        pathText.Append("\\");
                    }
                }
                // Unlike the reader, a failed write is thrown, wrapped with the backslash-joined
                // path.
                throw new Exception(String.Format(
                    CultureInfo.InvariantCulture, "Parameter: {0}", pathText), t);
            }
        }

        internal void SaveSystemParameter(ConfigDomainType domainType, string path)
        {
            try
            {
                // The file name comes from the enum value's name; a value named X is saved as
                // "X.cfg".
                SaveSystemParameterAs(domainType, path,
                    String.Format(CultureInfo.InvariantCulture, "{0}.cfg", domainType));
            }
            catch (Exception t)
            {
                ExceptionHandler.ReThrowException(this, "SaveSystemParameter", t);
                throw;
            }
        }

        internal void SaveSystemParameterAs(ConfigDomainType domainType, string path, string fileName)
        {
            try
            {
                CreateController();
                using (ConfigurationDatabase configDb = _dravevioCtrl.Configuration)
                {
                    // Saving a domain to a file is reached through reflection: a non-public
                    // GetDomain(string) on the database, then a non-public CfgDomain property,
                    // then a public SaveAs(string) on that object. If any of these members is
                    // missing, the lookup returns null and the next call throws, and the error is
                    // rethrown.
                    MethodInfo getDomainInfo = typeof(ConfigurationDatabase).GetMethod("GetDomain", BindingFlags.Instance | BindingFlags.NonPublic);
                    object domain = getDomainInfo.Invoke(configDb, new object[] { domainType.ToString() });
                    PropertyInfo cfgDomainInfo = domain.GetType().GetProperty("CfgDomain", BindingFlags.Instance | BindingFlags.NonPublic);
                    object cfgDomain = cfgDomainInfo.GetValue(domain, null);
                    MethodInfo saveAsInfo = cfgDomain.GetType().GetMethod("SaveAs", BindingFlags.Instance | BindingFlags.Public);
                    // The target is "{path}/{fileName}".
                    saveAsInfo.Invoke(cfgDomain, new object[] {
                        String.Format(CultureInfo.InvariantCulture, "{0}/{1}", path, fileName) });
                }
            }
            catch (Exception t)
            {
                ExceptionHandler.ReThrowException(this, "SaveSystemParameterAs", t);
                throw;
            }
        }

        #endregion

        #region Error body

        public string GetErrorBody(string xmlBody)
        {
            try
            {
                // Replaces each "<argN>" placeholder with the plain word, since each would
                // otherwise open an element that is never closed and the XML parser would fail.
                StringBuilder body = new StringBuilder(xmlBody);
                body.Replace("<arg1>", "arg1");
                body.Replace("<arg2>", "arg2");
                body.Replace("<arg3>", "arg3");
                body.Replace("<arg4>", "arg4");
                body.Replace("<arg5>", "arg5");

                XmlParserContext context = new XmlParserContext(null, null, null, XmlSpace.None);
                XmlTextReader reader = new XmlTextReader(body.ToString(), XmlNodeType.Document, context);
                // No external resources are resolved while parsing.
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;

                body = new StringBuilder();
                // Only the Description, Consequences, Causes and Actions elements are kept, in
                // document order; every other node is skipped.
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.Name)
                        {
                            case "Description":
                            case "Consequences":
                            case "Causes":
                            case "Actions":
                                // Each kept element becomes its name, a line break, its text and a
                                // blank line. For example, "<Description>Motor hot</Description>"
                                // gives "Description\r\nMotor hot\r\n\r\n".
                                body.Append(String.Format(CultureInfo.InvariantCulture,
                                    "{0}\r\n{1}\r\n\r\n", reader.Name, reader.ReadString()));
                                break;
                        }
                    }
                }
                // Closes the reader on success.
                reader.Close();
                return body.ToString();
            }
            catch (Exception t)
            {
                ExceptionHandler.ReThrowException(this, "GetErrorBody", t);
                throw;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "3#")]
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "1#")]
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "4#")]
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "2#")]
        public void GetErrorBodyDetails(string xmlBody, out string description, out string consequences, out string causes, out string actions)
        {
            description = "";
            consequences = "";
            causes = "";
            actions = "";
            try
            {
                // Replaces the same five placeholders as GetErrorBody before parsing.
                StringBuilder body = new StringBuilder(xmlBody);
                body.Replace("<arg1>", "arg1");
                body.Replace("<arg2>", "arg2");
                body.Replace("<arg3>", "arg3");
                body.Replace("<arg4>", "arg4");
                body.Replace("<arg5>", "arg5");

                XmlParserContext context = new XmlParserContext(null, null, null, XmlSpace.None);
                using (XmlTextReader reader = new XmlTextReader(body.ToString(), XmlNodeType.Document, context))
                {
                    reader.XmlResolver = null;
                    reader.WhitespaceHandling = WhitespaceHandling.None;
                    // Elements other than the four known names are skipped.
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            switch (reader.Name)
                            {
                                case "Description":
                                    // Trailing whitespace is removed. If an element name appears
                                    // more than once, the last occurrence wins.
                                    description = reader.ReadString().TrimEnd();
                                    break;
                                case "Consequences":
                                    consequences = reader.ReadString().TrimEnd();
                                    break;
                                case "Causes":
                                    causes = reader.ReadString().TrimEnd();
                                    break;
                                case "Actions":
                                    actions = reader.ReadString().TrimEnd();
                                    break;
                            }
                        }
                    }
                    reader.Close();
                }
            }
            catch (Exception t)
            {
                ExceptionHandler.ReThrowException(this, "GetErrorBodyDetails", t);
                throw;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "1#")]
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "2#")]
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "3#")]
        public void GetErrorBodyDetails(string xmlBody, out string description, out string consequences, out string causes)
        {
            description = "";
            consequences = "";
            causes = "";
            try
            {
                string actions;
                // The shorter overloads all chain here and discard the parts they do not return.
                GetErrorBodyDetails(xmlBody, out description, out consequences, out causes, out actions);
            }
            catch (Exception t)
            {
                ExceptionHandler.ReThrowException(this, "GetErrorBodyDetails", t);
                throw;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "1#")]
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "2#")]
        public void GetErrorBodyDetails(string xmlBody, out string description, out string consequences)
        {
            description = "";
            consequences = "";
            try
            {
                string causes;
                // Delegates to the three-output overload and drops the causes.
                GetErrorBodyDetails(xmlBody, out description, out consequences, out causes);
            }
            catch (Exception t)
            {
                ExceptionHandler.ReThrowException(this, "GetErrorBodyDetails", t);
                throw;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "1#")]
        public void GetErrorBodyDetails(string xmlBody, out string description)
        {
            description = "";
            try
            {
                string consequences;
                // Delegates to the two-output overload and keeps only the description.
                GetErrorBodyDetails(xmlBody, out description, out consequences);
            }
            catch (Exception t)
            {
                ExceptionHandler.ReThrowException(this, "GetErrorBodyDetails", t);
                throw;
            }
        }

        #endregion

        #region Eventlog
        public EventLogCategory GetEventLogCategory(int catId)
        {
            try
            {
                CreateController();
                // Gets one event log category by its id.
                return _dravevioCtrl.EventLog.GetCategory(catId);
            }
            catch (Exception t)
            {
                ExceptionHandler.ReThrowException(this, "GetEventLogCategory", t);
                throw;
            }
        }

        public EventLogCategory[] GetAllEventLogCategories()
        {
            try
            {
                CreateController();
                // Returns every category known to the event log.
                return _dravevioCtrl.EventLog.GetCategories();
            }
            catch (Exception t)
            {
                ExceptionHandler.ReThrowException(this, "GetAllEventLogCategories", t);
                throw;
            }

        }
        
        public object[] GetEventLogArguments(EventLogMessage msg)
        {
            try
            {
                //since it is not possible to get to these value through the SDK
                //the private fields and methodes are retrieved and used.
                
                Type t = typeof(EventLogMessage);
                // Reads the message's arguments through non-public fields: first "_dclMessage" on
                // the message, then "_arguments" on that inner object.
                FieldInfo dclMessFInfo = t.GetField("_dclMessage", BindingFlags.Instance | BindingFlags.NonPublic); 
                if (dclMessFInfo != null)
                {
                    // If this inner object is null, the next line throws, and the error is
                    // rethrown.
                    object o = dclMessFInfo.GetValue(msg);
                    FieldInfo argsFInfo = o.GetType().GetField("_arguments", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (argsFInfo != null)
                    {
                        object objArgs = argsFInfo.GetValue(o);
                        
                        // The field value is cast to object[]; a value of any other type fails the
                        // cast and is rethrown.
                        return (object[])objArgs;
                    }
                }
            }
            catch (Exception t)
            {
                ExceptionHandler.ReThrowException(this, "GetEventLogArguments", t);
                throw;
            }
            // Null means one of the two fields was not found on the type.
            return null;
        }

        #endregion

        #region configuration options
        public bool IsOptionPresent(string optionName)
        {
            try
            {
                // Asks the static SystemInfo whether the named option is installed.
                return DRAVEVIO.Robotics.Controllers.SystemInfoDomain.SystemInfo.IsOptionPresent(optionName);
            }
            catch (GeneralException e)
            {
                // An SDK failure is logged and the option is treated as absent.
                ExceptionHandler.HandleException(this, "IsOptionPresent", e);
            }
            return false;
        }
        #endregion configuration options
    }
}
