/*
 * Jobs of the production screen that control the cell: home run, the cell operation mode, program
 * pointer to main, motors on, the cycle editor, external applications and leaving production;
 * then the rules they rest on: home-run requests and their reset, the remote operation mode, the
 * writes of a mode change, the cycle editor's checks and the validation of external applications.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Taf;
using Xunit;

using NumEditor = DRAVEVIO.Robotics.Tps.Windows.Forms.NumEditor;
using TabControl = DRAVEVIO.Robotics.Tps.Windows.Forms.TabControl;
using TpsListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;
using TpsMenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;

namespace TpsViewSYMERIA.Tests
{
    /// <summary>
    /// Tests open production with Cell.OpenProduction on a started cell, then reach controls
    /// through Cell.OperationMenu for one task or through private fields read with Cell.Field.
    /// Results are read as output values through Cell.Signal, as RAPID values through Cell.Rapid
    /// and RapidItem, or from RapidKernel's task objects. Operation menu rows are hit with Tap,
    /// which raises the list's mouse-up at the row's position, and plain menu items are hit with
    /// Cell.Click. Rule tests call RemoteCtrl, SetRemoteCellOperationMode, ViewCycleData and
    /// ExternalApplication directly, with controller parameters written before cell.Start in the
    /// remote mode test.
    /// </summary>
    public class ProductionControlTests
    {
        #region Operation menu

        [Fact]
        public void HomeRunRequestsGoHomeInEveryTaskAndOffersTheStart()
        {
            Cell.Run(cell =>
            {
                CtrlOperationMenu menu = Cell.OperationMenu(Cell.OpenProduction(cell.Start()), 0);

                Tap(Cell.Field<CtrlMenuItem>(menu, "_mniHomeRun"));

                // One tap on task 0's menu sets the GoHome output of both tasks.
                Assert.Equal(1f, Cell.Signal("doT_ROB1_GoHome"));
                Assert.Equal(1f, Cell.Signal("doT_ROB2_GoHome"));
                // The start box exists after the home run.
                // CancellingTheStartBoxWithdrawsTheHomeRun shows that its cancel clears both
                // outputs again.
                Assert.NotNull(Cell.Field<CycleStartMessageBox>(menu, "_frmCycleStartMessageBox"));
            });
        }

        [Fact]
        public void CellModeToggleSwitchesProductionToServiceAndAcknowledgesIt()
        {
            Cell.Run(cell =>
            {
                ViewProduction production = Cell.OpenProduction(cell.Start());

                // One tap switches production to service: MT_nCellOpMode becomes 1,
                // goT_ROB1_OpMode reads 1 and the Service menu item is enabled.
                Tap(Cell.Field<CtrlTwoStateMenuItem>(Cell.OperationMenu(production, 0), "_mniChangeOpMode"));

                Assert.Equal("1", Cell.Rapid("T_ROB1", "MT_BASE", "MT_nCellOpMode"));
                Assert.Equal(1f, Cell.Signal("goT_ROB1_OpMode"));
                Assert.True(Cell.Field<TpsMenuItem>(production, "mnuService").Enabled);
            });
        }

        #endregion

        #region Main menu

        /// <summary>
        /// mnuPPtoMain resets only T_ROB1's status, and T_ROB2 keeps 22. mnuAllPPToMain sets both
        /// tasks to 0.
        /// </summary>
        [Theory]
        [InlineData("mnuPPtoMain", "22")]
        [InlineData("mnuAllPPToMain", "0")]
        public void ProgramPointerToMainResetsTheCycleStatus(string menuItem, string otherTaskStatus)
        {
            Cell.Run(cell =>
            {
                ViewProduction production = Cell.OpenProduction(cell.Start());
                Cell.WriteRapid("T_ROB1", "MT_BASE", "MT_nCycleStatus", "22");
                Cell.WriteRapid("T_ROB2", "MT_BASE", "MT_nCycleStatus", "22");
                // Both statuses are set to 22 first, so a reset to 0 can be seen.
                Cell.Pump();

                Cell.Click(Cell.Field<TpsMenuItem>(production, menuItem));
                Cell.Answer("Yes");

                Assert.Equal("0", Cell.Rapid("T_ROB1", "MT_BASE", "MT_nCycleStatus"));
                Assert.Equal(otherTaskStatus, Cell.Rapid("T_ROB2", "MT_BASE", "MT_nCycleStatus"));
            });
        }

        /// <summary>
        /// The output depends on the controller state: MotorsOff drives doMT_MotorsOn and
        /// EmergencyStop drives doMT_ResetEStop. Only the value right after the click is checked.
        /// </summary>
        [Theory]
        [InlineData(ControllerState.MotorsOff, "doMT_MotorsOn")]
        [InlineData(ControllerState.EmergencyStop, "doMT_ResetEStop")]
        public void MotorsOnPulsesTheOutputForTheControllerState(ControllerState state, string output)
        {
            Cell.Run(cell =>
            {
                ViewProduction production = Cell.OpenProduction(cell.Start());
                Simulation.SetControllerState(state);
                Cell.Pump();

                Cell.Click(Cell.Field<TpsMenuItem>(production, "mnuMotorsOn"));

                Assert.Equal(1f, Cell.Signal(output));
            });
        }

        [Fact]
        public void CycleEditorWritesTheEditedCountBack()
        {
            Cell.Run(cell =>
            {
                CtrlOperationMenu menu = Cell.OperationMenu(Cell.OpenProduction(cell.Start()), 0);
                // Single throws unless exactly one start row is titled 'Warm-up'. Its info button
                // opens the cycle editor.
                CtrlMenuItem warmUp = Cell.Field<CtrlListMenu>(menu, "_mnuCtrlStart").DynamicMenuList.Items
                    .Cast<CtrlMenuItem>().Single(item => item.Text == "Warm-up");

                Cell.Click(warmUp.InfoButton);
                ViewCycleData editor = Cell.Field<ViewCycleData>(menu, "_frmCycleDataSetting");
                Cell.Field<NumEditor>(editor, "nedCycleCount").Value = 5;
                Cell.Click(Cell.Field<TpsMenuItem>(editor, "mnuApply"));

                // The count 5 lands in the fifth field of MT_CycleList item 2, which was 3 as the
                // zero-warning theory shows, and MT_bCycleDataChanged becomes TRUE.
                Assert.Equal("[\"Warm-up\",\"1\",2,1,5,0,1,0]", RapidItem("T_ROB1", "MainModule", "MT_CycleList", 2));
                Assert.Equal("TRUE", Cell.Rapid("T_ROB1", "MT_BASE", "MT_bCycleDataChanged"));
            });
        }

        [Fact]
        public void ApplicationsMenuLaunchesTheConfiguredStandardView()
        {
            Cell.Run(cell =>
            {
                LaunchRecorder launcher = new LaunchRecorder();
                ViewProduction production = Cell.OpenProduction(cell.Start(launcher));
                TpsMenuItem applications = Cell.Field<TpsMenuItem>(production, "mnuApplications");
                // Item 1 of the applications menu must be 'Backup and restore'. The recorder then
                // gets the standard view name 'BackupRestore', not an assembly and type.
                Assert.Equal("Backup and restore", applications.MenuItems[1].Text);

                Cell.Click(applications.MenuItems[1]);

                Assert.Equal(new[] { "BackupRestore" }, launcher.Launched);
            });
        }

        [Fact]
        public void BackLeavesProductionForTheMainPage()
        {
            Cell.Run(cell =>
            {
                ViewMainPage page = cell.Start();
                ViewProduction production = Cell.OpenProduction(page);

                Cell.Click(Cell.Field<TpsMenuItem>(production, "mnuBack"));
                Cell.Answer("Yes");

                Assert.Null(Cell.Field<ViewProduction>(page, "_frmProduction"));
                Assert.True(production.IsDisposed);
            });
        }

        [Fact]
        public void BackFromTheSecondTaskTabLogsNoError()
        {
            Cell.Run(cell =>
            {
                ViewMainPage page = cell.Start();
                ViewProduction production = Cell.OpenProduction(page);
                // The task view is switched to the 'Unloader' tab first. Leaving from there must
                // close production without opening the error log or logging a new error.
                Cell.SelectTab(Cell.Field<TabControl>(Cell.Field<TpsCtrlTaskView>(production, "_tpsTaskView"), "_tabControl"), "Unloader");

                Cell.Click(Cell.Field<TpsMenuItem>(production, "mnuBack"));
                Cell.Answer("Yes");

                Assert.Null(Cell.Field<ViewProduction>(page, "_frmProduction"));
                Assert.Null(Cell.Field<ViewErrorLog>(page, "_frmErroLog"));
                Assert.False(ErrLog.NewErrors);
            });
        }

        #endregion

        #region Rules: remote control

        [Fact]
        public void HomeRunOnAnOutputAlreadySetMakesARisingEdge()
        {
            Cell.Run(cell =>
            {
                cell.Start();
                RapidTask task = RapidKernel.GetInstance().RapidTasks[0];
                // The output is already 1 before the handler is attached. The expected changes 0
                // then 1 show that the home run drops the output before raising it again.
                Simulation.SetSignal("doT_ROB1_GoHome", 1);
                List<float> seen = new List<float>();
                using (Controller controller = new Controller())
                using (DRAVEVIO.Robotics.Controllers.IOSystemDomain.Signal signal = controller.IOSystem.GetSignal("doT_ROB1_GoHome"))
                {
                    signal.Changed += (s, e) => seen.Add(e.NewSignalState.Value);
                    // ExecuteHomerun runs inside the using, so the handler is still attached while
                    // the signal changes. The signal and the connection are disposed after it.
                    task.RemoteCtrl.ExecuteHomerun();
                }

                Assert.Equal(new[] { 0f, 1f }, seen);
            });
        }

        [Fact]
        public void HomeRunDuringARoutineCallWithAllTasksRunningFlagsOnlyItsTask()
        {
            Cell.Run(cell =>
            {
                cell.Start();
                using (Controller controller = new Controller())
                {
                    // T_ROB1 runs a routine call while all tasks run. The home run then sets only
                    // T_ROB1's GoHome, and AllTasksRunning stays true.
                    controller.Rapid.GetTask("T_ROB1").CallRoutine("rChangeJaws");
                    controller.Rapid.Start();
                }
                Cell.Pump();

                RapidKernel.GetInstance().RapidTasks[0].RemoteCtrl.ExecuteHomerun();

                Assert.Equal(1f, Cell.Signal("doT_ROB1_GoHome"));
                Assert.Equal(0f, Cell.Signal("doT_ROB2_GoHome"));
                Assert.True(RapidKernel.GetInstance().AllTasksRunning);
            });
        }

        [Fact]
        public void CancellingTheStartBoxWithdrawsTheHomeRun()
        {
            Cell.Run(cell =>
            {
                CtrlOperationMenu menu = Cell.OperationMenu(Cell.OpenProduction(cell.Start()), 0);
                Tap(Cell.Field<CtrlMenuItem>(menu, "_mniHomeRun"));

                // Cancel on the start box must set both GoHome outputs back to 0.
                Cell.Click(Cell.Field<Control>(Cell.Field<CycleStartMessageBox>(menu, "_frmCycleStartMessageBox"), "cmdCancel"));

                Assert.Equal(0f, Cell.Signal("doT_ROB1_GoHome"));
                Assert.Equal(0f, Cell.Signal("doT_ROB2_GoHome"));
            });
        }

        /// <summary>
        /// A single write of 1 leaves MT_nCellOpMode at 2. Writing 2 and then 1 gives 1, so the
        /// first value the input takes is not passed on.
        /// </summary>
        [Theory]
        [InlineData(new[] { 1 }, "2")]
        [InlineData(new[] { 2, 1 }, "1")]
        public void RemoteModeInputIsPassedOnAfterItsFirstChange(int[] inputs, string mode)
        {
            Cell.Run(cell =>
            {
                cell.Start();

                foreach (int input in inputs)
                {
                    Simulation.SetSignal("giT_ROB2_OpMode", input);
                }

                Assert.Equal(mode, Cell.Rapid("T_ROB2", "MT_BASE", "MT_nCellOpMode"));
            });
        }

        /// <summary>
        /// T_ROB1's codes are NoRobot 3, Service 2 and Production 1. Request 2 gives mode 1 and
        /// acknowledge 2, request 1 gives 2 and 1, and request 3 gives 0 and 3. The unmapped
        /// request 0 ends like Production: mode 2, acknowledge 1.
        /// </summary>
        [Theory]
        [InlineData(2u, "1", 2f)]
        [InlineData(1u, "2", 1f)]
        [InlineData(3u, "0", 3f)]
        [InlineData(0u, "2", 1f)]
        public void RemoteModeMapsTheConfiguredCodesAndAcknowledgesThem(uint request, string mode, float acknowledge)
        {
            Cell.Run(cell =>
            {
                DravevioController controller = DravevioController.GetInstance();
                controller.WriteParameter("3", "PROC", "MT_API_COMMANDS", "T_ROB1", "OpMode_NoRobot");
                controller.WriteParameter("2", "PROC", "MT_API_COMMANDS", "T_ROB1", "OpMode_Service");
                controller.WriteParameter("1", "PROC", "MT_API_COMMANDS", "T_ROB1", "OpMode_Production");
                cell.Start();

                RapidKernel.GetInstance().RapidTasks[0].SetRemoteCellOperationMode(request);

                Assert.Equal(mode, Cell.Rapid("T_ROB1", "MT_BASE", "MT_nCellOpMode"));
                Assert.Equal(acknowledge, Cell.Signal("goT_ROB1_OpMode"));
            });
        }

        #endregion

        #region Rules: cycle editor

        /// <summary>
        /// Row 1: 'Warm-up' at index 2 with count 0 warns of the count. Row 2: 'Clean chuck' at
        /// index 4 with count 2 and interval 0 warns of the interval. In both rows the RAPID record
        /// keeps its earlier values, so a warning stops the write.
        /// </summary>
        [Theory]
        [InlineData(2, 0, "TXT_DLG_CYCLE_COUNT_ZERO", "[\"Warm-up\",\"1\",2,1,3,0,1,0]")]
        [InlineData(4, 2, "TXT_DLG_CYCLE_INTERVAL_ZERO", "[\"Clean chuck\",\"5\",4,3,1,10,0,0]")]
        public void CycleEditorWarnsOfZeroCountOrInterval(int arrayIndex, int count, string warning, string record)
        {
            Cell.Run(cell =>
            {
                cell.Start();
                // The editor is built directly for T_ROB1 and the array index and shown through
                // the cell, without the operation menu.
                ViewCycleData editor = cell.Show(new ViewCycleData(RapidKernel.GetInstance().RapidTasks[0], arrayIndex));
                Cell.Field<NumEditor>(editor, "nedCycleCount").Value = count;
                Cell.Field<NumEditor>(editor, "nedInterval").Value = 0;

                Cell.Click(Cell.Field<TpsMenuItem>(editor, "mnuApply"));

                Assert.Equal(GRM.GetString(warning), Cell.Answer("OK"));
                Assert.Equal(record, RapidItem("T_ROB1", "MainModule", "MT_CycleList", arrayIndex));
            });
        }

        #endregion

        #region Rules: external applications

        /// <summary>
        /// Rows 1 to 3 blank the menu name, DLL name or class. Row 4 sets Embedded TRUE with only
        /// Camera.dll present, and row 5 puts the library in TEMP. A .gtpu.dll in HOME or SYSTEM is
        /// valid, and 'RAPIDEDITOR' needs neither a class nor a file.
        /// </summary>
        [Theory]
        [InlineData("", "Camera", "FALSE", "CameraView", "HOME/Camera.gtpu.dll", false)]
        [InlineData("Camera", "", "FALSE", "CameraView", "HOME/Camera.gtpu.dll", false)]
        [InlineData("Camera", "Camera", "FALSE", "", "HOME/Camera.gtpu.dll", false)]
        [InlineData("Camera", "Camera", "TRUE", "CameraView", "HOME/Camera.dll", false)]
        [InlineData("Camera", "Camera", "FALSE", "CameraView", "TEMP/Camera.gtpu.dll", false)]
        [InlineData("Camera", "Camera", "FALSE", "CameraView", "HOME/Camera.gtpu.dll", true)]
        [InlineData("Camera", "Camera", "FALSE", "CameraView", "SYSTEM/Camera.gtpu.dll", true)]
        [InlineData("Editor", "RAPIDEDITOR", "FALSE", "", null, true)]
        public void ExternalApplicationNeedsItsSettingsAndItsLibrary(string menuName, string dllName, string embedded,
            string className, string libraryFile, bool valid)
        {
            Cell.Run(cell =>
            {
                cell.Start();
                DravevioController controller = DravevioController.GetInstance();
                controller.WriteParameter(menuName, "PROC", "MT_APPLICATIONS", "APP3", "MenuName");
                controller.WriteParameter(dllName, "PROC", "MT_APPLICATIONS", "APP3", "Dllname");
                controller.WriteParameter(embedded, "PROC", "MT_APPLICATIONS", "APP3", "Embedded");
                controller.WriteParameter(className, "PROC", "MT_APPLICATIONS", "APP3", "Class");
                // Null means no file is created. Otherwise the library is an empty file under the
                // cell folder, so only whether it exists and where it lies can count.
                if (libraryFile != null)
                {
                    File.WriteAllText(Path.Combine(cell.Folder, libraryFile), "");
                }

                Assert.Equal(valid, new ExternalApplication("APP3").IsValid);
            });
        }

        #endregion

        #region Helpers

        /// <summary>Taps a row of a pendant list as the operator does.</summary>
        private static void Tap(TpsListViewItem item)
        {
            System.Drawing.Rectangle bounds = item.Bounds;
            // Control.OnMouseUp is protected, so reflection invokes it on the row's list view, 2
            // pixels in from the row's left edge and at its vertical middle.
            typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(item.ListView,
                new object[] { new MouseEventArgs(MouseButtons.Left, 1, bounds.X + 2, bounds.Y + bounds.Height / 2, 0) });
            Cell.Pump();
        }

        private static string RapidItem(string task, string module, string name, int index)
        {
            using (Controller controller = new Controller())
            using (var data = controller.Rapid.GetRapidData(new[] { task, module, name }))
            {
                // Reads only the array element at the index, as its RAPID text. Both the data
                // object and the connection are disposed.
                return data.ReadItem(index).ToString();
            }
        }

        /// <summary>Launch services that record the views asked for.</summary>
        private sealed class LaunchRecorder : ITpsViewLaunchServices
        {
            /// <summary>
            /// Views in the order they were launched: standard views by enum name, others as
            /// 'assembly type'.
            /// </summary>
            public readonly List<string> Launched = new List<string>();

            public bool LaunchView(FpStandardView view, object initData, bool forceNew, out object cookie)
            {
                Launched.Add(view.ToString());
                // The cookie is the view itself and true is returned, so the caller sees every
                // launch succeed.
                cookie = view;
                return true;
            }

            public bool LaunchView(string assemblyName, string typeName, object initData, bool forceNew, out object cookie)
            {
                Launched.Add(assemblyName + " " + typeName);
                cookie = typeName;
                return true;
            }
        }

        #endregion
    }
}
