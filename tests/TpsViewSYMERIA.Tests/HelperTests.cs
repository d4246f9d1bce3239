/*
 * Rules the main page jobs rest on: the error log file and its reader, the refusal of malformed
 * controller data text, the identity of variable and configuration paths, the operator message
 * records and the choice of the message shown by severity.
 */
using System;
using System.Linq;

using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Helper;
using Xunit;

namespace TpsViewSYMERIA.Tests
{
    public class HelperTests
    {
        /// <summary>
        /// Written into an element of the message array to empty that slot; the severity test uses
        /// it on element 2.
        /// </summary>
        private const string EmptyMessage = "[\"\",[0,0,-1,\"\",\"\",\"\",\"\",\"\",\"\",0,\"\"],\"\",\"\",\"\",-1]";

        #region Error log

        [Fact]
        public void LoggedEntriesAreReadBackByTheErrorLogReader()
        {
            Cell.Run(cell =>
            {
                // Initialize starts each run from a fresh log, so the first entry written below is
                // numbered "1".
                ErrLog.Initialize();
                ErrLog.WriteToLog(ErrorCategory.Parameter, "Rule.First", "first", new Exception("outer", new Exception("inner")));
                using (XmlErrorLog reader = new XmlErrorLog())
                {
                    reader.LoadXmlFile();
                    XmlErrorMessage entry = Assert.Single(reader.ErrorMessages);
                    // The exception chain is split into two fields: ErrMessage1 takes the outer
                    // exception's message and ErrMessage2 takes its inner one.
                    Assert.Equal(new[] { "1", "Parameter", "Rule.First", "first", "outer", "inner" },
                        new[] { entry.ErrNumber, entry.ErrCategory, entry.ErrMethodName, entry.ErrInfoText, entry.ErrMessage1, entry.ErrMessage2 });

                    ErrLog.WriteToLog(ErrorCategory.General, "Rule.Second", "second");
                    // Reloading replaces the reader's list instead of adding to it. Had it
                    // appended, the list would read "1","1","2" and not "1","2".
                    reader.LoadXmlFile();
                    Assert.Equal(new[] { "1", "2" }, reader.ErrorMessages.Select(m => m.ErrNumber));
                }
            });
        }

        [Theory]
        [InlineData("Info", false)]
        [InlineData("Controller,Info", true)]
        public void OnlyEntriesOtherThanInfoCountAsNewErrors(string categories, bool newErrors)
        {
            Cell.Run(cell =>
            {
                ErrLog.Initialize();
                // Entries are written in the given order. "Controller,Info" shows that a later
                // Info entry does not clear the flag set by an earlier Controller entry.
                foreach (string category in categories.Split(','))
                {
                    ErrLog.WriteToLog((ErrorCategory)Enum.Parse(typeof(ErrorCategory), category), "Rule", category);
                }
                // NewErrors stays false when only Info entries were written and turns true once
                // any other category was written.
                Assert.Equal(newErrors, ErrLog.NewErrors);
            });
        }

        #endregion

        #region StringHelper

        [Theory]
        [InlineData("[]")]
        [InlineData("1,2]")]
        [InlineData("[1,2")]
        public void TextWithoutOuterBracketsIsRefused(string text)
        {
            // Brackets that are present but hold nothing ("[]") are refused like a missing opening
            // or closing bracket.
            Assert.Throws<RapidDataFormatException>(() => StringHelper.GetInternalData(text));
        }

        [Fact]
        public void NextDataTakesANestedElementAfterItsComma()
        {
            string data = ",[1,2],3";
            // With the comma flag set, the leading comma is skipped, the element up to and
            // including its matching ']' is returned, and the rest, here ",3", is left in the ref
            // string for the next call.
            Assert.Equal("[1,2]", StringHelper.GetNextData(ref data, ']', 1, true));
            Assert.Equal(",3", data);
            // The same element without a leading comma is refused when the comma flag is set.
            string missing = "[1,2],3";
            Assert.Throws<RapidDataFormatException>(() => StringHelper.GetNextData(ref missing, ']', 1, true));
        }

        #endregion

        #region Paths

        [Fact]
        public void VariablePathsPrintThreeOrFourPartsAndCompareByTheirText()
        {
            RapidVariablePath path = new RapidVariablePath("T_ROB2", Declaration.VariablePath.MsgBtnPressed);
            // The declared constant supplies the module "#SYS" and the variable name, so the
            // task-plus-declaration form prints three parts.
            Assert.Equal("[T_ROB2\\#SYS\\MT_nMsgBtnPressed]", path.ToString());
            Assert.Equal("[T1\\M1\\R1\\v1]", new RapidVariablePath("T1", "M1", "R1", "v1").ToString());
            // A four-part path whose routine part is empty compares equal to the three-part path,
            // because equality goes by the printed text and the empty part is dropped from it.
            Assert.True(path == new RapidVariablePath("T_ROB2", "#SYS", "", "MT_nMsgBtnPressed"));
            // The comparison is case-sensitive: "t_rob2" against "T_ROB2" makes the paths unequal.
            Assert.True(path != new RapidVariablePath("t_rob2", "#SYS", "MT_nMsgBtnPressed"));
            Assert.Equal(new[] { "v1" }, new RapidVariablePath("v1").Path());
            // Path() keeps an empty part that was passed in explicitly, so three arguments give
            // three elements even when one is "".
            Assert.Equal(new[] { "T1", "", "v1" }, new RapidVariablePath("T1", "", "v1").Path());
        }

        [Fact]
        public void ConfigurationPathsLeaveOutAnEmptyAttributeAndCompareByTheirText()
        {
            ConfigDataPath path = new ConfigDataPath("EIO", "EIO_SIGNAL", "di1", null);
            // A null attribute is left out of the text, which then shows only domain, type and
            // instance.
            Assert.Equal("[EIO\\EIO_SIGNAL\\di1]", path.ToString());
            // With an attribute given, the path has all four parts.
            Assert.Equal(4, new ConfigDataPath("EIO", "EIO_SIGNAL", "di1", "Access").ToArray().Length);
            // An empty attribute and a null one give the same text, so the two paths are equal.
            Assert.True(path == new ConfigDataPath("EIO", "EIO_SIGNAL", "di1", ""));
            // The instance name is compared case-sensitively, so "DI1" differs from "di1".
            Assert.True(path != new ConfigDataPath("EIO", "EIO_SIGNAL", "DI1", ""));
        }

        #endregion

        #region Operator messages

        [Fact]
        public void AMessageRecordIsReadFieldByField()
        {
            Cell.Run(cell =>
            {
                IntMsgData msg = new IntMsgData(5, Record(
                    "[\"T_ROB2\",[11,9002,0,\"Gripper empty...\",\"\",\"Row one\",\"\",\"\",\"Row two\",3,\"grip.png\"],\"Sub\",\"Info\",\"%giX=5\",0]"));
                Assert.Equal(new object[] { "T_ROB2", "Sub", "Info", "%giX=5", MsgButton.OK },
                    new object[] { msg.TaskName, msg.SubHeader, msg.Info, msg.SignalInfo, msg.Buttons });
                // The number is built as domain times 10000 plus number, so 11 and 9002 give
                // 119002. The trailing "..." is cut from the header. Only the non-empty text rows
                // are kept, each ending in "\r\n". Type 3 becomes MsgType.Error, and button code 0
                // becomes MsgButton.OK.
                Assert.Equal(new object[] { 5, 119002, "Gripper empty", "Row one\r\nRow two\r\n", MsgType.Error, "grip.png" },
                    new object[] { msg.Message.TaskIndex, msg.Message.Number, msg.Message.Header, msg.Message.Text, msg.Message.MsgType, msg.Message.ImageName });
            });
        }

        [Theory]
        [InlineData("...")]
        public void ARecordWithoutHeaderIsAnEmptySlot(string header)
        {
            Cell.Run(cell =>
            {
                IntMsgData msg = new IntMsgData(5, Record(
                    "[\"T_ROB1\",[11,9001,0,\"" + header + "\",\"Text\",\"\",\"\",\"\",\"\",3,\"\"],\"\",\"\",\"\",0]"));
                // A header of only "..." counts as no header, so the whole message becomes
                // MsgData.Empty, whatever its text or type.
                Assert.Equal(MsgData.Empty, msg.Message);
                // The empty message does not take the task index 5 from the constructor; it stays
                // 0.
                Assert.Equal(0, msg.Message.TaskIndex);
            });
        }

        [Fact]
        public void AMalformedMessageRecordIsRefused()
        {
            // The button field holds the string "OK" where a number is expected, which makes
            // reading the record throw.
            Cell.Run(cell => Assert.Throws<RapidDataFormatException>(() => new IntMsgData(1, Record(
                "[\"T_ROB1\",[11,9001,0,\"Header\",\"\",\"\",\"\",\"\",\"\",3,\"\"],\"\",\"\",\"\",\"OK\"]"))));
        }

        [Fact]
        public void TheMostSevereMessageIsShownAndMessagesOfEqualSeverityTakeTurns()
        {
            Cell.Run(cell =>
            {
                cell.Start();
                // A message with type 1 written into element 4 does not displace "Gripper empty"
                // after the update.
                WriteMessage(4, "[\"T_ROB1\",[11,9003,-1,\"Shift ends\",\"\",\"\",\"\",\"\",\"\",1,\"\"],\"\",\"\",\"\",-1]");
                MessageHandling.UpdateGuiMessage();
                Assert.Equal("Gripper empty", ActiveHeader());

                // Once element 2 is overwritten with the empty record, the shown header moves to
                // "Lathe door open" without a call to UpdateGuiMessage.
                WriteMessage(2, EmptyMessage);
                Assert.Equal("Lathe door open", ActiveHeader());

                WriteMessage(6, "[\"T_ROB2\",[11,9004,-1,\"Washer full\",\"\",\"\",\"\",\"\",\"\",2,\"\"],\"\",\"\",\"\",-1]");
                // The new message in element 6 is shown right after the write, before any update
                // call.
                Assert.Equal("Washer full", ActiveHeader());
                // The next update turns back to "Lathe door open", which is the turn-taking
                // between messages of equal severity that the test name states.
                MessageHandling.UpdateGuiMessage();
                Assert.Equal("Lathe door open", ActiveHeader());
            });
        }

        #endregion

        private static string ActiveHeader()
        {
            return MessageHandling.ActiveMessage.Message.Header;
        }

        /// <summary>A message record holding the given RAPID text (the controller is not changed).</summary>
        private static UserDefined Record(string text)
        {
            // Element 1 of the message array serves only as a typed record to parse the text into.
            // Nothing is written back, and the controller and data are disposed before the record
            // is used.
            using (Controller controller = new Controller())
            using (RapidData data = controller.Rapid.GetRapidData(new[] { "T_ROB1", "MT_BASE", "imsgGUI_Message" }))
            {
                UserDefined record = (UserDefined)data.ReadItem(1);
                record.FillFromString(text);
                return record;
            }
        }

        /// <summary>Writes a record into the message array as the robot program does.</summary>
        private static void WriteMessage(int element, string text)
        {
            using (Controller controller = new Controller())
            using (RapidData data = controller.Rapid.GetRapidData(new[] { "T_ROB1", "MT_BASE", "imsgGUI_Message" }))
            {
                UserDefined record = (UserDefined)data.ReadItem(element);
                record.FillFromString(text);
                // The filled record is written back into the same element, so whatever observes
                // the array sees the change.
                data.WriteItem(record, element);
            }
            // Pump follows the write so that the assertions made next can see the page's reaction
            // to it.
            Cell.Pump();
        }
    }
}
