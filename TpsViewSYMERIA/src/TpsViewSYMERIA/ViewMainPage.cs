/*
 * Builds the machine-tending start screen and routes the operator to its child views. A splash
 * image covers the buttons until both a fixed startup timer and the first activation have
 * happened. Install gets the controller and Rapid kernel singletons, loads the project, sets up
 * the buttons and then opens the error log or arms the production auto-launch. Each button or menu
 * handler pauses controller update timer 1, closes any earlier instance of its view, and opens a
 * fresh one. The matching Closed handler disposes it and passes the selected Rapid task back. The
 * CODE_ANALYSIS symbol keeps the SuppressMessage attributes on the handlers that catch every
 * exception.
 */
#define CODE_ANALYSIS
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.EventLogDomain;
using DRAVEVIO.Robotics.Controllers.SystemInfoDomain;
using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.ScreenMaker.Windows.Forms;
using DRAVEVIO.Robotics.Helper;

using Button = DRAVEVIO.Robotics.Tps.Windows.Forms.Button;
using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;
using PictureBox = DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox;
using Timer = System.Windows.Forms.Timer;
using Brushes = DRAVEVIO.Robotics.Helper.Brushes;
using Pens = DRAVEVIO.Robotics.Helper.Pens;

namespace TpsViewSYMERIA
{
    /// <summary>
    /// Start page hosted by the pendant framework. It must be installed through
    /// ITpsViewSetup.Install before the buttons can do anything, and it keeps at most one open
    /// instance of each child view.
    /// </summary>
    internal class ViewMainPage : TpsForm, ITpsViewSetup, ITpsViewActivation
    {
        private Button btnProduction;
        private Button btnSignals;
        private Button btnSetup;
        private TpsLabel lblProjectManager;
        private TpsLabel lblProduction;
        private TpsLabel lblSignals;
        private TpsLabel lblSetup;
        private Button btnProjectManager;
        private MenuItem mnuErrorLogs;
        private MenuItem mnuSettings;
        private MenuItem mnuDialogProgStart;
        private MenuItem mnuDialogHomeRun;
        private MenuItem mnuDialogGripper;
        /// <summary>
        /// Full-size image drawn over every other control while the view is loading. It is hidden
        /// and its image released once startup has finished.
        /// </summary>
        private PictureBox picSplash;
        private PictureBox picTitle;
        private TpsLabel lblVersion;
        private TpsLabel lblIsLoading;
        /// <summary>
        /// One-shot minimum splash duration (designer interval 4000 ms). It is started in the
        /// constructor and stops itself on its first tick.
        /// </summary>
        private Timer timStartUp;
        /// <summary>
        /// One-shot timer that opens the production view without user input. Install sets its
        /// interval from the kernel, and any user action on this page stops it.
        /// </summary>
        private Timer timLaunchProduction;

        public ViewMainPage()
        {
            InitializeComponent();
            // The splash and loading label are raised above the buttons so the half-built page
            // cannot be seen or clicked before startup completes.
            picSplash.BringToFront();
            lblIsLoading.BringToFront();

            // The splash hides only after both the first Activate and the first timStartUp tick.
            // This flag tells whichever comes second to hide it.
            _bStartUp = true;
            timStartUp.Enabled = true;

            // The text resource manager must exist before InitializeText and every later
            // GRM.GetString call.
            GRM.CreateTextResourceManager("TpsViewSYMERIA");
            InitializeText();

            // These menu items are not wired in InitializeComponent, so their click handlers are
            // attached here.
            mnuDialogGripper.Click += new EventHandler(mnuDialogGripper_Click);
            mnuDialogHomeRun.Click += new EventHandler(mnuDialogHomeRun_Click);
            mnuDialogProgStart.Click += new EventHandler(mnuDialogProgStart_Click);
            mnuErrorLogs.Click += new EventHandler(mnuErrorLogs_Click);
        }

        /// <summary>
        /// Replaces the designer's fixed English captions with localized resource strings. It runs
        /// once from the constructor.
        /// </summary>
        private void InitializeText()
        {
            lblProjectManager.Title = GRM.GetString("TXT_MAIN_PROJECT");
            lblProduction.Title = GRM.GetString("TXT_MAIN_PRODUCTION");
            lblSignals.Title = GRM.GetString("TXT_MAIN_SIGNALS");
            lblSetup.Title = GRM.GetString("TXT_MAIN_SETUP");
            // The version text comes from the first installed additional option whose name starts
            // with "RWM". If there is no match or the lookup fails, it shows "0.0.0".
            lblVersion.Title = string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_MAIN_VERSION"), GetAddOptionVersion("RWM"));
            mnuDialogProgStart.Text = GRM.GetString("TXT_MAIN_MNU_PRODUCTION");
            mnuDialogHomeRun.Text = GRM.GetString("TXT_MAIN_MNU_HOMERUN");
            mnuDialogGripper.Text = GRM.GetString("TXT_MAIN_MNU_GRIPPER");
            // The title starts out as "no project". UpdateFormTitle replaces it once Install has
            // loaded a project.
            Text = string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_MAIN_TITLE"), GRM.GetString("TXT_MAIN_UNKNOWN_PROJECT"));
        }

        #region Dispose
        /// <summary>
        /// Cleans up every child view, the shared helpers and the singletons. A failure in that
        /// cleanup is reported and does not escape.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void Dispose(bool disposing)
        {
            // Guards against a second Dispose call running the cleanup again on released objects.
            if (!IsDisposed)
            {
                try
                {
                    if (disposing == true)
                    {
                        // Both timers are stopped first so that a pending tick cannot open a view
                        // or touch the splash while the form is being torn down.
                        timStartUp.Enabled = false;
                        timLaunchProduction.Enabled = false;
                        ErrLog.ErrorLogChanged -= new EventHandler(ErrLog_ErrorLogChanged);
                        if (null != _panMessageHeader)
                        {
                            _panMessageHeader.Dispose();
                        }

                        if (null != _frmErroLog)
                        {
                            // The Closed handler is detached before Dispose so that disposing the
                            // view cannot re-enter _frmErroLog_Closed, which would dispose it a
                            // second time.
                            _frmErroLog.Closed -= new EventHandler(_frmErroLog_Closed);
                            _frmErroLog.Dispose();

                        }
                        _frmErroLog = null;

                        if (null != _frmProjectManager)
                        {
                            _frmProjectManager.Closed -= new EventHandler(_frmProjectManager_Closed);
                            _frmProjectManager.Dispose();

                        }
                        _frmProjectManager = null;

                        if (null != _frmProduction)
                        {
                            _frmProduction.Closed -= new EventHandler(_frmProduction_Closed);
                            _frmProduction.Dispose();
                        }
                        _frmProduction = null;

                        if (null != _frmSignalView)
                        {
                            _frmSignalView.Closed -= new EventHandler(_frmSignalView_Closed);
                            _frmSignalView.Dispose();
                        }
                        _frmSignalView = null;

                        if (null != _frmSetupView)
                        {
                            _frmSetupView.Closed -= new EventHandler(_frmSetupView_Closed);
                            _frmSetupView.Dispose();
                        }
                        _frmSetupView = null;

                        // The message handling, brushes and pens released here are static and
                        // shared, so no other view may use them after this page is gone.
                        MessageHandling.Dispose();

                        // Dispose shared static resources
                        Brushes.Dispose();
                        Pens.Dispose();

                        // The task reference is only dropped, not disposed, because it belongs to
                        // the kernel, which is disposed just below.
                        _selectedTask = null;
                        if (null != _rapKernel)
                        {
                            _rapKernel.Dispose();
                        }
                        _rapKernel = null;

                        if (null != _dravevioCtrl)
                        {
                            _dravevioCtrl.Dispose();
                        }
                        _dravevioCtrl = null;

                    }
                }
                catch (Exception Exc)
                {
                    ExceptionHandler.HandleException(this, "Dispose", Exc);
                }
                finally
                {
                    // The base Dispose runs even when cleanup threw, so the form's own handle and
                    // controls are always released.
                    base.Dispose(disposing);
                }
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Chooses one of three titles. A loaded project with a title gives "&lt;title&gt;
        /// [&lt;project label&gt;: &lt;project title&gt;]". With no title but a visible project
        /// button, the unknown-project text takes its place. Otherwise the plain title is used,
        /// which is also the case while the kernel is null.
        /// </summary>
        private void UpdateFormTitle()
        {
            // Titles are skipped when the kernel is null, which happens if Install never obtained
            // it.
            if (null != _rapKernel)
            {
                ProjectInfo prjInfo = _rapKernel.CurrentProject;
                if (false == string.IsNullOrEmpty(prjInfo.Title))
                {
                    Text = string.Format(CultureInfo.InvariantCulture, "{0} [{1}: {2}]", GRM.GetString("TXT_MAIN_TITLE"),
                        GRM.GetString("TXT_MAIN_PROJECT"), _rapKernel.CurrentProject.Title);
                    return;
                }
            }
            if (null != _rapKernel && false == _rapKernel.HideProjectButton)
            {
                Text = string.Format(CultureInfo.InvariantCulture, 
                    "{0} [{1}: {2}]", GRM.GetString("TXT_MAIN_TITLE"),
                    GRM.GetString("TXT_MAIN_PROJECT"),
                    GRM.GetString("TXT_MAIN_UNKNOWN_PROJECT"));
            }
            else
            {
                Text = GRM.GetString("TXT_MAIN_TITLE");
            }
        }

        /// <summary>
        /// Enables the navigation buttons from what the loaded project contains. It only ever
        /// enables buttons, so a button stays in its earlier state when the kernel has no tasks.
        /// </summary>
        private void UpdateButtons()
        {

            try
            {
                if (null != _rapKernel && null != _rapKernel.RapidTasks && _rapKernel.RapidTaskCount > 0)
                {
                    bool bSetupExists = false;
                    // The loop does not stop at the first match. Setup is enabled if any task has
                    // at least one setup menu entry.
                    foreach (RapidTask tsk in _rapKernel.RapidTasks)
                    {
                        if (tsk.SetupMenuDataList.Count > 0)
                        {
                            bSetupExists = true;
                        }
                    }
                    btnSignals.Enabled = _rapKernel.HasSignalPages;
                    btnSetup.Enabled = bSetupExists;
                    btnProduction.Enabled = true;
                    // The project button also depends on the current user's ManageProjects
                    // application grant, not only on the project contents.
                    btnProjectManager.Enabled = UserAuthorization.CheckApplicationGrant(ApplicationGrant.ManageProjects);
                }
                // The info icon marks the error-log menu when entries already exist. It is never
                // cleared here.
                if (ErrLog.NoOfErrorLogs > 0)
                {
                    mnuErrorLogs.Image = Properties.Resources.Info32;
                }
            }
            catch (Exception Exc)
            {
                // The exception is handed to the helper and then rethrown, so the caller's own
                // catch (Install or a Closed handler) reports it.
                ExceptionHandler.ReThrowException(this, "UpdateButtons", Exc);
                throw;
            }
        }

        /// <summary>
        /// When the project button is hidden, the remaining three buttons are spread with equal
        /// gaps across the client width and each label is centered under its button. All buttons
        /// are assumed to share btnProduction's width.
        /// </summary>
        private void ArrangeButtons()
        {
            try
            {
                if (null != _rapKernel && _rapKernel.HideProjectButton)
                {
                    // Center the Production, Signal and Setup buttons
                    btnProjectManager.Visible = false;
                    lblProjectManager.Visible = false;
                    // Example with a client width of 640 and 96-pixel buttons: (640 - 288) / 4 =
                    // 88. Production sits at 88, Signals at 88*2+96 = 272 and Setup at 88*3+192 =
                    // 456.
                    int marginBetweenButton = (ClientRectangle.Width - 3 * btnProduction.Width) / 4;
                    // With a 96-pixel button and a 112-pixel label this is (96 - 112) / 2 = -8, so
                    // each label starts 8 pixels left of its button and overhangs it equally on
                    // both sides.
                    int marginWithinButton = (btnProduction.Width - lblProduction.Width) / 2;

                    btnProduction.Left = marginBetweenButton;
                    lblProduction.Left = btnProduction.Left + marginWithinButton;

                    btnSignals.Left = marginBetweenButton * 2 + btnSignals.Width;
                    lblSignals.Left = btnSignals.Left + marginWithinButton;

                    btnSetup.Left = marginBetweenButton * 3 + btnSignals.Width * 2;
                    lblSetup.Left = btnSetup.Left + marginWithinButton;
                }

            }
            catch (Exception Exc)
            {
                ExceptionHandler.ReThrowException(this, "ArrangeButtons", Exc);
                throw;
            }
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewMainPage));
            this.btnProjectManager = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
            this.btnProduction = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
            this.btnSignals = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
            this.btnSetup = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
            this.lblProjectManager = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.lblProduction = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.lblSignals = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.lblSetup = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.mnuErrorLogs = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.mnuSettings = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.mnuDialogProgStart = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.mnuDialogHomeRun = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.mnuDialogGripper = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.picSplash = new DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox();
            this.picTitle = new DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox();
            this.lblVersion = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.lblIsLoading = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.timStartUp = new System.Windows.Forms.Timer();
            this.timLaunchProduction = new System.Windows.Forms.Timer();
            this.SuspendLayout();
            // 
            // btnProjectManager
            // 
            this.btnProjectManager.BackColor = System.Drawing.SystemColors.Control;
            this.btnProjectManager.BackgroundImage = null;
            this.btnProjectManager.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.btnProjectManager.Enabled = false;
            this.btnProjectManager.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            this.btnProjectManager.Image = ((System.Drawing.Image)(resources.GetObject("btnProjectManager.Image")));
            this.btnProjectManager.Location = new System.Drawing.Point(55, 187);
            this.btnProjectManager.Size = new System.Drawing.Size(96, 96);
            this.btnProjectManager.TabIndex = 0;
            this.btnProjectManager.Text = "";
            this.btnProjectManager.TextAlign = default(DRAVEVIO.Robotics.Tps.Windows.Forms.ContentAlignmentDRAVEVIO);
            this.btnProjectManager.Click += new System.EventHandler(this.btnProjectManager_Click);
            // 
            // btnProduction
            // 
            this.btnProduction.BackColor = System.Drawing.SystemColors.Control;
            this.btnProduction.BackgroundImage = null;
            this.btnProduction.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.btnProduction.Enabled = false;
            this.btnProduction.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            this.btnProduction.Image = ((System.Drawing.Image)(resources.GetObject("btnProduction.Image")));
            this.btnProduction.Location = new System.Drawing.Point(202, 187);
            this.btnProduction.Size = new System.Drawing.Size(96, 96);
            this.btnProduction.TabIndex = 1;
            this.btnProduction.Text = "";
            this.btnProduction.TextAlign = default(DRAVEVIO.Robotics.Tps.Windows.Forms.ContentAlignmentDRAVEVIO);
            this.btnProduction.Click += new System.EventHandler(this.btnProduction_Click);
            // 
            // btnSignals
            // 
            this.btnSignals.BackColor = System.Drawing.SystemColors.Control;
            this.btnSignals.BackgroundImage = null;
            this.btnSignals.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.btnSignals.Enabled = false;
            this.btnSignals.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            this.btnSignals.Image = ((System.Drawing.Image)(resources.GetObject("btnSignals.Image")));
            this.btnSignals.Location = new System.Drawing.Point(349, 187);
            this.btnSignals.Size = new System.Drawing.Size(96, 96);
            this.btnSignals.TabIndex = 2;
            this.btnSignals.Text = "";
            this.btnSignals.TextAlign = default(DRAVEVIO.Robotics.Tps.Windows.Forms.ContentAlignmentDRAVEVIO);
            this.btnSignals.Click += new System.EventHandler(this.btnSignals_Click);
            // 
            // btnSetup
            // 
            this.btnSetup.BackColor = System.Drawing.SystemColors.Control;
            this.btnSetup.BackgroundImage = null;
            this.btnSetup.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.btnSetup.Enabled = false;
            this.btnSetup.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            this.btnSetup.Image = ((System.Drawing.Image)(resources.GetObject("btnSetup.Image")));
            this.btnSetup.Location = new System.Drawing.Point(496, 187);
            this.btnSetup.Size = new System.Drawing.Size(96, 96);
            this.btnSetup.TabIndex = 3;
            this.btnSetup.Text = "";
            this.btnSetup.TextAlign = default(DRAVEVIO.Robotics.Tps.Windows.Forms.ContentAlignmentDRAVEVIO);
            this.btnSetup.Click += new System.EventHandler(this.btnSetup_Click);
            // 
            // lblProjectManager
            // 
            this.lblProjectManager.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblProjectManager.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
            this.lblProjectManager.Location = new System.Drawing.Point(47, 289);
            this.lblProjectManager.Multiline = true;
            this.lblProjectManager.Size = new System.Drawing.Size(112, 18);
            this.lblProjectManager.TabIndex = 4;
            this.lblProjectManager.TextAlignment = System.Drawing.ContentAlignment.TopCenter;
            this.lblProjectManager.Title = "Project";
            this.lblProjectManager.WordWrap = true;
            // 
            // lblProduction
            // 
            this.lblProduction.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblProduction.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
            this.lblProduction.Location = new System.Drawing.Point(194, 289);
            this.lblProduction.Multiline = true;
            this.lblProduction.Size = new System.Drawing.Size(112, 18);
            this.lblProduction.TabIndex = 5;
            this.lblProduction.TextAlignment = System.Drawing.ContentAlignment.TopCenter;
            this.lblProduction.Title = "Production";
            this.lblProduction.WordWrap = true;
            // 
            // lblSignals
            // 
            this.lblSignals.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblSignals.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
            this.lblSignals.Location = new System.Drawing.Point(341, 289);
            this.lblSignals.Multiline = true;
            this.lblSignals.Size = new System.Drawing.Size(112, 18);
            this.lblSignals.TabIndex = 6;
            this.lblSignals.TextAlignment = System.Drawing.ContentAlignment.TopCenter;
            this.lblSignals.Title = "Signals";
            this.lblSignals.WordWrap = true;
            // 
            // lblSetup
            // 
            this.lblSetup.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblSetup.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
            this.lblSetup.Location = new System.Drawing.Point(488, 289);
            this.lblSetup.Multiline = true;
            this.lblSetup.Size = new System.Drawing.Size(112, 18);
            this.lblSetup.TabIndex = 7;
            this.lblSetup.TextAlignment = System.Drawing.ContentAlignment.TopCenter;
            this.lblSetup.Title = "Setup";
            this.lblSetup.WordWrap = true;
            // 
            // mnuErrorLogs
            // 
            this.mnuErrorLogs.Checked = false;
            this.mnuErrorLogs.DockToRight = true;
            this.mnuErrorLogs.Enabled = true;
            this.mnuErrorLogs.Image = null;
            this.mnuErrorLogs.ImageSelected = null;
            this.mnuErrorLogs.Index = 1;
            this.mnuErrorLogs.Pressed = false;
            this.mnuErrorLogs.Width = 128;
            // 
            // mnuSettings
            // 
            this.mnuSettings.Checked = false;
            this.mnuSettings.DockToRight = false;
            this.mnuSettings.Enabled = true;
            this.mnuSettings.Image = null;
            this.mnuSettings.ImageSelected = null;
            this.mnuSettings.Index = 0;
            this.mnuSettings.Pressed = false;
            this.mnuSettings.Width = 128;
            // 
            // mnuDialogProgStart
            // 
            this.mnuDialogProgStart.Checked = false;
            this.mnuDialogProgStart.DockToRight = false;
            this.mnuDialogProgStart.Enabled = true;
            this.mnuDialogProgStart.Image = null;
            this.mnuDialogProgStart.ImageSelected = null;
            this.mnuDialogProgStart.Index = -1;
            this.mnuDialogProgStart.Pressed = false;
            this.mnuDialogProgStart.Width = 128;
            this.mnuDialogProgStart.Text = "Confirm start of production";
            // 
            // mnuDialogHomeRun
            // 
            this.mnuDialogHomeRun.Checked = false;
            this.mnuDialogHomeRun.DockToRight = false;
            this.mnuDialogHomeRun.Enabled = true;
            this.mnuDialogHomeRun.Image = null;
            this.mnuDialogHomeRun.ImageSelected = null;
            this.mnuDialogHomeRun.Index = -1;
            this.mnuDialogHomeRun.Pressed = false;
            this.mnuDialogHomeRun.Width = 128;
            this.mnuDialogHomeRun.Text = "Confirm Home Run request";
            // 
            // mnuDialogGripper
            // 
            this.mnuDialogGripper.Checked = false;
            this.mnuDialogGripper.DockToRight = false;
            this.mnuDialogGripper.Enabled = true;
            this.mnuDialogGripper.Image = null;
            this.mnuDialogGripper.ImageSelected = null;
            this.mnuDialogGripper.Index = -1;
            this.mnuDialogGripper.Pressed = false;
            this.mnuDialogGripper.Width = 128;
            this.mnuDialogGripper.Text = "Confirm gripper control";
            // 
            // picSplash
            // 
            this.picSplash.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.picSplash.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            this.picSplash.Image = ((System.Drawing.Image)(resources.GetObject("picSplash.Image")));
            this.picSplash.Location = new System.Drawing.Point(0, 0);
            this.picSplash.Size = new System.Drawing.Size(640, 389);
            this.picSplash.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
            this.picSplash.TabIndex = 15;
            // 
            // picTitle
            // 
            this.picTitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.picTitle.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            this.picTitle.Image = ((System.Drawing.Image)(resources.GetObject("picTitle.Image")));
            this.picTitle.Location = new System.Drawing.Point(0, 50);
            this.picTitle.Size = new System.Drawing.Size(640, 99);
            this.picTitle.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
            this.picTitle.TabIndex = 16;
            // 
            // lblVersion
            // 
            this.lblVersion.BackColor = System.Drawing.Color.Transparent;
            this.lblVersion.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblVersion.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
            this.lblVersion.Location = new System.Drawing.Point(423, 113);
            this.lblVersion.Multiline = true;
            this.lblVersion.Size = new System.Drawing.Size(169, 19);
            this.lblVersion.TabIndex = 17;
            this.lblVersion.TextAlignment = System.Drawing.ContentAlignment.TopCenter;
            this.lblVersion.Title = "Version: 5.15.00";
            // 
            // lblIsLoading
            // 
            this.lblIsLoading.BackColor = System.Drawing.Color.Transparent;
            this.lblIsLoading.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblIsLoading.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            this.lblIsLoading.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(38)))), ((int)(((byte)(81)))));
            this.lblIsLoading.Location = new System.Drawing.Point(532, 364);
            this.lblIsLoading.Multiline = true;
            this.lblIsLoading.Size = new System.Drawing.Size(93, 19);
            this.lblIsLoading.TabIndex = 18;
            this.lblIsLoading.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.lblIsLoading.Title = "loading ...";
            // 
            // timStartUp
            // 
            this.timStartUp.Interval = 4000;
            this.timStartUp.Tick += new System.EventHandler(this.timStartUp_Tick);
            // 
            // timLaunchProduction
            // 
            this.timLaunchProduction.Interval = 4000;
            this.timLaunchProduction.Tick += new System.EventHandler(this.timLaunchProduction_Tick);
            // 
            // ViewMainPage
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.lblIsLoading);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.picTitle);
            this.Controls.Add(this.btnSignals);
            this.Controls.Add(this.btnSetup);
            this.Controls.Add(this.lblSetup);
            this.Controls.Add(this.lblSignals);
            this.Controls.Add(this.lblProduction);
            this.Controls.Add(this.btnProduction);
            this.Controls.Add(this.lblProjectManager);
            this.Controls.Add(this.btnProjectManager);
            this.Controls.Add(this.picSplash);
            this.MainMenu.MenuItems.Add(this.mnuSettings);
            this.MainMenu.MenuItems.Add(this.mnuErrorLogs);
            this.Size = new System.Drawing.Size(640, 390);
            this.Text = "Machine Tending [No Project]";
            this.Controls.SetChildIndex(this.picSplash, 0);
            this.Controls.SetChildIndex(this.btnProjectManager, 0);
            this.Controls.SetChildIndex(this.lblProjectManager, 0);
            this.Controls.SetChildIndex(this.btnProduction, 0);
            this.Controls.SetChildIndex(this.lblProduction, 0);
            this.Controls.SetChildIndex(this.lblSignals, 0);
            this.Controls.SetChildIndex(this.lblSetup, 0);
            this.Controls.SetChildIndex(this.btnSetup, 0);
            this.Controls.SetChildIndex(this.btnSignals, 0);
            this.Controls.SetChildIndex(this.picTitle, 0);
            this.Controls.SetChildIndex(this.lblVersion, 0);
            this.Controls.SetChildIndex(this.lblIsLoading, 0);
            this.ResumeLayout(false);

        }
        #endregion

        #region ITpsViewMain Members

        /// <summary>
        /// On uninstall, the local error log file is copied to the controller so its entries
        /// outlive the view.
        /// </summary>
        void ITpsViewSetup.Uninstall()
        {
            DRAVEVIO.Robotics.Helper.ErrLog.CopyLogFileToController();
        }

        /// <summary>
        /// Startup sequence run by the pendant. It gets the controller, starts messaging and the
        /// error log, launches the external service, then obtains and loads the Rapid kernel. Any
        /// failure is shown as a startup error instead of being thrown. It always returns false.
        /// </summary>
        bool ITpsViewSetup.Install(object sender, object data)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // The controller instance is shared with the child views and is used below to
                // pause and resume its update timers.
                _dravevioCtrl = DravevioController.GetInstance();

                MessageHandling.Initialize();
                ErrLog.Initialize();
                ExternalApplication.LaunchService(sender);

                // Pending window messages are processed here so the splash and the wait cursor can
                // paint before the kernel is fetched.
                Application.DoEvents();
                _rapKernel = RapidKernel.GetInstance();

                // Nearly all setup needs at least one Rapid task. Without one, only the error
                // message, the title and the error-log handling below still run.
                if (null != _rapKernel && _rapKernel.RapidTaskCount > 0)
                {
                    // The confirmation-dialog submenu is built only when dialog settings exist and
                    // the user holds the WriteConfiguration controller grant. Otherwise
                    // mnuSettings stays empty and shows no image.
                    if (null != _rapKernel.DialogSettings && UserAuthorization.CheckControllerGrant(Grant.WriteConfiguration))
                    {
                        mnuSettings.Image = Properties.Resources.Settings;
                        mnuSettings.MenuItems.Add(mnuDialogProgStart);
                        mnuSettings.MenuItems.Add(mnuDialogHomeRun);
                        mnuSettings.MenuItems.Add(mnuDialogGripper);
                        // The check marks are seeded from the stored settings, and the toggle
                        // handlers later keep the two in step.
                        mnuDialogProgStart.Checked = _rapKernel.DialogSettings.ConfDialogProgStart;
                        mnuDialogHomeRun.Checked = _rapKernel.DialogSettings.ConfDialogHomerun;
                        mnuDialogGripper.Checked = _rapKernel.DialogSettings.ConfDialogGripper;
                    }

                    _rapKernel.LoadProject(true);

                    // The message header panel is added after the project has loaded and is
                    // disposed with this form.
                    _panMessageHeader = new TpsCtrlMsgTitlePanel();
                    Controls.Add(_panMessageHeader);
                    if (_rapKernel.RapidTaskCount > 0)
                    {
                        // The first task is the default selection that the production view opens
                        // with.
                        _selectedTask = _rapKernel.RapidTasks[0];
                    }
                    
                    // ArrangeButtons runs before UpdateButtons so the buttons are positioned
                    // before they are enabled.
                    ArrangeButtons();
                    UpdateButtons();
                    
                }
                else
                {
                    GTPUMessageBox.Show(null, null, GRM.GetString("TXT_MAIN_DLG_NO_TCPROBOT"), null);
                }

                UpdateFormTitle();

                // New errors take priority. The error log opens right away, and the production
                // auto-launch is not armed at all in that case.
                if (ErrLog.NewErrors)
                {
                    Invoke(new EventHandler(mnuErrorLogs_Click), new object[] { this, EventArgs.Empty});
                }
                else
                {
                    if (null != _rapKernel)
                    {
                        int LaunchTime = _rapKernel.ProductionViewLaunchTime;
                        if (LaunchTime > 0)
                        {
                            // The configured launch time is in seconds. For example, 5 gives an
                            // interval of 5000 ms. A value of 0 or below leaves auto-launch off.
                            timLaunchProduction.Interval = LaunchTime * 1000;
                            timLaunchProduction.Enabled = true;
                        }
                    }
                }

                // Once the log gains entries, this subscription marks the error-log menu. The
                // handler unsubscribes itself after it first fires.
                ErrLog.ErrorLogChanged += new EventHandler(ErrLog_ErrorLogChanged);
            }
            catch (Exception Ex)
            {
                ErrLog.ShowErrorMessage(null, ErrorCategory.Startup, "ViewMainPage.Install",
                    GRM.GetString("TXT_ERR_START_GUI"), Ex);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
            // False is returned on both the success and the failure path.
            return false;
        }

        /// <summary>
        /// Called when the pendant hides this view. It stops both controller update timers and
        /// passes the deactivation on to the kernel and to any open production, signal or setup
        /// view.
        /// </summary>
        void ITpsViewActivation.Deactivate()
        {
            try
            {
                if (null != _dravevioCtrl)
                {
                    _dravevioCtrl.StopUpdateTimer1();
                    _dravevioCtrl.StopUpdateTimer2();
                }
                if (null != _rapKernel)
                {
                    _rapKernel.Deactivate();
                }
                if (null != _frmSetupView) _frmSetupView.Deactivate();
                if (null != _frmProduction) _frmProduction.Deactivate();
                if (null != _frmSignalView) _frmSignalView.Deactivate();
            }
            catch (Exception Exc)
            {
                ExceptionHandler.HandleException(this, "ITpsViewActivation.Deactivate", Exc);
            }
        }

        /// <summary>
        /// Called when the pendant shows this view again. It reactivates the kernel and the open
        /// child views, then restarts only update timer 1. Timer 2 is not restarted here.
        /// </summary>
        void ITpsViewActivation.Activate()
        {
            try
            {
                if (null != _rapKernel)
                {
                    _rapKernel.Activate();
                }
                if (null != _frmSetupView) _frmSetupView.Activate();
                if (null != _frmProduction) _frmProduction.Activate();
                if (null != _frmSignalView) _frmSignalView.Activate();
                if (null != _dravevioCtrl)
                {
                    _dravevioCtrl.StartUpdateTimer1();
                }
                // This applies only to the first activation. If timStartUp has already ticked, the
                // splash is hidden now. If not, its tick hides it later, so the splash stays up
                // for at least the timer interval.
                if (true == _bStartUp)
                {
                    _bStartUp = false;
                    if (false == timStartUp.Enabled)
                    {
                        picSplash.Visible = false;
                        picSplash.Image = null;
                        lblIsLoading.Visible = false;
                    }

                }

            }
            catch (Exception Exc)
            {
                ExceptionHandler.HandleException(this, "ITpsViewActivation.Activate", Exc);
            }
        }
        #endregion

        #region Event handling
        /// <summary>
        /// Runs on every error-log change until the log first has entries. It then detaches itself,
        /// so it acts only once, and shows the info icon on an enabled menu.
        /// </summary>
        private void ErrLog_ErrorLogChanged(object sender, EventArgs e)
        {
            if (0 < ErrLog.NoOfErrorLogs)
            {
                DRAVEVIO.Robotics.Helper.ErrLog.ErrorLogChanged -= new EventHandler(ErrLog_ErrorLogChanged);
                mnuErrorLogs.Image = Properties.Resources.Info32;
                mnuErrorLogs.Enabled = true;
            }
        }

        /// <summary>
        /// Enables the error-log menu after a child view closes, but only if the menu is still
        /// disabled and the log has entries. The change subscription is dropped because it is no
        /// longer needed.
        /// </summary>
        private void ActivateErrorMenu()
        {
            if (false == mnuErrorLogs.Enabled && 0 < ErrLog.NoOfErrorLogs)
            {
                DRAVEVIO.Robotics.Helper.ErrLog.ErrorLogChanged -= new EventHandler(ErrLog_ErrorLogChanged);
                mnuErrorLogs.Enabled = true;
            }
        }


        /// <summary>
        /// Fires once. If Activate has already run, the splash and loading label are removed and
        /// the image is released. Otherwise Activate hides them when it runs.
        /// </summary>
        private void timStartUp_Tick(object sender, EventArgs e)
        {
            timStartUp.Enabled = false;
            if (!_bStartUp)
            {
                picSplash.Visible = false;
                picSplash.Image = null;
                lblIsLoading.Visible = false;
            }
        }

        /// <summary>
        /// Fires once after the configured launch time. It opens the production view exactly as a
        /// button press would, and a failure is logged instead of reaching the timer loop.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void timLaunchProduction_Tick(object sender, EventArgs e)
        {
            try
            {
                timLaunchProduction.Enabled = false;
                // Invoke runs btnProduction_Click synchronously, with the same wait cursor and
                // timer handling as a user click.
                Invoke(new EventHandler(btnProduction_Click), new object[] { this, e });
            }
            catch (Exception Exc)
            {
                ExceptionHandler.HandleException(this, "timLaunchProduction_Tick", Exc);
            }
        }


        /// <summary>
        /// Opens the project manager. Unlike the other buttons, update timer 1 is restarted only
        /// when the manager closes, either in its Closed handler or through the error path below.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void btnProjectManager_Click(object sender, EventArgs e)
        {
            try
            {
                // Any user navigation cancels a pending production auto-launch.
                timLaunchProduction.Enabled = false;
                if (null != _dravevioCtrl)
                {
                    _dravevioCtrl.StopUpdateTimer1();
                }
                Cursor.Current = Cursors.WaitCursor;
                // The kernel is told that the user has started working before any view is opened.
                _rapKernel.SetGuiIsRunning();         // Set that user work has stated
                if (null != _frmProjectManager)
                {
                    // An earlier instance is closed and disposed first, so only one project
                    // manager exists at a time.
                    _frmProjectManager_Closed(sender, e);
                }
                _frmProjectManager = new ViewProjectManager();
                _frmProjectManager.Closed += new EventHandler(_frmProjectManager_Closed);
                _frmProjectManager.ShowMe(this);
            }
            catch (Exception Exc)
            {
                ErrLog.ShowErrorMessage(this, ErrorCategory.General, "ViewMainPage.btnProjectManager_Click",
                    GRM.GetString("TXT_ERR_OPEN_FORM"), Exc);
                // If opening failed after the form was created, it is closed through the normal
                // handler, which also restarts update timer 1.
                if (null != _frmProjectManager)
                {
                    _frmProjectManager_Closed(sender, e);
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Disposes the project manager and then refreshes the page, because the loaded project may
        /// have changed. That refresh covers the title, the enabled buttons and the error menu, and
        /// the error log opens if new errors arrived.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _frmProjectManager_Closed(object sender, EventArgs e)
        {
            try
            {
                _frmProjectManager.Closed -= new EventHandler(_frmProjectManager_Closed);
                _frmProjectManager.Dispose();
                _frmProjectManager = null;

                UpdateFormTitle();
                UpdateButtons();
                ActivateErrorMenu();
                if (ErrLog.NewErrors)
                {
                    Invoke(new EventHandler(mnuErrorLogs_Click), new object[] { this, EventArgs.Empty });
                }
            }
            catch (Exception Exc)
            {
                ErrLog.ShowErrorMessage(this, ErrorCategory.General, "ViewMainPage._frmProjectManager_Closed",
                    GRM.GetString("TXT_ERR_CLOSING_FORM"), Exc);
            }
            finally
            {
                // Timer 1 restarts here even if the cleanup failed, balancing the stop in
                // btnProjectManager_Click.
                if (null != _dravevioCtrl)
                {
                    _dravevioCtrl.StartUpdateTimer1();
                }
            }
        }

        /// <summary>
        /// Opens the production view on the currently selected task. Update timer 1 is paused only
        /// while the view is created and is restarted in the finally block.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void btnProduction_Click(object sender, EventArgs e)
        {
            try
            {
                timLaunchProduction.Enabled = false;
                Cursor.Current = Cursors.WaitCursor;
                _rapKernel.SetGuiIsRunning();         // Set that user work has stated
                if (null != _dravevioCtrl)
                {
                    _dravevioCtrl.StopUpdateTimer1();
                }
                if (null != _frmProduction)
                {
                    _frmProduction_Closed(sender, e);
                }
                // _selectedTask can still be null here if Install found no tasks. It is passed
                // through unchanged.
                _frmProduction = new ViewProduction(_selectedTask);
                _frmProduction.Closed += new EventHandler(_frmProduction_Closed);
                _frmProduction.ShowMe(this);
            }
            catch (Exception Exc)
            {
                ErrLog.ShowErrorMessage(this, ErrorCategory.General, "ViewMainPage.btnProduction_Click",
                    GRM.GetString("TXT_ERR_OPEN_FORM"), Exc);
            }
            finally
            {
                if (null != _dravevioCtrl)
                {
                    _dravevioCtrl.StartUpdateTimer1();
                }
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Takes the task the production view ended on, so the next production or signal view opens
        /// on that task. It then disposes the view and opens the error log if new errors arrived.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _frmProduction_Closed(object sender, EventArgs e)
        {
            try
            {
                // The task must be read before Dispose, while the view is still usable.
                _selectedTask = _frmProduction.RapidTask;
                _frmProduction.Closed -= new EventHandler(_frmProduction_Closed);
                _frmProduction.Dispose();
                _frmProduction = null;
                ActivateErrorMenu();
                if (ErrLog.NewErrors)
                {
                    Invoke(new EventHandler(mnuErrorLogs_Click), new object[] { this, EventArgs.Empty });
                }
            }
            catch (Exception Exc)
            {
                ErrLog.ShowErrorMessage(this, ErrorCategory.General, "ViewMainPage._frmProduction_Closed",
                    GRM.GetString("TXT_ERR_CLOSING_FORM"), Exc);
            }
        }

        /// <summary>
        /// Opens the signal view for the selected task. If no task is selected yet, it picks the
        /// first task that has signal pages, and if none has any, nothing opens.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void btnSignals_Click(object sender, EventArgs e)
        {
            try
            {
                timLaunchProduction.Enabled = false;
                Cursor.Current = Cursors.WaitCursor;
                _rapKernel.SetGuiIsRunning();         // Set that user work has stated
                if (null != _dravevioCtrl)
                {
                    _dravevioCtrl.StopUpdateTimer1();
                }
                if (null != _frmSignalView)
                {
                    _frmSignalView_Closed(sender, e);
                }
                if (null == _selectedTask) {
                    foreach (RapidTask tsk in _rapKernel.RapidTasks)
                    {
                        if (tsk.SignalPages.Count > 0)
                        {
                            _selectedTask = tsk;
                            break;
                        }
                    }
                }
                // When no task qualifies, the click does nothing visible apart from the cursor and
                // timer handling.
                if (null != _selectedTask)
                {
                    _frmSignalView = new ViewGeneralSignal(_selectedTask);

                    _frmSignalView.Closed += new EventHandler(_frmSignalView_Closed);
                    _frmSignalView.ShowMe(this);
                }
            }
            catch (Exception Exc)
            {
                ErrLog.ShowErrorMessage(this, ErrorCategory.General, "ViewMainPage.btnSignals_Click",
                    GRM.GetString("TXT_ERR_OPEN_FORM"), Exc);

            }
            finally
            {
                if (null != _dravevioCtrl)
                {
                    _dravevioCtrl.StartUpdateTimer1();
                }
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Takes the task the signal view ended on as the shared selection, then disposes the view
        /// and re-checks the error menu.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _frmSignalView_Closed(object sender, EventArgs e)
        {
            try
            {
                _selectedTask = _frmSignalView.RapidTask;
                _frmSignalView.Closed -= new EventHandler(_frmSignalView_Closed);
                _frmSignalView.Dispose();
                _frmSignalView = null;
                ActivateErrorMenu();
            }
            catch (Exception Exc)
            {
                ErrLog.ShowErrorMessage(this, ErrorCategory.General, "ViewMainPage._frmSignalView_Closed",
                    GRM.GetString("TXT_ERR_CLOSING_FORM"), Exc);
            }
        }

        /// <summary>
        /// Opens a new setup menu-data view. Setup is not tied to _selectedTask.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void btnSetup_Click(object sender, EventArgs e)
        {
            try
            {
                timLaunchProduction.Enabled = false;
                Cursor.Current = Cursors.WaitCursor;
                _rapKernel.SetGuiIsRunning();         // Set that user work has stated
                if (null != _dravevioCtrl)
                {
                    _dravevioCtrl.StopUpdateTimer1();
                }
                if (null != _frmSetupView)
                {
                    _frmSetupView_Closed(sender, e);
                }
                _frmSetupView = new ViewMenuData(MenuDataType.Setup, 0);
                _frmSetupView.Closed += new EventHandler(_frmSetupView_Closed);
                _frmSetupView.ShowMe(this);
            }
            catch (Exception Exc)
            {
                ErrLog.ShowErrorMessage(this, ErrorCategory.General, "ViewMainPage.btnSetup_Click",
                    GRM.GetString("TXT_ERR_OPEN_FORM"), Exc);
            }
            finally
            {
                if (null != _dravevioCtrl)
                {
                    _dravevioCtrl.StartUpdateTimer1();
                }
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Disposes the setup view and re-checks the error menu. Setup views do not hand a task
        /// back.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _frmSetupView_Closed(object sender, EventArgs e)
        {
            try
            {
                _frmSetupView.Closed -= new EventHandler(_frmSetupView_Closed);
                _frmSetupView.Dispose();
                _frmSetupView = null;
                ActivateErrorMenu();
            }
            catch (Exception Exc)
            {
                ErrLog.ShowErrorMessage(this, ErrorCategory.General, "ViewMainPage._frmSetupView_Closed",
                    GRM.GetString("TXT_ERR_CLOSING_FORM"), Exc);
            }
        }
        /// <summary>
        /// Opens the error log view. This handler is also called directly from Install and from the
        /// project manager and production Closed handlers whenever ErrLog.NewErrors is set.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void mnuErrorLogs_Click(object sender, EventArgs e)
        {
            try
            {
                timLaunchProduction.Enabled = false;
                Cursor.Current = Cursors.WaitCursor;
                if (null != _dravevioCtrl)
                {
                    _dravevioCtrl.StopUpdateTimer1();
                }
                if (null != _frmErroLog)
                {
                    _frmErroLog_Closed(sender, e);
                }
                // The view is rebuilt on every open, so it always reads the log's current
                // contents.
                _frmErroLog = new ViewErrorLog();
                _frmErroLog.Closed += new EventHandler(_frmErroLog_Closed);
                _frmErroLog.ShowMe(this);
            }
            catch (Exception Exc)
            {
                ErrLog.ShowErrorMessage(this, ErrorCategory.General, "ViewMainPage.mnuErrorLogs_Click",
                    GRM.GetString("TXT_ERR_OPEN_FORM"), Exc);

            }
            finally
            {
                if (null != _dravevioCtrl)
                {
                    _dravevioCtrl.StartUpdateTimer1();
                }
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Disposes the error log view. Unlike the other Closed handlers, it does not re-check the
        /// error menu.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _frmErroLog_Closed(object sender, EventArgs e)
        {
            try
            {
                _frmErroLog.Closed -= new EventHandler(_frmErroLog_Closed);
                _frmErroLog.Dispose();
                _frmErroLog = null;
                
            }
            catch (Exception Exc)
            {
                ErrLog.ShowErrorMessage(this, ErrorCategory.General, "ViewMainPage._frmErroLog_Closed",
                    GRM.GetString("TXT_ERR_CLOSING_FORM"), Exc);
            }
        }




        /// <summary>
        /// Toggles the production-start confirmation setting. The current stored value is read, not
        /// the menu check mark, so the check mark is reset to match the setting on every click.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void mnuDialogProgStart_Click(object sender, EventArgs e)
        {
            try
            {
                timLaunchProduction.Enabled = false;
                // When the kernel has no dialog settings the click changes nothing. The submenu is
                // only built when settings exist.
                if (null != _rapKernel.DialogSettings)
                {
                    if (true == _rapKernel.DialogSettings.ConfDialogProgStart)
                    {
                        mnuDialogProgStart.Checked = false;
                        _rapKernel.DialogSettings.ConfDialogProgStart = false;
                    }
                    else
                    {
                        mnuDialogProgStart.Checked = true;
                        _rapKernel.DialogSettings.ConfDialogProgStart = true;
                    }
                }
            }
            catch (Exception Exc)
            {
                ErrLog.ShowErrorMessage(this, ErrorCategory.General, "ViewMainPage.mnuDialogProgStart_Click",
                    GRM.GetString("TXT_ERR_CHANGE_SETTINGS"), Exc);
            }
        }

        /// <summary>
        /// Toggles the home-run confirmation setting in the same way as the production-start
        /// toggle, keeping the check mark equal to the stored value.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void mnuDialogHomeRun_Click(object sender, EventArgs e)
        {
            try
            {
                timLaunchProduction.Enabled = false;
                if (null != _rapKernel.DialogSettings)
                {
                    if (true == _rapKernel.DialogSettings.ConfDialogHomerun)
                    {
                        mnuDialogHomeRun.Checked = false;
                        _rapKernel.DialogSettings.ConfDialogHomerun = false;
                    }
                    else
                    {
                        mnuDialogHomeRun.Checked = true;
                        _rapKernel.DialogSettings.ConfDialogHomerun = true;
                    }
                }
            }
            catch (Exception Exc)
            {
                ErrLog.ShowErrorMessage(this, ErrorCategory.General, "ViewMainPage.mnuDialogHomeRun_Click",
                    GRM.GetString("TXT_ERR_CHANGE_SETTINGS"), Exc);
            }
        }

        /// <summary>
        /// Toggles the gripper confirmation setting in the same way, and cancels any pending
        /// production auto-launch.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void mnuDialogGripper_Click(object sender, EventArgs e)
        {
            try
            {
                timLaunchProduction.Enabled = false;
                if (null != _rapKernel.DialogSettings)
                {
                    if (true == _rapKernel.DialogSettings.ConfDialogGripper)
                    {
                        mnuDialogGripper.Checked = false;
                        _rapKernel.DialogSettings.ConfDialogGripper = false;
                    }
                    else
                    {
                        mnuDialogGripper.Checked = true;
                        _rapKernel.DialogSettings.ConfDialogGripper = true;
                    }
                }
            }
            catch (Exception Exc)
            {
                ErrLog.ShowErrorMessage(this, ErrorCategory.General, "ViewMainPage.mnuDialogGripper_Click",
                    GRM.GetString("TXT_ERR_CHANGE_SETTINGS"), Exc);
            }
        }

        #endregion

        #region Private data
        /// <summary>
        /// The task shared between the production and signal views. It is set in Install and
        /// replaced whenever either view closes.
        /// </summary>
        private RapidTask _selectedTask;
        /// <summary>
        /// Null until Install succeeds. Handlers that call it without a null check rely on Install
        /// having run.
        /// </summary>
        private RapidKernel _rapKernel;
        private DravevioController _dravevioCtrl;

        /// <summary>
        /// At most one instance of each child view exists. Each field is null whenever that view is
        /// not open.
        /// </summary>
        private ViewProduction _frmProduction;
        private ViewProjectManager _frmProjectManager;
        private ViewGeneralSignal _frmSignalView;
        private ViewMenuData _frmSetupView;
        private ViewErrorLog _frmErroLog;

        private TpsCtrlMsgTitlePanel _panMessageHeader;

        /// <summary>
        /// True from construction until the first Activate, and used with timStartUp to decide when
        /// the splash hides.
        /// </summary>
        private bool _bStartUp;
        #endregion

        #region Private methods
        /// <summary>
        /// Returns the version of the first additional option whose name starts with the prefix,
        /// ignoring case. For example, Major 1, Minor 2, Revision 3 gives "1.02.03".
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private string GetAddOptionVersion(string namePrefix)
        {
            try
            {
                AdditionalOption[] options = SystemInfo.AdditionalOptions;
                if (null != options)
                {
                    foreach (AdditionalOption Option in options)
                    {
                        // Only the first matching option is used, in the order the system info
                        // returns them.
                        if (Option.Name.StartsWith(namePrefix, StringComparison.OrdinalIgnoreCase))
                        {
                            return string.Format(CultureInfo.InvariantCulture, "{0}.{1:00}.{2:00}",
                                Option.VersionInfo.Major, Option.VersionInfo.Minor, Option.VersionInfo.Revision);
                        }
                    }
                }
            }
            catch (Exception Exc)
            {
                ExceptionHandler.HandleException(this, "GetAddOptionVersion", Exc);
            }

            // The fallback is reached when no option matches or the lookup throws. Its "0.0.0" is
            // not zero-padded like the formatted versions.
            return "0.0.0";
        }
        #endregion
    }

}
