/*
 * Lets the operator move entries from a left list of what the controller offers into a right list
 * of what the project selects, using add and delete buttons between the lists. The bool
 * constructor fills the left list with six fixed system parameter names. The RapidTask constructor
 * chains to it and then lists the task's program and system modules instead. AddProjectModules and
 * AddSystemParameter place entries in the right list, and after each add or delete
 * UpdateControllerModuleIcons compares both lists by case-insensitive text to repaint the
 * left-hand icons. The lists share one image set: 0 program module, 1 system module, 2 system
 * parameter, 3 selected but not loaded, 4 loaded but not selected. Two menu item classes follow:
 * one with an optional info button and icons that follow its enabled state, and one that also
 * toggles between two texts and icons.
 */
using System;
using String = System.String;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Globalization;
using Tps = DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using System.Diagnostics.CodeAnalysis;

namespace TpsViewSYMERIA
{
#region TpsCtrlProjectModule
    internal class TpsCtrlProjectModule : Tps.TpsControl
    {
        private Tps.ListView lsvProjectModules;
        private Tps.GroupBox grpProjectModules;
        private Tps.GroupBox grpLoadedModules;
        private Tps.ListView lsvLoadedModules;
        private ImageList imlModuleTypes;
        private Tps.Button btnDelete;
        private Tps.Button btnAddModule;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Task whose modules fill the left list. Only the RapidTask constructor sets it, so it
        /// stays null for system parameter instances, and Dispose clears it.
        /// </summary>
        private RapidTask _rapTask;
        /// <summary>
        /// Decides whether the add button goes through AddSystemParameter (true) or
        /// AddProjectModules (false). It is readonly, so it is fixed once construction ends.
        /// </summary>
        private readonly bool _bShowSysParameter;

        /// <summary>
        /// Project Module modified
        /// </summary>
        bool modified;

        /// <summary>
        /// Default Ctor.
        /// </summary>
        /// <param name="sysParam"></param>
        public TpsCtrlProjectModule(bool sysParam)
        {
            try
            {
                InitializeComponent();

                Modified = false;

                //Clear Lists
                lsvProjectModules.Items.Clear();
                lsvLoadedModules.Items.Clear();

                btnDelete.Enabled = false;
                // Both buttons start disabled and are enabled only by the ItemActivate handlers or
                // the add and delete handlers once a suitable item is selected.
                btnAddModule.Enabled = false;

                // Changing GroupBoxheading captions
                if (sysParam)
                {
                    // Adding the typical system parameter file names
                    lsvLoadedModules.Items.Add(new Tps.ListViewItem("EIO") { ImageIndex = 2, Tag = 2 });
                    lsvLoadedModules.Items.Add(new Tps.ListViewItem("MMC") { ImageIndex = 2, Tag = 2 });
                    lsvLoadedModules.Items.Add(new Tps.ListViewItem("MOC") { ImageIndex = 2, Tag = 2 });
                    lsvLoadedModules.Items.Add(new Tps.ListViewItem("PROC") { ImageIndex = 2, Tag = 2 });
                    lsvLoadedModules.Items.Add(new Tps.ListViewItem("SIO") { ImageIndex = 2, Tag = 2 });
                    lsvLoadedModules.Items.Add(new Tps.ListViewItem("SYS") { ImageIndex = 2, Tag = 2 });

                    // Each entry above also keeps its normal icon index 2 in Tag, because
                    // UpdateControllerModuleIcons swaps ImageIndex to 4 for unselected entries and
                    // restores it from Tag.
                    grpLoadedModules.Title = DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_PRJ_SEL_SYSTEM_PARAMETER");
                    grpProjectModules.Title = DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_PRJ_SEL_PROJECT_PARAMETER");
                }
                else
                {
                    grpProjectModules.Title = DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_PRJ_SEL_PROJECT_MODULES");
                    grpLoadedModules.Title = DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_PRJ_SEL_LOADED_MODULES");
                }
                _bShowSysParameter = sysParam;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "TpsCtrlProjectModule", ex);
                // The bare throw after ReThrowException rethrows the original exception with its
                // stack trace, so a failing constructor ends in an exception instead of returning.
                throw;
            }
        }

        /// <summary>
        /// Ctor for inspecting a task with file extensions .mod and .sys
        /// </summary>
        /// <param name="rapidTask"></param>
        public TpsCtrlProjectModule(RapidTask rapidTask)
            : this(false)
        {
            // Chaining to this(false) means the lists are already cleared and the module titles
            // set before the task's modules are read.
            try
            {
                _rapTask = rapidTask;
                //Check Modules
                Module[] modules = _rapTask.RobotTask.GetModules();
                // The finally block disposes each module and nulls its array slot; it also runs
                // when a module is skipped with continue.
                for (int i = 0; i < modules.Length; i++)
                {
                    try
                    {
                        Module module = modules[i];
                        //all sys modules are put in the listview as .sys except for the
                        //predefined which shall not appear in the listview at all
                        if (module.ModuleType == ModuleType.SysModule)
                        {
                            // System modules whose names start with MT_ in any case are skipped,
                            // as are USER and BASE below. For example, 'mt_Main' and 'User' never
                            // appear, while 'Tools' becomes 'Tools.sys' with icon 1.
                            if (module.Name.StartsWith("MT_", StringComparison.OrdinalIgnoreCase))
                                continue;

                            // Invariant upper-casing makes the USER/BASE match case-insensitive
                            // without depending on the panel's culture.
                            switch (module.Name.ToUpper(CultureInfo.InvariantCulture))
                            {
                                case "USER":
                                case "BASE":
                                    break;
                                default:
                                    Tps.ListViewItem item = new Tps.ListViewItem(string.Format(CultureInfo.InvariantCulture, "{0}.sys", module.Name)) { ImageIndex = 1, Tag = 1 };
                                    lsvLoadedModules.Items.Add(item);
                                    break;
                            }
                        }
                        else
                        {
                            // Every non-system module is listed as its name plus .mod, with icon
                            // and Tag 0.
                            Tps.ListViewItem item = new Tps.ListViewItem(string.Format(CultureInfo.InvariantCulture, "{0}.mod", module.Name)) { ImageIndex = 0, Tag = 0 };
                            lsvLoadedModules.Items.Add(item);
                        }
                    }
                    finally
                    {
                        modules[i].Dispose();
                        modules[i] = null;
                    }
                }
                // Sorting once after all adds puts the list in the ascending order its Sorting
                // property asks for.
                lsvLoadedModules.Sort();
            }
            catch (Exception ex)
            {

                ExceptionHandler.ReThrowException(this, "TpsCtrlProjectModule", ex);
                throw;
            }
        }

        #region Public Properties

        public string TaskName
        {
            // Valid only for instances built from a RapidTask. Otherwise, and after Dispose,
            // _rapTask is null and reading this throws.
            get { return _rapTask.TaskName; }
        }
        /// <summary>
        /// Gets the Project modules listview.
        /// </summary>
        public Tps.ListView ProjectModules
        {
            // Exposes the right-hand list itself, so callers read the selected entries directly
            // from its Items.
            get { return lsvProjectModules; }
        }

        /// <summary>
        /// The add and delete handlers set it to true, and only the constructor sets it to false;
        /// callers may reset it themselves.
        /// </summary>
        public bool Modified
        {
            get { return modified; }
            set { modified = value; }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Returns the new right-hand item, or null when moduleName is null or empty. The icon is 3
        /// when no left entry has the same text (ignoring case). Otherwise it is 0 for a .mod
        /// extension and 1 for anything else. For example, a present 'Main.MOD' gives 0, a present
        /// 'Tools.SYS' gives 1, and an absent 'Old.mod' gives 3. No duplicate check happens here;
        /// the button path avoids duplicates because lsvLoadedModules_ItemActivate keeps add
        /// disabled for entries already selected.
        /// </summary>
        public Tps.ListViewItem AddProjectModules(string moduleName)
        {
            try
            {
                if (!String.IsNullOrEmpty(moduleName))
                {
                    Tps.ListViewItem item = new Tps.ListViewItem(moduleName);

                    // GetExtension includes the dot and returns an empty string when there is no
                    // extension, so a found name without one gets icon 1.
                    var extension = Path.GetExtension(moduleName);

                    bool found = false;
                    foreach (Tps.ListViewItem x in lsvLoadedModules.Items)
                    {
                        if (x.Text.Equals(item.Text, StringComparison.OrdinalIgnoreCase))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        item.ImageIndex = 3; //The icon for an unavailable module
                    }
                    else
                    {
                        if (extension != null
                            && extension.Equals(".MOD", StringComparison.OrdinalIgnoreCase))
                        {
                            item.ImageIndex = 0;
                        }
                        else
                        {
                            item.ImageIndex = 1;
                        }
                    }
                    lsvProjectModules.Items.Add(item);
                    // Sorting can move the item, so callers use the returned item's Index rather
                    // than assuming the last position.
                    lsvProjectModules.Sort();
                    return item;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "AddProjectModules", ex);
                throw;
            }
            // Reached only for a null or empty name, because the catch above always ends in a
            // rethrow.
            return null;
        }
        /// <summary>
        /// Repaints the left-hand icons. An entry whose text matches no right-hand entry (ignoring
        /// case) gets icon 4; otherwise it gets the normal icon stored in its Tag. Errors are
        /// handled here instead of rethrown, so a failed repaint does not abort the add or delete
        /// that called it.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void UpdateControllerModuleIcons()
        {
            try
            {
                foreach (Tps.ListViewItem item in lsvLoadedModules.Items)
                {
                    bool found = false;
                    foreach (Tps.ListViewItem x in lsvProjectModules.Items)
                    {
                        if (x.Text.Equals(item.Text, StringComparison.OrdinalIgnoreCase))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        item.ImageIndex = 4;
                    }
                    else
                    {
                        // Tag must hold a boxed int; both constructors give every left-hand item
                        // one.
                        item.ImageIndex = (int)item.Tag;
                    }
                }
                // Invalidate forces a redraw, since only the ImageIndex values changed.
                lsvLoadedModules.Invalidate();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "UpdateControllerModuleIcons", ex);

            }
        }

        /// <summary>
        /// Adds the upper-cased name to the right list with icon 2 and never consults the left
        /// list, so unlike AddProjectModules it never shows icon 3. Returns null for a null or
        /// empty name. No Tag is set, because only left-hand Tags are read.
        /// </summary>
        public Tps.ListViewItem AddSystemParameter(string fileName)
        {
            try
            {
                if (!String.IsNullOrEmpty(fileName))
                {
                    Tps.ListViewItem item = new Tps.ListViewItem(fileName.ToUpper(CultureInfo.InvariantCulture)) { ImageIndex = 2 };

                    lsvProjectModules.Items.Add(item);
                    lsvProjectModules.Sort();
                    return item;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "AddSystemParameter", ex);
                throw;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// The IsDisposed guard makes a second call do nothing. Clearing the lists and dropping
        /// references is wrapped separately, so a failure there still lets the designer components
        /// and the base class be disposed.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                try
                {
                    if (disposing)
                    {
                        try
                        {
                            if (lsvProjectModules != null)
                            {
                                lsvProjectModules.Items.Clear();
                            }
                            if (lsvLoadedModules != null)
                            {
                                lsvLoadedModules.Items.Clear();
                            }
                            imlModuleTypes = null;
                            _rapTask = null;
                        }
                        catch (Exception e)
                        {
                            ExceptionHandler.HandleException(this, "Dispose", e);
                        }

                        #region code by Visual Designer
                        if (components != null)
                        {
                            components.Dispose();
                        }
                        #endregion
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }

        #region Code by Visual Designer
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TpsCtrlProjectModule));
            this.lsvProjectModules = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListView();
            this.imlModuleTypes = new System.Windows.Forms.ImageList();
            this.grpProjectModules = new DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox();
            this.grpLoadedModules = new DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox();
            this.lsvLoadedModules = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListView();
            this.btnDelete = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
            this.btnAddModule = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
            this.grpProjectModules.SuspendLayout();
            this.grpLoadedModules.SuspendLayout();
            this.SuspendLayout();
            // 
            // lsvProjectModules
            // 
            this.lsvProjectModules.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lsvProjectModules.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11;
            this.lsvProjectModules.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
            this.lsvProjectModules.ItemHeigth = 28;
            this.lsvProjectModules.LargeImageList = this.imlModuleTypes;
            this.lsvProjectModules.ListViewItemFont = 12F;
            this.lsvProjectModules.Location = new System.Drawing.Point(5, 25);
            this.lsvProjectModules.ScrollButtonSize = DRAVEVIO.Robotics.Tps.Windows.Forms.ScrollImageSize.BigImage;
            this.lsvProjectModules.SelectionEnabledOverScrollbuttons = true;
            this.lsvProjectModules.ShowNumberOfItems = true;
            this.lsvProjectModules.ShowSelection = true;
            this.lsvProjectModules.Size = new System.Drawing.Size(260, 240);
            this.lsvProjectModules.SmallImageList = this.imlModuleTypes;
            this.lsvProjectModules.Sorting = DRAVEVIO.Robotics.Tps.Windows.Forms.SortOrder.Ascending;
            this.lsvProjectModules.TabIndex = 5;
            this.lsvProjectModules.TopItemIndex = 0;
            this.lsvProjectModules.View = System.Windows.Forms.View.List;
            this.lsvProjectModules.ItemActivate += new System.EventHandler(this.lsvProjectModules_ItemActivate);
            // 
            // imlModuleTypes
            // 
            this.imlModuleTypes.ImageSize = new System.Drawing.Size(18, 18);
            this.imlModuleTypes.Images.Clear();
            this.imlModuleTypes.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.imlModuleTypes.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            this.imlModuleTypes.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
            this.imlModuleTypes.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
            this.imlModuleTypes.Images.Add(((System.Drawing.Image)(resources.GetObject("resource4"))));
            // 
            // grpProjectModules
            // 
            this.grpProjectModules.Controls.Add(this.lsvProjectModules);
            this.grpProjectModules.HorizontalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.HorAlign.Left;
            this.grpProjectModules.LineStyle = DRAVEVIO.Robotics.Tps.Windows.Forms.LineStyle.TopLines;
            this.grpProjectModules.Location = new System.Drawing.Point(361, 3);
            this.grpProjectModules.Name = "grpProjectModules";
            this.grpProjectModules.Size = new System.Drawing.Size(270, 267);
            this.grpProjectModules.Title = "Selected modules";
            this.grpProjectModules.VerticalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.VerAlign.Top;
            // 
            // grpLoadedModules
            // 
            this.grpLoadedModules.Controls.Add(this.lsvLoadedModules);
            this.grpLoadedModules.HorizontalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.HorAlign.Left;
            this.grpLoadedModules.LineStyle = DRAVEVIO.Robotics.Tps.Windows.Forms.LineStyle.TopLines;
            this.grpLoadedModules.Location = new System.Drawing.Point(3, 3);
            this.grpLoadedModules.Name = "grpLoadedModules";
            this.grpLoadedModules.Size = new System.Drawing.Size(270, 267);
            this.grpLoadedModules.Title = "Loaded modules";
            this.grpLoadedModules.VerticalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.VerAlign.Top;
            // 
            // lsvLoadedModules
            // 
            this.lsvLoadedModules.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lsvLoadedModules.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11;
            this.lsvLoadedModules.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
            this.lsvLoadedModules.ItemHeigth = 28;
            this.lsvLoadedModules.LargeImageList = this.imlModuleTypes;
            this.lsvLoadedModules.ListViewItemFont = 12F;
            this.lsvLoadedModules.Location = new System.Drawing.Point(5, 25);
            this.lsvLoadedModules.ScrollButtonSize = DRAVEVIO.Robotics.Tps.Windows.Forms.ScrollImageSize.BigImage;
            this.lsvLoadedModules.SelectionEnabledOverScrollbuttons = true;
            this.lsvLoadedModules.ShowNumberOfItems = true;
            this.lsvLoadedModules.ShowSelection = true;
            this.lsvLoadedModules.Size = new System.Drawing.Size(260, 240);
            this.lsvLoadedModules.SmallImageList = this.imlModuleTypes;
            this.lsvLoadedModules.Sorting = DRAVEVIO.Robotics.Tps.Windows.Forms.SortOrder.Ascending;
            this.lsvLoadedModules.TabIndex = 5;
            this.lsvLoadedModules.TopItemIndex = 0;
            this.lsvLoadedModules.View = System.Windows.Forms.View.List;
            this.lsvLoadedModules.ItemActivate += new System.EventHandler(this.lsvLoadedModules_ItemActivate);
            // 
            // btnDelete
            // 
            this.btnDelete.BackColor = System.Drawing.SystemColors.Control;
            this.btnDelete.BackgroundImage = null;
            this.btnDelete.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.btnDelete.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            this.btnDelete.Image = ((System.Drawing.Image)(resources.GetObject("btnDelete.Image")));
            this.btnDelete.Location = new System.Drawing.Point(293, 170);
            this.btnDelete.Size = new System.Drawing.Size(48, 48);
            this.btnDelete.TabIndex = 10;
            this.btnDelete.Text = "";
            this.btnDelete.TextAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.ContentAlignmentDRAVEVIO.MiddleRight;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnAddModule
            // 
            this.btnAddModule.BackColor = System.Drawing.SystemColors.Control;
            this.btnAddModule.BackgroundImage = null;
            this.btnAddModule.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.btnAddModule.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            this.btnAddModule.Image = ((System.Drawing.Image)(resources.GetObject("btnAddModule.Image")));
            this.btnAddModule.Location = new System.Drawing.Point(293, 75);
            this.btnAddModule.Size = new System.Drawing.Size(48, 48);
            this.btnAddModule.TabIndex = 11;
            this.btnAddModule.Text = "";
            this.btnAddModule.TextAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.ContentAlignmentDRAVEVIO.MiddleRight;
            this.btnAddModule.Click += new System.EventHandler(this.btnAddModule_Click);
            // 
            // TpsCtrlProjectModule
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.grpProjectModules);
            this.Controls.Add(this.grpLoadedModules);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnAddModule);
            this.Size = new System.Drawing.Size(634, 270);
            this.grpProjectModules.ResumeLayout(false);
            this.grpLoadedModules.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        /// <summary>
        /// Copies the selected left entry to the right list. It then selects and scrolls to the new
        /// item, clears the left selection and disables add, so a second click cannot add the entry
        /// again; delete becomes available for the new selection. When the add method returns null
        /// (empty text), nothing changes.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void btnAddModule_Click(object sender, EventArgs e)
        {
            try
            {
                if (lsvLoadedModules.SelectedItem != null)
                {
                    Tps.ListViewItem item;
                    if (_bShowSysParameter)
                    {
                        item = this.AddSystemParameter(lsvLoadedModules.SelectedItem.Text);
                    }
                    else
                    {
                        item = this.AddProjectModules(lsvLoadedModules.SelectedItem.Text);
                    }

                    if (item != null)
                    {
                        // item.Index is read after the add method's Sort, so it is the item's
                        // final position.
                        lsvProjectModules.SelectedIndex = item.Index;
                        lsvProjectModules.EnsureVisible(lsvProjectModules.SelectedIndex);
                        lsvLoadedModules.SelectedIndex = -1;
                        btnAddModule.Enabled = false;
                        btnDelete.Enabled = true;
                        Modified = true;
                        // Runs last so the left icons reflect the new right-hand contents.
                        UpdateControllerModuleIcons();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "btnAddModule_Click", ex);
            }
        }
        /// <summary>
        /// Removes the selected right entry. First it looks for the left entry with the same text,
        /// then selects it and enables add, so the operator can re-add it at once. An entry that
        /// was never loaded (icon 3) has no match and leaves the add button as it was.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                if (lsvProjectModules.SelectedItem != null)
                {
                    foreach (Tps.ListViewItem item in lsvLoadedModules.Items)
                    {
                        if (item.Text.Equals(lsvProjectModules.SelectedItem.Text, StringComparison.OrdinalIgnoreCase))
                        {
                            lsvLoadedModules.SelectedIndex = item.Index;
                            lsvLoadedModules.EnsureVisible(lsvLoadedModules.SelectedIndex);
                            btnAddModule.Enabled = true;
                            break;
                        }
                    }
                    // The lookup above has to run first because it reads the selected item's text,
                    // which is gone after RemoveAt.
                    lsvProjectModules.Items.RemoveAt(lsvProjectModules.SelectedIndex);
                    lsvProjectModules.SelectedIndex = -1;
                    btnDelete.Enabled = false;
                    Modified = true;
                    UpdateControllerModuleIcons();
                }
            }
            catch (Exception ex)
            {

                ExceptionHandler.HandleException(this, "btnDelete_Click", ex);
            }
        }
        /// <summary>
        /// Enables add only for a selected left entry whose text is not already in the right list
        /// (ignoring case), which keeps the button path free of duplicates. Because the button is
        /// disabled first, every early return, including having no selection, leaves it off.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void lsvLoadedModules_ItemActivate(object sender, EventArgs e)
        {
            try
            {
                btnAddModule.Enabled = false;

                if (lsvLoadedModules.SelectedItem != null)
                {
                    // Prevent from adding a already added module
                    foreach (Tps.ListViewItem item in lsvProjectModules.Items)
                    {
                        if (item.Text.Equals(lsvLoadedModules.SelectedItem.Text, StringComparison.OrdinalIgnoreCase))
                        {
                            return;
                        }
                    }
                    btnAddModule.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "lsvLoadedModules_ItemActivate", ex);
            }
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void lsvProjectModules_ItemActivate(object sender, EventArgs e)
        {
            try
            {
                // Delete needs a selected right entry; activating with none disables it.
                btnDelete.Enabled = (lsvProjectModules.SelectedItem != null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "lsvProjectModules_ItemActivate", ex);

            }
        }
    }

    /// <summary>
    /// Project menu Item derived from list view item.
    /// </summary>
    internal class CtrlMenuItem : Tps.ListViewItem
    {
        /// <summary>
        /// Created only when the item is built with haveButton; otherwise it is null, and it is
        /// null again after Dispose, so callers must check InfoButton.
        /// </summary>
        private Tps.Button _btnInfo;

        /// <summary>
        /// Image indices that Enabled applies; both are 0 until set, so set them before toggling
        /// Enabled.
        /// </summary>
        private int _iEnabledImageIndex;

        private int _iDisableImageIndex;
        private readonly bool _bHasButton;
        private readonly bool _bFixedItem;

        /// <summary>
        /// Raised when the info button is clicked, with this item as sender rather than the button.
        /// </summary>
        public event EventHandler MenuButtonClick;

        /// <summary>
        /// Raised only through the public OnClick method.
        /// </summary>
        public event EventHandler Click;

        /// <summary>
        /// Private, so items can only be made through the full constructor.
        /// </summary>
        private CtrlMenuItem()
        {
        }

        /// <summary>
        /// Text, flags and Tag are set before the button exists. Info is assigned last because its
        /// setter writes to the button and does nothing when there is none.
        /// </summary>
        public CtrlMenuItem(string text, string info, bool haveButton, bool fixedMenu, object tag)
        {
            try
            {
                Text = text;
                _bHasButton = haveButton;
                _bFixedItem = fixedMenu;
                Tag = tag;

                if (_bHasButton)
                {
                    _btnInfo = new Tps.Button();
                    _btnInfo.Click += _btnInfo_Click;
                    // The resize handler keeps the button image scaled to the button's current
                    // size.
                    _btnInfo.Resize += _btnInfo_Resize;
                }
                Info = info;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "CtrlMenuItem", ex);
                throw;
            }
        }
        /// <summary>
        /// Rescales the menu_up bitmap to the button's new width and height on every resize; errors
        /// are handled locally so layout continues.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        void _btnInfo_Resize(object sender, EventArgs e)
        {
            try
            {
                _btnInfo.Image = DRAVEVIO.Robotics.Helper.GRM.ResizeBitMap(_btnInfo.Size.Width, _btnInfo.Size.Height, Properties.Resources.menu_up);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "_btnInfo_Resize", ex);

            }
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        void _btnInfo_Click(object sender, EventArgs e)
        {
            try
            {
                // The null-conditional invoke does nothing when no one has subscribed.
                MenuButtonClick?.Invoke(this, e);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "_btnInfo_Click", ex);

            }
        }
        /// <summary>
        /// Raises Click with this item as sender; exceptions from subscribers are handled here
        /// instead of propagating to the caller.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void OnClick(EventArgs e)
        {
            try
            {
                Click?.Invoke(this, e);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "OnClick", ex);

            }
        }

        #region public properties

        /// <summary>
        /// true if submenu 
        /// </summary>
        public bool HasButton
        {
            get { return _bHasButton; }
        }

        /// <summary>
        /// Menuitem icon for enable state
        /// </summary>
        public int EnableImageIndex
        {
            get { return _iEnabledImageIndex; }
            set { _iEnabledImageIndex = value; }
        }

        /// <summary>
        /// Menuitem icon for disable state
        /// </summary>
        public int DisableImageIndex
        {
            get { return _iDisableImageIndex; }
            set { _iDisableImageIndex = value; }
        }

        /// <summary>
        /// Menuitem state
        /// </summary>
        public new bool Enabled
        {
            get { return base.Enabled; }
            // This hides the base property, so the icon changes only when it is set through a
            // CtrlMenuItem or derived reference. Setting it passes the value to the base and shows
            // EnableImageIndex or DisableImageIndex; for example, with 5 and 6 set, Enabled =
            // false shows image 6.
            set
            {
                try
                {
                    base.Enabled = value;
                    base.ImageIndex = value ? _iEnabledImageIndex : _iDisableImageIndex;
                }
                catch (Exception ex)
                {
                    ExceptionHandler.ReThrowException(this, "Enabled.set", ex);
                    throw;
                }
            }
        }

        public string Info
        {
            // Write-only: updates the info button's text and is ignored for items without a
            // button.
            set
            {
                if (_btnInfo != null)
                {
                    _btnInfo.Text = value;
                }
            }
        }

        public Tps.Button InfoButton
        {
            get { return _btnInfo; }
        }

        public bool IsFixMenu
        {
            get { return _bFixedItem; }
        }

        #endregion

        /// <summary>
        /// Detaches the click handler before disposing the button and then nulls it, so InfoButton
        /// returns null afterwards. The base class is disposed even when this cleanup fails.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (_btnInfo != null)
                    {
                        _btnInfo.Click -= _btnInfo_Click;
                        _btnInfo.Dispose();
                        _btnInfo = null;
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.HandleException(this, "Dispose", e);
                }
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Project menu Item which can toggle between two states.
    /// </summary>
    internal class CtrlTwoStateMenuItem : CtrlMenuItem
    {
        /// <summary>
        /// Icon shown while the item is enabled and in the second state; it is 0 until
        /// SecondStateImageIndex is set.
        /// </summary>
        private int _iSecondImageIndex;
        private readonly string _strText1;
        private readonly string _strText2;
        /// <summary>
        /// Starts false, so a new item shows text1 and the normal enabled or disabled icon.
        /// </summary>
        private bool _bSecondStateActive;

        public CtrlTwoStateMenuItem(string text1, string text2, string info, bool haveButton, bool fixedMenu, object tag)
            : base(text1, info, haveButton, fixedMenu, tag)
        {
            _strText1 = text1;
            _strText2 = text2;
            _bSecondStateActive = false;
        }

        #region public properties

        public int SecondStateImageIndex
        {
            set { _iSecondImageIndex = value; }
        }

        public new bool Enabled
        {
            // Does nothing when the value is unchanged. Otherwise it refreshes the text for the
            // current state and lets CtrlMenuItem.Enabled choose the enabled or disabled icon. It
            // then replaces that icon with the second-state icon when enabling in the second
            // state. For example, with EnableImageIndex 1, second index 7 and the second state
            // active, Enabled = true shows 7 and text2.
            set
            {
                try
                {
                    //Do not change anything
                    if (base.Enabled == value)
                    {
                        return;
                    }

                    Text = (_bSecondStateActive) ? _strText2 : _strText1;

                    // base here is CtrlMenuItem, so this also sets the enabled or disabled icon,
                    // which the next step may override.
                    base.Enabled = value;

                    if (value && _bSecondStateActive)
                    {
                        base.ImageIndex = _iSecondImageIndex;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.ReThrowException(this, "Enabled.set", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Sets/Gets the flag refering to the second state
        /// </summary>
        public bool SecondStateActive
        {
            get { return _bSecondStateActive; }
            // Does nothing when the value is unchanged. Otherwise it swaps the text, and if the
            // item is enabled it either shows the second-state icon when entering that state or
            // re-runs CtrlMenuItem.Enabled = true to restore EnableImageIndex when leaving it.
            // While disabled only the text changes, and the icon follows on the next enable.
            set
            {
                try
                {
                    //no difference use the same state
                    if (_bSecondStateActive == value)
                    {
                        return;
                    }

                    _bSecondStateActive = value;

                    Text = (_bSecondStateActive) ? _strText2 : _strText1;

                    if (base.Enabled)
                    {
                        if (value && _bSecondStateActive)
                        {
                            base.ImageIndex = _iSecondImageIndex;
                        }
                        else
                        {
                            // Setting true on an already enabled item is how the normal enabled
                            // icon is reapplied.
                            base.Enabled = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.ReThrowException(this, "SecondStateActive.set", ex);
                    throw;
                }
            }
        }

        #endregion
    }
#endregion
}
