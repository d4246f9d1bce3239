/*
 * Jobs of the Variables tabs of the robot and station views: edit a station variable through the
 * number editor, text editor or check box, reset it to its reset value and update the shown
 * values; the rules beneath them: how a stationvariable record is read and when a row may be
 * edited or reset (grant, record, user level, change in Auto, operating mode).
 */
using System.Linq;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;

using MouseButtons = System.Windows.Forms.MouseButtons;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;

namespace TpsViewSYMERIA.Tests
{
    public class VariableTests
    {
        #region Variables tabs

        /// <summary>
        /// Tapping the value cell opens _numEditor with a Minimum of 10. Typing 55 writes
        /// nSpeedOverride and updates the value column of the row.
        /// </summary>
        [Fact]
        public void TheNumberEditorWritesTheTypedValueToTheVariable()
        {
            Cell.Run(cell =>
            {
                ViewRobotStation view = Cell.OpenRobotStation(cell.Start());
                Cell.SelectTab(Cell.Field<TabControl>(view, "tabControl1"), "Variables");
                VariableListView list = ListOf(Cell.Field<VariablePanel>(view, "_panVariables1"), "Speed override");

                TapValue(list, "Speed override");
                NumEditor editor = Cell.Field<NumEditor>(list, "_numEditor");
                Assert.Equal(10m, editor.Minimum);
                Cell.Type(editor, "55");

                Assert.Equal("55", Cell.Rapid("T_ROB1", "MT_CELL", "nSpeedOverride"));
                Assert.Equal("55", Row(list, "Speed override").SubItems[1].Text);
            });
        }

        [Fact]
        public void TheResetButtonWritesTheResetValueOnceConfirmed()
        {
            Cell.Run(cell =>
            {
                // nSpeedOverride is written as 40 before the view opens, so the reset to 100 is a
                // real change.
                Cell.WriteRapid("T_ROB1", "MT_CELL", "nSpeedOverride", "40");
                ViewRobotStation view = Cell.OpenRobotStation(cell.Start());
                Cell.SelectTab(Cell.Field<TabControl>(view, "tabControl1"), "Variables");
                VariableListView list = ListOf(Cell.Field<VariablePanel>(view, "_panVariables1"), "Speed override");

                // The reset button asks "Reset 'Speed override' to 100?" first, and only the Yes
                // answer writes 100.
                Cell.Click(Row(list, "Speed override").ResetButton);

                Assert.Equal("Reset 'Speed override' to 100?", Cell.Answer("Yes"));
                Assert.Equal("100", Cell.Rapid("T_ROB1", "MT_CELL", "nSpeedOverride"));
            });
        }

        [Fact]
        public void TheCheckBoxWritesABoolVariable()
        {
            Cell.Run(cell =>
            {
                ViewStationData view = Cell.OpenStation(cell.Start(), 1);
                Cell.SelectTab(Cell.Field<TabControl>(view, "tabControl1"), "Variables");
                VariableListView list = ListOf(Cell.Field<VariablePanel>(view, "_panVariables1"), "Coolant on");

                // One click on the Coolant on box writes FALSE to bCoolant, with no question to
                // answer.
                Cell.Click(Row(list, "Coolant on").CheckBox);

                Assert.Equal("FALSE", Cell.Rapid("T_ROB1", "MT_CELL", "bCoolant"));
            });
        }

        [Fact]
        public void TheTextEditorWritesAStringVariableInManualMode()
        {
            Cell.Run(cell =>
            {
                ViewStationData view = Cell.OpenStation(cell.Start(), 1);
                Cell.SelectTab(Cell.Field<TabControl>(view, "tabControl1"), "Variables");
                VariableListView list = ListOf(Cell.Field<VariablePanel>(view, "_panVariables1"), "NC program");
                // The switch to ManualReducedSpeed and the pump come before the tap, so the text
                // editor opens in manual mode.
                Simulation.SetOperatingMode(ControllerOperatingMode.ManualReducedSpeed);
                Cell.Pump(200);

                TapValue(list, "NC program");
                Cell.Type(Cell.Field<DataEditor>(list, "_txtEditor"), "O2002");

                // Cell.Rapid returns RAPID text, so the written string comes back with its quotes.
                Assert.Equal("\"O2002\"", Cell.Rapid("T_ROB1", "MT_CELL", "stNcProgram"));
            });
        }

        [Fact]
        public void UpdateValuesShowsWhatRapidWroteToAVarVariable()
        {
            Cell.Run(cell =>
            {
                ViewStationData view = Cell.OpenStation(cell.Start(), 1);
                Cell.SelectTab(Cell.Field<TabControl>(view, "tabControl1"), "Variables");
                VariableListView list = ListOf(Cell.Field<VariablePanel>(view, "_panVariables1"), "Spindle load [%]");
                MenuItem update = Cell.Field<MenuItem>(view, "mnuSetData");
                // After RAPID writes 80 and the pump, the row still shows 35. Only a click on
                // mnuSetData, which is enabled here, brings the 80 into view.
                Cell.WriteRapid("T_ROB1", "MT_CELL", "nSpindleLoad", "80");
                Cell.Pump();
                Assert.Equal("35", Row(list, "Spindle load [%]").SubItems[1].Text);

                Assert.True(update.Enabled);
                Cell.Click(update);

                Assert.Equal("80", Row(list, "Spindle load [%]").SubItems[1].Text);
            });
        }

        #endregion

        #region Rules

        /// <summary>
        /// The record carries 10 and 50 as its limits, three flags and 75 or 5 as its reset value.
        /// Empty module and task fields give a T_ROB1 path with an empty module. With the reset
        /// button flag TRUE, 75 becomes 50 and 5 becomes 10; with it FALSE, 75 is kept.
        /// </summary>
        [Theory]
        [InlineData("[\"Speed\",\"nSpeedOverride\",\"\",\"\",10,50,TRUE,FALSE,TRUE,75,0]", "[T_ROB1\\\\nSpeedOverride]", 50)]
        [InlineData("[\"Speed\",\"nSpeedOverride\",\"MT_CELL\",\"T_ROB2\",10,50,TRUE,FALSE,TRUE,5,0]", "[T_ROB2\\MT_CELL\\nSpeedOverride]", 10)]
        [InlineData("[\"Speed\",\"nSpeedOverride\",\"\",\"\",10,50,TRUE,FALSE,FALSE,75,0]", "[T_ROB1\\\\nSpeedOverride]", 75)]
        public void ARecordFallsBackToItsTaskAndClampsTheResetValueOfAResetButton(string record, string path, double resetValue)
        {
            Cell.Run(cell =>
            {
                StationVariable variable = Record(record);

                Assert.Equal(path, variable.VariablePath.ToString());
                Assert.Equal(resetValue, variable.ResetValue);
            });
        }

        /// <summary>
        /// The flags string fills the three bools, the reset value 100 and the last number of the
        /// record. writeLevel is appended to the grant line, and null drops the grant. Only
        /// ManualReducedSpeed with the plain grant makes the row editable.
        /// </summary>
        [Theory]
        [InlineData("TRUE,FALSE,TRUE,100,0", ControllerOperatingMode.Auto, "", false, false)]
        [InlineData("TRUE,FALSE,TRUE,100,0", ControllerOperatingMode.ManualReducedSpeed, "", true, true)]
        [InlineData("FALSE,TRUE,TRUE,100,0", ControllerOperatingMode.ManualFullSpeed, "", false, true)]
        [InlineData("TRUE,TRUE,TRUE,100,5", ControllerOperatingMode.Auto, " 3", false, true)]
        [InlineData("TRUE,TRUE,TRUE,100,0", ControllerOperatingMode.Auto, null, false, true)]
        public void ARowIsEditableAndResettableByGrantRecordUserLevelAndMode(string flags, ControllerOperatingMode mode, string writeLevel, bool editable, bool resettable)
        {
            Cell.Run(cell =>
            {
                // The grant line is rewritten before the item is built, so the item sees the
                // chosen grant from the start.
                cell.Edit("simulation.txt", "Grant = SYMERIA_VAR_WRITE\n", writeLevel == null ? "" : "Grant = SYMERIA_VAR_WRITE" + writeLevel + "\n");
                Simulation.SetOperatingMode(mode);

                using (VariableListViewItem item = new VariableListViewItem(Record("[\"Speed\",\"nSpeedOverride\",\"\",\"\",10,100," + flags + "]"), 50, 36))
                {
                    Assert.Equal(editable, item.IsEditable);
                    Assert.Equal(resettable, item.ResetButton.Enabled);
                }
            });
        }

        #endregion

        #region Helpers

        /// <summary>A stationvariable record of task T_ROB1 read from RAPID text.</summary>
        private static StationVariable Record(string text)
        {
            // Element 1 of T_ROB1's ROBOT_VARIABLES array provides a record of the right type. It
            // is filled from the text and wrapped as a T_ROB1 StationVariable before the
            // controller and the data are disposed.
            using (Controller controller = new Controller())
            using (RapidData data = controller.Rapid.GetRapidData(new[] { "T_ROB1", "MT_CELL", "ROBOT_VARIABLES" }))
            {
                UserDefined record = (UserDefined)((ArrayData)data.Value)[1];
                record.FillFromString(text);
                return new StationVariable("T_ROB1", record);
            }
        }

        /// <summary>The list of the panel that shows the row with that description.</summary>
        private static VariableListView ListOf(VariablePanel panel, string description)
        {
            // A panel splits its rows over a left and a right list. The null check skips an unset
            // list, and First throws if neither list holds the row.
            return new[] { "_lsvVariablesLeft", "_lsvVariablesRight" }
                .Select(name => Cell.Field<VariableListView>(panel, name))
                .First(list => list != null && list.Items.Cast<VariableListViewItem>().Any(i => i.Text == description));
        }

        private static VariableListViewItem Row(VariableListView list, string description)
        {
            // First throws when no row has that description.
            return list.Items.Cast<VariableListViewItem>().First(i => i.Text == description);
        }

        /// <summary>Selects the row and taps its value cell, as the operator opens its editor.</summary>
        private static void TapValue(VariableListView list, string description)
        {
            VariableListViewItem row = Row(list, description);
            // The row is selected and the pump runs before the mouse-down, so the tap reaches a
            // list whose selection is already this row.
            list.SelectedIndex = row.Index;
            Cell.Pump();
            // The click lands 10 pixels past the first column, in the value column read as
            // SubItems[1], and 5 pixels below the row's top edge.
            Cell.Call(list, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, list.Columns[0].Width + 10, row.Bounds.Top + 5, 0));
        }

        #endregion
    }
}
