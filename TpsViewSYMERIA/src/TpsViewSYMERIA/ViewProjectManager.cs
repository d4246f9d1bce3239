/*
 * Presents the projects stored under the controller's project folder and drives loading,
 * unloading, saving, save-as, import and export of them through menu handlers and message-box
 * callbacks. Every list item holds one parsed XmlProjectFile in its Tag. _xmlLoadedProject points
 * at the one whose title matches the controller's current project, and ScanForProjects rebuilds
 * both after every folder change. Each menu action first refuses to run while RAPID executes, then
 * usually opens a confirmation whose callback does the work with the menu locked through
 * MenuActive and unlocks it again in a finally block. Project files on the controller are read and
 * written through one local scratch .mtp file, which each user deletes after use.
 */
namespace TpsViewSYMERIA
{
#region Using directives
using System;
using String = System.String;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.ScreenMaker.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Taf.Base;
using FileSystem = DRAVEVIO.Robotics.Dcl.FileSystem;
#endregion

/// <summary>
/// Teach pendant form for the project manager screen. State lives in the fields at the end of the
/// class: the list items and their project objects, the loaded project, the Save As form and the
/// two file dialogs. Handlers assume they run one at a time on the UI thread, and they call
/// Application.DoEvents to repaint between steps.
/// </summary>
class ViewProjectManager : TpsForm
{
    /// <summary>
    /// Builds the form and its two reusable dialogs, fetches the kernel and controller instances,
    /// and derives the paths that the later handlers compare against. The controller's project list
    /// is not read here; ViewProjectManager_Load does that once the form is shown. The info message
    /// shown at the start is always hidden again by the finally block, even when construction
    /// fails.
    /// </summary>
    public ViewProjectManager()
    {
        try
        {
            MessageHandling.ShowInfoMsg(GRM.GetString("TXT_INFO_PROJECT"));
            InitializeComponent();

            // One import dialog is created for the form's lifetime and reused by ShowImportDialog;
            // its Closed event drives ImportProject_Closed, which may reopen it after rejecting a
            // choice.
            _gtpuImportProject = new GTPUOpenFileDialog();
            _gtpuImportProject.AddExtension = false;
            _gtpuImportProject.ControlBorderStyle = BorderStyle.None;
            _gtpuImportProject.DefaultExt = "mtp";
            _gtpuImportProject.Filter = "SYMERIA projects (*.mtp)|*.mtp";
            _gtpuImportProject.FilterIndex = 1; // Filter string starts on index 1
            _gtpuImportProject.FormAppearance = false;
            _gtpuImportProject.Icon = null;
            // Hidden devices are shown for import so that every storage device can be browsed. The
            // export browser below sets this to false.
            _gtpuImportProject.ShowHiddenDevices = true;
            _gtpuImportProject.Size = new Size(639, 390);
            _gtpuImportProject.Closed += new EventHandler(ImportProject_Closed);

            // The export folder browser is also created once and reused. Its Closed event runs
            // ExportProject_Closed, which reads SelectedPath and may reopen the browser.
            _gtpuExportProject = new GTPUFolderBrowserDialog();
            _gtpuExportProject.ControlBorderStyle = BorderStyle.None;
            _gtpuExportProject.FormAppearance = false;
            _gtpuExportProject.Icon = null;
            _gtpuExportProject.ShowHiddenDevices = false;
            _gtpuExportProject.Size = new Size(639, 390);
            _gtpuExportProject.Closed += new EventHandler(ExportProject_Closed);

            // The image list holds two icons. Index 0 is used for every project row and index 1
            // marks the row of the loaded project, both in ShowCurrentProject and
            // CheckProjectInfo, so the order of these two Add calls matters.
            if (lsvProjectList.SmallImageList == null)
            {
                lsvProjectList.SmallImageList = new ImageList();
                lsvProjectList.SmallImageList.ImageSize = new Size(24, 24);
                lsvProjectList.SmallImageList.Images.Add(GRM.GetImage("TpsOpenSaveClosedFolder.gif"));
                lsvProjectList.SmallImageList.Images.Add(GRM.GetImage("TpsOpenSaveNew.gif"));
            }
            // InitializeText must run after both dialogs exist, because it sets their titles.
            InitializeText();
            
            _rapKernel = RapidKernel.GetInstance();
            _dravevioCtrl = DravevioController.GetInstance();
            // The kernel's project info is refreshed before the form reads CurrentProject and
            // ProjectFolderPath in the Load handler and in ScanForProjects.
            _rapKernel.UpdateProjectInfo();
            
            // Scratch file on the local file path. ScanForProjects, ImportProject_Closed and
            // SaveProject each write a project file here, then read or copy it and delete it
            // again, so no two of them may overlap.
            _strLocalProjectFile = String.Format(CultureInfo.InvariantCulture, "{0}/SYMERIA.mtp", _dravevioCtrl.LocalFilePath);
            // Controller HOME path. Import and export reject any location under it, and it also
            // roots the default project folder built on the next line.
            _strPathHome = _dravevioCtrl.GetEnvironmentPath(EnvironmentPath.Home);
            // Default project folder under HOME. CheckProjectFolderLocation compares it with the
            // kernel's project folder to decide whether to offer copying or moving existing
            // projects.
            _strDefaultProjectFolder = String.Format(CultureInfo.InvariantCulture, "{0}/{1}", _strPathHome, Declaration.Settings.HomeProjectPath);

            mnuBack.Click += new EventHandler(mnuBack_Click);
            mnuLoad.Click += new EventHandler(mnuLoad_Click);
            mnuSaveProject.Click += new EventHandler(mnuSave_Click);
            mnuSaveProjectAs.Click += new EventHandler(mnuSaveProjectAs_Click);
            mnuUnload.Click += new EventHandler(mnuUnload_Click);
            mnuImport.Click += new EventHandler(mnuImport_Click);
            mnuExport.Click += new EventHandler(mnuExport_Click);

            txtProjectDetails.Text = String.Empty;
            txtProjectVersion.Text = String.Empty;
            txtProjectDate.Text = String.Empty;

            // Load and Export start disabled because no row is selected yet.
            // lsvProjectList_ItemActivate enables them once the operator picks a project.
            mnuLoad.Enabled = false;
            mnuLoad.Image = Properties.Resources.mnuLoad_Disabled;
            mnuExport.Enabled = false;
            // The backing field is set directly rather than through MenuActive, so
            // ActivateMenuButton does not run during construction; the menu keeps the designer and
            // constructor states set above.
            _bMenuActive = true;
        }
        catch (Exception ex)
        {
            // The exception is reported and then rethrown, so a failed constructor never yields a
            // half-built form.
            ExceptionHandler.ReThrowException(this, "ViewProjectManager", ex);
            throw;
        }
        finally
        {
            MessageHandling.HideMessages();
        }
    }
    /// <summary>
    /// Replaces the designer's placeholder texts with localized ones. The form title is formatted
    /// with the "undefined" project name until ShowCurrentProject supplies a real title.
    /// </summary>
    private void InitializeText()
    {
        grpProjectData.Title = GRM.GetString("TXT_PM_GRP_PROJECT_DATA");
        lblProjectDate.Title = GRM.GetString("TXT_PM_PRJ_DATE");
        lblProjectVersion.Title = GRM.GetString("TXT_PM_PRJ_VERSION");
        lblProjectDetails.Title = GRM.GetString("TXT_PM_PRJ_DETAILS");
        grpAvailableProjects.Title = GRM.GetString("TXT_PM_GRP_AVAILABLE_PROJECTS");
        _gtpuImportProject.Title = GRM.GetString("TXT_PM_DLG_IMPORT");
        _gtpuExportProject.Title = GRM.GetString("TXT_PM_DLG_EXPORT");
        mnuSaveProjectAs.Text = GRM.GetString("TXT_PM_MNU_SAVE_AS");
        mnuSaveProject.Text = GRM.GetString("TXT_PM_MNU_SAVE");
        mnuExport.Text = GRM.GetString("TXT_PM_MNU_EXPORT");
        mnuImport.Text = GRM.GetString("TXT_PM_MNU_IMPORT");
        Text = String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_FORM_TITLE"), GRM.GetString("TXT_PM_PRJ_UNDEFINED"));
    }
    /// <summary>
    /// Opens the selected project, if any project is loaded ask to save the project first.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void mnuLoad_Click(object sender, EventArgs e)
    {
        // Kept outside the try block so the error message in the catch can name the project being
        // loaded, or be empty if the failure happened before the title was read.
        string strModule = string.Empty;
        try
        {
            if (lsvProjectList.SelectedItem != null && lsvProjectList.SelectedItem.Tag != null)
            {
                // Nothing starts while RAPID is running; CheckProgramStop has already told the
                // operator why.
                if (CheckProgramStop() == false)
                {
                    return;
                }
                strModule = ((XmlProjectFile)lsvProjectList.SelectedItem.Tag).Title;                    
                // With a project already loaded, the operator is first asked to save it. The
                // "LOAD" state makes MsgBoxSaveProject continue to ShowLoadDialog afterwards.
                // Without a loaded project, the load confirmation opens directly.
                if (_xmlLoadedProject != null)
                {
                    ShowSaveDialog("LOAD");
                }
                else
                {
                    ShowLoadDialog();
                }
            }
        }
        catch (Exception ex)
        {
            ErrLog.ShowErrorMessage(this, ErrorCategory.General, "ViewProjectMangager.mnuLoad_Click", String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_ERR_LOADING"), strModule), ex);
        }
    }
    /// <summary>
    /// Closes the loaded project. The loaded modules are not unloaded.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void mnuUnload_Click(object sender, EventArgs e)
    {
        try
        {
            if (CheckProgramStop() == false)
            {
                return;
            }
            // The question has Yes, No and Cancel buttons. MsgBoxUnloadProject treats Yes as save
            // then unload, No as unload without saving, and Cancel as doing nothing. With no
            // loaded project the click has no effect.
            if (_xmlLoadedProject != null)
            {
                GTPUMessageBox.Show(this, new MessageBoxEventHandler(MsgBoxUnloadProject), String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_DLG_UNLOAD_PRJ"), _xmlLoadedProject.Title ), GRM.GetString("TXT_PM_DLG_TITLE_UNLOAD"), MessageBoxIcon.Question, MessageBoxButtons.YesNoCancel);
            }
        }
        catch (Exception ex)
        {
            ErrLog.ShowErrorMessage(this, ErrorCategory.Info, "ViewProjectManager.MsgBoxUnloadProject", GRM.GetString("TXT_PM_ERR_UNLOADING"), ex);
        }
    }
    /// <summary>
    /// Saves all loaded modules and the current project file.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void mnuSave_Click(object sender, EventArgs e)
    {
        try
        {
            if (CheckProgramStop() == false)
            {
                return;
            }
            // A null action means MsgBoxSaveProject only saves and then shows the saved message,
            // without opening another dialog afterwards.
            ShowSaveDialog(null);
        }
        catch (Exception ex)
        {
            ErrLog.ShowErrorMessage(this, ErrorCategory.Info, "ViewProjectManager.mnuSave_Click", GRM.GetString("TXT_PM_ERR_SAVING"), ex);
        }
    }
    /// <summary>
    /// Save current loaded project with modules in a different project directory.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void mnuSaveProjectAs_Click(object sender, EventArgs e)
    {
        try
        {
            if (_xmlLoadedProject != null)
            {
                if (CheckProgramStop() == false)
                {
                    return;
                }
                // Only a valid project is first refreshed from the controller's project info.
                // UpdateProjectFile would return without changes for an invalid one anyway.
                if (_xmlLoadedProject.Valid == true)
                {
                    UpdateProjectFile();
                }

                // Dispose the old object
                if (_frmSaveProjectAs != null)
                {
                    _frmSaveProjectAs.Closed -= new System.EventHandler(_frmSaveProjectAs_Closed);
                    _frmSaveProjectAs.Dispose();
                }
                _frmSaveProjectAs = new ViewProjectSaveAs();
                _frmSaveProjectAs.Closed += new EventHandler(_frmSaveProjectAs_Closed);
                // The form receives the loaded project object itself. _frmSaveProjectAs_Closed
                // later reads ProjectFile and DataChanged back from the form to decide what to
                // save.
                _frmSaveProjectAs.ProjectFile = _xmlLoadedProject;
                _frmSaveProjectAs.ShowMe(this);
            }
        }
        catch (Exception ex)
        {
            ErrLog.ShowErrorMessage(this, ErrorCategory.Info, "ViewProjectManager.mnuSaveProjectAs_Click", GRM.GetString("TXT_PM_ERR_SAVING"), ex);
        }
    }
    /// <summary>
    /// Import a project
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void mnuImport_Click(object sender, EventArgs e)
    {
        try
        {
                // Importing needs no selected row, only a stopped program, because the project
                // comes from the file the operator picks in the dialog.
                if (CheckProgramStop() == false)
                {
                    return;
                }
                ShowImportDialog();
        }
        catch (Exception ex)
        {
            ErrLog.ShowErrorMessage(this, ErrorCategory.Info, "ViewProjectManager.mnuImport_Click", GRM.GetString("TXT_PM_ERR_IMPORT"), ex);
        }
    }
    /// <summary>
    /// Export the selected project
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void mnuExport_Click(object sender, EventArgs e)
    {
        try
        {
            if (lsvProjectList.SelectedItem != null && lsvProjectList.SelectedItem.Tag != null)
            {
                if (CheckProgramStop() == false)
                {
                    return;
                }
                // Reference comparison: only when the selected row holds the very object that is
                // loaded is the operator asked to save first, using the "EXPORT" state, so the
                // exported copy includes unsaved changes. Any other project is exported as it is
                // stored.
                if (_xmlLoadedProject != null && _xmlLoadedProject == lsvProjectList.SelectedItem.Tag)
                {
                    ShowSaveDialog("EXPORT");
                }
                else
                {
                    ShowExportDialog();
                }
            }
        }
        catch (Exception ex)
        {
            ErrLog.ShowErrorMessage(this, ErrorCategory.Info, "ViewProjectManager.mnuExport_Click", GRM.GetString("TXT_PM_ERR_EXPORT"), ex);
        }
    }
    /// <summary>
    /// Returns to the main screen.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void mnuBack_Click(object sender, EventArgs e)
    {
        // Restores the messages that the constructor hid before the form closes.
        MessageHandling.ShowMessages();
        CloseMe();
    }
    /// <summary>
    /// On load scan all available projects in the controller.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ViewProjectManager_Load(object sender, EventArgs e)
    {
        try
        {
            // Order matters. Any projects from the default HOME folder must be offered for copying
            // before the scan, the scan must fill the list before UpdateProject can mark the
            // loaded project, and UpdateProject needs _xmlLoadedProject set by the scan.
            CheckProjectFolderLocation();
            ScanForProjects();
            UpdateProject();
        }
        catch (Exception ex)
        {
            ExceptionHandler.ReThrowException(this, "ViewProjectManager_Load", ex);
            throw;
        }
    }
    /// <summary>
    /// Eventhandler called when the load messagebox is closed.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void MsgBoxLoadProject(object sender, MessageBoxEventArgs e)
    {
        // Lets the closing message box repaint away before the long unload and load run.
        Application.DoEvents();
        var strModule = string.Empty;
        try
        {
            if (e.DialogResult == DialogResult.Yes)
            {
                Cursor.Current = Cursors.WaitCursor;
                // Reads the selection again at callback time, so the project loaded is whatever
                // row is selected when the operator answers.
                XmlProjectFile p = (XmlProjectFile)lsvProjectList.SelectedItem.Tag;
                strModule = p.Title;
                MenuActive = false;
                // The current programs and modules are removed before the selected project is
                // added. LoadProject loads with RapidLoadMode.Add, so leftovers would otherwise
                // stay in the tasks.
                UnloadProject();
                LoadProject(p);
                UpdateProject();
                // _xmlLoadedProject is the object LoadProject just stored, so its title is the
                // project that was loaded.
                GTPUMessageBox.Show(this, null, String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_DLG_PRJ_IS_LOADED"), _xmlLoadedProject.Title), String.Empty, MessageBoxIcon.Asterisk, MessageBoxButtons.OK);
            }
        }
        catch (Exception ex)
        {
            ErrLog.ShowErrorMessage(this, ErrorCategory.General, "ViewProjectManager.MsgBoxLoadProject", String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_ERR_LOADING"),strModule ), ex);
        }
        finally
        {
            // Runs after both success and failure, so the cursor and the menu are always restored,
            // even when an exception left the project half loaded.
            Cursor.Current = Cursors.Default;
            MenuActive = true;
        }
    }
    /// <summary>
    /// Eventhandler called when the unload messagebox is closed.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void MsgBoxUnloadProject(object sender, MessageBoxEventArgs e)
    {
        // The title is captured first because UnloadProject sets _xmlLoadedProject to null before
        // the confirmation message is shown.
        string title = _xmlLoadedProject.Title;
        Application.DoEvents();
        
        try
        {
            Cursor.Current = Cursors.WaitCursor;
            MenuActive = false;
            if (e.DialogResult == DialogResult.Yes)
            {
                // Yes saves first so the project folder holds the current modules and parameters
                // before they are deleted from the controller.
                SaveProject();
                UnloadProject();
                GTPUMessageBox.Show(this,null, String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_DLG_PRJ_IS_UNLOADED"), title), String.Empty, MessageBoxIcon.Asterisk, MessageBoxButtons.OK);
            }
            else if (e.DialogResult == DialogResult.No)
            {
                UnloadProject();
                GTPUMessageBox.Show(this, null, String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_DLG_PRJ_IS_UNLOADED"), title), String.Empty, MessageBoxIcon.Asterisk, MessageBoxButtons.OK);
            }
        }
        catch (Exception ex)
        {
            ErrLog.ShowErrorMessage(this, ErrorCategory.Info, "ViewProjectManager.MsgBoxUnloadProject", GRM.GetString("TXT_PM_ERR_UNLOADING"), ex);
        }
        finally
        {
            Cursor.Current = Cursors.Default;
            MenuActive = true;
        }
    }
    /// <summary>
    /// Eventhandler called when the save messagebox is closed.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void MsgBoxSaveProject(object sender, MessageBoxEventArgs e)
    {
        try
        {
            // Yes saves with the menu locked. UpdateProjectFile runs before SaveProject so the
            // written .mtp carries the controller's current details, version, date and program
            // names.
            Application.DoEvents();
            if (e.DialogResult == DialogResult.Yes)
            {
                Cursor.Current = Cursors.WaitCursor;
                MenuActive = false;
                UpdateProjectFile();
                SaveProject();
                Cursor.Current = Cursors.Default;
            }
            // A state of "LOAD" or "EXPORT" means the save question only preceded another action.
            // Unless the operator cancelled, the matching dialog opens after the optional save and
            // this handler returns early.
            // The menu is then re-enabled by the finally blocks of MsgBoxLoadProject or
            // ExportProject_Closed, which always run once those dialogs close.
            if (e.State != null && e.DialogResult != DialogResult.Cancel)
            {
                switch((string)e.State)
                {
                    case "LOAD":
                        ShowLoadDialog();
                        break;
                    case "EXPORT":
                        ShowExportDialog();
                        break;
                }
                return;
            }
            // Plain save path with no follow-up action. The list icon and title are refreshed only
            // when something was actually saved.
            if (e.DialogResult == DialogResult.Yes)
            {
                ShowCurrentProject();
                GTPUMessageBox.Show(this,null, String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_DLG_PRJ_IS_SAVED"), _xmlLoadedProject.Title), String.Empty, MessageBoxIcon.Asterisk, MessageBoxButtons.OK);
            }
            Cursor.Current = Cursors.Default;
            MenuActive = true;
        }
        catch (Exception ex)
        {
            // The menu is unlocked again in the catch block as well, because this handler has no
            // finally block.
            Cursor.Current = Cursors.Default;
            MenuActive = true;
            ErrLog.ShowErrorMessage(this, ErrorCategory.Info, "ViewProjectManager.MsgBoxSaveProject", GRM.GetString("TXT_PM_ERR_SAVING"), ex);
        }
    }
    /// <summary>
    /// Eventhandler called when the save project as dialog is closed.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void _frmSaveProjectAs_Closed(object sender, EventArgs e)
    {
        try
        {
            Application.DoEvents();
            // Any result other than OK only disposes the form below, and no save is done.
            if (_frmSaveProjectAs.DialogResult == DialogResult.OK)
            {
                Cursor.Current = Cursors.WaitCursor;
                MenuActive = false;
                // An unchanged dialog on a valid project is a plain save into the existing folder.
                // Otherwise the project needs a new folder because it was renamed, or is written
                // out for the first time because it is not valid.
                if (_frmSaveProjectAs.DataChanged == false && _xmlLoadedProject.Valid == true)
                {
                    SaveProject();
                }
                else
                {
                    string strOldTitle = _xmlLoadedProject.Title;

                    XmlProjectFile p = _frmSaveProjectAs.ProjectFile;
                    ShowActionInfo(String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_ACTION_SAVE_PRJ"), p.Title));
                    // A folder is needed when the title returned by the form differs from the
                    // loaded project's title read just before, or when the project is not valid
                    // and may have no folder yet. Example: renaming "A" to "B" creates
                    // ProjectFolderPath/B and copies A's IMAGES folder into it.
                    if (p.Title != strOldTitle || _xmlLoadedProject.Valid == false)
                    {
                        string strFromPath = String.Format(CultureInfo.InvariantCulture, "{0}/{1}", _rapKernel.ProjectFolderPath, strOldTitle);
                        string strToPath = String.Format(CultureInfo.InvariantCulture, "{0}/{1}", _rapKernel.ProjectFolderPath, p.Title);
                        // The target must not exist. The form is shown again so the operator can
                        // pick another name. Returning here skips the disposal below, so that
                        // reopened form stays alive and its next close runs this handler again.
                        // ProjectFile wrote the refused title into the loaded project, which gets
                        // its own title back.
                        if (DirectoryExists(strToPath) == true)
                        {
                            _frmSaveProjectAs.ShowMe(this);
                            GTPUMessageBox.Show(this, null, String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_DLG_SAVEAS_PRJ_EXISTS"), p.Title), GRM.GetString("TXT_PM_MNU_SAVE_AS"), MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
                            _xmlLoadedProject.Title = strOldTitle;
                            return;
                        }
                        // CreateDirectory swallows some failures, so the folder is checked again
                        // and the operation stops with a message when it is still missing.
                        CreateProjectFolderStructure(strToPath);
                        if (DirectoryExists(strToPath) == false)
                        {
                            GTPUMessageBox.Show(this, null, String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_DLG_PRJ_FOLDER_NOT_CREATED"), p.Title), GRM.GetString("TXT_PM_MNU_SAVE_AS"), MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
                            return;
                        }

                        // Only IMAGES is copied from the old folder. SaveProject rewrites the
                        // .mtp, SYSPAR and the RAPID modules into the new folder itself.
                        if (_xmlLoadedProject.Valid == true)
                        {
                            CopyProjectDirectory(strFromPath, strToPath, "IMAGES");
                        }
                    }
                    // SaveProject writes the new title into the controller's project info, so the
                    // rescan that follows finds the new folder. ScanForProjects disposes the
                    // current _xmlLoadedProject and picks a freshly parsed object, which the
                    // success message then reads.
                    SaveProject();
                    ScanForProjects();
                    UpdateProject();
                }
                GTPUMessageBox.Show(this, null, String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_DLG_PRJ_IS_SAVED_AS"), _xmlLoadedProject.Title), String.Empty, MessageBoxIcon.Asterisk, MessageBoxButtons.OK);
            }
            _frmSaveProjectAs.Closed -= new EventHandler(_frmSaveProjectAs_Closed);
            _frmSaveProjectAs.Dispose();
            _frmSaveProjectAs = null;
        }
        catch (Exception ex)
        {
            // On failure the form is unhooked and disposed as well, so the next Save As starts
            // with a new form.
            if (_frmSaveProjectAs != null)
            {
                _frmSaveProjectAs.Closed -= new EventHandler(_frmSaveProjectAs_Closed);
                _frmSaveProjectAs.Dispose();
            }
            _frmSaveProjectAs = null;
            ErrLog.ShowErrorMessage(this, ErrorCategory.Info, "ViewProjectManager._frmSaveProjectAs_Closed", GRM.GetString("TXT_PM_ERR_SAVING"), ex);
        }
        finally
        {
            panInfo.Visible = false;
            Cursor.Current = Cursors.Default;
            MenuActive = true;
        }
    }
    /// <summary>
    /// Eventhandler called when on item in the project list is selected.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void lsvProjectList_ItemActivate(object sender, EventArgs e)
    {
        try
        {
            // A disabled Back item means MenuActive is off and an operation is running, so
            // selection changes made during that time are ignored.
            if (mnuBack.Enabled == false)
            {
                return;
            }
            // With no project row selected, the detail fields are cleared. The menu items are
            // changed only while the menu is active, so a running operation cannot re-enable them.
            if (lsvProjectList.SelectedItem == null || lsvProjectList.SelectedItem.Tag == null)
            {
                txtProjectDetails.Text = String.Empty;
                txtProjectVersion.Text = String.Empty;
                txtProjectDate.Text = String.Empty;
                if (MenuActive)
                {
                    mnuLoad.Enabled = false;
                    mnuLoad.Image = Properties.Resources.mnuLoad_Disabled;
                    mnuExport.Enabled = false;
                }
            }
            else
            {
                XmlProjectFile p = (XmlProjectFile)lsvProjectList.SelectedItem.Tag;
                txtProjectDetails.Text = p.Details;
                txtProjectVersion.Text = p.Version;
                txtProjectDate.Text = p.Date;
                if (MenuActive)
                {
                    // Export is offered only for a valid project. Load is offered only for a
                    // project that is not already loaded, compared by reference.
                    mnuExport.Enabled = p.Valid;
                    if (_xmlLoadedProject != p)
                    {
                        mnuLoad.Enabled = true;
                        mnuLoad.Image = Properties.Resources.mnuLoad;
                    }
                    else
                    {
                        mnuLoad.Enabled = false;
                        mnuLoad.Image = Properties.Resources.mnuLoad_Disabled;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ExceptionHandler.HandleException(this, "lsvProjectList_ItemActivate", ex);
        }
    }
    /// <summary>
    /// Eventhandler called when the import dialog is closed.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void ImportProject_Closed(object sender, EventArgs e)
    {
        // p and bUnlockMenu are read by the catch and finally blocks. bUnlockMenu turns false only
        // when the Pack and Go overwrite question takes over unlocking the menu.
        XmlProjectFile p = null;       
        bool bUnlockMenu = true;

        try
        {
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();
            // Removes any scratch file left behind before it is reused for the imported project.
            if (File.Exists(_strLocalProjectFile))
            {
                File.Delete(_strLocalProjectFile);
            }
            if (_gtpuImportProject.DialogResult == DialogResult.OK)
            {
                // Importing from HOME is refused whether the dialog returns the path with or
                // without the "ctrl:" prefix; both checks ignore case. Example: with HOME
                // "X/HOME", both "ctrl:X/HOME/p.mtp" and "X/HOME/p.mtp" reopen the dialog.
                // Returning here comes before the menu is locked.
                if (_gtpuImportProject.FileName.StartsWith(String.Format(CultureInfo.InvariantCulture, "ctrl:{0}", _strPathHome), StringComparison.OrdinalIgnoreCase) || _gtpuImportProject.FileName.StartsWith(_strPathHome, StringComparison.OrdinalIgnoreCase))
                {
                    ShowImportDialog();
                    GTPUMessageBox.Show(this, null, GRM.GetString("TXT_PM_DLG_IMPORT_NOT_USE_HOME_DIR"), GRM.GetString("TXT_PM_DLG_TITLE_IMPORT"), MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
                    return;
                }
                // A file name the controller cannot find reopens the dialog. The name is kept in s
                // because ShowImportDialog clears FileName.
                if (_dravevioCtrl.RemoteFileExists(_gtpuImportProject.FileName) == false)
                {
                    string s = _gtpuImportProject.FileName;
                    ShowImportDialog();

                    GTPUMessageBox.Show(this, null, String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_DLG_IMPORT_DEVICE_NOK"), s), GRM.GetString("TXT_PM_DLG_TITLE_IMPORT"), MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
                    return;
                }
                // From here on the menu stays locked until the finally block or, for Pack and Go,
                // the overwrite callback unlocks it.
                MenuActive = false;

                string strExt = Path.GetExtension(_gtpuImportProject.FileName);
                // Only a ".mtp" extension, in any letter case, is accepted. A file with no
                // extension is also refused.
                if (String.IsNullOrEmpty(strExt) || strExt.Equals(".MTP", StringComparison.OrdinalIgnoreCase) == false)
                {
                    ShowImportDialog();
                    GTPUMessageBox.Show(this, null, GRM.GetString("TXT_PM_DLG_IMPORT_SEL_VALID_MTP"), GRM.GetString("TXT_PM_DLG_TITLE_IMPORT"), MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
                    return;
                }
                ShowActionInfo(GRM.GetString("TXT_PM_ACTION_COPY_MTP"));
                _dravevioCtrl.CopyFileFromController(_gtpuImportProject.FileName, _strLocalProjectFile);

                // The project file is parsed from the local copy, because the selected file may
                // sit on a device the parser cannot read directly.
                p = new XmlProjectFile(_strLocalProjectFile);
                // Title and the optional PackAndGo name are later joined into controller paths, so
                // each must be a single plain name. Example: a title of "../x" or "a/b" refuses
                // the import before any folder is created. An empty PackAndGo is allowed.
                if (IsPlainName(p.Title) == false || (String.IsNullOrEmpty(p.PackAndGo) == false && IsPlainName(p.PackAndGo) == false))
                {
                    ShowImportDialog();
                    GTPUMessageBox.Show(this, null, GRM.GetString("TXT_PM_DLG_IMPORT_SEL_VALID_MTP"), GRM.GetString("TXT_PM_DLG_TITLE_IMPORT"), MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
                    return;
                }
                string strFolder = String.Format(CultureInfo.InvariantCulture, "{0}/{1}", _rapKernel.ProjectFolderPath, p.Title);
                // An existing project with the same title is never overwritten. Only the message
                // is shown, and the dialog is not reopened.
                if (DirectoryExists(strFolder) == true)
                {
                    GTPUMessageBox.Show(this, null, String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_DLG_IMPORT_PRJ_EXISTS_ON_CTRL"), p.Title), GRM.GetString("TXT_PM_DLG_TITLE_IMPORT"), MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
                    return;
                }
                CreateProjectFolderStructure(strFolder);
                if (DirectoryExists(strFolder) == false)
                {
                    GTPUMessageBox.Show(this, null, String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_DLG_PRJ_FOLDER_NOT_CREATED"), p.Title), GRM.GetString("TXT_PM_DLG_TITLE_IMPORT"), MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
                    return;
                }
                // The .mtp file and the RAPID, SYSPAR and IMAGES folders are all taken from the
                // folder that holds the selected file. The .mtp is renamed to <title>.mtp, so
                // ScanForProjects finds it as <folder>/<title>.mtp.
                string strSourcePath = Path.GetDirectoryName(_gtpuImportProject.FileName);
                CopyProjectFile(_gtpuImportProject.FileName, String.Format(CultureInfo.InvariantCulture,"{0}/{1}.mtp", strFolder, p.Title));
                CopyProjectDirectory(strSourcePath, strFolder, "RAPID");
                CopyProjectDirectory(strSourcePath, strFolder, "SYSPAR");
                CopyProjectDirectory(strSourcePath, strFolder, "IMAGES");
                // The Pack and Go file is copied only on the pendant platform and only when the
                // project names one. It goes to the fixed controller path, and its parent folders
                // are created if missing.
                if (((Environment.OSVersion.Platform == PlatformID.WinCE) && (!String.IsNullOrEmpty(p.PackAndGo))))
                {
                    ShowActionInfo(GRM.GetString("TXT_PM_ACTION_PACK_AND_GO"));
                    if (DirectoryExists("/hd0a/MTPP") == false)
                    {
                        CreateDirectory("/hd0a/MTPP");
                    }
                    if (DirectoryExists(CtrlPackAndGoPath) == false)
                    {
                        CreateDirectory(CtrlPackAndGoPath);
                    }
                    // The folder is checked again because CreateDirectory may fail without
                    // throwing.
                    if (DirectoryExists(CtrlPackAndGoPath))
                    {
                        string s = String.Format(CultureInfo.InvariantCulture, "{0}/{1}", CtrlPackAndGoPath, p.PackAndGo);
                        string t = String.Format(CultureInfo.InvariantCulture, "{0}/PackAndGo/{1}", strSourcePath, p.PackAndGo);
                        // When a file of the same name already exists, the operator decides
                        // whether to overwrite it. The source path travels in p.Tag and p itself
                        // is the message-box state. Returning skips the rescan here, because
                        // MsgBoxOverridePackAndGo rescans and unlocks the menu.
                        if (_dravevioCtrl.RemoteFileExists(s) == true)
                        {
                            p.Tag = t;
                            bUnlockMenu = false;
                            GTPUMessageBox.Show(this, new MessageBoxEventHandler(MsgBoxOverridePackAndGo), String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_DLG_OVERWRITE_PACK_AND_GO"), p.PackAndGo), GRM.GetString("TXT_PM_DLG_TITLE_IMPORT"), MessageBoxIcon.Question, MessageBoxButtons.YesNo, p);
                            return;
                        }
                        CopyProjectFile(t, s);
                    }
                    else
                    {
                        GTPUMessageBox.Show(this, null, GRM.GetString("TXT_PM_DLG_DIR_PACKANDGO_NOT_CREATED"), GRM.GetString("TXT_PM_DLG_TITLE_IMPORT"), MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
                    }
                }
                ScanForProjects();
                UpdateProject();
                GTPUMessageBox.Show(this, null, String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_DLG_PRJ_IS_IMPORTED"), p.Title), String.Empty, MessageBoxIcon.Asterisk, MessageBoxButtons.OK);
            }
        }
        catch (Exception ex)
        {
            // After a failure the project panel is refreshed and the error names either the parsed
            // title or, if parsing never happened, the file name without extension. Folders
            // already created for the project stay in place.
            UpdateProject();
            string s = (p != null) ? p.Title : Path.GetFileNameWithoutExtension(_gtpuImportProject.FileName);
            ErrLog.ShowErrorMessage(this, ErrorCategory.General, "ViewProjectManager.ImportProject_Closed", String.Format(CultureInfo.InvariantCulture,GRM.GetString("TXT_PM_ERR_IMPORT"),s), ex);
            MenuActive = true;
        }
        finally
        {
            Cursor.Current = Cursors.Default;
            panInfo.Visible = false;
            // The scratch file is always removed, even after an early return or an exception.
            if (File.Exists(_strLocalProjectFile))
            {
                File.Delete(_strLocalProjectFile);
            }
            if (bUnlockMenu == true)
            {
                MenuActive = true;
            }
        }
    }
    /// <summary>
    /// Eventhandler called when the override messagebox is closed.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void MsgBoxOverridePackAndGo(object sender, MessageBoxEventArgs e)
    {
        try
        {
            Application.DoEvents();
            // p is read before the result check because the success message at the end uses it for
            // both answers. No still rescans, and only skips the copy.
            XmlProjectFile p = (XmlProjectFile)e.State;
            if (e.DialogResult == DialogResult.Yes && e.State != null)
            {
                Cursor.Current = Cursors.WaitCursor;
                ShowActionInfo(GRM.GetString("TXT_PM_ACTION_PACK_AND_GO"));
                string s = String.Format(CultureInfo.InvariantCulture, "{0}/{1}", CtrlPackAndGoPath, p.PackAndGo);
                // The existing file is deleted first so the copy does not collide with it. The
                // source is the path stored in p.Tag by ImportProject_Closed.
                _dravevioCtrl.DeleteRemoteFile(s);
                CopyProjectFile((string)p.Tag, s);
            }
            ScanForProjects();
            UpdateProject();
            GTPUMessageBox.Show(this, null, String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_DLG_PRJ_IS_IMPORTED"), p.Title), String.Empty, MessageBoxIcon.Asterisk, MessageBoxButtons.OK);
        }
        catch (Exception ex)
        {
            ErrLog.ShowErrorMessage(this, ErrorCategory.General, "ViewProjectManager.MsgBoxOverridePackAndGo", GRM.GetString("TXT_PM_ERR_COPY_PACKANDGO"), ex);
        }
        finally
        {
            panInfo.Visible = false;
            Cursor.Current = Cursors.Default;
            MenuActive = true;
        }
    }
    /// <summary>
    /// Eventhandler called when the export dialog is closed.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void ExportProject_Closed(object sender, EventArgs e)
    {
        XmlProjectFile p = null;
        try
        {
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();
            if (_gtpuExportProject.DialogResult == DialogResult.OK)
            {
                // Exporting into HOME is refused and the browser reopens. Only the plain prefix is
                // compared here.
                if (_gtpuExportProject.SelectedPath.StartsWith(_strPathHome, StringComparison.OrdinalIgnoreCase))
                {
                    ShowExportDialog();
                    GTPUMessageBox.Show(this, null, GRM.GetString("TXT_PM_DLG_EXPORT_NOT_USE_HOME_DIR"), GRM.GetString("TXT_PM_DLG_TITLE_EXPORT"), MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
                    return;
                }
                // The chosen folder must exist on the device; otherwise the browser reopens with a
                // message naming the path.
                if (DirectoryExists(_gtpuExportProject.SelectedPath) == false)
                {
                    string s = _gtpuExportProject.SelectedPath;
                    ShowExportDialog();
                    GTPUMessageBox.Show(this, null, String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_DLG_EXPORT_DEVICE_NOK"), s), GRM.GetString("TXT_PM_DLG_TITLE_EXPORT"), MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
                    return;
                }
                MenuActive = false;
                ShowActionInfo(GRM.GetString("TXT_PM_ACTION_EXPORT_PRJ"));
                // The selected row is read at close time. mnuExport_Click only opens the browser
                // when a row with a project is selected.
                p = (XmlProjectFile)lsvProjectList.SelectedItem.Tag;
                string strSourcePath = String.Format(CultureInfo.InvariantCulture, "{0}/{1}", _rapKernel.ProjectFolderPath, p.Title);
                string destPath = String.Format(CultureInfo.InvariantCulture, "{0}/{1}", _gtpuExportProject.SelectedPath, p.Title);
                // Export creates <chosen folder>/<title> and refuses when it already exists, so an
                // earlier export is never merged or overwritten.
                if (DirectoryExists(destPath))
                {
                    ShowExportDialog();
                    GTPUMessageBox.Show(this, null, GRM.GetString("TXT_PM_DLG_EXPORT_PRJ_EXISTS_ON_DEVICE"), GRM.GetString("TXT_PM_DLG_TITLE_EXPORT"), MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
                    return;
                }
                CreateDirectory(destPath);
                // Copies <title>.mtp and the three subfolders, giving the same layout that
                // ImportProject_Closed expects when reading the export back.
                CopyProjectFile(strSourcePath, destPath, String.Format(CultureInfo.InvariantCulture,"{0}.mtp",p.Title));
                CopyProjectDirectory(strSourcePath, destPath, "RAPID");
                CopyProjectDirectory(strSourcePath, destPath, "SYSPAR");
                CopyProjectDirectory(strSourcePath, destPath, "IMAGES");
                // On the pendant, a named Pack and Go file is copied from the controller path into
                // a PackAndGo subfolder, where the import looks for it. A missing file only
                // produces a warning, and the export still reports success.
                if (((Environment.OSVersion.Platform == PlatformID.WinCE) && (String.IsNullOrEmpty(p.PackAndGo) == false)))
                {
                    ShowActionInfo(GRM.GetString("TXT_PM_ACTION_PACK_AND_GO"));
                    string s = String.Format(CultureInfo.InvariantCulture, "{0}/PackAndGo", destPath);
                    CreateDirectory(s);
                    if (DirectoryExists(s) && _dravevioCtrl.RemoteFileExists(String.Format(CultureInfo.InvariantCulture, "{0}/{1}", CtrlPackAndGoPath, p.PackAndGo)))
                    {
                        CopyProjectFile(CtrlPackAndGoPath,s, p.PackAndGo);
                    }
                    else
                    {
                        GTPUMessageBox.Show(this, null, String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_DLG_EXPORT_PACKANDGO_NOT_EXISTS"), p.PackAndGo), GRM.GetString("TXT_PM_DLG_TITLE_EXPORT"), MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
                    }
                }
                GTPUMessageBox.Show(this, null, String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_DLG_PRJ_IS_EXPORTED"), p.Title), GRM.GetString("TXT_PM_DLG_TITLE_EXPORT"), MessageBoxIcon.Asterisk, MessageBoxButtons.OK);
            }
        }
        catch (Exception ex)
        {
            // Names the project in the error if the failure happened after the selected project
            // was read.
            string s = p != null ? p.Title : String.Empty;
            ErrLog.ShowErrorMessage(this, ErrorCategory.General, "ViewProjectManager.ExportProject_Closed", String.Format(CultureInfo.InvariantCulture,GRM.GetString("TXT_PM_ERR_EXPORT"), s), ex);
        }
        finally
        {
            Cursor.Current = Cursors.Default;
            panInfo.Visible = false;
            MenuActive = true;
        }
    }

    /// <summary>
    /// Checks if any program is started, if there is a program running returns false.
    /// </summary>
    /// <returns></returns>
    private bool CheckProgramStop()
    {
        // Every action that changes programs or project files goes through this check first. Only
        // the Running state blocks; any other execution state lets the action proceed.
        if (_rapKernel.Controller.CtrlRapidExecStatus == ExecutionStatus.Running)
        {
            GTPUMessageBox.Show(this, null, GRM.GetString("TXT_PM_DLG_PROG_STOP"));
            return false;
        }
        return true;
    }
    /// <summary>
    /// Retrieves available directory on the control that can be used to load and save projects.
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private string GetStorageDevice(string path)
    {
        string storageDevice;
        try
        {
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                StorageDeviceCollection storageDevices = _dravevioCtrl.Ctrl.FileSystem.StorageDevices;
                try
                {
                    // An empty path skips the first loop, so ShowImportDialog always gets the
                    // preferred device rather than a remembered path.
                    if (!string.IsNullOrEmpty(path))
                    {
                        foreach (StorageDevice device in storageDevices)
                        {
                            if (path.StartsWith(device.Name, StringComparison.OrdinalIgnoreCase))
                            {
                                storageDevice = path;
                                return storageDevice;
                            }
                        }
                    }
                    foreach (StorageDevice device in storageDevices)
                    {
                        if (device.Name.StartsWith("/USB", StringComparison.OrdinalIgnoreCase))
                        {
                            storageDevice = device.Name;
                            return storageDevice;
                        }
                    }
                    foreach (StorageDevice device in storageDevices)
                    {
                        if (device.Name.StartsWith("/bd", StringComparison.OrdinalIgnoreCase))
                        {
                            storageDevice = device.Name;
                            return storageDevice;
                        }
                    }
                    storageDevice = "/hd0a/";
                    return storageDevice;
                }
                finally
                {
                    // The device collection is cleared on every return path of this branch.
                    storageDevices.Clear();
                }
            }
            // Walks up from the system path until a folder ending in "ROBOTSTUDIO" is reached,
            // ignoring case. Example: "C:\A\ROBOTSTUDIO\B\C" becomes "C:\A\ROBOTSTUDIO" and then
            // "C:/A/ROBOTSTUDIO". If no ancestor matches, GetDirectoryName eventually returns null
            // and the user's Personal folder is used.
            string s = _dravevioCtrl.GetEnvironmentPath(EnvironmentPath.System);

            // Strip away unneccessary path elements
            while (s != null && !s.EndsWith("ROBOTSTUDIO", StringComparison.OrdinalIgnoreCase))
            {
                s = Path.GetDirectoryName(s);
            }

            if (s == null || s.Length < 3)
            {
                storageDevice = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                return storageDevice;
            }

            if (!string.IsNullOrEmpty(s) && s.Length > 3)
            {
                storageDevice = s.Replace("\\", "/");
                return storageDevice;
            }
        }
        catch (Exception ex)
        {
            ExceptionHandler.HandleException(this, "GetStorageDevice", ex);
        }
        // Reached after a handled exception, so the dialogs then open with an empty start
        // location.
        return string.Empty;
    }
    /// <summary>
    /// Activate and deactivate the menu buttons
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private bool MenuActive
    {
        get { return _bMenuActive; }
        set 
        {
            try
            {
                _bMenuActive = value;
                if (value)
                {
                    ActivateMenuButton();
                }
                else
                {
                    DeactivateMenuButton();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "MenuActive.set", ex);
            }
        }
    }
    /// <summary>
    /// Activate the menu buttons
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void ActivateMenuButton()
    {
        try
        {
            mnuExchange.Enabled = true;
            mnuExchange.Image = Properties.Resources.usb_stick;
            mnuBack.Enabled = true;
            mnuBack.Image = Properties.Resources.Arrow_Back_Down;

            if (lsvProjectList.SelectedItem != null && lsvProjectList.SelectedItem.Tag != null)
            {
                XmlProjectFile xmlProject = (XmlProjectFile)lsvProjectList.SelectedItem.Tag;
                mnuExport.Enabled = xmlProject.Valid;
                if (_xmlLoadedProject != xmlProject)
                {
                    mnuLoad.Enabled = true;
                    mnuLoad.Image = Properties.Resources.mnuLoad;
                }
                else
                {
                    mnuLoad.Enabled = false;
                    mnuLoad.Image = Properties.Resources.mnuLoad_Disabled;
                }
            }
            else
            {
                mnuLoad.Enabled = false;
                mnuLoad.Image = Properties.Resources.mnuLoad_Disabled;
            }

            if (_xmlLoadedProject != null)
            {
                mnuUnload.Image = Properties.Resources.mnuErase;
                mnuUnload.Enabled = true;
                mnuSave.Image = Properties.Resources.mnuSave;
                mnuSave.Enabled = true;
            }
            else
            {
                mnuUnload.Image = Properties.Resources.mnuErase_Disabled;
                mnuUnload.Enabled = false;
                mnuSave.Image = Properties.Resources.mnuSave_Disabled;
                mnuSave.Enabled = false;
            }
        }
        catch (Exception ex)
        {
            ExceptionHandler.HandleException(this, "ActivateMenuButton", ex);
        }
    }
    /// <summary>
    /// Deactivate the menu buttons
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void DeactivateMenuButton()
    {
        // The images are cleared along with Enabled so the bar visibly greys out. DoEvents
        // repaints it before the long work that follows on the same thread.
        try
        {
            mnuLoad.Enabled = false;
            mnuLoad.Image = null;
            mnuSave.Enabled = false;
            mnuSave.Image = null;
            mnuUnload.Enabled = false;
            mnuUnload.Image = null;
            mnuExchange.Enabled = false;
            mnuExchange.Image = null;
            mnuBack.Enabled = false;
            mnuBack.Image = null;
            Application.DoEvents();
        }
        catch (Exception ex)
        {
            ExceptionHandler.HandleException(this, "DeactivateMenuButton", ex);
        }
    }
    /// <summary>
    /// Clear all projects from the list and dispose the associated data objects.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void ClearProjectList()
    {
        try
        {
            // Each project object is disposed and its Tag cleared before the items are removed. A
            // Tag that is not an XmlProjectFile is only cleared.
            for (int i = 0;i < lsvProjectList.Items.Count; i++)
            {
                if ( lsvProjectList.Items[i] != null && lsvProjectList.Items[i].Tag != null)
                {
                    XmlProjectFile p = lsvProjectList.Items[i].Tag as XmlProjectFile;
                    if (p != null)
                    {
                        p.Dispose();
                    }
                    lsvProjectList.Items[i].Tag = null;
                }
            }
            lsvProjectList.Items.Clear();
        }
        catch (Exception ex)
        {
            ExceptionHandler.HandleException(this, "ClearProjectList", ex);
        }
    }
    /// <summary>
    /// Sync the project data and update the project panel.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void UpdateProject()
    {
        // Pulls the controller's project info into the loaded project, or detects an unlisted
        // program when none is loaded, and then redraws the list marks, title and menu.
        try
        {
            UpdateProjectFile();
            ShowCurrentProject();
        }
        catch (Exception ex)
        {
            ExceptionHandler.HandleException(this, "UpdateProject", ex);
        }
    }
    /// <summary>
    /// Scan the controller for available projects.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void ScanForProjects()
    {
        try
        {
            // The controller's current title is read before the list is cleared; a folder whose
            // name matches it, ignoring case, becomes the loaded project again.
            string strLoadedProject = _rapKernel.CurrentProject.Title;

            ClearProjectList();
            if (_xmlLoadedProject != null)
            {
                // The old loaded object is disposed and dropped. Callers must not keep a reference
                // to it across a rescan, because a new object replaces it below.
                _xmlLoadedProject.Dispose();
            }
            _xmlLoadedProject = null;

            DRAVEVIO.Robotics.Controllers.FileSystemDomain.FileSystem fileSystem = _dravevioCtrl.Ctrl.FileSystem;
            // Only subfolders count, and only those holding a file named after the folder.
            // Example: folder "Cell1" is listed only if "Cell1/Cell1.mtp" exists; a folder without
            // it is skipped silently.
            ControllerFileSystemInfo[] dirInfo = fileSystem.GetFilesAndDirectories(String.Format(CultureInfo.InvariantCulture, "{0}/*", _rapKernel.ProjectFolderPath));
            foreach (ControllerFileSystemInfo file in dirInfo)
            {
                ControllerDirectoryInfo dir = file as ControllerDirectoryInfo;
                if (dir != null && dir.Name != "." && dir.Name != "..")
                {
                    var path = String.Format(CultureInfo.InvariantCulture, "{0}/{1}/{2}.mtp", _rapKernel.ProjectFolderPath, dir.Name, dir.Name);
                    if (_dravevioCtrl.RemoteFileExists(path))
                    {
                        // Each project file is parsed from the shared scratch file, which is
                        // deleted right after parsing so the next folder can reuse it.
                        _dravevioCtrl.CopyFileFromController(path, _strLocalProjectFile);
                        XmlProjectFile xmlProject = new XmlProjectFile(_strLocalProjectFile);
                        if (File.Exists(_strLocalProjectFile))
                        {
                            File.Delete(_strLocalProjectFile);
                        }

                        // A title that differs from its folder name is replaced, in memory only,
                        // by the folder name after a warning. The file on the controller keeps the
                        // old title until the project is saved.
                        if (xmlProject.Title.Equals(dir.Name, StringComparison.OrdinalIgnoreCase) == false)
                        {
                            GTPUMessageBox.Show(this, null, String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_DLG_PRJ_TITLE_EXCHANGED"), xmlProject.Title, dir.Name, dir.Name));
                            xmlProject.Title = dir.Name;
                        }                               
                        DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem item = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem(dir.Name);
                        item.Tag = xmlProject;
                        item.ImageIndex = 0;
                        lsvProjectList.Items.Add(item);
                        if (strLoadedProject.Equals(dir.Name, StringComparison.OrdinalIgnoreCase))
                        {
                            _xmlLoadedProject = xmlProject;
                        }                           
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ErrLog.ShowErrorMessage(this, ErrorCategory.General, "ViewProjectManager.ScanForProjects", GRM.GetString("TXT_PM_ERR_READ_PRJ_FILES"), ex);
        }
        finally
        {
            // Sorting and deleting the scratch file happen even when the scan stopped partway, so
            // the list shows whatever was read up to the error.
            lsvProjectList.Sort();
            if (File.Exists(_strLocalProjectFile))
            {
                File.Delete(_strLocalProjectFile);
            }
        }
    }
    /// <summary>
    /// Check if any project is loaded, otherwise checks if a rapid program is loaded.
    /// </summary>
    private void CheckProjectInfo()
    {
        try
        {
            // Runs only when no list item matched the controller's project. Without project info,
            // any non-system module in any task sets _bUnknownProjectLoaded, which later switches
            // the load question to its warning text. The search stops after the first task with
            // such a module, and each module handle is disposed as it is checked.
            if (_rapKernel.CurrentProject.Equals(ProjectInfo.Empty) == true || string.IsNullOrEmpty(_rapKernel.CurrentProject.Title) == true)
            {
                _bUnknownProjectLoaded = false;
                foreach (RapidTask task in _rapKernel.RapidTasks)
                {
                    var aModule = task.RobotTask.GetModules();
                    for (int i = 0; i < aModule.Length; i++)
                    {
                        if (aModule[i].ModuleType != ModuleType.SysModule)
                        {
                            _bUnknownProjectLoaded = true;
                        }
                        aModule[i].Dispose();
                        aModule[i] = null;
                    }
                    if (_bUnknownProjectLoaded)
                    {
                        break;
                    }
                }
                if (_bUnknownProjectLoaded)
                {
                    GTPUMessageBox.Show(this, null, GRM.GetString("TXT_PM_ERR_PROG_FOUND_BUT_NO_PRJ"), string.Empty, MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
                }
            }
            else
            {
                // The controller names a project but no folder matched it, so a row labeled with
                // the unknown-project text is built from the controller's project info and tasks.
                // It gets the loaded icon and becomes _xmlLoadedProject.
                DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem item = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem(string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_UNKNOWN_PRJ"), _rapKernel.CurrentProject.Title));
                item.Tag = new XmlProjectFile(_rapKernel.CurrentProject, _rapKernel.RapidTasks);
                item.ImageIndex = 1;
                lsvProjectList.Items.Add(item);
                _xmlLoadedProject = (XmlProjectFile)item.Tag;
                lsvProjectList.Sort();                
            }
        }
        catch (Exception ex)
        {
            ExceptionHandler.ReThrowException(this, "CheckProjectInfo", ex);
            throw;
        }
    }
    /// <summary>
    /// Updates the loaded project with the project data and rapid module information.
    /// </summary>
    private void UpdateProjectFile()
    {
        try
        {
            // With a loaded project, the controller's values flow into the project object. Without
            // one, CheckProjectInfo looks for a project or program the list does not show.
            if (_xmlLoadedProject != null)
            {
                // Only update the project info if it is changed local.
                if (_xmlLoadedProject.Valid == false)
                {
                    return;
                }
                ProjectInfo projectInfo = _rapKernel.CurrentProject;
                // A field is copied only when the controller value is non-empty and different, so
                // an empty controller field never blanks the project's value.
                if (projectInfo.Equals(ProjectInfo.Empty) == false)
                {
                    if (!string.IsNullOrEmpty(projectInfo.Details) && _xmlLoadedProject.Details != projectInfo.Details)
                    {
                        _xmlLoadedProject.Details = projectInfo.Details;
                    }
                    if (!string.IsNullOrEmpty(projectInfo.Version) && _xmlLoadedProject.Version != projectInfo.Version )
                    {
                        _xmlLoadedProject.Version = projectInfo.Version;
                    }
                    if (!string.IsNullOrEmpty(projectInfo.Date) && _xmlLoadedProject.Date != projectInfo.Date)
                    {
                        _xmlLoadedProject.Date = projectInfo.Date;
                    }
                    // For each task entry the project lists, its program name is taken from the
                    // controller when the controller reports one.
                    for (int i = 0; i < _xmlLoadedProject.RapidModules.Count; i++)
                    {
                        string strModuleName = _dravevioCtrl.GetProgramName(_xmlLoadedProject.RapidModules[i].TaskName);
                        if (!string.IsNullOrEmpty(strModuleName) && _xmlLoadedProject.RapidModules[i].ProgramName != strModuleName )
                        {
                            _xmlLoadedProject.RapidModules[i].ProgramName = strModuleName;
                        }
                    }
                }
            }
            else
            {
                CheckProjectInfo();
            }
        }
        catch (Exception ex)
        {
            ExceptionHandler.ReThrowException(this, "UpdateProjectFile", ex);
            throw;
        }
    }
    /// <summary>
    /// Writes the loaded project data to the project info on the controller.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void UpdateProjectInfo()
    {
        try
        {
            // The reverse of UpdateProjectFile. The project's title, details, version and date are
            // written into the controller's project variable, keeping its variable path, and the
            // kernel's cached copy is replaced. Nothing is written when the controller has no
            // project info or when the values already match.
            if (_xmlLoadedProject != null)
            {
                if (_rapKernel.CurrentProject.Equals(ProjectInfo.Empty) == false && _xmlLoadedProject.IsProjectInfoEqual(_rapKernel.CurrentProject)== false)
                {
                    ProjectInfo projectInfo = new ProjectInfo(_rapKernel.CurrentProject.VariablePath, _xmlLoadedProject.Title, _xmlLoadedProject.Details, _xmlLoadedProject.Version, _xmlLoadedProject.Date);
                    _dravevioCtrl.WriteRapidUserDefValue(projectInfo.ToString(), _rapKernel.CurrentProject.VariablePath);
                    _rapKernel.CurrentProject = projectInfo;
                }
            }
        }
        catch (Exception ex)
        {
            ErrLog.ShowErrorMessage(this, ErrorCategory.Info, "ViewProjectManager.SaveProject", GRM.GetString("TXT_PM_DLG_PRJ_INFO_NOT_UPDATED"), ex);
        }
    }
    /// <summary>
    /// Checks the loaded project in the listview and activates the menu buttons.
    /// </summary>
    private void ShowCurrentProject()
    {
        try
        {
            // A missing loaded project, or one with no title, resets the form title to "undefined"
            // and clears the detail fields.
            if (_xmlLoadedProject == null || String.IsNullOrEmpty(_xmlLoadedProject.Title))
            {
                Text = String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_FORM_TITLE"), GRM.GetString("TXT_PM_PRJ_UNDEFINED"));
                txtProjectDetails.Text = String.Empty;
                txtProjectVersion.Text = String.Empty;
                txtProjectDate.Text = String.Empty;
            }
            else
            {
                Text = String.Format(CultureInfo.InvariantCulture,GRM.GetString("TXT_PM_FORM_TITLE"), _xmlLoadedProject.Title);
            }
            // Clears the selection first. The loop then selects and marks with icon 1 the row
            // whose title equals the loaded project's title, ignoring case, and leaves icon 0 on
            // all others.
            lsvProjectList.SelectedIndex = -1;

            for (int i = 0; i < lsvProjectList.Items.Count; i++)
            {
                if (lsvProjectList.Items[i] != null)
                {
                    lsvProjectList.Items[i].ImageIndex = 0;
                    if (lsvProjectList.Items[i].Tag != null && _xmlLoadedProject != null)
                    {
                        XmlProjectFile xmlProject = (XmlProjectFile)lsvProjectList.Items[i].Tag;
                        if (String.IsNullOrEmpty(xmlProject.Title) == false && xmlProject.Title.Equals(_xmlLoadedProject.Title, StringComparison.OrdinalIgnoreCase))
                        {
                            lsvProjectList.Items[i].ImageIndex = 1;
                            lsvProjectList.SelectedIndex = i;
                            txtProjectDetails.Text = xmlProject.Details;
                            txtProjectVersion.Text = xmlProject.Version;
                            txtProjectDate.Text = xmlProject.Date;
                        }
                    }
                }
            }
            lsvProjectList.Invalidate();

            if (MenuActive)
            {
                if (_xmlLoadedProject != null)
                {
                    mnuUnload.Image = Properties.Resources.mnuErase;
                    mnuUnload.Enabled = true;
                    mnuSave.Image = Properties.Resources.mnuSave;
                    mnuSave.Enabled = true;
                    // Save Project follows the Valid flag, while the parent Save item stays
                    // enabled so Save As remains reachable for a project that is not valid.
                    mnuSaveProject.Enabled = _xmlLoadedProject.Valid;
                }
                else
                {
                    mnuUnload.Image = Properties.Resources.mnuErase_Disabled;
                    mnuUnload.Enabled = false;
                    mnuSave.Image = Properties.Resources.mnuSave_Disabled;
                    mnuSave.Enabled = false;
                }
            }
        }
        catch (Exception ex)
        {
            ExceptionHandler.ReThrowException(this, "ShowCurrentProject", ex);
            throw;
        }
    }
    /// <summary>
    /// Displays the load dialog.
    /// </summary>
    private void ShowLoadDialog()
    {
        try
        {
            // Requires a selected project row; both callers check this before calling. The
            // unknown-program flag set by CheckProjectInfo only picks the warning text. Either
            // answer reaches MsgBoxLoadProject.
            XmlProjectFile p = (XmlProjectFile)lsvProjectList.SelectedItem.Tag;
            if (_bUnknownProjectLoaded)
            {
                GTPUMessageBox.Show(this, new MessageBoxEventHandler(MsgBoxLoadProject), String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_DLG_LOAD_PRJ_BUT_MODULE_FOUND"), p.Title), GRM.GetString("TXT_PM_TITLE_LOAD"), MessageBoxIcon.Question, MessageBoxButtons.YesNo);
            }
            else
            {
                GTPUMessageBox.Show(this, new MessageBoxEventHandler(MsgBoxLoadProject), String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_DLG_LOAD_PRJ"), p.Title), GRM.GetString("TXT_PM_TITLE_LOAD"), MessageBoxIcon.Question, MessageBoxButtons.YesNo);
            }
        }
        catch (Exception ex)
        {
            ExceptionHandler.ReThrowException(this, "ShowLoadDialog", ex);
            throw;
        }
    }
    /// <summary>
    /// Displays the save dialog.
    /// </summary>
    private void ShowSaveDialog(string action)
    {
        try
        {
            if (_xmlLoadedProject != null)
            {
                // The action string travels as the message-box state, and MsgBoxSaveProject reads
                // it to decide whether to continue with loading or exporting.
                GTPUMessageBox.Show(this, new MessageBoxEventHandler(MsgBoxSaveProject), String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_DLG_SAVE_PRJ"), _xmlLoadedProject.Title), GRM.GetString("TXT_PM_DLG_TITLE_SAVE"), MessageBoxIcon.Question, MessageBoxButtons.YesNoCancel, action);
            }
        }
        catch (Exception ex)
        {
            ExceptionHandler.ReThrowException(this, "ShowSaveDialog", ex);
            throw;
        }
    }
    /// <summary>
    /// Displays the export dialog.
    /// </summary>
    private void ShowExportDialog()
    {
        try
        {
            Cursor.Current = Cursors.Default;
            // Passing the previous SelectedPath keeps the last export folder when it is still on a
            // known device.
            _gtpuExportProject.SelectedPath = GetStorageDevice(_gtpuExportProject.SelectedPath);
            _gtpuExportProject.ShowMe(this);
        }
        catch(Exception ex)
        {
            ExceptionHandler.ReThrowException(this, "ShowExportDialog", ex);
            throw;
        }
    }
    /// <summary>
    /// Displays the import dialog.
    /// </summary>
    private void ShowImportDialog()
    {
        try
        {
            Cursor.Current = Cursors.Default;
            _gtpuImportProject.InitialDirectory = GetStorageDevice(String.Empty);
            // FileName is cleared so ImportProject_Closed never sees the previous choice. Callers
            // that need the old name copy it first.
            _gtpuImportProject.FileName = string.Empty;
            _gtpuImportProject.ShowMe(this);
        }
        catch (Exception ex)
        {
            ExceptionHandler.ReThrowException(this, "ShowExportDialog", ex);
            throw;
        }
    }

    /// <summary>
    /// Accepts a single path segment only. Example: "Cell1" passes; "", "  ", ".", "..", "a/b",
    /// "a\b" and "c:x" fail. The separator check runs on the untrimmed name, while the dot checks
    /// run on the trimmed one.
    /// </summary>
    private static bool IsPlainName(string name)
    {
        if (String.IsNullOrEmpty(name))
        {
            return false;
        }
        string trimmed = name.Trim();
        return trimmed.Length > 0 && trimmed != "." && trimmed != ".." && name.IndexOfAny(new char[] { '/', '\\', ':' }) < 0;
    }

    /// <summary>
    /// Shows the blue progress panel and forces a repaint, since the work that follows blocks the
    /// UI thread. Callers hide panInfo in their finally blocks.
    /// </summary>
    private void ShowActionInfo(string text)
    {
        lblInfoText.Text = text;
        lblInfoText.Refresh();
        panInfo.Visible = true;
        Application.DoEvents();
    }
    /// <summary>
    /// Stops execution, clears the kernel's project, and then for each task deletes its program and
    /// every module the loaded project lists for that task. It also clears _xmlLoadedProject and
    /// redraws the list. ProgramStop is repeated before each deletion because a deletion fails
    /// while a program runs.
    /// </summary>
    private void UnloadProject()
    {
        string strModule = "";
        try
        {
            if (_dravevioCtrl != null)
            {
                _dravevioCtrl.ProgramStop();
            }
            _rapKernel.ClearProject();

            foreach (RapidTask task in _rapKernel.RapidTasks)
            {
                if (_dravevioCtrl != null)
                {
                    _dravevioCtrl.ProgramStop();
                }
                task.RobotTask.DeleteProgram();

                if (_xmlLoadedProject != null)
                {
                    for (int i = 0; i < _xmlLoadedProject.RapidModules.Count; i++)
                    {
                        // Only the first module entry for a task is used, because of the break.
                        // Module names may carry a file extension, which is stripped to get the
                        // RAPID module name. Example: "Main.mod" deletes module "Main"; a module
                        // that no longer exists is skipped.
                        if (_xmlLoadedProject.RapidModules[i].TaskName == task.TaskName)
                        {
                            for (int j = 0; j < _xmlLoadedProject.RapidModules[i].ModuleNames.Count; j++)
                            {
                                strModule = _xmlLoadedProject.RapidModules[i].ModuleNames[j];
                                if (_dravevioCtrl != null)
                                {
                                    _dravevioCtrl.ProgramStop();
                                }
                                using (Module rapidModule = task.RobotTask.GetModule(Path.GetFileNameWithoutExtension(strModule)))
                                {
                                    if (rapidModule != null)
                                    {
                                        rapidModule.Delete();
                                    }
                                }
                            }
                            break;
                        }
                    }
                }
            }

            _xmlLoadedProject = null;
            ShowCurrentProject();
        }
        catch (Exception ex)
        {
            // The module being deleted when the failure happened is logged before the exception is
            // rethrown.
            ErrLog.WriteToLog(ErrorCategory.General, "ViewProjectManager.UnloadProject", string.Format(CultureInfo.InvariantCulture, "Module: {0}",strModule), ex);
            ExceptionHandler.ReThrowException(this, "UnloadProject", ex);
            throw;
        }
        finally
        {
            Cursor.Current = Cursors.Default;
        }
    }
    private void LoadProject(XmlProjectFile project)
    {
        try
        {
            // For each task, a temporary program file listing the project's module files is
            // written into RAPID/<task> of the project folder. It is loaded in Add mode and
            // deleted in the finally block whether loading succeeded or not. A task with no
            // modules in the project is skipped without error.
            string destPath = String.Format(CultureInfo.InvariantCulture, "{0}/{1}", _rapKernel.ProjectFolderPath, project.Title);
            foreach (RapidTask task in _rapKernel.RapidTasks)
            {
                _dravevioCtrl.ProgramStop();
                string fileName = String.Format(CultureInfo.InvariantCulture, "{0}/RAPID/{1}/{2}.pgf", destPath, task.TaskName, task.TaskName);
                try
                {  
                    if (CreateProgramFile(project, task.TaskName, fileName))
                    {
                        if (_dravevioCtrl.RemoteFileExists(fileName))
                        {
                            task.RobotTask.LoadProgramFromFile(fileName, RapidLoadMode.Add);
                            string modName = project.ProgramName(task.TaskName);
                            // The task's program name comes from the project; when the project
                            // gives none, the project title is used.
                            task.RobotTask.ProgramName = (string.IsNullOrEmpty(modName)) ? project.Title : modName;
                        }
                        else
                        {
                            throw new FileNotFoundException(String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_ERR_LOAD_MODULES_NOK"), project.Title, task.TaskName));
                        }
                    }
                }
                finally
                {
                    _dravevioCtrl.DeleteRemoteFile(fileName);
                }
            }
            // Only after all tasks are loaded does the project become the loaded one. Its data is
            // then written into the controller's project info, so later scans recognize it.
            _rapKernel.LoadProject(false);
            _xmlLoadedProject = project;
            UpdateProjectInfo();
        }
        catch (Exception ex)
        {
            ExceptionHandler.ReThrowException(this, "LoadProject", ex);
            throw;
        }
    }
    private void SaveProject()
    {
        try
        {
            if (_xmlLoadedProject != null)
            {
                // Saves in a fixed order. First the .mtp is written via the scratch file to
                // <folder>/<title>.mtp, then the controller's project info is updated, then
                // missing folders are created. After that come the system parameters and the
                // modules of each task.
                string destPath = String.Format(CultureInfo.InvariantCulture, "{0}/{1}", _rapKernel.ProjectFolderPath, _xmlLoadedProject.Title);
                try
                {
                    _xmlLoadedProject.SaveToFile(_strLocalProjectFile);
                    _dravevioCtrl.CopyFileToController(_strLocalProjectFile, String.Format(CultureInfo.InvariantCulture, "{0}/{1}.mtp", destPath, _xmlLoadedProject.Title));
                }
                finally
                {
                    if (File.Exists(_strLocalProjectFile))
                    {
                        File.Delete(_strLocalProjectFile);
                    }
                }
                UpdateProjectInfo();
                CreateProjectFolderStructure(destPath);
                SaveSystemParameter(String.Format(CultureInfo.InvariantCulture, "{0}/SYSPAR/", destPath));
                foreach (RapidTask task in _rapKernel.RapidTasks)
                {
                    Module[] rapidModules = task.RobotTask.GetModules();
                    for (int i = 0; i < rapidModules.Length; i++)
                    {
                        // Modules the project maps to a path are saved there and released. System
                        // modules without a path are released silently. Any other module is left
                        // in the array and named in the warning below, so the operator learns
                        // which user modules were not saved.
                        string savePath = _xmlLoadedProject.GetProjectModulePath(task.TaskName, rapidModules[i].Name);
                        if (String.IsNullOrEmpty(savePath) == false)
                        {
                            rapidModules[i].SaveToFile(String.Format(CultureInfo.InvariantCulture, "{0}/{1}", destPath, savePath));
                            rapidModules[i].Dispose();
                            rapidModules[i] = null;
                        }
                        else if (rapidModules[i].ModuleType == ModuleType.SysModule)
                        {
                            rapidModules[i].Dispose();
                            rapidModules[i] = null;
                        }
                    }
                    StringBuilder strModules = new StringBuilder();
                    for (int i = 0; i < rapidModules.Length; i++)
                    {
                        if (rapidModules[i] != null)
                        {
                            if (strModules.Length > 0)
                            {
                                strModules.Append(", ");
                            }
                            strModules.Append(rapidModules[i].Name);
                            rapidModules[i].Dispose();
                            rapidModules[i] = null;
                        }
                    }
                    if (strModules.Length > 0)
                    {
                        GTPUMessageBox.Show(this, null, String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_DLG_MODULE_NOT_SAVED"), strModules), GRM.GetString("TXT_PM_DLG_TITLE_SAVE"), MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
                    }
                    // The project counts as valid once its files have been written. The flag is
                    // set per task, so with no tasks it stays as it was.
                    _xmlLoadedProject.Valid = true;
                }
            }
        }
        catch (Exception ex)
        {
            ExceptionHandler.ReThrowException(this, "SaveProject", ex);
            throw;
        }
    }
    /// <summary>
    /// Ensures &lt;project&gt;/SYSPAR, IMAGES, RAPID and one RAPID/&lt;task&gt; folder for each
    /// current task exist. Existing folders are left untouched, so calling it on a full project
    /// only adds the folders of new tasks.
    /// </summary>
    private void CreateProjectFolderStructure(string projectPath)
    {
        try
        {
            if (DirectoryExists(projectPath) == false)
            {
                CreateDirectory(projectPath);
            }
            if (DirectoryExists(String.Format(CultureInfo.InvariantCulture, "{0}/SYSPAR", projectPath)) == false)
            {
                CreateDirectory(String.Format(CultureInfo.InvariantCulture, "{0}/SYSPAR", projectPath));
            }
            if (DirectoryExists(String.Format(CultureInfo.InvariantCulture, "{0}/IMAGES", projectPath)) == false)
            {
                CreateDirectory(String.Format(CultureInfo.InvariantCulture, "{0}/IMAGES", projectPath));
            }
            if (DirectoryExists(String.Format(CultureInfo.InvariantCulture, "{0}/RAPID/", projectPath)) == false)
            {
                CreateDirectory(String.Format(CultureInfo.InvariantCulture, "{0}/RAPID", projectPath));
            }
            foreach (RapidTask task in _rapKernel.RapidTasks)
            {
                string path = String.Format(CultureInfo.InvariantCulture, "{0}/RAPID/{1}/", projectPath, task.TaskName);
                if (!DirectoryExists(path))
                {
                    CreateDirectory(String.Format(CultureInfo.InvariantCulture, "{0}/RAPID/{1}/", projectPath, task.TaskName));
                }
            }
        }
        catch (Exception ex)
        {
            ExceptionHandler.ReThrowException(this, "CreateProjectFolderStructure", ex);
            throw;
        }
    }
    /// <summary>
    /// Each listed system parameter file is matched by its name without extension,
    /// case-sensitively, against EIO, MMC, MOC, PROC, SIO and SYS. That domain is then saved into
    /// the given SYSPAR folder. Example: "MOC.cfg" saves the MOC domain; unknown or empty entries
    /// are skipped.
    /// </summary>
    private void SaveSystemParameter(string path)
    {
        try
        {
            if (_xmlLoadedProject != null)
            {
                for (int i = 0; i < _xmlLoadedProject.SystemParameter.Count; i++)
                {
                    string configName = string.Empty;
                    if (!string.IsNullOrEmpty(_xmlLoadedProject.SystemParameter[i]))
                    {
                        configName = Path.GetFileNameWithoutExtension(_xmlLoadedProject.SystemParameter[i]);
                        if (configName != null)
                        {
                            switch (configName)
                            {
                                case "EIO":
                                    _dravevioCtrl.SaveSystemParameter(ConfigDomainType.EIO, path);
                                    break;
                                case "MMC":
                                    _dravevioCtrl.SaveSystemParameter(ConfigDomainType.MMC, path);
                                    break;
                                case "MOC":
                                    _dravevioCtrl.SaveSystemParameter(ConfigDomainType.MOC, path);
                                    break;
                                case "PROC":
                                    _dravevioCtrl.SaveSystemParameter(ConfigDomainType.PROC, path);
                                    break;
                                case "SIO":
                                    _dravevioCtrl.SaveSystemParameter(ConfigDomainType.SIO, path);
                                    break;
                                case "SYS":
                                    _dravevioCtrl.SaveSystemParameter(ConfigDomainType.SYS, path);
                                    break;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ExceptionHandler.ReThrowException(this, "SaveSystemParameter", ex);
            throw;
        }
    }
    private bool CreateProgramFile(XmlProjectFile project, string taskName, string fileName)
    {
        string fileTemp = String.Format(CultureInfo.InvariantCulture, "{0}/temp.pgf", _dravevioCtrl.LocalFilePath);
        try
        {
            // Uses the first module entry whose task name matches. No entry, or an entry with no
            // module names, returns false, and LoadProject skips loading that task.
            int index = -1;
            for (int i = 0; i < project.RapidModules.Count; i++)
            {
                if (project.RapidModules[i].TaskName == taskName)
                {
                    index = i;
                    break;
                }
            }
            if (index == -1 || project.RapidModules[index].ModuleNames.Count == 0)
            {
                return false;
            }
            string folderName = Path.GetDirectoryName(fileName);
            StringBuilder failedModules = new StringBuilder();
            if (string.IsNullOrEmpty(folderName))
            {
                return false;
            }
            // Lists the folder that will hold the program file, which is RAPID/<task>.
            // GetDirectoryName returns backslashes, so they are turned back into forward slashes
            // for the controller.
            ControllerFileSystemInfo[] fileInfo = _dravevioCtrl.Ctrl.FileSystem.GetFilesAndDirectories(folderName.Replace("\\", "/"));

            // Create program file on local disk
            using (StringCollection modCollection = new StringCollection())
            {
                modCollection.Add("<?xml version=\"1.0\" encoding=\"ISO-8859-1\" ?>");
                modCollection.Add("<Program>");
                for (int i = 0; i < project.RapidModules[index].ModuleNames.Count; i++)
                {
                    bool moduleOK = false;
                    // A listed module is written into the program only when a file of that name
                    // exists in the folder, ignoring case; the on-disk spelling is used. Example:
                    // modules "A.mod" and "B.mod" with only "a.mod" on disk give one entry for
                    // "a.mod", and "B.mod" is reported as not found.
                    for (int j = 0; j < fileInfo.Length; j++)
                    {
                        ControllerFileInfo fileInfoItem = fileInfo[j] as ControllerFileInfo;
                        if (fileInfoItem != null && fileInfoItem.Name.Equals(project.RapidModules[index].ModuleNames[i], StringComparison.OrdinalIgnoreCase))
                        {
                            modCollection.Add(String.Format(CultureInfo.InvariantCulture, "  <Module>{0}</Module>", fileInfoItem.Name));
                            moduleOK = true;
                            break;
                        }
                    }
                    if (moduleOK == false)
                    {
                        if (failedModules.Length > 0)
                        {
                            failedModules.Append(", ");
                        }
                        failedModules.Append(String.Format(CultureInfo.InvariantCulture, "\"{0}\"", project.RapidModules[index].ModuleNames[i]));
                    }
                }
                modCollection.Add("</Program>");
                modCollection.WriteToFile(fileTemp);
            }
            // Copy file to controller
            _dravevioCtrl.CopyFileToController(fileTemp, fileName);
            if (failedModules.Length > 0)
            {
                GTPUMessageBox.Show(this, null, String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_DLG_LOAD_PRJ_MODULE_NOT_FOUND"), failedModules, project.Title), GRM.GetString("TXT_PM_DLG_TITLE_LOAD"), MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
                Application.DoEvents(); // Needed for user to be able to read the text box.
            }
            return true;
        }
        catch (Exception ex)
        {
            ExceptionHandler.ReThrowException(this, "CreateProgramFile", ex);
            throw;
        }
        finally
        {
            // The local temp program file is always deleted, whether building or copying it failed
            // or not.
            if (File.Exists(fileTemp))
            {
                File.Delete(fileTemp);
            }
        }
    }
    /// <summary>
    /// Copies a project directory, or one of its sub directories, to another location.
    /// </summary>
    /// <param name="sourcePath">Source directory</param>
    /// <param name="destPath">Destination directory</param>
    /// <param name="subPath">Sub directory to copy, empty for the whole directory</param>
    private void CopyProjectDirectory(string sourcePath, string destPath, string subPath)
    {
        // The sub folder, when given, is appended to both paths with a trailing slash. Example:
        // source "S", dest "D" and sub "RAPID" copy "S/RAPID/" to "D/RAPID/"; an empty sub copies
        // "S" to "D" whole. Any failure is rethrown as an SYMERIAException that names both paths.
        try
        {
            ShowActionInfo(String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_ACTION_COPY_DIRECTORY"), subPath));
            using (FileSystem fileSystem = new FileSystem())
            {
                sourcePath = sourcePath.Replace('\\', '/');
                destPath = destPath.Replace('\\', '/');
                if (String.IsNullOrEmpty(subPath) == false)
                {
                    sourcePath = String.Format(CultureInfo.InvariantCulture, sourcePath.EndsWith("/", StringComparison.OrdinalIgnoreCase) ? "{0}{1}/" : "{0}/{1}/", sourcePath, subPath);
                    destPath = String.Format(CultureInfo.InvariantCulture, destPath.EndsWith("/", StringComparison.OrdinalIgnoreCase) ? "{0}{1}/" : "{0}/{1}/", destPath, subPath);
                }

                fileSystem.CopyDirectory(sourcePath, destPath);
            }
        }
        catch (Exception ex)
        {
            throw new SYMERIAException(String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_ERR_COPY_DIRECTORY"), sourcePath, destPath), ex);
        }
    }
    /// <summary>
    /// Moves a project directory to another location.
    /// </summary>
    /// <param name="sourcePath">Source directory</param>
    /// <param name="destPath">Destination directory</param>
    private void MoveProjectDirectory(string sourcePath, string destPath)
    {
        try
        {
            ShowActionInfo(GRM.GetString( "TXT_PM_ACTION_MOVE_PRJ_DIR"));
            using (FileSystem fileSystem = new FileSystem())
            {
                // The source is removed only after the copy has returned, so a failed copy leaves
                // the original projects in place.
                sourcePath = sourcePath.Replace('\\', '/');
                destPath = destPath.Replace('\\', '/');
                fileSystem.CopyDirectory(sourcePath, destPath);
                fileSystem.RemoveDirectory(sourcePath);
            }
        }
        catch (Exception ex)
        {
            throw new SYMERIAException(String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_ERR_COPY_DIRECTORY"), sourcePath, destPath), ex);
        }
    }
    /// <summary>
    /// Copies a project file from source folder to destination folder
    /// </summary>
    /// <param name="sourcePath"></param>
    /// <param name="destPath"></param>
    /// <param name="fileName">FileName with extension</param>
    private static void CopyProjectFile(string sourcePath, string destPath, string fileName)
    {
        string s = String.Format(CultureInfo.InvariantCulture, "{0}/{1}", sourcePath, fileName);
        string d = String.Format(CultureInfo.InvariantCulture, "{0}/{1}", destPath, fileName);
        CopyProjectFile(s, d);
    }
    private static void CopyProjectFile(string sourcePath, string destPath)
    {
        try
        {
            sourcePath = sourcePath.Replace('\\', '/');
            destPath = destPath.Replace('\\', '/');
            // Paths on the controller, meaning a "ctrl:", "/hd0a" or "/bd" prefix on either side,
            // are copied through the controller file system. Only when neither side has such a
            // prefix does the local File.Copy run. Backslashes are converted first so the prefix
            // checks see forward slashes.
            if (sourcePath.StartsWith("ctrl:", StringComparison.OrdinalIgnoreCase) ||
                sourcePath.StartsWith("/hd0a", StringComparison.OrdinalIgnoreCase) ||
                sourcePath.StartsWith("/bd", StringComparison.OrdinalIgnoreCase) ||
                destPath.StartsWith("ctrl:", StringComparison.OrdinalIgnoreCase) ||
                destPath.StartsWith("/hd0a", StringComparison.OrdinalIgnoreCase) ||
                destPath.StartsWith("/bd", StringComparison.OrdinalIgnoreCase))
            {
                using (FileSystem fileSystem = new FileSystem())
                {
                    fileSystem.CopyFile(sourcePath, destPath);
                }
            }
            else
            {
                File.Copy(sourcePath, destPath);
            }
        }
        catch (Exception e)
        {
            throw new GeneralException(e, "CopyProjectFile", "ViewProjectManager", String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_ERR_COPY_FILES"), sourcePath, destPath));
        }
    }
    /// <summary>
    /// Checks if a device on the controller exists.
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private static bool DirectoryExists(string path)
    {
        bool result;
        try
        {
            using (FileSystem fileSystem = new FileSystem())
            {
                // The controller check is done on a path ending in "/". Any exception, including
                // one from a null path, counts as not existing.
                if (path.EndsWith("/", StringComparison.OrdinalIgnoreCase))
                {
                    result = fileSystem.DirectoryExists(path);
                }
                else
                {
                    result = fileSystem.DirectoryExists(String.Format(CultureInfo.InvariantCulture, "{0}/", path));
                }
            }
        }
        catch
        {
            result = false;
        }
        return result;
    }
    /// <summary>
    /// Creates a new device on the controller
    /// </summary>
    /// <param name="path"></param>
    private static void CreateDirectory(string path)
    {
        try
        {
            using (FileSystem fileSystem = new FileSystem())
            {
                // Missing parents are created first, recursively, up to the path root. A path
                // without a root, or whose parent already exists, creates only itself. A
                // GeneralException is reported but swallowed, which is why callers check
                // DirectoryExists again afterwards.
                string parent = Path.GetDirectoryName(path);
                string root = Path.GetPathRoot(path);
                if (!string.IsNullOrEmpty(root) && !root.Equals(parent, StringComparison.OrdinalIgnoreCase) && fileSystem.DirectoryExists(parent) == false)
                {
                    CreateDirectory(parent);
                }
                if (!fileSystem.DirectoryExists(path))
                {
                    fileSystem.CreateDirectory(path);
                }
            }
        }
        catch (GeneralException ex)
        {
            ExceptionHandler.HandleException("ViewProjectManager", "CreateDirectory", ex);
        }
        catch (Exception ex)
        {
            ExceptionHandler.ReThrowException("ViewProjectManager", "CreateDirectory", ex);
            throw;
        }
    }
    /// <summary>
    /// Checks the project folder location.
    /// If the a project folder doesn't exist in the current HOME and a project folder exist in the systems HOME.
    /// Copy or move the projects to the current HOME directory.
    /// </summary>
    private void CheckProjectFolderLocation()
    {
        try
        {
            // Skipped on a virtual controller. On a real controller the project folder is created
            // when missing.
            if (DravevioController.IsVirtual)  // if it is VC no need to check
            {
                return;
            }
            if (DirectoryExists(_rapKernel.ProjectFolderPath) == false)
            {
                CreateDirectory(_rapKernel.ProjectFolderPath);
            }
            // The copy or move question is asked only when the default HOME project folder differs
            // from the current one, exists, holds at least one project folder, and the current
            // folder holds none. Any other case returns without asking.
            if (_strDefaultProjectFolder.Equals(_rapKernel.ProjectFolderPath, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            if (DirectoryExists(_strDefaultProjectFolder) == false)
            {
                return;
            }
            if (ProjectFolderIsEmpty(_strDefaultProjectFolder))
            {
                return;
            }
            if (ProjectFolderIsEmpty(_rapKernel.ProjectFolderPath) == false)
            {
                return;
            }
            GTPUMessageBox.Show(this, 
                new MessageBoxEventHandler(MsgBoxMoveProjectsClosed), 
                GRM.GetString("TXT_PM_DLG_COPY_OR_MOVE_PRJ"), 
                GRM.GetString("TXT_PM_DLG_COPY_OR_MOVE_PRJ_TITLE"), 
                MessageBoxIcon.Question, 
                new string[]{GRM.GetString("TXT_PM_DLG_COPY_BTN"), GRM.GetString("TXT_PM_DLG_MOVE_BTN"), GRM.GetString("TXT_PM_DLG_CANCEL_BTN")});
        }
        catch (Exception ex)
        {
            // Don't write to log.
            ExceptionHandler.ReThrowException(this, "CheckProjectFolderLocation", ex);
            throw;
        }
    }
    /// <summary>
    /// Check if a button was pressed.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void MsgBoxMoveProjectsClosed(object sender, MessageBoxEventArgs e)
    {
        try
        {
            Application.DoEvents();
            // The clicked button is recognized by its localized text, so these strings must match
            // those passed to the three-button box. Cancel matches neither branch and changes
            // nothing.
            if (e.ButtonText == GRM.GetString("TXT_PM_DLG_COPY_BTN"))
            {
                CopyProjectDirectory(_strDefaultProjectFolder, _rapKernel.ProjectFolderPath, string.Empty);
                ScanForProjects();
                UpdateProject();
                GTPUMessageBox.Show(this, null, String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_DLG_ALL_PRJ_COPIED"), _rapKernel.ProjectFolderPath), GRM.GetString("TXT_PM_DLG_COPY_OR_MOVE_PRJ_TITLE"), MessageBoxIcon.Asterisk, MessageBoxButtons.OK);
            }
            else if (e.ButtonText == GRM.GetString("TXT_PM_DLG_MOVE_BTN"))
            {
                MoveProjectDirectory(_strDefaultProjectFolder, _rapKernel.ProjectFolderPath);
                ScanForProjects();
                UpdateProject();
                GTPUMessageBox.Show(this, null, String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_PM_DLG_ALL_PRJ_MOVED"), _rapKernel.ProjectFolderPath), GRM.GetString("TXT_PM_DLG_COPY_OR_MOVE_PRJ_TITLE"), MessageBoxIcon.Asterisk, MessageBoxButtons.OK);
            }
        }
        catch (SYMERIAException ex)
        {
            ErrLog.ShowErrorMessage(this, ErrorCategory.Controller, "ViewProjectManager:MsgBoxMoveProjectsClosed", string.Empty, ex);
        }
        catch (Exception ex)
        {
            ErrLog.ShowErrorMessage(this, ErrorCategory.Controller, "ViewProjectManager:MsgBoxMoveProjectsClosed", GRM.GetString("TXT_PM_ERR_MOVE_PROJECTS"), ex);
        }
        finally
        {
            panInfo.Visible = false;
        }
    }
    /// <summary>
    /// Checks if a folder is empty except for the current and parent directories.
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    private bool ProjectFolderIsEmpty(string path)
    {
        try
        {
            // Only subdirectories other than "." and ".." count, so a folder holding only files is
            // reported as empty.
            ControllerFileSystemInfo[] dirInfo = _dravevioCtrl.Ctrl.FileSystem.GetFilesAndDirectories(String.Format(CultureInfo.InvariantCulture, "{0}/*", path));
            foreach (ControllerFileSystemInfo file in dirInfo)
            {
                ControllerDirectoryInfo dir = file as ControllerDirectoryInfo;
                if (dir != null && dir.Name != "." && dir.Name != "..")
                {
                    return false;
                }
            }
        }
        catch (Exception ex)
        {
            ExceptionHandler.ReThrowException(this, "ProjectFolderIsEmpty", ex);
            throw;
        }
        return true;
    }
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    protected override void Dispose( bool disposing )
    {
        // The IsDisposed check makes repeated Dispose calls do nothing, and the finally block
        // always lets the base form dispose.
        if (!this.IsDisposed)
        {
            try
            {
                if (disposing)
                {
                    try
                    {
                        // The project objects in the list are disposed through ClearProjectList,
                        // and the dialogs are unhooked before disposal so no Closed handler runs
                        // on a torn-down form.
                        ClearProjectList();
                        if (_xmlLoadedProject != null)
                        {
                            _xmlLoadedProject.Dispose();
                            _xmlLoadedProject = null;
                        }
                        if (_frmSaveProjectAs != null)
                        {
                            _frmSaveProjectAs.Closed -= new EventHandler(_frmSaveProjectAs_Closed);
                            _frmSaveProjectAs.Dispose();
                            _frmSaveProjectAs = null;
                        }
                        if (_gtpuImportProject != null)
                        {
                            _gtpuImportProject.Closed -= new EventHandler(ImportProject_Closed);
                            _gtpuImportProject.Dispose();
                            _gtpuImportProject = null;
                        }
                        if (_gtpuExportProject != null)
                        {
                            _gtpuExportProject.Closed -= new EventHandler(ExportProject_Closed);
                            _gtpuExportProject.Dispose();
                            _gtpuExportProject = null;
                        }
                        // The kernel and controller references, obtained from GetInstance in the
                        // constructor, are only released here, not disposed.
                        _rapKernel = null;
                        _dravevioCtrl = null;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.HandleException(this, "Dispose", ex);
                    }
                    if (components != null)
                    {
                        components.Dispose();
                    }
                } 
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }

    #region Private Properties

    /// <summary>
    /// Fixed controller folder for Pack and Go files. Import creates it together with its parent
    /// "/hd0a/MTPP" when they are missing, and export copies from it.
    /// </summary>
    private const string CtrlPackAndGoPath = "/hd0a/MTPP/PackAndGo";

    private DRAVEVIO.Robotics.Tps.Windows.Forms.ListView lsvProjectList;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuLoad;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuSave;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuSaveProject;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuSaveProjectAs;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuExchange;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuUnload;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuExport;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuImport;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuBack;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox txtProjectDetails;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox txtProjectVersion;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox txtProjectDate;
    private System.Windows.Forms.Panel panInfo;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblInfoText;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblProjectDetails;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblProjectDate;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblProjectVersion;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox grpProjectData;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox grpAvailableProjects;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    #endregion

    private GTPUOpenFileDialog _gtpuImportProject;
    private GTPUFolderBrowserDialog _gtpuExportProject;
    /// <summary>
    /// HOME path read once in the constructor and used as the forbidden prefix for import and
    /// export.
    /// </summary>
    private readonly string _strPathHome;

    private RapidKernel _rapKernel;
    private DravevioController _dravevioCtrl;
    /// <summary>
    /// The project object that matches the controller's current project, or null. It is usually
    /// also the Tag of a list row and is replaced on every ScanForProjects, LoadProject and
    /// UnloadProject.
    /// </summary>
    private XmlProjectFile _xmlLoadedProject;
    private ViewProjectSaveAs _frmSaveProjectAs;
    /// <summary>
    /// Set by CheckProjectInfo when user modules exist but the controller reports no project;
    /// ShowLoadDialog reads it to choose the warning text.
    /// </summary>
    private bool _bUnknownProjectLoaded;

    private readonly string _strLocalProjectFile;
    private bool _bMenuActive;
    private readonly string _strDefaultProjectFolder;

    #region Designer generated code
    /// <summary>
    /// Designer layout. Save and Exchange are parent items whose submenus hold Save As and Save,
    /// and Export and Import. Both ItemActivate and SelectedIndexChanged of the list run
    /// lsvProjectList_ItemActivate, and Load runs ViewProjectManager_Load. The placeholder texts
    /// set here are replaced by InitializeText and the constructor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TpsViewSYMERIA.ViewProjectManager));
        this.grpProjectData = new DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox();
        this.txtProjectVersion = new DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox();
        this.txtProjectDate = new DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox();
        this.txtProjectDetails = new DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox();
        this.lblProjectDate = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
        this.lblProjectVersion = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
        this.lblProjectDetails = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
        this.lsvProjectList = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListView();
        this.grpAvailableProjects = new DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox();
        this.panInfo = new System.Windows.Forms.Panel();
        this.lblInfoText = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
        this.mnuLoad = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
        this.mnuSave = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
        this.mnuSaveProjectAs = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
        this.mnuSaveProject = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
        this.mnuUnload = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
        this.mnuExchange = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
        this.mnuExport = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
        this.mnuImport = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
        this.mnuBack = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
        this.grpProjectData.SuspendLayout();
        this.grpAvailableProjects.SuspendLayout();
        this.panInfo.SuspendLayout();
        this.SuspendLayout();
        // 
        // grpProjectData
        // 
        this.grpProjectData.Controls.Add(this.txtProjectVersion);
        this.grpProjectData.Controls.Add(this.txtProjectDate);
        this.grpProjectData.Controls.Add(this.txtProjectDetails);
        this.grpProjectData.Controls.Add(this.lblProjectDate);
        this.grpProjectData.Controls.Add(this.lblProjectVersion);
        this.grpProjectData.Controls.Add(this.lblProjectDetails);
        this.grpProjectData.HorizontalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.HorAlign.Left;
        this.grpProjectData.LineStyle = DRAVEVIO.Robotics.Tps.Windows.Forms.LineStyle.Rectangle1;
        this.grpProjectData.Location = new System.Drawing.Point(320, 20);
        this.grpProjectData.Name = "grpProjectData";
        this.grpProjectData.Size = new System.Drawing.Size(300, 275);
        this.grpProjectData.Title = "Project data";
        this.grpProjectData.VerticalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.VerAlign.Top;
        // 
        // txtProjectVersion
        // 
        this.txtProjectVersion.BackColor = System.Drawing.Color.PaleTurquoise;
        this.txtProjectVersion.BorderStyle = System.Windows.Forms.BorderStyle.None;
        this.txtProjectVersion.CaretVisible = false;
        this.txtProjectVersion.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11;
        this.txtProjectVersion.Location = new System.Drawing.Point(12, 180);
        this.txtProjectVersion.Multiline = true;
        this.txtProjectVersion.ScrollBars = System.Windows.Forms.ScrollBars.None;
        this.txtProjectVersion.SelectionLength = 0;
        this.txtProjectVersion.SelectionStart = 0;
        this.txtProjectVersion.SelectionVisible = false;
        this.txtProjectVersion.Size = new System.Drawing.Size(276, 24);
        this.txtProjectVersion.TabIndex = 7;
        this.txtProjectVersion.Text = "1.0";
        this.txtProjectVersion.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
        this.txtProjectVersion.WordWrap = true;
        // 
        // txtProjectDate
        // 
        this.txtProjectDate.BackColor = System.Drawing.Color.PaleTurquoise;
        this.txtProjectDate.BorderStyle = System.Windows.Forms.BorderStyle.None;
        this.txtProjectDate.CaretVisible = false;
        this.txtProjectDate.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11;
        this.txtProjectDate.Location = new System.Drawing.Point(12, 240);
        this.txtProjectDate.Multiline = true;
        this.txtProjectDate.ScrollBars = System.Windows.Forms.ScrollBars.None;
        this.txtProjectDate.SelectionLength = 0;
        this.txtProjectDate.SelectionStart = 0;
        this.txtProjectDate.SelectionVisible = false;
        this.txtProjectDate.Size = new System.Drawing.Size(276, 24);
        this.txtProjectDate.TabIndex = 6;
        this.txtProjectDate.Text = "2012-05-10";
        this.txtProjectDate.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
        this.txtProjectDate.WordWrap = true;
        // 
        // txtProjectDetails
        // 
        this.txtProjectDetails.BackColor = System.Drawing.Color.PaleTurquoise;
        this.txtProjectDetails.BorderStyle = System.Windows.Forms.BorderStyle.None;
        this.txtProjectDetails.CaretVisible = false;
        this.txtProjectDetails.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11;
        this.txtProjectDetails.Location = new System.Drawing.Point(12, 50);
        this.txtProjectDetails.Multiline = true;
        this.txtProjectDetails.ScrollBars = System.Windows.Forms.ScrollBars.None;
        this.txtProjectDetails.SelectionLength = 0;
        this.txtProjectDetails.SelectionStart = 0;
        this.txtProjectDetails.SelectionVisible = false;
        this.txtProjectDetails.Size = new System.Drawing.Size(276, 101);
        this.txtProjectDetails.TabIndex = 5;
        this.txtProjectDetails.Text = "Project description";
        this.txtProjectDetails.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
        this.txtProjectDetails.WordWrap = true;
        // 
        // lblProjectDate
        // 
        this.lblProjectDate.BorderStyle = System.Windows.Forms.BorderStyle.None;
        this.lblProjectDate.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
        this.lblProjectDate.Location = new System.Drawing.Point(12, 220);
        this.lblProjectDate.Multiline = true;
        this.lblProjectDate.Size = new System.Drawing.Size(100, 17);
        this.lblProjectDate.TabIndex = 3;
        this.lblProjectDate.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
        this.lblProjectDate.Title = "Date";
        // 
        // lblProjectVersion
        // 
        this.lblProjectVersion.BorderStyle = System.Windows.Forms.BorderStyle.None;
        this.lblProjectVersion.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
        this.lblProjectVersion.Location = new System.Drawing.Point(12, 160);
        this.lblProjectVersion.Multiline = true;
        this.lblProjectVersion.Size = new System.Drawing.Size(100, 17);
        this.lblProjectVersion.TabIndex = 2;
        this.lblProjectVersion.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
        this.lblProjectVersion.Title = "Version";
        // 
        // lblProjectDetails
        // 
        this.lblProjectDetails.BorderStyle = System.Windows.Forms.BorderStyle.None;
        this.lblProjectDetails.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
        this.lblProjectDetails.Location = new System.Drawing.Point(9, 30);
        this.lblProjectDetails.Multiline = true;
        this.lblProjectDetails.Size = new System.Drawing.Size(117, 17);
        this.lblProjectDetails.TabIndex = 1;
        this.lblProjectDetails.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
        this.lblProjectDetails.Title = "Details:";
        // 
        // lsvProjectList
        // 
        this.lsvProjectList.BorderStyle = System.Windows.Forms.BorderStyle.None;
        this.lsvProjectList.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
        this.lsvProjectList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
        this.lsvProjectList.ListViewItemFont = 12f;
        this.lsvProjectList.Location = new System.Drawing.Point(10, 30);
        this.lsvProjectList.ScrollButtonSize = DRAVEVIO.Robotics.Tps.Windows.Forms.ScrollImageSize.Normal;
        this.lsvProjectList.SelectionEnabledOverScrollbuttons = true;
        this.lsvProjectList.ShowNumberOfItems = true;
        this.lsvProjectList.ShowSelection = true;
        this.lsvProjectList.Size = new System.Drawing.Size(300, 265);
        this.lsvProjectList.Sorting = DRAVEVIO.Robotics.Tps.Windows.Forms.SortOrder.Normal;
        this.lsvProjectList.TabIndex = 21;
        this.lsvProjectList.TopItemIndex = 0;
        this.lsvProjectList.View = System.Windows.Forms.View.List;
        this.lsvProjectList.ItemActivate += new System.EventHandler(this.lsvProjectList_ItemActivate);
        this.lsvProjectList.SelectedIndexChanged += new System.EventHandler(this.lsvProjectList_ItemActivate);
        // 
        // grpAvailableProjects
        // 
        this.grpAvailableProjects.Controls.Add(this.lsvProjectList);
        this.grpAvailableProjects.Controls.Add(this.grpProjectData);
        this.grpAvailableProjects.HorizontalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.HorAlign.Left;
        this.grpAvailableProjects.LineStyle = DRAVEVIO.Robotics.Tps.Windows.Forms.LineStyle.Rectangle1;
        this.grpAvailableProjects.Location = new System.Drawing.Point(3, 35);
        this.grpAvailableProjects.Name = "grpAvailableProjects";
        this.grpAvailableProjects.Size = new System.Drawing.Size(630, 305);
        this.grpAvailableProjects.Title = "Available projects";
        this.grpAvailableProjects.VerticalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.VerAlign.Top;
        // 
        // panInfo
        // 
        this.panInfo.BackColor = System.Drawing.Color.Blue;
        this.panInfo.Controls.Add(this.lblInfoText);
        this.panInfo.Location = new System.Drawing.Point(99, 3);
        this.panInfo.Name = "panInfo";
        this.panInfo.Size = new System.Drawing.Size(440, 40);
        this.panInfo.Visible = false;
        // 
        // lblInfoText
        // 
        this.lblInfoText.BackColor = System.Drawing.Color.Blue;
        this.lblInfoText.BorderStyle = System.Windows.Forms.BorderStyle.None;
        this.lblInfoText.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
        this.lblInfoText.ForeColor = System.Drawing.Color.White;
        this.lblInfoText.Location = new System.Drawing.Point(5, 5);
        this.lblInfoText.Multiline = true;
        this.lblInfoText.Size = new System.Drawing.Size(430, 30);
        this.lblInfoText.TabIndex = 3;
        this.lblInfoText.TextAlignment = System.Drawing.ContentAlignment.TopCenter;
        this.lblInfoText.Title = "Details:";
        // 
        // mnuLoad
        // 
        this.mnuLoad.Checked = false;
        this.mnuLoad.DockToRight = false;
        this.mnuLoad.Enabled = true;
        this.mnuLoad.Image = ((System.Drawing.Image)(resources.GetObject("mnuLoad.Image")));
        this.mnuLoad.ImageSelected = null;
        this.mnuLoad.Index = 0;
        this.mnuLoad.Pressed = false;
        this.mnuLoad.Width = 128;
        // 
        // mnuSave
        // 
        this.mnuSave.Checked = false;
        this.mnuSave.DockToRight = false;
        this.mnuSave.Enabled = true;
        this.mnuSave.Image = ((System.Drawing.Image)(resources.GetObject("mnuSave.Image")));
        this.mnuSave.ImageSelected = null;
        this.mnuSave.Index = 1;
        this.mnuSave.MenuItems.Add(this.mnuSaveProjectAs);
        this.mnuSave.MenuItems.Add(this.mnuSaveProject);
        this.mnuSave.Pressed = false;
        this.mnuSave.Width = 128;
        // 
        // mnuSaveProjectAs
        // 
        this.mnuSaveProjectAs.Checked = false;
        this.mnuSaveProjectAs.DockToRight = false;
        this.mnuSaveProjectAs.Enabled = true;
        this.mnuSaveProjectAs.Image = ((System.Drawing.Image)(resources.GetObject("mnuSaveProjectAs.Image")));
        this.mnuSaveProjectAs.ImageSelected = null;
        this.mnuSaveProjectAs.Index = 0;
        this.mnuSaveProjectAs.Pressed = false;
        this.mnuSaveProjectAs.Text = " Save project as ...";
        this.mnuSaveProjectAs.Width = 128;
        // 
        // mnuSaveProject
        // 
        this.mnuSaveProject.Checked = false;
        this.mnuSaveProject.DockToRight = false;
        this.mnuSaveProject.Enabled = true;
        this.mnuSaveProject.Image = ((System.Drawing.Image)(resources.GetObject("mnuSaveProject.Image")));
        this.mnuSaveProject.ImageSelected = null;
        this.mnuSaveProject.Index = 1;
        this.mnuSaveProject.Pressed = false;
        this.mnuSaveProject.Text = " Save project";
        this.mnuSaveProject.Width = 128;
        // 
        // mnuUnload
        // 
        this.mnuUnload.Checked = false;
        this.mnuUnload.DockToRight = false;
        this.mnuUnload.Enabled = true;
        this.mnuUnload.Image = ((System.Drawing.Image)(resources.GetObject("mnuUnload.Image")));
        this.mnuUnload.ImageSelected = null;
        this.mnuUnload.Index = 2;
        this.mnuUnload.Pressed = false;
        this.mnuUnload.Width = 128;
        // 
        // mnuExchange
        // 
        this.mnuExchange.Checked = false;
        this.mnuExchange.DockToRight = false;
        this.mnuExchange.Enabled = true;
        this.mnuExchange.Image = ((System.Drawing.Image)(resources.GetObject("mnuExchange.Image")));
        this.mnuExchange.ImageSelected = null;
        this.mnuExchange.Index = 3;
        this.mnuExchange.MenuItems.Add(this.mnuExport);
        this.mnuExchange.MenuItems.Add(this.mnuImport);
        this.mnuExchange.Pressed = false;
        this.mnuExchange.Width = 128;
        // 
        // mnuExport
        // 
        this.mnuExport.Checked = false;
        this.mnuExport.DockToRight = false;
        this.mnuExport.Enabled = true;
        this.mnuExport.Image = ((System.Drawing.Image)(resources.GetObject("mnuExport.Image")));
        this.mnuExport.ImageSelected = null;
        this.mnuExport.Index = 0;
        this.mnuExport.Pressed = false;
        this.mnuExport.Text = "Export a project";
        this.mnuExport.Width = 128;
        // 
        // mnuImport
        // 
        this.mnuImport.Checked = false;
        this.mnuImport.DockToRight = false;
        this.mnuImport.Enabled = true;
        this.mnuImport.Image = ((System.Drawing.Image)(resources.GetObject("mnuImport.Image")));
        this.mnuImport.ImageSelected = null;
        this.mnuImport.Index = 1;
        this.mnuImport.Pressed = false;
        this.mnuImport.Text = "Import a project";
        this.mnuImport.Width = 128;
        // 
        // mnuBack
        // 
        this.mnuBack.Checked = false;
        this.mnuBack.DockToRight = true;
        this.mnuBack.Enabled = true;
        this.mnuBack.Image = ((System.Drawing.Image)(resources.GetObject("mnuBack.Image")));
        this.mnuBack.ImageSelected = null;
        this.mnuBack.Index = 4;
        this.mnuBack.Pressed = false;
        this.mnuBack.Width = 128;
        // 
        // ViewProjectManager
        // 
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
        this.Controls.Add(this.panInfo);
        this.Controls.Add(this.grpAvailableProjects);
        this.MainMenu.MenuItems.Add(this.mnuLoad);
        this.MainMenu.MenuItems.Add(this.mnuSave);
        this.MainMenu.MenuItems.Add(this.mnuUnload);
        this.MainMenu.MenuItems.Add(this.mnuExchange);
        this.MainMenu.MenuItems.Add(this.mnuBack);
        this.Size = new System.Drawing.Size(640, 390);
        this.Text = "Project manager [ undefined ]";
        this.Load += new System.EventHandler(this.ViewProjectManager_Load);
        this.Controls.SetChildIndex(this.grpAvailableProjects, 0);
        this.Controls.SetChildIndex(this.panInfo, 0);
        this.grpProjectData.ResumeLayout(false);
        this.grpAvailableProjects.ResumeLayout(false);
        this.panInfo.ResumeLayout(false);
        this.ResumeLayout(false);

    }

    #endregion
}
}
