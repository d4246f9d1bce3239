/*
 * Stand-in for the pendant framework's position tuning editor (DRAVEVIO.Robotics.Tps.Controls).
 * The editor itself is a device-side tool and is not rebuilt: this is a plain TpsForm that lists
 * the robtargets of the given task, read from the (simulated) controller, that the selection
 * allows: the targets named in the selection file when one is given, otherwise those whose names
 * match the pattern or that are used in the routines whose names match it (all with an empty
 * pattern). "Close" takes it away and raises Closed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>
    /// Lists the robtargets chosen for tuning.
    /// </summary>
    public class TpsCtrlHotEdit : TpsForm
    {
        private readonly ListView _lsvTargets = new ListView();

        /// <summary>
        /// Lists the robtargets of the task chosen by the pattern.
        /// </summary>
        public TpsCtrlHotEdit(Controller controller, string taskName, bool showTuneValues, string pattern)
            : this(controller, taskName, showTuneValues, pattern, null)
        {
        }

        /// <summary>
        /// Lists the robtargets of the task named in the selection file (or, without one, chosen
        /// by the pattern).
        /// </summary>
        public TpsCtrlHotEdit(Controller controller, string taskName, bool showTuneValues, string pattern, string selectionFile)
        {
            Size = new Size(640, 350);
            TitleBarVisible = false;
            _lsvTargets.Location = new Point(4, 4);
            _lsvTargets.Size = new Size(632, 296);
            _lsvTargets.Font = TpsFont.Font10;
            _lsvTargets.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            _lsvTargets.Columns.Add(new ColumnHeader { Text = "Target", Width = 160 });
            _lsvTargets.Columns.Add(new ColumnHeader { Text = "Module", Width = 110 });
            _lsvTargets.Columns.Add(new ColumnHeader { Text = "Value", Width = 330 });
            Controls.Add(_lsvTargets);
            MenuItem close = new MenuItem { Text = "Close", DockToRight = true };
            close.Click += delegate { CloseMe(); };
            MainMenu.MenuItems.Add(close);
            Fill(controller, taskName, pattern, string.IsNullOrEmpty(selectionFile) ? null : ReadSelection(selectionFile));
        }

        /// <summary>The listed targets: name, module, value.</summary>
        public ListView Targets
        {
            get { return _lsvTargets; }
        }

        private void Fill(Controller controller, string taskName, string pattern, ICollection<string> selected)
        {
            Task task = controller.Rapid.GetTask(taskName);
            RapidSymbolSearchProperties search = RapidSymbolSearchProperties.CreateDefault();
            search.SymbolType = SymbolTypes.RapidConstant | SymbolTypes.RapidVariable | SymbolTypes.RapidPersistent;
            Regex rx = string.IsNullOrEmpty(pattern) ? null : new Regex(pattern, RegexOptions.IgnoreCase);
            string routineText = rx == null || selected != null ? null : RoutineText(task, rx);
            foreach (RapidSymbol symbol in task.SearchRapidSymbol(search, "robtarget", string.Empty))
            {
                string name = symbol.Scope[symbol.Scope.Length - 1];
                bool chosen = selected != null ? selected.Contains(name.ToUpperInvariant()) :
                    rx == null || rx.IsMatch(name) || Regex.IsMatch(routineText, @"\b" + Regex.Escape(name) + @"\b", RegexOptions.IgnoreCase);
                if (chosen)
                {
                    ListViewItem item = new ListViewItem(name);
                    item.SubItems.Add(symbol.Scope.Length > 2 ? symbol.Scope[1] : string.Empty);
                    using (RapidData data = controller.Rapid.GetRapidData(symbol.Scope))
                    {
                        item.SubItems.Add(data == null ? string.Empty : data.Value.ToString());
                    }
                    _lsvTargets.Items.Add(item);
                }
                symbol.Dispose();
            }
        }

        /// <summary>The text of the task's routines whose names match.</summary>
        private static string RoutineText(Task task, Regex rx)
        {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            foreach (Module module in task.GetModules())
            {
                foreach (Routine routine in module.GetRoutines())
                {
                    if (rx.IsMatch(routine.Name))
                    {
                        text.AppendLine(module.GetText(routine.TextRange.Begin, routine.TextRange.End));
                    }
                }
            }
            return text.ToString();
        }

        /// <summary>The target names (upper case) of a selection file.</summary>
        private static ICollection<string> ReadSelection(string file)
        {
            HashSet<string> names = new HashSet<string>();
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            foreach (XmlElement target in doc.GetElementsByTagName("Target"))
            {
                names.Add(target.GetAttribute("Name").ToUpperInvariant());
            }
            return names;
        }
    }
}
