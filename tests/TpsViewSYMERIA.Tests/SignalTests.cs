/*
 * Jobs of the signal views: set, reset and write an output in the general signal view and in the
 * Signals tabs of the robot and station views, refresh the signal pages; the rules beneath them:
 * how the signal pages are built from the signalpage data and when the EIO access lets the
 * pendant write an output.
 */
using System.Collections.ObjectModel;
using System.Linq;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;

namespace TpsViewSYMERIA.Tests
{
    public class SignalTests
    {
        #region General signal view

        /// <summary>
        /// The set and the reset act on the same selected row: the first assert shows that
        /// mnuSetSignal writes 1, and the second shows that mnuResetSignal writes 0 back. A set
        /// that never reached the signal cannot pass both.
        /// </summary>
        [Fact]
        public void SetAndResetWriteTheSelectedOutput()
        {
            Cell.Run(cell =>
            {
                ViewGeneralSignal view = OpenSignalView(cell.Start());
                SignalPanel panel = SelectTab(view, "Cell");
                // The output is selected in lsvOutputs before either menu item is clicked, because
                // the test expects Set and Reset to act on the selected row.
                Cell.Select(panel, "lsvOutputs", "doT_ROB1_GoHome");

                Cell.Click(Cell.Field<MenuItem>(view, "mnuSetSignal"));
                Assert.Equal(1, Cell.Signal("doT_ROB1_GoHome"));

                Cell.Click(Cell.Field<MenuItem>(view, "mnuResetSignal"));
                Assert.Equal(0, Cell.Signal("doT_ROB1_GoHome"));
            });
        }

        /// <summary>
        /// For the analog aoST1_Feed, Set does not write a fixed 1. It opens a number editor, and
        /// the value typed there is what the signal holds afterwards.
        /// </summary>
        [Fact]
        public void SetOnAnAnalogOutputWritesTheValueTypedInTheEditor()
        {
            Cell.Run(cell =>
            {
                ViewGeneralSignal view = OpenSignalView(cell.Start());
                SignalPanel panel = SelectTab(view, "Cell");
                Cell.Select(panel, "lsvOutputs", "aoST1_Feed");
                ListView outputs = Cell.Field<ListView>(panel, "lsvOutputs");

                Cell.Click(Cell.Field<MenuItem>(view, "mnuSetSignal"));
                // The editor is read as a field of the outputs list view, not of the panel, and
                // only after Set has been clicked.
                NumEditor editor = Cell.Field<NumEditor>(outputs, "_numSignalValueEditor");
                // The editor's Maximum is checked before typing, so a change to the limit offered
                // for aoST1_Feed fails here.
                Assert.Equal(100m, editor.Maximum);
                Cell.Type(editor, "75");

                // Typing 75 is enough: no further confirmation is answered before the signal reads
                // back 75.
                Assert.Equal(75, Cell.Signal("aoST1_Feed"));
            });
        }

        /// <summary>
        /// RAPID is changed after the view is already open, so the new page shows only once
        /// mnuRefresh rebuilds the tabs.
        /// </summary>
        [Fact]
        public void RefreshShowsTheSignalPagesAsRapidNowHoldsThem()
        {
            Cell.Run(cell =>
            {
                ViewGeneralSignal view = OpenSignalView(cell.Start());
                // The written spLathe record names a page "Lathe" with 0 as its second field, one
                // input and one output. The four empty strings fill the remaining slots.
                Cell.WriteRapid("T_ROB1", "MT_CELL", "spLathe", "[\"Lathe\",0,\"diST1_Ready\",\"doST1_OpenDoor\",\"\",\"\",\"\",\"\"]");

                Cell.Click(Cell.Field<MenuItem>(view, "mnuRefresh"));

                TabControl tabs = Cell.Field<TabControl>(view, "tabControl");
                // After the refresh the Lathe tab comes before the Gripper and Cell tabs.
                Assert.Equal(new[] { "Lathe", "Gripper", "Cell" }, tabs.TabPages.Cast<TabPage>().Select(t => t.Text));
                // Only doST1_OpenDoor shows in lsvOutputs; diST1_Ready from the same record is not
                // listed among the output rows.
                Assert.Equal(new[] { "doST1_OpenDoor" }, Rows(SelectTab(view, "Lathe"), "lsvOutputs"));
            });
        }

        [Fact]
        public void TheTaskMenuShowsTheSignalPagesOfTheOtherTask()
        {
            Cell.Run(cell =>
            {
                ViewGeneralSignal view = OpenSignalView(cell.Start());

                // MenuItems[1] of mnuSelectTask switches the view to T_ROB2. Its Washer page then
                // lists the pump output and the two gripper outputs in this order.
                Cell.Click(Cell.Field<MenuItem>(view, "mnuSelectTask").MenuItems[1]);

                Assert.Equal("T_ROB2", view.RapidTask.TaskName);
                Assert.Equal(new[] { "doST3_Pump", "doGrip2Close", "doGrip2Open" }, Rows(SelectTab(view, "Washer"), "lsvOutputs"));
            });
        }

        #endregion

        #region Signals tabs of the robot and station views

        /// <summary>
        /// The robot view writes through mnuSetData and mnuResetData, not through the general
        /// view's items. Its Signals tab is selected before the row in _panSignals.
        /// </summary>
        [Fact]
        public void TheRobotViewSetsAndResetsASignalOfItsSignalsTab()
        {
            Cell.Run(cell =>
            {
                ViewRobotStation view = Cell.OpenRobotStation(cell.Start());
                Cell.SelectTab(Cell.Field<TabControl>(view, "tabControl1"), "Signals");
                Cell.Select(Cell.Field<SignalPanel>(view, "_panSignals"), "lsvOutputs", "doT_ROB1_GoHome");

                Cell.Click(Cell.Field<MenuItem>(view, "mnuSetData"));
                Assert.Equal(1, Cell.Signal("doT_ROB1_GoHome"));

                Cell.Click(Cell.Field<MenuItem>(view, "mnuResetData"));
                Assert.Equal(0, Cell.Signal("doT_ROB1_GoHome"));
            });
        }

        /// <summary>
        /// In the starting mode the Set item is already disabled once doST1_OpenDoor is selected.
        /// Only after the switch to ManualReducedSpeed does a click write 1.
        /// </summary>
        [Fact]
        public void TheStationViewWritesAnOutputOfItsSignalsTabOnlyWhereTheModeAllowsIt()
        {
            Cell.Run(cell =>
            {
                ViewStationData view = Cell.OpenStation(cell.Start(), 1);
                Cell.SelectTab(Cell.Field<TabControl>(view, "tabControl1"), "Signals");
                MenuItem set = Cell.Field<MenuItem>(view, "mnuSetData");
                Cell.Select(Cell.Field<SignalPanel>(view, "_panSignals"), "lsvOutputs", "doST1_OpenDoor");
                Assert.False(set.Enabled);

                Simulation.SetOperatingMode(ControllerOperatingMode.ManualReducedSpeed);
                // Cell.Pump(200) sits between the mode change and the click, so the view has time
                // to react to the new mode before Set is used.
                Cell.Pump(200);
                Cell.Click(set);

                Assert.Equal(1, Cell.Signal("doST1_OpenDoor"));
            });
        }

        /// <summary>
        /// Without the grant, the Set item stays disabled even in ManualReducedSpeed, and clicking
        /// it anyway leaves doST1_OpenDoor at 0.
        /// </summary>
        [Fact]
        public void WithoutTheWriteSignalsGrantTheStationViewWritesNoOutput()
        {
            Cell.Run(cell =>
            {
                // The grant line is replaced by an empty string before the cell starts, so
                // SYMERIA_WRITE_SIGNALS is absent from the first read on.
                cell.Edit("simulation.txt", "Grant = SYMERIA_WRITE_SIGNALS\n", "");
                ViewStationData view = Cell.OpenStation(cell.Start(), 1);
                Cell.SelectTab(Cell.Field<TabControl>(view, "tabControl1"), "Signals");
                MenuItem set = Cell.Field<MenuItem>(view, "mnuSetData");
                Cell.Select(Cell.Field<SignalPanel>(view, "_panSignals"), "lsvOutputs", "doST1_OpenDoor");
                Simulation.SetOperatingMode(ControllerOperatingMode.ManualReducedSpeed);
                Cell.Pump(200);

                Assert.False(set.Enabled);
                Cell.Click(set);
                Assert.Equal(0, Cell.Signal("doST1_OpenDoor"));
            });
        }

        #endregion

        #region Rules

        [Fact]
        public void SignalPagesAreMergedByNameSortedByIndexAndNameAndCapped()
        {
            Cell.Run(cell =>
            {
                // Four signalpage records are inserted just ahead of the grJaws declaration: Empty
                // with no signals, Doors and Both that share index 2, and Last with index 9.
                cell.Edit("RAPID/T_ROB1/MT_CELL.mod", "    PERS grpdata grJaws :=",
                    "    PERS signalpage spEmpty := [\"Empty\",0,\"\",\"\",\"\",\"\",\"\",\"\"];\n" +
                    "    PERS signalpage spDoors := [\"Doors\",2,\"diST1_DoorClosed\",\"\",\"\",\"\",\"\",\"\"];\n" +
                    "    PERS signalpage spBoth := [\"Both\",2,\"diST2_DoorClosed\",\"\",\"\",\"\",\"\",\"\"];\n" +
                    "    PERS signalpage spLast := [\"Last\",9,\"diST2_Ready\",\"\",\"\",\"\",\"\",\"\"];\n" +
                    "    PERS grpdata grJaws :=");
                cell.Start();

                Collection<SignalPage> pages = RapidKernel.GetInstance().RapidTasks[0].SignalPages;

                // The expected name list holds exactly MAXSIGPAGES entries. The new pages Empty
                // and Last, and the Lathe page seen in the refresh test, are not among them.
                Assert.Equal(PanelSignalPage.MAXSIGPAGES, pages.Count);
                // Both, Cell and Doors follow Gripper in name order, and Both and Doors carry the
                // same index 2.
                Assert.Equal(new[] { "Gripper", "Both", "Cell", "Doors" }, pages.Select(p => p.PageName));
                // pages[2] is the Cell page. Its ten signals start with the MT and T_ROB1 names
                // and end with aoST1_Feed and the ST1 inputs and output.
                Assert.Equal(new[] { "doMT_MotorsOn", "doMT_ResetEStop", "doT_ROB1_GoHome", "goT_ROB1_OpMode", "giT_ROB1_PrgNo",
                    "aoST1_Feed", "diST1_Ready", "diST1_Busy", "diST1_Error", "doST1_OpenDoor" }, pages[2].Signals);
            });
        }

        /// <summary>
        /// Both cases expect a refusal. Setting the output to 1 must read back 0 and leave
        /// SignalAccessAllowed false: doST1_OpenDoor in Auto, and doMT_MotorsOn even in
        /// ManualReducedSpeed.
        /// </summary>
        [Theory]
        [InlineData("doST1_OpenDoor", ControllerOperatingMode.Auto, false)]
        [InlineData("doMT_MotorsOn", ControllerOperatingMode.ManualReducedSpeed, false)]
        public void AnOutputIsWrittenOnlyWhereItsEioAccessAllowsTheMode(string signal, ControllerOperatingMode mode, bool writable)
        {
            Cell.Run(cell =>
            {
                Simulation.SetOperatingMode(mode);
                // The item is built on its own, with no view, and is disposed by the using block
                // after the asserts.
                using (SignalListViewItem item = new SignalListViewItem(signal, string.Empty, string.Empty))
                {
                    item.SetSignalValue(1);

                    Assert.Equal(writable, item.SignalAccessAllowed);
                    // writable ? 1 : 0 lets the same assert cover an allowed row, where the 1
                    // reaches the signal, and a refused row, where it stays 0.
                    Assert.Equal(writable ? 1 : 0, Cell.Signal(signal));
                }
            });
        }

        #endregion

        #region Helpers

        /// <summary>Opens the general signal view from the main page's Signals button.</summary>
        private static ViewGeneralSignal OpenSignalView(ViewMainPage page)
        {
            // The view is read from _frmSignalView only after btnSignals is clicked, so the click
            // has to come first.
            Cell.Click(Cell.Field<object>(page, "btnSignals"));
            return Cell.Field<ViewGeneralSignal>(page, "_frmSignalView");
        }

        private static SignalPanel SelectTab(ViewGeneralSignal view, string text)
        {
            // The selected tab's Tag holds its SignalPanel; the cast throws if the tab's Tag holds
            // anything else.
            return (SignalPanel)Cell.SelectTab(Cell.Field<TabControl>(view, "tabControl"), text).Tag;
        }

        private static string[] Rows(SignalPanel panel, string list)
        {
            // The item texts are returned in list order, which the order-sensitive asserts rely
            // on.
            return Cell.Field<ListView>(panel, list).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        #endregion
    }
}
