/*
 * Keeps a per-task mirror of RAPID variables and I/O signals for the operator panel, and writes
 * operator choices back to the controller. The constructor resolves variable paths, data handles
 * and signals. Activate seeds cached values and subscribes to controller change events, while
 * Deactivate and Dispose undo that work. Most change handlers only set pending flags, and the
 * controller timer turns those flags into public events, so several changes inside one tick reach
 * the screens once. Part, cycle, menu, gripper, signal-page, info-variable and hot-edit lists load
 * lazily from RAPID declarations and are rebuilt by LoadProject. UpdateNextCycleData merges the
 * part, preview, next, group-signal, last and preselected indexes into NextCycleData.
 */
using System;
using String = System.String;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;

using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;

using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Helper;
using static DRAVEVIO.Robotics.Helper.Declaration;

namespace TpsViewSYMERIA
{

    /// <summary>
    /// One instance exists per RAPID task, built from the kernel, the task index and the task
    /// object. Most controller handlers are attached only between Activate and Deactivate. The
    /// exceptions are the timer handler, the cycle-time trigger handler and the GUI handshake
    /// handler: these are attached during construction and removed only in Dispose.
    /// </summary>
    public class RapidTask : IDisposable, ITpsViewActivation
    {
        #region Events
        /// <summary>
        /// Raised from the task's program-pointer handler, and only when the controller is Ready
        /// and the pointer is empty or sits on the first statement row of main. Ordinary pointer
        /// moves while stepping do not raise it.
        /// </summary>
        public event PPChangedEventHandler ProgramPointerChanged;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void OnProgramPointerChanged(PPChangedEventArgs e)
        {
            // Each subscriber is called on its own through GetInvocationList. An exception in one
            // handler is passed to ExceptionHandler, and the remaining handlers still run. Every
            // raiser below follows the same pattern.
            if (ProgramPointerChanged != null)
                foreach (PPChangedEventHandler caller in ProgramPointerChanged.GetInvocationList())
                    try
                    {
                        caller(this, e);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.HandleException(this, "OnProgramPointerChanged", ex);
                    }
        }

        /// <summary>
        /// Raised immediately by the CellOperationMode setter after the controller variables and
        /// the acknowledge output have been written. It fires even when the new mode equals the old
        /// one, and also once during construction when SetupRapidData reads the stored mode.
        /// </summary>
        public event EventHandler CellOperationModeChanged;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void OnCellOperationModeChanged()
        {
            if (CellOperationModeChanged != null)
                foreach (EventHandler caller in CellOperationModeChanged.GetInvocationList())
                    try
                    {
                        caller(this, EventArgs.Empty);
                    }
                    catch (Exception exc)
                    {
                        ExceptionHandler.HandleException(this, "OnCellOperationModeChanged", exc);
                    }
        }

        /// <summary>
        /// Raised only from the timer handler, once per tick, after one or more of the home, safe
        /// or service position signals changed since the previous tick.
        /// </summary>
        public event EventHandler RobotPositionChanged;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void OnRobotPositionChanged()
        {
            if (RobotPositionChanged != null)
                foreach (EventHandler caller in RobotPositionChanged.GetInvocationList())
                    try
                    {
                        caller(this, EventArgs.Empty);
                    }
                    catch (Exception exc)
                    {
                        ExceptionHandler.HandleException(this, "OnRobotPositionChanged", exc);
                    }
        }

        /// <summary>
        /// Forwarded directly from the task's ExecutionStateChanged event, before the run state is
        /// recomputed. Subscribers therefore see the new TaskExecutionState while TaskRunState may
        /// still hold the previous value.
        /// </summary>
        public event ExecutionStateChangedEventHandler ExecutionStateChanged;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void OnExecutionStateChanged(ExecutionStateChangedEventArgs e)
        {
            if (ExecutionStateChanged != null)
                foreach (ExecutionStateChangedEventHandler caller in ExecutionStateChanged.GetInvocationList())
                    try
                    {
                        caller(this, e);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.HandleException(this, "OnExecutionStateChanged", ex);
                    }
        }

        /// <summary>
        /// Raised directly by the ManualSelectedPartData setter. It is also raised through the
        /// timer after the controller's current-part variable changes while no manual part is
        /// selected, and once after Activate.
        /// </summary>
        public event EventHandler PartdataChanged;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void OnPartdataChanged()
        {
            if (PartdataChanged != null)
                foreach (EventHandler caller in PartdataChanged.GetInvocationList())
                    try
                    {
                        caller(this, EventArgs.Empty);
                    }
                    catch (Exception exc)
                    {
                        ExceptionHandler.HandleException(this, "OnPartDataChanged", exc);
                    }
        }

        /// <summary>
        /// Raised by the TestMode and LoggingMode setters after a successful write. The raiser is
        /// public, so code outside this class can also force the control menu to refresh.
        /// </summary>
        public event EventHandler UpdateControlMenu;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void OnUpdateControlMenu()
        {
            if (UpdateControlMenu != null)
                foreach (EventHandler caller in UpdateControlMenu.GetInvocationList())
                    try
                    {
                        caller(this, EventArgs.Empty);
                    }
                    catch (Exception exc)
                    {
                        ExceptionHandler.HandleException(this, "OnUpdateControlMenu", exc);
                    }
        }

        /// <summary>
        /// While the cycle timer runs, the timer raises this on every tick so that the elapsed
        /// seconds in CycleTime keep counting. It is also raised directly when the timer stops,
        /// when the cycle-time variable changes, and when the program pointer returns to main.
        /// </summary>
        public event EventHandler CycleTimeChanged;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void OnCycleTimeChanged()
        {
            if (CycleTimeChanged != null)
                foreach (EventHandler caller in CycleTimeChanged.GetInvocationList())
                    try
                    {
                        caller(this, EventArgs.Empty);
                    }
                    catch (Exception exc)
                    {
                        ExceptionHandler.HandleException(this, "OnCycleTimeChanged", exc);
                    }
        }

        /// <summary>
        /// Raised directly by the two ghost-mode setters. Through the timer it also follows
        /// end-of-cycle, cycle-status, ghost-mode-active and home-run changes, plus once after
        /// Activate.
        /// </summary>
        public event EventHandler DataChanged;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void OnDataChanged()
        {
            if (DataChanged != null)
                foreach (EventHandler caller in DataChanged.GetInvocationList())
                    try
                    {
                        caller(this, EventArgs.Empty);
                    }
                    catch (Exception exc)
                    {
                        ExceptionHandler.HandleException(this, "OnDataChanged", exc);
                    }
        }

        /// <summary>
        /// Raised only by the timer, one tick after any call to UpdateNextCycleData. That method
        /// sets the pending flag in its finally block, so the event follows even an early return or
        /// an exception.
        /// </summary>
        public event EventHandler CycleIndexChanged;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void OnCycleIndexChanged()
        {
            if (CycleIndexChanged != null)
                foreach (EventHandler caller in CycleIndexChanged.GetInvocationList())
                    try
                    {
                        caller(this, EventArgs.Empty);
                    }
                    catch (Exception exc)
                    {
                        ExceptionHandler.HandleException(this, "OnDataChanged", exc);
                    }
        }

        /// <summary>
        /// Raised by the timer whenever the data flag or the robot-position flag is pending. Both
        /// flags are tested before either is cleared within the same tick.
        /// </summary>
        public event EventHandler CtrlMenudataChanged;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void OnCtrlMenudataChanged()
        {
            if (CtrlMenudataChanged != null)
                foreach (EventHandler caller in CtrlMenudataChanged.GetInvocationList())
                    try
                    {
                        caller(this, EventArgs.Empty);
                    }
                    catch (Exception exc)
                    {
                        ExceptionHandler.HandleException(this, "OnCtrlMenuDataChanged", exc);
                    }
        }

        /// <summary>
        /// Raised from UpdateTaskRunState only when the derived TaskRunState actually differs from
        /// the stored one.
        /// </summary>
        public event EventHandler TaskRunStateChanged;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void OnRunTaskStateChanged()
        {
            if (TaskRunStateChanged != null)
                foreach (EventHandler caller in TaskRunStateChanged.GetInvocationList())
                    try
                    {
                        caller(this, EventArgs.Empty);
                    }
                    catch (Exception exc)
                    {
                        ExceptionHandler.HandleException(this, "OnRunTaskStateChanged", exc);
                    }
        }
        #endregion

        #region Private fields

        /// <summary>
        /// Controller wrapper obtained from DravevioController.GetInstance. All reads and writes of
        /// RAPID data and signals go through it, and its TimerUpdate1Event drives the batched event
        /// raising. Dispose drops the reference without disposing it.
        /// </summary>
        private DravevioController _dravevioCtrl;
        /// <summary>
        /// Pending-event flags. Change handlers set them, and _dravevioCtrl_TimerUpdateChanged clears
        /// each one when it raises the matching public event. Several changes inside one tick
        /// therefore produce a single event.
        /// </summary>
        private bool _bEventCycleIndexChanged;
        private bool _bEventDataChanged;
        private bool _bEventPartDataChanged;
        private bool _bEventRobotPositionChanged;
        /// <summary>
        /// Lazily loaded lists. Each stays null until its property or Update method is first used.
        /// ClearProject empties them but keeps them allocated, and LoadProject reloads only the
        /// ones that are not null.
        /// </summary>
        private Collection<SignalPage> _liSignalPages = null;
        private Collection<Station> _liStations = null;
        private Collection<PartData> _liPartData = null;
        private Collection<CycleData> _liCycleData = null;
        private Collection<MenuData> _liServiceMenuData = null;
        private Collection<MenuData> _liSetupMenuData = null;
        private Collection<GripData> _liGripData = null;
        private Collection<GripPart> _liGripPart = null;
        private Collection<HotEditData> _liHotEditData = null;
        private Collection<GripSequenceList> _liGripSequences = null;
        private Collection<InfoVariableData> _liInfoVariableList = null;
        /// <summary>
        /// The RAPID task passed to the constructor. The task-name-based paths, the main-routine
        /// lookup and the run-state logic all use it, and Dispose disposes it.
        /// </summary>
        private Task _robotTask;
        /// <summary>
        /// True while the cycle timer runs. The cycle-time trigger handler sets it, and it is
        /// cleared again by that handler or by a program-pointer reset to main.
        /// </summary>
        private bool _bCycleTimeUpdate;
        /// <summary>
        /// Moment at which the cycle-time trigger last started the timer. CycleTime subtracts it
        /// from DateTime.Now to show the running seconds.
        /// </summary>
        private DateTime _dtStartTimer;
        private RemoteControl _theRemoteCtrl = null;
        /// <summary>
        /// RapidData handles. Each is null when its variable could not be resolved in
        /// SetupRapidData, every use checks for null, and Dispose releases each one.
        /// </summary>
        private RapidData _rdActiveStation = null;
        private RapidData _rdCurrentPartData = null;
        private RapidData _rdCycleTimeTrigger = null;
        private RapidData _rdCellOpMode = null;
        /// <summary>
        /// Per-task cell-mode variable inside the T_SYMERIA task. It is resolved only when one of the
        /// three controller options checked in SetupRapidData is present, and CellOperationMode
        /// writes it together with _rdCellOpMode.
        /// </summary>
        private RapidData _rdCellOpModeMultiTasking = null;
        private RapidData _rdCycleStatus = null;
        private RapidData _rdGhostModeActive = null;
        private RapidData _rdCurrentCycleIndex = null;
        private RapidData _rdPreviewNextCycleIndex = null;
        private RapidData _rdEndOfCycle = null;
        /// <summary>
        /// Handshake number shared with RAPID. It is written as 3 at setup and by SetGuiIsRunning,
        /// set to 2 when RAPID writes 1, and set to 0 in Dispose.
        /// </summary>
        private RapidData _rdGuiIsRunning = null;
        private RapidData _rdLastCycleIndex = null;
        private RapidData _rdHomeRunActive = null;
        /// <summary>
        /// Position signals named in the process configuration. Each is null when no name is
        /// configured or the lookup failed, and Activate and the change handlers copy their values
        /// into RobotInHome and its siblings as integers.
        /// </summary>
        private DigitalSignal _sigDIO_RobotInHome = null;
        private DigitalSignal _sigDIO_RobotInSafe = null;
        private DigitalSignal _sigDIO_RobotInService1 = null;
        private DigitalSignal _sigDIO_RobotInService2 = null;
        private DigitalSignal _sigDIO_RobotInService3 = null;
        /// <summary>
        /// Group input that carries a requested cycle index. Activate and giProdCycleIndex_Changed
        /// copy its value into _iGiProdCycleIndex.
        /// </summary>
        private GroupSignal _giProdCycleIndex = null;
        /// <summary>
        /// Backing value of CellOperationMode. It is set before any controller write, so it holds
        /// the requested mode even when those writes fail.
        /// </summary>
        private CellModeType _opCurrentCellMode;

        private RapidVariablePath _rvpCycleTime = default;
        /// <summary>
        /// Looked up by variable name across the task's modules instead of being built from a fixed
        /// name. UpdateCycleDataList returns without loading when its VariableName is empty.
        /// </summary>
        private RapidVariablePath _rvpCycleDataList = default;
        /// <summary>
        /// Resolved the same way as the cycle-data list. UpdateUserVariableInfoList returns with an
        /// empty list when its VariableName is empty.
        /// </summary>
        private RapidVariablePath _rvpInfoVariableList = default;
        /// <summary>
        /// The readonly paths are built in the constructor from the task name and a VariablePath
        /// constant, so they exist even when the RAPID variable does not. Whether the variable
        /// exists only becomes apparent when it is read or written.
        /// </summary>
        private readonly RapidVariablePath _rvpActiveStation = default;
        private readonly RapidVariablePath _rvpCurrentPart = default;
        private readonly RapidVariablePath _rvpManualSelectedPartData = default;
        private readonly RapidVariablePath _rvpCycleTimeTrigger = default;      
        private readonly RapidVariablePath _rvpCellOpMode = default;
        private readonly RapidVariablePath _rvpNextCycleIndex = default;
        private readonly RapidVariablePath _rvpPreSelectedCycleIndex = default;
        private readonly RapidVariablePath _rvpPreviewNextCycleIndex = default;
        private readonly RapidVariablePath _rvpCycleStatus = default;
        private readonly RapidVariablePath _rvpEndOfCycle = default;
        private readonly RapidVariablePath _rvpHomeRunActive = default;
        private readonly RapidVariablePath _rvpGhostModeRequest = default;
        private readonly RapidVariablePath _rvpGhostModeActive = default;
        private readonly RapidVariablePath _rvpGripperServiceSequence = default;
        private readonly RapidVariablePath _rvpCurrentCycleIndex = default;
        private readonly RapidVariablePath _rvpServiceRoutineName = default;
        private readonly RapidVariablePath _rvpSetupRoutineName = default;
        private readonly RapidVariablePath _rvpTestMode = default;
        private readonly RapidVariablePath _rvpLoggingMode = default;
        private readonly RapidVariablePath _rvpLastCycleIndex = default;
        private readonly RapidVariablePath _rvpCycleDataChanged = default;
        private RapidKernel _rapKernel;

        /// <summary>
        /// Holds -1 only until InitValues runs. InitValues sets 0, and SetupRapidData then reads
        /// the controller value, falling back to 0 when the read fails.
        /// </summary>
        private int _iLoggingMode = -1;
        /// <summary>
        /// Mirror of the controller's next-cycle index, kept current by
        /// _rdNextCycleIndex_ValueChanged and seeded in Activate. Only values above 0 select a
        /// cycle in UpdateNextCycleData.
        /// </summary>
        private int _iNextCycleDataIndex = -1;
        /// <summary>
        /// Preview index from the controller. Any value above 0 overrides every other index source
        /// in UpdateNextCycleData.
        /// </summary>
        private int _iPreviewNextCycleIndex = -1;
        /// <summary>
        /// Last cycle index from the controller. Above 0 it is used when neither the preview, the
        /// next index nor the group signal chose a cycle.
        /// </summary>
        private int _iLastCycleIndex = -1;
        /// <summary>
        /// A value of -1 means no group value has been read, either because no signal exists or
        /// because Activate has not run yet, and it sends UpdateNextCycleData down the next-index
        /// path. A value of 0 means the group request was consumed or the input reads zero.
        /// </summary>
        private int _iGiProdCycleIndex = -1;
        /// <summary>
        /// Length of the RAPID cycle array including unnamed slots, whereas CycleDataList holds
        /// only named entries. The value is set only while UpdateCycleDataList runs.
        /// </summary>
        private int _iCycleDataArraySize = 0;
        private int _iEndOfCycle = 0;
        /// <summary>
        /// Row on which the statements of main begin. The program-pointer handler compares against
        /// it to recognise a reset to main, and it stays -1 when main could not be read.
        /// </summary>
        private int _iMainRoutineFirstRow = -1;
        /// <summary>
        /// Cycle status cache. The CurrentCycleStatus setter, _rdCycleStatus_ValueChanged and
        /// Activate write it, and UpdateTaskRunState reads it.
        /// </summary>
        private CycleState _currentCycleStatus;
        private bool _bTestMode = false;
        private bool _bGhostModeRequest = false;
        /// <summary>
        /// Part last reported by the controller's current-part variable. CurrentPartData hides it
        /// while a manual part is selected.
        /// </summary>
        private PartData _pdCurrentPartData;
        private PartData _pdManualSelectedPartData;
        private RapidData _rdNextCycleIndex = null;

        private bool _bGhostModeActive = false;
        private RapidData _rdCycleTime = null;
        private double _dblCycleTime = 0;
        /// <summary>
        /// The initial -1 is replaced in the constructor, either by the controller value or by 0
        /// when a group cycle-index signal name is configured.
        /// </summary>
        private int _iPreSelectedCycleIndex = -1;
        /// <summary>
        /// Index handed to MessageHandling.ClearTaskMessage so that only this task's messages are
        /// cleared.
        /// </summary>
        private readonly int _iTaskIndex;
        #endregion

        #region Constructors

        /// <summary>
        /// Construction order matters. InitValues runs first because it resets TaskName and the
        /// path properties. The paths are then built from the real task name, followed by the
        /// configuration objects that SetupRapidData and SetupSignals read, and finally
        /// RemoteControl. Any exception is logged, and the object stays partly initialized instead
        /// of failing.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public RapidTask(RapidKernel kernel, int taskIndex, Task task)
        {
            try
            {
                InitValues();
                // Overrides the false set by InitValues. It stays true until the first
                // program-pointer event reports a routine.
                NoProgramPointer = true;
                // _rdCycleStatus is still null at this point, so only the cached status changes
                // and nothing is written to the controller.
                this.CurrentCycleStatus = CycleState.Undefined;
                _rapKernel = kernel;
                _iTaskIndex = taskIndex;
                _dravevioCtrl = DravevioController.GetInstance();
                // The timer subscription is made here rather than in Activate. Batched events can
                // therefore still be raised after Deactivate, and only Dispose removes the
                // subscription.
                _dravevioCtrl.TimerUpdate1Event += new EventHandler(_dravevioCtrl_TimerUpdateChanged);
                this._robotTask = task;
                //
                // Get name of the task
                TaskName = _robotTask.Name;
                // Seeded from the task. After Activate subscribes,
                // _robotTask_ExecutionStateChanged keeps it current.
                TaskExecutionState = _robotTask.ExecutionState;
                _rvpCycleTime = new RapidVariablePath(TaskName, VariablePath.CycleTime);
                _rvpActiveStation = new RapidVariablePath(TaskName, VariablePath.ActiveStation);
                _rvpCurrentPart = new RapidVariablePath(TaskName, VariablePath.CurrentPart);
                _rvpCycleTimeTrigger = new RapidVariablePath(TaskName, VariablePath.CycleTimeTrigger);
                _rvpCellOpMode = new RapidVariablePath(TaskName, VariablePath.CellOpMode);
                _rvpNextCycleIndex = new RapidVariablePath(TaskName, VariablePath.NextCycleIndex);
                _rvpPreSelectedCycleIndex = new RapidVariablePath(TaskName, VariablePath.PreSelectedCycleIndex);
                _rvpManualSelectedPartData = new RapidVariablePath(TaskName, VariablePath.ManualSelectedPartData);
                _rvpCycleStatus = new RapidVariablePath(TaskName, VariablePath.CycleStatus);
                _rvpEndOfCycle = new RapidVariablePath(TaskName, VariablePath.EndOfCycle);
                _rvpGhostModeRequest = new RapidVariablePath(TaskName, VariablePath.GhostModeRequest);
                _rvpGhostModeActive = new RapidVariablePath(TaskName, VariablePath.GhostModeActive);
                _rvpGripperServiceSequence = new RapidVariablePath(TaskName, VariablePath.GripperServiceSequence);
                _rvpCurrentCycleIndex = new RapidVariablePath(TaskName, VariablePath.CurrentCycleIndex);
                _rvpServiceRoutineName = new RapidVariablePath(TaskName, VariablePath.ServiceRoutineName);
                _rvpSetupRoutineName = new RapidVariablePath(TaskName, VariablePath.SetupRoutineName);
                RunMenuDataVariablePath = new RapidVariablePath(TaskName, VariablePath.RunMenuData);
                VariableResetCycleCounter = new RapidVariablePath(TaskName, VariablePath.ResetCycleCounter);
                _rvpTestMode = new RapidVariablePath(TaskName, VariablePath.TestMode);
                _rvpLoggingMode = new RapidVariablePath(TaskName, VariablePath.LoggingMode);
                _rvpLastCycleIndex = new RapidVariablePath(TaskName, VariablePath.LastCycleIndex);
                _rvpHomeRunActive = new RapidVariablePath(TaskName, VariablePath.HomeRunActive);
                _rvpCycleDataChanged = new RapidVariablePath(TaskName, VariablePath.CycleDataChanged);
                _rvpPreviewNextCycleIndex = new RapidVariablePath(TaskName, VariablePath.PreviewNextCycleIndex);
                // These two paths are searched by name in the task instead of being built
                // directly. The update methods check for an empty VariableName before they read
                // anything through them.
                _rvpCycleDataList = _dravevioCtrl.GetRapidVariablePath(TaskName, string.Empty, VariablePath.CycleDataList);
                _rvpInfoVariableList = _dravevioCtrl.GetRapidVariablePath(TaskName, string.Empty, VariablePath.InfoVariableList);
                //
                // Init variables            
                try
                {
                    // The five configuration objects are created in sequence. If one throws, the
                    // failure is logged, construction continues, and that object and every later
                    // one in the sequence remain null.
                    ConfigApiPosition = new ProcessApiPosition(TaskName);
                    ConfigApiCommand = new ProcessApiCommands(TaskName);
                    ConfigGuiSettings = new ProcessGuiSettings(TaskName);
                    ConfigProgramSelect = new ProcessProgramSelect(TaskName);
                    ConfigHomerun = new ProcHomerun(TaskName);
                }
                catch (Exception ex)
                {
                    ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.Constructor", "Reading PROC.CFG", ex);
                }
                // Created empty here and filled by LoadProject. Deactivate and GetRealSignalName
                // iterate it.
                _liStations = new Collection<Station>();

                SetupRapidData();
                SetupSignals();

                // Created after SetupRapidData and SetupSignals, so the handles and signals are
                // already assigned when RemoteControl receives this instance.
                _theRemoteCtrl = new RemoteControl(this);

                // Read directly because no RapidData handle is kept for the ghost-mode request.
                // The GhostModeRequest setter writes the value back.
                _bGhostModeRequest = _dravevioCtrl.ReadRapidBooleanValue(_rvpGhostModeRequest);
                // Without a configured group cycle-index signal, the preselected index is read
                // from the controller. With one configured, or when ConfigProgramSelect is null,
                // both the controller variable and the cache are set to 0.
                if (this.ConfigProgramSelect != null && string.IsNullOrEmpty(this.ConfigProgramSelect.GiCycleIndex))
                {
                    _iPreSelectedCycleIndex = _dravevioCtrl.ReadRapidInt32Value(_rvpPreSelectedCycleIndex);
                }
                else
                {
                    _iPreSelectedCycleIndex = 0; ;
                    try
                    {
                        _dravevioCtrl.WriteRapidInt32Value(0, _rvpPreSelectedCycleIndex);
                    }
                    catch (Exception exc1)
                    {
                        ExceptionHandler.HandleException(this, "RapidTask", exc1);
                    }
                }
                // Derives the first TaskRunState from the task's execution state and the Undefined
                // status set above, and raises TaskRunStateChanged if that differs from the
                // default.
                UpdateTaskRunState();
                // Must run after TaskName is set, since it looks up main in this task by name.
                GetMainRoutine();
            }
            catch (Exception excep)
            {
                ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.Constructor", excep);
            }
        }

        /// <summary>
        /// Reads this task's main routine with an empty module name and records the row of its
        /// first statement for the program-pointer handler. The Routine object is disposed after
        /// use. A failure is reported and rethrown, and the constructor's outer catch then logs it.
        /// </summary>
        private void GetMainRoutine()
        {
            try
            {
                if (_dravevioCtrl != null)
                {
                    using (Routine r = _dravevioCtrl.GetRapidRoutine(TaskName, string.Empty, "main"))
                    {
                        if (r != null)
                        {
                            _iMainRoutineFirstRow = r.StatementList.Begin.Row;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "GetMainRoutine", exc);
                throw;
            }
        }
        /// <summary>
        /// Resets every cached value to a neutral state before the constructor fills in real
        /// values. It also clears TaskName, VariableResetCycleCounter and RunMenuDataVariablePath,
        /// so calling it after construction would detach the object from its task and its paths.
        /// </summary>
        private void InitValues()
        {
            try
            {
                _bTestMode = false;
                
                _bGhostModeActive = false;
                _bGhostModeRequest = false;
                _bCycleTimeUpdate = false;
                _dblCycleTime = 0;
                _iEndOfCycle = 0;
                _iLoggingMode = 0;
                _iNextCycleDataIndex = -1;
                _iPreviewNextCycleIndex = -1;
                _iLastCycleIndex = -1;
                _iCycleDataArraySize = 0;
                _pdCurrentPartData = PartData.Empty;
                _pdManualSelectedPartData = PartData.Empty;
                _currentCycleStatus = CycleState.Undefined;
                CurrentCycleData = CycleData.Empty;               
                NoProgramPointer = false;
                TaskExecutionState = ExecutionState.None;
                TaskName = string.Empty;
                RobotInHome = 0;
                RobotInSafe = 0;
                RobotInService1 = 0;
                RobotInService2 = 0;
                RobotInService3 = 0;
                HomerunIsActive = false;
                CurrentCycleData = CycleData.Empty;
                NextCycleData = CycleData.Empty;
                VariableResetCycleCounter = RapidVariablePath.Empty;
                RunMenuDataVariablePath = RapidVariablePath.Empty;
            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "InitValues", exc);
                throw;
            }
        }

        /// <summary>
        /// Resolves each RAPID variable in its own try block. A missing declaration only logs
        /// TXT_VAR_NOT_DEFINED and leaves that handle null, and the other variables are still set
        /// up. Only the cycle-time trigger and the GUI handshake get ValueChanged handlers here;
        /// Activate seeds and subscribes the rest.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void SetupRapidData()
        {
            RapidVariablePath dname = default;
            RapidVariablePath guiIsRunningName;
            bool bNotEmpty;
            RapidVariablePath gripperUasOKPath;
            // Test mode
            try
            {
                // A missing test-mode variable falls back to false, which makes
                // UpdateNextCycleData depend on the group signal instead of test mode.
                _bTestMode = _dravevioCtrl.ReadRapidBooleanValue(_rvpTestMode);
            }
            catch (Exception ex)
            {
                _bTestMode = false;
                ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupRapidData",
                    string.Format(CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_VAR_NOT_DEFINED"), _rvpTestMode), ex);
            }
            // Logging mode
            try
            {
                // A missing logging-mode variable falls back to 0.
                _iLoggingMode = _dravevioCtrl.ReadRapidInt32Value(_rvpLoggingMode);
            }
            catch (Exception ex)
            {
                _iLoggingMode = 0;
                ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupRapidData",
                    string.Format(CultureInfo.InvariantCulture,
                GRM.GetString("TXT_VAR_NOT_DEFINED"), _rvpLoggingMode), ex);
            }
            try
            {
                // Only the handle is taken here. Activate reads HomerunIsActive from it and
                // attaches the change handler.
                _rdHomeRunActive = _dravevioCtrl.GetRapidData(_rvpHomeRunActive);
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupRapidData",
                    string.Format(CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_VAR_NOT_DEFINED"), _rvpHomeRunActive), ex);
            }
            //Current station
            try
            {
                // Active-station handle. Its value is read only inside
                // _rpdActiveStation_ValueChanged, so the station flags are first set on the first
                // change after Activate.
                _rdActiveStation = _dravevioCtrl.GetRapidData(_rvpActiveStation);
            }
            catch (Exception as1)
            {
                ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupRapidData",
                    string.Format(CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_VAR_NOT_DEFINED"), _rvpActiveStation), as1);
            }

            // Current product
            try
            {
                // Current-part handle. Activate builds _pdCurrentPartData from it before attaching
                // the change handler.
                _rdCurrentPartData = _dravevioCtrl.GetRapidData(_rvpCurrentPart);
            }
            catch (Exception exc)
            {
                ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupRapidData",
                    string.Format(CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_VAR_NOT_DEFINED"), _rvpCurrentPart), exc);
            }
            // Manual selected product
            try
            {
                // Read once into a PartData. No handle or change handler is kept for this
                // variable, so changes made to it on the controller side are not seen until the
                // setter writes it again.
                _pdManualSelectedPartData = new PartData(_rvpManualSelectedPartData, _dravevioCtrl.ReadRapidUserDefValue(_rvpManualSelectedPartData));
            }
            catch (Exception ex)
            {
                _pdManualSelectedPartData = PartData.Empty;
                ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupRapidData",
                    string.Format(CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_VAR_NOT_DEFINED"), _rvpManualSelectedPartData), ex);
            }
            // Current cycle           
            try
            {
                // Current cycle index handle. Activate only subscribes to it and does not read it.
                _rdCurrentCycleIndex = _dravevioCtrl.GetRapidData(_rvpCurrentCycleIndex);
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupRapidData",
                    string.Format(CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_VAR_NOT_DEFINED"), _rvpCurrentCycleIndex), ex);
            }
            // Next selected cycle page
            try
            {
                // Next-cycle index handle. The NextCycleDataIndex setter writes through it, and
                // its change handler updates the cache.
                _rdNextCycleIndex = _dravevioCtrl.GetRapidData(_rvpNextCycleIndex);
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupRapidData",
                    string.Format(CultureInfo.InvariantCulture,
                GRM.GetString("TXT_VAR_NOT_DEFINED"), _rvpNextCycleIndex), ex);
            }
            // Last cycle
            try
            {
                _rdLastCycleIndex = _dravevioCtrl.GetRapidData(_rvpLastCycleIndex);
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupRapidData",
                    string.Format(CultureInfo.InvariantCulture,
                GRM.GetString("TXT_VAR_NOT_DEFINED"), _rvpLastCycleIndex), ex);
            }
            // Preview next cycle
            try
            {
                _rdPreviewNextCycleIndex = _dravevioCtrl.GetRapidData(_rvpPreviewNextCycleIndex);
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupRapidData",
                    string.Format(CultureInfo.InvariantCulture,
                GRM.GetString("TXT_VAR_NOT_DEFINED"), _rvpPreviewNextCycleIndex), ex);
            }
            // CYCLE TIME
            try
            {
                // The trigger handler is attached immediately, so cycle timing works whether or
                // not the view is activated.
                _rdCycleTimeTrigger = _dravevioCtrl.GetRapidData(_rvpCycleTimeTrigger);
                if (_rdCycleTimeTrigger != null)
                {
                    _rdCycleTimeTrigger.ValueChanged += new DataValueChangedEventHandler(_rdCycleTimeTrigger_ValueChanged);
                }
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupRapidData",
                    string.Format(CultureInfo.InvariantCulture,
                GRM.GetString("TXT_VAR_NOT_DEFINED"), _rvpCycleTimeTrigger), ex);
            }
            // When any of the three option names is present, the mode is also mirrored into a
            // variable named after this task. For a task named T_ROB1 the three path parts are
            // T_SYMERIA, MT_IS_T_ROB1 and MT_nOpMode_T_ROB1.
            if (_dravevioCtrl.IsOptionPresent("623-1 Multitasking") ||
                _dravevioCtrl.IsOptionPresent("604-1 MultiMove Independent") ||
                _dravevioCtrl.IsOptionPresent("604-1 MultiMove Coordinated"))
            {
                dname = new RapidVariablePath("T_SYMERIA",
                    string.Format(CultureInfo.InvariantCulture, "MT_IS_{0}", this.TaskName),
                    string.Format(CultureInfo.InvariantCulture, "MT_nOpMode_{0}", this.TaskName));

                try
                {
                    _rdCellOpModeMultiTasking = _dravevioCtrl.GetRapidData(dname);
                    if (_rdCellOpModeMultiTasking == null)
                    {
                        ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupRapidData",
                            string.Format(CultureInfo.InvariantCulture,
                            GRM.GetString("TXT_VAR_NOT_DEFINED"), dname));
                    }
                }
                catch (Exception exc)
                {
                    ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupRapidData",
                        string.Format(CultureInfo.InvariantCulture,
                        GRM.GetString("TXT_VAR_NOT_DEFINED"), dname), exc);
                }
            }

            // Cell operation mode
            try
            {
                _rdCellOpMode = _dravevioCtrl.GetRapidData(_rvpCellOpMode);
                if (_rdCellOpMode == null)
                {
                    ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupRapidData",
                        string.Format(CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_VAR_NOT_DEFINED"), _rvpCellOpMode));
                }
                else
                {
                    // Goes through the CellOperationMode setter, so the stored value is written
                    // straight back to both mode variables, the acknowledge output is set, and
                    // CellOperationModeChanged fires during construction. The multitasking handle
                    // was resolved just above, so it receives the same value.
                    CellOperationMode = (CellModeType)Convert.ToInt32(((Num)_rdCellOpMode.Value).Value);
                }
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupRapidData",
                    string.Format(CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_VAR_NOT_DEFINED"), _rvpCellOpMode), ex);
            }
            // End of cycle
            try
            {
                // End-of-cycle handle. Activate reads the count and subscribes, and
                // RequestEndOfCycle writes through it.
                _rdEndOfCycle = _dravevioCtrl.GetRapidData(_rvpEndOfCycle);
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupRapidData",
                    string.Format(CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_VAR_NOT_DEFINED"), _rvpEndOfCycle), ex);
            }
            // Cycle status
            try
            {
                // Cycle-status handle. The CurrentCycleStatus setter writes it, and its change
                // handler feeds UpdateTaskRunState.
                _rdCycleStatus = _dravevioCtrl.GetRapidData(_rvpCycleStatus);
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupRapidData",
                    string.Format(CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_VAR_NOT_DEFINED"), _rvpCycleStatus), ex);
            }
            // Ghost mode actice
            try
            {
                // Ghost-mode-active handle. The GhostModeActive setter does nothing while this is
                // null.
                _rdGhostModeActive = _dravevioCtrl.GetRapidData(_rvpGhostModeActive);
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupRapidData",
                    string.Format(CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_VAR_NOT_DEFINED"), _rvpGhostModeActive), ex);
            }
            //Gripper UAS check
            gripperUasOKPath = new RapidVariablePath(TaskName, VariablePath.GripperUasOK);
            // Writes to RAPID whether the current user holds the gripper application grant. The
            // write happens once at setup and is not repeated when the user changes.
            try
            {
                bNotEmpty = UserAuthorization.CheckApplicationGrant(ApplicationGrant.Gripper);
                _dravevioCtrl.WriteRapidBoolValue(bNotEmpty, gripperUasOKPath);
            }
            catch (Exception exc)
            {
                ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupRapidData",
                    string.Format(CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_VAR_NOT_DEFINED"), gripperUasOKPath), exc);
            }
            //Gui is running handshake
            guiIsRunningName = new RapidVariablePath(TaskName, VariablePath.GuiRunningHandshake);
            // Starts the handshake by writing 3. _rdGuiIsRunning_ValueChanged later answers a 1
            // from RAPID with 2, and SetGuiIsRunning restores 3 whenever the value drops below 2.
            try
            {
                _rdGuiIsRunning = _dravevioCtrl.GetRapidData(guiIsRunningName);
                if (_rdGuiIsRunning != null)
                {
                    _rdGuiIsRunning.Value = new Num(3.0);
                    _rdGuiIsRunning.ValueChanged += new DataValueChangedEventHandler(_rdGuiIsRunning_ValueChanged);
                }
            }
            catch (Exception exc)
            {
                ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupRapidData",
                    string.Format(CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_VAR_NOT_DEFINED"), guiIsRunningName), exc);
            }
            //Cycle time
            try
            {
                // Only the handle is taken here. Activate reads the last cycle time and subscribes
                // to changes.
                _rdCycleTime = _dravevioCtrl.GetRapidData(_rvpCycleTime);
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupRapidData",
                    string.Format(CultureInfo.InvariantCulture,
                GRM.GetString("TXT_VAR_NOT_DEFINED"), _rvpCycleTime), ex);
            }
        }

        /// <summary>
        /// Looks up the position and cycle-index signals named in the process configuration. Empty
        /// names are skipped silently, while a configured name that is not found logs an error and
        /// leaves the field null. The casts expect digital and group signals, and a signal of
        /// another type throws and is logged by the same catch.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void SetupSignals()
        {
            // EO_HOME safe position
            try
            {
                if (!string.IsNullOrEmpty(this.ConfigApiPosition.DioAtHome))
                {
                    _sigDIO_RobotInHome = (DigitalSignal)_dravevioCtrl.GetSignal(this.ConfigApiPosition.DioAtHome);
                    if (_sigDIO_RobotInHome == null)
                    {
                        ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupSignals",
                            string.Format(CultureInfo.InvariantCulture,
                            GRM.GetString("TXT_ERR_SIGNAL_IN_HOME"), this.ConfigApiPosition.DioAtHome));
                    }
                }
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupSignals",
                    string.Format(CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ERR_SIGNAL_IN_HOME"), this.ConfigApiPosition.DioAtHome), ex);
            }
            // EO_SAFE safe position
            try
            {
                if (!string.IsNullOrEmpty(this.ConfigApiPosition.DioAtSafe))
                {
                    _sigDIO_RobotInSafe = (DigitalSignal)_dravevioCtrl.GetSignal(this.ConfigApiPosition.DioAtSafe);
                    if (_sigDIO_RobotInSafe == null)
                    {
                        ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupSignals",
                            string.Format(CultureInfo.InvariantCulture,
                            GRM.GetString("TXT_ERR_SIGNAL_IN_SAFE"), this.ConfigApiPosition.DioAtSafe));
                    }
                }
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupSignals",
                    string.Format(CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ERR_SIGNAL_IN_SAFE"), this.ConfigApiPosition.DioAtSafe), ex);
            }
            // EO_SERV1 service position
            try
            {
                if (!string.IsNullOrEmpty(this.ConfigApiPosition.DioAtServicePos1))
                {
                    _sigDIO_RobotInService1 = (DigitalSignal)_dravevioCtrl.GetSignal(this.ConfigApiPosition.DioAtServicePos1);
                    if (_sigDIO_RobotInService1 == null)
                    {
                        ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupSignals",
                            string.Format(CultureInfo.InvariantCulture,
                            GRM.GetString("TXT_ERR_SIGNAL_IN_SERVICE1"), this.ConfigApiPosition.DioAtServicePos1));
                    }
                }
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupSignals",
                    string.Format(CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ERR_SIGNAL_IN_SERVICE1"), this.ConfigApiPosition.DioAtServicePos1), ex);
            }
            // EO_SERV2 service position
            try
            {
                if (!string.IsNullOrEmpty(ConfigApiPosition.DioAtServicePos2))
                {
                    _sigDIO_RobotInService2 = (DigitalSignal)_dravevioCtrl.GetSignal(this.ConfigApiPosition.DioAtServicePos2);
                    if (_sigDIO_RobotInService2 == null)
                    {
                        ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupSignals",
                            string.Format(CultureInfo.InvariantCulture,
                            GRM.GetString("TXT_ERR_SIGNAL_IN_SERVICE2"), this.ConfigApiPosition.DioAtServicePos2));
                    }
                }
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupSignals",
                    string.Format(CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ERR_SIGNAL_IN_SERVICE2"), this.ConfigApiPosition.DioAtServicePos2), ex);
            }
            // EO_SERV3 service position
            try
            {
                if (!string.IsNullOrEmpty(ConfigApiPosition.DioAtServicePos3))
                {
                    _sigDIO_RobotInService3 = (DigitalSignal)_dravevioCtrl.GetSignal(this.ConfigApiPosition.DioAtServicePos3);
                    if (_sigDIO_RobotInService3 == null)
                    {
                        ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupSignals",
                            string.Format(CultureInfo.InvariantCulture,
                            GRM.GetString("TXT_ERR_SIGNAL_IN_SERVICE3"), this.ConfigApiPosition.DioAtServicePos3));
                    }
                }
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.SetupSignals",
                    string.Format(CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ERR_SIGNAL_IN_SERVICE3"), this.ConfigApiPosition.DioAtServicePos3), ex);
            }
            // Product Cycle index
            try
            {
                // Logged under the Configuration category. The constructor tested only the
                // configured name, not whether this lookup succeeded, when it decided to reset the
                // preselected index.
                if (!string.IsNullOrEmpty(this.ConfigProgramSelect.GiCycleIndex))
                {
                    _giProdCycleIndex = (GroupSignal)_dravevioCtrl.GetSignal(this.ConfigProgramSelect.GiCycleIndex);
                    if (_giProdCycleIndex == null)
                    {
                        ErrLog.WriteToLog(ErrorCategory.Configuration, "RapidTask.SetupSignals",
                            string.Format(CultureInfo.InvariantCulture,
                            GRM.GetString("TXT_RAPID_ERR_SIG_CYCLE_INDEX"), this.ConfigProgramSelect.GiCycleIndex));
                    }
                }
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Configuration, "RapidTask.SetupSignals",
                    string.Format(CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_RAPID_ERR_SIG_CYCLE_INDEX"), this.ConfigProgramSelect.GiCycleIndex), ex);
            }
        }
        #endregion

        #region Public methods

        // Create TAF objects from RAPID declarations at startup stage
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void LoadProject(bool startup)
        {
            // Rebuilds the station list from every persistent StationData in the task, keeping
            // stations whose Valid flag is set and disposing the rest. With startup false, every
            // list created earlier is reloaded. With startup true, lists created earlier stay as
            // ClearProject left them, and lists that are still null load on first access. A
            // failing station is logged on its own, and other failures end the block with one log
            // entry.
            try
            {
                try
                {
                    // ClearProject disposes the old stations and clears the lists but keeps them
                    // allocated, and the reload tests below depend on that.
                    ClearProject();
                    // RobotStation is built from the task alone and is kept apart from the
                    // declared stations held in Stations.
                    this.RobotStation = new Station(this);
                    Collection<RapidVariablePath> lstVariables =
                        _dravevioCtrl.GetAllRapidData(RapidDataFilter.GlobalAndLocalInTask, TaskName,
                        DataType.StationData, SymbolTypes.PersistentVariable);
                    foreach (RapidVariablePath rvp in lstVariables)
                    {
                        try
                        {
                            Station newStation = new Station(this, rvp);
                            // Stations that fail their own validation are disposed at once, so the
                            // list holds only usable entries.
                            if (newStation.Valid)
                            {
                                _liStations.Add(newStation);
                            }
                            else
                            {
                                newStation.Dispose();
                            }
                        }
                        catch (Exception ex)
                        {
                            ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.ctor",
                                string.Format(CultureInfo.InvariantCulture,
                                GRM.GetString("TXT_VARIABLE"), rvp), ex);
                        }
                    }
                    //
                    // reload all variables if all PROC versions won't match 
                    if (!startup)
                    {
                        if (_liInfoVariableList != null)
                        {
                            UpdateUserVariableInfoList();
                        }
                        if (_liSignalPages != null)
                        {
                            UpdateSignalPageList();
                        }
                        if (_liPartData != null)
                        {
                            UpdatePartdataList(false);
                        }
                        if (_liCycleData != null)
                        {
                            UpdateCycleDataList();
                        }
                        if (_liServiceMenuData != null)
                        {
                            UpdateMenudataList(false);
                        }
                        if (_liGripData != null)
                        {
                            UpdateGripdataList();
                        }
                        if (_liGripPart != null)
                        {
                            UpdateGrippartList();
                        }
                        if (_liGripSequences != null)
                        {
                            UpdateGripSequenceList();
                        }
                        if (_liHotEditData != null)
                        {
                            UpdateHotEditList();
                        }
                    }
                    // Runs on every load. Reading CycleDataList here loads the cycle array if it
                    // is still null.
                    ValidateCycleData();
                }
                catch (Exception exc)
                {
                    ErrLog.WriteToLog(ErrorCategory.Configuration, "RapidTask.ctor",
                        string.Format(CultureInfo.InvariantCulture,
                        GRM.GetString("TXT_RAPID_ERR_CREATE_STATIONS"), this.TaskName), exc);
                }

                // When the task reports Ready, the cycle status is reset to Undefined. The setter
                // also writes that value to the controller's cycle-status variable when its handle
                // exists.
                if (_robotTask.ExecutionState == ExecutionState.Ready)
                {
                    CurrentCycleStatus = CycleState.Undefined;
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "LoadProject", exc);
                throw;
            }
        }

        /// <summary>
        /// Disposes the stations, signal pages and hot-edit entries and only clears the other
        /// lists. Collections stay allocated, so LoadProject can tell which lists were already in
        /// use.
        /// </summary>
        public void ClearProject()
        {
            try
            {
                if (this.RobotStation != null)
                {
                    this.RobotStation.Dispose();
                    this.RobotStation = null;
                }
                if (this._liStations != null)
                {
                    for (int i = 0; i < this._liStations.Count; i++)
                    {
                        this._liStations[i].Dispose();
                        this._liStations[i] = null;
                    }
                    this._liStations.Clear();
                }
                if (this._liSignalPages != null)
                {
                    for (int i = 0; i < this._liSignalPages.Count; i++)
                    {
                        this._liSignalPages[i].Dispose();
                    }
                    this._liSignalPages.Clear();
                }
                if (this._liHotEditData != null)
                {
                    for (int i = 0; i < _liHotEditData.Count; i++)
                    {
                        _liHotEditData[i].Dispose();
                        _liHotEditData[i] = null;
                    }
                    _liHotEditData.Clear();
                }
                if (this._liPartData != null)
                {
                    _liPartData.Clear();
                }
                if (this._liCycleData != null)
                {
                    _liCycleData.Clear();
                }
                if (this._liInfoVariableList != null)
                {
                    _liInfoVariableList.Clear();
                }
                if (this._liGripSequences != null)
                {
                    _liGripSequences.Clear();
                }
                if (this._liGripData != null)
                {
                    _liGripData.Clear();
                }
                if (this._liGripPart != null)
                {
                    _liGripPart.Clear();
                }
                if (this._liSetupMenuData != null)
                {
                    _liSetupMenuData.Clear();
                }
                if (this._liServiceMenuData != null)
                {
                    _liServiceMenuData.Clear();
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "ClearProject", exc);
                throw;
            }
        }

        /// <summary>
        /// Returns the single ProjectInfo declared in the task. None returns ProjectInfo.Empty, and
        /// more than one logs TXT_RAPID_ERR_PROJINFO_COUNT and uses the first one found. A listing
        /// or read failure is logged and also returns Empty.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal ProjectInfo GetProjectInfo()
        {
            try
            {
                Collection<RapidVariablePath> lstProjInfo =
                    _dravevioCtrl.GetAllRapidData(RapidDataFilter.GlobalAndLocalInTask, TaskName,
                    DataType.ProjectInfo, SymbolTypes.UserInfo);
                if (lstProjInfo.Count == 0)
                {
                    return ProjectInfo.Empty;
                }
                if (lstProjInfo.Count > 1)
                {
                    ErrLog.WriteToLog(ErrorCategory.Configuration, "RapidTask.GetProjectInfo",
                        GRM.GetString("TXT_RAPID_ERR_PROJINFO_COUNT"));
                }
                ProjectInfo projInfo = new ProjectInfo(lstProjInfo[0],
                    _dravevioCtrl.ReadRapidUserDefValue(lstProjInfo[0]));
                lstProjInfo.Clear();
                return projInfo;
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Parameter, "RapidTask.GetProjectInfo", ex);
            }
            return ProjectInfo.Empty;
        }

        /// <summary>
        /// Restores the handshake value 3 whenever RAPID has lowered it below 2. A value of 0 or 1
        /// becomes 3, and 2 or more is left alone. Unlike the change handler, this method turns a 1
        /// into 3, not into 2.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void SetGuiIsRunning()
        {
            try
            {
                if (_rdGuiIsRunning != null && ((Num)_rdGuiIsRunning.Value).Value < 2)
                {
                    _rdGuiIsRunning.Value = new Num(3.0);
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "SetGuiisRunning", exc);
            }
        }

        /// <summary>
        /// Asks each station in list order to resolve an alias. The first answer that is non-empty
        /// and differs from the alias, ignoring case, wins. When no station maps the name, the
        /// alias is returned unchanged.
        /// </summary>
        public string GetRealSignalName(string aliasSignalName)
        {
            try
            {
                foreach (Station st in this._liStations)
                {
                    string name = st.ValidateSignalName(aliasSignalName);
                    if (!string.IsNullOrEmpty(name) && !name.Equals(aliasSignalName, StringComparison.OrdinalIgnoreCase))
                    {
                        return name;
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "GetRealSignalName", exc);
                throw;
            }
            return aliasSignalName;
        }

        /// <summary>
        /// Marks parts that share a program code with another part or with a Service1 menu, and
        /// shows an error dialog for each clash. It also checks that the selected part still
        /// appears in PartDataList and clears it on the controller when it does not. Example with
        /// codes 5, 5 and 5: at i=0 entries 0 and 1 are flagged and the inner loop breaks, then at
        /// i=1 entries 1 and 2 are flagged, so all three end up flagged with two messages.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void ValidatePartdataProgNoUnique()
        {
            try
            {
                // currPart comes from the CurrentPartData getter, which returns the manual part
                // whenever one is selected. While a manual part is selected, the controller's own
                // current part is not checked.
                PartData currPart = this.CurrentPartData;
                PartData manPart = this.ManualSelectedPartData;

                // Each validity flag starts true for an empty part, which needs no match.
                // Otherwise it turns true once an equal entry is found in the loop.
                bool bManArrayIndexIsValid = manPart.Equals(PartData.Empty);
                bool bCurrArrayIndexIsValid = currPart.Equals(PartData.Empty);
                for (int i = 0; i < this.PartDataList.Count; i++)
                {
                    PartData ptdata1 = this.PartDataList[i];
                    if (!bManArrayIndexIsValid)
                    {
                        bManArrayIndexIsValid = manPart.Equals(ptdata1);
                    }
                    if (!bCurrArrayIndexIsValid)
                    {
                        bCurrArrayIndexIsValid = currPart.Equals(ptdata1);
                    }
                    for (int j = i + 1; j < this.PartDataList.Count; j++)
                    {
                        PartData ptdata2 = this.PartDataList[j];
                        if (ptdata1.ProgCode == ptdata2.ProgCode)
                        {
                            ptdata1.ProgNoIsUnique = false;
                            ptdata2.ProgNoIsUnique = false;
                            // The changed entries are stored back at the same positions so that
                            // the list keeps the ProgNoIsUnique flags.
                            this.PartDataList[i] = ptdata1;
                            this.PartDataList[j] = ptdata2;
                            //Error
                            ErrLog.ShowErrorMessage(null, ErrorCategory.Parameter, "RapidTask.ValidatePartDataUnique",
                                string.Format(CultureInfo.InvariantCulture,
                                GRM.GetString("TXT_RAPID_PART_CODE_EQUAL"), ptdata1.VariablePath, ptdata2.VariablePath));

                            // Only the first later duplicate is handled for each entry. Further
                            // duplicates are caught when the outer loop reaches that later entry.
                            break;
                        }
                    }
                    // Reading ServiceMenuDataList loads the menus if needed. Only Service1 menus
                    // are compared with part codes, and each match shows its own message.
                    foreach (MenuData menu in this.ServiceMenuDataList)
                    {
                        if (menu.MenuType == MenuDataType.Service1)
                        {
                            if (ptdata1.ProgCode == menu.ProgCode)
                            {
                                ptdata1.ProgNoIsUnique = false;
                                this.PartDataList[i] = ptdata1;
                                //Error
                                ErrLog.ShowErrorMessage(null, ErrorCategory.Parameter, "RapidTask.ValidatePartDataUnique",
                                     string.Format(CultureInfo.InvariantCulture,
                                GRM.GetString("TXT_RAPID_PART_CODE_EQUAL"), ptdata1.VariablePath, menu.VariablePath));
                            }
                        }
                    }
                }
                // A manual part that is missing from the list is cleared through the setter, which
                // writes the empty part to the controller and raises PartdataChanged.
                if (!bManArrayIndexIsValid)
                {
                    ManualSelectedPartData = PartData.Empty;
                }
                // Uses the private setter, which writes the empty part to the controller's
                // current-part variable. When the manual part was missing, currPart was that same
                // part, so both the manual and the current part are cleared.
                if (!bCurrArrayIndexIsValid)
                {
                    this.CurrentPartData = PartData.Empty;
                }
            }
            catch (Exception exc)
            {
                ErrLog.WriteToLog(ErrorCategory.General, "ValidatePartdataProgNoUnique", exc);
                ExceptionHandler.HandleException(this, "ValidatePartdataProgNoUnique", exc);
            }
        }

        /// <summary>
        /// Reports each pair of Service1 menus that share a positive program code. No flag is set
        /// and there is no break, so three menus with code 7 produce three messages, for pairs 0-1,
        /// 0-2 and 1-2. Codes of 0 or below are never reported.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void ValidateMenudataProgNoUnique()
        {
            try
            {
                for (int i = 0; i < this.ServiceMenuDataList.Count; i++)
                {
                    MenuData menu1 = this.ServiceMenuDataList[i];
                    if (menu1.MenuType == MenuDataType.Service1 && menu1.ProgCode > 0)
                    {
                        for (int j = i + 1; j < this.ServiceMenuDataList.Count; j++)
                        {
                            MenuData menu2 = this.ServiceMenuDataList[j];
                            if (menu2.MenuType == MenuDataType.Service1)
                            {
                                if (menu1.ProgCode == menu2.ProgCode)
                                {
                                    //Error
                                    ErrLog.ShowErrorMessage(null, ErrorCategory.Parameter, "RapidTask.ValidatePartDataUnique",
                                        string.Format(CultureInfo.InvariantCulture,
                                    GRM.GetString("TXT_RAPID_PART_CODE_EQUAL"), menu1.VariablePath, menu2.VariablePath));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ErrLog.WriteToLog(ErrorCategory.General, "ValidateMenuDataProgNoUnique", exc);
                ExceptionHandler.HandleException(this, "ValidateMenuDataProgNoUnique", exc);
            }
        }

        /// <summary>
        /// Logs cycles whose Index repeats, and CycleCountStart cycles whose ContinueIndex names no
        /// cycle or names a Periodical or CycleCountAction cycle. It only logs and never changes
        /// the list. Example: two entries with Index 4 log the second one, and a start cycle with
        /// ContinueIndex 9 when no cycle has Index 9 logs TXT_RAPID_CYCLE_CONT_IND_NOK.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void ValidateCycleData()
        {
            Collection<int> liIndex = new Collection<int>();
            try
            {
                for (int i = 0; i < this.CycleDataList.Count; i++)
                {
                    if (liIndex.IndexOf(this.CycleDataList[i].Index) == -1)
                    {
                        liIndex.Add(this.CycleDataList[i].Index);
                    }
                    else
                    {
                        ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.ValidateCycleDataUnique",
                            string.Format(CultureInfo.InvariantCulture,
                        GRM.GetString("TXT_RAPID_CYCLE_INDEX_USED"), this.CycleDataList[i].Name, this._rvpCycleDataList));
                    }
                    if (this.CycleDataList[i].CycleType == CycleType.CycleCountStart)
                    {
                        // A ContinueIndex of 0 or below is not checked.
                        if (CycleDataList[i].ContinueIndex > 0)
                        {
                            // ContinueIndex is matched against each cycle's Index field, not its
                            // ArrayIndex.
                            CycleData contCycle = GetCycleByIndex(CycleDataList[i].ContinueIndex);
                            if (contCycle.Equals(CycleData.Empty))
                            {
                                ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.ValidateCycleDataUnique",
                                    string.Format(CultureInfo.InvariantCulture,
                                GRM.GetString("TXT_RAPID_CYCLE_CONT_IND_NOK"), this.CycleDataList[i].Name,
                                this.CycleDataList[i].Index, this.CycleDataList[i].ContinueIndex));
                            }
                            else if (contCycle.CycleType == CycleType.Periodical || contCycle.CycleType == CycleType.CycleCountAction)
                            {
                                ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.ValidateCycleDataUnique",
                                   string.Format(CultureInfo.InvariantCulture,
                                GRM.GetString("TXT_RAPID_CYCLE_CONT_INDEX"), this.CycleDataList[i].Name, this.CycleDataList[i].Index, contCycle.Name));
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.ValidateCycleDataUnique",
                    string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_VARIABLE"), _rvpCycleDataList), exc);
            }
            finally
            {
                liIndex.Clear();
            }
        }

        /// <summary>
        /// Finds the cycle whose ArrayIndex equals index; this is the same array position
        /// WriteCycleData writes to. Returns CycleData.Empty when nothing matches. The preview,
        /// next, last and preselected indexes all go through this lookup.
        /// </summary>
        internal CycleData GetCycleByArrayIndex(int index)
        {
            try
            {
                for (int i = 0; i < this.CycleDataList.Count; i++)
                {
                    if (this.CycleDataList[i].ArrayIndex == index)
                    {
                        return this.CycleDataList[i];
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "GetCycleByArrayIndex", exc);
                throw;
            }
            return CycleData.Empty;
        }

        /// <summary>
        /// Same search over the Index number stored inside each cycle. ValidateCycleData expects
        /// that number to be unique, and with duplicates the first one in list order wins.
        /// </summary>
        private CycleData GetCycleByIndex(int index)
        {
            try
            {
                for (int i = 0; i < this.CycleDataList.Count; i++)
                {
                    if (this.CycleDataList[i].Index == index)
                    {
                        return this.CycleDataList[i];
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "GetCycleByIndex", exc);
                throw;
            }
            return CycleData.Empty;
        }

        /// <summary>
        /// Resets the task's program pointer and then clears this task's messages. Any
        /// program-pointer event that follows goes to _robotTask_ProgramPointerChanged, which
        /// resets the cycle status when the pointer lands on the first row of main. Nothing happens
        /// when the task reference is null.
        /// </summary>
        public void PPtoMain()
        {
            try
            {
                if (_robotTask != null)
                {
                    // Start from PP
                    _robotTask.ResetProgramPointer();
                    // clear messages
                    ClearTaskMessage();
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "PPtoMain", exc);
                throw;
            }
        }

        /// <summary>
        /// Maps a numeric remote request onto a cell mode by comparing it with the configured
        /// values in the order production, service, no-robot. The first match wins, and an
        /// unmatched value leaves the mode untouched. Example: with production configured as 1 and
        /// service as 2, a request of 2 sets Service and runs all of the setter's writes and its
        /// event.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void SetRemoteCellOperationMode(uint value)
        {
            try
            {
                if (value == this.ConfigApiCommand.OpModeValueProduction)
                {
                    CellOperationMode = CellModeType.Production;
                }
                else if (value == this.ConfigApiCommand.OpModeValueService)
                {
                    CellOperationMode = CellModeType.Service;
                }
                else if (value == this.ConfigApiCommand.OpModeValueWithoutRobot)
                {
                    CellOperationMode = CellModeType.NoRobot;
                }
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Controller, "RapidTask.ConvertCellOperationMode", ex);
            }
        }

        public override string ToString()
        {
            // Returns TaskName, which remains empty only if construction failed before the task
            // name was read.
            return TaskName;

        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void ClearTaskMessage()
        {
            try
            {
                // Clears by task index rather than by name. Failures are rethrown, so PPtoMain and
                // the program-pointer handler see them.
                MessageHandling.ClearTaskMessage(_iTaskIndex);
            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "ClearTaskMessage", exc);
                throw;
            }
        }

        /// <summary>
        /// Derives TaskRunState from the task's live execution state and the cached cycle status.
        /// When the task is not running, RunProduction or RunMenu gives Pause and any other status
        /// gives Stopped. When it is running, RunMenu or RunProduction gives Running, WaitOrder or
        /// Blocked gives Blocked, and anything else gives Starting. Example: a running task whose
        /// status is still Undefined reports Starting.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void UpdateTaskRunState()
        {
            try
            {
                if (_robotTask == null)
                {
                    // With no task there is nothing to derive. TaskState.None is stored without
                    // raising the event.
                    TaskRunState = TaskState.None;
                    return;
                }
                TaskState newState;
                // Reads _robotTask.ExecutionState directly instead of the cached
                // TaskExecutionState.
                if (_robotTask.ExecutionState != ExecutionState.Running)
                {
                    switch (_currentCycleStatus)
                    {
                        case CycleState.RunProduction:
                        case CycleState.RunMenu:
                            {
                                newState = TaskState.Pause;
                                break;
                            }
                        default:
                            {
                                newState = TaskState.Stopped;
                                break;
                            }
                    }
                }
                else
                {
                    switch (_currentCycleStatus)
                    {
                        case CycleState.RunMenu:
                        case CycleState.RunProduction:
                            {
                                newState = TaskState.Running;
                                break;
                            }
                        case CycleState.WaitOrder:
                        case CycleState.Blocked:
                            {
                                newState = TaskState.Blocked;
                                break;
                            }
                        default:
                            {
                                newState = TaskState.Starting;
                                break;
                            }
                    }
                }

                // The event fires only on a real change, so repeated status updates with the same
                // outcome stay silent.
                if (TaskRunState != newState)
                {
                    TaskRunState = newState;
                    OnRunTaskStateChanged();
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "UpdateTaskRunState", exc);
                throw;
            }
        }
        #endregion

        #region Task state properties
        /// <summary>
        /// True from construction until a program-pointer event reports a routine. After that it
        /// tracks whether the last event had an empty routine.
        /// </summary>
        public bool NoProgramPointer { get; private set; }
        /// <summary>
        /// Created by LoadProject, and disposed by ClearProject and Dispose.
        /// </summary>
        public Station RobotStation { get; private set; }
        #endregion

        #region Public properties
        /// <summary>
        /// Public access to the Rapid Kernel object
        /// </summary>
        public RapidKernel Kernel
        {
            get { return _rapKernel; }
        }

        /// <summary>
        /// Public access to the DravevioCtrl object
        /// </summary>
        public DravevioController Controller
        {
            get { return _dravevioCtrl; }
        }

        /// <summary>      
        /// Execution state of the robot task
        /// </summary>
        public ExecutionState TaskExecutionState { get; private set; }

        /// <summary>
        /// Execution type of the robot task
        /// </summary>
        public ExecutionType TaskExecutionType
        {
            get
            {
                return this._robotTask.ExecutionType;
            }
        }

        public int TaskIndex
        {
            get { return _iTaskIndex; }
        }

        /// <summary>
        /// Number of the cycles after current cycle
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public int RequestEndOfCycle
        {
            get
            {
                return _iEndOfCycle;
            }
            // The cache changes even if the controller write fails, since that failure is only
            // handled locally. _rdEndOfCycle_ValueChanged later refreshes the cache from the
            // controller.
            set
            {
                try
                {
                    _iEndOfCycle = value;
                    if (_rdEndOfCycle != null)
                    {
                        _rdEndOfCycle.Value = new Num(value);
                    }
                }
                catch (Exception exc)
                {
                    ExceptionHandler.HandleException(this, "RequestEndOfCycle.set", exc);
                }
            }
        }

        /// <summary>
        /// List of robot stations
        /// </summary>
        public Collection<Station> Stations
        {
            get { return _liStations; }
        }

        /// <summary>
        /// Name of the robot task
        /// </summary>
        public string TaskName { get; private set; }

        /// <summary>
        /// Tab title name
        /// </summary>
        public string RobotName
        {
            // Depends on ConfigGuiSettings, which is null when reading the process configuration
            // failed in the constructor.
            get { return ConfigGuiSettings.TabPageText; }
        }

        /// <summary>
        /// Access the robot task remote control object.
        /// </summary>
        public RemoteControl RemoteCtrl
        {
            get { return _theRemoteCtrl; }
        }

        /// <summary>
        /// Access the rapid Task object.
        /// </summary>
        public Task RobotTask
        {
            get { return _robotTask; }
        }

        /// <summary>
        /// Runstate of the robot task
        /// </summary>
        internal TaskState TaskRunState { get; private set; }
        /// <summary>
        /// Flag for enabling/disabling production mode.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public bool TestMode
        {
            get { return _bTestMode; }
            // The controller is written first, so the cache and the next-cycle choice change only
            // after a successful write. TestMode steers UpdateNextCycleData onto the next-index
            // path, which is why the next cycle is recomputed here.
            set
            {
                try
                {
                    _dravevioCtrl.WriteRapidBoolValue(value, _rvpTestMode);
                    _bTestMode = value;
                    UpdateNextCycleData();
                    OnUpdateControlMenu();
                }
                catch (Exception ex)
                {
                    ErrLog.WriteToLog(ErrorCategory.Configuration, "RapidTask.TestMode", ex);
                }
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public int LoggingMode
        {
            get { return _iLoggingMode; }
            // Same write-then-cache order as TestMode. A failed write is logged and the old value
            // is kept.
            set
            {
                try
                {
                    _dravevioCtrl.WriteRapidInt32Value(value, _rvpLoggingMode);
                    _iLoggingMode = value;
                    OnUpdateControlMenu();
                }
                catch (Exception ex)
                {
                    ErrLog.WriteToLog(ErrorCategory.Configuration, "RapidTask.LoggingMode", ex);
                }
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public bool GhostModeRequest
        {
            get { return _bGhostModeRequest; }
            // Raises DataChanged directly instead of through the timer flag, so listeners see the
            // request at once. A failed write keeps the old value.
            set
            {
                try
                {
                    _dravevioCtrl.WriteRapidBoolValue(value, _rvpGhostModeRequest);
                    _bGhostModeRequest = value;
                    OnDataChanged();
                }
                catch (Exception exc)
                {
                    ExceptionHandler.HandleException(this, "GhostModeRequest.set", exc);
                }
            }
        }

        public bool GhostModeActive
        {
            get { return _bGhostModeActive; }
            // Without the controller handle the call changes nothing, not even the cache. There is
            // no try here, so a failed write reaches the caller.
            set
            {
                if (_rdGhostModeActive != null)
                {
                    _rdGhostModeActive.Value = new Bool(value);
                    _bGhostModeActive = value;
                    OnDataChanged();
                }
            }
        }
        /// <summary>
        /// DIO position that the robot is in home
        /// </summary>
        public int RobotInHome { get; private set; }

        /// <summary>
        /// DIO position that the robot is in safe position
        /// </summary>
        public int RobotInSafe { get; private set; }

        /// <summary>
        /// DIO position that the robot is in service position 1
        /// </summary>
        public int RobotInService1 { get; private set; }

        /// <summary>
        /// DIO position that the robot is in service position 2
        /// </summary>
        public int RobotInService2 { get; private set; }

        /// <summary>
        /// DIO position that the robot is in service position 3
        /// </summary>
        public int RobotInService3 { get; private set; }

        public bool UseHomerunButton
        {
            get
            {
                // False when the GUI settings could not be read. The same fallback applies to
                // UseStopCycleButton below.
                return ConfigGuiSettings != null && ConfigGuiSettings.UseHomerunButton;
            }
        }

        public bool UseStopCycleButton
        {
            get
            {
                return ConfigGuiSettings != null && ConfigGuiSettings.UseStopCycleButton;
            }
        }

        /// <summary>
        /// Homerun procedure is active writes YES/NOT, Attention: READ ONLY variable
        /// </summary>
        public bool HomerunIsActive { get; private set; }

        /// <summary>
        /// Application operation mode
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal CellModeType CellOperationMode
        {
            get { return _opCurrentCellMode; }
            // Sets the cache first, then writes the enum as a number to the cell-mode variable
            // and, if present, to the per-task multitasking variable. When an acknowledge group
            // output is configured, the configured number for the mode is written to it, and modes
            // other than the three handled ones write nothing there. A failed acknowledge write is
            // logged separately, so the event is still raised.
            set
            {
                try
                {
                    _opCurrentCellMode = value;
                    if (_rdCellOpMode != null)
                    {
                        _rdCellOpMode.Value = new Num((double)value);
                    }
                    if (_rdCellOpModeMultiTasking != null)
                    {
                        _rdCellOpModeMultiTasking.Value = new Num((double)value);
                    }

                    if (!string.IsNullOrEmpty(this.ConfigApiCommand.GoOpModeAcknowledge))
                    {
                        try
                        {
                            switch (value)
                            {
                                case CellModeType.NoRobot:
                                    _dravevioCtrl.WriteGroupSignal(ConfigApiCommand.GoOpModeAcknowledge, ConfigApiCommand.OpModeValueWithoutRobot);
                                    break;
                                case CellModeType.Service:
                                    _dravevioCtrl.WriteGroupSignal(ConfigApiCommand.GoOpModeAcknowledge, ConfigApiCommand.OpModeValueService);
                                    break;
                                case CellModeType.Production:
                                    _dravevioCtrl.WriteGroupSignal(ConfigApiCommand.GoOpModeAcknowledge, ConfigApiCommand.OpModeValueProduction);
                                    break;
                            }
                        }
                        catch (Exception ex)
                        { 
                            ErrLog.WriteToLog(ErrorCategory.Controller, "RapidTask.CellOperationMode", ex);
                        }
                    }
                    OnCellOperationModeChanged();
                }
                catch (Exception exc)
                {
                    ErrLog.WriteToLog(ErrorCategory.General, "RapidTask.CellOperationMode", exc);
                }
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Op")]
        public bool OpModeChangingAllowed
        {
            // Without a configured mode-selection group input, changing the mode is always
            // allowed. With one, the GUI setting UseOpModeSelectionButton decides.
            get
            {
                if (string.IsNullOrEmpty(this.ConfigApiCommand.GiOpMode))
                {
                    return true;
                }
                return ConfigGuiSettings.UseOpModeSelectionButton;
            }
        }
        #endregion

        #region  Signal pages
        internal Collection<SignalPage> SignalPages
        {
            get
            {
                // The first access builds the list from the controller, and later accesses return
                // the cached list until UpdateSignalPageList or LoadProject refreshes it.
                if (_liSignalPages == null)
                {
                    UpdateSignalPageList();
                }
                return _liSignalPages;
            }
        }

        /// <summary>
        /// Rebuilds the signal pages from every SignalPage declaration in the task. Empty pages are
        /// dropped, pages with the same name are merged, and the rest are inserted in sorted order.
        /// A failure on one variable is logged with its path and the loop continues. A failure
        /// while listing the declarations is logged with the task name.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal void UpdateSignalPageList()
        {
            try
            {
                if (_liSignalPages == null)
                {
                    _liSignalPages = new Collection<SignalPage>();
                }
                _liSignalPages.Clear();
                Collection<RapidVariablePath> lstPages =
                    _dravevioCtrl.GetAllRapidData(RapidDataFilter.GlobalAndLocalInTask, TaskName,
                    DataType.SignalPage, SymbolTypes.UserSimple | SymbolTypes.UserArray);
                try
                {
                    RapidVariablePath rvp = RapidVariablePath.Empty;
                    foreach (RapidVariablePath curRvp in lstPages)
                    {
                        try
                        {
                            // Once MAXSIGPAGES distinct pages are listed, the remaining variables
                            // are not read, including ones that would only have merged into an
                            // existing page.
                            if (_liSignalPages.Count >= PanelSignalPage.MAXSIGPAGES)
                            {
                                break;
                            }
                            // rvp keeps the current path for the error message in the catch below.
                            rvp = curRvp.Copy();
                            SignalPage sigPage = new SignalPage(_dravevioCtrl.ReadRapidUserDefValue(curRvp));
                            // A page without signals is disposed and skipped.
                            if (sigPage.Signals.Count == 0)
                            {
                                sigPage.Dispose();
                                continue;
                            }
                            //check for existing SignalPage
                            bool bAdded = true;
                            // Names are compared ignoring case. A match moves the signals into the
                            // page already listed and disposes the new object.
                            for (int j = 0; j < _liSignalPages.Count; j++)
                            {
                                if (_liSignalPages[j].PageName.Equals(sigPage.PageName, StringComparison.OrdinalIgnoreCase))
                                {
                                    _liSignalPages[j].AddSignals(sigPage);
                                    sigPage.Dispose();
                                    bAdded = false;
                                    break;
                                }
                            }
                            //add SignalPage
                            if (bAdded)
                            {
                                // Insertion keeps the list sorted by PageIndex and, within one
                                // PageIndex, by ordinal PageName. Example: with (1,B) and (2,A)
                                // listed, (1,A) goes before (1,B), (1,C) goes before (2,A), and
                                // (3,X) finds no place and is appended.
                                for (int j = 0; j < _liSignalPages.Count; j++)
                                {
                                    if (sigPage.PageIndex < _liSignalPages[j].PageIndex)
                                    {
                                        _liSignalPages.Insert(j, sigPage);
                                        bAdded = false;
                                        break;
                                    }
                                    else if (sigPage.PageIndex == _liSignalPages[j].PageIndex)
                                    {
                                        for (int k = j; k < _liSignalPages.Count; k++)
                                        {
                                            if (sigPage.PageIndex != _liSignalPages[k].PageIndex)
                                            {
                                                _liSignalPages.Insert(k, sigPage);
                                                bAdded = false;
                                                break;

                                            }
                                            else if (String.CompareOrdinal(sigPage.PageName, _liSignalPages[k].PageName) < 0)
                                            {
                                                _liSignalPages.Insert(k, sigPage);
                                                bAdded = false;
                                                break;
                                            }
                                        }
                                        // The outer loop stops after the run of equal indexes. If
                                        // the new page sorts after every page of that run and the
                                        // run reaches the end of the list, bAdded stays true and
                                        // the page is appended.
                                        break;
                                    }
                                }
                                if (bAdded)
                                {
                                    _liSignalPages.Add(sigPage);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ErrLog.WriteToLog(ErrorCategory.Parameter, "RapidTask.UpdateSignalPageList",
                               string.Format(CultureInfo.InvariantCulture,
                                GRM.GetString("TXT_VARIABLE"), rvp), ex);
                        }
                    }
                }
                finally
                {
                    // The path list is cleared in finally whatever happened while the pages were
                    // built.
                    lstPages.Clear();
                }
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Parameter, "RapidTask.UpdateSignalPageList",
                  string.Format(CultureInfo.InvariantCulture,
                  GRM.GetString("TXT_ERR_CREATE_SIGNALPAGE"), this.TaskName), ex);
            }
        }
        #endregion

        #region  PartData
        internal Collection<PartData> PartDataList
        {
            get
            {
                // The first access loads the list without error dialogs. Call
                // UpdatePartdataList(true) when problems should be shown to the operator.
                if (_liPartData == null)
                {
                    UpdatePartdataList(false);
                }
                return _liPartData;
            }
        }
        /// <summary>
        /// Rebuilds the part list from every PartData declaration in the task outside the Base
        /// module, skipping the current-part and manual-part variables themselves. Parts whose
        /// routine is empty or missing are still added, with RoutineNameIsValid false.
        /// GetAllRapidData is called outside the try, so its exceptions reach the caller. An
        /// exception inside the loop ends it, and the parts read so far are kept.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void UpdatePartdataList(bool showErrorDialog)
        {
            if (_liPartData == null)
            {
                _liPartData = new Collection<PartData>();
            }
            _liPartData.Clear();
            Collection<RapidVariablePath> lstParts =
                _dravevioCtrl.GetAllRapidData(RapidDataFilter.GlobalAndLocalInTask, TaskName,
                DataType.PartData, SymbolTypes.UserInfo);
            RapidVariablePath rvp = RapidVariablePath.Empty;
            try
            {
                try
                {
                    foreach (RapidVariablePath curRvp in lstParts)
                    {
                        rvp = curRvp.Copy();
                        if (rvp.ModuleName != RapidModule.Base)
                        {
                            //UserInfo sollten nicht zur PartDataList gehören.
                            if (rvp.Equals(this._rvpCurrentPart))
                            {
                                continue;
                            }
                            if (rvp.Equals(this._rvpManualSelectedPartData))
                            {
                                continue;
                            }
                            PartData pData = 
                                new PartData(curRvp, _dravevioCtrl.ReadRapidUserDefValue(curRvp));
                            string errStr = string.Empty;
                            // An empty routine name gives TXT_ERR_PROD_ROUTINE_UNDEF. A named
                            // routine that does not exist in this task gives
                            // TXT_ERR_PROD_ROUTINE_NOT_EXISTS.
                            if (string.IsNullOrEmpty(pData.Routine))
                            {
                                pData.RoutineNameIsValid = false;
                                errStr = string.Format(CultureInfo.InvariantCulture,
                                    GRM.GetString("TXT_ERR_PROD_ROUTINE_UNDEF"), curRvp); 
                            }
                            else if (!_dravevioCtrl.RapidRoutineExists(this.TaskName, pData.Routine))
                            {
                                pData.RoutineNameIsValid = false;
                                errStr = string.Format(CultureInfo.InvariantCulture,
                                    GRM.GetString("TXT_ERR_PROD_ROUTINE_NOT_EXISTS"), pData.Routine, curRvp); 
                            }
                            if (!pData.RoutineNameIsValid)
                            {
                                // The problem is shown as a dialog when showErrorDialog is true
                                // and only logged otherwise. Either way the part stays in the
                                // list.
                                if (showErrorDialog)
                                {
                                    ErrLog.ShowErrorMessage(null, ErrorCategory.Configuration,
                                        "RapidTask.UpdatePartDataList", errStr);
                                }
                                else
                                {
                                    ErrLog.WriteToLog(ErrorCategory.Configuration,
                                        "RapidTask.UpdatePartDataList", errStr);
                                }
                            }
                            _liPartData.Add(pData);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ErrLog.WriteToLog(ErrorCategory.Parameter, "RapidTask.PartDataList",
                        string.Format(CultureInfo.InvariantCulture,
                        GRM.GetString("TXT_VARIABLE"), rvp), ex);
                }
            }
            finally
            {
                lstParts.Clear();
            }
        }
        #endregion

        #region Current product data
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal PartData CurrentPartData
        {
            // A manual selection that is not empty takes precedence over the part reported by the
            // controller. UpdateNextCycleData and the validation both read this getter, so the
            // manual part governs cycle selection while it is set.
            get
            {
                //Produkt Menu aktiv
                if (!_pdManualSelectedPartData.Equals(PartData.Empty))
                {
                    return _pdManualSelectedPartData;
                }
                return _pdCurrentPartData;
            }
            // Writes the part's text form to the controller first and caches it only after
            // success, then recomputes the next cycle. A failed write is logged, not thrown.
            private set
            {
                try
                {
                    _dravevioCtrl.WriteRapidUserDefValue(value.ToString(), _rvpCurrentPart);
                    _pdCurrentPartData = value;
                    UpdateNextCycleData();
                }
                catch (Exception ex)
                {
                    ErrLog.WriteToLog(ErrorCategory.Configuration, "RapidTask.CurrentPartData",
                     string.Format(CultureInfo.InvariantCulture,
                     GRM.GetString("TXT_WRITE_VALUE"), value), ex);
                }
            }
        }

        internal PartData ManualSelectedPartData
        {
            get { return _pdManualSelectedPartData; }
            // Unlike the current-part setter, this one logs and rethrows, so callers must handle a
            // failed write. On success it recomputes the next cycle and raises PartdataChanged
            // immediately.
            set
            {
                try
                {
                    _dravevioCtrl.WriteRapidUserDefValue(value.ToString(), _rvpManualSelectedPartData);
                    _pdManualSelectedPartData = value;
                    UpdateNextCycleData();
                    OnPartdataChanged();
                }
                catch (Exception ex)
                {
                    ErrLog.WriteToLog(ErrorCategory.Parameter, "RapidTask.ManualSelectedPartData",
                     string.Format(CultureInfo.InvariantCulture,
                     GRM.GetString("TXT_WRITE_VALUE"), value), ex);
                    ExceptionHandler.ReThrowException(this, "ManualSelectedPartData.set", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Selects a manual part by matching its variable name, ignoring case, against the loaded
        /// _liPartData. The list entry is written, not the argument. Returns false when no name
        /// matches. The field is read directly, so the part list must already be loaded.
        /// </summary>
        internal bool WriteManualPartData(PartData part)
        {
            try
            {
                for (int i = 0; i < _liPartData.Count; i++)
                {
                    if (_liPartData[i].VariablePath.VariableName.Equals(part.VariablePath.VariableName, StringComparison.OrdinalIgnoreCase))
                    {
                        this.ManualSelectedPartData = _liPartData[i];
                        return true;
                    }
                }
                return false;
            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "WriteManualPartData", exc);
                throw;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal CycleState CurrentCycleStatus
        {
            get { return _currentCycleStatus; }
            // Updates the cache and writes the enum as a number to the controller. This setter
            // does not recompute TaskRunState; that happens in _rdCycleStatus_ValueChanged and the
            // other callers of UpdateTaskRunState.
            set
            {
                try
                {
                    _currentCycleStatus = value;
                    if (_rdCycleStatus != null)
                    {
                        _rdCycleStatus.Value = new Num((double)value);
                    }
                }
                catch (Exception ex)
                {
                    ErrLog.WriteToLog(ErrorCategory.Controller, "RapidTask.CurrentCycleStatus",
                         string.Format(CultureInfo.InvariantCulture,
                         GRM.GetString("TXT_VALUE"), value), ex);
                }
            }
        }
        #endregion

        #region Cycledata (TPW)

        internal Collection<CycleData> CycleDataList
        {
            get
            {
                // The first access loads the array. Later accesses return the cache, which
                // WriteCycleData keeps in step and UpdateCycleDataList or LoadProject rebuild.
                if (_liCycleData == null)
                {
                    UpdateCycleDataList();
                }
                return _liCycleData;
            }
        }

        /// <summary>
        /// Rebuilds the cycle list from the task's cycle-data array. The stored size counts every
        /// slot, but only entries with a name that are not CycleData.Empty join the list, each
        /// built with its 1-based position. A declaration that is not task-persistent is logged but
        /// still read. A declaration that is not an array is logged and leaves the list empty.
        /// Example: an array of 10 with names in slots 1, 2 and 5 gives a size of 10 and three
        /// cycles.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void UpdateCycleDataList()
        {
            try
            {
                if (_liCycleData == null)
                {
                    _liCycleData = new Collection<CycleData>();
                }
                _liCycleData.Clear();
                _iCycleDataArraySize = 0;
                // With no resolved variable name the list stays empty and the size stays 0.
                if (string.IsNullOrEmpty(this._rvpCycleDataList.VariableName))
                {
                    return;
                }
                // The handle is disposed at the end of the using block, and only the CycleData
                // objects built from it are kept.
                using (RapidData rdCycleData = _dravevioCtrl.GetRapidData(this._rvpCycleDataList))
                {
                    if (!rdCycleData.IsTaskPers)
                    {
                        ErrLog.WriteToLog(ErrorCategory.Parameter, "RapidTask:UpdateCycleDataList",
                            string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ERR_CYCLE_LIST_AS_PERS"), this._rvpCycleDataList));
                    }
                    if (rdCycleData.IsArray)
                    {
                        ArrayData adCycleData = (ArrayData)rdCycleData.Value;
                        _iCycleDataArraySize = adCycleData.Length;
                        // The ArrayData is read at positions 1 through Length inclusive, the same
                        // 1-based positions that ReadCycleData and WriteCycleData use.
                        for (int i = 1; i <= adCycleData.Length; i++)
                        {
                            CycleData cdCycleData = new CycleData(i, (UserDefined)adCycleData[i]);
                            if (!string.IsNullOrEmpty(cdCycleData.Name) && !cdCycleData.Equals(CycleData.Empty))
                            {
                                _liCycleData.Add(cdCycleData);
                            }
                        }
                    }
                    else
                    {
                        ErrLog.WriteToLog(ErrorCategory.Parameter, "RapidTask.UpdateCycleDataList",
                            string.Format(CultureInfo.InvariantCulture,
                            GRM.GetString("TXT_NOT_AN_ARRAY"), this._rvpCycleDataList));
                    }
                }
            }
            catch (Exception exc)
            {
                ErrLog.WriteToLog(ErrorCategory.Controller, "RapidTask.UpdateCycleDataList",
                      string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_VARIABLE"), this._rvpCycleDataList), exc);
            }
        }

        public int CycleDataArraySize
        {
            get
            {
                // The size is set only while the list loads, so a first read of this property
                // triggers the load.
                if (_liCycleData == null)
                {
                    UpdateCycleDataList();
                }
                return _iCycleDataArraySize;
            }
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public int NextCycleDataIndex
        {
            get { return this._iNextCycleDataIndex; }
            // Only writes to the controller. The cache changes when _rdNextCycleIndex_ValueChanged
            // reports the new value. Because the comparison is against that cache, writing the
            // value already reported is skipped. A failed write, including one made while the
            // handle is missing, is logged.
            set
            {
                try
                {
                    if (_iNextCycleDataIndex != value)
                    {
                        _rdNextCycleIndex.Value = new Num(value);
                    }
                }
                catch (Exception ex)
                {
                    ErrLog.WriteToLog(ErrorCategory.Controller, "RapidTask.NextCycleDataIndex", ex);
                }
            }
        }

        public int PreSelectedCycleIndex
        {
            get
            {
                return _iPreSelectedCycleIndex;
            }
            // Writes the controller index, caches it, requests a cycle-counter reset on the
            // controller, and then recomputes the next cycle. A failure at any step is rethrown
            // and the later steps do not run, so the cache may already hold the new index when the
            // reset fails.
            set
            {
                try
                {
                    _dravevioCtrl.WriteRapidInt32Value(value, this._rvpPreSelectedCycleIndex);
                    _iPreSelectedCycleIndex = value;
                    ResetCycleCounter = true;
                    UpdateNextCycleData();
                }
                catch (Exception ex)
                {
                    ExceptionHandler.ReThrowException(this, "PreSelectedCycleIndex.set", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Set by _rdCurrentCycleIndex_ValueChanged from the controller's current index, and Empty
        /// until that handler first runs in Activate.
        /// </summary>
        internal CycleData CurrentCycleData { get; private set; }
        /// <summary>
        /// Written only by UpdateNextCycleData and the current-part handler.
        /// </summary>
        internal CycleData NextCycleData { get; private set; }

        /// <summary>
        /// Chooses the cycle the screen shows as next. The sources are tried in a fixed order, and
        /// the first that yields a cycle wins: preview index, then either the next index (group
        /// value -1 or test mode) or the group value (above 0), then the last index, then the
        /// preselected index. With no source the result is Empty. Exceptions are reported and
        /// rethrown to the caller.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void UpdateNextCycleData()
        {
            try
            {
                // An empty part, or one that uses no cycles, never has a next cycle. This check
                // comes first and overrides every index source.
                if (CurrentPartData.Equals(PartData.Empty) || CurrentPartData.NoCyclesUsed)
                {
                    NextCycleData = CycleData.Empty;
                    return;
                }
                // Example: a preview index of 2 shows the cycle at array position 2 whatever the
                // other indexes hold.
                if (_iPreviewNextCycleIndex > 0)    // TPC navigation
                {
                    this.NextCycleData = this.GetCycleByArrayIndex(_iPreviewNextCycleIndex);
                    return;
                }
                //
                // Forced Restart possible for all cycles (not just automatic modes)
                if ((_iGiProdCycleIndex == -1) || TestMode)     // SERVICE MODE
                {
                    // On this path a next index above 0 picks the cycle at that array position.
                    // Otherwise selection falls through to the last and preselected indexes.
                    if (_iNextCycleDataIndex > 0)
                    {
                        this.NextCycleData = this.GetCycleByArrayIndex(this._iNextCycleDataIndex);
                        return;
                    }
                }
                else if (_iGiProdCycleIndex > 0)    // PRODUCTION MODE
                {
                    // When the current cycle already is the one the group signal asked for, the
                    // request is consumed by setting it to 0, and selection falls through.
                    if (CurrentCycleData.Index == _iGiProdCycleIndex)
                    {
                        _iGiProdCycleIndex = 0;
                    }
                    else
                    {
                        // The group value is matched against each cycle's Index field. A matching
                        // cycle that equals the current one is skipped, and without a usable match
                        // selection falls through to the last index.
                        for (int i = 0; i < _liCycleData.Count; i++)
                        {
                            if (_iGiProdCycleIndex == _liCycleData[i].Index)
                            {
                                if (!_liCycleData[i].Equals(CurrentCycleData))
                                {
                                    this.NextCycleData = _liCycleData[i];
                                    return;
                                }
                            }
                        }
                    }
                }
                // Example: a last index of 3 with no earlier source gives the cycle at array
                // position 3, even when that is the current cycle.
                if (_iLastCycleIndex > 0)
                {
                    this.NextCycleData = this.GetCycleByArrayIndex(this._iLastCycleIndex);
                    return;
                }
                // A preselected cycle equal to the current cycle is not offered, and the method
                // then ends with Empty.
                if (_iPreSelectedCycleIndex > 0)
                {
                    this.NextCycleData = this.GetCycleByArrayIndex(this._iPreSelectedCycleIndex);
                    if (!NextCycleData.Equals(CurrentCycleData))
                    {
                        return;
                    }
                }
                // When the PPTOMAIN is not yet ready for the current cycle. We don't want
                // to show the next cycle data
                NextCycleData = CycleData.Empty;
            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "UpdateNextCycleData.get", exc);
                throw;
            }
            finally
            {
                // Set in finally, so CycleIndexChanged fires on the next tick after any return or
                // exception.
                _bEventCycleIndexChanged = true;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public bool ResetCycleCounter
        {
            // Reads the controller on every access with no cache. A failed read is logged and
            // reported as false.
            get
            {
                try
                {
                    return _dravevioCtrl.ReadRapidBooleanValue(this.VariableResetCycleCounter);
                }
                catch (Exception ex)
                {
                    ErrLog.WriteToLog(ErrorCategory.Configuration, "RapidTask.ResetCycleCounter", ex);
                    return false;
                }
            }
            // A failed write is wrapped in a new Exception that names the variable path, and
            // PreSelectedCycleIndex passes it on.
            set
            {
                try
                {
                    _dravevioCtrl.WriteRapidBoolValue(value, VariableResetCycleCounter);
                }
                catch (Exception exc)
                {
                    throw new Exception(string.Format(CultureInfo.InvariantCulture,
                            GRM.GetString("TXT_ERR_WRITE_VARIABLE"), VariableResetCycleCounter), exc);
                }
            }
        }

        internal RapidVariablePath VariableResetCycleCounter { get; private set; }
        /// <summary>
        /// Writes the cycle's text form into the RAPID array at its ArrayIndex, then replaces the
        /// cached entry with the same ArrayIndex, then sets the controller's cycle-data-changed
        /// flag. The cache changes only after the array write succeeded. A cycle missing from the
        /// cache is still written to the controller. _liCycleData is used directly, so the list
        /// must already be loaded.
        /// </summary>
        internal void WriteCycleData(CycleData value)
        {
            try
            {
                _dravevioCtrl.WriteUserDefArrayValue(value.ArrayIndex, value.ToString(), _rvpCycleDataList);
                for (int i = 0; i < _liCycleData.Count; i++)
                {
                    if (_liCycleData[i].ArrayIndex == value.ArrayIndex)
                    {
                        _liCycleData[i] = value;
                        break;
                    }
                }
                _dravevioCtrl.WriteRapidBoolValue(true, _rvpCycleDataChanged);
            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "WriteCycleData", exc);
                throw;
            }
        }

        internal CycleData ReadCycleData(int index)
        {
            // Reads one array slot straight from the controller without touching the cache. index
            // is the 1-based array position.
            return new CycleData(index, _dravevioCtrl.ReadRapidUserDefArrayValue(index, _rvpCycleDataList));
        }
        #endregion

        #region  Menu data - page data
        internal Collection<MenuData> ServiceMenuDataList
        {
            get
            {
                // Reading this property fills the setup menu list as well, since both lists load
                // together.
                if (_liServiceMenuData == null)
                {
                    UpdateMenudataList(false);
                }
                return _liServiceMenuData;
            }
        }

        internal Collection<MenuData> SetupMenuDataList
        {
            get
            {
                // Both menu lists load in one pass, so the first read of either property fills the
                // other too.
                if (_liSetupMenuData == null)
                {
                    UpdateMenudataList(false);
                }
                return _liSetupMenuData;
            }
        }

        /// <summary>
        /// Rebuilds the setup and service menu lists from every MenuData declaration in the task
        /// outside the Base module. An entry needs a procedure name, must not equal MenuData.Empty,
        /// and its procedure must exist in this task. Setup entries go to the setup list, Service1
        /// and Service2 entries to the service list, and other types are reported. An exception
        /// inside the loop ends it, and the entries read so far are kept.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void UpdateMenudataList(bool showErrorDialog)
        {
            try
            {
                if (_liServiceMenuData == null)
                {
                    _liServiceMenuData = new Collection<MenuData>();
                }
                if (_liSetupMenuData == null)
                {
                    _liSetupMenuData = new Collection<MenuData>();
                }
                _liServiceMenuData.Clear();
                _liSetupMenuData.Clear();
                Collection<RapidVariablePath> liMenus = _dravevioCtrl.GetAllRapidData(
                        RapidDataFilter.GlobalAndLocalInTask, this.TaskName,
                        DataType.MenuData, SymbolTypes.UserInfo);
                RapidVariablePath rv = RapidVariablePath.Empty;
                try
                {
                    try
                    {
                        foreach (RapidVariablePath rvp in liMenus)
                        {
                            // rv keeps the current path for the log message in the catch below.
                            rv = rvp.Copy();
                            if (rvp.ModuleName != RapidModule.Base)
                            {
                                string errStr = string.Empty;
                                MenuData mData = new MenuData(_dravevioCtrl.ReadRapidUserDefValue(rvp), rvp);
                                // An entry with no procedure name, or equal to MenuData.Empty,
                                // gets TXT_RAPID_MENUDATA_ROUTINE_NOT_DEF.
                                if (!string.IsNullOrEmpty(mData.ProcName) && !mData.Equals(MenuData.Empty))
                                {
                                    // A procedure name that is not found in this task gives
                                    // TXT_RAPID_MENUDATA_ROUTINE_NOT_EXISTS, and the entry is left
                                    // out of both lists.
                                    if (_dravevioCtrl.RapidRoutineExists(TaskName, mData.ProcName))
                                    {
                                        if (mData.MenuType == MenuDataType.Setup)
                                        {
                                            this._liSetupMenuData.Add(mData);
                                        }
                                        else if (mData.MenuType == MenuDataType.Service1 ||
                                         mData.MenuType == MenuDataType.Service2)
                                        {
                                            this._liServiceMenuData.Add(mData);
                                        }
                                        else
                                        {
                                            errStr = string.Format(CultureInfo.InvariantCulture,
                                                GRM.GetString("TXT_RAPID_MENUDATA_TYPE_UNKNOWN"), rv); 
                                        }
                                    }
                                    else
                                    {
                                        errStr = string.Format(CultureInfo.InvariantCulture,
                                            GRM.GetString("TXT_RAPID_MENUDATA_ROUTINE_NOT_EXISTS"), rvp); 
                                        
                                    }
                                }
                                else
                                {
                                    errStr = string.Format(CultureInfo.InvariantCulture,
                                        GRM.GetString("TXT_RAPID_MENUDATA_ROUTINE_NOT_DEF"), rvp); 
                                }
                                // Each problem is shown as a dialog when showErrorDialog is true
                                // and is only logged otherwise.
                                if (!string.IsNullOrEmpty(errStr))
                                {
                                    if (showErrorDialog)
                                    {
                                        ErrLog.ShowErrorMessage(null, ErrorCategory.Configuration,
                                            "RapidTask.CreateMenuDataList", errStr);
                                    }
                                    else
                                    {
                                        ErrLog.WriteToLog(ErrorCategory.Configuration,
                                            "RapidTask.CreateMenuDataList",errStr);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrLog.WriteToLog(ErrorCategory.Parameter, "RapidTask.CreateMenuDataList",
                            string.Format(CultureInfo.InvariantCulture,
                            GRM.GetString("TXT_VARIABLE"), rv), ex);
                    }
                }
                finally
                {
                    liMenus.Clear();
                }
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Parameter, "RapidTask.CreateMenuDataList",
                      string.Format(CultureInfo.InvariantCulture,
                      GRM.GetString("TXT_ERR_CREATE_MENUDATA"), this.TaskName), ex);
            }
        }

        /// <summary>
        /// Writes the menu the operator chose into the run-menu variable. Returns true after a
        /// write and false when the menu is not in the service list. A failed write is logged with
        /// the task and variable name and rethrown.
        /// </summary>
        internal bool WriteRunMenuData(MenuData menu)
        {
            try
            {
                // A menu with neither procedure name nor description clears the run-menu variable
                // by writing MenuData.Empty, and this counts as success.
                if (string.IsNullOrEmpty(menu.ProcName) && string.IsNullOrEmpty(menu.Description))
                {
                    _dravevioCtrl.WriteRapidUserDefValue(MenuData.Empty.ToString(), this.RunMenuDataVariablePath);
                    return true;
                }
                // Otherwise the menu is looked up by variable name, ignoring case, in the loaded
                // service list, and that entry is written. Setup menus are never matched here, and
                // _liServiceMenuData must already be loaded.
                for (int i = 0; i < _liServiceMenuData.Count; i++)
                {
                    if (this._liServiceMenuData[i].VariablePath.VariableName.Equals(menu.VariablePath.VariableName,
                        StringComparison.OrdinalIgnoreCase))
                    {
                        _dravevioCtrl.WriteRapidUserDefValue(_liServiceMenuData[i].ToString(), this.RunMenuDataVariablePath);
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Configuration, "RapidTask.WriteRunMenuData",
                      string.Format(CultureInfo.InvariantCulture,
                      GRM.GetString("TXT_ERR_SERV_WRITE_RUNMENUDATA"), new object[] { TaskName + "/" + menu.VariablePath.VariableName }), ex);
                throw;
            }
        }
        /// <summary>
        /// Writes the routine name string to the controller. A failure is logged with the name and
        /// rethrown.
        /// </summary>
        public void ServiceRoutineName(string routineName)
        {
            try
            {
                _dravevioCtrl.WriteRapidString(routineName, _rvpServiceRoutineName);
            }
            catch (Exception exc)
            {
                ErrLog.WriteToLog(ErrorCategory.Configuration, "RapidTask.ServiceRoutineName",
                      string.Format(CultureInfo.InvariantCulture,
                      GRM.GetString("TXT_ERR_WRITE_SERVROUTINE_NAME"), routineName), exc);
                throw;
            }
        }
        /// <summary>
        /// A null name is ignored. Any other value, including an empty string, is written. A
        /// failure is logged and rethrown.
        /// </summary>
        public void SetupRoutineName(string routineName)
        {
            try
            {
                if (routineName != null)
                {
                    _dravevioCtrl.WriteRapidString(routineName, _rvpSetupRoutineName);
                }
            }
            catch (Exception exc)
            {
                ErrLog.WriteToLog(ErrorCategory.Configuration, "RapidTask.SetupRoutineName",
                      string.Format(CultureInfo.InvariantCulture,
                      GRM.GetString("TXT_ERR_WRITE_SERVROUTINE_NAME"), routineName), exc);
                throw;
            }
        }
        /// <summary>
        /// Target of WriteRunMenuData. It is built in the constructor after InitValues set it to
        /// Empty.
        /// </summary>
        internal RapidVariablePath RunMenuDataVariablePath { get; private set; }
        #endregion

        #region Cycletime
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public string CycleTime
        {
            // Formats the last measured cycle time, adding the running seconds while the cycle
            // timer is active. Example: a cycle time of 12.345 with the timer started 7.6 s ago
            // gives "12.35 (8)s". With the timer stopped it gives "12.35s " with a trailing space.
            get
            {
                try
                {
                    if (_bCycleTimeUpdate)
                    {
                        return string.Format(CultureInfo.InvariantCulture, "{0:F2} ({1:F00})s", this._dblCycleTime,
                            (DateTime.Now - _dtStartTimer).TotalSeconds);
                    }
                    else
                    {
                        return string.Format(CultureInfo.InvariantCulture, "{0:F2}s ", this._dblCycleTime);
                    }
                }
                catch (Exception exc)
                {
                    ErrLog.WriteToLog(ErrorCategory.Parameter, "RapidTask.CycleTime",
                        string.Format(CultureInfo.InvariantCulture,
                        GRM.GetString("TXT_VARIABLE"), _rvpCycleTime), exc);
                }
                // Reached only when formatting threw.
                return "0";
            }
        }
        #endregion

        #region User variables infoline
        internal Collection<InfoVariableData> UserInfoVariableList
        {
            get
            {
                // The first access loads the list. Later accesses return the cache until
                // LoadProject reloads it.
                if (_liInfoVariableList == null)
                {
                    UpdateUserVariableInfoList();
                }
                return _liInfoVariableList;
            }
        }

        /// <summary>
        /// Builds the info-line variables from the task's info-variable array. Elements without a
        /// variable name, or equal to InfoVariableData.Empty, are skipped. The list is not cleared
        /// before loading, so a reload relies on ClearProject having emptied it.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void UpdateUserVariableInfoList()
        {
            try
            {
                if (_liInfoVariableList == null)
                {
                    _liInfoVariableList = new Collection<InfoVariableData>();
                }
                // With no resolved array name the list stays empty.
                if (string.IsNullOrEmpty(this._rvpInfoVariableList.VariableName))
                {
                    return;
                }
                using (RapidData rdInfoData = _dravevioCtrl.GetRapidData(this._rvpInfoVariableList))
                {
                    if (rdInfoData.IsArray)
                    {
                        ArrayData adInfoData = (ArrayData)rdInfoData.Value;
                        for (int i = 1; i <= adInfoData.Length; i++)
                        {
                            InfoVariableData infData = new InfoVariableData(this.TaskName, (UserDefined)adInfoData[i]);

                            if (!string.IsNullOrEmpty(infData.VariablePath.VariableName) && !infData.Equals(InfoVariableData.Empty))
                            {
                                // tmpInfData is taken before the path lookup and supplies the
                                // description and the path shown in the log message.
                                InfoVariableData tmpInfData = infData;
                                // Entries without a module name have their path looked up by task
                                // and variable name. An Empty result is logged, and that entry is
                                // skipped.
                                if (string.IsNullOrEmpty(infData.VariablePath.ModuleName))
                                {
                                    infData.VariablePath = _dravevioCtrl.GetRapidVariablePath(infData.VariablePath.TaskName, "", infData.VariablePath.VariableName);
                                }
                                if (infData.VariablePath.Equals(RapidVariablePath.Empty))
                                {
                                    ErrLog.WriteToLog(ErrorCategory.Startup, "RapidTask.UpdateUserVariableInfoList", string.Format(CultureInfo.InvariantCulture,
                                        GRM.GetString("TXT_ERR_INFO_CREATING_USER_DEF"), tmpInfData.Description, tmpInfData.VariablePath));
                                }
                                else
                                    _liInfoVariableList.Add(infData);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ErrLog.WriteToLog(ErrorCategory.Parameter, "RapidTask.UserInfoVariableList",
                    string.Format(CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_VARIABLE"), this._rvpInfoVariableList), exc);
            }
        }
        #endregion

        #region Process setting
        /// <summary>
        /// Read from the process configuration in the constructor. Each is null when its own read,
        /// or an earlier one in the sequence, failed. Dispose disposes all five.
        /// </summary>
        internal ProcessApiCommands ConfigApiCommand { get; private set; }
        internal ProcessApiPosition ConfigApiPosition { get; private set; }
        internal ProcessGuiSettings ConfigGuiSettings { get; private set; }
        internal ProcessProgramSelect ConfigProgramSelect { get; private set; }
        internal ProcHomerun ConfigHomerun { get; private set; }
        #endregion

        #region Gripper position data
        /// <summary>
        /// Writes straight to the controller with no error handling, so a failure reaches the
        /// caller.
        /// </summary>
        public void ServiceGripperSequence(string value)
        {
            _dravevioCtrl.WriteRapidString(value, _rvpGripperServiceSequence);
        }
        internal Collection<GripData> GripperData
        {
            get
            {
                // The first access loads the grip data. Later accesses return the cache until
                // UpdateGripdataList or LoadProject rebuilds it.
                if (_liGripData == null)
                {
                    UpdateGripdataList();
                }
                return _liGripData;
            }
        }

        /// <summary>
        /// Rebuilds the grip-data list from all persistent GripData declarations in the task. An
        /// exception inside the loop ends it, and the entries read so far are kept. A failure while
        /// listing is logged with the task name.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void UpdateGripdataList()
        {
            try
            {
                if (_liGripData == null)
                {
                    _liGripData = new Collection<GripData>();
                }
                _liGripData.Clear();
                Collection<RapidVariablePath> lstGrdata =
                    this._dravevioCtrl.GetAllRapidData(RapidDataFilter.GlobalAndLocalInTask, TaskName,
                    DataType.Gripdata, SymbolTypes.PersistentVariable);
                RapidVariablePath rvp = RapidVariablePath.Empty;
                try
                {
                    try
                    {
                        foreach (RapidVariablePath curRvp in lstGrdata)
                        {
                            rvp = curRvp.Copy();
                            GripData grData = new GripData(curRvp,
                                _dravevioCtrl.ReadRapidUserDefValue(curRvp));
                            this._liGripData.Add(grData);
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrLog.WriteToLog(ErrorCategory.Parameter, "RapidTask.CreateGripDataList",
                            string.Format(CultureInfo.InvariantCulture,
                            GRM.GetString("TXT_VARIABLE"), rvp), ex);
                    }
                }
                finally
                {
                    lstGrdata.Clear();
                }
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Parameter, "CreateGripDataList",
                    string.Format(CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ERR_CREATE_GRIPDATA"), TaskName), ex);
            }
        }
        #endregion

        #region Gripper position part
        internal Collection<GripPart> GripperPart
        {
            get
            {
                // The first access loads the grip parts. Later accesses return the cache until
                // UpdateGrippartList or LoadProject rebuilds it.
                if (_liGripPart == null)
                {
                    UpdateGrippartList();
                }
                return _liGripPart;
            }
        }

        /// <summary>
        /// Same procedure as UpdateGripdataList, applied to GripPart declarations and listed with
        /// SymbolTypes.UserInfo instead of persistent variables.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void UpdateGrippartList()
        {
            try
            {
                if (_liGripPart == null)
                {
                    _liGripPart = new Collection<GripPart>();
                }
                _liGripPart.Clear();
                Collection<RapidVariablePath> lstGrPart =
                _dravevioCtrl.GetAllRapidData(RapidDataFilter.GlobalAndLocalInTask, this.TaskName,
                    DataType.GripPart, SymbolTypes.UserInfo);
                RapidVariablePath rvp = RapidVariablePath.Empty;
                try
                {
                    try
                    {
                        foreach (RapidVariablePath curRvp in lstGrPart)
                        {
                            rvp = curRvp.Copy();
                            GripPart grPart = new GripPart(curRvp,
                                _dravevioCtrl.ReadRapidUserDefValue(curRvp));
                            this._liGripPart.Add(grPart);
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrLog.WriteToLog(ErrorCategory.Parameter, "RapidTask.CreateGripPartList",
                            string.Format(CultureInfo.InvariantCulture,
                            GRM.GetString("TXT_VARIABLE"), rvp), ex);
                    }
                }
                finally
                {
                    lstGrPart.Clear();
                }
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Parameter, "RapidTask.CreateGripPartList",
                    string.Format(CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ERR_CREATE_GRIPPART"), TaskName), ex);
            }
        }

        #endregion

        #region Gripper sequences
        internal Collection<GripSequenceList> GripperSequences
        {
            get
            {
                // The first access loads the sequences. Later accesses return the cache until
                // UpdateGripSequenceList or LoadProject rebuilds it.
                if (_liGripSequences == null)
                {
                    UpdateGripSequenceList();
                }
                return _liGripSequences;
            }
        }

        /// <summary>
        /// Builds one GripSequenceList per GripSequence array declared in the task, holding the
        /// array elements that are not GripSequence.Empty. A declaration that is not an array is
        /// logged and skipped. GetAllRapidData is called outside the try, so its exceptions reach
        /// the caller.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void UpdateGripSequenceList()
        {
            if (_liGripSequences == null)
            {
                _liGripSequences = new Collection<GripSequenceList>();
            }
            for (int i = 0; i < this._liGripSequences.Count; i++)
            {
                // The inner sequence collections are cleared before the outer list is emptied.
                this._liGripSequences[i].Sequences.Clear();
            }
            this._liGripSequences.Clear();
            Collection<RapidVariablePath> _liRvpSequence =
                this._dravevioCtrl.GetAllRapidData(RapidDataFilter.GlobalAndLocalInTask, this.TaskName,
                DataType.GripSequence, SymbolTypes.UserInfo);
            RapidVariablePath rvp = RapidVariablePath.Empty;
            try
            {
                foreach (RapidVariablePath curRvp in _liRvpSequence)
                {
                    rvp = curRvp.Copy();
                    // Each variable is read inside its own try, so one faulty declaration is
                    // logged and the next one is still processed.
                    try
                    {
                        RapidData rdCurSeq = _dravevioCtrl.GetRapidData(curRvp);
                        try
                        {
                            if (rdCurSeq.IsArray)
                            {
                                ArrayData adCurSeq = (ArrayData)rdCurSeq.Value;
                                Collection<GripSequence> lsSeqs = new Collection<GripSequence>();
                                for (int j = 1; j <= adCurSeq.Length; j++)
                                {
                                    // Elements equal to GripSequence.Empty are left out, so the
                                    // resulting list can be shorter than the RAPID array.
                                    GripSequence gripSq = new GripSequence((UserDefined)adCurSeq[j]);
                                    if (!gripSq.Equals(GripSequence.Empty))
                                    {
                                        lsSeqs.Add(gripSq);
                                    }
                                }
                                // The collected sequences are passed by reference together with
                                // the variable's path.
                                _liGripSequences.Add(new GripSequenceList(curRvp, ref lsSeqs));
                            }
                            else
                            {
                                ErrLog.WriteToLog(ErrorCategory.Parameter, "RapidTask.CreateGripSequenceList",
                                    string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_NOT_AN_ARRAY"),
                                    rvp));
                            }
                        }
                        finally
                        {
                            // The handle is released in finally, whether or not the array could be
                            // read.
                            if (rdCurSeq != null) rdCurSeq.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrLog.WriteToLog(ErrorCategory.Parameter, "RapidTask.CreateGripSequenceList",
                            string.Format(CultureInfo.InvariantCulture,
                            GRM.GetString("TXT_VARIABLE"), rvp), ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Parameter, "RapidTask.CreateGripSequenceList",
                    string.Format(CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_VARIABLE"), rvp), ex);
            }
            finally
            {
                _liRvpSequence.Clear();
            }
        }
        #endregion

        public Collection<HotEditData> HotEditList
        {
            get
            {
                // The first access loads the entries. Later accesses return the cache until
                // UpdateHotEditList or LoadProject rebuilds it.
                if (_liHotEditData == null)
                {
                    UpdateHotEditList();
                }
                return _liHotEditData;
            }
        }

        /// <summary>
        /// Rebuilds the hot-edit entries from every persistent or array HotEditData declaration in
        /// the task. Old entries are disposed first. Each array element with a non-empty
        /// Description becomes an entry, and the kernel's part type prefix is passed to each one. A
        /// declaration that is not an array is logged, and any exception ends the whole rebuild
        /// with one log entry.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void UpdateHotEditList()
        {
            try
            {
                if (_liHotEditData == null)
                {
                    _liHotEditData = new Collection<HotEditData>();
                }
                for (int i = 0; i < this._liHotEditData.Count; i++)
                {
                    this._liHotEditData[i].Dispose();
                    this._liHotEditData[i] = null;
                }
                this._liHotEditData.Clear();
                Collection<RapidVariablePath> lstHotedit =
                    _dravevioCtrl.GetAllRapidData(RapidDataFilter.GlobalAndLocalInTask, this.TaskName, DataType.HotEditData,
                    SymbolTypes.PersistentVariable | SymbolTypes.UserArray);
                try
                {
                    RapidData rdHot = null;
                    foreach (RapidVariablePath curRvp in lstHotedit)
                    {
                        rdHot = _dravevioCtrl.GetRapidData(curRvp);
                        try
                        {
                            if (rdHot != null)
                            {
                                if (rdHot.IsArray)
                                {
                                    ArrayData ad = (ArrayData)rdHot.Value;
                                    for (int i = 1; i <= ad.Length; i++)
                                    {
                                        HotEditData hoteditData = new HotEditData(curRvp, (UserDefined)ad[i],
                                            this._rapKernel.ConfigPartSettings.TypePrefix);
                                        if (!string.IsNullOrEmpty(hoteditData.Description))
                                        {
                                            this._liHotEditData.Add(hoteditData);
                                        }
                                    }
                                }
                                else
                                {
                                    ErrLog.WriteToLog(ErrorCategory.Parameter, "RapidTask.CreateHotEditList", 
                                        string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_NOT_AN_ARRAY"),
                                        curRvp));
                                }
                            }
                        }
                        finally
                        {
                            // Each handle is released after its array has been read, including
                            // when reading threw.
                            if (rdHot != null) rdHot.Dispose();
                        }
                    }
                }
                finally
                {
                    lstHotedit.Clear();
                }
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Parameter, "RapidTask.CreateHotEditList",
                    string.Format(CultureInfo.InvariantCulture,
                    GRM.GetString("TXT_ERR_CREATE_HOTEDITDATA"), this.TaskName), ex);
            }
        }
        #region Event handlers
        /// <summary>
        /// Refreshes the end-of-cycle count from the controller and leaves DataChanged to the next
        /// timer tick.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _rdEndOfCycle_ValueChanged(object sender, DataValueChangedEventArgs e)
        {
            try
            {
                _iEndOfCycle = (int)((Num)_rdEndOfCycle.Value);
                _bEventDataChanged = true;
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "_rdEndOfCycle_ValueChanged", exc);
            }
        }

        /// <summary>
        /// Runs on each controller timer tick and turns the pending flags into public events.
        /// CtrlMenudataChanged goes first, then CycleIndexChanged, DataChanged, CycleTimeChanged,
        /// PartdataChanged and RobotPositionChanged. Every flag except the cycle-time one is
        /// cleared as its event is raised. The subscription is made in the constructor, so ticks
        /// continue after Deactivate.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _dravevioCtrl_TimerUpdateChanged(object sender, EventArgs e)
        {
            try
            {
                // Locks on this instance, so one tick's checks and clears do not interleave with
                // another's. The handlers that set the flags do not take this lock.
                lock (this)
                {
                    // Tested before either flag is cleared below. Moving this test after the
                    // clears would suppress CtrlMenudataChanged.
                    if (_bEventDataChanged || _bEventRobotPositionChanged)
                    {
                        this.OnCtrlMenudataChanged();
                    }
                    if (_bEventCycleIndexChanged)
                    {
                        _bEventCycleIndexChanged = false;
                        this.OnCycleIndexChanged();
                    }
                    if (_bEventDataChanged)
                    {
                        _bEventDataChanged = false;
                        this.OnDataChanged();
                    }
                    // Not cleared here. While the cycle timer runs, this fires on every tick so
                    // the running seconds refresh.
                    if (_bCycleTimeUpdate)
                    {
                        this.OnCycleTimeChanged();
                    }
                    if (_bEventPartDataChanged)
                    {
                        _bEventPartDataChanged = false;
                        this.OnPartdataChanged();
                    }
                    if (_bEventRobotPositionChanged)
                    {
                        _bEventRobotPositionChanged = false;
                        this.OnRobotPositionChanged();
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "_dravevioCtrl_TimerUpdateChanged", exc);
            }
        }
        /// <summary>
        /// Maps the controller's current cycle index to CurrentCycleData and recomputes the next
        /// cycle. Without a matching entry, a loaded list, or the handle itself, CurrentCycleData
        /// becomes Empty and the next cycle is still recomputed.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _rdCurrentCycleIndex_ValueChanged(object sender, DataValueChangedEventArgs e)
        {
            try
            {
                if (_rdCurrentCycleIndex != null)
                {
                    int i = (int)((Num)_rdCurrentCycleIndex.Value);

                    // Reaching the requested cycle consumes the group request. Example: a group
                    // value of 4 and a new current index of 4 set the group value to 0, so
                    // UpdateNextCycleData stops choosing by group value.
                    if (_iGiProdCycleIndex > 0 && i > 0 && i == _iGiProdCycleIndex)
                    {
                        _iGiProdCycleIndex = 0;
                    }
                    if (_liCycleData != null)
                    {
                        for (int j = 0; j < this._liCycleData.Count; j++)
                        {
                            // The current index is matched against ArrayIndex, while the group
                            // value above was compared with the same number directly.
                            if (i == _liCycleData[j].ArrayIndex)
                            {
                                this.CurrentCycleData = _liCycleData[j];
                                UpdateNextCycleData();
                                return;
                            }
                        }
                    }
                }

                CurrentCycleData = CycleData.Empty;
                UpdateNextCycleData();
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "_rdCurrentCycleIndex_ValueChanged", exc);
            }
        }

        /// <summary>
        /// Recomputes only when the value differs from the cache, so repeated writes of the same
        /// index cause no extra work or event.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _rdLastCycleIndex_ValueChanged(object sender, DataValueChangedEventArgs e)
        {
            try
            {
                int iTmp = _iLastCycleIndex;
                this._iLastCycleIndex = (int)((Num)((RapidData)sender).Value);
                if (iTmp != _iLastCycleIndex)
                {
                    this.UpdateNextCycleData();
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "_rdLastCycleIndex_ValueChanged", exc);
            }
        }

        /// <summary>
        /// Keeps _iNextCycleDataIndex in step with the controller. This handler is the only place
        /// the NextCycleDataIndex setter's write reaches the cache.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _rdNextCycleIndex_ValueChanged(object sender, DataValueChangedEventArgs e)
        {
            try
            {
                int iTmp = _iNextCycleDataIndex;
                this._iNextCycleDataIndex = (int)((Num)((RapidData)sender).Value);
                if (iTmp != _iNextCycleDataIndex)
                {
                    this.UpdateNextCycleData();
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "_rdLastCycleIndex_ValueChanged", exc);
            }
        }

        /// <summary>
        /// A change of the preview index immediately redirects NextCycleData, because a preview
        /// above 0 outranks every other source.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _rdPreviewNextCycleIndex_ValueChanged(object sender, DataValueChangedEventArgs e)
        {
            try
            {
                int iTmp = this._iPreviewNextCycleIndex;
                this._iPreviewNextCycleIndex = (int)((Num)((RapidData)sender).Value);
                if (iTmp != _iPreviewNextCycleIndex)
                {
                    UpdateNextCycleData();
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "_rdPreviewNextCycleIndex_ValueChanged", exc);
            }
        }

        /// <summary>
        /// Caches the measured cycle time and raises CycleTimeChanged directly instead of through
        /// the timer.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _rdCycleTime_ValueChanged(object sender, DataValueChangedEventArgs e)
        {
            try
            {
                this._dblCycleTime = (double)((Num)((RapidData)sender).Value);
                this.OnCycleTimeChanged();
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "_rdCycleTime_ValueChanged", exc);
            }
        }

        /// <summary>
        /// Stores the raw group value and recomputes at once. A value of 0 takes neither group
        /// branch in UpdateNextCycleData, so selection falls back to the last and preselected
        /// indexes.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void giProdCycleIndex_Changed(object sender, SignalChangedEventArgs e)
        {
            try
            {
                _iGiProdCycleIndex = (int)e.NewSignalState.Value;
                UpdateNextCycleData();
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "giProdCycleIndex_Changed", exc);
            }
        }
        /// <summary>
        /// Stores the new home-signal value and leaves RobotPositionChanged and CtrlMenudataChanged
        /// to the next timer tick. The safe and service handlers below work the same way.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _sigHomeSignal_Changed(object sender, SignalChangedEventArgs e)
        {
            try
            {
                this.RobotInHome = (int)e.NewSignalState.Value;
                this._bEventRobotPositionChanged = true;
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "_sigHomeSignal_Changed", exc);
            }
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _sigSafeSignal_Changed(object sender, SignalChangedEventArgs e)
        {
            try
            {
                this.RobotInSafe = (int)e.NewSignalState.Value;
                this._bEventRobotPositionChanged = true;
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "_sigSafeSignal_Changed", exc);
            }
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _sigService1Signal_Changed(object sender, SignalChangedEventArgs e)
        {
            try
            {
                this.RobotInService1 = (int)e.NewSignalState.Value;
                this._bEventRobotPositionChanged = true;
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "_sigService1Signal_Changed", exc);
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _sigService2Signal_Changed(object sender, SignalChangedEventArgs e)
        {
            try
            {
                this.RobotInService2 = (int)e.NewSignalState.Value;
                this._bEventRobotPositionChanged = true;
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "_sigService2Signal_Changed", exc);
            }
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _sigService3Signal_Changed(object sender, SignalChangedEventArgs e)
        {
            try
            {
                this.RobotInService3 = (int)e.NewSignalState.Value;
                this._bEventRobotPositionChanged = true;
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "_sigService3Signal_Changed", exc);
            }
        }
        /// <summary>
        /// Caches the controller's ghost-mode-active value. DataChanged follows on the next tick.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _rdGhostModeActive_ValueChanged(object sender, DataValueChangedEventArgs e)
        {
            try
            {
                this._bGhostModeActive = (bool)((Bool)((RapidData)sender).Value);
                this._bEventDataChanged = true;
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "_rdGhostModeActive_ValueChanged", exc);
            }
        }

        /// <summary>
        /// Tracks whether a program pointer exists and recognises a pointer reset to main. On a
        /// reset it sets the cycle status to Undefined, stops the cycle timer, clears task
        /// messages, and raises CycleTimeChanged and ProgramPointerChanged.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _robotTask_ProgramPointerChanged(object sender, PPChangedEventArgs e)
        {
            try
            {
                // Updated on every pointer event, before the Ready check.
                this.NoProgramPointer = string.IsNullOrEmpty(e.ProgramPointer.Routine);
                if (this._dravevioCtrl != null && this._dravevioCtrl.CtrlRapidExecStatus == ExecutionStatus.Ready)
                {
                    // Example: a pointer in main on the row stored by GetMainRoutine, or a pointer
                    // with no routine, counts as a reset, while a pointer elsewhere in main does
                    // not. The check is skipped unless RAPID execution is Ready.
                    if (string.IsNullOrEmpty(e.ProgramPointer.Routine) || (e.ProgramPointer.Routine.Equals("main", 
                        StringComparison.OrdinalIgnoreCase) && e.ProgramPointer.Start.Row == this._iMainRoutineFirstRow))
                    {
                        // The setter also writes Undefined to the controller, and stopping the
                        // timer before raising CycleTimeChanged makes the display show the final
                        // value.
                        CurrentCycleStatus = CycleState.Undefined;
                        _bCycleTimeUpdate = false;
                        ClearTaskMessage();
                        OnCycleTimeChanged();
                        OnProgramPointerChanged(e);
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "_robotTask_ProgramPointerChanged", exc);
            }
        }

        /// <summary>
        /// Starts the cycle timer only when the trigger is true, the controller is in Auto and
        /// RAPID is running. Any other combination stops the timer and raises CycleTimeChanged
        /// once. Example: the trigger going true in manual mode stops the timer instead of starting
        /// it.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _rdCycleTimeTrigger_ValueChanged(object sender, DataValueChangedEventArgs e)
        {
            try
            {
                if ((bool)((Bool)_rdCycleTimeTrigger.Value) &&
                    _dravevioCtrl.CtrlOpMode == ControllerOperatingMode.Auto &&
                    _dravevioCtrl.CtrlRapidExecStatus == ExecutionStatus.Running)
                {
                    _bCycleTimeUpdate = true;
                    _dtStartTimer = DateTime.Now;
                }
                else
                {
                    _bCycleTimeUpdate = false;
                    OnCycleTimeChanged();
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "_rdCycleTimeTrigger_ValueChanged", exc);
            }
        }

        /// <summary>
        /// Sets RobotInsideStation on every station, true only where the station name equals the
        /// controller's active-station string after the surrounding quotes are trimmed, ignoring
        /// case. Example: a value of ST1 in quotes marks station ST1 and clears all others.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        void _rpdActiveStation_ValueChanged(object sender, DataValueChangedEventArgs e)
        {
            try
            {
                // Locks on the handle itself, not on this instance, so it does not wait for the
                // timer handler's lock.
                lock (this._rdActiveStation)
                {
                    string curActStation = this._rdActiveStation.Value.ToString().Trim('"');
                    foreach (Station st in this._liStations)
                    {
                        st.RobotInsideStation =
                            curActStation.Equals(st.Name, StringComparison.OrdinalIgnoreCase);
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "_rpdActiveStation_ValueChanged", exc);
            }
        }

        /// <summary>
        /// Rebuilds the controller's current part from the changed variable and, when no manual
        /// part overrides it, flags PartdataChanged and refreshes the next cycle.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _rdCurrentPartData_ValueChanged(object sender, DataValueChangedEventArgs e)
        {
            try
            {
                //Wird bei exit ausgelöst...
                _pdCurrentPartData = new PartData(_rvpCurrentPart, (UserDefined)((RapidData)sender).Value);
                // While a manual part is selected, the new value is only cached, because
                // CurrentPartData keeps returning the manual part.
                if (_pdManualSelectedPartData.Equals(PartData.Empty))
                {
                    _bEventPartDataChanged = true;
                    if (_pdCurrentPartData.NoCyclesUsed)
                    {
                        // Writes -1 to the controller's next-cycle index when that differs from
                        // the cache, and clears NextCycleData directly without running
                        // UpdateNextCycleData.
                        this.NextCycleDataIndex = -1;
                        this.NextCycleData = CycleData.Empty;
                    }
                    else
                    {
                        UpdateNextCycleData();
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "_rdCurrentPartData_ValueChanged", exc);
            }
        }

        /// <summary>
        /// Caches the new status, recomputes TaskRunState at once (raising TaskRunStateChanged if
        /// it changed), and leaves DataChanged to the timer.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _rdCycleStatus_ValueChanged(object sender, DataValueChangedEventArgs e)
        {
            try
            {
                _currentCycleStatus = (CycleState)Convert.ToInt32(((Num)_rdCycleStatus.Value).Value);
                UpdateTaskRunState();
                _bEventDataChanged = true;
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "_rdCycleStatus_ValueChanged", exc);
            }
        }

        /// <summary>
        /// Stores the new execution state, forwards the event at once, and then recomputes the run
        /// state from that state and the cached cycle status.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _robotTask_ExecutionStateChanged(object sender, ExecutionStateChangedEventArgs e)
        {
            try
            {
                this.TaskExecutionState = e.ExecutionState;
                OnExecutionStateChanged(e);
                UpdateTaskRunState();
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "_robotTask_ExecutionStateChanged", exc);
            }
        }
        /// <summary>
        /// Answers a 1 from RAPID with 2. Other values, including the 2 and 3 this class writes
        /// itself, are ignored.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _rdGuiIsRunning_ValueChanged(object sender, DataValueChangedEventArgs e)
        {
            try
            {
                if (_rdGuiIsRunning != null && ((Num)_rdGuiIsRunning.Value).Value == 1.0)
                {
                    _rdGuiIsRunning.Value = new Num(2.0);
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "_rdGuiIsRunning_ValueChanged", exc);
            }
        }

        /// <summary>
        /// Caches the home-run state. DataChanged follows on the next tick.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _rdHomeRunActive_ValueChanged(object sender, DataValueChangedEventArgs e)
        {
            try
            {
                HomerunIsActive = (bool)((Bool)((RapidData)sender).Value);
                _bEventDataChanged = true;
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "_rdHomeRunActive_ValueChanged", exc);
            }
        }

        #endregion
        #region IDisposable Implementation
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Releases controller handles, signals, configuration objects, lists, RemoteControl and
        /// the task inside one try, so the first exception stops the remaining releases and is only
        /// reported. Only the cycle-time trigger and GUI handshake handlers are removed here; the
        /// handlers added in Activate are removed only by Deactivate. The timer handler is removed
        /// last, and the controller reference is dropped without being disposed.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    #region Release managed resources
                    if (this.RobotStation != null)
                    {
                        this.RobotStation.Dispose();
                        this.RobotStation = null;
                    }
                    if (_liSignalPages != null)
                    {
                        for (int i = 0; i < this._liSignalPages.Count; i++)
                        {
                            _liSignalPages[i].Dispose();
                        }
                        this._liSignalPages.Clear();
                        this._liSignalPages = null;
                    }

                    if (this._liStations != null)
                    {
                        for (int i = 0; i < this._liStations.Count; i++)
                        {
                            this._liStations[i].Dispose();
                            this._liStations[i] = null;
                        }
                        this._liStations.Clear();
                        this._liStations = null;
                    }
                    if (_liHotEditData != null)
                    {
                        for (int i = 0; i < _liHotEditData.Count; i++)
                        {
                            _liHotEditData[i].Dispose();
                            _liHotEditData[i] = null;
                        }
                        _liHotEditData.Clear();
                        _liHotEditData = null;
                    }
                    if (this._liPartData != null)
                    {
                        this._liPartData.Clear();
                        this._liPartData = null;
                    }
                    if (this._liCycleData != null)
                    {
                        this._liCycleData.Clear();
                        this._liCycleData = null;
                    }
                    if (this._liInfoVariableList != null)
                    {
                        this._liInfoVariableList.Clear();
                        this._liInfoVariableList = null;
                    }
                    if (this._liGripSequences != null)
                    {
                        this._liGripSequences.Clear();
                        this._liGripSequences = null;
                    }
                    if (this._liGripData != null)
                    {
                        this._liGripData.Clear();
                        this._liGripData = null;
                    }
                    if (this._liGripPart != null)
                    {
                        this._liGripPart.Clear();
                        this._liGripPart = null;
                    }
                    if (this._rdLastCycleIndex != null)
                    {
                        this._rdLastCycleIndex.Dispose();
                        this._rdLastCycleIndex = null;
                    }
                    if (this._rdActiveStation != null)
                    {
                        this._rdActiveStation.Dispose();
                        this._rdActiveStation = null;
                    }
                    if (this._rdCurrentPartData != null)
                    {
                        this._rdCurrentPartData.Dispose();
                        this._rdCurrentPartData = null;
                    }
                    if (this._rdCycleTimeTrigger != null)
                    {
                        this._rdCycleTimeTrigger.ValueChanged -= new DataValueChangedEventHandler(this._rdCycleTimeTrigger_ValueChanged);
                        this._rdCycleTimeTrigger.Dispose();
                        this._rdCycleTimeTrigger = null;
                    }
                    if (this._rdCellOpMode != null)
                    {
                        this._rdCellOpMode.Dispose();
                        this._rdCellOpMode = null;
                    }
                    if (this._rdCycleStatus != null)
                    {
                        this._rdCycleStatus.Dispose();
                        this._rdCycleStatus = null;
                    }
                    if (this._rdNextCycleIndex != null)
                    {
                        this._rdNextCycleIndex.Dispose();
                        this._rdNextCycleIndex = null;
                    }
                    if (this._rdGhostModeActive != null)
                    {
                        this._rdGhostModeActive.Dispose();
                        this._rdGhostModeActive = null;
                    }
                    if (this._rdCurrentCycleIndex != null)
                    {
                        this._rdCurrentCycleIndex.Dispose();
                        this._rdCurrentCycleIndex = null;
                    }
                    if (this._rdEndOfCycle != null)
                    {
                        this._rdEndOfCycle.Dispose();
                        this._rdEndOfCycle = null;
                    }
                    if (_rdHomeRunActive != null)
                    {
                        this._rdHomeRunActive.Dispose();
                        this._rdHomeRunActive = null;
                    }
                    if (this._rdPreviewNextCycleIndex != null)
                    {
                        this._rdPreviewNextCycleIndex.Dispose();
                        this._rdPreviewNextCycleIndex = null;
                    }
                    if (this.ConfigGuiSettings != null)
                    {
                        this.ConfigGuiSettings.Dispose();
                        this.ConfigGuiSettings = null;
                    }
                    if (this.ConfigProgramSelect != null)
                    {
                        ConfigProgramSelect.Dispose();
                        ConfigProgramSelect = null;
                    }
                    if (this.ConfigApiCommand != null)
                    {
                        this.ConfigApiCommand.Dispose();
                        this.ConfigApiCommand = null;
                    }
                    if (this.ConfigApiPosition != null)
                    {
                        this.ConfigApiPosition.Dispose();
                        this.ConfigApiPosition = null;
                    }
                    if (ConfigHomerun != null)
                    {
                        ConfigHomerun.Dispose();
                        ConfigHomerun = null;
                    }
                    // Writes 0 to the handshake variable before releasing it. Only
                    // GeneralException is caught here. Any other exception falls to the outer
                    // catch and skips everything released after this point.
                    if (this._rdGuiIsRunning != null)
                    {
                        this._rdGuiIsRunning.ValueChanged -= new DataValueChangedEventHandler(this._rdGuiIsRunning_ValueChanged);
                        try
                        {
                            this._rdGuiIsRunning.Value = new Num(0.0);
                        }
                        catch (GeneralException ex)
                        {
                            ExceptionHandler.HandleException(this, "Dispose", ex);
                        }
                        this._rdGuiIsRunning.Dispose();
                        this._rdGuiIsRunning = null;
                    }
                    if (this._giProdCycleIndex != null)
                    {
                        this._giProdCycleIndex.Dispose();
                        this._giProdCycleIndex = null;
                    }
                    if (this._theRemoteCtrl != null)
                    {
                        _theRemoteCtrl.Dispose();
                        _theRemoteCtrl = null;
                    }
                    if (this._liSetupMenuData != null)
                    {
                        this._liSetupMenuData.Clear();
                        this._liSetupMenuData = null;
                    }
                    if (this._liServiceMenuData != null)
                    {
                        this._liServiceMenuData.Clear();
                        this._liServiceMenuData = null;
                    }
                    if (_sigDIO_RobotInHome != null)
                    {
                        _sigDIO_RobotInHome.Dispose();
                        _sigDIO_RobotInHome = null;
                    }
                    if (_sigDIO_RobotInSafe != null)
                    {
                        _sigDIO_RobotInSafe.Dispose();
                        _sigDIO_RobotInSafe = null;
                    }
                    if (_sigDIO_RobotInService1 != null)
                    {
                        _sigDIO_RobotInService1.Dispose();
                        _sigDIO_RobotInService1 = null;
                    }
                    if (_sigDIO_RobotInService2 != null)
                    {
                        _sigDIO_RobotInService2.Dispose();
                        _sigDIO_RobotInService2 = null;
                    }
                    if (_sigDIO_RobotInService3 != null)
                    {
                        _sigDIO_RobotInService3.Dispose();
                        _sigDIO_RobotInService3 = null;
                    }
                    if (_rdCycleTime != null)
                    {
                        _rdCycleTime.Dispose();
                        _rdCycleTime = null;
                    }
                    if (_robotTask != null)
                    {
                        _robotTask.Dispose();
                        _robotTask = null;
                    }
                    if (_rdCellOpModeMultiTasking != null)
                    {
                        _rdCellOpModeMultiTasking.Dispose();
                        _rdCellOpModeMultiTasking = null;
                    }
                    // The timer handler is removed only at this point, so ticks arriving earlier
                    // during disposal can still run.
                    if (_dravevioCtrl != null)
                    {
                        _dravevioCtrl.TimerUpdate1Event -= new EventHandler(this._dravevioCtrl_TimerUpdateChanged);
                        _dravevioCtrl = null;
                    }
                    _rapKernel = null;
                    #endregion
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(this, "Dispose", ex);
                }

            }
        }
        #endregion

        #region ITpsViewActivation Members
        /// <summary>
        /// For each handle, Activate first seeds the cached value from the controller and then
        /// attaches the change handler. Pending flags are set, so the next timer tick raises
        /// DataChanged, PartdataChanged, RobotPositionChanged and CtrlMenudataChanged for a fresh
        /// screen. An exception stops the remaining subscriptions and is handled locally. Calling
        /// Activate twice without Deactivate attaches every handler twice.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Activate()
        {
            try
            {
                if (_robotTask != null)
                {
                    this.TaskExecutionState = _robotTask.ExecutionState;
                    _robotTask.ProgramPointerChanged += new PPChangedEventHandler(_robotTask_ProgramPointerChanged);
                    _robotTask.ExecutionStateChanged += new ExecutionStateChangedEventHandler(_robotTask_ExecutionStateChanged);
                    _bEventDataChanged = true;
                    _bEventPartDataChanged = true;
                    _bEventRobotPositionChanged = true;
                }
                if (_theRemoteCtrl != null)
                {
                    _theRemoteCtrl.Activate();
                }
                if (_rdHomeRunActive != null)
                {
                    HomerunIsActive = (bool)((Bool)_rdHomeRunActive.Value);
                    _rdHomeRunActive.ValueChanged += new DataValueChangedEventHandler(_rdHomeRunActive_ValueChanged);
                }
                if (_rdCurrentPartData != null)
                {
                    // Read again here so that CurrentPartData reflects the controller before the
                    // change handler is attached.
                    _pdCurrentPartData = new PartData(_rvpCurrentPart, (UserDefined)_rdCurrentPartData.Value);
                    _rdCurrentPartData.ValueChanged += new DataValueChangedEventHandler(_rdCurrentPartData_ValueChanged);
                }
                if (_rdCurrentCycleIndex != null)
                {
                    // Read here like the other indexes, so CurrentCycleData matches the controller.
                    _rdCurrentCycleIndex_ValueChanged(_rdCurrentCycleIndex, null);
                    _rdCurrentCycleIndex.ValueChanged += new DataValueChangedEventHandler(_rdCurrentCycleIndex_ValueChanged);
                }
                if (_rdLastCycleIndex != null)
                {
                    this._iLastCycleIndex = (int)((Num)_rdLastCycleIndex.Value);
                    this._rdLastCycleIndex.ValueChanged += new DataValueChangedEventHandler(_rdLastCycleIndex_ValueChanged);
                }
                if (_rdPreviewNextCycleIndex != null)
                {
                    this._iPreviewNextCycleIndex = (int)((Num)_rdPreviewNextCycleIndex.Value);
                    this._rdPreviewNextCycleIndex.ValueChanged += new DataValueChangedEventHandler(_rdPreviewNextCycleIndex_ValueChanged);
                }
                if (_rdNextCycleIndex != null)
                {
                    this._iNextCycleDataIndex = (int)((Num)_rdNextCycleIndex.Value);
                    // Runs after the last and preview indexes are read but before the group signal
                    // below. The first result therefore uses the group value from before
                    // activation, which is -1 on the first Activate.
                    this.UpdateNextCycleData();
                    this._rdNextCycleIndex.ValueChanged += new DataValueChangedEventHandler(_rdNextCycleIndex_ValueChanged);
                }
                if (_rdEndOfCycle != null)
                {
                    this._iEndOfCycle = (int)((Num)_rdEndOfCycle.Value);
                    this._rdEndOfCycle.ValueChanged += new DataValueChangedEventHandler(_rdEndOfCycle_ValueChanged);
                }
                if (this._rdCycleTime != null)
                {
                    this._dblCycleTime = (double)(Num)this._rdCycleTime.Value;
                    this._rdCycleTime.ValueChanged += new DataValueChangedEventHandler(_rdCycleTime_ValueChanged);
                }
                if (this._rdCycleStatus != null)
                {
                    // The seeded status also sets TaskRunState, as a status change does.
                    this._currentCycleStatus = (CycleState)Convert.ToInt32(((Num)_rdCycleStatus.Value).Value);
                    UpdateTaskRunState();
                    this._rdCycleStatus.ValueChanged += new DataValueChangedEventHandler(_rdCycleStatus_ValueChanged);
                }
                if (this._rdGhostModeActive != null)
                {
                    this._bGhostModeActive = (bool)((Bool)this._rdGhostModeActive.Value);
                    this._rdGhostModeActive.ValueChanged += new DataValueChangedEventHandler(_rdGhostModeActive_ValueChanged);
                }
                if (this._sigDIO_RobotInHome != null)
                {
                    this.RobotInHome = (int)this._sigDIO_RobotInHome.Value;
                    this._sigDIO_RobotInHome.Changed += new SignalChangedEventHandler(_sigHomeSignal_Changed);
                }
                if (this._sigDIO_RobotInSafe != null)
                {
                    this.RobotInSafe = (int)this._sigDIO_RobotInSafe.Value;
                    this._sigDIO_RobotInSafe.Changed += new SignalChangedEventHandler(_sigSafeSignal_Changed);
                }
                if (this._sigDIO_RobotInService1 != null)
                {
                    this.RobotInService1 = (int)this._sigDIO_RobotInService1.Value;
                    this._sigDIO_RobotInService1.Changed += new SignalChangedEventHandler(_sigService1Signal_Changed);
                }
                if (this._sigDIO_RobotInService2 != null)
                {
                    this.RobotInService2 = (int)this._sigDIO_RobotInService2.Value;
                    this._sigDIO_RobotInService2.Changed += new SignalChangedEventHandler(_sigService2Signal_Changed);
                }
                if (this._sigDIO_RobotInService3 != null)
                {
                    this.RobotInService3 = (int)this._sigDIO_RobotInService3.Value;
                    this._sigDIO_RobotInService3.Changed += new SignalChangedEventHandler(_sigService3Signal_Changed);
                }
                if (this._giProdCycleIndex != null)
                {
                    // GroupValue replaces the -1 sentinel, which moves UpdateNextCycleData from
                    // the next-index path to the group path from its next call onward.
                    _iGiProdCycleIndex = (int)this._giProdCycleIndex.GroupValue;
                    this._giProdCycleIndex.Changed += new SignalChangedEventHandler(giProdCycleIndex_Changed);
                }
                if (_rdActiveStation != null)
                {
                    _rdActiveStation.ValueChanged += new DataValueChangedEventHandler(_rpdActiveStation_ValueChanged);
                }
                if (_liStations != null)
                {
                    foreach (Station st in this._liStations)
                    {
                        // Stations are activated last, after this task's own handlers.
                        st.Activate();
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "Activate", exc);
            }
        }
        /// <summary>
        /// Removes every handler Activate attached and deactivates the stations. Cached values,
        /// pending flags and the timer subscription made in the constructor all remain, so flags
        /// set before Deactivate can still raise events on a later tick.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Deactivate()
        {
            try
            {
                #region   Stop the dispatcher
                if (_robotTask != null)
                {
                    _robotTask.ProgramPointerChanged -= new PPChangedEventHandler(_robotTask_ProgramPointerChanged);
                    _robotTask.ExecutionStateChanged -= new ExecutionStateChangedEventHandler(_robotTask_ExecutionStateChanged);
                }
                if (_theRemoteCtrl != null)
                {
                    _theRemoteCtrl.Deactivate();
                }
                if (_rdHomeRunActive != null)
                {
                    _rdHomeRunActive.ValueChanged -= new DataValueChangedEventHandler(_rdHomeRunActive_ValueChanged);
                }
                if (_rdCurrentPartData != null)
                {
                    _rdCurrentPartData.ValueChanged -= new DataValueChangedEventHandler(_rdCurrentPartData_ValueChanged);
                }
                if (_rdCurrentCycleIndex != null)
                {
                    _rdCurrentCycleIndex.ValueChanged -= new DataValueChangedEventHandler(_rdCurrentCycleIndex_ValueChanged);
                }
                if (_rdNextCycleIndex != null)
                {
                    _rdNextCycleIndex.ValueChanged -= new DataValueChangedEventHandler(_rdNextCycleIndex_ValueChanged);
                }
                if (_rdLastCycleIndex != null)
                {
                    _rdLastCycleIndex.ValueChanged -= new DataValueChangedEventHandler(_rdLastCycleIndex_ValueChanged);
                }
                if (_rdPreviewNextCycleIndex != null)
                {
                    _rdPreviewNextCycleIndex.ValueChanged -= new DataValueChangedEventHandler(_rdPreviewNextCycleIndex_ValueChanged);
                }
                if (this._rdEndOfCycle != null)
                {
                    this._rdEndOfCycle.ValueChanged -= new DataValueChangedEventHandler(_rdEndOfCycle_ValueChanged);
                }
                if (this._rdCycleTime != null)
                {
                    this._rdCycleTime.ValueChanged -= new DataValueChangedEventHandler(_rdCycleTime_ValueChanged);
                }
                if (this._rdCycleStatus != null)
                {
                    this._rdCycleStatus.ValueChanged -= new DataValueChangedEventHandler(_rdCycleStatus_ValueChanged);
                }
                if (this._rdGhostModeActive != null)
                {
                    this._rdGhostModeActive.ValueChanged -= new DataValueChangedEventHandler(_rdGhostModeActive_ValueChanged);
                }
                if (this._sigDIO_RobotInHome != null)
                {
                    this._sigDIO_RobotInHome.Changed -= new SignalChangedEventHandler(_sigHomeSignal_Changed);
                }
                if (this._sigDIO_RobotInSafe != null)
                {
                    this._sigDIO_RobotInSafe.Changed -= new SignalChangedEventHandler(_sigSafeSignal_Changed);
                }
                if (this._sigDIO_RobotInService1 != null)
                {
                    this._sigDIO_RobotInService1.Changed -= new SignalChangedEventHandler(_sigService1Signal_Changed);
                }
                if (this._sigDIO_RobotInService2 != null)
                {
                    this._sigDIO_RobotInService2.Changed -= new SignalChangedEventHandler(_sigService2Signal_Changed);
                }
                if (this._sigDIO_RobotInService3 != null)
                {
                    this._sigDIO_RobotInService3.Changed -= new SignalChangedEventHandler(_sigService3Signal_Changed);
                }
                if (this._giProdCycleIndex != null)
                {
                    this._giProdCycleIndex.Changed -= new SignalChangedEventHandler(giProdCycleIndex_Changed);
                }
                if (_rdActiveStation != null)
                {
                    _rdActiveStation.ValueChanged -= new DataValueChangedEventHandler(_rpdActiveStation_ValueChanged);
                }
                #endregion
                foreach (Station st in this._liStations)
                {
                    st.Deactivate();
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "Deactivate", exc);
            }
        }
        #endregion
    }
}
