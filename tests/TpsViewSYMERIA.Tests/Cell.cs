/*
 * Test fixture: every test runs the plug-in over a fresh copy of the demo cell, on one user
 * interface thread as the pendant does. The copy is made in a scratch folder and the simulated
 * controller is pointed at it; afterwards the plug-in's shared controller connection and kernel
 * are released, so that the next test starts over. Dialogs are answered through the pendant
 * stand-in's list of open message boxes.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;

using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using ListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;
using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;
using TabControl = DRAVEVIO.Robotics.Tps.Windows.Forms.TabControl;
using TabPage = DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TpsViewSYMERIA.Tests
{
    internal sealed class Cell : IDisposable
    {
        private static readonly string DemoCell = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DemoCell");
        private static Thread _uiThread;
        private static Form _uiForm;

        private Form _window;

        private Cell()
        {
            Folder = Path.Combine(Path.GetTempPath(), "SymeriaTest-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(DemoCell, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(Folder, file.Substring(DemoCell.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            Simulation.SystemFolder = Folder;
        }

        /// <summary>The system folder of this test's controller.</summary>
        public string Folder { get; private set; }

        /// <summary>Changes a file of this test's copy of the cell (a path in the system folder) before the controller reads it.</summary>
        public void Edit(string file, string from, string to)
        {
            string path = Path.Combine(Folder, file);
            string text = File.ReadAllText(path);
            Assert.Contains(from, text);
            File.WriteAllText(path, text.Replace(from, to));
        }

        /// <summary>
        /// Runs a test on the user interface thread over a fresh copy of the demo cell.
        /// </summary>
        public static void Run(Action<Cell> test)
        {
            Exception failure = null;
            UiForm.Invoke(new MethodInvoker(delegate
            {
                using (Cell cell = new Cell())
                {
                    try
                    {
                        test(cell);
                    }
                    catch (Exception ex)
                    {
                        failure = ex;
                    }
                }
            }));
            if (failure != null)
            {
                throw new Exception(failure.Message, failure);
            }
        }

        /// <summary>
        /// Starts the plug-in as the pendant does: the start page is shown, installed (with the
        /// given launch services, if any) and activated, and its start-up timer has run.
        /// </summary>
        public ViewMainPage Start(ITpsViewLaunchServices launcher = null)
        {
            ViewMainPage page = Show(new ViewMainPage());
            ((ITpsViewSetup)page).Install(launcher, null);
            ((ITpsViewActivation)page).Activate();
            Pump(500);
            return page;
        }

        /// <summary>
        /// Shows a view in a 640x480 window, as the pendant shows the plug-in.
        /// </summary>
        public T Show<T>(T view) where T : Control
        {
            if (_window == null)
            {
                _window = new Form { ClientSize = new System.Drawing.Size(640, 480) };
                _window.Show();
            }
            _window.Controls.Add(view);
            view.BringToFront();
            Pump();
            return view;
        }

        /// <summary>
        /// Lets the window process what is waiting, timers included, for the given time.
        /// </summary>
        public static void Pump(int milliseconds = 50)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            do
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            while (DateTime.Now < end);
        }

        /// <summary>
        /// Taps a control or a menu item as the operator does.
        /// </summary>
        public static void Click(object target)
        {
            MenuItem item = target as MenuItem;
            if (item != null)
            {
                item.PerformClick();
            }
            else
            {
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { EventArgs.Empty });
            }
            Pump();
        }

        /// <summary>A non-public field of an object, such as a control or a child view.</summary>
        public static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (field != null)
                {
                    return (T)field.GetValue(owner);
                }
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>Calls a non-public method of an object, such as an event handler.</summary>
        public static object Call(object owner, string method, params object[] args)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo info = type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    object result = info.Invoke(owner, args);
                    Pump();
                    return result;
                }
            }
            throw new MissingMethodException(owner.GetType().Name, method);
        }

        /// <summary>Taps an enabled menu item of a view, given by its field name.</summary>
        public static void Tap(object view, string menuItem)
        {
            MenuItem item = Field<MenuItem>(view, menuItem);
            Assert.True(item.Enabled, menuItem + " is disabled");
            Click(item);
        }

        /// <summary>Selects the row with that text in a list of a view, given by its field name.</summary>
        public static void Select(object view, string list, string text)
        {
            ListView rows = Field<ListView>(view, list);
            rows.SelectedIndex = rows.Items.Cast<ListViewItem>().First(i => i.Text == text).Index;
            Pump();
        }

        /// <summary>Selects the tab with that text and returns its tab page.</summary>
        public static TabPage SelectTab(TabControl tabs, string text)
        {
            TabPage page = tabs.TabPages.Cast<TabPage>().First(t => t.Text == text);
            tabs.SelectedTab = page;
            Pump();
            return page;
        }

        /// <summary>Types a value into an editor as the operator does and accepts it.</summary>
        public static void Type(DataEditor editor, string text)
        {
            Click(editor);
            editor.Text = text;
            Call(editor, "EndEdit", true);
        }

        /// <summary>Opens production from the main page's Production button.</summary>
        public static ViewProduction OpenProduction(ViewMainPage page)
        {
            Click(Field<Control>(page, "btnProduction"));
            return Field<ViewProduction>(page, "_frmProduction");
        }

        /// <summary>The panel of a task tab in production (0 = first tab).</summary>
        public static TpsCtrlTaskViewPanel TaskPanel(ViewProduction production, int tab)
        {
            return Field<TpsCtrlTaskViewPanel[]>(Field<TpsCtrlTaskView>(production, "_tpsTaskView"), "_panTaskViewPanelArray")[tab];
        }

        /// <summary>The operation menu of a task tab in production (0 = first tab).</summary>
        public static CtrlOperationMenu OperationMenu(ViewProduction production, int tab)
        {
            return Field<CtrlOperationMenu>(TaskPanel(production, tab), "_panStartMenu");
        }

        /// <summary>Opens production and taps a tile of the first task's station view: 0 robot, 1 lathe, 2 mill.</summary>
        public static TpsCtrlStationView OpenTile(ViewMainPage page, int tile)
        {
            TpsCtrlStationView stations = Field<TpsCtrlStationView>(TaskPanel(OpenProduction(page), 0), "_panTpsCtrlStationView");
            Click(Field<Collection<TpsCtrlStationPanel>>(stations, "_liPanels")[tile]);
            return stations;
        }

        /// <summary>Opens the robot view by tapping the robot tile in production.</summary>
        public static ViewRobotStation OpenRobotStation(ViewMainPage page)
        {
            return Field<ViewRobotStation>(OpenTile(page, 0), "_frmRobotData");
        }

        /// <summary>Opens a station's view by tapping its tile in production: 1 lathe, 2 mill.</summary>
        public static ViewStationData OpenStation(ViewMainPage page, int tile)
        {
            return Field<ViewStationData>(OpenTile(page, tile), "_frmViewStationData");
        }

        /// <summary>
        /// Presses a button of the latest message box and returns that box's text.
        /// </summary>
        public static string Answer(string button)
        {
            Pump();
            MessageBoxDialog box = GTPUMessageBox.OpenBoxes.LastOrDefault();
            Assert.True(box != null, "no message box is open to press " + button);
            string text = box.Message;
            box.Press(button);
            Pump();
            return text;
        }

        /// <summary>The texts of the message boxes open now, the latest last.</summary>
        public static string[] Boxes
        {
            get { return GTPUMessageBox.OpenBoxes.Select(b => b.Message).ToArray(); }
        }

        /// <summary>Reads a RAPID value from the controller, as RAPID text.</summary>
        public static string Rapid(string task, string module, string name)
        {
            using (Controller controller = new Controller())
            using (var data = controller.Rapid.GetRapidData(new[] { task, module, name }))
            {
                return data.Value.ToString();
            }
        }

        /// <summary>Writes a RAPID value, given as RAPID text, to the controller as the robot program would.</summary>
        public static void WriteRapid(string task, string module, string name, string rapidText)
        {
            using (Controller controller = new Controller())
            using (RapidData data = controller.Rapid.GetRapidData(new[] { task, module, name }))
            {
                IRapidData value = data.Value;
                value.FillFromString(rapidText);
                data.Value = value;
            }
        }

        /// <summary>Reads the value of an I/O signal from the controller.</summary>
        public static float Signal(string name)
        {
            using (Controller controller = new Controller())
            using (var signal = controller.IOSystem.GetSignal(name))
            {
                return signal.Value;
            }
        }

        /// <summary>A RAPID task of the controller, for its execution state and motion pointer.</summary>
        public static Task Task(string name)
        {
            using (Controller controller = new Controller())
            {
                return controller.Rapid.GetTask(name);
            }
        }

        /// <summary>The execution status of the RAPID program.</summary>
        public static ExecutionStatus RapidStatus
        {
            get
            {
                using (Controller controller = new Controller())
                {
                    return controller.Rapid.ExecutionStatus;
                }
            }
        }

        /// <summary>Moves the program pointer of a stopped task into a routine, as RAPID's execution would.</summary>
        public static void SetProgramPointer(string task, string module, string routine)
        {
            using (Controller controller = new Controller())
            using (Task rapidTask = controller.Rapid.GetTask(task))
            {
                rapidTask.SetProgramPointer(module, routine);
            }
            Pump();
        }

        public void Dispose()
        {
            foreach (MessageBoxDialog box in GTPUMessageBox.OpenBoxes)
            {
                box.Dispose();
            }
            if (_window != null)
            {
                _window.Dispose();
            }
            // The shared kernel and controller connection are released only where a test made them.
            Release(typeof(TpsViewSYMERIA.RapidKernel), "_rapKernel");
            Release(typeof(DravevioController), "_dravevioController");
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }

        private static void Release(Type type, string field)
        {
            IDisposable instance = (IDisposable)type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            if (instance != null)
            {
                instance.Dispose();
            }
        }

        private static Form UiForm
        {
            get
            {
                if (_uiThread == null)
                {
                    ManualResetEvent ready = new ManualResetEvent(false);
                    _uiThread = new Thread(delegate ()
                    {
                        _uiForm = new Form { ShowInTaskbar = false };
                        IntPtr handle = _uiForm.Handle;
                        ready.Set();
                        Application.Run();
                    });
                    _uiThread.IsBackground = true;
                    _uiThread.SetApartmentState(ApartmentState.STA);
                    _uiThread.Start();
                    ready.WaitOne();
                }
                return _uiForm;
            }
        }
    }
}
