/*
 * Jobs of the service and setup menus (ViewMenuData with one TpsCtrlMenuDataPanel per task): run a
 * Service1, Service2 or setup routine, cancel a routine call, move the program pointer to main and
 * refresh the lists. Then the rules they rest on: the run checks of GetStartInfo, the position
 * bit mask, the user-level filter, the cross-task checks of shared menu entries and the comparison
 * of task lists.
 */
using System.Linq;

using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;

namespace TpsViewSYMERIA.Tests
{
    /// <summary>
    /// Each test runs inside Cell.Run: it sets the operating mode through Simulation, opens the
    /// service or setup menu with the helpers at the end, and acts on a task's panel by clicking
    /// the controls an operator would. Views, panels and list views are reached through Cell.Field
    /// by their private field names, so renaming such a field breaks these tests. Results are read
    /// back as RAPID values with Cell.Rapid, as task states, or from RapidKernel's task lists, with
    /// Cell.Pump called between a change and the check that depends on it. Rule tests edit module
    /// sources or simulation.txt with cell.Edit before the cell is started.
    /// </summary>
    public class MenuDataTests
    {
        /// <summary>
        /// Value MT_mnRunMenuData must hold after 'Change jaws' is run: the whole menudata record
        /// as RAPID prints it, with procedure rChangeJaws and position mask 255.
        /// </summary>
        private const string JawsRecord = "[\"Change jaws\",\"Gripper\",\"jaws.png\",\"rChangeJaws\",\"\",255,TRUE,90,1,0]";
        /// <summary>
        /// Value MT_mnRunMenuData holds when no entry is active; program pointer to main must bring
        /// it back, and a refused run must leave it.
        /// </summary>
        private const string EmptyRecord = "[\"\",\"\",\"\",\"\",\"\",-1,FALSE,-1,-1,-1]";

        #region Service menu (production -> Functions -> Service)

        [Fact]
        public void Service1EntryIsWrittenToTheRunMenuAndTheProgramStarts()
        {
            Cell.Run(cell =>
            {
                // The mode is set before the menu opens; the StartInfo theory shows that Auto
                // refuses Service2 and setup entries.
                Simulation.SetOperatingMode(ControllerOperatingMode.ManualReducedSpeed);
                ViewMenuData view = OpenServiceMenu(cell);
                Select(Panel(view, 0), "Change jaws");
                // The whole selected record, not just its procedure name, is expected in
                // MT_mnRunMenuData of the entry's task, and RAPID is expected to be running.
                Cell.Tap(view, "mnuRunRoutine");

                Assert.Equal(JawsRecord, Cell.Rapid("T_ROB1", "MT_BASE", "MT_mnRunMenuData"));
                Assert.Equal(ExecutionStatus.Running, Cell.RapidStatus);
            });
        }

        [Fact]
        public void Service2EntryCallsTheServiceShellWithItsRoutine()
        {
            Cell.Run(cell =>
            {
                Simulation.SetOperatingMode(ControllerOperatingMode.ManualReducedSpeed);
                ViewMenuData view = OpenServiceMenu(cell);
                Select(Panel(view, 0), "Move to service position");
                Cell.Tap(view, "mnuRunRoutine");

                // For this entry the procedure name goes into MT_stServiceRoutine as a RAPID
                // string, quotes included, and the task's execution type becomes Forward.
                Assert.Equal("\"rToService\"", Cell.Rapid("T_ROB1", "MT_BASE", "MT_stServiceRoutine"));
                Assert.Equal(ExecutionType.Forward, Cell.Task("T_ROB1").ExecutionType);
            });
        }

        [Fact]
        public void CancelEndsTheServiceRoutineCall()
        {
            Cell.Run(cell =>
            {
                Simulation.SetOperatingMode(ControllerOperatingMode.ManualReducedSpeed);
                ViewMenuData view = OpenServiceMenu(cell);
                Select(Panel(view, 0), "Move to service position");
                Cell.Tap(view, "mnuRunRoutine");
                // Cancel comes straight after the run; the task's execution type is expected back
                // at Cycle.
                Cell.Tap(view, "mnuCancelRoutine");

                Assert.Equal(ExecutionType.Cycle, Cell.Task("T_ROB1").ExecutionType);
            });
        }

        [Fact]
        public void ProgramPointerToMainClearsTheActivatedEntry()
        {
            Cell.Run(cell =>
            {
                Simulation.SetOperatingMode(ControllerOperatingMode.ManualReducedSpeed);
                ViewMenuData view = OpenServiceMenu(cell);
                Select(Panel(view, 0), "Change jaws");
                Cell.Tap(view, "mnuRunRoutine");
                // The program is stopped on a separate connection that is disposed at once, and
                // Cell.Pump lets the view see the stop before PP to main is tapped.
                using (Controller controller = new Controller())
                {
                    controller.Rapid.Stop();
                }
                Cell.Pump();
                Cell.Tap(view, "mnuPPtoMain");
                // Cell.Answer presses Yes on the confirmation and returns its text, which must
                // name T_ROB1.
                Assert.Contains("T_ROB1", Cell.Answer("Yes"));

                Assert.Equal(EmptyRecord, Cell.Rapid("T_ROB1", "MT_BASE", "MT_mnRunMenuData"));
                Assert.Equal(ExecutionState.Ready, Cell.Task("T_ROB1").ExecutionState);
            });
        }

        #endregion

        #region Setup menu (main page -> Setup)

        [Theory]
        [InlineData("Calibrate tool", "\"rCalibTool\"", "\"-BLOCK-\"")]
        [InlineData("Synchronise robots", "\"rSyncRobots\"", "\"rSyncRobots\"")]
        public void SetupEntryRunsInItsTasksAndBlocksTheOthers(string entry, string routine1, string routine2)
        {
            Cell.Run(cell =>
            {
                Simulation.SetOperatingMode(ControllerOperatingMode.ManualReducedSpeed);
                // 'Calibrate tool' runs in T_ROB1 only, and T_ROB2 gets the string -BLOCK-. The
                // shared 'Synchronise robots' puts rSyncRobots into both tasks.
                ViewMenuData view = OpenSetupMenu(cell);
                Select(Panel(view, 0), entry);
                Cell.Tap(view, "mnuRunRoutine");

                Assert.Equal(routine1, Cell.Rapid("T_ROB1", "MT_BASE", "MT_stSetupRoutine"));
                Assert.Equal(routine2, Cell.Rapid("T_ROB2", "MT_BASE", "MT_stSetupRoutine"));
                Assert.Equal(ExecutionStatus.Running, Cell.RapidStatus);
            });
        }

        [Fact]
        public void RefreshShowsTheMenuDataAsRapidNowHoldsIt()
        {
            Cell.Run(cell =>
            {
                ViewMenuData view = OpenSetupMenu(cell);
                // A record with a new description is written straight into RAPID while the view is
                // open. After mnuRefresh the list shows it with the two-space prefix that every
                // row text carries.
                Cell.WriteRapid("T_ROB1", "MainModule", "mnCalibTool", "[\"Calibrate TCP\",\"Robot\",\"\",\"rCalibTool\",\"\",255,FALSE,0,3,0]");
                Cell.Pump();
                Cell.Tap(view, "mnuRefresh");

                Assert.Contains("  Calibrate TCP", Texts(Panel(view, 0)));
            });
        }

        #endregion

        #region Rules: run checks, positions, user level

        /// <summary>
        /// Each row applies one situation to T_ROB1 and names the resource key of the expected
        /// refusal. Null means the entry may start: 'Change jaws' is allowed in Auto, but 'Clean
        /// chuck', the Service2 entry and the setup entry are refused there.
        /// </summary>
        [Theory]
        [InlineData(false, "Change jaws", "MotorsOff", "TXT_GRIP_MOTORS_NOT_ON")]
        [InlineData(false, "Change jaws", "ProgramStopped", "TXT_GRIP_NO_PP_SET")]
        [InlineData(false, "Change jaws", "RoutineCalled", "TXT_SERVICEROUTINE_IS_RUNNING")]
        [InlineData(false, "Change jaws", "ProductionMode", "TXT_SERV_OPMODE_RUNWITHOUT_REQ")]
        [InlineData(false, "Change jaws", "EntryActivated", "TXT_SERV_ROUTINE_IS_ACTIVATED")]
        [InlineData(false, "Change jaws", "Auto", null)]
        [InlineData(false, "Clean chuck", "Auto", "TXT_SERVROUTINE_NOT_RUN_IN_AUTO")]
        [InlineData(false, "Move to service position", "Auto", "TXT_SERV2_ONLY_IN_MANUAL_MODE")]
        [InlineData(true, "Calibrate tool", "Auto", "TXT_SETUP_ONLY_IN_MANUAL_MODE")]
        [InlineData(true, "Calibrate tool", "ProgramRunning", "TXT_SERV_PROGR_IS_RUNNING")]
        public void StartInfoGivesTheReasonARoutineCannotRun(bool setup, string entry, string situation, string reason)
        {
            Cell.Run(cell =>
            {
                Simulation.SetOperatingMode(ControllerOperatingMode.ManualReducedSpeed);
                // The situation is set up after the menu is open, so GetStartInfo is checked
                // against the state at the time of selection.
                ViewMenuData view = setup ? OpenSetupMenu(cell) : OpenServiceMenu(cell);
                using (Controller controller = new Controller())
                {
                    switch (situation)
                    {
                        case "MotorsOff": Simulation.SetControllerState(ControllerState.MotorsOff); break;
                        // Starting and then stopping at once leaves a stopped program, and this
                        // row expects TXT_GRIP_NO_PP_SET.
                        case "ProgramStopped": controller.Rapid.Start(); controller.Rapid.Stop(); break;
                        case "ProgramRunning": controller.Rapid.Start(); break;
                        case "RoutineCalled": controller.Rapid.GetTask("T_ROB1").CallRoutine("rChangeJaws"); break;
                        // Only task 0 (T_ROB1) is switched to Production, after OpenServiceMenu
                        // had put it in Service.
                        case "ProductionMode": RapidKernel.GetInstance().RapidTasks[0].CellOperationMode = CellModeType.Production; break;
                        // Writing JawsRecord makes 'Change jaws' look already active, so selecting
                        // it again is refused.
                        case "EntryActivated": Cell.WriteRapid("T_ROB1", "MT_BASE", "MT_mnRunMenuData", JawsRecord); break;
                        case "Auto": Simulation.SetOperatingMode(ControllerOperatingMode.Auto); break;
                    }
                }
                Cell.Pump();
                TpsCtrlMenuDataPanel panel = Panel(view, 0);
                Select(panel, entry);

                // An empty string means no objection. Otherwise the text is the task name and ': '
                // before the resource text, for example 'T_ROB1: ' followed by the
                // TXT_GRIP_MOTORS_NOT_ON text.
                Assert.Equal(reason == null ? string.Empty : "T_ROB1: " + GRM.GetString(reason), panel.GetStartInfo());
            });
        }

        [Fact]
        public void RunRefusesAnEntryWithoutProcedure()
        {
            Cell.Run(cell =>
            {
                Simulation.SetOperatingMode(ControllerOperatingMode.ManualReducedSpeed);
                TpsCtrlMenuDataPanel panel = Panel(OpenServiceMenu(cell), 0);

                // MenuData.Empty names no procedure, so RunServiceRoutine throws, and the
                // unchanged MT_mnRunMenuData shows that nothing was written first.
                SYMERIAException refusal = Assert.Throws<SYMERIAException>(() => panel.RunServiceRoutine(MenuData.Empty));
                // The resource text holds a format placeholder, so only its part before the first
                // '{' is compared with the start of the message.
                Assert.StartsWith(GRM.GetString("TXT_SERV_NO_ROUTINE_DEF_IN_MENUDATA").Split('{')[0], refusal.Message);
                Assert.Equal(EmptyRecord, Cell.Rapid("T_ROB1", "MT_BASE", "MT_mnRunMenuData"));
            });
        }

        // "Clean chuck" may start at home or at the safe position (mask 3), "Change jaws" anywhere (255).
        [Theory]
        [InlineData("Clean chuck", 0, 0, false)]
        [InlineData("Clean chuck", 0, 1, true)]
        [InlineData("Clean chuck", 1, 0, true)]
        public void RoutineStartsInAnyOfItsAllowedPositions(string entry, int atHome, int atSafe, bool allowed)
        {
            // With both position inputs at 0, mask 3 matches neither home nor safe and the start
            // is refused. Either input at 1 is enough, so one allowed position suffices.
            Cell.Run(cell =>
            {
                Simulation.SetOperatingMode(ControllerOperatingMode.ManualReducedSpeed);
                TpsCtrlMenuDataPanel panel = Panel(OpenServiceMenu(cell), 0);
                Simulation.SetSignal("diT_ROB1_AtHome", atHome);
                Simulation.SetSignal("diT_ROB1_AtSafe", atSafe);
                Select(panel, entry);

                // The refusal lists every allowed position of the mask, home then safe, joined by
                // ', ' into the TXT_SERV_ROB_NOT_IN_POS format.
                string refusal = "T_ROB1: " + string.Format(GRM.GetString("TXT_SERV_ROB_NOT_IN_POS"),
                    GRM.GetString("TXT_SERV_HOME_POS") + ", " + GRM.GetString("TXT_SERV_SAFE_POS"));
                Assert.Equal(allowed ? string.Empty : refusal, panel.GetStartInfo());
            });
        }

        /// <summary>
        /// Row 1: the grant gives level 2 and the entry needs 3, so it is hidden. Row 2: the grant
        /// line is blanked, and even a needed level of 1 hides it. 'Synchronise robots' is not
        /// edited and stays listed in both rows.
        /// </summary>
        [Theory]
        [InlineData("Grant = SYMERIA_MENU_USERLEV 2", 3, false)]
        [InlineData("", 1, false)]
        public void EntryIsListedOnlyUpToTheUsersMenuLevel(string grant, int minUserLevel, bool listed)
        {
            Cell.Run(cell =>
            {
                // The edits are made before OpenSetupMenu calls cell.Start, so the started cell
                // reads the edited files.
                cell.Edit("simulation.txt", "Grant = SYMERIA_MENU_USERLEV", grant);
                // Only the last field of the rCalibTool record, 0 in the module, is replaced by
                // the needed user level.
                cell.Edit("RAPID/T_ROB1/MainModule.mod", "\"rCalibTool\",\"\",255,FALSE,0,3,0]", "\"rCalibTool\",\"\",255,FALSE,0,3," + minUserLevel + "]");
                TpsCtrlMenuDataPanel panel = Panel(OpenSetupMenu(cell), 0);

                Assert.Equal(listed, Texts(panel).Contains("  Calibrate tool"));
                Assert.Contains("  Synchronise robots", Texts(panel));
            });
        }

        #endregion

        #region Rules: entries shared between tasks (RapidKernel)

        /// <summary>
        /// Each row breaks the match between the two tasks in another way. T_ROB2 holds the entry
        /// under another data name, T_ROB2 lists only itself, T_ROB1 lists only T_ROB2, or T_ROB1
        /// also lists T_ROB3. In every row the entry leaves both tasks' setup lists, while the
        /// unedited cell runs it in both.
        /// </summary>
        [Theory]
        [InlineData("T_ROB2", "mnSyncRobots", "mnSyncRobots2", false)]
        [InlineData("T_ROB2", "\"rSyncRobots\",\"T_ROB1:T_ROB2\"", "\"rSyncRobots\",\"T_ROB2\"", false)]
        [InlineData("T_ROB1", "\"rSyncRobots\",\"T_ROB1:T_ROB2\"", "\"rSyncRobots\",\"T_ROB2\"", false)]
        [InlineData("T_ROB1", "\"rSyncRobots\",\"T_ROB1:T_ROB2\"", "\"rSyncRobots\",\"T_ROB1:T_ROB2:T_ROB3\"", false)]
        public void SharedSetupEntryIsKeptOnlyWhereEveryListedTaskHoldsItAlike(string task, string from, string to, bool kept)
        {
            Cell.Run(cell =>
            {
                cell.Edit("RAPID/" + task + "/MainModule.mod", from, to);
                // RapidKernel's lists are read only after cell.Start has loaded the edited module.
                cell.Start();
                RapidKernel kernel = RapidKernel.GetInstance();

                Assert.Equal(kept, kernel.RapidTasks[0].SetupMenuDataList.Any(m => m.ProcName == "rSyncRobots"));
                Assert.Equal(kept, kernel.RapidTasks[1].SetupMenuDataList.Any(m => m.ProcName == "rSyncRobots"));
            });
        }

        [Fact]
        public void SharedServiceEntryMissingInAListedTaskIsDropped()
        {
            Cell.Run(cell =>
            {
                // Only T_ROB2's rPurge record is changed, to name both tasks, and the entry is
                // expected to be gone from T_ROB2's service list.
                cell.Edit("RAPID/T_ROB2/MainModule.mod", "\"rPurge\",\"\"", "\"rPurge\",\"T_ROB1:T_ROB2\"");
                cell.Start();

                Assert.DoesNotContain(RapidKernel.GetInstance().RapidTasks[1].ServiceMenuDataList, m => m.ProcName == "rPurge");
            });
        }

        #endregion

        #region Rules: task lists

        /// <summary>
        /// An empty segment does not count, so 'T_ROB1::T_ROB2' equals 'T_ROB1:T_ROB2'. A subset or
        /// a different second task is unequal, so both sides must name the same tasks.
        /// </summary>
        [Theory]
        [InlineData("T_ROB1::T_ROB2", "T_ROB1:T_ROB2", true)]
        [InlineData("T_ROB1:T_ROB2", "T_ROB1", false)]
        [InlineData("T_ROB1:T_ROB2", "T_ROB1:T_ROB3", false)]
        public void TaskListsAreEqualWhenTheyNameTheSameTasks(string list1, string list2, bool equal)
        {
            Assert.Equal(equal, new MenuData(list1).IsTaskListEqual(new MenuData(list2).GetTaskList()));
        }

        /// <summary>
        /// Only the empty case is covered: an empty list finds nothing, not even an empty task
        /// name.
        /// </summary>
        [Theory]
        [InlineData("", "", false)]
        public void TaskIsFoundInTheListIgnoringCase(string list, string task, bool found)
        {
            Assert.Equal(found, new MenuData(list).InTaskList(task));
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Main page -> Production -> Functions -> Service, with the program pointers set to main
        /// (the demo cell's tasks start stopped, not ready) and the loader in service mode.
        /// </summary>
        private static ViewMenuData OpenServiceMenu(Cell cell)
        {
            // The program pointers are reset on a separate connection before cell.Start.
            using (Controller controller = new Controller())
            {
                controller.Rapid.ResetProgramPointer();
            }
            ViewMainPage page = cell.Start();
            // Only task 0 is switched to Service, after the start and before production is opened.
            RapidKernel.GetInstance().RapidTasks[0].CellOperationMode = CellModeType.Service;
            ViewProduction production = Cell.OpenProduction(page);
            Cell.Click(Cell.Field<MenuItem>(production, "mnuService"));
            // Returns the view that production keeps in its private field after mnuService is
            // clicked.
            return Cell.Field<ViewMenuData>(production, "_frmMenuDataView");
        }

        /// <summary>Main page -> Setup.</summary>
        private static ViewMenuData OpenSetupMenu(Cell cell)
        {
            ViewMainPage page = cell.Start();
            Cell.Click(Cell.Field<Button>(page, "btnSetup"));
            // Returns the setup view that the main page keeps in its private field after btnSetup
            // is clicked.
            return Cell.Field<ViewMenuData>(page, "_frmSetupView");
        }

        private static TpsCtrlMenuDataPanel Panel(ViewMenuData view, int task)
        {
            // Index 0 is the panel of T_ROB1 in every test here.
            return Cell.Field<TpsCtrlMenuDataPanel[]>(view, "_panMenuDataPanelArray")[task];
        }

        private static string[] Texts(TpsCtrlMenuDataPanel panel)
        {
            // Returns the row texts in list order, each with the two-space prefix that Select and
            // the assertions add.
            return Cell.Field<ListView>(panel, "_lsvMenuData").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        /// <summary>Taps the list entry with that text.</summary>
        private static void Select(TpsCtrlMenuDataPanel panel, string entry)
        {
            int index = System.Array.IndexOf(Texts(panel), "  " + entry);
            // Gives a readable failure instead of setting SelectedIndex to -1 when the entry is
            // absent.
            Assert.True(index >= 0, entry + " is not listed");
            Cell.Field<ListView>(panel, "_lsvMenuData").SelectedIndex = index;
            Cell.Pump();
        }

        #endregion
    }
}
