/*
 * Jobs of the gripper view: opening and closing an actuator, running and cancelling a gripper
 * sequence, inspecting the part signals and refreshing; and the rules they rest on: the valve
 * commands (toggle, pulse, set), the checks that refuse an actuator command or a sequence run, and
 * the tool-code filter.
 */
using System.Linq;
using System.Threading;

using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;

namespace TpsViewSYMERIA.Tests
{
    /// <summary>
    /// Each test starts the plug-in from scratch through OpenGripper, so any controller setup
    /// (Apply, WriteRapid, SetSignal) has to come before OpenGripper for the view to read it at
    /// start-up.
    /// </summary>
    public class GripperTests
    {
        [Fact]
        public void ClosingTheJawsSetsTheCloseOutputAndResetsTheOpenOutput()
        {
            Cell.Run(cell =>
            {
                ViewGripper view = OpenGripper(cell);
                Cell.Select(view, "lsvGripData", "Jaws");

                // The close command asks for confirmation; the box's text carries the actuator's
                // close label, "Close", and nothing changes until Yes is pressed.
                Cell.Click(Cell.Field<MenuItem>(view, "mnuCloseSignal"));

                Assert.Equal(string.Format(GRM.GetString("TXT_DLG_GRIP_ACT_CTRL_CLOSE"), "Close"), Cell.Answer("Yes"));
                // Closing sets the close output and clears the open output, so the jaws never have
                // both valves on.
                Assert.Equal(1, Cell.Signal("doGrip1Close"));
                Assert.Equal(0, Cell.Signal("doGrip1Open"));
            });
        }

        [Fact]
        public void RunningASequenceCallsTheGripperRoutineAndTheSameKeyCancelsIt()
        {
            Cell.Run(cell =>
            {
                ViewGripper view = OpenGripper(cell);
                MenuItem run = Cell.Field<MenuItem>(view, "mnuOpenSignal");
                // Tab 1 is the sequence tab, where mnuOpenSignal runs the selected sequence; the
                // Pump lets the view relabel its menu for that tab.
                Cell.Field<TabControl>(view, "tabControl1").SelectedIndex = 1;
                Cell.Pump();

                Cell.Click(run);

                // The run works by writing the sequence name to MT_stGrpSequence and starting
                // T_ROB1 forward inside MT_ServiceGripSequence; no box is answered first.
                Assert.Equal("\"gsGrip\"", Cell.Rapid("T_ROB1", "MT_GRIP_BASE", "MT_stGrpSequence"));
                Assert.Equal(ExecutionType.Forward, Cell.Task("T_ROB1").ExecutionType);
                Assert.Equal("MT_ServiceGripSequence", Cell.Task("T_ROB1").MotionPointer.Routine);
                Assert.Equal(GRM.GetString("TXT_MENU_CANCEL_ROUTINE"), run.Text);

                // A second tap on the same key cancels: the task goes back to cycle execution and
                // the key shows the run label again.
                Cell.Click(run);

                Assert.Equal(ExecutionType.Cycle, Cell.Task("T_ROB1").ExecutionType);
                Assert.Equal(GRM.GetString("TXT_MENU_RUN_SEQUENCE"), run.Text);
            });
        }

        [Fact]
        public void ThePartsTabShowsThePartSignalsAndRefreshReadsTheirNewLabels()
        {
            Cell.Run(cell =>
            {
                // The part input is set before start-up so that the first reading already shows it
                // as 1.
                Simulation.SetSignal("diGrip1Part", 1);
                ViewGripper view = OpenGripper(cell);

                Assert.Equal(new[] { "Part in jaws=1", "Jaws closed=0" }, PartSensors(view));

                // The new record names one sensor and leaves every other pair empty; after Refresh
                // only that one row is left, so empty pairs make no row.
                Cell.WriteRapid("T_ROB1", "MT_CELL", "gpSensors", "[\"Part sensors\",-1,[\"Shaft in jaws\",\"diGrip1Part\"],[\"\",\"\"],[\"\",\"\"],[\"\",\"\"],[\"\",\"\"],[\"\",\"\"],[\"\",\"\"],[\"\",\"\"]]");
                Cell.Click(Cell.Field<MenuItem>(view, "mnuRefresh"));

                Assert.Equal(new[] { "Shaft in jaws=1" }, PartSensors(view));
            });
        }

        /// <summary>
        /// Jaws starts with its open output on. Opening once toggles it to 0, and closing twice
        /// toggles the close output 0, 1, 0. Vacuum has no second output, so each close just sets
        /// it, and two closes leave 1.
        /// </summary>
        [Theory]
        [InlineData("Jaws", "GripDataOpenValve", 1, "doGrip1Open", 0)]
        [InlineData("Jaws", "GripDataCloseValve", 2, "doGrip1Close", 0)]
        [InlineData("Vacuum", "GripDataCloseValve", 2, "doGrip1Vac", 1)]
        public void AValveCommandTogglesOnlyWhenTheActuatorHasBothOutputs(string actuator, string command, int times, string output, float value)
        {
            Cell.Run(cell =>
            {
                ViewGripper view = OpenGripper(cell);
                Cell.Select(view, "lsvGripData", actuator);

                for (int i = 0; i < times; i++)
                {
                    // The handler is called directly, so no confirmation box is shown or answered
                    // here.
                    Cell.Call(view, command);
                }

                Assert.Equal(value, Cell.Signal(output));
            });
        }

        [Fact]
        public void AValveWithAPulseLengthPulsesItsOutput()
        {
            Cell.Run(cell =>
            {
                // This record gives the close output a 0.2 s pulse length.
                Cell.WriteRapid("T_ROB1", "MT_CELL", "grJaws", "[\"Jaws\",-1,TRUE,0.5,FALSE,FALSE,[\"doGrip1Close\",0.2,\"doGrip1Open\",0,\"Close\",\"Open\"],[\"\",\"\",\"\"],[\"\",\"\",\"\"],[\"\",\"\",\"\"],[\"\",\"\",\"\"]]");
                ViewGripper view = OpenGripper(cell);
                Cell.Select(view, "lsvGripData", "Jaws");

                Cell.Call(view, "GripDataCloseValve");
                Assert.Equal(1, Cell.Signal("doGrip1Close"));
                // The 400 ms wait is twice the pulse. Thread.Sleep pumps nothing, so the output
                // drops back to 0 without the view's timers running.
                Thread.Sleep(400);
                Assert.Equal(0, Cell.Signal("doGrip1Close"));
            });
        }

        [Theory]
        [InlineData("ManualFullSpeed", "TXT_GRIP_OPMODE_MANUAL_REQ")]
        [InlineData("MotorsOff", "TXT_GRIP_MOTORS_NOT_ON")]
        [InlineData("Running", "TXT_GRIP_PROGR_IS_RUNNING")]
        [InlineData("NoGripperGrant", "TXT_GRIP_NO_UAS_RIGHTS")]
        public void AnActuatorCommandIsRefusedWithItsReason(string condition, string reason)
        {
            Cell.Run(cell =>
            {
                // The condition has to be in place before the plug-in starts.
                Apply(cell, condition);
                ViewGripper view = OpenGripper(cell);
                Cell.Select(view, "lsvGripData", "Jaws");

                Cell.Click(Cell.Field<MenuItem>(view, "mnuOpenSignal"));

                Assert.Equal(string.Format(GRM.GetString("TXT_GRIP_CTRL_NOK"), GRM.GetString(reason)), Cell.Answer("OK"));
                // doGrip1Open keeps its starting value of 1, which shows that the refused command
                // wrote nothing.
                Assert.Equal(1, Cell.Signal("doGrip1Open"));
            });
        }

        [Fact]
        public void AnActuatorWithAnUnknownOutputIsRefused()
        {
            Cell.Run(cell =>
            {
                // The open output is renamed to a signal the controller does not have.
                Cell.WriteRapid("T_ROB1", "MT_CELL", "grJaws", "[\"Jaws\",-1,TRUE,0.5,FALSE,FALSE,[\"doGrip1Close\",0,\"doNoValve\",0,\"Close\",\"Open\"],[\"\",\"\",\"\"],[\"\",\"\",\"\"],[\"\",\"\",\"\"],[\"\",\"\",\"\"]]");
                ViewGripper view = OpenGripper(cell);
                // Start-up reports the bad output in one or more boxes; they are cleared so that
                // Answer reaches the refusal box.
                while (Cell.Boxes.Length > 0)
                {
                    Cell.Answer("OK");
                }

                Cell.Click(Cell.Field<MenuItem>(view, "mnuCloseSignal"));

                // Even the close command is refused, and its reason names the undefined open
                // output.
                Assert.Equal(string.Format(GRM.GetString("TXT_GRIP_CTRL_NOK"), string.Format(GRM.GetString("TXT_GRIP_OPEN_OUTP_UNDEF"), "doNoValve")), Cell.Answer("OK"));
                Assert.Equal(0, Cell.Signal("doGrip1Close"));
            });
        }

        [Theory]
        [InlineData("NoProgramPointer", "TXT_GRIP_NO_PP_SET")]
        [InlineData("MotorsOff", "TXT_GRIP_MOTORS_NOT_ON")]
        [InlineData("ManualFullSpeed", "TXT_GRIP_OPMODE_MANUAL_REQ")]
        public void ASequenceRunIsRefusedWithItsReason(string condition, string reason)
        {
            Cell.Run(cell =>
            {
                Apply(cell, condition);
                ViewGripper view = OpenGripper(cell);
                Cell.Field<TabControl>(view, "tabControl1").SelectedIndex = 1;
                Cell.Pump();

                Cell.Click(Cell.Field<MenuItem>(view, "mnuOpenSignal"));

                Assert.Equal(string.Format(GRM.GetString("TXT_DLG_GRIP_SEQ_NOT_RUN"), GRM.GetString(reason)), Cell.Answer("OK"));
                // A refused run leaves the sequence name empty, so nothing was handed to RAPID.
                Assert.Equal("\"\"", Cell.Rapid("T_ROB1", "MT_GRIP_BASE", "MT_stGrpSequence"));
            });
        }

        [Fact]
        public void WithoutAProgramPointerTheSequenceTabMovesItToMain()
        {
            Cell.Run(cell =>
            {
                Apply(cell, "NoProgramPointer");
                ViewGripper view = OpenGripper(cell);
                Cell.Field<TabControl>(view, "tabControl1").SelectedIndex = 1;
                Cell.Pump();
                // Without a program pointer, the sequence tab's second key becomes PP to Main in
                // place of its usual job.
                MenuItem ppToMain = Cell.Field<MenuItem>(view, "mnuCloseSignal");
                Assert.Equal(GRM.GetString("TXT_MENU_PPTOMAIN"), ppToMain.Text);

                // Moving the pointer asks for confirmation. After Yes, the task is ready with its
                // pointer in main.
                Cell.Click(ppToMain);
                Cell.Answer("Yes");

                Assert.Equal(ExecutionState.Ready, Cell.Task("T_ROB1").ExecutionState);
                Assert.Equal("main", Cell.Task("T_ROB1").MotionPointer.Routine);
            });
        }

        [Theory]
        [InlineData(3, "Jaws|Vacuum", "gsGrip")]
        [InlineData(2, "Jaws", "")]
        public void TheToolCodeInputFiltersActuatorsAndTheSequencesUsingThem(int toolCode, string actuators, string sequences)
        {
            Cell.Run(cell =>
            {
                // Vacuum gets tool code 3, while Jaws keeps -1. With tool code 3 both actuators
                // and gsGrip are listed. With tool code 2 Vacuum is dropped and gsGrip goes with
                // it, while Jaws stays.
                Cell.WriteRapid("T_ROB1", "MT_CELL", "grVacuum", "[\"Vacuum\",3,TRUE,0.2,TRUE,FALSE,[\"doGrip1Vac\",0,\"\",0,\"Suck\",\"\"],[\"\",\"\",\"\"],[\"\",\"\",\"\"],[\"\",\"\",\"\"],[\"\",\"\",\"\"]]");
                Simulation.SetSignal("giT_ROB1_ToolCode", toolCode);
                ViewGripper view = OpenGripper(cell);

                Assert.Equal(actuators, Items(view, "lsvGripData"));
                Assert.Equal(sequences, Items(view, "lsvGripSeqSelection"));
            });
        }

        [Fact]
        public void ASequenceNamingAnUnknownActuatorIsHiddenWithAMessage()
        {
            Cell.Run(cell =>
            {
                // The only used step of gsGrip names grJaws and grNone, and no actuator record is
                // named grNone.
                Cell.WriteRapid("T_ROB1", "MT_CELL", "gsGrip", "[[0,1,\"grJaws\",\"grNone\",\"\",\"\",\"\",\"\",\"0.5\"],[0,0,\"\",\"\",\"\",\"\",\"\",\"\",\"\"],[0,0,\"\",\"\",\"\",\"\",\"\",\"\",\"\"]]");
                ViewGripper view = OpenGripper(cell);

                // The start-up message names the unknown actuator, and the sequence list is left
                // empty.
                Assert.Contains("grNone", Cell.Answer("OK"));
                Assert.Equal("", Items(view, "lsvGripSeqSelection"));
            });
        }

        /// <summary>
        /// This is the operator's path: start page, Production, then the Gripper menu item. The
        /// view is read from the production page's field.
        /// </summary>
        private static ViewGripper OpenGripper(Cell cell)
        {
            ViewProduction production = Cell.OpenProduction(cell.Start());
            Cell.Click(Cell.Field<MenuItem>(production, "mnuGripper"));
            return Cell.Field<ViewGripper>(production, "_frmGripperView");
        }

        /// <summary>Sets up a controller condition before the plug-in starts.</summary>
        private static void Apply(Cell cell, string condition)
        {
            // Any other condition string falls through and sets up nothing.
            switch (condition)
            {
                case "ManualFullSpeed":
                    Simulation.SetOperatingMode(ControllerOperatingMode.ManualFullSpeed);
                    break;
                case "MotorsOff":
                    Simulation.SetControllerState(ControllerState.MotorsOff);
                    break;
                case "Running":
                    // RAPID is started before the plug-in opens, so the view finds the program
                    // already running.
                    using (Controller controller = new Controller())
                    {
                        controller.Rapid.Start();
                    }
                    break;
                case "NoGripperGrant":
                    // Removing this grant line from the simulation file takes away the gripper
                    // right. Edit fails the test if the line is not there.
                    cell.Edit("simulation.txt", "Grant = SYMERIA_GRIPPER\n", "");
                    break;
                case "NoProgramPointer":
                    using (Controller controller = new Controller())
                    using (Task task = controller.Rapid.GetTask("T_ROB1"))
                    {
                        // The pointer is moved into MT_PART_T1, and then that module is deleted,
                        // which leaves the task with no program pointer at all.
                        task.SetProgramPointer("MT_PART_T1", "rPick_T1");
                        task.GetModule("MT_PART_T1").Delete();
                    }
                    break;
            }
        }

        /// <summary>
        /// Rows are joined with "|", so an empty list gives "".
        /// </summary>
        private static string Items(ViewGripper view, string list)
        {
            return string.Join("|", Cell.Field<ListView>(view, list).Items.Cast<ListViewItem>().Select(i => i.Text));
        }

        private static string[] PartSensors(ViewGripper view)
        {
            // Each row reads as its label and its second column's value, for example "Part in
            // jaws=1".
            return Cell.Field<ListView>(view, "lsvPartSensors").Items.Cast<ListViewItem>().Select(i => i.Text + "=" + i.SubItems[1].Text).ToArray();
        }
    }
}
