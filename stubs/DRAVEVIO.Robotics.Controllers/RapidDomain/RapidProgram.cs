// Stand-in for the controller's RAPID program memory: the simulated controller's model of the
// modules loaded in each task (parsed from RAPID module text: module name and attributes,
// routines with their rows, record types, module-level data with their values), written back
// as module text with the current values. Routine bodies are not executed.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    /// <summary>A module-level data declaration and its current value.</summary>
    internal sealed class DataDecl
    {
        internal ModuleModel Module;
        internal string Name;
        internal string TypeName;
        /// <summary>VAR, PERS or CONST.</summary>
        internal string Storage;
        internal bool IsLocal;
        internal bool IsTask;
        internal int[] Dims;
        internal RapidValue Value;
        /// <summary>Offsets in the module text: statement start, value start/end, the ';'; -1 for added data.</summary>
        internal int StatementStart = -1;
        internal int ValueStart = -1;
        internal int ValueEnd = -1;
        internal int Semicolon = -1;
        internal bool Dirty;
        /// <summary>RapidData handles that subscribed to ValueChanged.</summary>
        internal readonly List<RapidData> Watchers = new List<RapidData>();

        internal SymbolTypes Kind
        {
            get
            {
                return Storage == "CONST" ? SymbolTypes.RapidConstant
                    : Storage == "PERS" ? SymbolTypes.RapidPersistent : SymbolTypes.RapidVariable;
            }
        }

        /// <summary>Declaration text with the current value.</summary>
        internal string Text
        {
            get
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}{1} {2} {3}{4} := {5};",
                    IsLocal ? "LOCAL " : IsTask ? "TASK " : string.Empty, Storage, TypeName, Name,
                    Dims == null ? string.Empty : "{" + string.Join(",", Array.ConvertAll(Dims, d => d.ToString(CultureInfo.InvariantCulture))) + "}",
                    Value);
            }
        }
    }

    /// <summary>A routine of a module with its rows (1-based).</summary>
    internal sealed class RoutineDecl
    {
        internal ModuleModel Module;
        internal string Name;
        /// <summary>PROC, FUNC or TRAP.</summary>
        internal string Kind;
        internal bool IsLocal;
        internal int BeginRow;
        internal int StatementRow;
        internal int EndRow;

        internal SymbolTypes SymbolType
        {
            get
            {
                return Kind == "FUNC" ? SymbolTypes.RapidFunction
                    : Kind == "TRAP" ? SymbolTypes.RapidTrap : SymbolTypes.RapidProcedure;
            }
        }
    }

    /// <summary>A loaded module: its text as loaded, its routines and data.</summary>
    internal sealed class ModuleModel
    {
        private static readonly Regex HeaderRx = new Regex(@"^\s*MODULE\s+(\w+)\s*(?:\(([^)]*)\))?", RegexOptions.IgnoreCase);
        private static readonly Regex RoutineRx = new Regex(@"^\s*(LOCAL\s+)?(?:(PROC|TRAP)|FUNC\s+\w+)\s+(\w+)", RegexOptions.IgnoreCase);
        private static readonly Regex RoutineEndRx = new Regex(@"^\s*END(PROC|FUNC|TRAP)\b", RegexOptions.IgnoreCase);
        private static readonly Regex RecordRx = new Regex(@"^\s*(?:LOCAL\s+)?RECORD\s+(\w+)", RegexOptions.IgnoreCase);
        private static readonly Regex ComponentRx = new Regex(@"^\s*(\w+)\s+(\w+)\s*;", RegexOptions.IgnoreCase);
        private static readonly Regex DataStartRx = new Regex(@"^\s*(?:(?:LOCAL|TASK)\s+)?(?:VAR|PERS|CONST)\s", RegexOptions.IgnoreCase);
        private static readonly Regex DataRx = new Regex(
            @"^\s*(?:(LOCAL|TASK)\s+)?(VAR|PERS|CONST)\s+(\w+)\s+(\w+)\s*(?:\{([^}]*)\})?\s*(:=)?", RegexOptions.IgnoreCase);

        internal TaskModel Task;
        internal string Name;
        internal string FileName;
        internal bool IsSystem;
        internal string Text;
        internal string[] Lines;
        /// <summary>Offset just after the MODULE line, where added data is written.</summary>
        internal int HeaderEnd;
        internal readonly List<DataDecl> Data = new List<DataDecl>();
        internal readonly List<RoutineDecl> Routines = new List<RoutineDecl>();
        /// <summary>Statement spans (start, end) of deleted data.</summary>
        internal readonly List<int[]> Removed = new List<int[]>();

        /// <summary>Reads and parses a module file.</summary>
        internal static ModuleModel Load(string path)
        {
            if (!File.Exists(path))
            {
                throw new GeneralException("Module file not found: " + path);
            }
            return Parse(File.ReadAllText(path), Path.GetFileName(path));
        }

        /// <summary>Parses RAPID module text; throws GeneralException when it is not a module.</summary>
        internal static ModuleModel Parse(string text, string fileName)
        {
            // Only the MODULE line, routine and record boundaries and module-level data
            // declarations are parsed here; routine bodies and the rest of the text are not
            // syntax-checked. Text that a real controller would refuse to load for a syntax error
            // can therefore still load in this stub, provided it has a MODULE line and its data
            // declarations match DataRx.
            ModuleModel m = new ModuleModel();
            m.Text = text.Replace("\r\n", "\n").Replace('\r', '\n');
            m.FileName = fileName;
            m.Lines = m.Text.Split('\n');
            string code;
            string noComments;
            Mask(m.Text, out code, out noComments);

            int offset = 0;
            int state = 0;
            int stmtStart = -1;
            RoutineDecl routine = null;
            List<KeyValuePair<string, string>> record = null;
            for (int row = 1; row <= m.Lines.Length; row++)
            {
                int lineStart = offset;
                string line = code.Substring(lineStart, m.Lines[row - 1].Length);
                offset += m.Lines[row - 1].Length + 1;
                if (stmtStart >= 0)
                {
                    int semi = line.IndexOf(';');
                    if (semi >= 0)
                    {
                        m.AddData(code, noComments, stmtStart, lineStart + semi);
                        stmtStart = -1;
                    }
                    continue;
                }
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                Match match;
                if (state == 1)
                {
                    if (RoutineEndRx.IsMatch(line))
                    {
                        routine.EndRow = row;
                        if (routine.StatementRow < 0)
                        {
                            routine.StatementRow = row;
                        }
                        state = 0;
                    }
                    else if (routine.StatementRow < 0 && !DataStartRx.IsMatch(line))
                    {
                        routine.StatementRow = row;
                    }
                }
                else if (state == 2)
                {
                    if (line.Trim().StartsWith("ENDRECORD", StringComparison.OrdinalIgnoreCase))
                    {
                        state = 0;
                    }
                    else if ((match = ComponentRx.Match(line)).Success)
                    {
                        record.Add(new KeyValuePair<string, string>(match.Groups[2].Value, match.Groups[1].Value));
                    }
                }
                else if (m.Name == null)
                {
                    match = HeaderRx.Match(line);
                    if (!match.Success)
                    {
                        throw new GeneralException("Not a RAPID module (no MODULE line): " + fileName);
                    }
                    m.Name = match.Groups[1].Value;
                    m.HeaderEnd = offset - 1;
                    foreach (string attr in match.Groups[2].Value.Split(','))
                    {
                        m.IsSystem |= attr.Trim().Equals("SYSMODULE", StringComparison.OrdinalIgnoreCase);
                    }
                }
                else if ((match = RoutineRx.Match(line)).Success)
                {
                    routine = new RoutineDecl
                    {
                        Module = m,
                        Name = match.Groups[3].Value,
                        Kind = match.Groups[2].Success ? match.Groups[2].Value.ToUpperInvariant() : "FUNC",
                        IsLocal = match.Groups[1].Success,
                        BeginRow = row,
                        StatementRow = -1,
                    };
                    m.Routines.Add(routine);
                    state = 1;
                }
                else if ((match = RecordRx.Match(line)).Success)
                {
                    record = new List<KeyValuePair<string, string>>();
                    RapidTypes.Records[match.Groups[1].Value] = record;
                    state = 2;
                }
                else if (DataStartRx.IsMatch(line))
                {
                    int semi = line.IndexOf(';');
                    if (semi >= 0)
                    {
                        m.AddData(code, noComments, lineStart, lineStart + semi);
                    }
                    else
                    {
                        stmtStart = lineStart;
                    }
                }
                else if (line.Trim().StartsWith("ENDMODULE", StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }
            }
            if (m.Name == null)
            {
                throw new GeneralException("Not a RAPID module (no MODULE line): " + fileName);
            }
            return m;
        }

        /// <summary>
        /// Makes two copies of the text of the same length: one without comments, one also
        /// without string contents (for finding ';' and ':=').
        /// </summary>
        private static void Mask(string text, out string code, out string noComments)
        {
            char[] c = text.ToCharArray();
            char[] n = text.ToCharArray();
            bool inString = false;
            bool inComment = false;
            for (int i = 0; i < c.Length; i++)
            {
                char ch = text[i];
                if (ch == '\n')
                {
                    inString = false;
                    inComment = false;
                    continue;
                }
                if (inComment)
                {
                    c[i] = ' ';
                    n[i] = ' ';
                }
                else if (inString)
                {
                    if (ch == '"')
                    {
                        inString = false;
                    }
                    else
                    {
                        c[i] = '_';
                    }
                }
                else if (ch == '"')
                {
                    inString = true;
                }
                else if (ch == '!')
                {
                    inComment = true;
                    c[i] = ' ';
                    n[i] = ' ';
                }
            }
            code = new string(c);
            noComments = new string(n);
        }

        private void AddData(string code, string noComments, int start, int semicolon)
        {
            string stmt = code.Substring(start, semicolon - start);
            Match match = DataRx.Match(stmt);
            if (!match.Success)
            {
                throw new GeneralException(string.Format(CultureInfo.InvariantCulture,
                    "Invalid data declaration in module {0}: {1}", Name, stmt.Trim()));
            }
            DataDecl d = new DataDecl
            {
                Module = this,
                IsLocal = match.Groups[1].Value.Equals("LOCAL", StringComparison.OrdinalIgnoreCase),
                IsTask = match.Groups[1].Value.Equals("TASK", StringComparison.OrdinalIgnoreCase),
                Storage = match.Groups[2].Value.ToUpperInvariant(),
                TypeName = match.Groups[3].Value,
                Name = match.Groups[4].Value,
                StatementStart = start,
                Semicolon = semicolon,
            };
            if (match.Groups[5].Success)
            {
                string[] parts = match.Groups[5].Value.Split(',');
                d.Dims = new int[parts.Length];
                for (int i = 0; i < parts.Length; i++)
                {
                    d.Dims[i] = DimensionValue(parts[i].Trim());
                }
            }
            if (match.Groups[6].Success)
            {
                d.ValueStart = start + match.Index + match.Length;
                d.ValueEnd = semicolon;
                d.Value = RapidValue.Parse(noComments.Substring(d.ValueStart, d.ValueEnd - d.ValueStart).Trim());
            }
            Data.Add(d);
        }

        private int DimensionValue(string text)
        {
            int n;
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
            {
                return n;
            }
            // An array size is resolved in only two ways here: as an integer literal, or as the
            // name of data declared earlier in this same module that has a numeric value. That
            // data may be VAR or PERS, not only CONST. A real controller requires a constant
            // expression and also resolves constants declared in other modules of the task. In
            // this stub, a size taken from another module throws GeneralException.
            DataDecl constant = Data.Find(x => x.Name.Equals(text, StringComparison.OrdinalIgnoreCase) && x.Value != null && x.Value.IsNumber);
            if (constant == null)
            {
                throw new GeneralException(string.Format(CultureInfo.InvariantCulture, "Unknown array size '{0}' in module {1}.", text, Name));
            }
            return (int)RapidValue.ParseNumber(constant.Value.Atom);
        }

        internal DataDecl FindData(string name)
        {
            return Data.Find(d => d.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        internal RoutineDecl FindRoutine(string name)
        {
            return Routines.Find(r => r.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The module text with the current data values, deleted data removed and created data added.</summary>
        internal string Compose()
        {
            List<KeyValuePair<int[], string>> edits = new List<KeyValuePair<int[], string>>();
            StringBuilder added = new StringBuilder();
            foreach (DataDecl d in Data)
            {
                if (d.StatementStart < 0)
                {
                    added.Append("\n    ").Append(d.Text);
                }
                else if (d.Dirty && d.ValueStart >= 0)
                {
                    edits.Add(new KeyValuePair<int[], string>(new[] { d.ValueStart, d.ValueEnd }, " " + d.Value));
                }
                else if (d.Dirty)
                {
                    edits.Add(new KeyValuePair<int[], string>(new[] { d.Semicolon, d.Semicolon }, " := " + d.Value));
                }
            }
            foreach (int[] span in Removed)
            {
                edits.Add(new KeyValuePair<int[], string>(span, string.Empty));
            }
            if (added.Length > 0)
            {
                edits.Add(new KeyValuePair<int[], string>(new[] { HeaderEnd, HeaderEnd }, added.ToString()));
            }
            edits.Sort((a, b) => b.Key[0].CompareTo(a.Key[0]));
            StringBuilder sb = new StringBuilder(Text);
            foreach (KeyValuePair<int[], string> edit in edits)
            {
                sb.Remove(edit.Key[0], edit.Key[1] - edit.Key[0]).Insert(edit.Key[0], edit.Value);
            }
            return sb.ToString();
        }

        /// <summary>Writes the module with its current values.</summary>
        internal void Save(string path)
        {
            File.WriteAllText(path, Compose().Replace("\n", Environment.NewLine));
        }
    }

    /// <summary>A program or motion pointer position: module, routine and a text range (rows and columns 1-based, end exclusive).</summary>
    internal sealed class PointerData
    {
        internal static readonly PointerData None = new PointerData(string.Empty, string.Empty, 0, 0, 0, 0);

        internal readonly string Module;
        internal readonly string Routine;
        internal readonly int StartRow;
        internal readonly int StartColumn;
        internal readonly int EndRow;
        internal readonly int EndColumn;

        internal PointerData(string module, string routine, int startRow, int startColumn, int endRow, int endColumn)
        {
            Module = module;
            Routine = routine;
            StartRow = startRow;
            StartColumn = startColumn;
            EndRow = endRow;
            EndColumn = endColumn;
        }

        internal bool IsSet
        {
            get { return Routine.Length > 0; }
        }
    }

    /// <summary>A RAPID task: its modules, program name, execution state and pointers.</summary>
    internal sealed class TaskModel
    {
        private static readonly Regex MoveRx = new Regex(@"^(\s*Move\w*\s+)(\w+)", RegexOptions.IgnoreCase);

        internal string Name;
        internal TaskType Type = TaskType.Normal;
        internal bool IsMotionTask;
        internal string MechanicalUnitGroup = string.Empty;
        internal readonly List<ModuleModel> Modules = new List<ModuleModel>();
        internal string ProgramName = string.Empty;
        internal ExecutionState State = ExecutionState.NoProgramPointer;
        internal ExecutionType ExecutionType = ExecutionType.Cycle;
        internal PointerData ProgramPointer = PointerData.None;
        internal PointerData MotionPointer = PointerData.None;
        /// <summary>Program pointer before a routine call, restored by CancelRoutine.</summary>
        internal PointerData CallerPointer;
        /// <summary>Execution state before a routine call.</summary>
        internal ExecutionState CallerState;
        /// <summary>Task handles that subscribed to task events.</summary>
        internal readonly List<Task> Watchers = new List<Task>();

        internal ModuleModel FindModule(string name)
        {
            return Modules.Find(m => m.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        internal RoutineDecl FindRoutine(string module, string routine)
        {
            foreach (ModuleModel m in Modules)
            {
                if (string.IsNullOrEmpty(module) || m.Name.Equals(module, StringComparison.OrdinalIgnoreCase))
                {
                    RoutineDecl r = m.FindRoutine(routine);
                    if (r != null)
                    {
                        return r;
                    }
                }
            }
            return null;
        }

        /// <summary>Adds a module; throws when a module of that name is loaded (unless replacing).</summary>
        internal void AddModule(ModuleModel module, bool replace)
        {
            ModuleModel existing = FindModule(module.Name);
            if (existing != null)
            {
                if (!replace)
                {
                    throw new GeneralException(string.Format(CultureInfo.InvariantCulture,
                        "Module {0} is already loaded in task {1}.", module.Name, Name));
                }
                Modules.Remove(existing);
            }
            module.Task = this;
            Modules.Add(module);
        }

        /// <summary>Gives data without an initial value the default of its type, once all record types are known.</summary>
        internal void CompleteValues()
        {
            foreach (ModuleModel m in Modules)
            {
                foreach (DataDecl d in m.Data)
                {
                    if (d.Value == null)
                    {
                        d.Value = RapidTypes.DefaultValue(d.TypeName, d.Dims) ?? new RapidValue(string.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the program pointer to the first statement of a routine (null: no pointer) and
        /// the motion pointer to the first move instruction's target from there on.
        /// </summary>
        internal void SetPointer(RoutineDecl routine, ExecutionState state)
        {
            if (routine == null)
            {
                ProgramPointer = PointerData.None;
                MotionPointer = PointerData.None;
                State = ExecutionState.NoProgramPointer;
                return;
            }
            string[] lines = routine.Module.Lines;
            int row = routine.StatementRow;
            ProgramPointer = new PointerData(routine.Module.Name, routine.Name, row, 1, row, lines[row - 1].Length + 1);
            MotionPointer = ProgramPointer;
            for (int r = row; r < routine.EndRow; r++)
            {
                Match match = MoveRx.Match(lines[r - 1]);
                if (match.Success)
                {
                    int col = match.Groups[2].Index + 1;
                    MotionPointer = new PointerData(routine.Module.Name, routine.Name, r, col, r, col + match.Groups[2].Length);
                    break;
                }
            }
            State = state;
        }

        /// <summary>Drops the program pointer when its routine is no longer loaded.</summary>
        internal void DropPointerIfGone()
        {
            if (ProgramPointer.IsSet && FindRoutine(ProgramPointer.Module, ProgramPointer.Routine) == null)
            {
                ExecutionType = ExecutionType.Cycle;
                CallerPointer = null;
                SetPointer(null, ExecutionState.NoProgramPointer);
            }
        }

        /// <summary>The main routine: the procedure named main.</summary>
        internal RoutineDecl MainRoutine
        {
            get
            {
                // The entry routine is always the procedure named main in this stub, looked up
                // across all modules of the task. On a real controller it is the main entry
                // configured for the task, which is main by default.
                RoutineDecl main = FindRoutine(null, "main");
                return main != null && main.Kind == "PROC" ? main : null;
            }
        }
    }
}
