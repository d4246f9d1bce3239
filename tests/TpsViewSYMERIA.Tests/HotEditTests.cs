/*
 * Jobs of the HotEdit view: tuning a position group and the position at the motion pointer, and
 * the rules they rest on: the type code taken from the variable name, the substitution of the
 * type and program codes in the patterns, which groups the current part shows and the search for
 * the group's routine.
 */
using System.IO;
using System.Linq;
using System.Xml;

using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;

namespace TpsViewSYMERIA.Tests
{
    public class HotEditTests
    {
        [Fact]
        public void HotEditOfAGroupWritesItsSelectionFileAndOpensTheEditorOnItsTargets()
        {
            Cell.Run(cell =>
            {
                ViewHotEdit view = OpenHotEdit(cell);
                // "Pick shaft" is a group whose routine pattern matches a single routine. The
                // several-routines case is tested further down.
                Cell.Select(view, "lsvHotEdit", "Pick shaft");

                Cell.Click(Cell.Field<MenuItem>(view, "mnuHotEdit"));

                // No message box appears when the group resolves to one routine.
                Assert.Empty(Cell.Boxes);
                // The selection file lies under HOME in the cell folder and lists one routine with
                // its three targets in group order.
                Assert.Equal(new[] { "MT_PART_T1/rPick_T1: pApp_T1,pPick_T1,pDep_T1" }, Selection(Path.Combine(cell.Folder, "HOME", "SYMERIA_HOTEDIT.sel")));
                // The editor shows the same targets in the same order as the selection file.
                Assert.Equal(new[] { "pApp_T1", "pPick_T1", "pDep_T1" }, EditorTargets(view));
            });
        }

        [Fact]
        public void HotEditAtTheMotionPointerSelectsTheWholeGroupOfItsTarget()
        {
            Cell.Run(cell =>
            {
                ViewHotEdit view = OpenHotEdit(cell);
                // The motion pointer is put into rPick_T1, so the view can find the group whose
                // routine holds the pointer's target.
                Cell.SetProgramPointer("T_ROB1", "MT_PART_T1", "rPick_T1");

                Cell.Click(Cell.Field<MenuItem>(view, "mnuCurrentPos"));

                // The whole group's targets are written, not only the one at the pointer, to the
                // file name the view keeps in _strHotEditFileName.
                Assert.Equal(new[] { "MT_PART_T1/rPick_T1: pApp_T1,pPick_T1,pDep_T1" }, Selection(Cell.Field<string>(view, "_strHotEditFileName")));
                // The info label shows the group name followed by the module name in brackets.
                Assert.Equal("Pick shaft [MT_PART_T1]", Cell.Field<TpsLabel>(view, "lblHotEditInfo").Text);
            });
        }

        [Theory]
        [InlineData("heLathe_t7", "", 7)]
        [InlineData("heLathe_Tx", "T", -1)]
        public void TheTypeCodeComesFromTheVariableNameSuffix(string variable, string prefix, long typeCode)
        {
            Cell.Run(cell =>
            {
                using (Controller controller = new Controller())
                using (RapidData data = controller.Rapid.GetRapidData(new[] { "T_ROB1", "MT_CELL", "heLathe_T1" }))
                {
                    // Element 1 of the array supplies the record's field values, while the name in
                    // the path below is what the type code is taken from.
                    UserDefined record = (UserDefined)((ArrayData)data.Value)[1];
                    HotEditData hotEdit = new HotEditData(new RapidVariablePath("T_ROB1", "MT_CELL", variable), record, prefix);
                    // The suffix after the underscore gives the code: with no prefix "_t7" yields
                    // 7, and with prefix "T" the suffix "Tx" has no number, so the code is -1.
                    Assert.Equal(typeCode, hotEdit.TypeCode);
                    // The position list comes from the record, so it is the same whatever variable
                    // name the path holds.
                    Assert.Equal(new[] { "pLathe_T1" }, hotEdit.GetPositionList());
                }
            });
        }

        [Theory]
        [InlineData("EvaluateRegExFilter", "rPick.*$", "^rPick.*$")]
        [InlineData("EvaluateRegExFilter", " ", "")]
        [InlineData("EvaluateModuleRegExFilter", "%", "^MT_PART_T7$")]
        [InlineData("EvaluateModuleRegExFilter", "", "")]
        public void PatternsTakeTheTypeAndProgramCodesOfTheCurrentPart(string method, string pattern, string expected)
        {
            Cell.Run(cell =>
            {
                // Program code 7 and type code 5 are set before the view opens, so the patterns
                // below are evaluated against them.
                SetCurrentPart(progCode: 7, typeCode: 5);
                ViewHotEdit view = OpenHotEdit(cell);

                // A plain pattern gets "^" put in front, and a blank one becomes "". In a module
                // pattern "%" becomes the program code, so with code 7 it turns into
                // "^MT_PART_T7$".
                Assert.Equal(expected, Cell.Call(view, method, pattern));
            });
        }

        [Theory]
        [InlineData(-1, 1, "Load lathe|Pick shaft")]
        [InlineData(2, 2, "Pick shaft")]
        [InlineData(-1, -1, "")]
        public void TheListShowsTheGroupsOfTheCurrentTypeCode(int progCode, int typeCode, string groups)
        {
            Cell.Run(cell =>
            {
                // With type code 1 both groups are listed, with 2 only "Pick shaft" is listed, and
                // with -1 the list stays empty.
                SetCurrentPart(progCode, typeCode);
                ViewHotEdit view = OpenHotEdit(cell);

                Assert.Equal(groups, string.Join("|", Cell.Field<ListView>(view, "lsvHotEdit").Items.Cast<ListViewItem>().Select(i => i.Text)));
            });
        }

        [Fact]
        public void AGroupMatchingSeveralRoutinesOpensTheEditorWithoutASelectionFile()
        {
            Cell.Run(cell =>
            {
                ViewHotEdit view = OpenHotEdit(cell);
                Cell.Select(view, "lsvHotEdit", "Load lathe");

                Cell.Click(Cell.Field<MenuItem>(view, "mnuHotEdit"));

                // The box for several matching routines names the group and is answered with OK.
                Assert.Contains("Load lathe", Cell.Answer("OK"));
                // No selection file is written in this case.
                Assert.False(File.Exists(Cell.Field<string>(view, "_strHotEditFileName")));
                // The editor then gets the targets of every matching routine: the three pick
                // targets and then pLathe_T1.
                Assert.Equal(new[] { "pApp_T1", "pPick_T1", "pDep_T1", "pLathe_T1" }, EditorTargets(view));
            });
        }

        [Fact]
        public void AfterRefreshAGroupWhoseRoutineIsMissingReportsNoMatch()
        {
            Cell.Run(cell =>
            {
                ViewHotEdit view = OpenHotEdit(cell);
                // The group is rewritten to name rUnload, which the task does not hold. Only after
                // mnuRefresh is the new group name listed.
                Cell.WriteRapid("T_ROB1", "MT_CELL", "heLathe_T1", "[[\"Unload lathe\",\"\",\"MT_PART_T1\",\"rUnload\",\"pLathe_T1\",\"\",\"\"]]");

                Cell.Click(Cell.Field<MenuItem>(view, "mnuRefresh"));
                Cell.Select(view, "lsvHotEdit", "Unload lathe");
                Cell.Click(Cell.Field<MenuItem>(view, "mnuHotEdit"));

                // The box text is the resource string with the group name put in.
                Assert.Equal(string.Format(GRM.GetString("TXT_DLG_HOTEDIT_NO_SEL_MATCH"), "Unload lathe"), Cell.Answer("OK"));
                // No editor is opened when nothing matches.
                Assert.Null(Cell.Field<TpsCtrlHotEdit>(view, "_frmHotEdit"));
            });
        }

        [Fact]
        public void AMotionPointerTargetOutsideEveryGroupIsSelectedAlone()
        {
            Cell.Run(cell =>
            {
                // "Pick shaft" is left holding only pPick_&, and the second row is emptied, so
                // pApp_T1 belongs to no group.
                Cell.WriteRapid("T_ROB1", "MT_CELL", "hePick", "[[\"Pick shaft\",\"\",\"&\",\"rPick_&\",\"pPick_&\",\"\",\"\"],[\"\",\"\",\"\",\"\",\"\",\"\",\"\"]]");
                ViewHotEdit view = OpenHotEdit(cell);
                Cell.SetProgramPointer("T_ROB1", "MT_PART_T1", "rPick_T1");

                Cell.Click(Cell.Field<MenuItem>(view, "mnuCurrentPos"));

                // The target at the pointer, pApp_T1, is selected alone because no group holds it.
                Assert.Equal(new[] { "MT_PART_T1/rPick_T1: pApp_T1" }, Selection(Cell.Field<string>(view, "_strHotEditFileName")));
            });
        }

        private static ViewHotEdit OpenHotEdit(Cell cell)
        {
            // HotEdit is reached through the production view, whose menu item creates the view
            // that is returned here.
            ViewProduction production = Cell.OpenProduction(cell.Start());
            Cell.Click(Cell.Field<MenuItem>(production, "mnuHotEdit"));
            return Cell.Field<ViewHotEdit>(production, "_frmHotEdit");
        }

        /// <summary>The selection file as "module/routine: targets", one line per routine.</summary>
        private static string[] Selection(string file)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            // Each Routine element becomes one line. The module name comes from its parent
            // element, and the targets come from the Name attributes of its Target children.
            return doc.SelectNodes("/Task/Module/Routine").Cast<XmlElement>().Select(r => string.Format("{0}/{1}: {2}",
                ((XmlElement)r.ParentNode).GetAttribute("Name"), r.GetAttribute("Name"),
                string.Join(",", r.SelectNodes("Target").Cast<XmlElement>().Select(t => t.GetAttribute("Name"))))).ToArray();
        }

        private static string[] EditorTargets(ViewHotEdit view)
        {
            return Cell.Field<TpsCtrlHotEdit>(view, "_frmHotEdit").Targets.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        private static void SetCurrentPart(int progCode, int typeCode)
        {
            // Program code and type code are the fifth and sixth fields of the part record. The
            // other fields are fixed values.
            Cell.WriteRapid("T_ROB1", "MT_BASE", "MT_pdCurrentPart", string.Format(
                "[\"Test\",\"rShaft\",\"\",FALSE,{0},{1},0,-1,[-1,-1,-1,-1,-1,-1,-1,-1],\"\",[1,[0,0,0],[1,0,0,0],0,0,0],\"\"]", progCode, typeCode));
        }
    }
}
