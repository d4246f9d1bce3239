/*
 * Stations: enabling and disabling a station from its view (production → station tile), and the
 * rules behind it: the refusal of a malformed stationdata record, the status expressions, the
 * Enabled rule and the search for the station variables; a station's applications sub-menu.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;

using CheckBox = System.Windows.Forms.CheckBox;
using Led = DRAVEVIO.Robotics.Tps.Windows.Forms.Led;
using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;

namespace TpsViewSYMERIA.Tests
{
    public class StationTests
    {
        /// <summary>
        /// The Theory tests splice this record: the empty string before TRUE,TRUE is the
        /// remote-enable slot, and the first TRUE is the flag that disabling the station turns to
        /// FALSE.
        /// </summary>
        private const string LatheRecord = "[\"ST1\",\"Lathe 1\",\"CNC lathe\",\"lathe.png\",\"diST1_Ready\",\"diST1_Busy\",\"diST1_Error !*DoorClosed\",\"\",TRUE,TRUE,1,1]";

        /// <summary>Starts the plug-in and returns a station of the first task (0 lathe, 1 mill).</summary>
        private static Station StartedStation(Cell cell, int index)
        {
            // The cell is started before the lookup, because the tasks and stations are read from
            // RapidKernel after the start.
            cell.Start();
            return RapidKernel.GetInstance().RapidTasks[0].Stations[index];
        }

        [Fact]
        public void DisablingAStationWritesItsRecordBack()
        {
            Cell.Run(cell =>
            {
                ViewStationData view = Cell.OpenStation(cell.Start(), 1);
                CheckBox check = Cell.Field<CheckBox>(view, "chkStationEnabled");
                Assert.True(check.Visible);

                // The click alone does not write. Only after the "Deactivate station Lathe 1?"
                // question is answered Yes does the ST1 record end in FALSE,TRUE,1,1 and the box
                // clear.
                Cell.Click(check);
                Assert.Equal("Deactivate station Lathe 1?", Cell.Answer("Yes"));

                Assert.EndsWith("\"\",FALSE,TRUE,1,1]", Cell.Rapid("T_ROB1", "MT_CELL", "ST1"));
                Assert.False(check.Checked);
            });
        }

        /// <summary>
        /// With MT_bTestMode FALSE, tile 2 shows the LED instead of the check box; with TRUE the
        /// check box is shown. The two asserts always expect opposite visibility.
        /// </summary>
        [Theory]
        [InlineData(2, "FALSE", false)]
        [InlineData(2, "TRUE", true)]
        public void EnableCheckBoxReplacesTheLedUnlessRemoteEnableRulesOutsideTestMode(int tile, string testMode, bool checkBox)
        {
            Cell.Run(cell =>
            {
                // MT_BASE.sys is edited before Start, so the started task reads the chosen test
                // mode.
                cell.Edit("RAPID/T_ROB1/MT_BASE.sys", "MT_bTestMode := FALSE", "MT_bTestMode := " + testMode);
                ViewStationData view = Cell.OpenStation(cell.Start(), tile);

                Assert.Equal(checkBox, Cell.Field<CheckBox>(view, "chkStationEnabled").Visible);
                Assert.Equal(!checkBox, Cell.Field<Led>(view, "ledStationEnabled").Visible);
            });
        }

        [Fact]
        public void RemoteEnableSwitchedOffDisablesTheMillOnItsViewAndTile()
        {
            Cell.Run(cell =>
            {
                TpsCtrlStationView stations = Cell.OpenTile(cell.Start(), 2);
                ViewStationData view = Cell.Field<ViewStationData>(stations, "_frmViewStationData");
                Led led = Cell.Field<Led>(view, "ledStationEnabled");
                // Each Cell.Pump(1500) lets the view and the tile catch up before the LED and the
                // panel flag are asserted.
                Cell.Pump(1500);
                Assert.Equal(true, led.Value);

                // Switching diST2_Enable to 0 turns the mill's LED to false and clears _bEnabled
                // of panel 2 in the station tile view.
                Simulation.SetSignal("diST2_Enable", 0);
                Cell.Pump(1500);

                Assert.Equal(false, led.Value);
                Assert.False(Cell.Field<bool>(Cell.Field<Collection<TpsCtrlStationPanel>>(stations, "_liPanels")[2], "_bEnabled"));
            });
        }

        [Fact]
        public void ApplicationOfTheSubMenuDeactivatesTheViewUntilItCloses()
        {
            Cell.Run(cell =>
            {
                // The test assembly is copied into HOME as StationPanel.dll, so the Chuck and Door
                // entries written below load the empty StationPanel form defined at the end of
                // this file.
                File.Copy(typeof(StationPanel).Assembly.Location, Path.Combine(cell.Folder, "HOME", "StationPanel.dll"));
                cell.Edit("RAPID/T_ROB1/MT_CELL.mod", "ST1_APPLICATIONS{1} := [[\"Lathe panel\",\"\",\"LathePanel.dll\",\"DRAVEVIO.Robotics.Tps.LathePanel\",\"LathePanel\"]]",
                    "ST1_APPLICATIONS{2} := [[\"Chuck\",\"\",\"StationPanel.dll\",\"TpsViewSYMERIA.Tests\",\"StationPanel\"],[\"Door\",\"\",\"StationPanel.dll\",\"TpsViewSYMERIA.Tests\",\"StationPanel\"]]");
                ViewStationData view = Cell.OpenStation(cell.Start(), 1);
                Station lathe = Cell.Field<Station>(view, "_theStation");
                // subscriptions counts only the handlers on the station's StationdataChanged event
                // whose target is this view.
                Func<int> subscriptions = () => Cell.Field<EventHandler>(lathe, "StationdataChanged").GetInvocationList().Count(handler => handler.Target == view);

                Cell.Click(Cell.Field<MenuItem>(view, "mnuApplications").MenuItems[1]);
                // While the Door application is open the view has no handler on the event. After
                // CloseMe on ExternalApps[1], which matches menu item 1, the count returns to 1.
                Assert.Equal(0, subscriptions());
                Cell.Field<TpsForm>(lathe.ExternalApps[1], "_frmTpsForm").CloseMe();

                Assert.Equal(1, subscriptions());
            });
        }

        [Theory]
        [InlineData("TRUE,TRUE,1,1", "1,TRUE,1,1")]
        [InlineData("TRUE,TRUE,1,1", "TRUE,TRUE,1.5,1")]
        public void StationRecordWithAWrongFieldIsRejected(string good, string bad)
        {
            // Parsing runs without a started cell. Each case swaps one trailing field: a 1 where
            // TRUE stood, or 1.5 where 1 stood, and FillFromString has to throw.
            StationData data = StationData.Empty;
            Assert.ThrowsAny<Exception>(() => data.FillFromString(LatheRecord.Replace(good, bad)));
        }

        [Theory]
        [InlineData("*diST1_Ready", false)]
        [InlineData("diST1_Busy !diST1_Ready", true)]
        [InlineData("diST1_Ready &diST1_Busy", false)]
        [InlineData("diST1_Busy!DoorClosed", true)]
        [InlineData("bCoolant &*diST1_Error", true)]
        public void StatusExpressionCombinesSignalsAliasesAndRapidBools(string expression, bool expected)
        {
            Cell.Run(cell =>
            {
                // Every case must be valid. DoorClosed is written without its di prefix, as in
                // LatheRecord's error field, and bCoolant is a RAPID bool, not a signal.
                StationStatusSignal status = new StationStatusSignal(StartedStation(cell, 0), StationStatusType.Ready, expression);

                Assert.True(status.Valid);
                Assert.Equal(expected, status.Value);
            });
        }

        /// <summary>
        /// The invalid cases are two names with no operator between them, a "+" operator, the
        /// unknown diNobody, the num nSpindleSpeed and the analog output aoST1_Feed. Each gives
        /// Valid false and Value false.
        /// </summary>
        [Theory]
        [InlineData("diST1_Ready diST1_Busy")]
        [InlineData("diST1_Ready +diST1_Busy")]
        [InlineData("diST1_Ready &diNobody")]
        [InlineData("nSpindleSpeed")]
        [InlineData("aoST1_Feed")]
        public void StatusExpressionWithAnErrorIsInvalidAndFalse(string expression)
        {
            Cell.Run(cell =>
            {
                StationStatusSignal status = new StationStatusSignal(StartedStation(cell, 0), StationStatusType.Ready, expression);

                Assert.False(status.Valid);
                Assert.False(status.Value);
            });
        }

        /// <summary>
        /// An empty expression gives a result that depends on its kind: Ready is valid and true,
        /// Error is valid and false, and Enable is invalid and false.
        /// </summary>
        [Theory]
        [InlineData((int)StationStatusType.Ready, true, true)]
        [InlineData((int)StationStatusType.Error, true, false)]
        [InlineData((int)StationStatusType.Enable, false, false)]
        public void EmptyStatusExpressionDependsOnItsKind(int kind, bool valid, bool value)
        {
            Cell.Run(cell =>
            {
                StationStatusSignal status = new StationStatusSignal(StartedStation(cell, 0), (StationStatusType)kind, "");

                Assert.Equal(valid, status.Valid);
                Assert.Equal(value, status.Value);
            });
        }

        /// <summary>
        /// Each case adds one more active input. Ready alone gives Ready, Busy on top gives Busy,
        /// and Error on top of both gives Error; all inputs at 0 give None.
        /// </summary>
        [Theory]
        [InlineData(0, 0, 0, (int)StationStatusType.None)]
        [InlineData(1, 0, 0, (int)StationStatusType.Ready)]
        [InlineData(1, 1, 0, (int)StationStatusType.Busy)]
        [InlineData(1, 1, 1, (int)StationStatusType.Error)]
        public void StationStatusPutsErrorBeforeBusyBeforeReady(int ready, int busy, int error, int expected)
        {
            Cell.Run(cell =>
            {
                Station lathe = StartedStation(cell, 0);
                Simulation.SetSignal("diST1_Ready", ready);
                Simulation.SetSignal("diST1_Busy", busy);
                Simulation.SetSignal("diST1_Error", error);

                // The signals are set before the StationStatus is built, and the using block
                // disposes it after the assert.
                using (StationStatus status = new StationStatus(lathe, "diST1_Ready", "diST1_Busy", "diST1_Error"))
                {
                    Assert.Equal((StationStatusType)expected, status.Value);
                }
            });
        }

        [Theory]
        [InlineData("", false, "FALSE,TRUE", false)]
        [InlineData("", false, "FALSE,FALSE", true)]
        [InlineData("diST2_Enable", false, "TRUE,TRUE", false)]
        [InlineData("diST2_Enable", true, "TRUE,TRUE", true)]
        [InlineData("diNobody", true, "TRUE,TRUE", false)]
        public void StationEnabledFollowsRemoteEnableUnlessTestModeElseTheRecord(string remoteEnable, bool testMode, string enabledAllowDisable, bool expected)
        {
            Cell.Run(cell =>
            {
                Station lathe = StartedStation(cell, 0);
                // diST2_Enable is held at 0. Out of test mode, a record naming it gives false; in
                // test mode the record's TRUE gives true, but the unknown diNobody still gives
                // false.
                Simulation.SetSignal("diST2_Enable", 0);
                lathe.Task.TestMode = testMode;
                string record = LatheRecord.Replace("\"\",TRUE,TRUE", "\"" + remoteEnable + "\"," + enabledAllowDisable);
                // The record goes to RAPID first. A fresh Station then reads it, while the started
                // lathe object is not used for the assert.
                DravevioController.GetInstance().WriteRapidUserDefValue(record, lathe.StationVariablePath);

                using (Station station = new Station(lathe.Task, lathe.StationVariablePath))
                {
                    Assert.Equal(expected, station.Enabled);
                }
            });
        }

        [Theory]
        [InlineData(1, "nMillFeed", "", "nMillTool", "nPartCount")]
        public void StationVariablesAreFoundByTheirListNames(int index, string list1, string list2, string list3, string list4)
        {
            Cell.Run(cell =>
            {
                Station station = StartedStation(cell, index);
                // The names of each list are joined with spaces, so an empty list compares as ""
                // and a reordered list fails.
                Func<System.Collections.Generic.IEnumerable<StationVariable>, string> names =
                    list => string.Join(" ", list.Select(v => v.VariablePath.VariableName));

                // For the mill, lists 1, 3 and 4 each hold one variable and list 2 holds none.
                Assert.Equal(list1, names(station.StationVariables1));
                Assert.Equal(list2, names(station.StationVariables2));
                Assert.Equal(list3, names(station.StationVariables3));
                Assert.Equal(list4, names(station.StationVariables4));
            });
        }
    }

    /// <summary>An application that a station hosts in its view: a pendant form with nothing on it.</summary>
    public class StationPanel : TpsForm
    {
    }
}
