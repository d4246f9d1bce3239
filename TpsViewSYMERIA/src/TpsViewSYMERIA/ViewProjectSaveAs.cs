/*
 * Builds and runs the "save as" dialog that edits a robot project's title, details, version and
 * date, the program modules chosen for each robot task, and the system parameter files. The caller
 * assigns ProjectFile to load an existing project into the text editors and the per-task pages,
 * then shows the dialog. The TextChanged handlers limit lengths, strip double quotes and set
 * _bModified, while OK checks the title before closing. After closing, DataChanged reports whether
 * anything was edited, and the ProjectFile getter writes the edits back into the same
 * XmlProjectFile object it was given.
 */
using System;
using System.Globalization;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Helper;
using System.Diagnostics.CodeAnalysis;

namespace TpsViewSYMERIA
{
  /// <summary>
  /// Shows a dialog where a new project file shall be created.
  /// </summary>
  internal class ViewProjectSaveAs : TpsForm
  {
    private MenuItem mnuOK;
    private MenuItem mnuCancel;
    private TabControl tabControl1;
    private TabPage tabProjectData;
    private TabPage tabSystemParameter;
    private TpsLabel lblTitle;
    private DataEditor dteTitle;
    private DataEditor dteDate;
    private DataEditor dteDetails;
    private TpsLabel lblDetails;
    private DataEditor dteVersion;
    private TpsLabel lblVersion;
    private TpsLabel lblDate;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// This field contains the tab pages created for each task.
    /// </summary>
    private TabPage[] _tabPagesArray;
    /// <summary>
    /// This field contains the reference to the contents for each of the
    /// tab pages in the dialog for each task.
    /// The index for this array is the same as in the tabpage array above.
    /// </summary>
    private TpsCtrlProjectModule[] _tpsCtrlProjectModules;
    /// <summary>
    /// This field contains the reference to the contents of the
    /// system parameter tab page.
    /// </summary>
    private TpsCtrlProjectModule _tpsCtrlSystemParameters;
    /// <summary>
    /// Reference to the rapid kernel.
    /// </summary>
    private RapidKernel _rapKernel;
    /// <summary>
    /// The project file edited in this dialog.
    /// </summary>
    private XmlProjectFile _xmlProjectFile;
    /// <summary>
    /// True if the project data was modified.
    /// </summary>
    private bool _bModified;
    /// <summary>
    /// Constructor.
    /// </summary>
    public ViewProjectSaveAs()
    {
      try
      {
        // The kernel must be fetched before InitializeProjectModulePages, which sizes its arrays
        // and builds one page from each entry in _rapKernel.RapidTasks.
        _rapKernel = RapidKernel.GetInstance();

        // Required for designer support.
        InitializeComponent();
        //// usercontrol code initialization

        InitalizeText();

        // Runs after InitializeComponent, so the task pages and the system parameter page are
        // appended after the designer's project data tab, which stays first.
        InitializeProjectModulePages();
        mnuOK.Click += new EventHandler(this.mnuOK_Click);
        mnuCancel.Click += new EventHandler(this.mnuCancel_Click);

        // Starts unmodified; ProjectFile's setter clears this flag again after it fills the
        // editors.
        _bModified = false;
      }
      catch (Exception ex)
      {
        // The error is reported with the method name, and then the plain throw passes the original
        // exception on with its stack trace.
        ExceptionHandler.ReThrowException(this, "ViewProjectSaveAs", ex);
        throw;
      }
    }

    /// <summary>
    /// Initializes text
    /// </summary>
    private void InitalizeText()
    {
      // Replaces the designer's fixed English captions ("Title:", "Save as..") with localized
      // resource strings, so it must run after InitializeComponent has created the labels.
      tabProjectData.Text = GRM.GetString("TXT_PM_GRP_PROJECT_DATA");
      lblTitle.Title = GRM.GetString("TXT_PM_PRJ_TITLE");
      lblDetails.Title = GRM.GetString("TXT_PM_PRJ_DETAILS");
      lblVersion.Title = GRM.GetString("TXT_PM_PRJ_VERSION");
      lblDate.Title = GRM.GetString("TXT_PM_PRJ_DATE");
      this.Text = GRM.GetString("TXT_PRJ_SAVEAS_TITLE");
    }
    /// <summary>
    /// Initialize the project module tab pages, one tab page per task.
    /// </summary>
    private void InitializeProjectModulePages()
    {
      try
      {
        // Both arrays are sized by the task count, and slot i of each, like RapidTasks[i], belongs
        // to the same task; with zero tasks they are empty and only the system parameter page
        // follows.
        int index1;
        // Allocate the page fields array.
        this._tabPagesArray = new TabPage[_rapKernel.RapidTaskCount];

        this._tpsCtrlProjectModules = new TpsCtrlProjectModule[_rapKernel.RapidTaskCount];

        // The 1 first pages are static.
        // Create a page for each task.
        for (index1 = 0; index1 < _rapKernel.RapidTaskCount; index1++)
        {
          // Create a new project module view
          TpsCtrlProjectModule tpCtrlProjectModules = new TpsCtrlProjectModule(_rapKernel.RapidTasks[index1]);
          // Create a new tab tabPage
          TabPage tabPage = new TabPage
          {
            ImageIndex = -1,
            Location = new System.Drawing.Point(0, 40),
            Size = new System.Drawing.Size(636, 270),
            Text = _rapKernel.RapidTasks[index1].TaskName,
            TabIndex = index1 + 2
          };

          // Place the project module view in the current tab page
          tabPage.Controls.Add(tpCtrlProjectModules);

          // Keeping the control lets DataChanged, ProjectFile and Dispose reach each task page's
          // module list without walking the tab controls.
          this._tpsCtrlProjectModules[index1] = tpCtrlProjectModules;
          this._tabPagesArray[index1] = tabPage;

          this.tabControl1.Controls.Add(tabPage);
          tabControl1.TabPages.Add(tabPage);
        }

        // Create the system parameters tab page.
        // Create a new tab tabPage
        tabSystemParameter =
          new TabPage
          {
            ImageIndex = -1,
            Location = new System.Drawing.Point(0, 40),
            Size = new System.Drawing.Size(636, 270),
            Text = GRM.GetString("TXT_PRJ_SAVEAS_SYSTEM_PARAMTER"),
            TabIndex = _rapKernel.RapidTaskCount + 2
          };
        // Create a new project module view
        this._tpsCtrlSystemParameters = new TpsCtrlProjectModule(true);
        // Place the project module view in the current tab page
        this.tabSystemParameter.Controls.Add(this._tpsCtrlSystemParameters);

        // Added after the loop, so the system parameter page is always the last tab; with three
        // tasks, the task pages get TabIndex 2, 3 and 4 and this page gets 5.
        this.tabControl1.Controls.Add(tabSystemParameter);
        this.tabControl1.TabPages.Add(tabSystemParameter);
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "InitializeProjectModulePages", ex);
        throw;
      }
    }

    /// <summary>
    /// Disposal.
    /// </summary>
    /// <param name="disposing"></param>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    protected override void Dispose(bool disposing)
    {
      // The IsDisposed check makes a second Dispose call do nothing.
      if (!this.IsDisposed)
      {
        try
        {
          if (disposing)
          {
            // The inner catch reports errors from disposing the page controls so that the designer
            // components and base.Dispose are still released.
            try
            {
              if (_tpsCtrlProjectModules != null)
              {
                // For all task related tabPages, remove the controls that are placed in the page.
                for (int index = 0; index < this._tpsCtrlProjectModules.Length; index++)
                {
                  // Clearing each slot and then the array means DataChanged, which checks for
                  // null, returns false after disposal instead of reading disposed controls.
                  this._tpsCtrlProjectModules[index].Dispose();
                  this._tpsCtrlProjectModules[index] = null;
                }
                _tpsCtrlProjectModules = null;
              }
              if (_tpsCtrlSystemParameters != null)
              {
                _tpsCtrlSystemParameters.Dispose();
              }
              _tpsCtrlSystemParameters = null;
              _xmlProjectFile = null;
              _rapKernel = null;
            }
            catch (Exception exc)
            {
              ExceptionHandler.HandleException(this, "Dispose", exc);
            }
            if (components != null)
            {
              components.Dispose();
            }
          }
        }
        finally
        {
          // Runs in finally, so the base form is released even when disposing the components
          // throws.
          base.Dispose(disposing);
        }
      }
    }

    /// <summary>
    /// ValidateString.
    /// </summary>
    /// <param name="value">String be checked</param>
    /// <param name="c">out parameter with not allowed char if there is one</param>
    /// <returns>true if string is valid</returns>
    private static bool ValidateString(string value, out char c)
    {
      // The output char is a space when nothing fails; it only holds a real character when the
      // method returns false.
      c = ' ';
      foreach (char ch in value)
      {
        // Only letters, digits and underscore are accepted, so "Cell_1" passes, while "Cell 1"
        // returns false with c set to the space, and a double quote or a hyphen fails in the same
        // way; an empty string passes.
        if (!char.IsLetterOrDigit(ch) && ch != '_')
        {
          c = ch;
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// RemoveQuotes.
    /// </summary>
    /// <param name="value">String be removed from</param>
    /// <returns>String with removed quotes</returns>
    private static String RemoveQuotes(String value)
    {
      // Removes every double quote, not only those at the ends, so "A\"B\"" becomes "AB"; single
      // quotes are kept.
      return value.Replace("\"", "");
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources
              = new System.ComponentModel.ComponentResourceManager(typeof(ViewProjectSaveAs));
      this.tabControl1 = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabControl();
      this.tabProjectData = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage();
      this.lblTitle = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
      this.dteTitle = new DRAVEVIO.Robotics.Tps.Windows.Forms.DataEditor();
      this.dteDate = new DRAVEVIO.Robotics.Tps.Windows.Forms.DataEditor();
      this.dteDetails = new DRAVEVIO.Robotics.Tps.Windows.Forms.DataEditor();
      this.lblDetails = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
      this.dteVersion = new DRAVEVIO.Robotics.Tps.Windows.Forms.DataEditor();
      this.lblVersion = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
      this.lblDate = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
      this.mnuOK = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
      this.mnuCancel = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
      this.tabControl1.SuspendLayout();
      this.tabProjectData.SuspendLayout();
      this.SuspendLayout();
      // 
      // tabControl1
      // 
      this.tabControl1.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.tabControl1.Controls.Add(this.tabProjectData);
      this.tabControl1.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
      this.tabControl1.ImageList = null;
      this.tabControl1.Location = new System.Drawing.Point(3, 31);
      this.tabControl1.SelectedIndex = 0;
      this.tabControl1.Size = new System.Drawing.Size(636, 310);
      this.tabControl1.TabIndex = 13;
      this.tabControl1.TabPages.Add(this.tabProjectData);
      // 
      // tabProjectData
      // 
      this.tabProjectData.Controls.Add(this.lblTitle);
      this.tabProjectData.Controls.Add(this.dteTitle);
      this.tabProjectData.Controls.Add(this.dteDate);
      this.tabProjectData.Controls.Add(this.dteDetails);
      this.tabProjectData.Controls.Add(this.lblDetails);
      this.tabProjectData.Controls.Add(this.dteVersion);
      this.tabProjectData.Controls.Add(this.lblVersion);
      this.tabProjectData.Controls.Add(this.lblDate);
      this.tabProjectData.ImageIndex = -1;
      this.tabProjectData.Location = new System.Drawing.Point(0, 40);
      this.tabProjectData.Size = new System.Drawing.Size(636, 270);
      this.tabProjectData.TabIndex = 2;
      this.tabProjectData.Text = "project data";
      // 
      // lblTitle
      // 
      this.lblTitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.lblTitle.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
      this.lblTitle.Location = new System.Drawing.Point(16, 20);
      this.lblTitle.Multiline = true;
      this.lblTitle.Size = new System.Drawing.Size(150, 25);
      this.lblTitle.TabIndex = 14;
      this.lblTitle.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
      this.lblTitle.Title = "Title:";
      // 
      // dteTitle
      // 
      this.dteTitle.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.dteTitle.CaretVisible = false;
      this.dteTitle.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12;
      this.dteTitle.Location = new System.Drawing.Point(171, 15);
      this.dteTitle.Multiline = true;
      this.dteTitle.ScrollBars = System.Windows.Forms.ScrollBars.None;
      this.dteTitle.SelectionLength = 0;
      this.dteTitle.SelectionStart = 0;
      this.dteTitle.SelectionVisible = false;
      this.dteTitle.Size = new System.Drawing.Size(450, 35);
      this.dteTitle.TabIndex = 13;
      this.dteTitle.Text = "";
      this.dteTitle.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
      this.dteTitle.TextChanged += new System.EventHandler(this.dteTitle_TextChanged);
      // 
      // dteDate
      // 
      this.dteDate.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.dteDate.CaretVisible = false;
      this.dteDate.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12;
      this.dteDate.Location = new System.Drawing.Point(171, 226);
      this.dteDate.Multiline = true;
      this.dteDate.ScrollBars = System.Windows.Forms.ScrollBars.None;
      this.dteDate.SelectionLength = 0;
      this.dteDate.SelectionStart = 0;
      this.dteDate.SelectionVisible = false;
      this.dteDate.Size = new System.Drawing.Size(214, 35);
      this.dteDate.TabIndex = 12;
      this.dteDate.Text = "";
      this.dteDate.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
      this.dteDate.TextChanged += new System.EventHandler(this.dteDate_TextChanged);
      // 
      // dteDetails
      // 
      this.dteDetails.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.dteDetails.CaretVisible = false;
      this.dteDetails.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12;
      this.dteDetails.Location = new System.Drawing.Point(171, 67);
      this.dteDetails.Multiline = true;
      this.dteDetails.ScrollBars = System.Windows.Forms.ScrollBars.None;
      this.dteDetails.SelectionLength = 0;
      this.dteDetails.SelectionStart = 0;
      this.dteDetails.SelectionVisible = false;
      this.dteDetails.Size = new System.Drawing.Size(450, 90);
      this.dteDetails.TabIndex = 8;
      this.dteDetails.Text = "";
      this.dteDetails.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
      this.dteDetails.TextChanged += new System.EventHandler(this.dteDetails_TextChanged);
      // 
      // lblDetails
      // 
      this.lblDetails.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.lblDetails.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
      this.lblDetails.Location = new System.Drawing.Point(15, 67);
      this.lblDetails.Multiline = true;
      this.lblDetails.Size = new System.Drawing.Size(150, 25);
      this.lblDetails.TabIndex = 7;
      this.lblDetails.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
      this.lblDetails.Title = "Details";
      // 
      // dteVersion
      // 
      this.dteVersion.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.dteVersion.CaretVisible = false;
      this.dteVersion.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12;
      this.dteVersion.Location = new System.Drawing.Point(171, 174);
      this.dteVersion.Multiline = true;
      this.dteVersion.ScrollBars = System.Windows.Forms.ScrollBars.None;
      this.dteVersion.SelectionLength = 0;
      this.dteVersion.SelectionStart = 0;
      this.dteVersion.SelectionVisible = false;
      this.dteVersion.Size = new System.Drawing.Size(214, 35);
      this.dteVersion.TabIndex = 10;
      this.dteVersion.Text = "";
      this.dteVersion.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
      this.dteVersion.TextChanged += new System.EventHandler(this.dteVersion_TextChanged);
      // 
      // lblVersion
      // 
      this.lblVersion.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.lblVersion.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
      this.lblVersion.Location = new System.Drawing.Point(16, 180);
      this.lblVersion.Multiline = true;
      this.lblVersion.Size = new System.Drawing.Size(150, 25);
      this.lblVersion.TabIndex = 9;
      this.lblVersion.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
      this.lblVersion.Title = "Version";
      // 
      // lblDate
      // 
      this.lblDate.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.lblDate.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
      this.lblDate.Location = new System.Drawing.Point(15, 230);
      this.lblDate.Multiline = true;
      this.lblDate.Size = new System.Drawing.Size(150, 25);
      this.lblDate.TabIndex = 11;
      this.lblDate.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
      this.lblDate.Title = "Date";
      // 
      // mnuOK
      // 
      this.mnuOK.Checked = false;
      this.mnuOK.DockToRight = true;
      this.mnuOK.Enabled = true;
      this.mnuOK.Image = ((System.Drawing.Image)(resources.GetObject("mnuOK.Image")));
      this.mnuOK.ImageSelected = null;
      this.mnuOK.Index = 0;
      this.mnuOK.Pressed = false;
      this.mnuOK.Toggle = false;
      this.mnuOK.Width = 128;
      // 
      // mnuCancel
      // 
      this.mnuCancel.Checked = false;
      this.mnuCancel.DockToRight = true;
      this.mnuCancel.Enabled = true;
      this.mnuCancel.Image = ((System.Drawing.Image)(resources.GetObject("mnuCancel.Image")));
      this.mnuCancel.ImageSelected = null;
      this.mnuCancel.Index = 1;
      this.mnuCancel.Pressed = false;
      this.mnuCancel.Width = 128;
      // 
      // ViewProjectSaveAs
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
      this.Controls.Add(this.tabControl1);
      this.MainMenu.MenuItems.Add(this.mnuOK);
      this.MainMenu.MenuItems.Add(this.mnuCancel);
      this.Size = new System.Drawing.Size(640, 390);
      this.Text = "Save as..";
      this.Controls.SetChildIndex(this.tabControl1, 0);
      this.tabControl1.ResumeLayout(false);
      this.tabProjectData.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    #endregion //Windows Form Designer generated code

    #region Implementation of class members

    /// <summary>
    /// Occurs when selecting ok button
    /// </summary>
    /// <param name="sender">sender object</param>
    /// <param name="e">event arguments</param>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void mnuOK_Click(object sender, EventArgs e)
    {
      try
      {
        // A title of only spaces counts as empty, so the dialog stays open and shows the message.
        if (dteTitle.Text.Trim().Length == 0)
        {
          // Can't Accept empty name.
          GTPUMessageBox.Show(this, null, GRM.GetString("TXT_PRJ_SAVEAS_ENTER_VALID_TITLE"), null);
        }
        else
        {
          char c;
          // The check runs on the untrimmed text, so a leading or trailing space is reported as a
          // not-allowed character.
          if (ValidateString(dteTitle.Text, out c))
          {
            // Only this path sets OK; every failed check leaves the dialog open for another try.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.CloseMe();
          }
          else
          {
            GTPUMessageBox.Show(this,
                                   null,
                                   string.Format(CultureInfo.InvariantCulture,
                                                 GRM.GetString("TXT_PRJ_SAVEAS_NOT_ALLOWED_CHAR"),
                                                 c));
          }

        }
      }
      catch (Exception exc)
      {
        // Errors are handled here and not rethrown, because this runs as a menu event handler.
        ExceptionHandler.HandleException(this, "mnuOK_Click", exc);
      }
    }
    /// <summary>
    /// Occurs when selecting cancel button
    /// </summary>
    /// <param name="sender">sender object</param>
    /// <param name="e">event arguments</param>
    private void mnuCancel_Click(object sender, EventArgs e)
    {
      // Cancel closes without any checks; the caller tells the outcome apart by DialogResult.
      this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.CloseMe();
    }
    #endregion //Implementation of class members

    /// <summary>
    /// Gives the user the possibility to check if something in the dialog was modified and shall be saved to disk.
    /// </summary>
    public bool DataChanged
    {
      get
      {
        try
        {
          // The text fields are checked first, then each task page, then the system parameter
          // page, and the first change found ends the search.
          if (_bModified)
          {
            return true;
          }
          // The null checks keep this property usable after Dispose has cleared the arrays, in
          // which case it only reflects _bModified.
          if (_tpsCtrlProjectModules != null)
          {
            foreach (TpsCtrlProjectModule tpsCtrlProjectModule in _tpsCtrlProjectModules)
            {
              if (tpsCtrlProjectModule != null && tpsCtrlProjectModule.Modified)
              {
                return true;
              }
            }
          }
          if (_tpsCtrlSystemParameters != null)
          {
            if (_tpsCtrlSystemParameters.Modified)
            {
              return true;
            }
          }
        }
        catch (Exception exc)
        {
          ExceptionHandler.ReThrowException(this, "DataChanged.get", exc);
          throw;
        }
        // Reached only when neither the text fields nor any page reports a change.
        return false;
      }
    }

    /// <summary>
    /// Returns the new project file.
    /// </summary>
    internal XmlProjectFile ProjectFile
    {
      get
      {
        try
        {
          // The four text fields are copied only when one of their TextChanged handlers ran after
          // the setter; quotes are removed and the text trimmed, so a details text of " \"x\" " is
          // stored as "x".
          if (this._bModified)
          {
            _xmlProjectFile.Title = RemoveQuotes(dteTitle.Text).Trim();
            _xmlProjectFile.Details = RemoveQuotes(dteDetails.Text).Trim();
            _xmlProjectFile.Version = RemoveQuotes(dteVersion.Text).Trim();
            _xmlProjectFile.Date = RemoveQuotes(dteDate.Text).Trim();
          }

          // Requires the setter to have run first, since it writes into _xmlProjectFile and reads
          // every slot of _tpsCtrlProjectModules without a null check.
          foreach (TpsCtrlProjectModule tpsCtrlProjectModule in _tpsCtrlProjectModules)
          {
            if (tpsCtrlProjectModule.Modified)
            {
              for (int index = 0; index < _xmlProjectFile.RapidModules.Count; index++)
              {
                // Pages are matched to project entries by task name, ignoring case; when no entry
                // has the page's task name, that page's changes are not written anywhere.
                if (tpsCtrlProjectModule.TaskName.Equals(_xmlProjectFile.RapidModules[index].TaskName,
                                           StringComparison.OrdinalIgnoreCase))
                {
                  // The whole module list of the task is replaced by the page's list items in list
                  // order, not merged with the old names.
                  _xmlProjectFile.RapidModules[index].ModuleNames.Clear();
                  foreach (ListViewItem itemView in tpsCtrlProjectModule.ProjectModules.Items)
                  {
                    _xmlProjectFile.RapidModules[index].ModuleNames.Add(itemView.Text);
                  }

                  // Only the first entry with a matching task name is updated.
                  break;
                }
              }
            }
          }
          // The system parameter list is also replaced as a whole, and only when its page reports
          // a change.
          if (_tpsCtrlSystemParameters.Modified)
          {
            _xmlProjectFile.SystemParameter.Clear();
            foreach (ListViewItem itemView in _tpsCtrlSystemParameters.ProjectModules.Items)
            {
              _xmlProjectFile.SystemParameter.Add(itemView.Text);
            }
          }
        }
        catch (Exception exc)
        {
          ExceptionHandler.ReThrowException(this, "ProjectFile.get", exc);
          throw;
        }
        // Returns the same object that was assigned to the setter, now holding the edits.
        return _xmlProjectFile;
      }

      set
      {
        try
        {
          // The object is kept by reference, and the getter later writes into it.
          this._xmlProjectFile = value;

          this.dteTitle.Text = _xmlProjectFile.Title.Trim();
          this.dteDetails.Text = _xmlProjectFile.Details.Trim();
          this.dteVersion.Text = _xmlProjectFile.Version.Trim();
          // The stored date is not loaded; the field always starts at today's date in
          // year-month-day form.
          this.dteDate.Text = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

          foreach (TpsCtrlProjectModule tpsCtrlProjectModule in this._tpsCtrlProjectModules)
          {
            for (int index1 = 0; index1 < _xmlProjectFile.RapidModules.Count; index1++)
            {
              // Each task page takes the module names of the first entry whose task name matches,
              // ignoring case; a task with no entry keeps an empty list.
              if (tpsCtrlProjectModule.TaskName.Equals(_xmlProjectFile.RapidModules[index1].TaskName,
                                         StringComparison.OrdinalIgnoreCase))
              {
                for (int index2 = 0; index2 < _xmlProjectFile.RapidModules[index1].ModuleNames.Count; index2++)
                {
                  tpsCtrlProjectModule.AddProjectModules(_xmlProjectFile.RapidModules[index1].ModuleNames[index2]);
                }
                break;
              }
            }
            // The module icons are refreshed on every task page, even one that got no modules.
            tpsCtrlProjectModule.UpdateControllerModuleIcons();
            // Cleared after loading, so the modules added above do not count as user changes in
            // DataChanged or in the getter.
            tpsCtrlProjectModule.Modified = false;
          }

          // All stored system parameter files are added to the last page in their stored order.
          for (int index = 0; index < _xmlProjectFile.SystemParameter.Count; index++)
          {
            _tpsCtrlSystemParameters.AddSystemParameter(_xmlProjectFile.SystemParameter[index]);
          }
          // The system parameter page is not reset to unmodified here, unlike the task pages.
          _tpsCtrlSystemParameters.UpdateControllerModuleIcons();
          // needed if we open an existing project.
          _bModified = false;
        }
        catch (Exception exc)
        {
          ExceptionHandler.ReThrowException(this, "ProjectFile.set", exc);
          throw;
        }
      }
    }

    /// <summary>
    /// Occurs when title textbox has changed
    /// </summary>
    /// <param name="sender">sender object</param>
    /// <param name="e">event arguments</param>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void dteTitle_TextChanged(object sender, EventArgs e)
    {
      try
      {
        // Any change, including the text assignments made by the setter, marks the text fields as
        // modified until the setter clears the flag.
        _bModified = true;
        // Titles over 25 characters are cut to the first 25, so a 30-character title keeps
        // characters 0 to 24 after the message.
        if (dteTitle.TextLength > 25)
        {
          // limit the chars in the title to max 25
          GTPUMessageBox.Show(this,
                                 null,
                                 String.Format(CultureInfo.InvariantCulture,
                                               GRM.GetString("TXT_PRJ_SAVEAS_TITLE_TO_LONG"),
                                               25),
                                 null);
          dteTitle.Text = dteTitle.Text.Substring(0, 25);
        }
        else if (dteTitle.Text.Trim().Length == 0)
        {
          // Because this is an else branch, the empty-title message is skipped when the text is
          // too long.
          GTPUMessageBox.Show(this,
                                 null,
                                 GRM.GetString("TXT_PRJ_SAVEAS_ENTER_VALID_TITLE"),
                                 null);
        }
        char c;
        // The character check runs before the quotes are removed, so typing a double quote shows
        // the not-allowed message and the quote is then stripped.
        if (!ValidateString(dteTitle.Text, out c))
        {
          // not allowed char in title
          GTPUMessageBox.Show(this,
                                 null,
                                 string.Format(CultureInfo.InvariantCulture,
                                               GRM.GetString("TXT_PRJ_SAVEAS_NOT_ALLOWED_CHAR"),
                                               c));
        }

        if (dteTitle.Text.IndexOf('\"') > -1)
        {
          // remove quotes from title
          dteTitle.Text = RemoveQuotes(dteTitle.Text);
        }
      }
      catch (Exception exc)
      {
        // Errors are reported but not rethrown, because this is a UI event handler.
        ExceptionHandler.HandleException(this, "dteTitle_TextChanged", exc);
      }
    }
    /// <summary>
    /// Occurs when details textbox has changed
    /// </summary>
    /// <param name="sender">sender object</param>
    /// <param name="e">event arguments</param>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void dteDetails_TextChanged(object sender, EventArgs e)
    {
      try
      {
        // Details allow any characters; only the length and double quotes are restricted here.
        _bModified = true;
        // limit the chars in the details to max 80
        if (dteDetails.TextLength > 80)
        {
          GTPUMessageBox.Show(this,
                                 null,
                                 string.Format(CultureInfo.InvariantCulture,
                                               GRM.GetString("TXT_PRJ_SAVEAS_DETAILS_TO_LONG"),
                                               80),
                                 null);
          // Over 80 characters the text is cut to its first 80, so a 95-character entry loses its
          // last 15.
          dteDetails.Text = dteDetails.Text.Substring(0, 80);
        }

        // A quote is removed from anywhere in the text, so details that are quoted in full lose
        // both quotes.
        if (dteDetails.Text.IndexOf('\"') > -1)
        {
          // remove quotes from details
          dteDetails.Text = RemoveQuotes(dteDetails.Text);
        }

      }
      catch (Exception exc)
      {
        ExceptionHandler.HandleException(this, "dteDetails_TextChanged", exc);
      }
    }
    /// <summary>
    /// Occurs when version textbox has changed
    /// </summary>
    /// <param name="sender">sender object</param>
    /// <param name="e">event arguments</param>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void dteVersion_TextChanged(object sender, EventArgs e)
    {
      try
      {
        _bModified = true;
        // The version is limited to 15 characters, with no check on which characters it holds.
        if (dteVersion.TextLength > 15)
        {
          // limit the chars in the version to max 15
          GTPUMessageBox.Show(this,
                                 null,
                                 string.Format(CultureInfo.InvariantCulture,
                                               GRM.GetString("TXT_PRJ_SAVEAS_VERSION_TO_LONG"), 15),
                                 null);
          // Keeps characters 0 to 14, so "1.2.3-release-candidate" becomes "1.2.3-release-c".
          dteVersion.Text = dteVersion.Text.Substring(0, 15);
        }

        if (dteVersion.Text.IndexOf('\"') > -1)
        {
          // remove quotes from version
          dteVersion.Text = RemoveQuotes(dteVersion.Text);
        }
      }
      catch (Exception exc)
      {
        ExceptionHandler.HandleException(this, "dteVersion_TextChanged", exc);
      }
    }
    /// <summary>
    /// Occurs when date textbox has changed
    /// </summary>
    /// <param name="sender">sender object</param>
    /// <param name="e">event arguments</param>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void dteDate_TextChanged(object sender, EventArgs e)
    {
      try
      {
        _bModified = true;
        // The date is free text limited to 15 characters; nothing checks that it is a real date.
        if (dteDate.TextLength > 15)
        {
          // limit the chars in the date to max 15
          GTPUMessageBox.Show(this,
                                 null,
                                 string.Format(CultureInfo.InvariantCulture,
                                               GRM.GetString("TXT_PRJ_SAVEAS_DATE_TO_LONG"), 15),
                                 null);
          dteDate.Text = dteDate.Text.Substring(0, 15);
        }
        else if (dteDate.TextLength == 0)
        {
          // A field cleared to empty is filled again with the current date, so the date is never
          // left empty in the dialog.
          dteDate.Text = DateTime.Now.ToString("yyy-MM-dd", CultureInfo.InvariantCulture);
        }
        // Quotes are removed after the length check, so a shortened date can still have a quote
        // stripped.
        if (dteDate.Text.IndexOf('\"') > -1)
        {
          // remove quotes from date
          dteDate.Text = RemoveQuotes(dteDate.Text);
        }
      }
      catch (Exception exc)
      {
        ExceptionHandler.HandleException(this, "dteDate_TextChanged", exc);
      }
    }
  }
}
