/*
 * Jobs of the robot station view (production → robot tile): resetting the cycle counter,
 * preselecting a cycle, test mode, ghost mode and the RAPID logging level; then the branches they
 * rest on: the reset for all robots, the counter column, deselecting, a refused preselection, a
 * refused test-mode write, ghost mode already active, the test-mode grant, the tabs of a task
 * switch and of the variable sets, a long cycle list and the logging notices.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

using Led = DRAVEVIO.Robotics.Tps.Windows.Forms.Led;
using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;
using TabControl = DRAVEVIO.Robotics.Tps.Windows.Forms.TabControl;

namespace TpsViewSYMERIA.Tests
{
    public class RobotStationTests
    {
        /// <summary>
        /// Reads a variable of module MT_BASE in task T_ROB1 as RAPID text, so the tests compare
        /// against strings such as "TRUE", "FALSE" or "2".
        /// </summary>
        private static string Rob1(string name)
        {
            return Cell.Rapid("T_ROB1", "MT_BASE", name);
        }

        [Fact]
        public void ResetCycleCounterOfThisTaskSetsTheFlagUntilRapidClearsIt()
        {
            Cell.Run(cell =>
            {
                ViewRobotStation view = Cell.OpenRobotStation(cell.Start());
                Control button = Cell.Field<Control>(view, "btnResetCycle");
                Assert.True(button.Visible);

                // The click is expected to ask first whether to reset this task or all robots;
                // answering T_ROB1 then brings the program-pointer question for that task alone,
                // which is answered No.
                Cell.Click(button);
                Assert.Equal("Reset the production cycle of task T_ROB1 or of all robots?", Cell.Answer("T_ROB1"));
                Assert.Equal("Set the program pointer of task T_ROB1 to main?", Cell.Answer("No"));

                // Only the chosen task gets the flag: T_ROB2 must still read FALSE.
                Assert.Equal("TRUE", Rob1("MT_bResetCycCnt"));
                Assert.Equal("FALSE", Cell.Rapid("T_ROB2", "MT_BASE", "MT_bResetCycCnt"));
                // The button stays disabled while the flag is TRUE; once RAPID writes it back to
                // FALSE and Cell.Pump(1500) has run, the button is expected to be enabled again.
                Assert.False(button.Enabled);
                Cell.WriteRapid("T_ROB1", "MT_BASE", "MT_bResetCycCnt", "FALSE");
                Cell.Pump(1500);
                Assert.True(button.Enabled);
            });
        }

        [Fact]
        public void PreselectingACycleWritesItsIndexAndResetsTheCounter()
        {
            Cell.Run(cell =>
            {
                ViewRobotStation view = Cell.OpenRobotStation(cell.Start());

                // Index 2 is the third entry of the combo, and the prompt is expected to name it
                // as 'Warm-up'; after Yes the index is written as "2", the counter flag is set too
                // and the view reports CycleDataChanged.
                Cell.Field<ComboBox>(view, "cbxPreSelectedCycle").SelectedIndex = 2;
                Assert.Equal("Preselect cycle 'Warm-up'?", Cell.Answer("Yes"));

                Assert.Equal("2", Rob1("MT_nPreSelectedCycleGUI"));
                Assert.Equal("TRUE", Rob1("MT_bResetCycCnt"));
                Assert.True(view.CycleDataChanged);
            });
        }

        [Fact]
        public void SwitchingTestModeOnWritesItAndTurnsTheStationViewSkyBlue()
        {
            Cell.Run(cell =>
            {
                // Opens tile 0 and reaches the robot view through the _frmRobotData field of the
                // station view. The SkyBlue colour is checked on the station view itself, not on
                // the robot view.
                TpsCtrlStationView stations = Cell.OpenTile(cell.Start(), 0);
                CheckBox check = Cell.Field<CheckBox>(Cell.Field<ViewRobotStation>(stations, "_frmRobotData"), "chkTestMode");

                Cell.Click(check);
                Assert.Equal("Activate test mode?", Cell.Answer("Yes"));

                Assert.Equal("TRUE", Rob1("MT_bTestMode"));
                Assert.True(check.Checked);
                Assert.Equal(Color.SkyBlue, stations.BackColor);
            });
        }

        [Fact]
        public void RequestingGhostModeWritesTheRequestAndTheLedFollowsRapid()
        {
            Cell.Run(cell =>
            {
                ViewRobotStation view = Cell.OpenRobotStation(cell.Start());
                CheckBox check = Cell.Field<CheckBox>(view, "chkGhostModeRequest");

                Cell.Click(check);
                Assert.Equal("Activate ghost mode?", Cell.Answer("Yes"));

                Assert.Equal("TRUE", Rob1("MT_bGhostModeRequest"));
                Assert.True(check.Checked);
                // The LED does not follow the request checkbox. It only turns on after
                // MT_bGhostModeActive is set in RAPID and Cell.Pump(1500) has run.
                Cell.WriteRapid("T_ROB1", "MT_BASE", "MT_bGhostModeActive", "TRUE");
                Cell.Pump(1500);
                Assert.Equal(true, Cell.Field<Led>(view, "ledGhostModeActive").Value);
            });
        }

        [Fact]
        public void ChoosingALoggingLevelWritesItToTheTask()
        {
            Cell.Run(cell =>
            {
                ViewRobotStation view = Cell.OpenRobotStation(cell.Start());

                Cell.Field<ComboBox>(view, "cbxLogging").SelectedIndex = 3;

                Assert.Equal("Logging is activated.", Cell.Answer("OK"));
                Assert.Equal("3", Rob1("MT_LogSection"));
            });
        }

        [Fact]
        public void ResetForAllRobotsSetsEveryTaskAndOffersAllProgramPointersToMain()
        {
            Cell.Run(cell =>
            {
                Cell.Click(Cell.Field<Control>(Cell.OpenRobotStation(cell.Start()), "btnResetCycle"));
                // After "All robots" the pointer question covers all tasks. Once Yes is answered,
                // Cell.Boxes must be empty, so no further dialog follows, and both T_ROB1 and
                // T_ROB2 carry the reset flag.
                Cell.Answer("All robots");

                Assert.Equal("Set the program pointers of all tasks to main?", Cell.Answer("Yes"));
                Assert.Equal(new string[0], Cell.Boxes);
                Assert.Equal("TRUE", Rob1("MT_bResetCycCnt"));
                Assert.Equal("TRUE", Cell.Rapid("T_ROB2", "MT_BASE", "MT_bResetCycCnt"));
            });
        }

        [Fact]
        public void CycleCounterColumnShowsTheCountsRapidKeeps()
        {
            Cell.Run(cell =>
            {
                ListView list = Cell.Field<ListView>(Cell.OpenRobotStation(cell.Start()), "lsvCycleList");

                // Five records are written, the last one empty. Column 1 is expected to be blank
                // for row 0 and to show 2 and 4 for rows 1 and 3.
                Cell.WriteRapid("T_ROB1", "MT_BASE", "MT_InternalCycleList", "[[\"Production\",\"4\",1,0,0,0,0,12]," +
                    "[\"Warm-up\",\"1\",2,1,3,0,1,2],[\"Measure part\",\"2\",3,2,1,0,0,0],[\"Clean chuck\",\"5\",4,3,1,10,0,4],[\"\",\"\",0,0,0,0,0,0]]");
                Cell.Pump(1500);

                Assert.Equal("", list.Items[0].SubItems[1].Text);
                Assert.Equal("2", list.Items[1].SubItems[1].Text);
                Assert.Equal("4", list.Items[3].SubItems[1].Text);
            });
        }

        [Fact]
        public void DeselectingThePreselectedCycleAsksAndWritesZero()
        {
            Cell.Run(cell =>
            {
                // Changes the start value in MT_BASE.sys so the combo opens at index 2 instead of
                // 0.
                cell.Edit("RAPID/T_ROB1/MT_BASE.sys", "MT_nPreSelectedCycleGUI := 0", "MT_nPreSelectedCycleGUI := 2");
                ComboBox combo = Cell.Field<ComboBox>(Cell.OpenRobotStation(cell.Start()), "cbxPreSelectedCycle");
                Assert.Equal(2, combo.SelectedIndex);

                combo.SelectedIndex = 0;

                // The deselect prompt names the cycle that was selected before, 'Warm-up', not the
                // new entry at index 0; after Yes, 0 is written.
                Assert.Equal("Deselect cycle 'Warm-up'?", Cell.Answer("Yes"));
                Assert.Equal("0", Rob1("MT_nPreSelectedCycleGUI"));
            });
        }

        [Fact]
        public void RefusingAPreselectionPutsTheComboBack()
        {
            Cell.Run(cell =>
            {
                ComboBox combo = Cell.Field<ComboBox>(Cell.OpenRobotStation(cell.Start()), "cbxPreSelectedCycle");

                combo.SelectedIndex = 1;
                // Answering No must put the combo back to index 0 and write nothing: neither the
                // preselection nor the counter flag changes.
                Cell.Answer("No");

                Assert.Equal(0, combo.SelectedIndex);
                Assert.Equal("0", Rob1("MT_nPreSelectedCycleGUI"));
                Assert.Equal("FALSE", Rob1("MT_bResetCycCnt"));
            });
        }

        [Fact]
        public void RefusedTestModeWriteLeavesTheCheckBoxOff()
        {
            Cell.Run(cell =>
            {
                // Turning the PERS declaration into a CONST makes the write fail. Even after Yes
                // the checkbox must stay unchecked and the value FALSE.
                cell.Edit("RAPID/T_ROB1/MT_BASE.sys", "TASK PERS bool MT_bTestMode", "TASK CONST bool MT_bTestMode");
                CheckBox check = Cell.Field<CheckBox>(Cell.OpenRobotStation(cell.Start()), "chkTestMode");

                Cell.Click(check);
                Cell.Answer("Yes");

                Assert.False(check.Checked);
                Assert.Equal("FALSE", Rob1("MT_bTestMode"));
            });
        }

        [Fact]
        public void GhostModeAlreadyActiveCannotBeRequested()
        {
            Cell.Run(cell =>
            {
                // Ghost mode is already active at start, so the click gives only an OK notice with
                // no question, and the request variable stays FALSE.
                cell.Edit("RAPID/T_ROB1/MT_BASE.sys", "MT_bGhostModeActive := FALSE", "MT_bGhostModeActive := TRUE");
                CheckBox check = Cell.Field<CheckBox>(Cell.OpenRobotStation(cell.Start()), "chkGhostModeRequest");

                Cell.Click(check);

                Assert.Equal("Ghost mode cannot be changed now.", Cell.Answer("OK"));
                Assert.False(check.Checked);
                Assert.Equal("FALSE", Rob1("MT_bGhostModeRequest"));
            });
        }

        [Fact]
        public void TestModeNeedsItsGrantAlsoWhereGhostModeIsInhibited()
        {
            Cell.Run(cell =>
            {
                // Removes the test-mode grant line from simulation.txt and sets ghost-mode
                // selection to inhibited in PROC.cfg. The view is then expected to hide
                // grpGhostMode and disable grpDebug.
                cell.Edit("simulation.txt", "Grant = SYMERIA_TESTMODE\n", "");
                cell.Edit("SYSPAR/PROC.cfg", "-inhib_ghost_mode_sel \"FALSE\"", "-inhib_ghost_mode_sel \"TRUE\"");
                ViewRobotStation view = Cell.OpenRobotStation(cell.Start());

                Assert.False(Cell.Field<Control>(view, "grpGhostMode").Visible);
                Assert.False(Cell.Field<Control>(view, "grpDebug").Enabled);
            });
        }

        [Fact]
        public void SwitchingBackToATaskShowsItsTabsAndGhostModeAgain()
        {
            Cell.Run(cell =>
            {
                ViewRobotStation view = Cell.OpenRobotStation(cell.Start());
                MenuItem tasks = Cell.Field<MenuItem>(view, "mnuSelectTask");

                // The second task in the menu is expected to show only the Status tab. Switching
                // back to the first task must bring back all three tabs and the ghost-mode group.
                Cell.Click(tasks.MenuItems[1]);
                Assert.Equal(new[] { "Status" }, TabTexts(view));
                Cell.Click(tasks.MenuItems[0]);

                Assert.Equal(new[] { "Status", "Variables", "Signals" }, TabTexts(view));
                Assert.True(Cell.Field<Control>(view, "grpGhostMode").Visible);
                // The three signals are counted as outputs plus inputs together, so the test does
                // not depend on how they split between the two lists.
                Assert.Equal(3, Cell.Field<ListView>(Cell.Field<Control>(view, "_panSignals"), "lsvOutputs").Items.Count +
                    Cell.Field<ListView>(Cell.Field<Control>(view, "_panSignals"), "lsvInputs").Items.Count);
            });
        }

        [Fact]
        public void RobotWithOnlyTheThirdVariableSetShowsItsSecondVariableTab()
        {
            Cell.Run(cell =>
            {
                // Renaming the declaration leaves the task with only the ROBOT_VARIABLES3 set; its
                // tab is then expected to be titled "Variables 2".
                cell.Edit("RAPID/T_ROB1/MT_CELL.mod", "PERS stationvariable ROBOT_VARIABLES{2}", "PERS stationvariable ROBOT_VARIABLES3{2}");

                Assert.Equal(new[] { "Status", "Variables 2", "Signals" }, TabTexts(Cell.OpenRobotStation(cell.Start())));
            });
        }

        [Fact]
        public void CycleListShowsMoreThanTwentyCycles()
        {
            Cell.Run(cell =>
            {
                // Range(5, 21) gives "Cycle 5" through "Cycle 25", 21 records, each ending in a
                // comma so it can go straight in after Production. Resizing the array from {5} to
                // {26} makes room for Production, the 21 new records and the four records that
                // already followed it; 25 rows are expected in the list.
                string cycles = string.Concat(Enumerable.Range(5, 21).Select(i => "[\"Cycle " + i + "\",\"4\",1,0,0,0,0,0],"));
                cell.Edit("RAPID/T_ROB1/MainModule.mod", "MT_CycleList{5} := [[\"Production\",\"4\",1,0,0,0,0,0],",
                    "MT_CycleList{26} := [[\"Production\",\"4\",1,0,0,0,0,0]," + cycles);

                Assert.Equal(25, Cell.Field<ListView>(Cell.OpenRobotStation(cell.Start()), "lsvCycleList").Items.Count);
            });
        }

        /// <summary>
        /// Returns the titles of tabControl1 in page order, so the tab assertions check order as
        /// well as names.
        /// </summary>
        private static string[] TabTexts(ViewRobotStation view)
        {
            return Cell.Field<TabControl>(view, "tabControl1").TabPages.Cast<TabPage>().Select(page => page.Text).ToArray();
        }

        /// <summary>
        /// Going from 3 to 0 switches logging off and expects the deactivation notice. Going from 2
        /// to 5 stays switched on, so no box is expected.
        /// </summary>
        [Theory]
        [InlineData(3, 0, "Logging is deactivated.")]
        [InlineData(2, 5, null)]
        public void LoggingNoticeIsShownOnlyBetweenOffAndOn(int before, int after, string notice)
        {
            Cell.Run(cell =>
            {
                cell.Edit("RAPID/T_ROB1/MT_BASE.sys", "MT_LogSection := 0", "MT_LogSection := " + before);
                ViewRobotStation view = Cell.OpenRobotStation(cell.Start());

                Cell.Field<ComboBox>(view, "cbxLogging").SelectedIndex = after;

                // When no box is open, null is compared; otherwise the box is answered with OK and
                // its text is compared. The level is written in both cases.
                Assert.Equal(notice, Cell.Boxes.Length == 0 ? null : Cell.Answer("OK"));
                Assert.Equal(after.ToString(), Rob1("MT_LogSection"));
            });
        }
    }
}
