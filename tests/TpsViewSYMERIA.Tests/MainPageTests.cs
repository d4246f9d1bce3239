/*
 * Jobs of the main page: start-up, the confirmation dialog settings, the error log and the
 * operator message header.
 */
using System.IO;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.EventLogDomain;
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;

using Button = DRAVEVIO.Robotics.Tps.Windows.Forms.Button;
using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using TextBox = DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox;
using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;

namespace TpsViewSYMERIA.Tests
{
    public class MainPageTests
    {
        #region Start-up

        [Fact]
        public void StartUpShowsTheLoadedProjectAndEnablesTheButtons()
        {
            Cell.Run(cell =>
            {
                ViewMainPage page = cell.Start();
                // The window title names the loaded project "Cell1".
                Assert.Contains("Cell1", page.Text);
                Assert.Contains("2.04.01", Cell.Field<TpsLabel>(page, "lblVersion").Title);
                foreach (string button in new[] { "btnProjectManager", "btnProduction", "btnSignals", "btnSetup" })
                {
                    // Each of the four buttons is checked by name, and the name goes into the
                    // failure message.
                    Assert.True(Cell.Field<Control>(page, button).Enabled, button);
                }
            });
        }

        [Fact]
        public void RapidAskingWhetherTheGuiRunsIsAnsweredWithTwo()
        {
            Cell.Run(cell =>
            {
                cell.Start();
                // After start-up the variable reads "3". Writing "1" is answered with "2" once the
                // change has been pumped.
                Assert.Equal("3", Cell.Rapid("T_ROB2", "MT_BASE", "MT_nGUIRunning"));
                Cell.WriteRapid("T_ROB2", "MT_BASE", "MT_nGUIRunning", "1");
                Cell.Pump();
                Assert.Equal("2", Cell.Rapid("T_ROB2", "MT_BASE", "MT_nGUIRunning"));
            });
        }

        [Fact]
        public void WithoutTheProjectManagerGrantTheProjectButtonStaysDisabled()
        {
            Cell.Run(cell =>
            {
                // Removing the grant line from the simulation file before start-up takes away only
                // the project manager right. Production stays enabled.
                cell.Edit("simulation.txt", "Grant = SYMERIA_PROJECT_MANAGER\n", "");
                ViewMainPage page = cell.Start();
                Assert.False(Cell.Field<Control>(page, "btnProjectManager").Enabled);
                Assert.True(Cell.Field<Control>(page, "btnProduction").Enabled);
            });
        }

        #endregion

        #region Confirmation dialogs

        [Theory]
        [InlineData("mnuDialogProgStart", "conf_dialog_progstart")]
        [InlineData("mnuDialogHomeRun", "conf_dialog_homerun")]
        [InlineData("mnuDialogGripper", "conf_dialog_gripper")]
        public void TappingAConfirmationSettingSwitchesItInTheConfiguration(string menu, string attribute)
        {
            Cell.Run(cell =>
            {
                MenuItem item = Cell.Field<MenuItem>(cell.Start(), menu);
                // Each setting starts checked and "True". The first tap writes "False", and the
                // second one writes "True" back.
                Cell.Click(item);
                Assert.False(item.Checked);
                Assert.Equal("False", DialogSetting(attribute));
                Cell.Click(item);
                Assert.True(item.Checked);
                Assert.Equal("True", DialogSetting(attribute));
            });
        }

        [Fact]
        public void ASettingThatCannotBeWrittenIsReported()
        {
            Cell.Run(cell =>
            {
                ViewMainPage page = cell.Start();
                // A directory put where PROC.cfg was makes the configuration write fail, so the
                // tap leads to a box.
                string proc = Path.Combine(cell.Folder, "SYSPAR/PROC.cfg");
                File.Delete(proc);
                Directory.CreateDirectory(proc);
                Cell.Click(Cell.Field<MenuItem>(page, "mnuDialogHomeRun"));
                // The box text starts with the fixed sentence and is answered with OK.
                Assert.StartsWith("Could not change the settings.", Cell.Answer("OK"));
            });
        }

        [Fact]
        public void WithoutTheWriteConfigurationGrantTheSettingsMenuIsEmpty()
        {
            Cell.Run(cell =>
            {
                // Without the WriteConfiguration grant the settings menu is built with no items at
                // all.
                cell.Edit("simulation.txt", "Grant = WriteConfiguration\n", "");
                ViewMainPage page = cell.Start();
                Assert.Empty(Cell.Field<MenuItem>(page, "mnuSettings").MenuItems);
            });
        }

        #endregion

        #region Error log

        [Fact]
        public void ErrorLogShowsNewEntriesOnRefreshAndClearStartsAnEmptyLog()
        {
            Cell.Run(cell =>
            {
                ViewMainPage page = cell.Start();
                ErrLog.WriteToLog(ErrorCategory.General, "Cell.First", "first");
                Cell.Click(Cell.Field<MenuItem>(page, "mnuErrorLogs"));
                // The menu opens the log view and keeps it in _frmErroLog. The entry written
                // before opening is listed and selected.
                ViewErrorLog view = Cell.Field<ViewErrorLog>(page, "_frmErroLog");
                ListView list = Cell.Field<ListView>(view, "lsvMessages");
                Assert.Single(list.Items);
                Assert.Equal("first", Cell.Field<TextBox>(view, "txtMessageText").Text);

                ErrLog.WriteToLog(ErrorCategory.General, "Cell.Second", "second");
                Cell.Click(Cell.Field<MenuItem>(view, "mnuRefresh"));
                // Refresh rereads the file, so the second entry shows up without reopening the
                // view.
                Assert.Equal(2, list.Items.Count);
                Cell.Click(Cell.Field<MenuItem>(view, "mnuGoFirst"));
                Assert.Equal("first", Cell.Field<TextBox>(view, "txtMessageText").Text);
                Cell.Click(Cell.Field<MenuItem>(view, "mnuGoLast"));
                Assert.Equal("second", Cell.Field<TextBox>(view, "txtMessageText").Text);
                // The log lives under HOME/SYMERIA in the cell folder.
                Assert.True(File.Exists(Path.Combine(cell.Folder, "HOME/SYMERIA/SYMERIA_Errors.xml")));

                Cell.Click(Cell.Field<MenuItem>(view, "mnuClear"));
                // Clear empties the list, and an entry written afterwards is the only one listed
                // after refresh.
                Assert.Empty(list.Items);
                ErrLog.WriteToLog(ErrorCategory.General, "Cell.Third", "third");
                Cell.Click(Cell.Field<MenuItem>(view, "mnuRefresh"));
                Assert.Single(list.Items);
                Assert.Equal("third", Cell.Field<TextBox>(view, "txtMessageText").Text);
                ErrLog.WriteToLog(ErrorCategory.General, "Cell.Fourth", "speed < 10 & feed > 5");
                Cell.Click(Cell.Field<MenuItem>(view, "mnuRefresh"));
                Cell.Click(Cell.Field<MenuItem>(view, "mnuGoLast"));
                // Text holding "<", "&" and ">" comes back unchanged after a round trip through
                // the XML file.
                Assert.Equal("speed < 10 & feed > 5", Cell.Field<TextBox>(view, "txtMessageText").Text);
                Cell.Click(Cell.Field<MenuItem>(view, "mnuBack"));
                // Back closes the view and clears the field.
                Assert.Null(Cell.Field<ViewErrorLog>(page, "_frmErroLog"));
            });
        }

        [Fact]
        public void AnErrorWhileTheProjectLoadsOpensTheErrorLog()
        {
            Cell.Run(cell =>
            {
                // The routine name in MainModule.mod is replaced with one that does not exist, so
                // loading the project fails for mnCalibTool.
                cell.Edit("RAPID/T_ROB1/MainModule.mod", "\"rCalibTool\",\"\"", "\"rNoSuchRoutine\",\"\"");
                ViewMainPage page = cell.Start();
                // The load error opens the log view during start-up, with just that entry in it.
                ViewErrorLog view = Cell.Field<ViewErrorLog>(page, "_frmErroLog");
                Assert.NotNull(view);
                Assert.Single(Cell.Field<ListView>(view, "lsvMessages").Items);
                Assert.Contains("mnCalibTool", Cell.Field<TextBox>(view, "txtMessageText").Text);
            });
        }

        #endregion

        #region Operator messages

        [Fact]
        public void AcknowledgingAMessageEmptiesItsSlotAndTellsItsTask()
        {
            Cell.Run(cell =>
            {
                ViewMainPage page = cell.Start();
                TpsCtrlMsgTitlePanel header = Cell.Field<TpsCtrlMsgTitlePanel>(page, "_panMessageHeader");
                // At start "Gripper empty" is the message in the header.
                Assert.Contains("Gripper empty", header.Title);

                TpsCtrlMsgDetails details = Cell.Field<TpsCtrlMsgDetails>(header, "_frmDetails");
                Button ok = Cell.Field<Button>(details, "_btnOK1");
                // The details panel and its first OK button are both visible before the click.
                Assert.True(details.Visible && ok.Visible);
                Cell.Click(ok);

                string messages = Cell.Rapid("T_ROB1", "MT_BASE", "imsgGUI_Message");
                // Acknowledging removes "Gripper empty" from the message array and keeps "Lathe
                // door open".
                Assert.DoesNotContain("Gripper empty", messages);
                Assert.Contains("Lathe door open", messages);
                // Only T_ROB2's button variable becomes "1", while T_ROB1's stays "0". The header
                // stays visible with the next message.
                Assert.Equal("1", Cell.Rapid("T_ROB2", "MT_BASE", "MT_nMsgBtnPressed"));
                Assert.Equal("0", Cell.Rapid("T_ROB1", "MT_BASE", "MT_nMsgBtnPressed"));
                Assert.True(header.Visible);
                Assert.Contains("Lathe door open", header.Title);
            });
        }

        [Fact]
        public void AcknowledgingASystemFailureBringsBackTheRobotMessage()
        {
            Cell.Run(cell =>
            {
                TpsCtrlMsgTitlePanel header = Cell.Field<TpsCtrlMsgTitlePanel>(cell.Start(), "_panMessageHeader");
                // An event log entry of domain 11 and number 1502 is shown as 111502, by the same
                // domain times 10000 plus number rule used for robot messages.
                Simulation.WriteEventLogMessage(11, 1502, EventLogEntryType.Information, "Mill not answering",
                    "<Body><Description>The mill did not confirm the door state.</Description></Body>");
                Cell.Pump();
                Assert.Contains("111502 Mill not answering", header.Title);

                // Clicking the header opens the details, and OK acknowledges the system message.
                Cell.Click(header);
                Cell.Click(Cell.Field<Button>(Cell.Field<TpsCtrlMsgDetails>(header, "_frmDetails"), "_btnOK1"));
                Assert.True(header.Visible);
                // After that the robot message comes back to the header and is still in the array,
                // because acknowledging the system entry does not touch it.
                Assert.Contains("Gripper empty", header.Title);
                Assert.Contains("Gripper empty", Cell.Rapid("T_ROB1", "MT_BASE", "imsgGUI_Message"));
            });
        }

        #endregion

        private static string DialogSetting(string attribute)
        {
            // Each read opens its own controller and configuration and disposes both, so a value
            // written by the page is read afresh.
            using (Controller controller = new Controller())
            using (var configuration = controller.Configuration)
            {
                return configuration.Read("PROC", "MT_GUI_SETTINGS", "T_ROB1", attribute);
            }
        }
    }
}
