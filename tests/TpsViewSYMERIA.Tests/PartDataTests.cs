/*
 * Jobs of the part data view: select and deselect a part by hand (in one task or in every task of
 * its task list), inspect the parts against the code signals and refresh them; the rules beneath
 * them: when a part is invalid (program code used twice, routine missing, bad task list), which
 * icon a part gets from GI_Tool_Code and GI_Check_Code, and when the Select key is offered.
 */
using System.Linq;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;

namespace TpsViewSYMERIA.Tests
{
    /// <summary>
    /// Every test opens the part data view from production through OpenPartData, which can switch
    /// to another task, picks rows by their description and reads the result as RAPID values,
    /// dialog texts or row icons. Icons joins each row's description and image index into one
    /// string in list order, so a single comparison checks the mark of every row. Rule tests insert
    /// an extra partdata declaration into T_ROB1's main module before cell.Start and then read its
    /// PartData object from RapidKernel. Signal and mode changes are followed by Cell.Pump(200)
    /// before the view is checked.
    /// </summary>
    public class PartDataTests
    {
        /// <summary>
        /// Value MT_pdManualPart holds with no part selected: empty strings, FALSE, -1 codes, an
        /// all -1 code array and a minimal load. Deselect must restore exactly this.
        /// </summary>
        private const string NoPart = "[\"\",\"\",\"\",FALSE,-1,-1,-1,-1,[-1,-1,-1,-1,-1,-1,-1,-1],\"\",[0.001,[0,0,0.001],[1,0,0,0],0,0,0],\"\"]";

        #region Part data view

        [Fact]
        public void SelectWritesTheManualPartAndDeselectClearsIt()
        {
            Cell.Run(cell =>
            {
                ViewPartData view = OpenPartData(cell.Start(), 0);
                // The same item is clicked twice: first it activates the part, then it deactivates
                // it, as the dialog texts show.
                MenuItem select = Cell.Field<MenuItem>(view, "mnuPartSelect");
                SelectRow(view, "Flange");

                Cell.Click(select);
                Assert.Equal("Activate part 'Flange'?", Cell.Answer("Yes"));
                // After Yes the whole pdFlange record is copied into MT_pdManualPart, Flange's
                // icon index becomes 0 and Shaft keeps 1.
                Assert.Equal(Cell.Rapid("T_ROB1", "MainModule", "pdFlange"), Cell.Rapid("T_ROB1", "MT_BASE", "MT_pdManualPart"));
                Assert.Equal("Shaft 1, Flange 0, Frame -1", Icons(view));

                Cell.Click(select);
                Assert.Equal("Deactivate part 'Flange'?", Cell.Answer("Yes"));
                Assert.Equal(NoPart, Cell.Rapid("T_ROB1", "MT_BASE", "MT_pdManualPart"));
            });
        }

        [Fact]
        public void APartWithATaskListIsSelectedInEveryListedTask()
        {
            Cell.Run(cell =>
            {
                ViewPartData view = OpenPartData(cell.Start(), 0);
                SelectRow(view, "Frame");

                Cell.Click(Cell.Field<MenuItem>(view, "mnuPartSelect"));
                Cell.Answer("Yes");

                // After the confirmation an OK box names the tasks of the part's list, and each
                // listed task's MT_pdManualPart gets that task's own pdFrame value.
                Assert.Equal("Part 'Frame' is active in tasks T_ROB1:T_ROB2.", Cell.Answer("OK"));
                Assert.Equal(Cell.Rapid("T_ROB1", "MainModule", "pdFrame"), Cell.Rapid("T_ROB1", "MT_BASE", "MT_pdManualPart"));
                Assert.Equal(Cell.Rapid("T_ROB2", "MainModule", "pdFrame"), Cell.Rapid("T_ROB2", "MT_BASE", "MT_pdManualPart"));
            });
        }

        [Fact]
        public void AnInvalidPartIsNotSelected()
        {
            Cell.Run(cell =>
            {
                // The mnChangeJaws line is replaced by the new partdata line plus that same line,
                // so the menudata stays and the anchor text remains for other edits.
                cell.Edit("RAPID/T_ROB1/MainModule.mod", "    PERS menudata mnChangeJaws :=",
                    "    PERS partdata pdNut := [\"Nut\",\"rNut\",\"\",FALSE,7,5,0,-1,[-1,-1,-1,-1,-1,-1,-1,-1],\"\",[1,[0,0,1],[1,0,0,0],0,0,0],\"\"];\n" +
                    "    PERS menudata mnChangeJaws :=");
                ViewPartData view = OpenPartData(cell.Start(), 0);
                // Read before the click, so the test can show that the invalid part leaves
                // MT_pdManualPart unchanged. No Yes question comes, only an OK notice.
                string before = Cell.Rapid("T_ROB1", "MT_BASE", "MT_pdManualPart");
                SelectRow(view, "Nut");

                Cell.Click(Cell.Field<MenuItem>(view, "mnuPartSelect"));

                Assert.Equal("Part 'Nut' is not valid and cannot be activated.", Cell.Answer("OK"));
                Assert.Equal(before, Cell.Rapid("T_ROB1", "MT_BASE", "MT_pdManualPart"));
            });
        }

        [Fact]
        public void PartsAreMarkedByTheProgramCodeSignal()
        {
            Cell.Run(cell =>
            {
                ViewPartData view = OpenPartData(cell.Start(), 0);
                // At the start Shaft is marked 1 and the others -1. With giT_ROB1_PrgNo at 2 the 1
                // moves to Flange, so the mark follows the program code signal.
                Assert.Equal("Shaft 1, Flange -1, Frame -1", Icons(view));

                Simulation.SetSignal("giT_ROB1_PrgNo", 2);
                Cell.Pump(200);

                Assert.Equal("Shaft -1, Flange 1, Frame -1", Icons(view));
            });
        }

        [Fact]
        public void RefreshShowsThePartsAsRapidNowHoldsThem()
        {
            Cell.Run(cell =>
            {
                ViewPartData view = OpenPartData(cell.Start(), 0);
                // The new record changes the description and codes, and after mnuRefresh the row
                // shows 'Flange DN50' with icon -1.
                Cell.WriteRapid("T_ROB1", "MainModule", "pdFlange",
                    "[\"Flange DN50\",\"rFlange\",\"\",FALSE,2,2,0,1,[4,7,-1,-1,-1,-1,-1,-1],\"flange.png\",[1.2,[0,0,20],[1,0,0,0],0,0,0],\"\"]");

                Cell.Click(Cell.Field<MenuItem>(view, "mnuRefresh"));

                Assert.Equal("Shaft 1, Flange DN50 -1, Frame -1", Icons(view));
            });
        }

        #endregion

        #region Rules

        /// <summary>
        /// Each row splices a routine name, a task list, a boolean and the program code into a Bolt
        /// record, and breaks one check only. Codes 2 and 90 make ProgNoIsUnique false. rBolt or an
        /// empty routine makes RoutineNameIsValid false. The lists T_ROB1:T_ROB9, T_ROB1:T_ROB2 and
        /// T_ROB2 make TaskListIsValid false.
        /// </summary>
        [Theory]
        [InlineData("\"rShaft\",\"\",FALSE,2", false, true, true)]
        [InlineData("\"rShaft\",\"\",FALSE,90", false, true, true)]
        [InlineData("\"rBolt\",\"\",FALSE,7", true, false, true)]
        [InlineData("\"\",\"\",FALSE,7", true, false, true)]
        [InlineData("\"rShaft\",\"T_ROB1:T_ROB9\",FALSE,7", true, true, false)]
        [InlineData("\"rShaft\",\"T_ROB1:T_ROB2\",FALSE,7", true, true, false)]
        [InlineData("\"rShaft\",\"T_ROB2\",FALSE,7", true, true, false)]
        public void APartIsInvalidForACodeUsedTwiceAMissingRoutineOrABadTaskList(string routineTasksCode, bool unique, bool routine, bool taskList)
        {
            Cell.Run(cell =>
            {
                cell.Edit("RAPID/T_ROB1/MainModule.mod", "    PERS menudata mnChangeJaws :=",
                    "    PERS partdata pdBolt := [\"Bolt\"," + routineTasksCode + ",5,0,-1,[-1,-1,-1,-1,-1,-1,-1,-1],\"\",[1,[0,0,1],[1,0,0,0],0,0,0],\"\"];\n" +
                    "    PERS menudata mnChangeJaws :=");
                cell.Start();

                // The inserted Bolt is taken from T_ROB1, task index 0, by its first match on the
                // description.
                PartData bolt = RapidKernel.GetInstance().RapidTasks[0].PartDataList.First(p => p.Description == "Bolt");

                Assert.Equal(new[] { unique, routine, taskList }, new[] { bolt.ProgNoIsUnique, bolt.RoutineNameIsValid, bolt.TaskListIsValid });
                // IsValid is expected to be the AND of the three checks.
                Assert.Equal(unique && routine && taskList, bolt.IsValid);
            });
        }

        /// <summary>
        /// The view is opened on T_ROB2, index 1, and Frame keeps 2 in every row. Housing gets 2
        /// when giT_ROB2_ToolCode is 2, but not for tool code 3, nor for giT_ROB2_Check1 at 6 on
        /// its own.
        /// </summary>
        [Theory]
        [InlineData(1, "giT_ROB2_ToolCode", 2, "Frame 2, Housing 2")]
        [InlineData(1, "giT_ROB2_ToolCode", 3, "Frame 2, Housing -1")]
        [InlineData(1, "giT_ROB2_Check1", 6, "Frame 2, Housing -1")]
        public void APartIsMarkedWhenItsProgramCodeOrItsToolAndCheckCodesMatchTheSignals(int task, string signal, int value, string icons)
        {
            Cell.Run(cell =>
            {
                ViewPartData view = OpenPartData(cell.Start(), task);

                Simulation.SetSignal(signal, value);
                Cell.Pump(200);

                Assert.Equal(icons, Icons(view));
            });
        }

        /// <summary>
        /// On T_ROB2, Select is disabled in Auto and enabled in manual reduced speed. The mode
        /// changes after the view opens, so the item has to follow the change.
        /// </summary>
        [Theory]
        [InlineData(1, ControllerOperatingMode.Auto, false)]
        [InlineData(1, ControllerOperatingMode.ManualReducedSpeed, true)]
        public void SelectIsOfferedUnlessTheTaskInhibitsPartSelectionInAuto(int task, ControllerOperatingMode mode, bool offered)
        {
            Cell.Run(cell =>
            {
                ViewPartData view = OpenPartData(cell.Start(), task);

                Simulation.SetOperatingMode(mode);
                Cell.Pump(200);

                Assert.Equal(offered, Cell.Field<MenuItem>(view, "mnuPartSelect").Enabled);
            });
        }

        #endregion

        #region Helpers

        /// <summary>Opens the part data view from production's functions menu, on the task given by its index.</summary>
        private static ViewPartData OpenPartData(ViewMainPage page, int task)
        {
            ViewProduction production = Cell.OpenProduction(page);
            Cell.Click(Cell.Field<MenuItem>(production, "mnuPartData"));
            ViewPartData view = Cell.Field<ViewPartData>(production, "_frmPartData");
            // Index 0 is the task the view opens on, so it needs no click. Any other index picks
            // that task through mnuSelectTask's item at the same index.
            if (task > 0)
            {
                Cell.Click(Cell.Field<MenuItem>(view, "mnuSelectTask").MenuItems[task]);
            }
            return view;
        }

        private static void SelectRow(ViewPartData view, string description)
        {
            ListView parts = Cell.Field<ListView>(view, "lsvPartData");
            // Matches on the second column, the description. First throws when no row has it, and
            // with duplicate descriptions the first row wins.
            parts.SelectedIndex = parts.Items.Cast<ListViewItem>().First(i => i.SubItems[1].Text == description).Index;
            Cell.Pump();
        }

        /// <summary>The rows in the list's order, each as its part description and icon.</summary>
        private static string Icons(ViewPartData view)
        {
            return string.Join(", ", Cell.Field<ListView>(view, "lsvPartData").Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text + " " + i.ImageIndex));
        }

        #endregion
    }
}
