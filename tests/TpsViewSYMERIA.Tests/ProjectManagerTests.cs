/*
 * Jobs of the project manager (browse, load, unload, save, save as, import, export, moving the
 * projects into a configured folder) and the rules they rest on: the project file, the input
 * checks of the save-as dialog, the path checks of import and export, the refusal while RAPID
 * runs and the listing of unknown or mismatched projects.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;

using DialogResult = System.Windows.Forms.DialogResult;

namespace TpsViewSYMERIA.Tests
{
    public class ProjectManagerTests
    {
        #region Project manager jobs

        [Fact]
        public void OpeningListsTheProjectsAndMarksTheLoadedOne()
        {
            Cell.Run(cell =>
            {
                ViewProjectManager pm = Open(cell.Start());
                Assert.Equal(new[] { "Cell1", "Cell2" }, Rows(pm).Select(r => r.Text));
                Assert.Equal(new[] { 1, 0 }, Rows(pm).Select(r => r.ImageIndex));
                Assert.Equal("Project manager [Cell1]", pm.Text);
                Cell.Select(pm, "lsvProjectList", "Cell2");
                Assert.Equal("Bolt production without stations", Cell.Field<TextBox>(pm, "txtProjectDetails").Text);
                Assert.True(Cell.Field<MenuItem>(pm, "mnuLoad").Enabled);
            });
        }

        [Fact]
        public void LoadReplacesTheProgramWithTheSelectedProject()
        {
            Cell.Run(cell =>
            {
                ViewMainPage page = cell.Start();
                ViewProjectManager pm = Open(page);
                Cell.Select(pm, "lsvProjectList", "Cell2");
                Cell.Tap(pm, "mnuLoad");
                Assert.Equal("Save project Cell1 first?", Cell.Answer("Cancel"));
                Assert.Empty(Cell.Boxes);
                Cell.Tap(pm, "mnuLoad");
                Assert.Equal("Save project Cell1 first?", Cell.Answer("No"));
                Assert.Equal("Load project Cell2?", Cell.Answer("Yes"));
                Assert.Equal("Project Cell2 is loaded.", Cell.Boxes.Last());
                Assert.Equal(new[] { "MT_BASE", "MT_GRIP_BASE", "MainModule" }, Modules("T_ROB1"));
                Assert.StartsWith("[\"Bolt\"", Cell.Rapid("T_ROB1", "MainModule", "pdBolt"));
                Assert.StartsWith("[\"Cell2\"", Cell.Rapid("T_ROB1", "MainModule", "MT_piProject"));
                Assert.EndsWith("Cell2/IMAGES", DRAVEVIO.Robotics.Helper.GRM.ImageLibPath);
                Cell.Tap(pm, "mnuBack");
                Assert.Contains("Cell2", page.Text);
                Assert.Null(Cell.Field<object>(page, "_frmErroLog"));
            });
        }

        [Fact]
        public void UnloadDeletesTheProjectModules()
        {
            Cell.Run(cell =>
            {
                ViewMainPage page = cell.Start();
                ViewProjectManager pm = Open(page);
                Cell.Tap(pm, "mnuUnload");
                Assert.Equal("Save project Cell1 before it is unloaded?", Cell.Answer("No"));
                Assert.Equal("Project Cell1 is unloaded.", Cell.Boxes.Last());
                Assert.Equal(new[] { "MT_BASE", "MT_GRIP_BASE" }, Modules("T_ROB1"));
                Assert.Equal(new[] { "MT_BASE", "MT_GRIP_BASE" }, Modules("T_ROB2"));
                Cell.Tap(pm, "mnuBack");
                pm = Open(page);
                Assert.Equal("Project manager [undefined]", pm.Text);
                Cell.Select(pm, "lsvProjectList", "Cell1");
                Assert.True(Cell.Field<MenuItem>(pm, "mnuLoad").Enabled);
            });
        }

        [Fact]
        public void SaveWritesTheCurrentValuesIntoTheProjectFolder()
        {
            Cell.Run(cell =>
            {
                ViewProjectManager pm = Open(cell.Start());
                using (Controller controller = new Controller())
                using (RapidData data = controller.Rapid.GetRapidData(new[] { "T_ROB1", "MT_CELL", "nPartCount" }))
                {
                    data.Value = new Num(200);
                }
                Cell.Tap(pm, "mnuSaveProject");
                Cell.Answer("Yes");
                Assert.Equal("Project Cell1 is saved.", Cell.Boxes.Last());
                Assert.Contains("PERS num nPartCount := 200;", File.ReadAllText(ProjectPath(cell, "Cell1/RAPID/T_ROB1/MT_CELL.mod")));
            });
        }

        [Fact]
        public void SaveAsWritesTheProjectUnderTheNewTitle()
        {
            Cell.Run(cell =>
            {
                ViewProjectManager pm = Open(cell.Start());
                ViewProjectSaveAs saveAs = OpenSaveAs(pm);
                Cell.Field<DataEditor>(saveAs, "dteTitle").Text = "Cell3";
                Cell.Tap(saveAs, "mnuOK");
                Assert.Equal("Project is saved as Cell3.", Cell.Boxes.Last());
                Assert.Equal("Cell3", new XmlProjectFile(ProjectPath(cell, "Cell3/Cell3.mtp")).Title);
                Assert.True(File.Exists(ProjectPath(cell, "Cell3/RAPID/T_ROB2/MT_CELL.mod")));
                Assert.True(File.Exists(ProjectPath(cell, "Cell3/IMAGES/shaft.png")));
                Assert.StartsWith("[\"Cell3\"", Cell.Rapid("T_ROB1", "MainModule", "MT_piProject"));
                Assert.Equal("Project manager [Cell3]", pm.Text);
            });
        }

        [Fact]
        public void ImportCopiesAProjectFromOtherStorage()
        {
            Cell.Run(cell =>
            {
                string usb = Path.Combine(cell.Folder, "USB");
                Directory.CreateDirectory(usb);
                Directory.Move(ProjectPath(cell, "Cell2"), Path.Combine(usb, "Cell2"));
                ViewProjectManager pm = Open(cell.Start());
                Cell.Tap(pm, "mnuImport");
                Choose(Cell.Field<GTPUOpenFileDialog>(pm, "_gtpuImportProject"), usb + "/Cell2", "Cell2.mtp");
                Assert.Equal("Project Cell2 is imported.", Cell.Boxes.Last());
                Assert.True(File.Exists(ProjectPath(cell, "Cell2/Cell2.mtp")));
                Assert.True(File.Exists(ProjectPath(cell, "Cell2/RAPID/T_ROB1/MainModule.mod")));
                Assert.True(File.Exists(ProjectPath(cell, "Cell2/IMAGES/bolt.png")));
                Assert.Contains("Cell2", Rows(pm).Select(r => r.Text));
            });
        }

        [Fact]
        public void ExportCopiesTheSelectedProjectToTheChosenFolder()
        {
            Cell.Run(cell =>
            {
                string usb = Path.Combine(cell.Folder, "USB");
                Directory.CreateDirectory(usb);
                ViewProjectManager pm = Open(cell.Start());
                Cell.Select(pm, "lsvProjectList", "Cell2");
                Cell.Tap(pm, "mnuExport");
                Choose(Cell.Field<GTPUFolderBrowserDialog>(pm, "_gtpuExportProject"), usb, null);
                Assert.Equal("Project Cell2 is exported.", Cell.Boxes.Last());
                Assert.Equal("Cell2", new XmlProjectFile(Path.Combine(usb, "Cell2/Cell2.mtp")).Title);
                Assert.True(File.Exists(Path.Combine(usb, "Cell2/RAPID/T_ROB2/MainModule.mod")));
                Assert.True(File.Exists(Path.Combine(usb, "Cell2/IMAGES/bolt.png")));
            });
        }

        [Theory]
        [InlineData("Copy", "All projects were copied to", true)]
        [InlineData("Move", "All projects were moved to", false)]
        public void OnTheControllerTheProjectsGoIntoItsConfiguredFolder(string button, string message, bool kept)
        {
            Cell.Run(cell =>
            {
                cell.Edit("SYSPAR/PROC.cfg", "-ProjectFolder \"\"", "-ProjectFolder \"Projects\"");
                string configured = Path.Combine(cell.Folder, "HOME/Projects");
                Directory.CreateDirectory(configured);
                OnPendant(() => RapidKernel.GetInstance());
                ViewProjectManager pm = Open(cell.Start());
                OnPendant(() => typeof(ViewProjectManager).GetMethod("CheckProjectFolderLocation", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(pm, null));
                Assert.Equal("The project folder is empty. Copy or move the projects from the default folder?", Cell.Answer(button));
                Assert.StartsWith(message, Cell.Boxes.Last());
                Assert.True(File.Exists(Path.Combine(configured, "Cell2/Cell2.mtp")));
                Assert.Equal(kept, File.Exists(ProjectPath(cell, "Cell2/Cell2.mtp")));
                Assert.Equal(new[] { "Cell1", "Cell2" }, Rows(pm).Select(r => r.Text));
                Assert.Equal(new[] { 1, 0 }, Rows(pm).Select(r => r.ImageIndex));
            });
        }

        #endregion

        #region Project file

        [Fact]
        public void ReadingAProjectFileTrimsNamesAndDropsWhatBelongsNowhere()
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "<Project><Description Version=\" 2 \"><Title> A </Title></Description><Rapid><Module>lost.mod</Module>"
                    + "<Task Name=\" T_ROB1 \"><Module>a.mod</Module><Module></Module></Task></Rapid>"
                    + "<Syspar><Param>EIO.cfg</Param><Param>.cfg</Param></Syspar></Project>");
                XmlProjectFile project = new XmlProjectFile(file);
                Assert.Equal(new[] { "A", "", "2", "" }, new[] { project.Title, project.Details, project.Version, project.Date });
                Assert.Equal("T_ROB1 a.mod", string.Join(" ", project.RapidModules.Select(t => t.TaskName + t.ProgramName + " " + string.Join(" ", t.ModuleNames))));
                Assert.Equal(new[] { "EIO" }, project.SystemParameter);
                Assert.Equal("RAPID/T_ROB1/a.mod", project.GetProjectModulePath("T_ROB1", "A"));
            }
            finally
            {
                File.Delete(file);
            }
        }

        #endregion

        #region Listing

        [Fact]
        public void AProjectWithoutFolderIsListedAsUnknownAndSaveAsGivesItOne()
        {
            Cell.Run(cell =>
            {
                SetProjectInfo(cell, "[\"Cell9\",\"Test cell\",\"1\",\"2024-05-01\"]");
                ViewProjectManager pm = Open(cell.Start());
                ListViewItem unknown = Rows(pm).Single(r => r.Text == "Cell9 (unknown)");
                Assert.Equal(1, unknown.ImageIndex);
                Assert.False(((XmlProjectFile)unknown.Tag).Valid);
                Assert.False(Cell.Field<MenuItem>(pm, "mnuSaveProject").Enabled);
                Cell.Tap(OpenSaveAs(pm), "mnuOK");
                Assert.Equal("Project is saved as Cell9.", Cell.Boxes.Last());
                XmlProjectFile saved = new XmlProjectFile(ProjectPath(cell, "Cell9/Cell9.mtp"));
                Assert.Equal(new[] { "MainModule.mod", "MT_CELL.mod", "MT_PART_T1.mod" }, saved.RapidModules[0].ModuleNames);
                Assert.Equal(new[] { "EIO", "MMC", "MOC", "PROC", "SYS", "SIO" }, saved.SystemParameter);
                Assert.True(File.Exists(ProjectPath(cell, "Cell9/SYSPAR/EIO.cfg")));
                Assert.Equal(new[] { "Cell1", "Cell2", "Cell9" }, Rows(pm).Select(r => r.Text));
            });
        }

        [Fact]
        public void AProjectTitleOtherThanItsFolderGivesWayToTheFolderName()
        {
            Cell.Run(cell =>
            {
                cell.Edit("HOME/SYMERIA/Projects/Cell2/Cell2.mtp", "<Title>Cell2</Title>", "<Title>Bolts</Title>");
                ViewProjectManager pm = Open(cell.Start());
                Assert.Equal(new[] { "Project title 'Bolts' differs from its folder 'Cell2'. The title 'Cell2' is used." }, Cell.Boxes);
                Assert.Equal("Cell2", ((XmlProjectFile)Rows(pm).Single(r => r.Text == "Cell2").Tag).Title);
            });
        }

        [Fact]
        public void AnUnreadableProjectFileIsReportedAndLeftOutOfTheList()
        {
            Cell.Run(cell =>
            {
                File.WriteAllText(ProjectPath(cell, "Cell2/Cell2.mtp"), "<Project><Description>");
                ViewProjectManager pm = Open(cell.Start());
                Assert.StartsWith("Could not read the project files.", Cell.Boxes.Single());
                Assert.Equal(new[] { "Cell1" }, Rows(pm).Select(r => r.Text));
                Assert.Equal("Project manager [Cell1]", pm.Text);
            });
        }

        [Fact]
        public void AProgramWithoutProjectInfoIsReportedAndLoadWarnsOfIt()
        {
            Cell.Run(cell =>
            {
                SetProjectInfo(cell, "[\"\",\"\",\"\",\"\"]");
                ViewProjectManager pm = Open(cell.Start());
                Assert.Equal(new[] { "A program is loaded that belongs to no known project." }, Cell.Boxes);
                Assert.Equal(new[] { 0, 0 }, Rows(pm).Select(r => r.ImageIndex));
                Cell.Select(pm, "lsvProjectList", "Cell2");
                Cell.Tap(pm, "mnuLoad");
                Assert.Equal("Modules of an unknown project are loaded. Load project Cell2 anyway?", Cell.Boxes.Last());
            });
        }

        #endregion

        #region Program state and missing files

        [Theory]
        [InlineData("mnuLoad")]
        [InlineData("mnuUnload")]
        [InlineData("mnuSaveProject")]
        [InlineData("mnuSaveProjectAs")]
        [InlineData("mnuImport")]
        [InlineData("mnuExport")]
        public void NothingIsDoneWhileTheProgramRuns(string menuItem)
        {
            Cell.Run(cell =>
            {
                ViewProjectManager pm = Open(cell.Start());
                Cell.Select(pm, "lsvProjectList", "Cell2");
                using (Controller controller = new Controller())
                {
                    controller.Rapid.Start();
                }
                Cell.Tap(pm, menuItem);
                Assert.Equal(new[] { "Stop the program first." }, Cell.Boxes);
                Assert.Null(Cell.Field<ViewProjectSaveAs>(pm, "_frmSaveProjectAs"));
                Assert.Null(Cell.Field<GTPUOpenFileDialog>(pm, "_gtpuImportProject").Parent);
                Assert.Null(Cell.Field<GTPUFolderBrowserDialog>(pm, "_gtpuExportProject").Parent);
            });
        }

        [Fact]
        public void LoadNamesTheModulesMissingInTheProjectFolder()
        {
            Cell.Run(cell =>
            {
                File.Delete(ProjectPath(cell, "Cell2/RAPID/T_ROB2/MainModule.mod"));
                ViewProjectManager pm = Open(cell.Start());
                Cell.Select(pm, "lsvProjectList", "Cell2");
                Cell.Tap(pm, "mnuLoad");
                Cell.Answer("No");
                Cell.Answer("Yes");
                Assert.Contains("Modules \"MainModule.mod\" of project Cell2 were not found.", Cell.Boxes);
                Assert.Equal(new[] { "MT_BASE", "MT_GRIP_BASE" }, Modules("T_ROB2"));
                Assert.Contains("MainModule", Modules("T_ROB1"));
            });
        }

        #endregion

        #region Save-as dialog

        [Theory]
        [InlineData("", "Enter a valid title.")]
        [InlineData("Cell 1", "The character ' ' is not allowed.")]
        public void SaveAsKeepsTheDialogOpenForAnInvalidTitle(string title, string message)
        {
            Cell.Run(cell =>
            {
                ViewProjectSaveAs saveAs = OpenSaveAs(Open(cell.Start()));
                Cell.Field<DataEditor>(saveAs, "dteTitle").Text = title;
                Cell.Tap(saveAs, "mnuOK");
                Assert.Equal(message, Cell.Boxes.Last());
                Assert.NotNull(saveAs.Parent);
                Assert.NotEqual(DialogResult.OK, saveAs.DialogResult);
            });
        }

        [Theory]
        [InlineData("dteTitle", 25, "The title is too long (max. 25 characters).")]
        [InlineData("dteDetails", 80, "The details are too long (max. 80 characters).")]
        [InlineData("dteVersion", 15, "The version is too long (max. 15 characters).")]
        [InlineData("dteDate", 15, "The date is too long (max. 15 characters).")]
        public void SaveAsCutsTooLongEntries(string field, int length, string message)
        {
            Cell.Run(cell =>
            {
                DataEditor editor = Cell.Field<DataEditor>(OpenSaveAs(Open(cell.Start())), field);
                editor.Text = new string('a', length) + "bcdef";
                Assert.Equal(new string('a', length), editor.Text);
                Assert.Equal(new[] { message }, Cell.Boxes);
            });
        }

        [Theory]
        [InlineData("dteTitle")]
        [InlineData("dteDetails")]
        [InlineData("dteVersion")]
        [InlineData("dteDate")]
        public void SaveAsRemovesDoubleQuotes(string field)
        {
            Cell.Run(cell =>
            {
                DataEditor editor = Cell.Field<DataEditor>(OpenSaveAs(Open(cell.Start())), field);
                editor.Text = "\"A1\"";
                Assert.Equal("A1", editor.Text);
            });
        }

        [Fact]
        public void SaveAsDateStartsAtTodayAndIsRefilledWhenCleared()
        {
            Cell.Run(cell =>
            {
                DataEditor date = Cell.Field<DataEditor>(OpenSaveAs(Open(cell.Start())), "dteDate");
                string today = DateTime.Today.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                Assert.Equal(today, date.Text);
                date.Text = "";
                Assert.Equal(today, date.Text);
            });
        }

        [Fact]
        public void SaveAsKeepsOnlyTheModulesLeftSelectedOnATaskPage()
        {
            Cell.Run(cell =>
            {
                ViewProjectSaveAs saveAs = OpenSaveAs(Open(cell.Start()));
                TpsCtrlProjectModule page = Cell.Field<TpsCtrlProjectModule[]>(saveAs, "_tpsCtrlProjectModules")[0];
                ListView selected = page.ProjectModules;
                selected.SelectedIndex = selected.Items.Cast<ListViewItem>().ToList().FindIndex(i => i.Text == "MT_PART_T1.mod");
                Cell.Call(selected, "OnItemActivate", EventArgs.Empty);
                Button delete = Cell.Field<Button>(page, "btnDelete");
                Assert.True(delete.Enabled);
                Cell.Click(delete);
                Cell.Field<DataEditor>(saveAs, "dteTitle").Text = "Cell3";
                Cell.Tap(saveAs, "mnuOK");
                Assert.Contains("Modules not saved: MT_PART_T1", Cell.Boxes);
                XmlProjectFile saved = new XmlProjectFile(ProjectPath(cell, "Cell3/Cell3.mtp"));
                Assert.Equal(new[] { "MainModule.mod", "MT_CELL.mod" }, saved.RapidModules[0].ModuleNames);
                Assert.False(File.Exists(ProjectPath(cell, "Cell3/RAPID/T_ROB1/MT_PART_T1.mod")));
            });
        }

        [Fact]
        public void SaveAsRefusesTheTitleOfAnExistingProjectAndLeavesTheLoadedOneAsItWas()
        {
            Cell.Run(cell =>
            {
                Func<string[]> cell2 = () => Directory.GetFiles(ProjectPath(cell, "Cell2"), "*", SearchOption.AllDirectories).OrderBy(f => f).Select(f => f + File.ReadAllText(f)).ToArray();
                string[] cell2Before = cell2();
                ViewProjectManager pm = Open(cell.Start());
                ViewProjectSaveAs saveAs = OpenSaveAs(pm);
                Cell.Field<DataEditor>(saveAs, "dteTitle").Text = "Cell2";
                Cell.Tap(saveAs, "mnuOK");
                Assert.Equal("Project Cell2 already exists.", Cell.Answer("OK"));
                Assert.NotNull(saveAs.Parent);

                Cell.Field<DataEditor>(saveAs, "dteTitle").Text = "Cell3_A";
                Cell.Tap(saveAs, "mnuOK");

                Assert.True(File.Exists(ProjectPath(cell, "Cell3_A/IMAGES/shaft.png")));
                Assert.False(File.Exists(ProjectPath(cell, "Cell3_A/IMAGES/bolt.png")));
                Assert.Equal(cell2Before, cell2());
            });
        }

        #endregion

        #region Import and export paths

        [Theory]
        [InlineData("HOME/SYMERIA/Projects/Cell2/Cell2.mtp", "Select a file outside HOME.", true)]
        [InlineData("USB/Cell2/Cell5.mtp", "The file {0} does not exist.", true)]
        [InlineData("USB/Cell2/IMAGES/bolt.png", "Select a valid project file (*.mtp).", true)]
        [InlineData("USB/Cell2/Up.mtp", "Select a valid project file (*.mtp).", true)]
        [InlineData("USB/Cell2/Pack.mtp", "Select a valid project file (*.mtp).", true)]
        [InlineData("USB/Cell2/Cell2.mtp", "Project Cell2 already exists on the controller.", false)]
        public void ImportRefusesFilesItCannotTake(string file, string message, bool reopens)
        {
            Cell.Run(cell =>
            {
                string source = Path.Combine(cell.Folder, "USB/Cell2");
                new DRAVEVIO.Robotics.Dcl.FileSystem().CopyDirectory(ProjectPath(cell, "Cell2"), source);
                string mtp = File.ReadAllText(Path.Combine(source, "Cell2.mtp"));
                File.WriteAllText(Path.Combine(source, "Up.mtp"), mtp.Replace("<Title>Cell2</Title>", "<Title>../Cell5</Title>"));
                File.WriteAllText(Path.Combine(source, "Pack.mtp"), mtp.Replace("<Title>Cell2</Title>", "<Title>Cell5</Title>").Replace("<PackandGo></PackandGo>", "<PackandGo>a/b</PackandGo>"));
                ViewProjectManager pm = Open(cell.Start());
                Cell.Tap(pm, "mnuImport");
                GTPUOpenFileDialog dialog = Cell.Field<GTPUOpenFileDialog>(pm, "_gtpuImportProject");
                dialog.FileName = Path.Combine(cell.Folder, file).Replace('\\', '/');
                dialog.Finish(DialogResult.OK);
                Cell.Pump();
                Assert.Equal(string.Format(message, Path.Combine(cell.Folder, file)), Cell.Boxes.Last());
                Assert.Equal(reopens, dialog.Parent != null);
                Assert.Equal(new[] { "Cell1", "Cell2" }, Directory.GetDirectories(ProjectPath(cell, "")).Select(Path.GetFileName).OrderBy(n => n));
            });
        }

        [Theory]
        [InlineData("", false)]
        [InlineData("  ", false)]
        [InlineData(".", false)]
        [InlineData("..", false)]
        public void OnlyAPlainNameMayNameAProjectFolder(string name, bool plain)
        {
            MethodInfo isPlainName = typeof(ViewProjectManager).GetMethod("IsPlainName", BindingFlags.NonPublic | BindingFlags.Static);
            Assert.Equal(plain, isPlainName.Invoke(null, new object[] { name }));
        }

        [Theory]
        [InlineData("HOME/SYMERIA", "Select a folder outside HOME.")]
        [InlineData("USB/Stick", "The folder {0} does not exist.")]
        [InlineData("USB", "The project already exists in this folder.")]
        public void ExportRefusesFoldersItCannotUse(string folder, string message)
        {
            Cell.Run(cell =>
            {
                Directory.CreateDirectory(Path.Combine(cell.Folder, "USB/Cell2"));
                ViewProjectManager pm = Open(cell.Start());
                Cell.Select(pm, "lsvProjectList", "Cell2");
                Cell.Tap(pm, "mnuExport");
                GTPUFolderBrowserDialog dialog = Cell.Field<GTPUFolderBrowserDialog>(pm, "_gtpuExportProject");
                string path = Path.Combine(cell.Folder, folder);
                dialog.SelectedPath = path;
                dialog.Finish(DialogResult.OK);
                Cell.Pump();
                Assert.Equal(string.Format(message, path), Cell.Boxes.Last());
                Assert.NotNull(dialog.Parent);
                Assert.Empty(Directory.GetFiles(Path.Combine(cell.Folder, "USB"), "*", SearchOption.AllDirectories));
            });
        }

        #endregion

        #region Helpers

        private static ViewProjectManager Open(ViewMainPage page)
        {
            Button button = Cell.Field<Button>(page, "btnProjectManager");
            Assert.True(button.Enabled);
            Cell.Click(button);
            return Cell.Field<ViewProjectManager>(page, "_frmProjectManager");
        }

        private static ViewProjectSaveAs OpenSaveAs(ViewProjectManager pm)
        {
            Cell.Tap(pm, "mnuSaveProjectAs");
            return Cell.Field<ViewProjectSaveAs>(pm, "_frmSaveProjectAs");
        }

        private static ListViewItem[] Rows(ViewProjectManager pm)
        {
            return Cell.Field<ListView>(pm, "lsvProjectList").Items.Cast<ListViewItem>().ToArray();
        }

        /// <summary>Browses the dialog to the folder, taps the entry (if any) and OK.</summary>
        private static void Choose(GTPUFileDialogBase dialog, string folder, string entry)
        {
            dialog.Browse(folder);
            if (entry != null)
            {
                dialog.Entries.SelectedIndex = dialog.Entries.Items.Cast<ListViewItem>().ToList().FindIndex(e => e.Text == entry);
                Cell.Call(dialog.Entries, "OnItemActivate", EventArgs.Empty);
            }
            dialog.Finish(DialogResult.OK);
            Cell.Pump();
        }

        private static string[] Modules(string task)
        {
            using (Controller controller = new Controller())
            using (Task rapidTask = controller.Rapid.GetTask(task))
            {
                return rapidTask.GetModules().Select(m => m.Name).ToArray();
            }
        }

        private static string ProjectPath(Cell cell, string path)
        {
            return Path.Combine(cell.Folder, "HOME/SYMERIA/Projects", path);
        }

        private static void SetProjectInfo(Cell cell, string value)
        {
            cell.Edit("RAPID/T_ROB1/MainModule.mod", "[\"Cell1\",\"Demo machine tending cell\",\"1.0\",\"2024-01-15\"]", value);
        }

        /// <summary>
        /// Runs the action as on the pendant itself, where the plug-in takes its controller for a
        /// real one (DravevioController.IsVirtual asks the platform). Under Mono the drawing stops
        /// working on that platform, so the action runs on a worker thread while the user
        /// interface thread waits; a message box it opens is laid out once the platform is back.
        /// The resource class reads its folders for the PC first, as it keeps them for good.
        /// </summary>
        private static void OnPendant(Action action)
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DRAVEVIO.Robotics.Helper.GRM).TypeHandle);
            FieldInfo os = typeof(Environment).GetField("os", BindingFlags.NonPublic | BindingFlags.Static);
            OperatingSystem platform = Environment.OSVersion;
            Exception failure = null;
            Thread worker = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
            });
            os.SetValue(null, new OperatingSystem(PlatformID.WinCE, new Version(6, 0)));
            try
            {
                worker.Start();
                worker.Join();
            }
            finally
            {
                os.SetValue(null, platform);
            }
            Assert.Null(failure);
            Cell.Pump();
        }

        #endregion
    }
}
