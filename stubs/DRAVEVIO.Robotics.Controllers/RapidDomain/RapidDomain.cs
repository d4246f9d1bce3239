// Stand-in for the controller API's RAPID domain (Rapid, Task, Module, Routine, RapidData,
// symbol search, execution and program pointers) over the simulated controller's program memory.
// There is no RAPID interpreter: start/stop, program pointer moves and routine calls change the
// execution state and pointers and raise the events; data changes only when written.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    #region Enumerations

    /// <summary>Symbol kinds; combined as flags in symbol searches.</summary>
    [Flags]
    public enum SymbolTypes
    {
        /// <summary>No kind.</summary>
        Unknown = 0,
        /// <summary>CONST data.</summary>
        RapidConstant = 0x1,
        /// <summary>VAR data.</summary>
        RapidVariable = 0x2,
        /// <summary>PERS data.</summary>
        RapidPersistent = 0x4,
        /// <summary>FUNC routines.</summary>
        RapidFunction = 0x8,
        /// <summary>PROC routines.</summary>
        RapidProcedure = 0x10,
        /// <summary>TRAP routines.</summary>
        RapidTrap = 0x20,
        /// <summary>Routine parameters (not held by the simulation).</summary>
        InputOutput = 0x40,
        /// <summary>Scalar bool data: the Type of a RapidData declared <c>bool</c>.</summary>
        RAPIDBool = 0x80,
        /// <summary>Search: data of any kind (scalar).</summary>
        UserSimple = 0x100,
        /// <summary>Search: data of any kind (arrays).</summary>
        UserArray = 0x200,
        /// <summary>Search: data of any kind.</summary>
        UserInfo = 0x400,
        /// <summary>Same as RapidVariable.</summary>
        Var = RapidVariable,
        /// <summary>Same as RapidPersistent.</summary>
        PersistentVariable = RapidPersistent,
        /// <summary>VAR or PERS data.</summary>
        VariableOrPersistent = RapidVariable | RapidPersistent,
        /// <summary>Every kind.</summary>
        All = 0x7FF,
    }

    /// <summary>How a symbol search interprets its name argument.</summary>
    public enum SymbolSearchMethod
    {
        /// <summary>Name as a regular expression.</summary>
        RegularExpression,
        /// <summary>Search by data type.</summary>
        RapidDataType,
    }

    /// <summary>Program execution status of the controller. Stopped, Ready and Runnable are the same status: not executing.</summary>
    public enum ExecutionStatus
    {
        /// <summary>Not known.</summary>
        Unknown = 0,
        /// <summary>Executing.</summary>
        Running = 1,
        /// <summary>Not executing.</summary>
        Stopped = 2,
        /// <summary>Not executing (same as Stopped).</summary>
        Ready = Stopped,
        /// <summary>Not executing, can be started (same as Stopped).</summary>
        Runnable = Stopped,
    }

    /// <summary>Execution state of a task.</summary>
    public enum ExecutionState
    {
        /// <summary>No state.</summary>
        None,
        /// <summary>Task not initialised.</summary>
        NotInit,
        /// <summary>Stopped without a program pointer.</summary>
        NoProgramPointer,
        /// <summary>Stopped with the program pointer at the start of a routine (after PP to main or a routine call).</summary>
        Ready,
        /// <summary>Executing.</summary>
        Running,
        /// <summary>Stopped.</summary>
        Stopped,
    }

    /// <summary>What a task executes.</summary>
    public enum ExecutionType
    {
        /// <summary>Nothing.</summary>
        None,
        /// <summary>The program (normal execution).</summary>
        Cycle,
        /// <summary>A called routine.</summary>
        Forward,
        /// <summary>A service routine.</summary>
        Service,
        /// <summary>An externally started routine.</summary>
        External,
    }

    /// <summary>Task type (SYS CAB_TASKS Type).</summary>
    public enum TaskType
    {
        /// <summary>NORMAL.</summary>
        Normal,
        /// <summary>STATIC.</summary>
        Static,
        /// <summary>SEMISTATIC.</summary>
        SemiStatic,
    }

    /// <summary>Kind of module.</summary>
    public enum ModuleType
    {
        /// <summary>Program module.</summary>
        ProgramModule,
        /// <summary>System module (SYSMODULE attribute).</summary>
        SysModule,
    }

    /// <summary>How modules are loaded.</summary>
    public enum RapidLoadMode
    {
        /// <summary>Add to the loaded modules; a module of the same name is an error.</summary>
        Add,
        /// <summary>Replace (a program replaces the program modules; a module replaces its namesake).</summary>
        Replace,
    }

    /// <summary>How stopping ends motion.</summary>
    public enum StopMode
    {
        /// <summary>At the end of the cycle.</summary>
        Cycle,
        /// <summary>At the end of the instruction.</summary>
        Instruction,
        /// <summary>At once.</summary>
        Immediate,
    }

    /// <summary>How the robot regains its path when a called routine starts.</summary>
    public enum RegainMode
    {
        /// <summary>Regain to the path.</summary>
        Regain,
        /// <summary>Continue from the closest motion pointer.</summary>
        ContinueFromClosestMotionPointer,
        /// <summary>Continue from anywhere.</summary>
        ContinueAnywhere,
    }

    /// <summary>Result of a routine call.</summary>
    public enum StartResult
    {
        /// <summary>Called.</summary>
        Ok,
        /// <summary>Could not be started (path regain needed).</summary>
        CouldNotBeStarted,
        /// <summary>Not started in the current operating mode.</summary>
        NotStartedDueToIncorrectMode,
    }

    /// <summary>Scope of created data.</summary>
    public enum Scope
    {
        /// <summary>Visible in the task.</summary>
        Global,
        /// <summary>LOCAL to the module.</summary>
        Local,
        /// <summary>TASK (task persistent).</summary>
        Task,
    }

    /// <summary>Storage of created data.</summary>
    public enum StorageType
    {
        /// <summary>VAR.</summary>
        Variable,
        /// <summary>PERS.</summary>
        Persistent,
        /// <summary>CONST.</summary>
        Constant,
    }

    #endregion

    #region Events

    /// <summary>Handler of RapidData.ValueChanged.</summary>
    public delegate void DataValueChangedEventHandler(object sender, DataValueChangedEventArgs e);

    /// <summary>Arguments of RapidData.ValueChanged.</summary>
    public class DataValueChangedEventArgs : EventArgs
    {
    }

    /// <summary>Handler of Rapid.ExecutionStatusChanged.</summary>
    public delegate void ExecutionStatusChangedEventHandler(object sender, ExecutionStatusChangedEventArgs e);

    /// <summary>Arguments of Rapid.ExecutionStatusChanged.</summary>
    public class ExecutionStatusChangedEventArgs : EventArgs
    {
        internal ExecutionStatusChangedEventArgs(ExecutionStatus status)
        {
            NewStatus = status;
        }

        /// <summary>The new status.</summary>
        public ExecutionStatus NewStatus { get; private set; }
    }

    /// <summary>Handler of Task.ExecutionStateChanged.</summary>
    public delegate void ExecutionStateChangedEventHandler(object sender, ExecutionStateChangedEventArgs e);

    /// <summary>Arguments of Task.ExecutionStateChanged.</summary>
    public class ExecutionStateChangedEventArgs : EventArgs
    {
        internal ExecutionStateChangedEventArgs(ExecutionState state)
        {
            ExecutionState = state;
        }

        /// <summary>The new state.</summary>
        public ExecutionState ExecutionState { get; private set; }
    }

    /// <summary>Handler of Task.ProgramPointerChanged / MotionPointerChanged.</summary>
    public delegate void PPChangedEventHandler(object sender, PPChangedEventArgs e);

    /// <summary>Arguments of Task.ProgramPointerChanged / MotionPointerChanged.</summary>
    public class PPChangedEventArgs : EventArgs
    {
        internal PPChangedEventArgs(ProgramPointer pointer)
        {
            ProgramPointer = pointer;
        }

        /// <summary>The new pointer.</summary>
        public ProgramPointer ProgramPointer { get; private set; }
    }

    #endregion

    #region Pointers and text positions

    /// <summary>A position in a module's text (row and column 1-based).</summary>
    public struct TextPosition
    {
        internal TextPosition(int row, int column)
        {
            Row = row;
            Column = column;
        }

        /// <summary>Row, 1-based.</summary>
        public int Row { get; private set; }

        /// <summary>Column, 1-based.</summary>
        public int Column { get; private set; }
    }

    /// <summary>A text range in a module.</summary>
    public struct TextRange
    {
        internal TextRange(TextPosition begin, TextPosition end)
        {
            Begin = begin;
            End = end;
        }

        /// <summary>First position.</summary>
        public TextPosition Begin { get; private set; }

        /// <summary>Position after the last character.</summary>
        public TextPosition End { get; private set; }
    }

    /// <summary>A program or motion pointer: module, routine and the text it points at.</summary>
    public class ProgramPointer
    {
        internal ProgramPointer(PointerData data)
        {
            Module = data.Module;
            Routine = data.Routine;
            Start = new TextPosition(data.StartRow, data.StartColumn);
            End = new TextPosition(data.EndRow, data.EndColumn);
        }

        /// <summary>Module name; empty without a pointer.</summary>
        public string Module { get; private set; }

        /// <summary>Routine name; empty without a pointer.</summary>
        public string Routine { get; private set; }

        /// <summary>Start of the text pointed at.</summary>
        public TextPosition Start { get; private set; }

        /// <summary>End of the text pointed at (exclusive).</summary>
        public TextPosition End { get; private set; }
    }

    #endregion

    /// <summary>The RAPID domain of a controller: tasks, execution and data access.</summary>
    public class Rapid : IDisposable
    {
        private readonly SimState _state;
        private ExecutionStatusChangedEventHandler _statusChanged;

        internal Rapid(SimState state)
        {
            _state = state;
        }

        /// <summary>Raised when the execution status changes.</summary>
        public event ExecutionStatusChangedEventHandler ExecutionStatusChanged
        {
            add { lock (SimState.Sync) { _statusChanged += value; } }
            remove { lock (SimState.Sync) { _statusChanged -= value; } }
        }

        /// <summary>Current execution status.</summary>
        public ExecutionStatus ExecutionStatus
        {
            get { return _state.ExecutionStatus; }
        }

        internal void OnStatusChanged(ExecutionStatus status)
        {
            ExecutionStatusChangedEventHandler handler = _statusChanged;
            if (handler != null)
            {
                handler(this, new ExecutionStatusChangedEventArgs(status));
            }
        }

        /// <summary>The task of that name; throws GeneralException when there is none.</summary>
        public Task GetTask(string name)
        {
            return new Task(_state, _state.GetTask(name));
        }

        /// <summary>All tasks in configuration order.</summary>
        public Task[] GetTasks()
        {
            return _state.Tasks.ConvertAll(t => new Task(_state, t)).ToArray();
        }

        /// <summary>Starts execution of all tasks that have a program pointer; needs motors on.</summary>
        public void Start()
        {
            _state.Change(() =>
            {
                if (_state.State != ControllerState.MotorsOn)
                {
                    throw new GeneralException("Program start refused: the motors are not on.");
                }
                TaskModel noPointer = _state.Tasks.Find(t => t.Type == TaskType.Normal && !t.ProgramPointer.IsSet && t.Modules.Count > 0);
                if (noPointer != null)
                {
                    throw new GeneralException("Program start refused: task " + noPointer.Name + " has no program pointer.");
                }
                _state.ExecutionStatus = ExecutionStatus.Running;
                foreach (TaskModel t in _state.Tasks)
                {
                    if (t.ProgramPointer.IsSet)
                    {
                        t.State = ExecutionState.Running;
                    }
                }
            });
        }

        /// <summary>Stops execution.</summary>
        public void Stop()
        {
            Stop(StopMode.Instruction);
        }

        /// <summary>Stops execution.</summary>
        public void Stop(StopMode mode)
        {
            _state.Change(() =>
            {
                _state.ExecutionStatus = ExecutionStatus.Stopped;
                foreach (TaskModel t in _state.Tasks)
                {
                    if (t.State == ExecutionState.Running)
                    {
                        t.State = ExecutionState.Stopped;
                    }
                }
            });
        }

        /// <summary>Sets the program pointer of every normal task to main.</summary>
        public void ResetProgramPointer()
        {
            _state.Change(() =>
            {
                foreach (TaskModel t in _state.Tasks)
                {
                    if (t.Type == TaskType.Normal)
                    {
                        Task.PointerToMain(_state, t);
                    }
                }
            });
        }

        /// <summary>Data at a path [task, module, name] or [name]; null when there is no such data.</summary>
        public RapidData GetRapidData(string[] path)
        {
            DataDecl decl = _state.FindData(path);
            return decl == null ? null : new RapidData(decl);
        }

        /// <summary>The data type of the data at a path.</summary>
        public RapidDataType GetRapidDataType(string[] path)
        {
            DataDecl decl = _state.FindData(path);
            if (decl == null)
            {
                throw new GeneralException("No RAPID data at " + string.Join("/", path));
            }
            return new RapidDataType(decl.TypeName);
        }

        /// <summary>Nothing to release: the controller keeps this object.</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>A RAPID data type.</summary>
    public class RapidDataType
    {
        private readonly string _name;

        internal RapidDataType(string name)
        {
            _name = name;
        }

        /// <summary>The type name, e.g. <c>num</c>.</summary>
        public override string ToString()
        {
            return _name;
        }
    }

    /// <summary>A RAPID task.</summary>
    public class Task : IDisposable
    {
        private readonly SimState _state;
        private readonly TaskModel _task;
        private ExecutionStateChangedEventHandler _stateChanged;
        private PPChangedEventHandler _ppChanged;
        private PPChangedEventHandler _mpChanged;

        internal Task(SimState state, TaskModel task)
        {
            _state = state;
            _task = task;
        }

        /// <summary>Raised when the execution state of the task changes.</summary>
        public event ExecutionStateChangedEventHandler ExecutionStateChanged
        {
            add { lock (SimState.Sync) { _stateChanged += value; Watch(); } }
            remove { lock (SimState.Sync) { _stateChanged -= value; Watch(); } }
        }

        /// <summary>Raised when the program pointer moves.</summary>
        public event PPChangedEventHandler ProgramPointerChanged
        {
            add { lock (SimState.Sync) { _ppChanged += value; Watch(); } }
            remove { lock (SimState.Sync) { _ppChanged -= value; Watch(); } }
        }

        /// <summary>Raised when the motion pointer moves.</summary>
        public event PPChangedEventHandler MotionPointerChanged
        {
            add { lock (SimState.Sync) { _mpChanged += value; Watch(); } }
            remove { lock (SimState.Sync) { _mpChanged -= value; Watch(); } }
        }

        private void Watch()
        {
            bool watching = _stateChanged != null || _ppChanged != null || _mpChanged != null;
            _task.Watchers.Remove(this);
            if (watching)
            {
                _task.Watchers.Add(this);
            }
        }

        internal void Notify(bool state, bool pp, bool mp)
        {
            if (state && _stateChanged != null)
            {
                _stateChanged(this, new ExecutionStateChangedEventArgs(_task.State));
            }
            if (pp && _ppChanged != null)
            {
                _ppChanged(this, new PPChangedEventArgs(new ProgramPointer(_task.ProgramPointer)));
            }
            if (mp && _mpChanged != null)
            {
                _mpChanged(this, new PPChangedEventArgs(new ProgramPointer(_task.MotionPointer)));
            }
        }

        /// <summary>Task name.</summary>
        public string Name
        {
            get { return _task.Name; }
        }

        /// <summary>Task type.</summary>
        public TaskType TaskType
        {
            get { return _task.Type; }
        }

        /// <summary>Execution state.</summary>
        public ExecutionState ExecutionState
        {
            get { return _task.State; }
        }

        /// <summary>What the task executes: the program (Cycle) or a called routine (Forward).</summary>
        public ExecutionType ExecutionType
        {
            get { return _task.ExecutionType; }
        }

        /// <summary>The motion pointer: the target of the first move instruction from the program pointer on.</summary>
        public ProgramPointer MotionPointer
        {
            get { return new ProgramPointer(_task.MotionPointer); }
        }

        /// <summary>Program name.</summary>
        public string ProgramName
        {
            get { return _task.ProgramName; }
            set { lock (SimState.Sync) { _task.ProgramName = value ?? string.Empty; } }
        }

        /// <summary>The module of that name, or null.</summary>
        public Module GetModule(string name)
        {
            ModuleModel m = _task.FindModule(name);
            return m == null ? null : new Module(_state, m);
        }

        /// <summary>The loaded modules in load order.</summary>
        public Module[] GetModules()
        {
            lock (SimState.Sync)
            {
                return _task.Modules.ConvertAll(m => new Module(_state, m)).ToArray();
            }
        }

        /// <summary>
        /// Symbols of the task (module data and routines, module by module in declaration order)
        /// of the kinds in <c>SymbolType</c>, of data type <paramref name="dataType"/> (empty: any;
        /// routines only with an empty type) and whose name matches the regular expression
        /// <paramref name="regex"/> (ignoring case; empty: any).
        /// </summary>
        public RapidSymbol[] SearchRapidSymbol(RapidSymbolSearchProperties properties, string dataType, string regex)
        {
            const SymbolTypes kinds = SymbolTypes.RapidConstant | SymbolTypes.RapidVariable | SymbolTypes.RapidPersistent;
            SymbolTypes mask = properties.SymbolType;
            bool anyData = (mask & kinds) == 0 && (mask & (SymbolTypes.UserSimple | SymbolTypes.UserArray | SymbolTypes.UserInfo | SymbolTypes.RAPIDBool)) != 0;
            Regex rx = string.IsNullOrEmpty(regex) ? null : new Regex(regex, RegexOptions.IgnoreCase);
            List<RapidSymbol> found = new List<RapidSymbol>();
            lock (SimState.Sync)
            {
                foreach (ModuleModel m in _task.Modules)
                {
                    foreach (DataDecl d in m.Data)
                    {
                        if ((anyData || (mask & d.Kind) != 0)
                            && (string.IsNullOrEmpty(dataType) || d.TypeName.Equals(dataType, StringComparison.OrdinalIgnoreCase))
                            && (rx == null || rx.IsMatch(d.Name)))
                        {
                            found.Add(new RapidSymbol(new[] { _task.Name, m.Name, d.Name }, d.Kind));
                        }
                    }
                    if (!string.IsNullOrEmpty(dataType))
                    {
                        continue;
                    }
                    foreach (RoutineDecl r in m.Routines)
                    {
                        if ((mask & r.SymbolType) != 0 && (rx == null || rx.IsMatch(r.Name)))
                        {
                            found.Add(new RapidSymbol(new[] { _task.Name, m.Name, r.Name }, r.SymbolType));
                        }
                    }
                }
            }
            return found.ToArray();
        }

        /// <summary>Moves the program pointer to main; without a main routine the task has no program pointer.</summary>
        public void ResetProgramPointer()
        {
            _state.Change(() => PointerToMain(_state, _task));
        }

        internal static void PointerToMain(SimState state, TaskModel task)
        {
            if (state.ExecutionStatus == ExecutionStatus.Running && task.State == ExecutionState.Running)
            {
                throw new GeneralException("The program pointer cannot be moved while task " + task.Name + " is running.");
            }
            task.ExecutionType = ExecutionType.Cycle;
            task.CallerPointer = null;
            task.SetPointer(task.MainRoutine, ExecutionState.Ready);
        }

        /// <summary>Moves the program pointer to the first statement of a routine.</summary>
        public void SetProgramPointer(string module, string routine)
        {
            _state.Change(() =>
            {
                if (_task.State == ExecutionState.Running)
                {
                    throw new GeneralException("The program pointer cannot be moved while task " + _task.Name + " is running.");
                }
                RoutineDecl r = _task.FindRoutine(module, routine);
                if (r == null)
                {
                    throw new GeneralException(string.Format(CultureInfo.InvariantCulture, "No routine {0} in module {1} of task {2}.", routine, module, _task.Name));
                }
                _task.SetPointer(r, r == _task.MainRoutine ? ExecutionState.Ready : ExecutionState.Stopped);
            });
        }

        /// <summary>Calls a procedure: the program pointer moves to it and the task executes a called routine (Forward) until CancelRoutine.</summary>
        public StartResult CallRoutine(string routine)
        {
            return CallRoutine(routine, RegainMode.Regain);
        }

        /// <summary>Calls a procedure with the given path regain.</summary>
        public StartResult CallRoutine(string routine, RegainMode mode)
        {
            _state.Change(() =>
            {
                if (_state.ExecutionStatus == ExecutionStatus.Running)
                {
                    throw new InvalidOperationException("A routine cannot be called while the program is running.");
                }
                RoutineDecl r = _task.FindRoutine(null, routine);
                if (r == null || r.Kind != "PROC")
                {
                    throw new GeneralException(string.Format(CultureInfo.InvariantCulture, "No procedure {0} in task {1}.", routine, _task.Name));
                }
                if (_task.ExecutionType != ExecutionType.Forward)
                {
                    _task.CallerPointer = _task.ProgramPointer;
                    _task.CallerState = _task.State;
                }
                _task.ExecutionType = ExecutionType.Forward;
                _task.SetPointer(r, ExecutionState.Ready);
            });
            return StartResult.Ok;
        }

        /// <summary>Ends a routine call: the program pointer returns to where it was.</summary>
        public void CancelRoutine()
        {
            _state.Change(() =>
            {
                if (_task.ExecutionType != ExecutionType.Forward)
                {
                    return;
                }
                PointerData back = _task.CallerPointer ?? PointerData.None;
                _task.ExecutionType = ExecutionType.Cycle;
                _task.CallerPointer = null;
                RoutineDecl r = _task.FindRoutine(back.Module, back.Routine);
                _task.SetPointer(r, _task.CallerState == ExecutionState.Ready ? ExecutionState.Ready : ExecutionState.Stopped);
                if (r != null)
                {
                    _task.ProgramPointer = back;
                }
            });
        }

        /// <summary>Loads a module file into the task.</summary>
        public void LoadModuleFromFile(string fileName, RapidLoadMode mode)
        {
            ModuleModel m = ModuleModel.Load(_state.ResolvePath(fileName, null));
            _state.Change(() =>
            {
                _task.AddModule(m, mode == RapidLoadMode.Replace);
                _task.CompleteValues();
            });
        }

        /// <summary>
        /// Loads a program file (<c>.pgf</c>: XML listing module files beside it); with Replace the
        /// program modules are deleted first. The program name becomes the file name and the
        /// program pointer goes to main.
        /// </summary>
        public void LoadProgramFromFile(string fileName, RapidLoadMode mode)
        {
            string pgf = _state.ResolvePath(fileName, null);
            if (!File.Exists(pgf))
            {
                throw new GeneralException("Program file not found: " + fileName);
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(pgf);
            List<ModuleModel> modules = new List<ModuleModel>();
            foreach (XmlNode node in doc.SelectNodes("/Program/Module"))
            {
                modules.Add(ModuleModel.Load(_state.ResolvePath(node.InnerText.Trim(), Path.GetDirectoryName(pgf))));
            }
            _state.Change(() =>
            {
                if (mode == RapidLoadMode.Replace)
                {
                    _task.Modules.RemoveAll(m => !m.IsSystem);
                }
                foreach (ModuleModel m in modules)
                {
                    if (_task.FindModule(m.Name) != null)
                    {
                        throw new GeneralException(string.Format(CultureInfo.InvariantCulture, "Module {0} is already loaded in task {1}.", m.Name, _task.Name));
                    }
                }
                foreach (ModuleModel m in modules)
                {
                    _task.AddModule(m, false);
                }
                _task.CompleteValues();
                _task.ProgramName = Path.GetFileNameWithoutExtension(pgf);
                PointerToMain(_state, _task);
            });
        }

        /// <summary>Saves the program modules and a program file <c>&lt;ProgramName&gt;.pgf</c> into a folder.</summary>
        public void SaveProgramToFile(string directory)
        {
            string dir = _state.ResolvePath(directory, null);
            Directory.CreateDirectory(dir);
            StringBuilder pgf = new StringBuilder("<?xml version=\"1.0\" encoding=\"ISO-8859-1\" ?>\r\n<Program>\r\n");
            lock (SimState.Sync)
            {
                foreach (ModuleModel m in _task.Modules)
                {
                    if (!m.IsSystem)
                    {
                        m.Save(Path.Combine(dir, m.FileName));
                        pgf.AppendFormat(CultureInfo.InvariantCulture, "  <Module>{0}</Module>\r\n", m.FileName);
                    }
                }
            }
            string name = _task.ProgramName.Length > 0 ? _task.ProgramName : _task.Name;
            File.WriteAllText(Path.Combine(dir, name + ".pgf"), pgf.Append("</Program>\r\n").ToString(), Encoding.GetEncoding("ISO-8859-1"));
        }

        /// <summary>Deletes the program: every program module (system modules stay).</summary>
        public void DeleteProgram()
        {
            _state.Change(() =>
            {
                if (_task.State == ExecutionState.Running)
                {
                    throw new GeneralException("The program of task " + _task.Name + " cannot be deleted while it is running.");
                }
                _task.Modules.RemoveAll(m => !m.IsSystem);
                _task.ProgramName = string.Empty;
                _task.DropPointerIfGone();
            });
        }

        /// <summary>Nothing to release but the event subscriptions.</summary>
        public void Dispose()
        {
            lock (SimState.Sync)
            {
                _stateChanged = null;
                _ppChanged = null;
                _mpChanged = null;
                _task.Watchers.Remove(this);
            }
        }
    }

    /// <summary>A loaded module.</summary>
    public class Module : IDisposable
    {
        private readonly SimState _state;
        private readonly ModuleModel _module;

        internal Module(SimState state, ModuleModel module)
        {
            _state = state;
            _module = module;
        }

        /// <summary>Module name.</summary>
        public string Name
        {
            get { return _module.Name; }
        }

        /// <summary>Program or system module.</summary>
        public ModuleType ModuleType
        {
            get { return _module.IsSystem ? ModuleType.SysModule : ModuleType.ProgramModule; }
        }

        /// <summary>Number of text rows.</summary>
        public int RowCount
        {
            get { return _module.Lines.Length; }
        }

        /// <summary>The routine of that name, or null.</summary>
        public Routine GetRoutine(string name)
        {
            RoutineDecl r = _module.FindRoutine(name);
            return r == null ? null : new Routine(r);
        }

        /// <summary>All routines in text order.</summary>
        public Routine[] GetRoutines()
        {
            return _module.Routines.ConvertAll(r => new Routine(r)).ToArray();
        }

        /// <summary>The module text from <paramref name="start"/> up to (not including) <paramref name="end"/>.</summary>
        public string GetText(TextPosition start, TextPosition end)
        {
            string[] lines = _module.Lines;
            if (start.Row < 1 || end.Row > lines.Length || end.Row < start.Row)
            {
                throw new GeneralException("Text position outside module " + _module.Name);
            }
            StringBuilder sb = new StringBuilder();
            for (int row = start.Row; row <= end.Row; row++)
            {
                string line = lines[row - 1];
                int from = row == start.Row ? Math.Min(Math.Max(start.Column - 1, 0), line.Length) : 0;
                int to = row == end.Row ? Math.Min(Math.Max(end.Column - 1, from), line.Length) : line.Length;
                sb.Append(line, from, to - from);
                if (row < end.Row)
                {
                    sb.Append(Environment.NewLine);
                }
            }
            return sb.ToString();
        }

        /// <summary>Declares new module data with the default value of its type; false when the name is taken or the type unknown.</summary>
        public bool CreateRapidData(string name, string dataType, Scope scope, StorageType storage)
        {
            lock (SimState.Sync)
            {
                RapidValue value = RapidTypes.DefaultValue(dataType, null);
                if (_module.FindData(name) != null || value == null)
                {
                    return false;
                }
                _module.Data.Add(new DataDecl
                {
                    Module = _module,
                    Name = name,
                    TypeName = dataType,
                    Storage = storage == StorageType.Constant ? "CONST" : storage == StorageType.Persistent ? "PERS" : "VAR",
                    IsLocal = scope == Scope.Local,
                    IsTask = scope == Scope.Task,
                    Value = value,
                });
                return true;
            }
        }

        /// <summary>Removes module data of that name and type; false when there is none.</summary>
        public bool DeleteRapidData(string name, string dataType)
        {
            lock (SimState.Sync)
            {
                DataDecl d = _module.FindData(name);
                if (d == null || (!string.IsNullOrEmpty(dataType) && !d.TypeName.Equals(dataType, StringComparison.OrdinalIgnoreCase)))
                {
                    return false;
                }
                _module.Data.Remove(d);
                if (d.StatementStart >= 0)
                {
                    int end = _module.Text.IndexOf('\n', d.Semicolon);
                    string rest = end < 0 ? string.Empty : _module.Text.Substring(d.Semicolon + 1, end - d.Semicolon - 1).Trim();
                    end = rest.Length == 0 || rest[0] == '!' ? (end < 0 ? _module.Text.Length : end + 1) : d.Semicolon + 1;
                    _module.Removed.Add(new[] { d.StatementStart, end });
                }
                return true;
            }
        }

        /// <summary>Writes the module text with the current data values to a file (or, given a folder, to its file name there).</summary>
        public void SaveToFile(string fileName)
        {
            string path = _state.ResolvePath(fileName, null);
            if (Directory.Exists(path))
            {
                path = Path.Combine(path, _module.FileName);
            }
            lock (SimState.Sync)
            {
                _module.Save(path);
            }
        }

        /// <summary>Unloads the module from its task.</summary>
        public void Delete()
        {
            _state.Change(() =>
            {
                TaskModel task = _module.Task;
                if (task != null)
                {
                    task.Modules.Remove(_module);
                    _module.Task = null;
                    task.DropPointerIfGone();
                }
            });
        }

        /// <summary>Nothing to release.</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>A routine of a module.</summary>
    public class Routine : IDisposable
    {
        private readonly RoutineDecl _routine;

        internal Routine(RoutineDecl routine)
        {
            _routine = routine;
        }

        /// <summary>Routine name.</summary>
        public string Name
        {
            get { return _routine.Name; }
        }

        /// <summary>The whole routine, from its PROC/FUNC/TRAP row to its END row.</summary>
        public TextRange TextRange
        {
            get { return new TextRange(new TextPosition(_routine.BeginRow, 1), new TextPosition(_routine.EndRow, 1)); }
        }

        /// <summary>The statements, from the first statement row on.</summary>
        public TextRange StatementList
        {
            get { return new TextRange(new TextPosition(_routine.StatementRow, 1), new TextPosition(_routine.EndRow, 1)); }
        }

        /// <summary>Nothing to release.</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>Settings of a symbol search.</summary>
    public class RapidSymbolSearchProperties
    {
        /// <summary>Default settings: all kinds, global and local, by regular expression.</summary>
        public static RapidSymbolSearchProperties CreateDefault()
        {
            return new RapidSymbolSearchProperties
            {
                SymbolType = SymbolTypes.All,
                GlobalRapidSymbol = true,
                LocalRapidSymbol = true,
                Recursive = true,
                SearchMethod = SymbolSearchMethod.RegularExpression,
            };
        }

        /// <summary>Only symbols in use (not applied by the simulation).</summary>
        public bool IsInUse { get; set; }

        /// <summary>Search the whole task (the simulation always does).</summary>
        public bool Recursive { get; set; }

        /// <summary>Include global symbols (the simulation includes all).</summary>
        public bool GlobalRapidSymbol { get; set; }

        /// <summary>Include local symbols (the simulation includes all).</summary>
        public bool LocalRapidSymbol { get; set; }

        /// <summary>Kinds of symbols searched.</summary>
        public SymbolTypes SymbolType { get; set; }

        /// <summary>How the name is matched.</summary>
        public SymbolSearchMethod SearchMethod { get; set; }
    }

    /// <summary>A symbol found by a search.</summary>
    public class RapidSymbol : IDisposable
    {
        internal RapidSymbol(string[] scope, SymbolTypes type)
        {
            Scope = scope;
            Type = type;
        }

        /// <summary>[task, module, name].</summary>
        public string[] Scope { get; private set; }

        /// <summary>Kind of the symbol.</summary>
        public SymbolTypes Type { get; private set; }

        /// <summary>Nothing to release.</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>A handle to module data: value access and change events.</summary>
    public class RapidData : IDisposable
    {
        private readonly DataDecl _decl;
        private DataValueChangedEventHandler _valueChanged;

        internal RapidData(DataDecl decl)
        {
            _decl = decl;
        }

        /// <summary>Raised after every write of this data, by any client.</summary>
        public event DataValueChangedEventHandler ValueChanged
        {
            add
            {
                lock (SimState.Sync)
                {
                    _valueChanged += value;
                    if (!_decl.Watchers.Contains(this))
                    {
                        _decl.Watchers.Add(this);
                    }
                }
            }
            remove
            {
                lock (SimState.Sync)
                {
                    _valueChanged -= value;
                    if (_valueChanged == null)
                    {
                        _decl.Watchers.Remove(this);
                    }
                }
            }
        }

        /// <summary>Data name.</summary>
        public string Name
        {
            get { return _decl.Name; }
        }

        /// <summary>Task name.</summary>
        public string TaskName
        {
            get { return _decl.Module.Task == null ? string.Empty : _decl.Module.Task.Name; }
        }

        /// <summary>Module name.</summary>
        public string ModuleName
        {
            get { return _decl.Module.Name; }
        }

        /// <summary>Data type name, e.g. <c>num</c>.</summary>
        public string RapidType
        {
            get { return _decl.TypeName; }
        }

        /// <summary>True for arrays.</summary>
        public bool IsArray
        {
            get { return _decl.Dims != null; }
        }

        /// <summary>True for TASK PERS data.</summary>
        public bool IsTaskPers
        {
            get { return _decl.IsTask && _decl.Storage == "PERS"; }
        }

        /// <summary>RAPIDBool for scalar bool data, else the storage kind (RapidConstant, VariableOrPersistent for VAR data, PersistentVariable).</summary>
        public SymbolTypes Type
        {
            get { return _decl.Dims == null && _decl.TypeName.Equals("bool", StringComparison.OrdinalIgnoreCase) ? SymbolTypes.RAPIDBool : _decl.Kind == SymbolTypes.RapidVariable ? SymbolTypes.VariableOrPersistent : _decl.Kind; }
        }

        /// <summary>A copy of the current value (ArrayData for arrays); setting it writes the data.</summary>
        public IRapidData Value
        {
            get
            {
                lock (SimState.Sync)
                {
                    RapidValue copy = _decl.Value.Clone();
                    return _decl.Dims != null ? new ArrayData(copy, _decl.Dims, _decl.TypeName) : RapidTypes.Wrap(copy, _decl.TypeName);
                }
            }
            set
            {
                RapidValue parsed = RapidValue.Parse(value.ToString());
                Write(() => _decl.Value = RapidTypes.Conform(parsed, _decl.Value, _decl.TypeName, _decl.Dims == null ? 0 : _decl.Dims.Length));
            }
        }

        /// <summary>A copy of an array element at 1-based indexes.</summary>
        public IRapidData ReadItem(params int[] indexes)
        {
            lock (SimState.Sync)
            {
                RequireArray();
                RapidValue node = ArrayData.Element(_decl.Value, indexes).Clone();
                return indexes.Length >= _decl.Dims.Length ? RapidTypes.Wrap(node, _decl.TypeName) : new ArrayData(node, ArrayData.Tail(_decl.Dims, indexes.Length), _decl.TypeName);
            }
        }

        /// <summary>Writes an array element at 1-based indexes.</summary>
        public void WriteItem(IRapidData value, params int[] indexes)
        {
            RapidValue parsed = RapidValue.Parse(value.ToString());
            Write(() =>
            {
                RequireArray();
                RapidValue node = ArrayData.Element(_decl.Value, indexes);
                node.Assign(RapidTypes.Conform(parsed, node, _decl.TypeName, _decl.Dims.Length - indexes.Length));
            });
        }

        private void RequireArray()
        {
            if (_decl.Dims == null)
            {
                throw new GeneralException(_decl.Name + " is not an array.");
            }
        }

        /// <summary>Applies a write (refused for CONST data) and raises ValueChanged on every subscribed handle.</summary>
        private void Write(Action write)
        {
            RapidData[] watchers;
            lock (SimState.Sync)
            {
                if (_decl.Storage == "CONST")
                {
                    throw new GeneralException(string.Format(CultureInfo.InvariantCulture, "{0} is a constant and cannot be written.", _decl.Name));
                }
                if (_decl.Module.Task == null)
                {
                    throw new GeneralException(string.Format(CultureInfo.InvariantCulture, "{0} is no longer loaded.", _decl.Name));
                }
                write();
                _decl.Dirty = true;
                watchers = _decl.Watchers.ToArray();
            }
            foreach (RapidData w in watchers)
            {
                DataValueChangedEventHandler handler = w._valueChanged;
                if (handler != null)
                {
                    handler(w, new DataValueChangedEventArgs());
                }
            }
        }

        /// <summary>Ends the event subscriptions of this handle.</summary>
        public void Dispose()
        {
            lock (SimState.Sync)
            {
                _valueChanged = null;
                _decl.Watchers.Remove(this);
            }
        }
    }
}
