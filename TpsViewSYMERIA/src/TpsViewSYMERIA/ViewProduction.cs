/*
 * Runs the production screen of the pendant: it hosts a task view for the running tasks and builds
 * a main menu whose items are pruned or enabled from the active task's data, the controller's mode
 * and state, and the user's grants. Activate and Deactivate work as a pair. Activate subscribes to
 * controller events and starts the update timers, or passes activation to whichever sub-screen is
 * open. Deactivate undoes all of that. Every sub-screen is opened the same way: deactivate this
 * form, dispose any earlier instance, create and show a new one, and reactivate when its Closed
 * event fires. Controller and error-log events can arrive on other threads and are marshalled to
 * the UI thread with Invoke before any control is touched.
 */
#define CODE_ANALYSIS

using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Helper;
using static DRAVEVIO.Robotics.Helper.Declaration;
using DRAVEVIO.Robotics.ScreenMaker.Windows.Forms;
using DRAVEVIO.Robotics.Taf.Base;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;

namespace TpsViewSYMERIA
{
  /// <summary>
  /// Pendant form that also implements ITpsViewActivation, so the host and this class's own
  /// sub-screen handling can suspend it and resume it through Deactivate and Activate.
  /// </summary>
  internal class ViewProduction : TpsForm, ITpsViewActivation
  {
    MenuItem mnuStart;
    MenuItem mnuPartData;
    MenuItem mnuService;
    /// <summary>
    /// Submenu parent for All PP to main, PP to main and Motors on. The constructor removes All PP
    /// to main from it on non-multimove systems.
    /// </summary>
    MenuItem mnuController;
    MenuItem mnuPPtoMain;
    MenuItem mnuAllPPToMain;
    MenuItem mnuHotEdit;
    MenuItem mnuMotorsOn;
    /// <summary>
    /// Submenu parent for Service, HotEdit, Gripper, Part data and Signals. On non-multimove
    /// systems the constructor removes the items the active task has no data for.
    /// </summary>
    MenuItem mnuFunctions;
    /// <summary>
    /// Gets one child item per valid external application at run time. Its image is cleared when
    /// there are no external applications.
    /// </summary>
    MenuItem mnuApplications;
    MenuItem mnuBack;
    MenuItem mnuGripper;
    MenuItem mnuSignals;
    /// <summary>
    /// Error indicator whose visibility follows ErrLog.NewErrors through ErrLog_ErrorLogChanged.
    /// </summary>
    System.Windows.Forms.PictureBox picInternalError;
    IContainer components;
    DravevioController _dravevioCtrl;
    RapidKernel _rapKernel;
    /// <summary>
    /// Task view control. Its ActiveTask, not the constructor argument, is the task that every menu
    /// action and enable rule works on.
    /// </summary>
    TpsCtrlTaskView _tpsTaskView;
    /// <summary>
    /// Sub-screen fields: non-null means that screen is open. Each is cleared by its Closed handler
    /// or by Dispose, and Activate checks them in a fixed order of precedence.
    /// </summary>
    ViewGeneralSignal _frmSignalView;
    ViewPartData _frmPartData;
    ViewMenuData _frmMenuDataView;
    ViewGripper _frmGripperView;
    ViewHotEdit _frmHotEdit;
    /// <summary>
    /// One slot per entry in ExternalApplications, indexed the same way. Slots for invalid
    /// applications stay null, and the whole array stays null when there are no applications.
    /// </summary>
    MenuItem[] _mnuExtApplications;

    /// <summary>
    /// The constructor order matters: controls must exist before their text is set, the task view
    /// must exist before its ActiveTask is read, and menus are pruned and enabled before the first
    /// Activate subscribes to controller events.
    /// </summary>
    public ViewProduction(RapidTask task)
    {
      try
      {
        // Shows a busy message while the form is built. The finally block clears it whether
        // construction succeeds or fails.
        MessageHandling.ShowInfoMsg(GRM.GetString("TXT_INFO_PRODUCTION"));
        this.InitializeComponent();
        this.InitializeText();

        _dravevioCtrl = DravevioController.GetInstance();
        _rapKernel = RapidKernel.GetInstance();
        // RapidKernel.GetInstance may give null here; every later use of _rapKernel in the
        // constructor is guarded for that.
        if (_rapKernel != null)
          _rapKernel.CellOperationModeChanged += this._rapKernel_CellOperationModeChanged;

        UpdateFormTitle();
        ErrLog.ErrorLogChanged += this.ErrLog_ErrorLogChanged;

        // The task view starts on the task passed in, but the user can switch tasks in it, which
        // raises TaskViewChanged.
        _tpsTaskView = new TpsCtrlTaskView(this, task);
        _tpsTaskView.MenuTextChanged += this._tpsTaskView_MenuTextChanged;
        _tpsTaskView.TaskViewChanged += this._tpsTaskView_TaskViewChanged;
        Controls.Add(this._tpsTaskView);

        // Starts with the task view's start menu hidden, which matches mnuStart's unpressed state;
        // mnuStart_Click keeps the two in step from then on.
        _tpsTaskView.StartMenuVisible = false;

        // The handler is wired only on a multimove system. Otherwise the item is taken out of the
        // Controller submenu, but the field itself keeps the item.
        if (_rapKernel != null && _rapKernel.IsMultiMoveSystem)
          mnuAllPPToMain.Click += this.mnuAllPPToMain_Click;
        else
          mnuController.MenuItems.Remove(mnuAllPPToMain);

        // The Signals click handler is wired only when the kernel reports signal pages.
        if (_rapKernel != null && _rapKernel.HasSignalPages)
          mnuSignals.Click += this.mnuSignals_Click;
        else
          mnuFunctions.MenuItems.Remove(mnuSignals);

        // Toggle lets mnuStart stay pressed while the start menu is shown.
        mnuStart.Toggle = true;
        mnuStart.Click += this.mnuStart_Click;
        mnuPPtoMain.Click += this.mnuPPtoMain_Click;
        mnuMotorsOn.Click += this.mnuMotorsOn_Click;
        mnuHotEdit.Click += this.mnuHotEdit_Click;
        mnuPartData.Click += this.mnuPartData_Click;
        mnuService.Click += this.mnuServiceMenu_Click;
        mnuGripper.Click += this.mnuGripper_Click;
        mnuBack.Click += this.mnuBack_Click;

        RapidTask currTask = _tpsTaskView.ActiveTask;

        // On a multimove system the items stay in the menu and are only enabled or disabled,
        // because the active task can change; _tpsTaskView_TaskViewChanged later applies the same
        // rules again.
        if (_rapKernel != null && _rapKernel.IsMultiMoveSystem)
        {
          if (currTask != null)
          {
            mnuSignals.Enabled = currTask.SignalPages.Count > 0;
            mnuHotEdit.Enabled = currTask.HotEditList.Count > 0;
            // Service needs a non-empty service list plus either Service cell mode or
            // NoCellOpMode. Example: with 3 service entries, a cell mode other than Service and
            // NoCellOpMode false, the item is disabled.
            mnuService.Enabled = (currTask.ServiceMenuDataList.Count != 0) && ((currTask.CellOperationMode == CellModeType.Service) || currTask.ConfigApiCommand.NoCellOpMode);
            // Gripper is enabled when any one of the three gripper collections has an entry, and
            // disabled only when all three are empty.
            if (currTask.GripperData.Count == 0 && currTask.GripperPart.Count == 0 && currTask.GripperSequences.Count == 0)
              mnuGripper.Enabled = false;
            else
              mnuGripper.Enabled = true;
          }
        }
        else if (currTask != null)
        {
          if (currTask.SignalPages.Count == 0)
            mnuFunctions.MenuItems.Remove(mnuSignals);

          if (currTask.HotEditList.Count == 0)
            mnuFunctions.MenuItems.Remove(mnuHotEdit);

          if (currTask.ServiceMenuDataList.Count == 0)
            mnuFunctions.MenuItems.Remove(mnuService);
          else
            mnuService.Enabled = (currTask.CellOperationMode == CellModeType.Service) || currTask.ConfigApiCommand.NoCellOpMode;

          if (currTask.GripperData.Count == 0 && currTask.GripperPart.Count == 0 && currTask.GripperSequences.Count == 0)
            mnuFunctions.MenuItems.Remove(mnuGripper);
        }

        // The ModifyRapidPosition grant sets the final HotEdit state at construction time and
        // overrides the count-based value set above.
        mnuHotEdit.Enabled = UserAuthorization.CheckControllerGrant(Grant.ModifyRapidPosition);

        CreateExtApplicationMenu();

        // First activation: with no sub-screen open, this subscribes to controller events,
        // refreshes the menu buttons and starts both timers.
        Activate();
      }
      catch (Exception exc)
      {
        // Passes the error to the shared handler. The bare throw then re-raises the original
        // exception so that construction fails.
        ExceptionHandler.ReThrowException(this, GetType().Name, exc);
        throw;
      }
      finally
      {
        MessageHandling.ClearInfoMsg();
      }
    }
    //-------------------------------------------------------------------------
    public RapidTask RapidTask
    {
      // Follows the task view's current selection, so it can differ from the task given to the
      // constructor.
      get { return _tpsTaskView.ActiveTask; }
    }
    //-------------------------------------------------------------------------

    private void InitializeText()
    {
      // Replaces the designer's default texts with localized resource strings. It must run after
      // InitializeComponent has created the items.
      this.mnuStart.Text = GRM.GetString("TXT_MENU_START");
      this.mnuPPtoMain.Text = GRM.GetString("TXT_MENU_PPTOMAIN");
      this.mnuAllPPToMain.Text = GRM.GetString("TXT_MENU_ALLPPTOMAIN");
      this.mnuPartData.Text = GRM.GetString("TXT_MENU_PARTDATA");
      this.mnuService.Text = GRM.GetString("TXT_MENU_SERVICE");
      this.mnuHotEdit.Text = GRM.GetString("TXT_MENU_HOTEDIT");
      this.mnuSignals.Text = GRM.GetString("TXT_MENU_SIGNALS");
      this.mnuMotorsOn.Text = GRM.GetString("TXT_MENU_MOTORS_ON");
      this.mnuGripper.Text = GRM.GetString("TXT_MENU_GRIPPER");
    }
    //-------------------------------------------------------------------------

    private void UpdateFormTitle()
    {
      // A non-empty project title gives the form "<title> [<project label>: <project title>]". For
      // example, a project titled "Cell1" is shown in the brackets after the main title.
      if (_rapKernel != null)
      {
        ProjectInfo projInfo = _rapKernel.CurrentProject;
        if (!string.IsNullOrEmpty(projInfo.Title))
        {
          Text = string.Format(CultureInfo.InvariantCulture, "{0} [{1}: {2}]",
            GRM.GetString("TXT_MAIN_TITLE"), GRM.GetString("TXT_MAIN_PROJECT"), _rapKernel.CurrentProject.Title);
          return;
        }
      }

      // With no project title, the unknown-project placeholder is shown unless the kernel hides
      // the project button. A null kernel gives only the main title.
      if (_rapKernel != null && !_rapKernel.HideProjectButton)
        Text = string.Format(CultureInfo.InvariantCulture, "{0} [{1}: {2}]",
          GRM.GetString("TXT_MAIN_TITLE"), GRM.GetString("TXT_MAIN_PROJECT"), GRM.GetString("TXT_MAIN_UNKNOWN_PROJECT"));
      else
        Text = GRM.GetString("TXT_MAIN_TITLE");
    }
    //-------------------------------------------------------------------------

    void CreateExtApplicationMenu()
    {
      try
      {
        // With no external applications the Applications item loses its image, and no child items
        // or array are created.
        if (_rapKernel == null || _rapKernel.ExternalApplications.Count == 0)
          mnuApplications.Image = null;
        else
        {
          // The array is sized to the full count, but items are created only for valid
          // applications. Example: with 3 applications and the second invalid, items with Index 0
          // and 2 are added and slot 1 stays null.
          _mnuExtApplications = new MenuItem[_rapKernel.ExternalApplications.Count];
          for (int i = 0; i < _mnuExtApplications.Length; i++)
          {
            if (_rapKernel.ExternalApplications[i].IsValid)
            {
              // Index holds the application's position in ExternalApplications.
              // mnuExternalApp_Click reads it back to find the application.
              _mnuExtApplications[i] = new MenuItem() { Checked = false, DockToRight = false, Enabled = true, Image = _rapKernel.ExternalApplications[i].Image, ImageSelected = null, Index = i, Pressed = false, Width = 128, Text = _rapKernel.ExternalApplications[i].MenuName };
              _mnuExtApplications[i].Click += this.mnuExternalApp_Click;
              mnuApplications.MenuItems.Add(_mnuExtApplications[i]);
            }
          }
        }
      }
      catch (Exception exc)
      {
        ExceptionHandler.ReThrowException(this, "CreateExtApplicationMenu", exc);
        throw;
      }
    }
    //-------------------------------------------------------------------------

    void UpdateMenuButtons()
    {
      try
      {
        // Motors on is enabled only in Auto mode and only while the controller is in MotorsOff or
        // EmergencyStop. mnuMotorsOn_Click handles both of those states.
        if (_dravevioCtrl != null && _dravevioCtrl.CtrlOpMode == ControllerOperatingMode.Auto)
          mnuMotorsOn.Enabled = _dravevioCtrl.CtrlStatus == ControllerState.MotorsOff ||
            _dravevioCtrl.CtrlStatus == ControllerState.EmergencyStop;
        else
        {
          // Outside Auto mode, or without a controller, the item is disabled. With a controller,
          // the motors-on and E-stop reset outputs are also written to 0.
          mnuMotorsOn.Enabled = false;
          if (_dravevioCtrl != null)
          {
            _dravevioCtrl.WriteSignal(Signals.DoMotorsOn, 0);
            _dravevioCtrl.WriteSignal(Signals.DoResetEStop, 0);
          }
        }

        if (_tpsTaskView != null)
        {
          RapidTask task = _tpsTaskView.ActiveTask;
          // PP to main is allowed only when there is an active task that is not running. A missing
          // task view disables it.
          mnuPPtoMain.Enabled = task != null && task.TaskExecutionState != ExecutionState.Running;
        }
        else
          mnuPPtoMain.Enabled = false;

        // All PP to main always takes the same enabled state as PP to main.
        if (mnuAllPPToMain != null)
          mnuAllPPToMain.Enabled = mnuPPtoMain.Enabled;
      }
      catch (Exception exc)
      {
        ExceptionHandler.ReThrowException(this, "UpdateMenuButtons", exc);
        throw;
      }
    }
    //-------------------------------------------------------------------------

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void _rapKernel_CellOperationModeChanged(object sender, EventArgs e)
    {
      try
      {
        // A cell mode change can only affect Service, so only that item is recomputed, using the
        // constructor's rule.
        RapidTask currTask = _tpsTaskView.ActiveTask;

        if (currTask != null)
          mnuService.Enabled = (currTask.ServiceMenuDataList.Count != 0) && ((currTask.CellOperationMode == CellModeType.Service) || currTask.ConfigApiCommand.NoCellOpMode);
      }
      catch (Exception exc)
      {
        ExceptionHandler.HandleException(this, "_tpsTaskView_OperationModeChanged", exc);
      }
    }
    //-------------------------------------------------------------------------

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void _tpsTaskView_TaskViewChanged(object sender, EventArgs e)
    {
      try
      {
        // Applies the multimove enable rules to the newly selected task. A null task leaves the
        // current states unchanged.
        RapidTask currTask = _tpsTaskView.ActiveTask;

        if (currTask != null)
        {
          mnuSignals.Enabled = currTask.SignalPages.Count > 0;
          mnuHotEdit.Enabled = currTask.HotEditList.Count > 0 && UserAuthorization.CheckControllerGrant(Grant.ModifyRapidPosition);
          mnuService.Enabled = (currTask.ServiceMenuDataList.Count != 0) && ((currTask.CellOperationMode == CellModeType.Service) || currTask.ConfigApiCommand.NoCellOpMode);

          if (currTask.GripperData.Count == 0 && currTask.GripperPart.Count == 0 && currTask.GripperSequences.Count == 0)
            mnuGripper.Enabled = false;
          else
            mnuGripper.Enabled = true;
        }
      }
      catch (Exception exc)
      {
        ExceptionHandler.HandleException(this, "_tpsTaskView_TaskViewChanged", exc);
      }
    }
    //-------------------------------------------------------------------------

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void ViewProduction_Load(object sender, EventArgs e)
    {
      try
      {
        MessageHandling.ClearInfoMsg();
      }
      catch (Exception exc)
      {
        ExceptionHandler.HandleException(this, "ViewProduction_Load", exc);
      }
    }
    //-----------------------------------------------------------------------------

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void ErrLog_ErrorLogChanged(object sender, EventArgs e)
    {
      try
      {
        // The error log can raise this event off the UI thread. The call is marshalled back
        // through Invoke before the picture box is touched.
        if (InvokeRequired)
        {
          EventHandler d = new EventHandler(ErrLog_ErrorLogChanged);
          Invoke(d, sender, e);
        }
        else
          picInternalError.Visible = ErrLog.NewErrors;
      }
      catch (Exception exc)
      {
        ExceptionHandler.HandleException(this, "ErrLog_ErrorLogChanged", exc);
      }
    }
    //-------------------------------------------------------------------------

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void _tpsTaskView_MenuTextChanged(object sender, MenuTextChangedEventArgs e)
    {
      try
      {
        // Empty menu text is ignored before any marshalling, so nothing changes for it.
        if (string.IsNullOrEmpty(e.MenuText))
          return;

        if (InvokeRequired)
        {
          EventHandler<MenuTextChangedEventArgs> d = new EventHandler<MenuTextChangedEventArgs>(_tpsTaskView_MenuTextChanged);
          Invoke(d, sender, e);
        }
        else
        {
          if (!string.IsNullOrEmpty(e.MenuText))
            mnuStart.Text = e.MenuText;
          // A menu text change goes with a change in execution state, so the PP to main enable
          // state is refreshed here as well.
          mnuPPtoMain.Enabled = _tpsTaskView.ActiveTask.TaskExecutionState != ExecutionState.Running;
          if (mnuAllPPToMain != null)
            mnuAllPPToMain.Enabled = mnuPPtoMain.Enabled;
        }
      }
      catch (Exception exc)
      {
        ExceptionHandler.HandleException(this, "_tpsTaskView_MenuTextChanged", exc);
      }
    }
    //-------------------------------------------------------------------------

    private void mnuPPtoMain_Click(object sender, EventArgs e)
    {
      // Every operator action in this class calls SetGuiIsRunning before doing its work.
      _rapKernel.SetGuiIsRunning();

      // The dialog does not block. The answer is handled in PPtoMainDialog_Closed, and the active
      // task's name is put into the localized question.
      GTPUMessageBox.Show(null, new MessageBoxEventHandler(this.PPtoMainDialog_Closed),
        string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_DLG_RESET_PP"), _tpsTaskView.ActiveTask.TaskName),
        GRM.GetString("TXT_DLG_RESET_PP_TITLE"), MessageBoxIcon.Question,
        MessageBoxButtons.YesNo, null);
    }
    //-------------------------------------------------------------------------

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    public void PPtoMainDialog_Closed(object sender, MessageBoxEventArgs e)
    {
      // Pending window messages are processed before acting on the answer.
      Application.DoEvents();

      if (e.DialogResult == DialogResult.Yes)
      {
        try
        {
          // Acts on whichever task is active when the dialog closes. A failure is swallowed and
          // shown as a warning naming that task.
          _tpsTaskView.ActiveTask.PPtoMain();
        }
        catch
        {
          GTPUMessageBox.Show(null, null,
            string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ERR_RESET_PP"), _tpsTaskView.ActiveTask.TaskName),
            GRM.GetString("TXT_DLG_RESET_PP_TITLE"), MessageBoxIcon.Warning, MessageBoxButtons.OK, null);
        }
      }
    }
    //-------------------------------------------------------------------------

    private void mnuAllPPToMain_Click(object sender, EventArgs e)
    {
      _rapKernel.SetGuiIsRunning();

      // Confirms before resetting the program pointer of every task. AllPPtoMain_Dialog_Closed
      // acts only on Yes.
      GTPUMessageBox.Show(null, new MessageBoxEventHandler(AllPPtoMain_Dialog_Closed),
        GRM.GetString("TXT_DLG_RESET_ALL_PP"), GRM.GetString("TXT_DLG_RESET_PP_TITLE"),
        MessageBoxIcon.Question, MessageBoxButtons.YesNo, null);
    }
    //-------------------------------------------------------------------------

    private void AllPPtoMain_Dialog_Closed(object sender, MessageBoxEventArgs e)
    {
      Application.DoEvents();

      if (e.DialogResult == DialogResult.Yes)
        _rapKernel.AllPPtoMain();
    }
    //-------------------------------------------------------------------------

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    public void mnuMotorsOn_Click(object sender, EventArgs e)
    {
      try
      {
        _rapKernel.SetGuiIsRunning();

        // In emergency stop the E-stop reset output is pulsed instead of switching the motors on.
        // Any failure is reported as an info message and not passed on.
        if (_dravevioCtrl.CtrlStatus == ControllerState.EmergencyStop)
          _dravevioCtrl.PulseDigitalSignal(Signals.DoResetEStop, 1000);
        else
          _rapKernel.SwitchMotorsOn();
      }
      catch (Exception exc)
      {
        ErrLog.ShowErrorMessage(this, ErrorCategory.Info, GRM.GetString("TXT_MOTOR_ON_ERROR"), exc);
      }
    }
    //-------------------------------------------------------------------------

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void mnuStart_Click(object sender, EventArgs e)
    {
      try
      {
        // Flips both the button's pressed look and the start menu's visibility, so the two always
        // match.
        if (_tpsTaskView.StartMenuVisible)
        {
          mnuStart.Pressed = false;
          _tpsTaskView.StartMenuVisible = false;
        }
        else
        {
          mnuStart.Pressed = true;
          _tpsTaskView.StartMenuVisible = true;
        }
      }
      catch (Exception exc)
      {
        ErrLog.ShowErrorMessage(this, ErrorCategory.Info,
          "ViewProduction.mnuStart_Click", GRM.GetString("TXT_ERR_PROD_SHOWSTARTMENU"), exc);
      }
    }
    //-------------------------------------------------------------------------

    private void mnuBack_Click(object sender, EventArgs e)
    {
      // Leaving the production screen needs a Yes/No confirmation. mnuBackDialogClosed acts only
      // on Yes.
      GTPUMessageBox.Show(null, new MessageBoxEventHandler(this.mnuBackDialogClosed),
        GRM.GetString("TXT_PRODUCTION_CLOSE_FORM"), string.Empty, MessageBoxIcon.Question,
        MessageBoxButtons.YesNo, null);
    }
    //-------------------------------------------------------------------------

    private void mnuBackDialogClosed(object sender, MessageBoxEventArgs e)
    {
      if (e.DialogResult == DialogResult.Yes)
      {
        // Deactivate runs first so the controller event handlers and timers are released before
        // the form closes.
        Deactivate();
        CloseMe();
      }
    }
    //-------------------------------------------------------------------------

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void mnuSignals_Click(object sender, EventArgs e)
    {
      try
      {
        // All sub-screen openers follow this pattern. This form is deactivated, any earlier
        // instance is torn down through its own Closed handler, and a new instance is created with
        // the active task and shown with this form as owner.
        Cursor.Current = Cursors.WaitCursor;

        _rapKernel.SetGuiIsRunning();
        Deactivate();
        // Calling the Closed handler directly unhooks, disposes and nulls the old instance. Its
        // finally block also calls Activate.
        if (this._frmSignalView != null)
          this._frmSignalView_Closed(sender, e);

        this._frmSignalView = new ViewGeneralSignal(_tpsTaskView.ActiveTask);
        this._frmSignalView.Closed += this._frmSignalView_Closed;
        this._frmSignalView.ShowMe(this);
      }
      catch (Exception exc)
      {
        // If opening fails, the error is shown and this form is reactivated, because no Closed
        // event will come to do it.
        ErrLog.ShowErrorMessage(this, ErrorCategory.General,
          "ViewProduction.mnuSignals_Click", GRM.GetString("TXT_ERR_OPEN_FORM"), exc);

        Activate();
      }
      finally
      {
        // Deactivate stopped timer 1, so it is restarted here whether the screen opened or not.
        if (_dravevioCtrl != null)
          _dravevioCtrl.StartUpdateTimer1();
        Cursor.Current = Cursors.Default;
      }
    }
    //-------------------------------------------------------------------------

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void _frmSignalView_Closed(object sender, EventArgs e)
    {
      try
      {
        // The Closed handler is detached before disposal, and the field is nulled so Activate
        // stops sending activation to this screen.
        this._frmSignalView.Closed -= this._frmSignalView_Closed;
        this._frmSignalView.Dispose();
        this._frmSignalView = null;
      }
      catch (Exception exc)
      {
        ExceptionHandler.HandleException(this, "_frmSignalView_Closed", exc);
      }
      finally
      {
        // Runs even if disposal throws, so this form or another open sub-screen always becomes
        // active again.
        Activate();
      }
    }
    //-------------------------------------------------------------------------

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void mnuPartData_Click(object sender, EventArgs e)
    {
      try
      {
        Cursor.Current = Cursors.WaitCursor;

        _rapKernel.SetGuiIsRunning();
        Deactivate();
        if (this._frmPartData != null)
          this._frmPartData_Closed(sender, e);
        // Same open pattern as Signals, with the part data screen working on the active task.
        this._frmPartData = new ViewPartData(_tpsTaskView.ActiveTask);
        this._frmPartData.Closed += this._frmPartData_Closed;
        _frmPartData.ShowMe(this);
      }
      catch (Exception exc)
      {
        ErrLog.ShowErrorMessage(this, ErrorCategory.General,
          "ViewProduction.mnuPartData_Click", GRM.GetString("TXT_ERR_OPEN_FORM"), exc);

        Activate();
      }
      finally
      {
        if (_dravevioCtrl != null)
          _dravevioCtrl.StartUpdateTimer1();
        Cursor.Current = Cursors.Default;
      }
    }
    //-------------------------------------------------------------------------

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void _frmPartData_Closed(object sender, EventArgs e)
    {
      try
      {
        // Same teardown as the signal view: detach, dispose, null, then reactivate in finally.
        this._frmPartData.Closed -= this._frmPartData_Closed;
        this._frmPartData.Dispose();
        this._frmPartData = null;
      }
      catch (Exception exc)
      {
        ExceptionHandler.HandleException(this, "_frmPartData_Closed", exc);
      }
      finally
      {
        Activate();
      }
    }
    //-------------------------------------------------------------------------

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void mnuServiceMenu_Click(object sender, EventArgs e)
    {
      try
      {
        Cursor.Current = Cursors.WaitCursor;

        _rapKernel.SetGuiIsRunning();
        Deactivate();

        if (this._frmMenuDataView != null)
          this._frmMenuDataView_Closed(sender, e);
        // Unlike the other sub-screens, this one is built from the task view's active tab page,
        // with the Service1 menu data type, instead of from the active task.
        this._frmMenuDataView = new ViewMenuData(MenuDataType.Service1, _tpsTaskView.ActiveTabPage);
        this._frmMenuDataView.Closed += this._frmMenuDataView_Closed;
        _frmMenuDataView.ShowMe(this);
      }
      catch (Exception exc)
      {
        ErrLog.ShowErrorMessage(this, ErrorCategory.General,
          "ViewProduction.mnuServiceMenu_Click", GRM.GetString("TXT_ERR_OPEN_FORM"), exc);
        Activate();
      }
      finally
      {
        if (_dravevioCtrl != null)
          _dravevioCtrl.StartUpdateTimer1();
        Cursor.Current = Cursors.Default;
      }
    }
    //-------------------------------------------------------------------------

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void _frmMenuDataView_Closed(object sender, EventArgs e)
    {
      try
      {
        // Teardown for the service menu screen. The null field lets Activate fall through to the
        // next screen in its order.
        this._frmMenuDataView.Closed -= this._frmMenuDataView_Closed;
        this._frmMenuDataView.Dispose();
        this._frmMenuDataView = null;
      }
      catch (Exception exc)
      {
        ExceptionHandler.HandleException(this, "_frmMenuDataView_Closed", exc);
      }
      finally
      {
        Activate();
      }
    }
    //-------------------------------------------------------------------------

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void mnuGripper_Click(object sender, EventArgs e)
    {
      try
      {
        Cursor.Current = Cursors.WaitCursor;

        _rapKernel.SetGuiIsRunning();
        Deactivate();
        if (this._frmGripperView != null)
          this._frmGripper_Closed(sender, e);
        // Opens the gripper screen for the active task, following the same pattern as the other
        // sub-screens.
        this._frmGripperView = new ViewGripper(_tpsTaskView.ActiveTask);
        this._frmGripperView.Closed += this._frmGripper_Closed;
        _frmGripperView.ShowMe(this);
      }
      catch (Exception exc)
      {
        ErrLog.ShowErrorMessage(this, ErrorCategory.General,
          "ViewProduction.mnuGripper_Click", GRM.GetString("TXT_ERR_OPEN_FORM"), exc);

        Activate();
      }
      finally
      {
        if (_dravevioCtrl != null)
          _dravevioCtrl.StartUpdateTimer1();
        Cursor.Current = Cursors.Default;
      }
    }
    //-------------------------------------------------------------------------

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void _frmGripper_Closed(object sender, EventArgs e)
    {
      try
      {
        // The gripper screen's Closed handler is detached before disposal, and the field is
        // cleared before reactivation.
        this._frmGripperView.Closed -= this._frmGripper_Closed;
        this._frmGripperView.Dispose();
        this._frmGripperView = null;
      }
      catch (Exception exc)
      {
        ExceptionHandler.HandleException(this, "_frmGripper_Closed", exc);
      }
      finally
      {
        Activate();
      }
    }
    //-------------------------------------------------------------------------

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void mnuHotEdit_Click(object sender, EventArgs e)
    {
      try
      {
        Cursor.Current = Cursors.WaitCursor;

        _rapKernel.SetGuiIsRunning();
        Deactivate();
        if (_frmHotEdit != null)
          _frmHotEdit_Closed(sender, e);
        // Same open pattern for HotEdit. The task view's active task decides which positions can
        // be edited.
        _frmHotEdit = new ViewHotEdit(_tpsTaskView.ActiveTask);
        _frmHotEdit.Closed += _frmHotEdit_Closed;
        _frmHotEdit.ShowMe(this);
      }
      catch (Exception exc)
      {
        ErrLog.ShowErrorMessage(this, ErrorCategory.General,
          "ViewProduction.mnuHotEdit_Click", GRM.GetString("TXT_ERR_OPEN_FORM"), exc);
        Activate();
      }
      finally
      {
        if (_dravevioCtrl != null)
          _dravevioCtrl.StartUpdateTimer1();
        Cursor.Current = Cursors.Default;
      }
    }
    //-------------------------------------------------------------------------

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void _frmHotEdit_Closed(object sender, EventArgs e)
    {
      try
      {
        // Teardown for HotEdit, matching the block in Dispose.
        this._frmHotEdit.Closed -= this._frmHotEdit_Closed;
        this._frmHotEdit.Dispose();
        this._frmHotEdit = null;
      }
      catch (Exception exc)
      {
        ExceptionHandler.HandleException(this, "_frmHotEdit_Closed", exc);
      }
      finally
      {
        Activate();
      }
    }
    //-------------------------------------------------------------------------

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void mnuExternalApp_Click(object sender, EventArgs e)
    {
      _rapKernel.SetGuiIsRunning();
      // Only menu items created by CreateExtApplicationMenu are wired here. Their Index maps back
      // to the application list.
      MenuItem menuItem = sender as MenuItem;

      if (menuItem != null)
      {
        bool appDeactivated = false;
        string extAppName = string.Empty;

        try
        {
          int idx = menuItem.Index;
          extAppName = menuItem.Text;

          Cursor.Current = Cursors.WaitCursor;

          // Only embedded applications take over the screen. For them this form is deactivated and
          // waits for ApplicationClosed to reactivate; non-embedded ones leave this form active.
          if (_rapKernel.ExternalApplications[idx].Embedded)
          {
            appDeactivated = true;
            Deactivate();
            _rapKernel.ExternalApplications.ApplicationClosed += this.ExternalApp_Closed;
          }

          _rapKernel.ExternalApplications[idx].ShowMe(this);

          // An application that reports itself invalid after being shown has its menu item
          // disabled.
          if (!_rapKernel.ExternalApplications[idx].IsValid)
            menuItem.Enabled = false;
        }
        catch (Exception exc)
        {
          // A failure to start disables the item for the rest of this form's life. Reactivation
          // happens only if this form was deactivated above.
          menuItem.Enabled = false;
          ErrLog.ShowErrorMessage(this, ErrorCategory.General, GetType().Name + ".mnuExternalApp_Click",
            string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ERR_START_EXT_APP"), extAppName), exc);

          if (appDeactivated)
          {
            _rapKernel.ExternalApplications.ApplicationClosed -= this.ExternalApp_Closed;
            Activate();
          }
        }
        finally
        {
          Cursor.Current = Cursors.Default;
        }
      }
    }
    //-------------------------------------------------------------------------

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void ExternalApp_Closed(object sender, EventArgs e)
    {
      try
      {
        // Detaching here means one close of an embedded application gives exactly one Activate.
        _rapKernel.ExternalApplications.ApplicationClosed -= this.ExternalApp_Closed;
      }
      catch (Exception exc)
      {
        ExceptionHandler.HandleException(this, "ExternalApp_Closed", exc);
      }
      finally
      {
        Activate();
      }
    }
    //-------------------------------------------------------------------------

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void _dravevioCtrl_CrtlStateChanged(object sender, StateChangedEventArgs e)
    {
      try
      {
        // The controller event can come from another thread. It is marshalled with Invoke before
        // the menu buttons are recomputed.
        if (InvokeRequired)
        {
          StateChangedEventHandler d = new StateChangedEventHandler(_dravevioCtrl_CrtlStateChanged);
          Invoke(d, sender, e);
        }
        else
        {
          _rapKernel.SetGuiIsRunning();
          UpdateMenuButtons();
        }
      }
      catch (Exception exc)
      {
        ExceptionHandler.HandleException(this, "_dravevioCtrl_CrtlStateChanged", exc);
      }
    }
    //-------------------------------------------------------------------------

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void _dravevioCtrl_CrtlOpModeChanged(object sender, OperatingModeChangedEventArgs e)
    {
      try
      {
        if (InvokeRequired)
        {
          // A change of operating mode is handled like a state change. After marshalling,
          // UpdateMenuButtons may write both motor outputs to 0 outside Auto mode.
          OperatingModeChangedEventHandler d = new OperatingModeChangedEventHandler(_dravevioCtrl_CrtlOpModeChanged);
          Invoke(d, sender, e);
        }
        else
        {
          _rapKernel.SetGuiIsRunning();
          UpdateMenuButtons();
        }
      }
      catch (Exception exc)
      {
        ExceptionHandler.HandleException(this, "_dravevioCtrl_CrtlOpModeChanged", exc);
      }
    }
    //-------------------------------------------------------------------------

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void _dravevioCtrl_RapidExecStatusChanged(object sender, ExecutionStatusChangedEventArgs e)
    {
      try
      {
        // A change in execution status refreshes only the menu buttons, mainly the PP to main
        // items, without calling SetGuiIsRunning.
        if (InvokeRequired)
        {
          ExecutionStatusChangedEventHandler d = new ExecutionStatusChangedEventHandler(_dravevioCtrl_RapidExecStatusChanged);
          Invoke(d, sender, e);
        }
        else
          UpdateMenuButtons();
      }
      catch (Exception exc)
      {
        ExceptionHandler.HandleException(this, "_dravevioCtrl_RapidExecStatusChanged", exc);
      }
    }

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    protected override void Dispose(bool disposing)
    {
      // The IsDisposed guard means a second Dispose only reaches base.Dispose through the finally
      // block.
      if (!IsDisposed)
        try
        {
          if (disposing)
          {
            try
            {
              // Each open sub-screen's Closed handler is detached before the screen is disposed.
              // That handler would otherwise also dispose the screen and call Activate.
              if (this._frmSignalView != null)
              {
                this._frmSignalView.Closed -= this._frmSignalView_Closed;
                this._frmSignalView.Dispose();
                this._frmSignalView = null;
              }
              
              if (_frmHotEdit != null)
              {
                this._frmHotEdit.Closed -= this._frmHotEdit_Closed;
                this._frmHotEdit.Dispose();
                this._frmHotEdit = null;
              }

              if (this._frmMenuDataView != null)
              {
                this._frmMenuDataView.Closed -= this._frmMenuDataView_Closed;
                this._frmMenuDataView.Dispose();
                this._frmMenuDataView = null;
              }

              if (this._frmGripperView != null)
              {
                this._frmGripperView.Closed -= this._frmGripper_Closed;
                this._frmGripperView.Dispose();
                this._frmGripperView = null;
              }

              if (this._frmPartData != null)
              {
                this._frmPartData.Closed -= this._frmPartData_Closed;
                this._frmPartData.Dispose();
                this._frmPartData = null;
              }

              // The task view's events are detached before it is disposed, and the field is nulled
              // so Activate and Deactivate skip it.
              if (_tpsTaskView != null)
              {
                _tpsTaskView.MenuTextChanged -= this._tpsTaskView_MenuTextChanged;
                _tpsTaskView.TaskViewChanged -= this._tpsTaskView_TaskViewChanged;
                _tpsTaskView.Dispose();
                _tpsTaskView = null;
              }

              // With the fields nulled, a later Activate or Deactivate skips the kernel and the
              // controller.
              if (_rapKernel != null)
                _rapKernel.CellOperationModeChanged -= this._rapKernel_CellOperationModeChanged;
              ErrLog.ErrorLogChanged -= this.ErrLog_ErrorLogChanged;
              _rapKernel = null;
              _dravevioCtrl = null;
            }
            catch (Exception exc)
            {
              // Teardown errors are logged and not passed on, so components and the base form are
              // still disposed.
              ExceptionHandler.HandleException(this, "Dispose", exc);
            }

            if (components != null)
              components.Dispose();
          }
        }
        finally
        {
          // base.Dispose always runs, even if the cleanup above throws.
          base.Dispose(disposing);
        }
    }
    //-------------------------------------------------------------------------

    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(ViewProduction));
      this.mnuStart = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
      this.mnuPartData = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
      this.mnuService = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
      this.mnuPPtoMain = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
      this.mnuMotorsOn = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
      this.picInternalError = new System.Windows.Forms.PictureBox();
      this.mnuController = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
      this.mnuAllPPToMain = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
      this.mnuFunctions = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
      this.mnuHotEdit = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
      this.mnuGripper = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
      this.mnuSignals = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
      this.mnuApplications = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
      this.mnuBack = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
      this.SuspendLayout();
      // 
      // mnuStart
      // 
      this.mnuStart.Checked = false;
      this.mnuStart.DockToRight = false;
      this.mnuStart.Enabled = true;
      this.mnuStart.Image = null;
      this.mnuStart.ImageSelected = null;
      this.mnuStart.Index = 0;
      this.mnuStart.Pressed = false;
      this.mnuStart.Width = 128;
      // 
      // mnuPartData
      // 
      this.mnuPartData.Checked = false;
      this.mnuPartData.DockToRight = false;
      this.mnuPartData.Enabled = true;
      this.mnuPartData.Image = ((Image)(resources.GetObject("mnuPartData.Image")));
      this.mnuPartData.ImageSelected = null;
      this.mnuPartData.Index = 3;
      this.mnuPartData.Pressed = false;
      this.mnuPartData.Text = "Part data";
      this.mnuPartData.Width = 128;
      // 
      // mnuService
      // 
      this.mnuService.Checked = false;
      this.mnuService.DockToRight = false;
      this.mnuService.Enabled = true;
      this.mnuService.Image = ((Image)(resources.GetObject("mnuService.Image")));
      this.mnuService.ImageSelected = null;
      this.mnuService.Index = 0;
      this.mnuService.Pressed = false;
      this.mnuService.Text = "Service";
      this.mnuService.Width = 128;
      // 
      // mnuPPtoMain
      // 
      this.mnuPPtoMain.Checked = false;
      this.mnuPPtoMain.DockToRight = false;
      this.mnuPPtoMain.Enabled = true;
      this.mnuPPtoMain.Image = ((Image)(resources.GetObject("mnuPPtoMain.Image")));
      this.mnuPPtoMain.ImageSelected = null;
      this.mnuPPtoMain.Index = 1;
      this.mnuPPtoMain.Pressed = false;
      this.mnuPPtoMain.Text = "PZ-->main";
      this.mnuPPtoMain.Width = 128;
      // 
      // mnuMotorsOn
      // 
      this.mnuMotorsOn.Checked = false;
      this.mnuMotorsOn.DockToRight = false;
      this.mnuMotorsOn.Enabled = true;
      this.mnuMotorsOn.Image = ((Image)(resources.GetObject("mnuMotorsOn.Image")));
      this.mnuMotorsOn.ImageSelected = null;
      this.mnuMotorsOn.Index = 2;
      this.mnuMotorsOn.Pressed = false;
      this.mnuMotorsOn.Text = "Motoren einschalten";
      this.mnuMotorsOn.Width = 128;
      // 
      // picInternalError
      // 
      this.picInternalError.Image = ((Image)(resources.GetObject("picInternalError.Image")));
      this.picInternalError.Location = new Point(613, 0);
      this.picInternalError.Name = "picInternalError";
      this.picInternalError.Size = new Size(25, 24);
      this.picInternalError.SizeMode = PictureBoxSizeMode.StretchImage;
      this.picInternalError.Visible = false;
      // 
      // mnuController
      // 
      this.mnuController.Checked = false;
      this.mnuController.DockToRight = false;
      this.mnuController.Enabled = true;
      this.mnuController.Image = ((Image)(resources.GetObject("mnuController.Image")));
      this.mnuController.ImageSelected = null;
      this.mnuController.Index = 1;
      this.mnuController.MenuItems.Add(this.mnuAllPPToMain);
      this.mnuController.MenuItems.Add(this.mnuPPtoMain);
      this.mnuController.MenuItems.Add(this.mnuMotorsOn);
      this.mnuController.Pressed = false;
      this.mnuController.Width = 128;
      // 
      // mnuAllPPToMain
      // 
      this.mnuAllPPToMain.Checked = false;
      this.mnuAllPPToMain.DockToRight = false;
      this.mnuAllPPToMain.Enabled = true;
      this.mnuAllPPToMain.Image = ((Image)(resources.GetObject("mnuAllPPToMain.Image")));
      this.mnuAllPPToMain.ImageSelected = null;
      this.mnuAllPPToMain.Index = 0;
      this.mnuAllPPToMain.Pressed = false;
      this.mnuAllPPToMain.Text = "All PP -->main";
      this.mnuAllPPToMain.Width = 128;
      // 
      // mnuFunctions
      // 
      this.mnuFunctions.Checked = false;
      this.mnuFunctions.DockToRight = false;
      this.mnuFunctions.Enabled = true;
      this.mnuFunctions.Image = ((Image)(resources.GetObject("mnuFunctions.Image")));
      this.mnuFunctions.ImageSelected = null;
      this.mnuFunctions.Index = 2;
      this.mnuFunctions.MenuItems.Add(this.mnuService);
      this.mnuFunctions.MenuItems.Add(this.mnuHotEdit);
      this.mnuFunctions.MenuItems.Add(this.mnuGripper);
      this.mnuFunctions.MenuItems.Add(this.mnuPartData);
      this.mnuFunctions.MenuItems.Add(this.mnuSignals);
      this.mnuFunctions.Pressed = false;
      this.mnuFunctions.Width = 128;
      // 
      // mnuHotEdit
      // 
      this.mnuHotEdit.Checked = false;
      this.mnuHotEdit.DockToRight = false;
      this.mnuHotEdit.Enabled = true;
      this.mnuHotEdit.Image = ((Image)(resources.GetObject("mnuHotEdit.Image")));
      this.mnuHotEdit.ImageSelected = null;
      this.mnuHotEdit.Index = 1;
      this.mnuHotEdit.Pressed = false;
      this.mnuHotEdit.Text = "HotEdit";
      this.mnuHotEdit.Width = 128;
      // 
      // mnuGripper
      // 
      this.mnuGripper.Checked = false;
      this.mnuGripper.DockToRight = false;
      this.mnuGripper.Enabled = true;
      this.mnuGripper.Image = ((Image)(resources.GetObject("mnuGripper.Image")));
      this.mnuGripper.ImageSelected = null;
      this.mnuGripper.Index = 2;
      this.mnuGripper.Pressed = false;
      this.mnuGripper.Text = "Gripper";
      this.mnuGripper.Width = 128;
      // 
      // mnuSignals
      // 
      this.mnuSignals.Checked = false;
      this.mnuSignals.DockToRight = false;
      this.mnuSignals.Enabled = true;
      this.mnuSignals.Image = ((Image)(resources.GetObject("mnuSignals.Image")));
      this.mnuSignals.ImageSelected = null;
      this.mnuSignals.Index = 4;
      this.mnuSignals.Pressed = false;
      this.mnuSignals.Text = "Signals";
      this.mnuSignals.Width = 128;
      // 
      // mnuApplications
      // 
      this.mnuApplications.Checked = false;
      this.mnuApplications.DockToRight = false;
      this.mnuApplications.Enabled = true;
      this.mnuApplications.Image = ((Image)(resources.GetObject("mnuApplications.Image")));
      this.mnuApplications.ImageSelected = null;
      this.mnuApplications.Index = 3;
      this.mnuApplications.Pressed = false;
      this.mnuApplications.Width = 128;
      // 
      // mnuBack
      // 
      this.mnuBack.Checked = false;
      this.mnuBack.DockToRight = true;
      this.mnuBack.Enabled = true;
      this.mnuBack.Image = ((Image)(resources.GetObject("mnuBack.Image")));
      this.mnuBack.ImageSelected = null;
      this.mnuBack.Index = 4;
      this.mnuBack.Pressed = false;
      this.mnuBack.Width = 128;
      // 
      // ViewProduction
      // 
      this.AutoScaleMode = AutoScaleMode.Inherit;
      this.Controls.Add(this.picInternalError);
      this.MainMenu.MenuItems.Add(this.mnuStart);
      this.MainMenu.MenuItems.Add(this.mnuController);
      this.MainMenu.MenuItems.Add(this.mnuFunctions);
      this.MainMenu.MenuItems.Add(this.mnuApplications);
      this.MainMenu.MenuItems.Add(this.mnuBack);
      this.Size = new Size(640, 390);
      this.Text = "Machine Tending - Production";
      this.Load += new EventHandler(this.ViewProduction_Load);
      this.Controls.SetChildIndex(this.picInternalError, 0);
      this.ResumeLayout(false);

    }
    #region ITpsViewActivation Members

    /// <summary>
    /// Suspends this screen. It detaches the three controller events, stops both update timers and
    /// deactivates the task view and every open sub-screen.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    public void Deactivate()
    {
      try
      {
        if (_dravevioCtrl != null)
        {
          _dravevioCtrl.CtrlOpModeChanged -= this._dravevioCtrl_CrtlOpModeChanged;
          _dravevioCtrl.CtrlStateChanged -= this._dravevioCtrl_CrtlStateChanged;
          _dravevioCtrl.RapidExecStatusChanged -= this._dravevioCtrl_RapidExecStatusChanged;
          // Both timers are stopped here. Activate restarts timer 1 in every case, but timer 2
          // only when this form itself becomes active.
          _dravevioCtrl.StopUpdateTimer2();
          _dravevioCtrl.StopUpdateTimer1();
        }

        if (_tpsTaskView != null)
          _tpsTaskView.Deactivate();

        if (this._frmPartData != null)
          this._frmPartData.Deactivate();

        if (this._frmMenuDataView != null)
          this._frmMenuDataView.Deactivate();

        if (this._frmGripperView != null)
          this._frmGripperView.Deactivate();

        if (_frmHotEdit != null)
          this._frmHotEdit.Deactivate();
        if (_frmSignalView != null)
          this._frmSignalView.Deactivate();
      }
      catch (Exception exc)
      {
        ExceptionHandler.HandleException(this, "Deactivate", exc);
      }
    }
    //-------------------------------------------------------------------------

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    public void Activate()
    {
      try
      {
        // Only one screen is activated, chosen in this order: part data, service menu, gripper,
        // HotEdit, signals. This form resumes only when none of them is open.
        if (_frmPartData != null)
        {
          _frmPartData.Activate();
        }
        else if (_frmMenuDataView != null)
        {
          _frmMenuDataView.Activate();
        }
        else if (_frmGripperView != null)
        {
          _frmGripperView.Activate();
        }
        else if (_frmHotEdit != null)
        {
          _frmHotEdit.Activate();
        }
        else if (_frmSignalView != null)
        {
          _frmSignalView.Activate();
        }
        else
        {
          if (_tpsTaskView != null)
            _tpsTaskView.Activate();

          if (_dravevioCtrl != null)
          {
            // Menu states are refreshed before subscribing, so they match the controller at the
            // moment the events start coming in.
            UpdateMenuButtons();

            // Deactivate removes these handlers. Two Activate calls with no Deactivate between
            // them would attach each handler twice, so every event would be handled twice.
            _dravevioCtrl.CtrlOpModeChanged += this._dravevioCtrl_CrtlOpModeChanged;
            _dravevioCtrl.CtrlStateChanged += this._dravevioCtrl_CrtlStateChanged;
            _dravevioCtrl.RapidExecStatusChanged += this._dravevioCtrl_RapidExecStatusChanged;
            _dravevioCtrl.StartUpdateTimer2();
          }
        }

        // Timer 1 is started whichever screen was activated. Timer 2 is started only above, when
        // this form itself is active.
        if (_dravevioCtrl != null)
          _dravevioCtrl.StartUpdateTimer1();
      }
      catch (Exception exc)
      {
        ExceptionHandler.HandleException(this, "Activate", exc);
      }
    }
    #endregion
  }
}
