// Stand-in for the robot controller itself: the simulated controller's one shared state, read at
// first use from a system folder (SYSPAR/*.cfg, RAPID/<task>/*.mod|*.sys, simulation.txt, the
// HOME, SYSTEM and TEMP folders), the tasks starting at main in the execution state simulation.txt
// gives (Ready where it gives none), and the public Simulation entry through which the start
// program and tests choose the folder and act as a field device or operator would.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;
using DRAVEVIO.Robotics.Controllers.EventLogDomain;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;

namespace DRAVEVIO.Robotics.Controllers
{
    /// <summary>
    /// The simulated controller as seen from outside the pendant: which system folder it reads,
    /// and what a field device or the operator does (inputs, key switch, motors, event log).
    /// </summary>
    public static class Simulation
    {
        private static string _systemFolder = Environment.GetEnvironmentVariable("DRAVEVIO_SYSTEM_FOLDER");

        /// <summary>
        /// The system folder the controller reads (default: the environment variable
        /// DRAVEVIO_SYSTEM_FOLDER). Setting it drops the loaded state, so the next
        /// <c>new Controller()</c> reads the new folder.
        /// </summary>
        public static string SystemFolder
        {
            get { return _systemFolder; }
            set
            {
                lock (SimState.Sync)
                {
                    _systemFolder = value;
                    SimState.Drop();
                }
            }
        }

        /// <summary>Sets a signal as its field device would (inputs too) and raises Changed.</summary>
        public static void SetSignal(string name, float value)
        {
            SimState.Current.Signal(name).Write(value, true);
        }

        /// <summary>Turns the key switch: sets the operating mode and raises OperatingModeChanged.</summary>
        public static void SetOperatingMode(ControllerOperatingMode mode)
        {
            SimState.Current.SetOperatingMode(mode);
        }

        /// <summary>Sets the controller state (motors on/off, stops) and raises StateChanged.</summary>
        public static void SetControllerState(ControllerState state)
        {
            SimState.Current.SetState(state);
        }

        /// <summary>Writes an event-log message and raises MessageWritten.</summary>
        public static void WriteEventLogMessage(int categoryId, int number, EventLogEntryType type, string title, string body, params object[] arguments)
        {
            SimState.Current.WriteMessage(new EventLogMessage(categoryId, number, type, title, body, arguments));
        }
    }

    /// <summary>The shared state of the simulated controller.</summary>
    internal sealed class SimState
    {
        /// <summary>Guards the whole simulated state; events are raised outside it.</summary>
        internal static readonly object Sync = new object();
        private static SimState _current;

        private static readonly string[] EnvironmentNames = { "HOME", "SYSTEM", "TEMP", "RELEASE", "INTERNAL", "BACKUP" };

        internal readonly string Folder;
        internal readonly Dictionary<string, CfgDomain> Domains = new Dictionary<string, CfgDomain>(StringComparer.OrdinalIgnoreCase);
        internal readonly List<TaskModel> Tasks = new List<TaskModel>();
        /// <summary>Mechanical units: robot name and its task.</summary>
        internal readonly List<KeyValuePair<string, string>> MechanicalUnits = new List<KeyValuePair<string, string>>();
        internal readonly List<SignalModel> Signals = new List<SignalModel>();
        internal readonly List<Controller> Controllers = new List<Controller>();
        internal readonly Dictionary<string, string> Grants = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal readonly List<string> Options = new List<string>();
        internal readonly List<KeyValuePair<string, Version>> AdditionalOptions = new List<KeyValuePair<string, Version>>();
        internal readonly List<EventLogMessage> Messages = new List<EventLogMessage>();
        internal string SystemName = string.Empty;
        internal string SerialNumber = string.Empty;
        internal string User = string.Empty;
        internal bool IsVirtual = true;
        internal ControllerOperatingMode OperatingMode = ControllerOperatingMode.Auto;
        internal ControllerState State = ControllerState.MotorsOff;
        internal ExecutionStatus ExecutionStatus = ExecutionStatus.Stopped;
        /// <summary>Execution state the tasks start in, with the program pointer at main (Ready, Stopped or Running).</summary>
        internal ExecutionState Execution = ExecutionState.Ready;
        internal bool BackupInProgress;

        /// <summary>The state, read from Simulation.SystemFolder at first use.</summary>
        internal static SimState Current
        {
            get
            {
                lock (Sync)
                {
                    return _current ?? (_current = new SimState(Simulation.SystemFolder));
                }
            }
        }

        internal static void Drop()
        {
            _current = null;
        }

        private SimState(string folder)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                throw new GeneralException("The simulated controller has no system folder: set Simulation.SystemFolder or DRAVEVIO_SYSTEM_FOLDER (now '" + folder + "').");
            }
            Folder = Path.GetFullPath(folder).TrimEnd('/', '\\');
            SystemName = Path.GetFileName(Folder);
            ReadSettings(ResolvePath("simulation.txt", null));
            string syspar = ResolvePath("SYSPAR", null);
            if (Directory.Exists(syspar))
            {
                foreach (string file in Directory.GetFiles(syspar, "*.cfg"))
                {
                    CfgDomain domain = CfgDomain.Load(file, this);
                    Domains[domain.Name] = domain;
                }
            }
            ReadTasks();
            ReadSignals();
            foreach (string name in new[] { "HOME", "SYSTEM", "TEMP" })
            {
                Directory.CreateDirectory(EnvironmentFolder(name));
            }
        }

        private void ReadSettings(string path)
        {
            if (!File.Exists(path))
            {
                return;
            }
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.Length == 0 || line[0] == '#' || eq < 0)
                {
                    continue;
                }
                string key = line.Substring(0, eq).Trim();
                string value = line.Substring(eq + 1).Trim();
                string[] words = value.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
                switch (key.ToUpperInvariant())
                {
                    case "SYSTEMNAME": SystemName = value; break;
                    case "SERIALNUMBER": SerialNumber = value; break;
                    case "VIRTUAL": IsVirtual = value.Equals("true", StringComparison.OrdinalIgnoreCase); break;
                    case "OPERATINGMODE": OperatingMode = (ControllerOperatingMode)Enum.Parse(typeof(ControllerOperatingMode), value, true); break;
                    case "STATE": State = (ControllerState)Enum.Parse(typeof(ControllerState), value, true); break;
                    case "USER": User = value; break;
                    case "EXECUTION": Execution = (ExecutionState)Enum.Parse(typeof(ExecutionState), value, true); break;
                    case "GRANT": Grants[words[0]] = words.Length > 1 ? words[1].Trim() : "255"; break;
                    case "OPTION": Options.Add(value); break;
                    case "ADDITIONALOPTION":
                        int space = value.LastIndexOf(' ');
                        AdditionalOptions.Add(new KeyValuePair<string, Version>(value.Substring(0, space).Trim(), new Version(value.Substring(space + 1))));
                        break;
                    case "EVENT":
                        string[] f = value.Split(new[] { ';' }, 5);
                        Messages.Add(new EventLogMessage(int.Parse(f[0], CultureInfo.InvariantCulture), int.Parse(f[1], CultureInfo.InvariantCulture),
                            (EventLogEntryType)Enum.Parse(typeof(EventLogEntryType), f[2].Trim(), true), f[3], f.Length > 4 ? f[4] : string.Empty,
                            new object[0]));
                        break;
                }
            }
        }

        private void ReadTasks()
        {
            CfgDomain sys;
            CfgType tasks = Domains.TryGetValue("SYS", out sys) ? sys.FindType("CAB_TASKS") : null;
            if (tasks == null)
            {
                return;
            }
            CfgType groups = sys.FindType("MECHANICAL_UNIT_GROUP");
            foreach (CfgInstance inst in tasks.Instances)
            {
                TaskModel task = new TaskModel { Name = inst.Name };
                string type = inst.Get("Type") ?? "NORMAL";
                task.Type = type.Equals("STATIC", StringComparison.OrdinalIgnoreCase) ? TaskType.Static
                    : type.Equals("SEMISTATIC", StringComparison.OrdinalIgnoreCase) ? TaskType.SemiStatic : TaskType.Normal;
                task.IsMotionTask = "TRUE".Equals(inst.Get("MotionTask"), StringComparison.OrdinalIgnoreCase);
                task.MechanicalUnitGroup = inst.Get("UseMechanicalUnitGroup") ?? string.Empty;
                CfgInstance group = groups == null ? null : groups.Find(task.MechanicalUnitGroup);
                if (task.IsMotionTask && group != null && !string.IsNullOrEmpty(group.Get("Robot")))
                {
                    MechanicalUnits.Add(new KeyValuePair<string, string>(group.Get("Robot"), task.Name));
                }
                string folder = ResolvePath("RAPID/" + task.Name, null);
                if (Directory.Exists(folder))
                {
                    List<string> files = new List<string>(Directory.GetFiles(folder));
                    files.Sort(StringComparer.OrdinalIgnoreCase);
                    foreach (string file in files)
                    {
                        string ext = Path.GetExtension(file).ToLowerInvariant();
                        if (ext == ".mod" || ext == ".sys")
                        {
                            task.AddModule(ModuleModel.Load(file), false);
                        }
                        else if (ext == ".pgf")
                        {
                            task.ProgramName = Path.GetFileNameWithoutExtension(file);
                        }
                    }
                }
                Tasks.Add(task);
            }
            foreach (TaskModel task in Tasks)
            {
                task.CompleteValues();
                task.SetPointer(task.MainRoutine, Execution);
            }
            if (Tasks.Exists(t => t.State == ExecutionState.Running))
            {
                ExecutionStatus = ExecutionStatus.Running;
            }
        }

        private void ReadSignals()
        {
            CfgDomain eio;
            CfgType signals = Domains.TryGetValue("EIO", out eio) ? eio.FindType("EIO_SIGNAL") : null;
            if (signals != null)
            {
                foreach (CfgInstance inst in signals.Instances)
                {
                    Signals.Add(new SignalModel(this, inst));
                }
            }
        }

        /// <summary>The task of that name; throws GeneralException when there is none.</summary>
        internal TaskModel GetTask(string name)
        {
            TaskModel task = Tasks.Find(t => t.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (task == null)
            {
                throw new GeneralException("No RAPID task " + name);
            }
            return task;
        }

        /// <summary>The signal of that name, or null.</summary>
        internal SignalModel FindSignal(string name)
        {
            return Signals.Find(s => s.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        internal SignalModel Signal(string name)
        {
            SignalModel s = FindSignal(name);
            if (s == null)
            {
                throw new GeneralException("No signal " + name);
            }
            return s;
        }

        /// <summary>
        /// Data at [name] (any task), [task, module, name] (module empty: any module of the
        /// task; <c>#SYS</c>: the system modules first, then the others); null when not found.
        /// </summary>
        internal DataDecl FindData(string[] path)
        {
            if (path == null || path.Length == 0 || path.Length == 2 || path.Length > 3)
            {
                return null;
            }
            string name = path[path.Length - 1];
            lock (Sync)
            {
                List<ModuleModel> modules = new List<ModuleModel>();
                if (path.Length == 1)
                {
                    Tasks.ForEach(t => modules.AddRange(t.Modules));
                }
                else
                {
                    TaskModel task = GetTask(path[0]);
                    if (path[1] == "#SYS")
                    {
                        modules.AddRange(task.Modules.FindAll(m => m.IsSystem));
                        modules.AddRange(task.Modules.FindAll(m => !m.IsSystem));
                    }
                    else
                    {
                        modules.AddRange(task.Modules.FindAll(m => path[1].Length == 0 || m.Name.Equals(path[1], StringComparison.OrdinalIgnoreCase)));
                    }
                }
                foreach (ModuleModel m in modules)
                {
                    DataDecl d = m.FindData(name);
                    if (d != null)
                    {
                        return d;
                    }
                }
                return null;
            }
        }

        /// <summary>The folder an environment variable (HOME, SYSTEM, TEMP, ...) stands for, or null.</summary>
        internal string EnvironmentFolder(string name)
        {
            foreach (string env in EnvironmentNames)
            {
                if (env.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return MatchCase(Folder + "/" + env);
                }
            }
            return null;
        }

        /// <summary>
        /// A controller path as a local path: <c>HOME:</c>-style and <c>(BACKUP$)</c> prefixes
        /// resolved, relative paths taken from <paramref name="baseFolder"/> (default the system
        /// folder), separators normalised and existing folders matched ignoring case.
        /// </summary>
        internal string ResolvePath(string path, string baseFolder)
        {
            if (path == null)
            {
                throw new GeneralException("No path given.");
            }
            string p = path.Replace('\\', '/').Trim();
            if (p.StartsWith("(BACKUP$)", StringComparison.OrdinalIgnoreCase))
            {
                p = EnvironmentFolder("BACKUP") + "/" + p.Substring(9);
            }
            else
            {
                Match m = Regex.Match(p, @"^([A-Za-z]+):/?(.*)$");
                if (m.Success && EnvironmentFolder(m.Groups[1].Value) != null)
                {
                    p = EnvironmentFolder(m.Groups[1].Value) + "/" + m.Groups[2].Value;
                }
            }
            if (!Path.IsPathRooted(p))
            {
                p = (baseFolder ?? Folder).TrimEnd('/', '\\') + "/" + p;
            }
            return MatchCase(Path.GetFullPath(p));
        }

        /// <summary>The path with each existing folder or file spelled as on disk, matched ignoring case.</summary>
        private static string MatchCase(string path)
        {
            string[] parts = path.Replace('\\', '/').Split('/');
            string current = parts[0].Length == 0 ? "/" : parts[0] + "/";
            for (int i = 1; i < parts.Length; i++)
            {
                if (parts[i].Length == 0)
                {
                    continue;
                }
                string next = Path.Combine(current, parts[i]);
                if (!File.Exists(next) && !Directory.Exists(next) && Directory.Exists(current))
                {
                    foreach (string entry in Directory.GetFileSystemEntries(current))
                    {
                        if (Path.GetFileName(entry).Equals(parts[i], StringComparison.OrdinalIgnoreCase))
                        {
                            next = entry;
                            break;
                        }
                    }
                }
                current = next;
            }
            return current;
        }

        internal Controller[] LiveControllers()
        {
            lock (Sync)
            {
                return Controllers.ToArray();
            }
        }

        /// <summary>
        /// Applies a change of RAPID execution under the lock, then raises ExecutionStatusChanged
        /// and the task events for whatever changed (also when the change failed half way).
        /// </summary>
        internal void Change(Action action)
        {
            Exception error = null;
            List<KeyValuePair<Task, bool[]>> taskEvents = new List<KeyValuePair<Task, bool[]>>();
            List<Rapid> rapids = new List<Rapid>();
            ExecutionStatus status;
            lock (Sync)
            {
                ExecutionStatus oldStatus = ExecutionStatus;
                List<object[]> before = Tasks.ConvertAll(t => new object[] { t.State, t.ProgramPointer, t.MotionPointer });
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                for (int i = 0; i < Tasks.Count; i++)
                {
                    TaskModel t = Tasks[i];
                    bool[] what = { (ExecutionState)before[i][0] != t.State, before[i][1] != t.ProgramPointer, before[i][2] != t.MotionPointer };
                    if (what[0] || what[1] || what[2])
                    {
                        t.Watchers.ForEach(w => taskEvents.Add(new KeyValuePair<Task, bool[]>(w, what)));
                    }
                }
                status = ExecutionStatus;
                if (status != oldStatus)
                {
                    Controllers.ForEach(c => { if (c.CreatedRapid != null) { rapids.Add(c.CreatedRapid); } });
                }
            }
            rapids.ForEach(r => r.OnStatusChanged(status));
            taskEvents.ForEach(e => e.Key.Notify(e.Value[0], e.Value[1], e.Value[2]));
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        internal void SetOperatingMode(ControllerOperatingMode mode)
        {
            lock (Sync)
            {
                OperatingMode = mode;
            }
            foreach (Controller c in LiveControllers())
            {
                c.OnOperatingModeChanged(mode);
            }
        }

        internal void SetState(ControllerState state)
        {
            lock (Sync)
            {
                State = state;
            }
            foreach (Controller c in LiveControllers())
            {
                c.OnStateChanged(state);
            }
            if (state != ControllerState.MotorsOn && ExecutionStatus == ExecutionStatus.Running)
            {
                new Rapid(this).Stop();
            }
        }

        internal void WriteMessage(EventLogMessage message)
        {
            lock (Sync)
            {
                Messages.Add(message);
            }
            foreach (Controller c in LiveControllers())
            {
                if (c.CreatedEventLog != null)
                {
                    c.CreatedEventLog.OnMessageWritten(message);
                }
            }
        }
    }
}
