 /*
  * Shows a strip of four icons, for robot position, cycle status, part selection and ghost mode,
  * each chosen by an integer state code. Task events, controller state changes, I/O signal changes
  * and flash timers all feed the Get* methods. Those methods work out the codes into shared int
  * fields using Interlocked. UpdateGuiEvent then copies the fields into the picture boxes on the
  * UI thread, and a code of -1 matches no registered state, so the box shows its undefined image.
  * The constructor subscribes to task events for the control's whole life, while Activate and
  * Deactivate add and remove the controller and signal subscriptions. _bActivate makes event
  * handlers skip their refresh while a full refresh is under way.
  */
 using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Controllers.RapidDomain;

namespace TpsViewSYMERIA
{
  /// <summary>
  /// A 210x40 strip holding four multi-state picture boxes. Each box holds one image per integer
  /// state plus an undefined image for any value that is not registered.
  /// </summary>
  internal class TpsCtrlStatusIcons: TpsControl, ITpsViewActivation
  {
    #region Fields
    private DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox _picPosition;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox _picStatusInfo;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox _picPartSelect;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox _picGhostMode;
    /// <summary>
    /// Both flash timers are System.Threading timers whose callbacks run on thread-pool threads, so
    /// every refresh from them goes through Invoke.
    /// </summary>
    private System.Threading.Timer _timFlashStatus;
    private System.Threading.Timer _timFlashGhost;
    private IContainer components;

    private RapidTask _rapTask;
    private DravevioController _dravevioCtrl;
    private Signal _sigGhostModeRequest;
    private Signal _sigDoHomeRun;
    private Signal _sigDiHomeRun;
    /// <summary>
    /// Serialises GetStatusInfo, which can be entered at the same time from the flash timer, task
    /// events, signal events and controller events. Dispose sets it to null.
    /// </summary>
    private Object _objLock = new Object();
    /// <summary>
    /// Flash phase for the status icon. While true, a flashing status shows -1 (blank) instead of
    /// its icon; StartStatusTimer sets it to true and each timer tick inverts it.
    /// </summary>
    private Boolean _bFlashStatus;
    /// <summary>
    /// Flash phase for the ghost icon, with the opposite sense to _bFlashStatus: true shows the
    /// active icon and false shows -1.
    /// </summary>
    private Boolean _bFlashGhost;
    private int _iCurrentStatus; // 0 = Stop, 1 = GoHomeRun, 2 = CycleStop, 3 = Menu, 4 = Program, 5 = WaitForOrder, 6 = Emergency, 7 = Safety, 8 = Motor, 9 = Error, 10 = Unknown
    private int _iCurrentGhostMode; // 0 = InActive, 1 = Active
    private int _iCurrentPosition; // 0 = Home, 1 = Safe, 2 = Service1, 3 = Service2, 4 = Service3
    private int _iCurrentPartSelection; // 0 = Manual off, 1 = Manual, 2 = Auto Remote Off, 3 = Auto Remote,
    /// <summary>
    /// Set from the home-run signals in _sigHomeRun_Changed and cleared by GetRobotPosition once
    /// the robot reports being at home. While set, GetStatusInfo can flash the home-run icon before
    /// the task itself reports a home run.
    /// </summary>
    private Boolean _bHomeRunRequest;
    /// <summary>
    /// True from construction until the first UpdateGUI finishes, and again during Activate. While
    /// it is true, the event handlers return early because a full refresh follows anyway.
    /// </summary>
    private Boolean _bActivate;
    #endregion

    #region Constructors

    /// <summary>
    /// Builds only the designer layout; the public constructor chains to it before filling states
    /// and wiring events.
    /// </summary>
    private TpsCtrlStatusIcons()
    {
      InitializeComponent();
    }

    /// <summary>
    /// The Initialize* calls must come before UpdateGUI because they register the state images that
    /// SelectedStateValue selects. Events are wired while _bActivate is still true, so any event
    /// raised before UpdateGUI returns at once. Exceptions are logged and rethrown, and
    /// ResumeLayout runs either way.
    /// </summary>
    public TpsCtrlStatusIcons(RapidTask task) : this()
    {
      try
      {
        base.SuspendLayout();
        _rapTask = task;
        _dravevioCtrl = DravevioController.GetInstance();
        _bActivate = true;

        InitializePositionInfo();
        InitializeStatusInfo();
        InitializeProgSelectInfo();
        InitializeGhostModeInfo();

        _rapTask.RobotPositionChanged += new EventHandler(_rapTask_RobotPositionChanged);
        _rapTask.DataChanged += new EventHandler(_rapTask_DataChanged);
        // PartdataChanged and DataChanged share one handler, so a part data change also recomputes
        // the ghost and status icons.
        _rapTask.PartdataChanged += new EventHandler(_rapTask_DataChanged);
        _rapTask.ExecutionStateChanged += new ExecutionStateChangedEventHandler(_rapTask_ExecutionStateChanged);
        UpdateGUI();
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "StatusIcons", ex);
        throw;
      }
      finally
      {
        base.ResumeLayout();
      }
    }

    #endregion Constructors

    #region Methods

    private void InitializePositionInfo()
    {
      try
      {
        // -1 is the "no value yet" code used by every icon; it matches no registered state.
        _iCurrentPosition = -1;
        StateObject home = new StateObject(0);
        home.Add("Image", Properties.Resources.pos_Home);
        _picPosition.States.Add(home);
        StateObject safe = new StateObject(1);
        safe.Add("Image", Properties.Resources.pos_SafePos);
        _picPosition.States.Add(safe);
        StateObject service1 = new StateObject(2);
        service1.Add("Image", Properties.Resources.pos_Service1);
        _picPosition.States.Add(service1);
        StateObject service2 = new StateObject(3);
        service2.Add("Image", Properties.Resources.pos_Service2);
        _picPosition.States.Add(service2);
        StateObject service3 = new StateObject(4);
        service3.Add("Image", Properties.Resources.pos_Service3);
        _picPosition.States.Add(service3);
        StateObject undefined = new StateObject(null);
        // Unlike the other three boxes, the position box has a visible image for its undefined
        // state, so an unknown position still shows an icon instead of a blank.
        undefined.Add("Image", Properties.Resources.pos_Home_Unused);
        _picPosition.UndefinedState = undefined;
        // The box is set to a registered value and then to -1, so it ends in the undefined state
        // until UpdateGUI writes the real position.
        _picPosition.SelectedStateValue = 1;
        _picPosition.SelectedStateValue = -1;
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "InitializePositionInfo", ex);
        throw;
      }
    }

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void InitializeStatusInfo()
    {
      try
      {
        // Status codes 0 to 10 match the list on the _iCurrentStatus field.
        _iCurrentStatus = -1;
        StateObject stop = new StateObject(0);
        stop.Add("Image", Properties.Resources.state_stop);
        _picStatusInfo.States.Add(stop);
        StateObject goHome = new StateObject(1);
        goHome.Add("Image", Properties.Resources.state_homerun);
        _picStatusInfo.States.Add(goHome);
        StateObject cycleStop = new StateObject(2);
        cycleStop.Add("Image", Properties.Resources.state_cycle_stop);
        _picStatusInfo.States.Add(cycleStop);
        StateObject menu = new StateObject(3);
        menu.Add("Image", Properties.Resources.state_service_menu);
        _picStatusInfo.States.Add(menu);
        StateObject program = new StateObject(4);
        program.Add("Image", Properties.Resources.state_run_part);
        _picStatusInfo.States.Add(program);
        StateObject waitForOrder = new StateObject(5);
        waitForOrder.Add("Image", Properties.Resources.state_waiting);
        _picStatusInfo.States.Add(waitForOrder);
        StateObject emergency = new StateObject(6);
        emergency.Add("Image", Properties.Resources.state_emystop);
        _picStatusInfo.States.Add(emergency);
        StateObject safety = new StateObject(7);
        safety.Add("Image", Properties.Resources.state_safety);
        _picStatusInfo.States.Add(safety);
        StateObject motor = new StateObject(8);
        motor.Add("Image", Properties.Resources.state_Motor_off);
        _picStatusInfo.States.Add(motor);
        StateObject error = new StateObject(9);
        error.Add("Image", Properties.Resources.state_error);
        _picStatusInfo.States.Add(error);
        StateObject unknown = new StateObject(10);
        unknown.Add("Image", Properties.Resources.state_Undefined);
        _picStatusInfo.States.Add(unknown);
        StateObject undefined = new StateObject(null);
        // A null image makes -1 show as blank, and alternating between blank and an icon is what
        // makes the flashing status visible.
        undefined.Add("Image", null);
        _picStatusInfo.UndefinedState = undefined;
        _picStatusInfo.SelectedStateValue = 0;
        _picStatusInfo.SelectedStateValue = -1;

        // The home run signal may be configurable - use GO_HOME-signal if available
        string sigDo = string.Format(System.Globalization.CultureInfo.InvariantCulture, "do{0}{1}", _rapTask.TaskName, Declaration.Signals.DoGoHomeSuffix);
        try
        {
          if (!string.IsNullOrEmpty(sigDo))
            _sigDoHomeRun = _dravevioCtrl.GetSignal(sigDo);
        }
        catch (Exception ex)
        {
          // A signal that cannot be found is logged and left null, and the control carries on;
          // _sigHomeRun_Changed and Activate both check for null before using it.
          if (_sigDoHomeRun != null)
          {
            _sigDoHomeRun.Dispose();
            _sigDoHomeRun = null;
          }
          ErrLog.WriteToLog(ErrorCategory.Error, "TpsCtrlStatusIcons.InitializeStatusInfo",
                            string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ERR_HOMERUN_SIGNAL"), sigDo), ex);
        }
        // The input home-run signal is optional and is looked up only when the configuration names
        // one.
        if (!string.IsNullOrEmpty(_rapTask.ConfigApiPosition.DiGoHome))
        {
          try
          {
            _sigDiHomeRun = _dravevioCtrl.GetSignal(_rapTask.ConfigApiPosition.DiGoHome);
          }
          catch (Exception ex)
          {
            if (_sigDiHomeRun != null)
            {
              _sigDiHomeRun.Dispose();
              _sigDiHomeRun = null;
            }
            ErrLog.WriteToLog(ErrorCategory.Error, "TpsCtrlStatusIcons.InitializeStatusInfo",
                              string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ERR_HOMERUN_SIGNAL"), _rapTask.ConfigApiPosition.DiGoHome), ex);
          }
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "InitializeStatusInfo", ex);
        throw;
      }
    }

    private void InitializeProgSelectInfo()
    {
      try
      {
        _iCurrentPartSelection = -1;
        StateObject manualOff = new StateObject(0);
        manualOff.Add("Image", Properties.Resources.progsel_Man_Off);
        _picPartSelect.States.Add(manualOff);
        StateObject manual = new StateObject(1);
        manual.Add("Image", Properties.Resources.progsel_Manual);
        _picPartSelect.States.Add(manual);
        StateObject remoteOffAuto = new StateObject(2);
        remoteOffAuto.Add("Image", Properties.Resources.progsel_Remote_OFF);
        _picPartSelect.States.Add(remoteOffAuto);
        StateObject remoteAuto = new StateObject(3);
        remoteAuto.Add("Image", Properties.Resources.progsel_Remote);
        _picPartSelect.States.Add(remoteAuto);
        StateObject undefined = new StateObject(null);
        undefined.Add("Image", null);
        _picPartSelect.UndefinedState = undefined;
        _picPartSelect.SelectedStateValue = 0;
        _picPartSelect.SelectedStateValue = -1;
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "InitializeProgSelectInfo", ex);
        throw;
      }
    }

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void InitializeGhostModeInfo()
    {
      try
      {
        _iCurrentGhostMode = -1;
        StateObject inactive = new StateObject(0);
        inactive.Add("Image", Properties.Resources.ghost_inactive);
        _picGhostMode.States.Add(inactive);
        StateObject active = new StateObject(1);
        active.Add("Image", Properties.Resources.ghost_active);
        _picGhostMode.States.Add(active);
        StateObject undefined = new StateObject(null);
        undefined.Add("Image", null);
        _picGhostMode.UndefinedState = undefined;
        _picGhostMode.SelectedStateValue = 0;
        _picGhostMode.SelectedStateValue = -1;

        try
        {
          // The signal is configurable and may be missing
          if (!string.IsNullOrEmpty(_rapTask.ConfigApiCommand.DiGhostModeRequest))
            _sigGhostModeRequest = _dravevioCtrl.GetSignal(_rapTask.ConfigApiCommand.DiGhostModeRequest);
        }
        catch (Exception ex)
        {
          if (_sigGhostModeRequest != null)
          {
            _sigGhostModeRequest.Dispose();
            _sigGhostModeRequest = null;
          }
          ErrLog.WriteToLog(ErrorCategory.Warning, "TpsCtrlStatusIcons.InitializeGhostModeInfo",
                            string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ERR_GHOST_SIGNAL"), _rapTask.ConfigApiCommand.DiGhostModeRequest), ex);
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "InitializeGhostModeInfo", ex);
        throw;
      }
    }

    /// <summary>
    /// Recomputes all four codes first and then pushes them to the boxes, either directly on the UI
    /// thread or through Invoke from another thread. It runs from the constructor and from
    /// Activate.
    /// </summary>
    private void UpdateGUI()
    {
      GetRobotPosition();
      GetPartSelection();
      GetGhostMode();
      GetStatusInfo();
      // update state info
      if (InvokeRequired)
        Invoke(new EventHandler(UpdateGuiEvent));
      else
      {
        _picPosition.SelectedStateValue = _iCurrentPosition;
        _picStatusInfo.SelectedStateValue = _iCurrentStatus;
        _picPartSelect.SelectedStateValue = _iCurrentPartSelection;
        _picGhostMode.SelectedStateValue = _iCurrentGhostMode;
      }
      // Ends the constructor's suppression window; Activate also clears the flag in its finally
      // block.
      _bActivate = false;
    }

    /// <summary>
    /// The only place that writes the codes into the picture boxes. Exceptions here are handled and
    /// not rethrown, so a failing refresh does not reach the event or timer that triggered it.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void UpdateGuiEvent(Object sender, EventArgs e)
    {
      try
      {
        _picPosition.SelectedStateValue = _iCurrentPosition;
        _picStatusInfo.SelectedStateValue = _iCurrentStatus;
        _picPartSelect.SelectedStateValue = _iCurrentPartSelection;
        _picGhostMode.SelectedStateValue = _iCurrentGhostMode;
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "UpdateGhostIcon", ex);
      }
    }

    /// <summary>
    /// Checks the position flags in a fixed priority order: home, safe, then service 1 to 3, each
    /// counting only when it equals 1. For example, RobotInSafe = 1 and RobotInService2 = 1
    /// together give 1 (Safe). If no flag is set, the result is -1, which shows the unused-home
    /// image.
    /// </summary>
    private void GetRobotPosition()
    {
      try
      {
        if (_rapTask == null)
          return;
        if (_rapTask.RobotInHome == 1)
        {
          // Reaching home ends any pending home-run request, so the next GetStatusInfo stops
          // flashing the home-run icon.
          _bHomeRunRequest = false;
          // In Sync
          Interlocked.Exchange(ref _iCurrentPosition, 0); // Position 0 = Home
        }
        else if (_rapTask.RobotInSafe == 1)
          Interlocked.Exchange(ref _iCurrentPosition, 1); // Position 1 = Safe
        else if (_rapTask.RobotInService1 == 1)
          Interlocked.Exchange(ref _iCurrentPosition, 2); // Position 2 = Service 1
        else if (_rapTask.RobotInService2 == 1)
          Interlocked.Exchange(ref _iCurrentPosition, 3); // Position 3 = Service 2
        else if (_rapTask.RobotInService3 == 1)
          Interlocked.Exchange(ref _iCurrentPosition, 4); // Position 4 = Service 3
        else
          Interlocked.Exchange(ref _iCurrentPosition, -1); // Unknown position
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "GetRobotPosition", ex);
        throw;
      }
    }

    /// <summary>
    /// Picks one status code by priority. Controller faults (emergency, guard stop, system failure,
    /// motors off) come first, then a Ready task counts as stopped, then a pending home run or end
    /// of cycle (both flashing), then the cycle state, and finally 10 for anything else. Every
    /// branch that does not flash stops the flash timer.
    /// </summary>
    private void GetStatusInfo()
    {
      try
      {
        CycleState cycleState;
        ControllerState ctrlState;
        lock (_objLock)
        {
          cycleState = _rapTask.CurrentCycleStatus;
          ctrlState = _dravevioCtrl.CtrlStatus;

          if (ctrlState == ControllerState.EmergencyStop || ctrlState == ControllerState.EmergencyStopReset)
          {
            // 6 = Emergency
            StopStatusTimer();
            Interlocked.Exchange(ref _iCurrentStatus, 6);
          }
          else if (ctrlState == ControllerState.GuardStop)
          {
            // 7 = Safety
            StopStatusTimer();
            Interlocked.Exchange(ref _iCurrentStatus, 7);
          }
          else if (ctrlState == ControllerState.SystemFailure)
          {
            // 9 = Error
            StopStatusTimer();
            Interlocked.Exchange(ref _iCurrentStatus, 9);
          }
          else if (ctrlState == ControllerState.MotorsOff)
          {
            // 8 = Motor
            StopStatusTimer();
            Interlocked.Exchange(ref _iCurrentStatus, 8);
          }
          else if (_rapTask.TaskExecutionState == ExecutionState.Ready)
          {
            // 0 = Stop
            StopStatusTimer();
            Interlocked.Exchange(ref _iCurrentStatus, 0);
          }
          else
          {
            // A home run counts as pending when it is active or requested and the robot is not yet
            // home. For example, if the timer has just started, _bFlashStatus is true and the code
            // is -1 (blank); one second later it is false and the code is 1.
            if ((_rapTask.HomerunIsActive || _bHomeRunRequest) && _rapTask.RobotInHome == 0)
            {
              if (_timFlashStatus == null)
                StartStatusTimer();
              //  1 = GoHome, flashing
              Interlocked.Exchange(ref _iCurrentStatus, _bFlashStatus ? -1 : 1);
            }
            else if (_rapTask.RequestEndOfCycle > 0)
            {
              // 2 = CycleStop, flashing
              if (_timFlashStatus == null)
                StartStatusTimer();
              // An end-of-cycle request shares the same timer and phase as the home-run flash; the
              // home run wins if both are pending.
              Interlocked.Exchange(ref _iCurrentStatus, _bFlashStatus ? -1 : 2);
            }
            else if (cycleState == CycleState.RunMenu)
            {
              //  3 = Menu
              StopStatusTimer();
              Interlocked.Exchange(ref _iCurrentStatus, 3);
            }
            else if (cycleState == CycleState.RunProduction)
            {
              // 4 = Program
              StopStatusTimer();
              Interlocked.Exchange(ref _iCurrentStatus, 4);
            }
            else if (cycleState == CycleState.WaitOrder)
            {
              // 5 = Wait for order
              StopStatusTimer();
              Interlocked.Exchange(ref _iCurrentStatus, 5);
            }
            else
            {
              StopStatusTimer();
              Interlocked.Exchange(ref _iCurrentStatus, 10);
            }
          }
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "GetStatusInfo", ex);
        throw;
      }
    }

    /// <summary>
    /// If there is no part data list, the method returns and keeps the previous code. An empty list
    /// gives -1. Otherwise, a manual selection wins and gives 1. If a program code group input is
    /// configured, the result is remote: 3, or 2 when the current part is empty. With neither, the
    /// result is manual off (0).
    /// </summary>
    private void GetPartSelection()
    {
      try
      {
        if (_rapTask == null || _rapTask.PartDataList == null)
          return;
        if (_rapTask.PartDataList.Count > 0)
        {
          if (!_rapTask.ManualSelectedPartData.Equals(PartData.Empty))
            Interlocked.Exchange(ref _iCurrentPartSelection, 1); // Manual
          else if (!string.IsNullOrEmpty(_rapTask.ConfigProgramSelect.GiProgramCode))
          {
            if (_rapTask.CurrentPartData.Equals(PartData.Empty))
              Interlocked.Exchange(ref _iCurrentPartSelection, 2); // Remote off
            else
              Interlocked.Exchange(ref _iCurrentPartSelection, 3); // Remote
          }
          else
            Interlocked.Exchange(ref _iCurrentPartSelection, 0); // Manual off
        }
        else
          Interlocked.Exchange(ref _iCurrentPartSelection, -1);
        // Unknown selection
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "GetPartSelection", ex);
        throw;
      }
    }

    /// <summary>
    /// An active ghost mode shows 1 steadily. A request from the signal or from the task flag
    /// flashes between 1 and -1. Anything else gives -1 (blank).
    /// </summary>
    private void GetGhostMode()
    {
      try
      {
        if (_rapTask == null)
          return;
        if (_rapTask.GhostModeActive)
        {
          // 1 = GhostMode
          StopGhostTimer();
          Interlocked.Exchange(ref _iCurrentGhostMode, 1);
        }
        else
          if ((_sigGhostModeRequest != null && _sigGhostModeRequest.Value > 0) || _rapTask.GhostModeRequest)
          {
            // active in flash
            if (_timFlashGhost == null)
              StartGhostTimer();
            Interlocked.Exchange(ref _iCurrentGhostMode, _bFlashGhost ? 1 : -1);
          }
          else
          {
            // GhostMode off
            StopGhostTimer();
            Interlocked.Exchange(ref _iCurrentGhostMode, -1);
          }
      }
      catch (Exception ex)
      {
        // The icon is reset to blank before the failure is passed up, so a stale ghost state is
        // not left showing.
        Interlocked.Exchange(ref _iCurrentGhostMode, -1);
        ExceptionHandler.ReThrowException(this, "GetGhostMode", ex);
        throw;
      }
    }

    #endregion Methods

    #region Event handlers

    /// <summary>
    /// Recomputes only the position and refreshes all four boxes on the UI thread through Invoke.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void _rapTask_RobotPositionChanged(object sender, EventArgs e)
    {
      try
      {
        if (_bActivate) return; //Skipped while activating, the GUI is refreshed afterwards
        GetRobotPosition();
        Invoke(new EventHandler(UpdateGuiEvent));
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "_rapTask_RobotPositionChanged", ex);
      }
    }

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void _sigGhostModeRequest_Changed(Object sender, SignalChangedEventArgs e)
    {
      try
      {
        if (_bActivate) return; //Skipped while activating, the GUI is refreshed afterwards
        GetGhostMode();
        Invoke(new EventHandler(UpdateGuiEvent));
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "_sigGhostModeRequest_Changed", ex);
      }
    }

    /// <summary>
    /// The request flag is updated before the _bActivate check, so it is current even when the
    /// refresh is skipped and UpdateGUI runs later. A value above 0 on either home-run signal
    /// counts as a request.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void _sigHomeRun_Changed(Object sender, SignalChangedEventArgs e)
    {
      try
      {
        if ((_sigDiHomeRun != null && _sigDiHomeRun.Value > 0) ||
          (_sigDoHomeRun != null && _sigDoHomeRun.Value > 0))
        {
          _bHomeRunRequest = true;
        }
        else
          _bHomeRunRequest = false;
        if (_bActivate) return; //Skipped while activating, the GUI is refreshed afterwards
        GetStatusInfo();
        Invoke(new EventHandler(UpdateGuiEvent));
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "_sigHomeRun_Changed", ex);
      }
    }

    /// <summary>
    /// Recomputes part selection, ghost mode and status, but not the position, which has its own
    /// event.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void _rapTask_DataChanged(object sender, EventArgs e)
    {
      try
      {
        if (_bActivate) return; //Skipped while activating, the GUI is refreshed afterwards
        GetPartSelection();
        GetGhostMode();
        GetStatusInfo();
        Invoke(new EventHandler(UpdateGuiEvent));
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "_rapTask_DataChanged", ex);
      }
    }

    /// <summary>
    /// Only the status icon depends on the task's execution state, so only that code is recomputed.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void _rapTask_ExecutionStateChanged(object sender, ExecutionStateChangedEventArgs e)
    {
      try
      {
        if (_bActivate) return; //Skipped while activating, the GUI is refreshed afterwards
        GetStatusInfo();
        Invoke(new EventHandler(UpdateGuiEvent));
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "_rapTask_ExecutionStateChanged", ex);
      }
    }

    /// <summary>
    /// Controller state changes affect only the status icon. This handler is wired only between
    /// Activate and Deactivate.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void _dravevioCtrl_CrtlStateChanged(object sender, StateChangedEventArgs e)
    {
      try
      {
        if (_bActivate) return; //Skipped while activating, the GUI is refreshed afterwards
        GetStatusInfo();
        Invoke(new EventHandler(UpdateGuiEvent));
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "_dravevioCtrl_CrtlStateChanged", ex);
      }
    }

    /// <summary>
    /// The first tick comes 1000 ms after start and then every 1000 ms, giving a two-second blink
    /// cycle. Calling it while the timer is running changes nothing, so the flash phase is not
    /// reset.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    public void StartStatusTimer()
    {
      try
      {
        if (_timFlashStatus == null)
        {
          _bFlashStatus = true;
          _timFlashStatus = new System.Threading.Timer(UpdateStatusTimer, null, 1000, 1000);
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "StartStatusTimer", ex);
      }
    }

    /// <summary>
    /// Disposing the timer and setting it to null lets the next pending state restart flashing from
    /// the blank phase.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    public void StopStatusTimer()
    {
      try
      {
        if (_timFlashStatus != null)
        {
          _timFlashStatus.Dispose();
          _timFlashStatus = null;
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "StopStatusTimer", ex);
      }
    }

    /// <summary>
    /// Inverts the phase and then recomputes the status. If nothing is pending any more,
    /// GetStatusInfo stops this timer itself.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void UpdateStatusTimer(object obj)
    {
      try
      {
        _bFlashStatus = !_bFlashStatus;
        GetStatusInfo();
        Invoke(new EventHandler(UpdateGuiEvent));
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "UpdateStatusTimer", ex);
      }
    }

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    public void StartGhostTimer()
    {
      try
      {
        lock (_objLock)
        if (_timFlashGhost == null)
        {
          _bFlashGhost = true;
          _timFlashGhost = new System.Threading.Timer(UpdateGhostTimer, null, 1000, 1000);
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "StartGhostTimer", ex);
      }
    }

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    public void StopGhostTimer()
    {
      try
      {
        lock (_objLock)
        if (_timFlashGhost != null)
        {
          _timFlashGhost.Dispose();
          _timFlashGhost = null;
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "StopGhostTimer", ex);
      }
    }

    /// <summary>
    /// Same pattern as UpdateStatusTimer. GetGhostMode stops the timer once ghost mode becomes
    /// active or the request goes away.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void UpdateGhostTimer(object obj)
    {
      try
      {
        _bFlashGhost = !_bFlashGhost;
        GetGhostMode();
        Invoke(new EventHandler(UpdateGuiEvent));
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "UpdateGhostTimer", ex);
      }
    }

    #endregion Event handlers

    #region Overrides

    /// <summary>
    /// Stops both timers, disposes the three signals, removes the task event handlers added in the
    /// constructor and drops the references. Errors in that block are handled, so components and
    /// base.Dispose still run. The IsDisposed check makes a second call do nothing.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    protected override void Dispose(Boolean disposing)
    {
      if (!IsDisposed)
      {
        try
        {
          if (disposing) // The event is not unwired if unexpected exceptions occur in Dispose
          {
            try
            {
              StopGhostTimer();
              StopStatusTimer();
              if (_sigDoHomeRun != null)
              {
                _sigDoHomeRun.Dispose();
                _sigDoHomeRun = null;
              }
              if (_sigDiHomeRun != null)
              {
                _sigDiHomeRun.Dispose();
                _sigDiHomeRun = null;
              }
              if (_sigGhostModeRequest != null)
              {
                _sigGhostModeRequest.Dispose();
                _sigGhostModeRequest = null;
              }
              if (_rapTask != null)
              {
                _rapTask.RobotPositionChanged -= new EventHandler(_rapTask_RobotPositionChanged);
                _rapTask.DataChanged -= new EventHandler(_rapTask_DataChanged);
                _rapTask.PartdataChanged -= new EventHandler(_rapTask_DataChanged);
                _rapTask.ExecutionStateChanged -= new ExecutionStateChangedEventHandler(_rapTask_ExecutionStateChanged);
                _rapTask = null;
              }
              _objLock = null;
              _dravevioCtrl = null;
            }
            catch (Exception ex)
            {
              ExceptionHandler.HandleException(this, "Dispose", ex);
            }
            if (components != null)
              components.Dispose();
          }
        }
        finally
        {
          base.Dispose(disposing);
        }
      }
    }

    /// <summary>
    /// Draws a one-pixel black frame around the strip. Width - 1 and Height - 1 are used because
    /// DrawRectangle covers one pixel beyond the given size.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    protected override void OnPaint(PaintEventArgs e)
    {
      try
      {
        Rectangle rectBorder = new Rectangle(0, 0, Width - 1, Height - 1);
        e.Graphics.DrawRectangle(DRAVEVIO.Robotics.Helper.Pens.Black, rectBorder);
        base.OnPaint(e); // required when overriding, to fire the event
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "OnPaint", ex);
      }
    }

    #endregion Overrides

    #region WinFormsDesign
    /// <summary>
    /// Places four 38x38 boxes at x = 10, 60, 110 and 160 in a 210x40 strip, in the order position,
    /// status, part selection, ghost mode.
    /// </summary>
    void InitializeComponent()
    {
      _picPartSelect = new DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox();
      _picGhostMode = new DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox();
      _picStatusInfo = new DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox();
      _picPosition = new DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox();
      SuspendLayout();
      // 
      // picPartSelect 
      // 
      _picPartSelect.AllowMultipleStates = true;
      _picPartSelect.BackColor = Color.LightGray;
      _picPartSelect.Font = TpsFont.Font12b;
      _picPartSelect.Image = null;
      _picPartSelect.Location = new System.Drawing.Point(110, 1);
      _picPartSelect.Size = new System.Drawing.Size(38, 38);
      _picPartSelect.SizeMode = PictureBoxSizeMode.StretchImage;
      _picPartSelect.TabIndex = 2;
      // 
      // picGhostMode 
      // 
      _picGhostMode.AllowMultipleStates = true;
      _picGhostMode.BackColor = Color.LightGray;
      _picGhostMode.Font = TpsFont.Font12b;
      _picGhostMode.Image = null;
      _picGhostMode.Location = new System.Drawing.Point(160, 1);
      _picGhostMode.Size = new System.Drawing.Size(38, 38);
      _picGhostMode.SizeMode = PictureBoxSizeMode.StretchImage;
      _picGhostMode.TabIndex = 3;
      // 
      // picStatusInfo 
      // 
      _picStatusInfo.AllowMultipleStates = true;
      _picStatusInfo.BackColor = Color.LightGray;
      _picStatusInfo.Font = TpsFont.Font12b;
      _picStatusInfo.Image = null;
      _picStatusInfo.Location = new System.Drawing.Point(60, 1);
      _picStatusInfo.Size = new System.Drawing.Size(38, 38);
      _picStatusInfo.SizeMode = PictureBoxSizeMode.StretchImage;
      _picStatusInfo.TabIndex = 1;
      // 
      // picPosition 
      // 
      _picPosition.AllowMultipleStates = true;
      _picPosition.BackColor = Color.LightGray;
      _picPosition.Font = TpsFont.Font12b;
      _picPosition.Image = null;
      _picPosition.Location = new System.Drawing.Point(10, 1);
      _picPosition.Size = new System.Drawing.Size(38, 38);
      _picPosition.SizeMode = PictureBoxSizeMode.StretchImage;
      _picPosition.TabIndex = 0;
      // 
      // TpsCtrlStatusIcons 
      // 
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
      BackColor = Color.LightGray;
      Controls.Add(_picGhostMode);
      Controls.Add(_picPartSelect);
      Controls.Add(_picStatusInfo);
      Controls.Add(_picPosition);
      Size = new System.Drawing.Size(210, 40);
      ResumeLayout(false);
    }
    #endregion WinFormsDesign

    #region ITpsViewActivation
    /// <summary>
    /// Wires the controller and signal events and then refreshes all icons. _bActivate stays true
    /// during this, so handlers raised meanwhile skip their own refresh, and the finally block
    /// clears it even if the refresh fails.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    public void Activate()
    {
      try
      {
        _bActivate = true;
        if (_dravevioCtrl != null)
        {
          _dravevioCtrl.CtrlStateChanged += new EventHandler<StateChangedEventArgs>(_dravevioCtrl_CrtlStateChanged);
        }
        if (_sigGhostModeRequest != null)
          _sigGhostModeRequest.Changed += new SignalChangedEventHandler(_sigGhostModeRequest_Changed);
        if (_sigDoHomeRun != null)
          _sigDoHomeRun.Changed += new SignalChangedEventHandler(_sigHomeRun_Changed);
        if (_sigDiHomeRun != null)
          _sigDiHomeRun.Changed += new SignalChangedEventHandler(_sigHomeRun_Changed);

        // RefreshGUI
        if (_rapTask != null)
          UpdateGUI();
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "Activate", ex);
      }
      finally
      {
        _bActivate = false;
      }
    }

    /// <summary>
    /// Removes only the subscriptions that Activate added. Task events and any running flash timers
    /// are left as they are.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    public void Deactivate()
    {
      try
      {
        _bActivate = false;
        if (_dravevioCtrl != null)
        {
          _dravevioCtrl.CtrlStateChanged -= new EventHandler<StateChangedEventArgs>(_dravevioCtrl_CrtlStateChanged);
        }
        if (_sigGhostModeRequest != null)
          _sigGhostModeRequest.Changed -= new SignalChangedEventHandler(_sigGhostModeRequest_Changed);
        if (_sigDoHomeRun != null)
          _sigDoHomeRun.Changed -= new SignalChangedEventHandler(_sigHomeRun_Changed);
        if (_sigDiHomeRun != null)
          _sigDiHomeRun.Changed -= new SignalChangedEventHandler(_sigHomeRun_Changed);
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "Deactivate", ex);
      }
    }
    #endregion

  }
}
