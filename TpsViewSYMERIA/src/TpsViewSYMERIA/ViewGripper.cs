/*
 * Drives a gripper screen for one RAPID task: it lists the task's actuators, parts and grip
 * sequences, keeping only those that fit the current value of the task's tool-code group input. It
 * lets the operator switch the selected actuator's open and close outputs or start the selected
 * sequence as a service routine. Construction, refresh, task switch and tool-code changes all run
 * UpdateGripperPage, which rebuilds the lists and then calls UpdateMenuButtons. Controller and
 * signal events are marshalled to the UI thread before they touch controls. Activate and
 * Deactivate add and remove handlers in pairs, and _bInitialize keeps Activate and the tool-code
 * handler quiet while a page is built.
 */
#define CODE_ANALYSIS
#pragma warning disable 1591

namespace TpsViewSYMERIA
{
    using System;
    using String = System.String;
    using System.Globalization;
    using System.Text;
    using DRAVEVIO.Robotics.Controllers;
    using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
    using DRAVEVIO.Robotics.Controllers.RapidDomain;
    using DRAVEVIO.Robotics.Helper;
    using DRAVEVIO.Robotics.Tps.Taf;
    using DRAVEVIO.Robotics.Tps.Windows.Forms;
    using DRAVEVIO.Robotics.Tps.Resources;
    using System.ComponentModel;

    /// <summary>
    /// Implements ITpsViewActivation, and its Activate and Deactivate are also called from the
    /// public constructor, the task switch and the back menu, so both must tolerate being called at
    /// those points.
    /// </summary>
    internal class ViewGripper : TpsForm, ITpsViewActivation
    {
        #region Windows Forms Designer generated fields
        //-----------------------------------------------------------------------------
        // fields
        //-----------------------------------------------------------------------------
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuOpenSignal;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuCloseSignal;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuRefresh;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuSelectTask;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuBack;
        /// <summary>
        /// Tab index 0 is the actuator page and index 1 the sequence page. UpdateMenuButtons, both
        /// click handlers and UpdateTaskState rely on that order, and tab 1's image shows the task
        /// run state taken from imlRunState.
        /// </summary>
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TabControl tabControl1;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage tabActuator;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage tabSequence;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ListView lsvGripPart;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ListView lsvPartSensors;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ListView lsvGripData;
        private System.Windows.Forms.Panel panCloseState;
        private System.Windows.Forms.Panel panOpenState;
        private System.Windows.Forms.Panel panSignalHeader;
        private System.Windows.Forms.Panel panGripDataSensors;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox grpActuator;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox grpPartCheck;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblVariableName;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblGripperCode;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblVariableNameValue;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblGripperCodeValue;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblSignalHeader;
        private System.Windows.Forms.ImageList imlSensorStatus;
        private System.Windows.Forms.ImageList imlRunState;
        private System.Windows.Forms.ImageList imlValidated;
        private System.ComponentModel.IContainer components;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ListView lsvGripSeqDetails;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ListView lsvGripSeqSelection;
        /// <summary>
        /// lsvGripSeqDetails has exactly these five columns. Column 0 keeps the position, and
        /// columns 1 to 4 are retitled by UpdateSequenceDetails as the view scrolls, so their
        /// designer titles are replaced at run time.
        /// </summary>
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader colPosition;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader colActuator1;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader colActuator2;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader colActuator3;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader colActuator4;
        private System.Windows.Forms.Panel panGripSeqHeader;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.Button btnSeqScrollLeft;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.Button btnSeqScrollRight;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.Button btnSeqScrollBegin;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.Button btnSeqScrollEnd;
        #endregion

        //-----------------------------------------------------------------------------
        // private fields
        //-----------------------------------------------------------------------------
        private object _objLock = new object();
        /// <summary>
        /// _rapKernel and _dravevioCtrl come from GetInstance calls in the constructor, so this view
        /// uses the same instances as the rest of the program; Dispose only drops its references to
        /// them.
        /// </summary>
        private RapidKernel _rapKernel;
        /// <summary>
        /// The task whose gripper data is shown. It is set by the public constructor and by a task
        /// switch, and set to null if a task switch fails.
        /// </summary>
        private RapidTask _rapTask;
        private DravevioController _dravevioCtrl;
        /// <summary>
        /// Four panels stacked in panGripDataSensors, one per sensor slot of the selected actuator.
        /// They are filled in lsvGripData_SelectedIndexChanged and emptied in ClearData.
        /// </summary>
        private GripSignalPanel[] _gspSensors;
        /// <summary>
        /// Output signals of the selected actuator's valve, resolved by name on each actuator
        /// selection. Either may stay null when the valve names no signal for it or the controller
        /// cannot resolve the name.
        /// </summary>
        private DigitalSignal _sigOpenOutput;
        private DigitalSignal _sigCloseOutPut;
        /// <summary>
        /// Group input holding the mounted tool code. It is null when the task configures no
        /// tool-code signal, and every tool-code filter then accepts all entries.
        /// </summary>
        private GroupSignal _sigToolCode;
        /// <summary>
        /// One menu item per RAPID task, created only when there is more than one task. Each item's
        /// Index equals its position in _rapKernel.RapidTasks.
        /// </summary>
        private MenuItem[] _mnuRobotTask;
        /// <summary>
        /// True while the view is being built or switched to another task. It makes
        /// _sigToolCode_Changed ignore events and keeps Activate from adding signal handlers a
        /// second time. It starts true so the constructors can build the page before their first
        /// Activate.
        /// </summary>
        private bool _bInitialize = true;
        /// <summary>
        /// Set when a configured open or close output name could not be resolved to a signal.
        /// DisconnectValveOutputs sets both, so they stay true until an actuator is selected again.
        /// Either flag blocks valve commands and paints its state box red.
        /// </summary>
        private bool _bOpenOutpInvalid;
        private bool _bCloseOutpInvalid;
        /// <summary>
        /// Gripper application grant, read once in the constructor; it cannot change while this
        /// view exists.
        /// </summary>
        private readonly bool _bUasUseGripper;
        /// <summary>
        /// Column scroll offset of the sequence details, kept between 0 and 4 by the scroll buttons
        /// and reset to 0 when a new sequence is selected.
        /// </summary>
        private int _iSeqLeftIndex;
        /// <summary>
        /// Backing field of SelectedGripData; it holds GripData.Empty whenever no actuator is
        /// selected.
        /// </summary>
        private GripData _gripData;

        //-----------------------------------------------------------------------------
        // private properties
        //-----------------------------------------------------------------------------
        /// <summary>
        /// Returns if the menu open button is enabled
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private bool MenuGripDataEnabled
        {
            // Gate for valve commands on the actuator tab, checked in this order: rights, a
            // selected actuator, resolved outputs, then mode Auto or ManualReducedSpeed, motors
            // on, and RAPID not running. GetMenuGripDataStartInfo repeats the same checks in the
            // same order to name the first one that fails, so the two must be changed together.
            // With a null _dravevioCtrl the controller checks are skipped.
            get
            {
                try
                {
                    if (!_bUasUseGripper)
                        return false;
                    if (lsvGripData.SelectedItem == null)
                        return false;
                    if (_bCloseOutpInvalid || _bOpenOutpInvalid)
                        return false;
                    if (_dravevioCtrl != null)
                    {
                        ControllerOperatingMode mode = _dravevioCtrl.CtrlOpMode;
                        if ((mode != ControllerOperatingMode.Auto) && (mode != ControllerOperatingMode.ManualReducedSpeed))
                            return false;
                        if (_dravevioCtrl.CtrlStatus != ControllerState.MotorsOn)
                            return false;
                        if (_dravevioCtrl.CtrlRapidExecStatus == ExecutionStatus.Running)
                            return false;
                    }
                }
                catch (Exception Ex)
                {
                    ExceptionHandler.HandleException(this, "MenuGripDataEnabled.get", Ex);
                    return false;
                }
                return true;
            }
        }


        /// <summary>
        /// Returns the cause why digital output based manipulation menu is not available
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private string GetMenuGripDataStartInfo
        {
            // Returns the message for the first failing check of MenuGripDataEnabled. For an
            // unresolved output the configured signal name is inserted into the text, e.g. a close
            // output named in the valve data but unknown to the controller yields
            // TXT_GRIP_CLOSE_OUTP_UNDEF filled with that name. If every check passes it falls
            // through to the unknown-reason text; callers only ask after MenuGripDataEnabled has
            // returned false.
            get
            {
                try
                {
                    if (!_bUasUseGripper)
                        return GRM.GetString("TXT_GRIP_NO_UAS_RIGHTS");
                    if (lsvGripData.SelectedItem == null)
                        return GRM.GetString("TXT_GRIP_NO_ACT_SELECTED");
                    if (_bCloseOutpInvalid)
                    {
                        string[] args = { SelectedGripData.Valve.OutputClose };
                        return String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_GRIP_CLOSE_OUTP_UNDEF"), args);
                    }
                    if (_bOpenOutpInvalid)
                    {
                        string[] args = { SelectedGripData.Valve.OutputOpen };
                        return String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_GRIP_OPEN_OUTP_UNDEF"), args);
                    }
                    if (_dravevioCtrl != null)
                    {
                        if ((_dravevioCtrl.CtrlOpMode != ControllerOperatingMode.Auto) &&
                            (_dravevioCtrl.CtrlOpMode != ControllerOperatingMode.ManualReducedSpeed))
                            return GRM.GetString("TXT_GRIP_OPMODE_MANUAL_REQ");
                        if (_dravevioCtrl.CtrlStatus != ControllerState.MotorsOn)
                            return GRM.GetString("TXT_GRIP_MOTORS_NOT_ON");
                        if (_dravevioCtrl.CtrlRapidExecStatus == ExecutionStatus.Running)
                            return GRM.GetString("TXT_GRIP_PROGR_IS_RUNNING");
                    }
                }
                catch (Exception Ex)
                {
                    ExceptionHandler.HandleException(this, "GetMenuGripDataStartInfo.get", Ex);
                }
                return GRM.GetString("TXT_GRIP_UNKNOWN_REASON");
            }
        }

        /// <summary>
        /// Returns a string that represents the text for the gribber  open menu item
        /// </summary>
        private string GripDataOpenText
        {
            // Menu text for opening. It is empty when no actuator is selected or neither output
            // exists, which leaves the menu item blank; otherwise it is the valve's own
            // OpenButtonText if set, else the default localized text.
            get
            {
                if (SelectedGripData.Equals(GripData.Empty) || ((_sigCloseOutPut == null) && (_sigOpenOutput == null)))
                    return string.Empty;
                if (!string.IsNullOrEmpty(SelectedGripData.Valve.OpenButtonText))
                    return SelectedGripData.Valve.OpenButtonText;
                return GRM.GetString("TXT_MENU_OPEN_GRIPPER");
            }
        }

        /// <summary>
        /// Returns a string that represents the text for the gribber  close menu item
        /// </summary>
        private string GripDataCloseText
        {
            // Same rule as GripDataOpenText, using the valve's CloseButtonText for the close item.
            get
            {
                if (SelectedGripData.Equals(GripData.Empty) || ((_sigCloseOutPut == null) && (_sigOpenOutput == null)))
                    return string.Empty;
                if (!string.IsNullOrEmpty(SelectedGripData.Valve.CloseButtonText))
                    return SelectedGripData.Valve.CloseButtonText;
                return GRM.GetString("TXT_MENU_CLOSE_GRIPPER");
            }
        }

        /// <summary>
        /// Returns the selected grip data
        /// </summary>
        private GripData SelectedGripData
        {
            get { return _gripData; }
            set { _gripData = value; }
        }

        /// <summary>
        /// Gets the grip data close value
        /// </summary>
        /// <returns>an int that represents the close value</returns>
        private int GripDataCloseValue{
            // Current close output read as an int, or 0 when no close signal is resolved;
            // UpdateValveState lights the box only when this equals 1.
            get
            {
                if (_sigCloseOutPut != null)
                    return (int)_sigCloseOutPut.Value;
                return 0;
            }
        }

        /// <summary>
        /// Gets the grip data open value
        /// </summary>
        /// <returns>an int that represents the open value</returns>
        private int GripDataOpenValue
        {
            // Current open output read as an int, or 0 when no open signal is resolved; used the
            // same way as GripDataCloseValue.
            get
            {
                if (_sigOpenOutput != null)
                    return (int)_sigOpenOutput.Value;
                return 0;
            }
        }

        /// <summary>
        /// Close the valve
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        private void GripDataCloseValve()
        {
            // Resets the open output first, so closing never leaves the open output set. When both
            // outputs exist and close is already high, close is reset, so a repeated close command
            // toggles it off. Otherwise a positive PulseLenClose pulses the output and a zero or
            // negative length sets it steadily. With only a close output the toggle branch is
            // skipped, so every command pulses or sets. Failures are rethrown wrapped with the
            // actuator's variable path.
            try
            {
                if (_sigOpenOutput != null)
                {
                    _sigOpenOutput.Reset();
                }
                if (_sigCloseOutPut != null)
                {
                    if ((_sigOpenOutput != null) && (_sigCloseOutPut.Value > 0))
                    {
                        _sigCloseOutPut.Reset();
                    }
                    else if (SelectedGripData.Valve.PulseLenClose > 0)
                    {
                        // The pulse length is PulseLenClose multiplied by 1000 and rounded by
                        // Convert.ToInt32, e.g. 0.25 gives Pulse(250).
                        _sigCloseOutPut.Pulse(Convert.ToInt32(SelectedGripData.Valve.PulseLenClose*1000));
                    }
                    else
                    {
                        _sigCloseOutPut.Set();
                    }
                }
            }
            catch (Exception Ex)
            {
                object[] args = { SelectedGripData.VariablePath };
                throw new Exception(String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ERR_OPEN_GRP_ACTUATOR"), args), Ex);
            }
        }

        /// <summary>
        /// Open the valve
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        private void GripDataOpenValve()
        {
            // Mirror of GripDataCloseValve: the close output is reset first, an open output
            // already high is reset when a close output exists, otherwise it is pulsed or set.
            try
            {
                if (_sigCloseOutPut != null)
                {
                    _sigCloseOutPut.Reset();
                }
                if (_sigOpenOutput != null)
                {
                    if ((_sigCloseOutPut != null) && (_sigOpenOutput.Value > 0))
                    {
                        _sigOpenOutput.Reset();
                    }
                    else if (SelectedGripData.Valve.PulseLenOpen > 0)
                    {
                        // Same conversion as for closing, e.g. PulseLenOpen 0.5 gives Pulse(500).
                        _sigOpenOutput.Pulse(Convert.ToInt32(SelectedGripData.Valve.PulseLenOpen * 1000));
                    }
                    else
                    {
                        _sigOpenOutput.Set();
                    }
                }
            }
            catch (Exception Ex)
            {
                object[] args = { SelectedGripData.VariablePath };
                throw new Exception(String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ERR_OPEN_GRP_ACTUATOR"), args), Ex);
            }
        }

        /// <summary>
        /// Returns if the menu gripper sequence button is enabled
        /// </summary>
        private bool MenuGripSeqEnabled
        {
            // Gate for starting a sequence: rights, a selected sequence, mode Auto or
            // ManualReducedSpeed, motors on, RAPID fully Stopped, a program pointer set (task not
            // NoProgramPointer) and no service routine already running in the task. A null controller or
            // task skips the checks that depend on it.
            get
            {
                if (!_bUasUseGripper)
                    return false;
                if (lsvGripSeqSelection.Items.Count == 0)
                    return false;
                if (lsvGripSeqSelection.SelectedItem == null)
                    return false;
                if (_dravevioCtrl != null)
                {
                    if ((_dravevioCtrl.CtrlOpMode != ControllerOperatingMode.Auto) && (_dravevioCtrl.CtrlOpMode != ControllerOperatingMode.ManualReducedSpeed))
                        return false;
                    if (_dravevioCtrl.CtrlStatus != ControllerState.MotorsOn)
                        return false;
                    if (_dravevioCtrl.CtrlRapidExecStatus != ExecutionStatus.Stopped)
                        return false;
                }
                if (_rapTask != null)
                {
                    if (_rapTask.TaskExecutionState == ExecutionState.NoProgramPointer)
                        return false;
                    if (_rapTask.TaskExecutionType == ExecutionType.Forward)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Returns the cause why sequence menu is not available
        /// </summary>
        private string GetMenuGripSeqStartInfo
        {
            // Reason text for a refusal by MenuGripSeqEnabled. The order differs slightly from
            // that gate: the selection is tested before rights, and RAPID state is rejected here
            // only when Running.
            get
            {
                if ((lsvGripSeqSelection.SelectedItem == null) || (lsvGripSeqSelection.Items.Count == 0))
                    return GRM.GetString("TXT_GRIP_NO_SEQ_SELECTED");
                if (!_bUasUseGripper)
                    return GRM.GetString("TXT_GRIP_NO_UAS_RIGHTS");
                if (_dravevioCtrl != null)
                {
                    if ((_dravevioCtrl.CtrlOpMode != ControllerOperatingMode.Auto) && (_dravevioCtrl.CtrlOpMode != ControllerOperatingMode.ManualReducedSpeed))
                        return GRM.GetString("TXT_GRIP_OPMODE_MANUAL_REQ");
                    if (_dravevioCtrl.CtrlStatus != ControllerState.MotorsOn)
                        return GRM.GetString("TXT_GRIP_MOTORS_NOT_ON");
                    if (_dravevioCtrl.CtrlRapidExecStatus == ExecutionStatus.Running)
                        return GRM.GetString("TXT_GRIP_PROGR_IS_RUNNING");
                }
                if (_rapTask != null)
                {
                    if (_rapTask.TaskExecutionState == ExecutionState.NoProgramPointer)
                        return GRM.GetString("TXT_GRIP_NO_PP_SET");
                    if (_rapTask.TaskExecutionType == ExecutionType.Forward)
                        return GRM.GetString("TXT_SERVICEROUTINE_IS_RUNNING");
                }
                return GRM.GetString("TXT_GRIP_UNKNOWN_REASON");
            }
        }

        //-----------------------------------------------------------------------------
        // public methods
        //-----------------------------------------------------------------------------
        /// <summary>
        /// Creates the gripper view
        /// </summary>
        private ViewGripper()
        {
            // Builds controls and localized texts, fetches the shared kernel and controller, wires
            // the menu handlers and creates the four sensor panels. The info message shown first
            // is cleared by the public constructor's finally block, since this constructor only
            // runs through it.
            try
            {
                // show wait message
                MessageHandling.ShowInfoMsg(GRM.GetString("TXT_INFO_GRIPPER"));

                // create window items
                InitializeComponent();

                // fill in texts
                InitializeText();

                // prepare other members
                _rapKernel = RapidKernel.GetInstance();
                _dravevioCtrl = DravevioController.GetInstance();
                _iSeqLeftIndex = 0;

                // assign event handlers
                mnuOpenSignal.Click += mnuOpenSignal_Click;
                mnuCloseSignal.Click += mnuCloseSignal_Click;
                mnuRefresh.Click += mnuRefresh_Click;
                mnuBack.Click += mnuBack_Click;

                // Starts with no actuator, so the text properties and valve checks see
                // GripData.Empty before any list is filled.
                SelectedGripData = GripData.Empty;

                // prepare signal panels
                _gspSensors = new GripSignalPanel[4];
                // The panels sit 33 px apart from y = 3, so the four slots are at y = 3, 36, 69
                // and 102, each 30 px tall, inside the 161 px high panGripDataSensors.
                for (int i = 0; i < 4; i++)
                {
                    _gspSensors[i] = new GripSignalPanel
                                         {
                                             Location = new System.Drawing.Point(1, (i*33) + 3),
                                             Size = new System.Drawing.Size(142, 30)
                                         };
                    _gspSensors[i].BringToFront();
                    panGripDataSensors.Controls.Add(_gspSensors[i]);
                }

                // Rights are read once here; the readonly result gates valve and sequence commands
                // for the view's whole lifetime.
                _bUasUseGripper = UserAuthorization.CheckApplicationGrant(ApplicationGrant.Gripper);
                CreateTaskSelectMenu();
            }
            catch (Exception Ex)
            {
                // The exception is passed to ExceptionHandler.ReThrowException and then rethrown,
                // so a failed construction does not return a view.
                ExceptionHandler.ReThrowException(this, "ViewGripper", Ex);
                throw;
            }
        }

        /// <summary>
        /// Creates the gripper view for the given task
        /// </summary>
        public ViewGripper(RapidTask task)
            : this()
        {
            // this() has already run, so controls, panels and rights exist before the task is set.
            // The tool-code signal must be resolved before UpdateGripperPage filters the lists by
            // it. Activate runs while _bInitialize is still true, so it adds only controller
            // handlers; the signal handlers were already attached by AssignToolCodeSignal and the
            // actuator selection.
            try
            {
                _rapTask = task;
                AssignToolCodeSignal();

                UpdateGripperPage();
                UpdateTaskSelectMenu();

                Activate();

                _bInitialize = false;
            }
            catch (Exception Ex)
            {
                ExceptionHandler.ReThrowException(this, "ViewGripper", Ex);
                throw;
            }
            finally
            {
                // Clears the wait message from the private constructor whether or not construction
                // succeeded.
                MessageHandling.ClearInfoMsg();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void Dispose(bool disposing)
        {
            // Guarded by IsDisposed so a second call does nothing. ClearData runs first, releasing
            // the valve outputs and disposing list items while the controls still exist; then the
            // task menu items, sensor panels and remaining signals are disposed and all references
            // dropped. Errors in that cleanup are reported but do not stop components and the base
            // form from being disposed.
            if (!this.IsDisposed)
            {
                try
                {
                    if (disposing)
                    {                        
                        {
                            try
                            {
                                ClearData();
                                if (_mnuRobotTask != null)
                                {
                                    for (int i = 0; i < _mnuRobotTask.Length; i++)
                                    {
                                        _mnuRobotTask[i].Dispose();
                                        _mnuRobotTask[i] = null;
                                    }
                                    _mnuRobotTask = null;
                                }
                                if (_gspSensors != null)
                                {
                                    for (int i = 0; i < _gspSensors.Length; i++)
                                    {
                                        _gspSensors[i].Dispose();
                                        _gspSensors[i] = null;
                                    }
                                    _gspSensors = null;
                                }
                                if (_sigToolCode != null)
                                {
                                    _sigToolCode.Dispose();
                                }
                                _sigToolCode = null;
                                if (_sigCloseOutPut != null)
                                {
                                    _sigCloseOutPut.Dispose();
                                }
                                _sigCloseOutPut = null;
                                if (_sigOpenOutput != null)
                                {
                                    _sigOpenOutput.Dispose();
                                }
                                _sigOpenOutput = null;



                                _dravevioCtrl = null;
                                _rapTask = null;
                                _rapKernel = null;
                                _objLock = null;
                            }
                            catch (Exception Ex)
                            {
                                ExceptionHandler.HandleException(this, "Dispose", Ex);
                            }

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

        /// <summary>
        /// Registers the gripper tool code signal
        /// </summary>       
        private void AssignToolCodeSignal()
        {
            try
            {
                // Detaches and disposes any previous tool-code signal first, so a task switch
                // leaves no handler on the old task's signal. An empty GiToolCode name leaves
                // _sigToolCode null, which turns tool-code filtering off; a signal that is not a
                // GroupSignal fails the cast and the exception is rethrown.
                if (_sigToolCode != null)
                {
                    _sigToolCode.Changed -= _sigToolCode_Changed;
                    _sigToolCode.Dispose();
                    _sigToolCode = null;
                }
                if (!string.IsNullOrEmpty(_rapTask.ConfigProgramSelect.GiToolCode))
                {
                    _sigToolCode = (GroupSignal)_dravevioCtrl.GetSignal(_rapTask.ConfigProgramSelect.GiToolCode);
                    if (_sigToolCode != null)
                    {
                        _sigToolCode.Changed += _sigToolCode_Changed;
                        // Shows the current code at once; UpdateGripper later rewrites this label
                        // and sets its visibility.
                        lblGripperCodeValue.Text =
                            _sigToolCode.GroupValue.ToString(CultureInfo.InvariantCulture);
                    }
                }
            }
            catch (Exception Ex)
            {
                ExceptionHandler.ReThrowException(this, "AssignToolCodeSignal", Ex);
                throw;
            }
        }

        /// <summary>
        /// Creates the task selection menu items
        /// </summary>
        private void CreateTaskSelectMenu()
        {
            try
            {
                // With zero or one task the Task menu text is blanked and no items are created,
                // leaving _mnuRobotTask null.
                if (_rapKernel.RapidTaskCount <= 1)
                {
                    mnuSelectTask.Text = string.Empty;
                    return;
                }

                _mnuRobotTask = new MenuItem[_rapKernel.RapidTaskCount];
                for (int i = 0; i < _mnuRobotTask.Length; i++)
                {
                    // Index = i ties each item to RapidTasks[i], and mnuSelectTask_Click reads
                    // that Index back to pick the task; the Text is only the robot name shown to
                    // the operator.
                    _mnuRobotTask[i] = new MenuItem
                                           {
                                               Checked = false,
                                               DockToRight = false,
                                               Enabled = true,
                                               Image = null,
                                               ImageSelected = null,
                                               Index = i,
                                               Pressed = false,
                                               Width = 128,
                                               Text = _rapKernel.RapidTasks[i].RobotName
                                           };
                    _mnuRobotTask[i].Click += mnuSelectTask_Click;
                    mnuSelectTask.MenuItems.Add(_mnuRobotTask[i]);
                }
            }
            catch (Exception Ex)
            {
                ExceptionHandler.ReThrowException(this, "CreateTaskSelectMenu", Ex);
                throw;
            }
        }

        /// <summary>
        /// Updates the task selection menu items
        /// </summary>
        private void UpdateTaskSelectMenu()
        {
            try
            {
                if (_rapTask != null)
                {
                    // The Task menu holds exactly the items created in CreateTaskSelectMenu, so
                    // its count matches _mnuRobotTask; with a single task both are empty and the
                    // loop does not run. The item whose text equals the current robot name is
                    // disabled so the shown task cannot be chosen again.
                    for (int i = 0; i < mnuSelectTask.MenuItems.Count; i++)
                    {
                        _mnuRobotTask[i].Enabled = (_mnuRobotTask[i].Text != _rapTask.RobotName);
                    }
                }
            }
            catch (Exception Ex)
            {
                ExceptionHandler.ReThrowException(this, "UpdateTaskSelectMenu", Ex);
                throw;
            }
        }

        /// <summary>
        /// Updates the gripper page
        /// </summary>
        private void UpdateGripperPage()
        {
            //update the values
            SuspendLayout();
            // Rebuilds the lists, repaints the valve boxes and sets the title from TXT_GRIP_TITLE
            // with the robot name, all inside SuspendLayout. With no task it returns early, yet
            // the finally block still resumes layout and refreshes the menu, so every call ends
            // with an up-to-date menu.
            try
            {
                if (_rapTask == null)
                    return;

                UpdateGripper();
                UpdateValveState();
                this.Text = string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_GRIP_TITLE"),
                                          _rapTask.RobotName);
            }
            catch (Exception Ex)
            {
                ExceptionHandler.ReThrowException(this, "UpdateGripperPage", Ex);
                throw;
            }
            finally
            {
                ResumeLayout();
                UpdateMenuButtons();
            }
        }

        /// <summary>
        /// Updates the gripper
        /// </summary>
        private void UpdateGripper()
        {
            try
            {
                // The selected texts are saved before ClearData empties the lists, so the same
                // actuator, part and sequence can be selected again by text after the rebuild.
                string sActName = (lsvGripData.SelectedItem != null) ? lsvGripData.SelectedItem.Text : string.Empty;
                string sPartName = (lsvGripPart.SelectedItem != null) ? lsvGripPart.SelectedItem.Text : string.Empty;
                string sSequenceName = (lsvGripSeqSelection.SelectedItem != null)
                                           ? lsvGripSeqSelection.SelectedItem.Text
                                           : string.Empty;

                ClearData();

                lblGripperCodeValue.Text = string.Empty;
                // uiToolCode stays 0 without a tool-code signal, but it is then never compared,
                // because each filter below accepts everything when _sigToolCode is null.
                uint uiToolCode = 0;
                if (_sigToolCode == null)
                {
                    lblGripperCode.Visible = false;
                    lblGripperCodeValue.Visible = false;
                }
                else
                {
                    uiToolCode = _sigToolCode.GroupValue;
                    lblGripperCode.Visible = true;
                    lblGripperCodeValue.Visible = true;
                    lblGripperCodeValue.Text = uiToolCode.ToString(CultureInfo.InvariantCulture);
                }

                //actuators
                for (int i = 0; i < _rapTask.GripperData.Count; i++)
                {
                    GripData data = _rapTask.GripperData[i];
                    // Keeps an actuator when there is no tool-code signal, when its ToolCode is
                    // negative, which is treated as matching every code, or when it equals the
                    // current code. E.g. with code 3, actuators with ToolCode 3 or -1 are listed
                    // and one with ToolCode 5 is hidden.
                    if ((_sigToolCode == null) || (data.ToolCode < 0) || (data.ToolCode == uiToolCode))
                    {
                        // The shown text is the Label, or the RAPID variable name when the label
                        // is empty; the GripData itself rides in Tag for the selection handler.
                        ListViewItem item = new ListViewItem(string.IsNullOrEmpty(data.Label) ? data.VariablePath.VariableName : data.Label);
                        // Image 0 of imlValidated marks actuators that are not validated;
                        // validated ones get no image.
                        if (!data.IsValidated)
                            item.ImageIndex = 0; //imlValidated
                        item.Tag = data;
                        lsvGripData.Items.Add(item);
                    }
                }

                // Sorting happens before the saved text is looked up, so the index found is the
                // final one. If the saved name is gone after the rebuild nothing is selected; the
                // first item is chosen only when nothing was selected before.
                lsvGripData.Sort();

                if (!string.IsNullOrEmpty(sActName))
                {
                    for (int i = 0; i < lsvGripData.Items.Count; i++)
                    {
                        if (lsvGripData.Items[i].Text != sActName) continue;
                        lsvGripData.SelectedIndex = i;
                        break;
                    }
                }
                else
                {
                    if (lsvGripData.Items.Count > 0)
                        lsvGripData.SelectedIndex = 0;
                }

                //parts
                for (int i = 0; i < _rapTask.GripperPart.Count; i++)
                {
                    GripPart part = _rapTask.GripperPart[i];
                    // Parts use the same tool-code filter as actuators, and the GripPart rides in
                    // Tag for lsvGripPart_SelectedIndexChanged.
                    if ((_sigToolCode == null) || (part.ToolCode < 0) || (part.ToolCode == uiToolCode))
                    {
                        ListViewItem item = new ListViewItem(string.IsNullOrEmpty(part.Label) ? part.VariablePath.VariableName : part.Label);
                        item.Tag = part;
                        lsvGripPart.Items.Add(item);
                    }
                }

                lsvGripPart.Sort();

                if (!string.IsNullOrEmpty(sPartName))
                {
                    for (int i = 0; i < lsvGripPart.Items.Count; i++)
                    {
                        if (lsvGripPart.Items[i].Text != sPartName) continue;
                        lsvGripPart.SelectedIndex = i;
                        break;
                    }
                }
                else
                {
                    if (lsvGripPart.Items.Count > 0)
                        lsvGripPart.SelectedIndex = 0;
                }

                //sequences
                for (int i = 0; i < _rapTask.GripperSequences.Count; i++)
                {
                    GripSequenceList seqlist = _rapTask.GripperSequences[i];
                    // Sequences carry no tool code of their own here; SeqGripperCodeOk judges them
                    // by the actuators their steps use. The list shows the variable name only.
                    if (SeqGripperCodeOk(seqlist))
                    {
                        ListViewItem item = new ListViewItem(seqlist.VariablePath.VariableName);
                        item.Tag = seqlist;
                        lsvGripSeqSelection.Items.Add(item);
                    }
                }

                // Same sort-then-restore rule as for actuators and parts.
                lsvGripSeqSelection.Sort();

                if (!string.IsNullOrEmpty(sSequenceName))
                {
                    for (int i = 0; i < lsvGripSeqSelection.Items.Count; i++)
                    {
                        if (lsvGripSeqSelection.Items[i].Text != sSequenceName) continue;
                        lsvGripSeqSelection.SelectedIndex = i;
                        break;
                    }
                }
                else
                {
                    if (lsvGripSeqSelection.Items.Count > 0)
                        lsvGripSeqSelection.SelectedIndex = 0;
                }
            }
            catch (Exception Ex)
            {
                ExceptionHandler.ReThrowException(this, "UpdateGripper", Ex);
                throw;
            }
        }

        /// <summary>
        /// Decides whether a sequence list fits the current tool code. Without a tool-code signal
        /// every sequence passes. Otherwise each non-empty actuator name in every step must match a
        /// GripData of the task, else an error is shown and false returned. A matched actuator with
        /// a negative ToolCode or with the current code passes; any other code rejects the whole
        /// sequence. The result is true only if at least one actuator was matched, so a sequence
        /// naming none is hidden.
        /// </summary>
        private bool SeqGripperCodeOk(GripSequenceList seqlist)
        {
            bool valid = false;
            try
            {
                // -9999 marks that no matching code has been recorded yet; codes compared against
                // it here are never negative.
                int toolCode = -9999;
                if (_sigToolCode == null)
                    return true;

                uint uiToolCode = _sigToolCode.GroupValue;
                for (int gr = 0; gr < seqlist.Sequences.Count; gr++)
                {
                    GripSequence seq = seqlist.Sequences[gr];
                    foreach (string variableName in seq.GetActuators())
                    {
                        if (!string.IsNullOrEmpty(variableName))
                        {
                            int index = GetGripDataIndex(variableName);
                            if (index > -1)
                            {
                                valid = true;
                                GripData gripData = _rapTask.GripperData[index];
                                if (gripData.ToolCode < 0)
                                    continue;
                                gripData = _rapTask.GripperData[index];
                                int code = gripData.ToolCode;
                                // Example with current code 2: steps using A (ToolCode -1) and B
                                // (ToolCode 2) give true. Adding C (ToolCode 5) returns false at
                                // C, and the tool-code message is shown there only because B had
                                // already recorded code 2; had C come before B it would be
                                // rejected without a message.
                                if ((code >= 0) && (code == uiToolCode))
                                {
                                    if (toolCode == -9999)
                                        toolCode = code;
                                    if (toolCode == code)
                                        continue;
                                    ErrLog.ShowErrorMessage(this, ErrorCategory.Parameter, "GripperView.SeqGripperCodeOK", String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_GRIP_ERR_TOOLCODE"), variableName, seqlist.VariablePath, uiToolCode));
                                    return false;
                                }
                                if (toolCode != -9999)
                                    ErrLog.ShowErrorMessage(this, ErrorCategory.Parameter, "GripperView.SeqGripperCodeOK", String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_GRIP_ERR_TOOLCODE"), variableName, seqlist.VariablePath, _sigToolCode.GroupValue));
                                return false;
                            }
                            else
                            {
                                // An actuator name that matches no GripData of the task is
                                // reported with the sequence path before the sequence is rejected.
                                ErrLog.ShowErrorMessage(this, ErrorCategory.Parameter, "GripperView.SeqGripperCodeOK", String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_GRIP_ERR_GRPDATA_IN_SEQ"), variableName, seqlist.VariablePath));
                                return false;
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                ExceptionHandler.ReThrowException(this, "SeqGripperCodeOk", Ex);
                throw;
            }
            return valid;
        }

        /// <summary>
        /// Linear search of the task's GripperData by variable name, ignoring case with ordinal
        /// comparison. It returns the first hit or -1, and callers use the index directly into
        /// _rapTask.GripperData.
        /// </summary>
        private int GetGripDataIndex(string variableName)
        {
            try
            {
                for (int i = 0; i < _rapTask.GripperData.Count; i++)
                {
                    if (_rapTask.GripperData[i].VariablePath.VariableName.Equals(variableName,StringComparison.OrdinalIgnoreCase))
                    {
                        return i;
                    }
                }
            }
            catch (Exception Ex)
            {
                ExceptionHandler.ReThrowException(this, "GetGripDataIndex", Ex);
                throw;
            }
            return -1;
        }

        /// <summary>
        /// Enables or disables menu buttons
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void UpdateMenuButtons()
        {
            // Rewrites the two left menu items for the current tab. On the actuator tab they are
            // enabled in every mode except Init, even when MenuGripDataEnabled would refuse; the
            // click handlers check the gate and show the reason. Errors are reported and
            // swallowed, because this runs from finally blocks and from controller event handlers.
            try
            {
                // synchronize access between UI thread and RSC event thread to
                // the _dravevioCtrl object
                lock (_objLock)
                {
                    // Leaving the sequence tab clears its state icon, which only
                    // UpdateSequenceMenuBar keeps current while that tab is shown.
                    if (tabControl1.SelectedIndex == 0)
                    {
                        // remove execution type display results
                        tabControl1.TabPages[1].ImageIndex = -1;

                        // show display state rectangles
                        panCloseState.Visible = !(_sigCloseOutPut == null);
                        // The state boxes appear only for outputs that were resolved; an actuator
                        // with a single output shows a single box.
                        panOpenState.Visible = !(_sigOpenOutput == null);

                        if (_dravevioCtrl.CtrlOpMode == ControllerOperatingMode.Init)
                        {
                            mnuOpenSignal.Text = GripDataOpenText;
                            mnuCloseSignal.Text = GripDataCloseText;
                            mnuOpenSignal.Enabled = false;
                            mnuCloseSignal.Enabled = false;
                        }
                        else
                        {
                            //update open menu
                            mnuOpenSignal.Text = GripDataOpenText;
                            mnuCloseSignal.Text = GripDataCloseText;
                            mnuOpenSignal.Enabled = true;
                            mnuCloseSignal.Enabled = true;
                        }
                    }
                    else
                    {
                        // hide display state rectangles
                        panCloseState.Visible = false;
                        panOpenState.Visible = false;
                        // UpdateSequenceMenuBar takes the same lock again; a thread that already
                        // holds a C# lock can enter it again, so this nesting does not block.
                        UpdateSequenceMenuBar();
                    }
                }
            }
            catch (Exception Ex)
            {
                ExceptionHandler.HandleException(this, "UpdateMenuButtons", Ex);
            }
        }

        /// <summary>
        /// Updates the sequence menu bar
        /// </summary>
        private void UpdateSequenceMenuBar()
        {
            try
            {
                // Maps controller and task state to the two items and the tab icon. RAPID Stopped
                // with no program pointer offers PP to main on the right item (Blocked icon);
                // Stopped with a service routine offers Cancel (Pause icon); otherwise Stopped
                // offers Run sequence (Stopped icon). Running a service routine shows Running, and
                // any other run state Blocked, both with the left item disabled. The left item is
                // first disabled in Init mode and the Stopped cases leave that setting as it is.
                lock (_objLock)
                {
                    mnuOpenSignal.Text = GRM.GetString("TXT_MENU_RUN_SEQUENCE");
                    mnuCloseSignal.Text = string.Empty;
                    mnuCloseSignal.Enabled = false;

                    if ((_dravevioCtrl == null) || (_rapTask == null))
                        return;

                    mnuOpenSignal.Enabled = (!(_dravevioCtrl.CtrlOpMode == ControllerOperatingMode.Init));
                    if (_bUasUseGripper)
                    {
                        if (_dravevioCtrl.CtrlRapidExecStatus == ExecutionStatus.Stopped)
                        {
                            if (_rapTask.TaskExecutionState == ExecutionState.NoProgramPointer)
                            {
                                mnuCloseSignal.Text = GRM.GetString("TXT_MENU_PPTOMAIN");
                                mnuCloseSignal.Enabled = true;
                                UpdateTaskState(TaskState.Blocked);
                            }
                            else if (_rapTask.TaskExecutionType == ExecutionType.Forward)
                            {
                                mnuOpenSignal.Text = GRM.GetString("TXT_MENU_CANCEL_ROUTINE");
                                UpdateTaskState(TaskState.Pause);
                            }
                            else
                            {
                                mnuOpenSignal.Text = GRM.GetString("TXT_MENU_RUN_SEQUENCE");
                                UpdateTaskState(TaskState.Stopped);
                            }
                        }
                        else if (_rapTask.TaskExecutionType == ExecutionType.Forward)
                        {
                            UpdateTaskState(TaskState.Running);
                            mnuOpenSignal.Enabled = false;
                        }
                        else
                        {
                            UpdateTaskState(TaskState.Blocked);
                            mnuOpenSignal.Enabled = false;
                        }
                    }
                    else
                    {
                        // Without gripper rights the left item becomes an enabled info button.
                        // When no service routine runs, a click ends at the MenuGripSeqEnabled
                        // check in mnuOpenSignal_Click, which fails on rights and shows the
                        // reason.
                        mnuOpenSignal.Text = GRM.GetString("TXT_MENU_INFO");
                        mnuCloseSignal.Text = string.Empty;
                        mnuOpenSignal.Enabled = true;
                        mnuCloseSignal.Enabled = false;
                    }
                }
            }
            catch (Exception Ex)
            {
                ExceptionHandler.ReThrowException(this, "UpdateSequenceMenuBar", Ex);
                throw;
            }
        }

        /// <summary>
        /// Updates the task state indicator
        /// </summary>
        /// <param name="state">the new status</param>
        private void UpdateTaskState(TaskState state)
        {
            // Picks the imlRunState image shown on the sequence tab: Stopped 0, Running 1, Blocked
            // 2, Pause 3, and -1 (no image) for None or any other value. The indices follow the
            // order in which InitializeComponent adds the four images.
            try
            {
                switch (state)
                {
                    case TaskState.None:
                        tabControl1.TabPages[1].ImageIndex = -1;
                        break;
                    case TaskState.Stopped:
                        tabControl1.TabPages[1].ImageIndex = 0;
                        break;
                    case TaskState.Running:
                        tabControl1.TabPages[1].ImageIndex = 1;
                        break;
                    case TaskState.Blocked:
                        tabControl1.TabPages[1].ImageIndex = 2;
                        break;
                    case TaskState.Pause:
                        tabControl1.TabPages[1].ImageIndex = 3;
                        break;
                    default:
                        tabControl1.TabPages[1].ImageIndex = -1;
                        break;
                }
            }
            catch (Exception Ex)
            {
                ExceptionHandler.ReThrowException(this, "UpdateTaskState", Ex);
                throw;
            }
        }

        /// <summary>
        /// Updates the gribber status
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void UpdateValveState()
        {
            // update open signal
            try
            {
                // Each box is red when its output name could not be resolved, lime when the output
                // reads 1, and the plain control colour when there is no signal or it reads
                // anything else. Each signal has its own try block, so a failed read on one falls
                // back to the control colour without skipping the other.
                if (_bOpenOutpInvalid)
                {
                    panOpenState.BackColor = System.Drawing.Color.Red;
                }
                else
                {
                    if (_sigOpenOutput == null)
                        panOpenState.BackColor = System.Drawing.SystemColors.Control;
                    else
                        panOpenState.BackColor = ((GripDataOpenValue == 1) ? System.Drawing.Color.Lime : System.Drawing.SystemColors.Control);
                }
            }
            catch
            {
                panOpenState.BackColor = System.Drawing.SystemColors.Control;
            }

            // update close signal
            try
            {
                if (_bCloseOutpInvalid)
                {
                    panCloseState.BackColor = System.Drawing.Color.Red;
                }
                else
                {
                    if (_sigCloseOutPut == null)
                        panCloseState.BackColor = System.Drawing.SystemColors.Control;
                    else
                        panCloseState.BackColor = ((GripDataCloseValue == 1) ? System.Drawing.Color.Lime : System.Drawing.SystemColors.Control);
                }
            }
            catch
            {
                panCloseState.BackColor = System.Drawing.SystemColors.Control;
            }
        }

        /// <summary>
        /// Disconnects the valve digital output signals
        /// </summary>
        private void DisconnectValveOutputs()
        {
            try
            {
                // Removes each Changed handler before disposing the output, so the disposed signal
                // no longer calls UpdateValveState. Both outputs are then marked invalid, which
                // keeps valve commands blocked until lsvGripData_SelectedIndexChanged clears the
                // flags for a newly selected actuator.
                if (_sigCloseOutPut != null)
                {
                    _sigCloseOutPut.Changed -= _sigCloseOutPut_Changed;
                    _sigCloseOutPut.Dispose();
                    _sigCloseOutPut = null;
                }
                if (_sigOpenOutput != null)
                {
                    _sigOpenOutput.Changed -= _sigOpenOutput_Changed;
                    _sigOpenOutput.Dispose();
                    _sigOpenOutput = null;
                }
                _bOpenOutpInvalid = true;
                _bCloseOutpInvalid = true;
            }
            catch (Exception Ex)
            {
                ExceptionHandler.ReThrowException(this, "DisconnectValveOutputs", Ex);
                throw;
            }
        }

        /// <summary>
        /// Clears all data in the form
        /// </summary>
        private void ClearData()
        {
            try
            {
                // Resets the selected actuator and releases its outputs first, then empties the
                // sensor panels, the three lists and the sequence details, dropping each item's
                // Tag before disposing it. Part sensor items go through ClearPartSensorListView.
                lblVariableNameValue.Text = string.Empty;
                SelectedGripData = GripData.Empty;
                DisconnectValveOutputs();

                foreach (GripSignalPanel gsp in _gspSensors)
                    gsp.ClearSignals();

                for (int i = 0; i < lsvGripData.Items.Count; i++)
                {
                    lsvGripData.Items[i].Tag = null;
                    lsvGripData.Items[i].Dispose();
                    lsvGripData.Items[i] = null;
                }
                lsvGripData.Items.Clear();
                lsvGripData.SelectedIndex = -1;
                ClearPartSensorListView();

                for (int i = 0; i < lsvGripPart.Items.Count; i++)
                {
                    lsvGripPart.Items[i].Tag = null;
                    lsvGripPart.Items[i].Dispose();
                    lsvGripPart.Items[i] = null;
                }
                lsvGripPart.Items.Clear();
                lsvGripPart.SelectedIndex = -1;

                lsvGripSeqDetails.Items.Clear();
                for (int i = 0; i < lsvGripSeqSelection.Items.Count; i++)
                {
                    lsvGripSeqSelection.Items[i].Tag = null;
                    lsvGripSeqSelection.Items[i].Dispose();
                    lsvGripSeqSelection.Items[i] = null;
                }
                lsvGripSeqSelection.Items.Clear();

                // Both invalid flags were just set by DisconnectValveOutputs, so this repaints
                // both boxes red until an actuator is selected again.
                UpdateValveState();

                lsvGripData.Invalidate();
                lsvGripPart.Invalidate();
                lsvPartSensors.Invalidate();
                lsvGripSeqSelection.Invalidate();
                lsvGripSeqDetails.Invalidate();
            }
            catch (Exception Ex)
            {
                ExceptionHandler.ReThrowException(this, "ClearData", Ex);
                throw;
            }
        }

        private void ClearPartSensorListView()
        {
            try
            {
                // Disposes each item before clearing the list. The foreach cast expects every item
                // to be a SignalListViewItem, which holds because only
                // lsvGripPart_SelectedIndexChanged adds items to lsvPartSensors.
                foreach (SignalListViewItem itemX in lsvPartSensors.Items)
                {
                    if (itemX != null)
                        itemX.Dispose();
                }
                lsvPartSensors.Items.Clear();
            }
            catch (Exception Ex)
            {
                ExceptionHandler.ReThrowException(this, "ClearPartSensorListView", Ex);
                throw;
            }
        }

        /// <summary>
        /// Runs the currently selected sequece service routine
        /// </summary>
        private void RunSequenceServiceRoutine()
        {
            RapidVariablePath varPath = RapidVariablePath.Empty;
            try
            {
                // Acts only when a sequence with a Tag is selected; otherwise nothing happens. The
                // sequence name is passed to the task through ServiceGripperSequence before
                // CallRapidRoutine starts the routine. On any failure the program is stopped, the
                // error is logged with the sequence path, and an SYMERIAException with the same text
                // goes up to the click handler.
                if ((lsvGripSeqSelection.Items.Count > 0) && (lsvGripSeqSelection.SelectedItem != null) && (lsvGripSeqSelection.SelectedItem.Tag != null))
                {
                    GripSequenceList list = (GripSequenceList)lsvGripSeqSelection.SelectedItem.Tag;
                    varPath = list.VariablePath;
                    _rapTask.ServiceGripperSequence(list.VariablePath.VariableName);
                    // The routine is the fixed Declaration.Routines.GripperServiceRoutine and it
                    // runs in this task, addressed by task name.
                    _dravevioCtrl.CallRapidRoutine(_rapTask.TaskName, Declaration.Routines.GripperServiceRoutine);
                }
            }
            catch (Exception Ex)
            {
                _dravevioCtrl.ProgramStop();
                object[] args = { varPath };
                ErrLog.WriteToLog( ErrorCategory.General, "GripperView.RunSequenceServiceRoutine", string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ERR_CALL_GRP_SEQ"), args), Ex);
                object[] args2 = { varPath };
                throw new SYMERIAException(String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ERR_CALL_GRP_SEQ"), args2), Ex);
            }
        }

        /// <summary>
        /// Updates the sequence details
        /// </summary>
        private void UpdateSequenceDetails()
        {
            try
            {
                // With no selected sequence only the scroll buttons are disabled; the detail rows
                // are left unchanged.
                if (lsvGripSeqSelection.SelectedItem == null)
                {
                    btnSeqScrollBegin.Enabled = false;
                    btnSeqScrollLeft.Enabled = false;
                    btnSeqScrollRight.Enabled = false;
                    btnSeqScrollEnd.Enabled = false;
                }
                else
                {
                    GripSequenceList list = (GripSequenceList)lsvGripSeqSelection.SelectedItem.Tag;
                    lsvGripSeqDetails.Items.Clear();
                    btnSeqScrollBegin.Enabled = true;
                    btnSeqScrollLeft.Enabled = true;
                    btnSeqScrollRight.Enabled = true;
                    btnSeqScrollEnd.Enabled = true;
                    // At offset 0 Begin and Left are disabled, at offset 4 Right and End; in
                    // between all four stay enabled.
                    switch (_iSeqLeftIndex)
                    {
                        case 0:
                            btnSeqScrollBegin.Enabled = false;
                            btnSeqScrollLeft.Enabled = false;
                            break;

                        case 4:
                            btnSeqScrollRight.Enabled = false;
                            btnSeqScrollEnd.Enabled = false;
                            break;
                    }
                    // update list view header
                    for (int i = 1; i < lsvGripSeqDetails.Columns.Count; i++)
                    {
                        // Header i shows logical column i + offset: 1 is the action, 2 the waiting
                        // time, and 3 upward the actuators, numbered i + offset - 2. With offset 0
                        // the headers read action, wait, actuator 1, actuator 2; with offset 4
                        // they read actuators 3 to 6.
                        switch (i + _iSeqLeftIndex)
                        {
                            case 1:
                                lsvGripSeqDetails.Columns[i].Text = GRM.GetString("TXT_GRIP_COL_ACTION");
                                break;

                            case 2:
                                lsvGripSeqDetails.Columns[i].Text = GRM.GetString("TXT_GRIP_COL_WAITTIME");
                                break;

                            default:
                                lsvGripSeqDetails.Columns[i].Text = String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_GRIP_COL_GRPDATA"), i + _iSeqLeftIndex - 2);
                                break;
                        }
                    }

                    // update list view
                    for (int i = 0; i < list.Sequences.Count; i++)
                    {
                        GripSequence gs = list.Sequences[i];
                        string[] variablenames = gs.GetActuators();
                        ListViewItem item = new ListViewItem(gs.GripPosition.ToString());
                        // Each row fills the same logical columns offset + 1 to offset + 4 as the
                        // headers. Actuator column j shows entry j - 3 of GetActuators, or a blank
                        // when that entry is missing or empty. E.g. offset 4 fills j = 5 to 8,
                        // which is entries 2 to 5, matching headers 3 to 6.
                        for (int j = _iSeqLeftIndex + 1; j < _iSeqLeftIndex + 5; j++)
                        {                            
                            switch (j)
                            {
                                case 0:
                                    continue;

                                case 1: //action
                                    // The action text comes from a resource key built from the
                                    // action value, e.g. GripAction 2 looks up TXT_GRIP_ACTION2.
                                    item.SubItems.Add(GRM.GetString(String.Format(CultureInfo.InvariantCulture, "TXT_GRIP_ACTION{0}", gs.GripAction)));
                                    break;

                                case 2: //waittime
                                    item.SubItems.Add(gs.WaitingTime.ToString(CultureInfo.InvariantCulture));
                                    break;

                                default: //grpdata
                                    if ((j - 3 < variablenames.Length) && (string.IsNullOrEmpty(variablenames[j - 3]) == false))
                                        item.SubItems.Add(variablenames[j - 3]);
                                    else
                                        item.SubItems.Add(string.Empty);
                                    break;
                            }
                        }
                        lsvGripSeqDetails.Items.Add(item);
                    }
                }
            }
            catch (Exception Ex)
            {
                ExceptionHandler.ReThrowException(this, "UpdateSequenceDetails",Ex);
                throw;
            }
        }

        /// <summary>
        /// Updates the gripper menus when the selection changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void lsvGripData_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                lock (_objLock)
                {                    
                    if (lsvGripData.SelectedItem != null)
                    {
                        // The Tag set in UpdateGripper holds the GripData. Exactly four entries of
                        // GetSensors are passed to the four panels, numbered 1 to 4.
                        SelectedGripData = (GripData)lsvGripData.SelectedItem.Tag;
                        GripSensor[] gsSensors = SelectedGripData.GetSensors();
                        // The label always shows the RAPID variable name, even when the list shows
                        // the actuator's Label.
                        lblVariableNameValue.Text = SelectedGripData.VariablePath.VariableName;
                        for (int i = 0; i < 4; i++)
                            _gspSensors[i].AddSignals(gsSensors[i], i + 1);

                        // Old outputs are released before the new ones are looked up, and the
                        // flags are cleared afterwards because DisconnectValveOutputs marks both
                        // invalid. An output whose name is empty stays null with its flag false,
                        // so an actuator may run with one output only.
                        DisconnectValveOutputs();

                        _bOpenOutpInvalid = false;
                        _bCloseOutpInvalid = false;

                        //try to get the open signal
                        if (!string.IsNullOrEmpty(SelectedGripData.Valve.OutputOpen))
                        {
                            // A configured name the controller cannot resolve sets the invalid
                            // flag, which blocks valve commands and paints that box red, and the
                            // name is reported to the operator.
                            _sigOpenOutput = (DigitalSignal)_dravevioCtrl.GetSignal(SelectedGripData.Valve.OutputOpen);
                            if( _sigOpenOutput == null )
                            {
                                _bOpenOutpInvalid = true;
                                ErrLog.ShowErrorMessage(this, ErrorCategory.General, "GripperView.lsvGripData_SelectedIndexChanged", String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ERR_DO_OPEN_NOT_DEF"), SelectedGripData.Valve.OutputOpen ) );
                            }
                            else
                            {
                                _bOpenOutpInvalid = false;
                                _sigOpenOutput.Changed += new SignalChangedEventHandler(_sigOpenOutput_Changed);
                            }
                        }

                        // try to get the close signal
                        if (!string.IsNullOrEmpty(SelectedGripData.Valve.OutputClose))
                        {
                            _sigCloseOutPut = (DigitalSignal)_dravevioCtrl.GetSignal(SelectedGripData.Valve.OutputClose);
                            if (_sigCloseOutPut == null)
                            {
                                _bCloseOutpInvalid = true;
                                ErrLog.ShowErrorMessage(this, ErrorCategory.General, "GripperView.lsvGripData_SelectedIndexChanged", String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ERR_DO_CLOSE_NOT_DEF"), SelectedGripData.Valve.OutputClose) );
                            }
                            else
                            {
                                _bCloseOutpInvalid = false;
                                _sigCloseOutPut.Changed += _sigCloseOutPut_Changed;
                            }
                        }

                        // Menus and boxes are refreshed only after both outputs are resolved,
                        // since the menu texts and box visibility depend on which outputs exist.
                        UpdateMenuButtons();
                        UpdateValveState();
                    }
                    else
                    {
                        // With no selection only the selected data and its variable label are
                        // reset.
                        SelectedGripData = GripData.Empty;
                        lblVariableNameValue.Text = string.Empty;
                    }
                }
            }
            catch (Exception Ex)
            {
                 ExceptionHandler.HandleException(this, "lsvGripData_SelectedIndexChanged",Ex );
            }
        }

        /// <summary>
        /// Updates the gripper part infos when the selection changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void lsvGripPart_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (lsvGripPart.SelectedItem != null)
                {
                    // Old sensor items are disposed before the new part's items are added. Eight
                    // sensor slots are read and empty signal names are skipped; a missing label
                    // falls back to TXT_GRIP_SENSOR with the 1-based slot, e.g. slot index 2 is
                    // shown as sensor 3.
                    ClearPartSensorListView();

                    GripPart part = (GripPart)lsvGripPart.SelectedItem.Tag;
                    GripSignal[] gsSensors = part.GetSensors();
                    for (int i = 0; i < 8; i++)
                    {
                        if (!string.IsNullOrEmpty(gsSensors[i].SignalName))
                        {
                            string variableName = gsSensors[i].SignalName;

                            string label = string.IsNullOrEmpty(gsSensors[i].Label)
                                               ? string.Format(CultureInfo.InvariantCulture,
                                                               GRM.GetString("TXT_GRIP_SENSOR"),
                                                               new object[] {i + 1})
                                               : gsSensors[i].Label;
                            SignalListViewItem item = new SignalListViewItem(variableName, label, string.Empty);
                            lsvPartSensors.Items.Add(item);
                            // Each item is activated right after it is added, the same step
                            // Activate performs for all part sensor items.
                            item.Activate();
                        }
                    }
                }
                else
                {
                    ClearPartSensorListView();
                }
            }
            catch (Exception Ex)
            {
                ExceptionHandler.HandleException(this, "lsvGripPart_SelectedIndexChanged", Ex);
            }
        }


        /// <summary>
        /// Updates the gripper sequence details when the selection changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void lsvGripSeqSelection_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // A newly selected sequence always starts scrolled fully left.
                _iSeqLeftIndex = 0;
                UpdateSequenceDetails();
            }
            catch (Exception Ex)
            {
                ExceptionHandler.HandleException(this, "lsvGripSeqSelection_SelectedIndexChanged", Ex);
            }
        }


        /// <summary>
        /// When the tab index changes the menu is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Switching tabs changes what the two left menu items do, so both are rebuilt.
                UpdateMenuButtons();
            }
            catch (Exception Ex)
            {
                ExceptionHandler.HandleException(this, "tabControl1_SelectedIndexChanged", Ex);
            }
        }

        /// <summary>
        /// Draws the border of the panel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void Panel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            try
            {
                // Draws a one-pixel black frame. Width and height are reduced by one so the right
                // and bottom lines fall inside the control, e.g. a 20 by 10 box gets a rectangle
                // at (0,0) sized 19 by 9.
                System.Windows.Forms.Panel pan = sender as System.Windows.Forms.Panel;
                if (pan != null)
                {
                    using (System.Drawing.Pen myPen = new System.Drawing.Pen(System.Drawing.Color.Black))
                    {
                        System.Drawing.Rectangle myRect = new System.Drawing.Rectangle(0, 0, pan.Size.Width - 1, pan.Size.Height - 1);
                        e.Graphics.DrawRectangle(myPen, myRect);
                    }
                }
            }
            catch (Exception Ex)
            {
                ExceptionHandler.HandleException(this, "Panel_Paint", Ex);
            }
        }

        /// <summary>
        /// Sets the gripper open
        /// </summary>
        /// <param name="sender">sender reference</param>
        /// <param name="e">not used</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void mnuOpenSignal_Click(object sender, System.EventArgs e)
        {
            try
            {
                // On the actuator tab the gate is checked at click time and a refusal shows its
                // reason. Otherwise a confirmation dialog is shown, unless DialogSettings exists
                // and turns it off, in which case the valve opens at once; a null DialogSettings
                // therefore always asks.
                if (tabControl1.SelectedIndex == 0)
                {
                    if (!MenuGripDataEnabled)
                    {
                        GTPUMessageBox.Show(this, null, String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_GRIP_CTRL_NOK"), GetMenuGripDataStartInfo));
                    }
                    else
                    {
                        if ((_rapKernel.DialogSettings == null) || _rapKernel.DialogSettings.ConfDialogGripper)
                        {
                            GTPUMessageBox.Show(this, new MessageBoxEventHandler(Open_Dialog_Closed), String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_DLG_GRIP_ACT_CTRL_OPEN"), GripDataOpenText), GRM.GetString("TXT_DLG_GRIP_HEADER_ACT_CTRL"), System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxButtons.YesNo);
                        }
                        else
                        {
                            GripDataOpenValve();
                        }
                    }
                }
                else
                {
                    // On the sequence tab the same item cancels a service routine running in this
                    // task, else starts the selected sequence when MenuGripSeqEnabled allows. The
                    // service check comes first, so cancelling is not held back by the start
                    // conditions.
                    if (_rapTask.TaskExecutionType == ExecutionType.Forward)
                    {
                        _dravevioCtrl.CancelRapidRoutine(_rapTask.TaskName);
                    }
                    else if (!MenuGripSeqEnabled)
                    {
                        GTPUMessageBox.Show(this, null, String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_DLG_GRIP_SEQ_NOT_RUN"), GetMenuGripSeqStartInfo));
                    }
                    else
                    {
                        RunSequenceServiceRoutine();
                    }
                }
            }
            catch (Exception Ex)
            {
                // Errors, including the SYMERIAException from RunSequenceServiceRoutine, are shown to
                // the operator, and the finally block refreshes the menu in every case.
                ErrLog.ShowErrorMessage( this, ErrorCategory.Parameter, "GripperView.mnuOpenSignal_Click", Ex );
            }
            finally
            {
                UpdateMenuButtons();
            }
        }

        /// <summary>
        /// Event handler for handling the open gripper dialogs return value
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event object</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void Open_Dialog_Closed(object sender, MessageBoxEventArgs e)
        {
            // Only a Yes answer acts. The valve command runs from the dialog callback, after the
            // click handler has already refreshed the menu, so the menu is refreshed again here.
            // Failures are written to the log with the task name rather than shown.
            if (e.DialogResult == System.Windows.Forms.DialogResult.Yes)
            {
                try
                {
                    GripDataOpenValve();
                    UpdateMenuButtons();
                }
                catch (Exception Ex)
                {
                    ErrLog.WriteToLog(  ErrorCategory.General, "GripperView.Open_Dialog_Closed", String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_TASK"), _rapTask.TaskName), Ex );
                }
            }
        }

        /// <summary>
        /// Sets the gripper close
        /// </summary>
        /// <param name="sender">sender reference</param>
        /// <param name="e">not used</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void mnuCloseSignal_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (tabControl1.SelectedIndex == 0)
                {
                    if (!MenuGripDataEnabled)
                    {
                        GTPUMessageBox.Show(this, null, String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_GRIP_CTRL_NOK"), GetMenuGripDataStartInfo));
                    }
                    else
                    {
                        if ((_rapKernel.DialogSettings == null) || _rapKernel.DialogSettings.ConfDialogGripper)
                        {
                            GTPUMessageBox.Show(this, new MessageBoxEventHandler(Close_Dialog_Closed), String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_DLG_GRIP_ACT_CTRL_CLOSE"), GripDataCloseText), GRM.GetString("TXT_DLG_GRIP_HEADER_ACT_CTRL"), System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxButtons.YesNo);
                        }
                        else
                        {
                            GripDataCloseValve();
                        }
                    }
                }
                else
                {
                    // On the sequence tab the right item acts only as PP to main, offered when the
                    // user has rights and the task has no program pointer; in any other state a
                    // click does nothing.
                    if (_bUasUseGripper && _rapTask.TaskExecutionState == ExecutionState.NoProgramPointer)
                    {
                        GTPUMessageBox.Show(this, new MessageBoxEventHandler(PPtoMain_Dialog_Closed ), String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_DLG_RESET_PP"), _rapTask.TaskName), GRM.GetString("TXT_DLG_RESET_PP_TITLE"), System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxButtons.YesNo);
                    }
                }
            }
            catch (Exception Ex)
            {
                ErrLog.ShowErrorMessage( this, ErrorCategory.Parameter, "GripperView.mnuCloseSignal_Click", Ex );
            }
            finally
            {
                UpdateMenuButtons();
            }
        }

        /// <summary>
        /// Event handler for handling the close gripper dialogs return value
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event object</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void Close_Dialog_Closed(object sender, MessageBoxEventArgs e)
        {
            // Same flow as Open_Dialog_Closed, sending the close command after a Yes.
            if (e.DialogResult == System.Windows.Forms.DialogResult.Yes)
            {
                try
                {
                    GripDataCloseValve();
                    UpdateMenuButtons();
                }
                catch (Exception Ex)
                {
                    ErrLog.WriteToLog(  ErrorCategory.General, "GripperView.Close_Dialog_Closed", String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_TASK"), _rapTask.TaskName), Ex );
                }
            }
        }

        /// <summary>
        /// Event handler for handling the reset program pointer dialogs return value
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event object</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void PPtoMain_Dialog_Closed(object sender, MessageBoxEventArgs e)
        {
            if (e.DialogResult == System.Windows.Forms.DialogResult.Yes)
            {
                try
                {
                    // Moves the program pointer to main after confirmation; a failure is shown
                    // with the task name.
                    _rapTask.PPtoMain();
                    UpdateMenuButtons();
                }
                catch (Exception Ex)
                {
                    ErrLog.ShowErrorMessage(this, ErrorCategory.Service, "GripperView.PPtoMainDialog_Closed", String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ERR_RESET_PP"), _rapTask.TaskName), Ex );
                }
            }
        }        

        /// <summary>
        /// Event handler for refresh menu 
        /// </summary>
        /// <param name="sender">sender reference</param>
        /// <param name="e">not used</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void mnuRefresh_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Asks the task to update its gripper data, part and sequence lists, then rebuilds
                // the page from them. Refresh stays disabled while this runs, and the finally
                // block re-enables it and resets the cursor and wait message. An
                // ObjectDisposedException is ignored without a message.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                MessageHandling.ShowInfoMsg(GRM.GetString("TXT_INFO_GRIPPER"));
                mnuRefresh.Enabled = false;

                _rapTask.UpdateGripdataList();
                _rapTask.UpdateGrippartList();
                _rapTask.UpdateGripSequenceList();

                UpdateGripperPage();
            }
            catch (ObjectDisposedException)
            { }
            catch (Exception Ex)
            {
                ErrLog.ShowErrorMessage( this, ErrorCategory.General, "GripperView.mnuRefresh_Click", GRM.GetString("TXT_ERR_UPDATE_DATA"), Ex );
            }
            finally
            {
                mnuRefresh.Enabled = true;
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                MessageHandling.ClearInfoMsg();
            }
        }
     
        /// <summary>
        /// Handling for menu item taskselect
        /// </summary>        
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void mnuSelectTask_Click(object sender, EventArgs e)
        {
            string taskname = string.Empty;
            try
            {
                // The Task menu is disabled for the duration and re-enabled in finally. The
                // clicked item's Index selects RapidTasks[index], and choosing the current task
                // does nothing. The switch mirrors the public constructor: Deactivate removes
                // handlers from the old task's signals, the new tool code is resolved before the
                // page is rebuilt, and Activate runs while _bInitialize is true so signal handlers
                // are not attached twice. On failure the error names the task and _rapTask becomes
                // null.
                mnuSelectTask.Enabled = false;
                MenuItem mnuItm = sender as MenuItem;
                if (mnuItm != null)
                {
                    taskname = mnuItm.Text;
                    int index = mnuItm.Index;
                    if (_rapTask == null || !_rapTask.Equals(_rapKernel.RapidTasks[index]))
                    {
                        _bInitialize = true;
                        Deactivate();
                        _rapTask = _rapKernel.RapidTasks[index];
                        AssignToolCodeSignal();
                        UpdateGripperPage();
                        UpdateTaskSelectMenu();
                        Activate();
                        _bInitialize = false;
                    }
                }
            }
            catch (Exception Ex)
            {
                ErrLog.ShowErrorMessage( this, ErrorCategory.GUI, "GripperView.mnuSelectTask_Click", String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ERR_TASK_CHANGING"), taskname), Ex );
                _rapTask = null;
            }
            finally
            {
                mnuSelectTask.Enabled = true;
            }
        }

        private void mnuBack_Click(object sender, EventArgs e)
        {
            // Handlers are removed before the view closes, so controller and signal events stop
            // calling into it.
            Deactivate();
            this.CloseMe();
        }

        /// <summary>
        /// Scrolls to the begin
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event object</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void btnSeqScrollBegin_Click(object sender, EventArgs e)
        {
            try
            {
                // Jumps to offset 0, where the action and waiting-time columns are visible.
                _iSeqLeftIndex = 0;
                UpdateSequenceDetails();
                lsvGripSeqDetails.Invalidate();
            }
            catch (Exception Ex)
            {
                ExceptionHandler.HandleException(this, "btnSeqScrollBegin_Click",Ex);
            }
        }

        /// <summary>
        /// Scrolls to the left
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event object</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void btnSeqScrollLeft_Click(object sender, EventArgs e)
        {
            try
            {
                // Moves one column left and never below 0.
                if (_iSeqLeftIndex > 0)
                    _iSeqLeftIndex--;

                UpdateSequenceDetails();
                lsvGripSeqDetails.Invalidate();
            }
            catch (Exception Ex)
            {
                ExceptionHandler.HandleException(this, "btnSeqScrollLeft_Click",Ex);
            }
        }

        /// <summary>
        /// Scrolls to the right
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event object</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void btnSeqScrollRight_Click(object sender, EventArgs e)
        {
            try
            {
                // Moves one column right and never above 4, the offset at which
                // UpdateSequenceDetails disables Right and End.
                if (_iSeqLeftIndex < 4) //max 5 actuators per sequene
                    _iSeqLeftIndex++;

                UpdateSequenceDetails();
                lsvGripSeqDetails.Invalidate();
            }
            catch (Exception Ex)
            {
                ExceptionHandler.HandleException(this, "btnSeqScrollRight_Click", Ex);
            }
        }

        /// <summary>
        /// Scrolls to the end
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event object</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void btnSeqScrollEnd_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Jumps straight to the largest offset used by the scroll buttons.
                _iSeqLeftIndex = 4; //max 5 actuators per sequence
                UpdateSequenceDetails();
                lsvGripSeqDetails.Invalidate();
            }
            catch (Exception Ex)
            {
                ExceptionHandler.HandleException(this, "btnSeqScrollEnd_Click",Ex);
            }
        }

        //-----------------------------------------------------------------------------
        // windows form designer generated code
        //-----------------------------------------------------------------------------
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewGripper));
            this.mnuOpenSignal = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.mnuCloseSignal = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.mnuSelectTask = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.panCloseState = new System.Windows.Forms.Panel();
            this.panOpenState = new System.Windows.Forms.Panel();
            this.tabControl1 = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabControl();
            this.tabSequence = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage();
            this.btnSeqScrollEnd = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
            this.btnSeqScrollBegin = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
            this.btnSeqScrollRight = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
            this.lsvGripSeqDetails = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListView();
            this.colPosition = new DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader();
            this.colActuator1 = new DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader();
            this.colActuator2 = new DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader();
            this.colActuator3 = new DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader();
            this.colActuator4 = new DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader();
            this.imlSensorStatus = new System.Windows.Forms.ImageList();
            this.lsvGripSeqSelection = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListView();
            this.btnSeqScrollLeft = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
            this.tabActuator = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage();
            this.grpPartCheck = new DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox();
            this.lsvPartSensors = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListView();
            this.lsvGripPart = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListView();
            this.grpActuator = new DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox();
            this.panGripDataSensors = new System.Windows.Forms.Panel();
            this.lblVariableNameValue = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.lblVariableName = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.panSignalHeader = new System.Windows.Forms.Panel();
            this.lblSignalHeader = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.lsvGripData = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListView();
            this.imlValidated = new System.Windows.Forms.ImageList();
            this.imlRunState = new System.Windows.Forms.ImageList();
            this.lblGripperCode = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.lblGripperCodeValue = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.panGripSeqHeader = new System.Windows.Forms.Panel();
            this.mnuRefresh = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.mnuBack = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.tabControl1.SuspendLayout();
            this.tabSequence.SuspendLayout();
            this.tabActuator.SuspendLayout();
            this.grpPartCheck.SuspendLayout();
            this.grpActuator.SuspendLayout();
            this.panSignalHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // mnuOpenSignal
            // 
            this.mnuOpenSignal.Checked = false;
            this.mnuOpenSignal.DockToRight = false;
            this.mnuOpenSignal.Enabled = true;
            this.mnuOpenSignal.Image = null;
            this.mnuOpenSignal.ImageSelected = null;
            this.mnuOpenSignal.Index = 0;
            this.mnuOpenSignal.Pressed = false;
            this.mnuOpenSignal.Text = "Set";
            this.mnuOpenSignal.Width = 128;
            // 
            // mnuCloseSignal
            // 
            this.mnuCloseSignal.Checked = false;
            this.mnuCloseSignal.DockToRight = false;
            this.mnuCloseSignal.Enabled = true;
            this.mnuCloseSignal.Image = null;
            this.mnuCloseSignal.ImageSelected = null;
            this.mnuCloseSignal.Index = 1;
            this.mnuCloseSignal.Pressed = false;
            this.mnuCloseSignal.Text = "Reset";
            this.mnuCloseSignal.Width = 128;
            // 
            // mnuSelectTask
            // 
            this.mnuSelectTask.Checked = false;
            this.mnuSelectTask.DockToRight = true;
            this.mnuSelectTask.Enabled = true;
            this.mnuSelectTask.Image = null;
            this.mnuSelectTask.ImageSelected = null;
            this.mnuSelectTask.Index = 3;
            this.mnuSelectTask.Pressed = false;
            this.mnuSelectTask.Text = "Task";
            this.mnuSelectTask.Width = 128;
            // 
            // panCloseState
            // 
            this.panCloseState.BackColor = System.Drawing.Color.Lime;
            this.panCloseState.Location = new System.Drawing.Point(135, 350);
            this.panCloseState.Name = "panCloseState";
            this.panCloseState.Size = new System.Drawing.Size(20, 10);
            this.panCloseState.Paint += new System.Windows.Forms.PaintEventHandler(this.Panel_Paint);
            // 
            // panOpenState
            // 
            this.panOpenState.BackColor = System.Drawing.Color.Lime;
            this.panOpenState.Location = new System.Drawing.Point(10, 350);
            this.panOpenState.Name = "panOpenState";
            this.panOpenState.Size = new System.Drawing.Size(20, 10);
            this.panOpenState.Paint += new System.Windows.Forms.PaintEventHandler(this.Panel_Paint);
            // 
            // tabControl1
            // 
            this.tabControl1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tabControl1.Controls.Add(this.tabActuator);
            this.tabControl1.Controls.Add(this.tabSequence);
            this.tabControl1.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            this.tabControl1.ImageList = this.imlRunState;
            this.tabControl1.Location = new System.Drawing.Point(0, 27);
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(640, 318);
            this.tabControl1.TabIndex = 4;
            this.tabControl1.TabPages.Add(this.tabActuator);
            this.tabControl1.TabPages.Add(this.tabSequence);
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabSequence
            // 
            this.tabSequence.Controls.Add(this.btnSeqScrollEnd);
            this.tabSequence.Controls.Add(this.btnSeqScrollBegin);
            this.tabSequence.Controls.Add(this.btnSeqScrollRight);
            this.tabSequence.Controls.Add(this.lsvGripSeqDetails);
            this.tabSequence.Controls.Add(this.lsvGripSeqSelection);
            this.tabSequence.Controls.Add(this.btnSeqScrollLeft);
            this.tabSequence.ImageIndex = -1;
            this.tabSequence.Location = new System.Drawing.Point(0, 40);
            this.tabSequence.Size = new System.Drawing.Size(640, 278);
            this.tabSequence.TabIndex = 2;
            this.tabSequence.Text = "Sequenzen";
            // 
            // btnSeqScrollEnd
            // 
            this.btnSeqScrollEnd.BackColor = System.Drawing.SystemColors.Control;
            this.btnSeqScrollEnd.BackgroundImage = null;
            this.btnSeqScrollEnd.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.btnSeqScrollEnd.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            this.btnSeqScrollEnd.Image = ((System.Drawing.Image)(resources.GetObject("btnSeqScrollEnd.Image")));
            this.btnSeqScrollEnd.Location = new System.Drawing.Point(530, 237);
            this.btnSeqScrollEnd.Size = new System.Drawing.Size(60, 37);
            this.btnSeqScrollEnd.TabIndex = 8;
            this.btnSeqScrollEnd.Text = "";
            this.btnSeqScrollEnd.TextAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.ContentAlignmentDRAVEVIO.MiddleCenter;
            this.btnSeqScrollEnd.Click += new System.EventHandler(this.btnSeqScrollEnd_Click);
            // 
            // btnSeqScrollBegin
            // 
            this.btnSeqScrollBegin.BackColor = System.Drawing.Color.White;
            this.btnSeqScrollBegin.BackgroundImage = null;
            this.btnSeqScrollBegin.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.btnSeqScrollBegin.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            this.btnSeqScrollBegin.Image = ((System.Drawing.Image)(resources.GetObject("btnSeqScrollBegin.Image")));
            this.btnSeqScrollBegin.Location = new System.Drawing.Point(196, 238);
            this.btnSeqScrollBegin.Size = new System.Drawing.Size(60, 37);
            this.btnSeqScrollBegin.TabIndex = 7;
            this.btnSeqScrollBegin.Text = "";
            this.btnSeqScrollBegin.TextAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.ContentAlignmentDRAVEVIO.MiddleCenter;
            this.btnSeqScrollBegin.Click += new System.EventHandler(this.btnSeqScrollBegin_Click);
            // 
            // btnSeqScrollRight
            // 
            this.btnSeqScrollRight.BackColor = System.Drawing.SystemColors.Control;
            this.btnSeqScrollRight.BackgroundImage = null;
            this.btnSeqScrollRight.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.btnSeqScrollRight.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            this.btnSeqScrollRight.Image = ((System.Drawing.Image)(resources.GetObject("btnSeqScrollRight.Image")));
            this.btnSeqScrollRight.Location = new System.Drawing.Point(436, 237);
            this.btnSeqScrollRight.Size = new System.Drawing.Size(50, 37);
            this.btnSeqScrollRight.TabIndex = 6;
            this.btnSeqScrollRight.Text = "";
            this.btnSeqScrollRight.TextAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.ContentAlignmentDRAVEVIO.MiddleCenter;
            this.btnSeqScrollRight.Click += new System.EventHandler(this.btnSeqScrollRight_Click);
            // 
            // lsvGripSeqDetails
            // 
            this.lsvGripSeqDetails.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lsvGripSeqDetails.Columns.Add(this.colPosition);
            this.lsvGripSeqDetails.Columns.Add(this.colActuator1);
            this.lsvGripSeqDetails.Columns.Add(this.colActuator2);
            this.lsvGripSeqDetails.Columns.Add(this.colActuator3);
            this.lsvGripSeqDetails.Columns.Add(this.colActuator4);
            this.lsvGripSeqDetails.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10;
            this.lsvGripSeqDetails.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
            this.lsvGripSeqDetails.ItemHeigth = 28;
            this.lsvGripSeqDetails.LargeImageList = this.imlSensorStatus;
            this.lsvGripSeqDetails.ListViewItemFont = 12F;
            this.lsvGripSeqDetails.Location = new System.Drawing.Point(152, 15);
            this.lsvGripSeqDetails.ScrollButtonSize = DRAVEVIO.Robotics.Tps.Windows.Forms.ScrollImageSize.Height28;
            this.lsvGripSeqDetails.Size = new System.Drawing.Size(485, 220);
            this.lsvGripSeqDetails.Sorting = DRAVEVIO.Robotics.Tps.Windows.Forms.SortOrder.None;
            this.lsvGripSeqDetails.TabIndex = 3;
            this.lsvGripSeqDetails.TopItemIndex = 0;
            this.lsvGripSeqDetails.View = System.Windows.Forms.View.Details;
            // 
            // colPosition
            // 
            this.colPosition.HeaderSorter = null;
            this.colPosition.Text = "Position";
            this.colPosition.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colPosition.Width = 80;
            // 
            // colActuator1
            // 
            this.colActuator1.HeaderSorter = null;
            this.colActuator1.Text = "GrpData 1";
            this.colActuator1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colActuator1.Width = 95;
            // 
            // colActuator2
            // 
            this.colActuator2.HeaderSorter = null;
            this.colActuator2.Text = "GrpData 2";
            this.colActuator2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colActuator2.Width = 95;
            // 
            // colActuator3
            // 
            this.colActuator3.HeaderSorter = null;
            this.colActuator3.Text = "GrpData 3";
            this.colActuator3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colActuator3.Width = 95;
            // 
            // colActuator4
            // 
            this.colActuator4.HeaderSorter = null;
            this.colActuator4.Text = "GrpData 4";
            this.colActuator4.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colActuator4.Width = 95;
            // 
            // imlSensorStatus
            // 
            this.imlSensorStatus.ImageSize = new System.Drawing.Size(30, 30);
            this.imlSensorStatus.Images.Clear();
            this.imlSensorStatus.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.imlSensorStatus.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            this.imlSensorStatus.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
            // 
            // lsvGripSeqSelection
            // 
            this.lsvGripSeqSelection.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lsvGripSeqSelection.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            this.lsvGripSeqSelection.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
            this.lsvGripSeqSelection.ListViewItemFont = 12F;
            this.lsvGripSeqSelection.Location = new System.Drawing.Point(3, 15);
            this.lsvGripSeqSelection.ScrollButtonSize = DRAVEVIO.Robotics.Tps.Windows.Forms.ScrollImageSize.Height28;
            this.lsvGripSeqSelection.SelectionEnabledOverScrollbuttons = true;
            this.lsvGripSeqSelection.ShowSelection = true;
            this.lsvGripSeqSelection.Size = new System.Drawing.Size(145, 260);
            this.lsvGripSeqSelection.Sorting = DRAVEVIO.Robotics.Tps.Windows.Forms.SortOrder.None;
            this.lsvGripSeqSelection.TabIndex = 2;
            this.lsvGripSeqSelection.TopItemIndex = 0;
            this.lsvGripSeqSelection.View = System.Windows.Forms.View.LargeIcon;
            this.lsvGripSeqSelection.SelectedIndexChanged += new System.EventHandler(this.lsvGripSeqSelection_SelectedIndexChanged);
            // 
            // btnSeqScrollLeft
            // 
            this.btnSeqScrollLeft.BackColor = System.Drawing.SystemColors.Control;
            this.btnSeqScrollLeft.BackgroundImage = null;
            this.btnSeqScrollLeft.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.btnSeqScrollLeft.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            this.btnSeqScrollLeft.Image = ((System.Drawing.Image)(resources.GetObject("btnSeqScrollLeft.Image")));
            this.btnSeqScrollLeft.Location = new System.Drawing.Point(300, 237);
            this.btnSeqScrollLeft.Size = new System.Drawing.Size(50, 37);
            this.btnSeqScrollLeft.TabIndex = 5;
            this.btnSeqScrollLeft.Text = "";
            this.btnSeqScrollLeft.TextAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.ContentAlignmentDRAVEVIO.MiddleCenter;
            this.btnSeqScrollLeft.Click += new System.EventHandler(this.btnSeqScrollLeft_Click);
            // 
            // tabActuator
            // 
            this.tabActuator.Controls.Add(this.grpPartCheck);
            this.tabActuator.Controls.Add(this.grpActuator);
            this.tabActuator.ImageIndex = -1;
            this.tabActuator.Location = new System.Drawing.Point(0, 40);
            this.tabActuator.Size = new System.Drawing.Size(640, 278);
            this.tabActuator.TabIndex = 1;
            this.tabActuator.Text = "Gripper";
            // 
            // grpPartCheck
            // 
            this.grpPartCheck.Controls.Add(this.lsvPartSensors);
            this.grpPartCheck.Controls.Add(this.lsvGripPart);
            this.grpPartCheck.HorizontalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.HorAlign.Left;
            this.grpPartCheck.LineStyle = DRAVEVIO.Robotics.Tps.Windows.Forms.LineStyle.Thin;
            this.grpPartCheck.Location = new System.Drawing.Point(320, 3);
            this.grpPartCheck.Name = "grpPartCheck";
            this.grpPartCheck.Size = new System.Drawing.Size(317, 271);
            this.grpPartCheck.Title = "Part control";
            this.grpPartCheck.VerticalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.VerAlign.Top;
            // 
            // lsvPartSensors
            // 
            this.lsvPartSensors.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lsvPartSensors.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
            this.lsvPartSensors.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
            this.lsvPartSensors.ItemHeigth = 30;
            this.lsvPartSensors.LargeImageList = this.imlSensorStatus;
            this.lsvPartSensors.ListViewItemFont = 12F;
            this.lsvPartSensors.Location = new System.Drawing.Point(165, 22);
            this.lsvPartSensors.Scrollable = false;
            this.lsvPartSensors.ScrollButtonSize = DRAVEVIO.Robotics.Tps.Windows.Forms.ScrollImageSize.Height28;
            this.lsvPartSensors.Size = new System.Drawing.Size(145, 242);
            this.lsvPartSensors.Sorting = DRAVEVIO.Robotics.Tps.Windows.Forms.SortOrder.None;
            this.lsvPartSensors.TabIndex = 1;
            this.lsvPartSensors.TopItemIndex = 0;
            this.lsvPartSensors.View = System.Windows.Forms.View.LargeIcon;
            // 
            // lsvGripPart
            // 
            this.lsvGripPart.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lsvGripPart.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
            this.lsvGripPart.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
            this.lsvGripPart.ListViewItemFont = 12F;
            this.lsvGripPart.Location = new System.Drawing.Point(10, 22);
            this.lsvGripPart.ScrollButtonSize = DRAVEVIO.Robotics.Tps.Windows.Forms.ScrollImageSize.Height28;
            this.lsvGripPart.SelectionEnabledOverScrollbuttons = true;
            this.lsvGripPart.ShowSelection = true;
            this.lsvGripPart.Size = new System.Drawing.Size(145, 242);
            this.lsvGripPart.Sorting = DRAVEVIO.Robotics.Tps.Windows.Forms.SortOrder.None;
            this.lsvGripPart.TabIndex = 0;
            this.lsvGripPart.TopItemIndex = 0;
            this.lsvGripPart.View = System.Windows.Forms.View.LargeIcon;
            this.lsvGripPart.SelectedIndexChanged += new System.EventHandler(this.lsvGripPart_SelectedIndexChanged);
            // 
            // grpActuator
            // 
            this.grpActuator.Controls.Add(this.panGripDataSensors);
            this.grpActuator.Controls.Add(this.lblVariableNameValue);
            this.grpActuator.Controls.Add(this.lblVariableName);
            this.grpActuator.Controls.Add(this.panSignalHeader);
            this.grpActuator.Controls.Add(this.lsvGripData);
            this.grpActuator.HorizontalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.HorAlign.Left;
            this.grpActuator.LineStyle = DRAVEVIO.Robotics.Tps.Windows.Forms.LineStyle.Thin;
            this.grpActuator.Location = new System.Drawing.Point(3, 3);
            this.grpActuator.Name = "grpActuator";
            this.grpActuator.Size = new System.Drawing.Size(311, 271);
            this.grpActuator.Title = "Actuators";
            this.grpActuator.VerticalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.VerAlign.Top;
            // 
            // panGripDataSensors
            // 
            this.panGripDataSensors.BackColor = System.Drawing.Color.White;
            this.panGripDataSensors.Location = new System.Drawing.Point(162, 52);
            this.panGripDataSensors.Name = "panGripDataSensors";
            this.panGripDataSensors.Size = new System.Drawing.Size(146, 161);
            this.panGripDataSensors.Paint += new System.Windows.Forms.PaintEventHandler(this.Panel_Paint);
            // 
            // lblVariableNameValue
            // 
            this.lblVariableNameValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblVariableNameValue.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10;
            this.lblVariableNameValue.Location = new System.Drawing.Point(162, 237);
            this.lblVariableNameValue.Multiline = true;
            this.lblVariableNameValue.Size = new System.Drawing.Size(140, 18);
            this.lblVariableNameValue.TabIndex = 5;
            this.lblVariableNameValue.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.lblVariableNameValue.Title = "Variable";
            // 
            // lblVariableName
            // 
            this.lblVariableName.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblVariableName.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
            this.lblVariableName.Location = new System.Drawing.Point(162, 219);
            this.lblVariableName.Multiline = true;
            this.lblVariableName.Size = new System.Drawing.Size(146, 18);
            this.lblVariableName.TabIndex = 3;
            this.lblVariableName.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.lblVariableName.Title = "Variable";
            // 
            // panSignalHeader
            // 
            this.panSignalHeader.BackColor = System.Drawing.Color.Silver;
            this.panSignalHeader.Controls.Add(this.lblSignalHeader);
            this.panSignalHeader.Location = new System.Drawing.Point(162, 22);
            this.panSignalHeader.Name = "panSignalHeader";
            this.panSignalHeader.Size = new System.Drawing.Size(146, 27);
            // 
            // lblSignalHeader
            // 
            this.lblSignalHeader.BackColor = System.Drawing.Color.Silver;
            this.lblSignalHeader.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblSignalHeader.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font9b;
            this.lblSignalHeader.Location = new System.Drawing.Point(3, 3);
            this.lblSignalHeader.Multiline = true;
            this.lblSignalHeader.Size = new System.Drawing.Size(140, 22);
            this.lblSignalHeader.TabIndex = 1;
            this.lblSignalHeader.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.lblSignalHeader.Title = "Close|Open|Sensor";
            this.lblSignalHeader.WordWrap = true;
            this.lblSignalHeader.Paint += new System.Windows.Forms.PaintEventHandler(this.Panel_Paint);
            // 
            // lsvGripData
            // 
            this.lsvGripData.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lsvGripData.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
            this.lsvGripData.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
            this.lsvGripData.ItemHeigth = 28;
            this.lsvGripData.LargeImageList = this.imlValidated;
            this.lsvGripData.ListViewItemFont = 12F;
            this.lsvGripData.Location = new System.Drawing.Point(6, 22);
            this.lsvGripData.ScrollButtonSize = DRAVEVIO.Robotics.Tps.Windows.Forms.ScrollImageSize.Height28;
            this.lsvGripData.SelectionEnabledOverScrollbuttons = true;
            this.lsvGripData.ShowSelection = true;
            this.lsvGripData.Size = new System.Drawing.Size(150, 242);
            this.lsvGripData.Sorting = DRAVEVIO.Robotics.Tps.Windows.Forms.SortOrder.None;
            this.lsvGripData.TabIndex = 0;
            this.lsvGripData.TopItemIndex = 0;
            this.lsvGripData.View = System.Windows.Forms.View.LargeIcon;
            this.lsvGripData.SelectedIndexChanged += new System.EventHandler(this.lsvGripData_SelectedIndexChanged);
            // 
            // imlValidated
            // 
            this.imlValidated.ImageSize = new System.Drawing.Size(24, 24);
            this.imlValidated.Images.Clear();
            this.imlValidated.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
            // 
            // imlRunState
            // 
            this.imlRunState.ImageSize = new System.Drawing.Size(32, 32);
            this.imlRunState.Images.Clear();
            this.imlRunState.Images.Add(((System.Drawing.Image)(resources.GetObject("resource4"))));
            this.imlRunState.Images.Add(((System.Drawing.Image)(resources.GetObject("resource5"))));
            this.imlRunState.Images.Add(((System.Drawing.Image)(resources.GetObject("resource6"))));
            this.imlRunState.Images.Add(((System.Drawing.Image)(resources.GetObject("resource7"))));
            // 
            // lblGripperCode
            // 
            this.lblGripperCode.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblGripperCode.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
            this.lblGripperCode.Location = new System.Drawing.Point(469, 3);
            this.lblGripperCode.Multiline = true;
            this.lblGripperCode.Size = new System.Drawing.Size(109, 18);
            this.lblGripperCode.TabIndex = 4;
            this.lblGripperCode.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.lblGripperCode.Title = "Tool code:";
            // 
            // lblGripperCodeValue
            // 
            this.lblGripperCodeValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblGripperCodeValue.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10;
            this.lblGripperCodeValue.Location = new System.Drawing.Point(567, 3);
            this.lblGripperCodeValue.Multiline = true;
            this.lblGripperCodeValue.Size = new System.Drawing.Size(70, 18);
            this.lblGripperCodeValue.TabIndex = 6;
            this.lblGripperCodeValue.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.lblGripperCodeValue.Title = "12345";
            // 
            // panGripSeqHeader
            // 
            this.panGripSeqHeader.BackColor = System.Drawing.Color.LightGray;
            this.panGripSeqHeader.Location = new System.Drawing.Point(226, 24);
            this.panGripSeqHeader.Name = "panGripSeqHeader";
            this.panGripSeqHeader.Size = new System.Drawing.Size(370, 37);
            // 
            // mnuRefresh
            // 
            this.mnuRefresh.Checked = false;
            this.mnuRefresh.DockToRight = false;
            this.mnuRefresh.Enabled = true;
            this.mnuRefresh.Image = ((System.Drawing.Image)(resources.GetObject("mnuRefresh.Image")));
            this.mnuRefresh.ImageSelected = null;
            this.mnuRefresh.Index = 2;
            this.mnuRefresh.Pressed = false;
            this.mnuRefresh.Width = 128;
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
            // ViewGripper
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.lblGripperCodeValue);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.panGripSeqHeader);
            this.Controls.Add(this.panCloseState);
            this.Controls.Add(this.lblGripperCode);
            this.Controls.Add(this.panOpenState);
            this.MainMenu.MenuItems.Add(this.mnuOpenSignal);
            this.MainMenu.MenuItems.Add(this.mnuCloseSignal);
            this.MainMenu.MenuItems.Add(this.mnuRefresh);
            this.MainMenu.MenuItems.Add(this.mnuSelectTask);
            this.MainMenu.MenuItems.Add(this.mnuBack);
            this.Size = new System.Drawing.Size(640, 390);
            this.Text = "Gripper control";
            this.Controls.SetChildIndex(this.panOpenState, 0);
            this.Controls.SetChildIndex(this.lblGripperCode, 0);
            this.Controls.SetChildIndex(this.panCloseState, 0);
            this.Controls.SetChildIndex(this.panGripSeqHeader, 0);
            this.Controls.SetChildIndex(this.tabControl1, 0);
            this.Controls.SetChildIndex(this.lblGripperCodeValue, 0);
            this.tabControl1.ResumeLayout(false);
            this.tabSequence.ResumeLayout(false);
            this.tabActuator.ResumeLayout(false);
            this.grpPartCheck.ResumeLayout(false);
            this.grpActuator.ResumeLayout(false);
            this.panSignalHeader.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private void InitializeText()
        {
            // Replaces the designer's fixed texts with localized resources, so it must run after
            // InitializeComponent has created these controls. CreateTaskSelectMenu blanks the Task
            // text again when there is only one task.
            mnuOpenSignal.Text = GRM.GetString("TXT_MENU_SET");
            mnuCloseSignal.Text = GRM.GetString("TXT_MENU_RESET");
            mnuSelectTask.Text = GRM.GetString("TXT_MENU_TASK");
            this.tabActuator.Text = GRM.GetString("TXT_TAB_GRIPPER");
            grpPartCheck.Title = GRM.GetString("TXT_GRIP_PARTCHECK");
            grpActuator.Title = GRM.GetString("TXT_GRIP_ACTUATORS");
            lblVariableName.Title = GRM.GetString("TXT_GRIP_VARIABLE");
            lblSignalHeader.Title = GRM.GetString("TXT_GRIP_SENSOR_TITLE");
            this.tabSequence.Text = GRM.GetString("TXT_GRIP_SEQUENCES");
            this.colPosition.Text = GRM.GetString("TXT_GRIP_COL_POSITION");
            lblGripperCode.Title = GRM.GetString("TXT_GRIP_GRIPPERCODE");
            this.Text = GRM.GetString("TXT_GRIP_VIEWTITLE");
        }

        #region events
        /// <summary>
        /// Event handler that gets invoked when the <see cref="DRAVEVIO.Robotics.Controllers.Controller.CtrlStateChanged"/> event is triggered in <see cref="DRAVEVIO.Robotics.Controllers.Controller"/>.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">a <see cref="DRAVEVIO.Robotics.Controllers.StateChangedEventArgs"/> object with data about the event.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _dravevioCtrl_CrtlStateChanged(object sender, StateChangedEventArgs e)
        {
            try
            {
                // Controller events can arrive on a thread other than the UI thread; the handler
                // then calls itself through Invoke, which waits for the UI thread, and only the
                // UI-thread pass touches the menu. The other event handlers below follow the same
                // pattern.
                if (InvokeRequired)
                {
                    StateChangedEventHandler handler = _dravevioCtrl_CrtlStateChanged;
                    object[] o = { sender, e };
                    Invoke(handler, o);
                }
                else
                {
                    UpdateMenuButtons();
                }
            }
            catch (Exception Ex)
            {
                ExceptionHandler.HandleException(this, "_dravevioCtrl_CrtlStateChanged", Ex);
            }
        }

        /// <summary>
        /// Event handler that gets invoked when the <see cref="DRAVEVIO.Robotics.Controllers.Controller.CtrlOpModeChanged"/> event is triggered in <see cref="DRAVEVIO.Robotics.Controllers.Controller"/>.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">a <see cref="DRAVEVIO.Robotics.Controllers.OperatingModeChangedEventArgs"/> object with data about the event.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _dravevioCtrl_CrtlOpModeChanged(object sender, OperatingModeChangedEventArgs e)
        {
            try
            {
                // An operating-mode change affects the Init check in UpdateMenuButtons and the
                // mode checks done on click.
                if (InvokeRequired)
                {
                    OperatingModeChangedEventHandler handler = _dravevioCtrl_CrtlOpModeChanged;
                    object[] o = { sender, e };
                    Invoke(handler, o);
                }
                else
                {
                    UpdateMenuButtons();
                }
            }
            catch (Exception Ex)
            {
                ExceptionHandler.HandleException(this, "_dravevioCtrl_CrtlOpModeChanged", Ex);
            }
        }

        /// <summary>
        /// Event handler that gets invoked when the <see cref="DRAVEVIO.Robotics.Controllers.Controller.RapidExecStatusChanged"/> event is triggered in <see cref="DRAVEVIO.Robotics.Controllers.Controller"/>.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">a <see cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ExecutionStatusChangedEventArgs"/> object with data about the event.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _dravevioCtrl_RapidExecStatusChanged(object sender, ExecutionStatusChangedEventArgs e)
        {
            try
            {
                // RAPID starting or stopping decides which sequence-menu case applies and whether
                // the run state icon changes.
                if (InvokeRequired)
                {
                    ExecutionStatusChangedEventHandler handler = _dravevioCtrl_RapidExecStatusChanged;
                    object[] o = { sender, e };
                    Invoke(handler, o);
                }
                else
                {
                    UpdateMenuButtons();
                }
            }
            catch (Exception Ex)
            {
                ExceptionHandler.HandleException(this, "_dravevioCtrl_RapidExecStatusChanged", Ex);
            }
        }

        /// <summary>
        /// Event handler that gets invoked when the close output signal changes.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">a <see cref="DRAVEVIO.Robotics.Controllers.IOSystemDomain.SignalChangedEventArgs"/> object with data about the event.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _sigCloseOutPut_Changed(object sender, SignalChangedEventArgs e)
        {
            try
            {
                // Repaints the state boxes when the close output changes; UpdateValveState reads
                // both outputs each time.
                if (InvokeRequired)
                {
                    SignalChangedEventHandler handler = _sigCloseOutPut_Changed;
                    object[] o = { sender, e };
                    Invoke(handler, o);
                }
                else
                {
                    UpdateValveState();
                }
            }
            catch (Exception Ex)
            {
                ExceptionHandler.HandleException(this, "_sigCloseOutPut_Changed", Ex);
            }
        }

        /// <summary>
        /// Event handler that gets invoked when the open output signal changes.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">a <see cref="DRAVEVIO.Robotics.Controllers.IOSystemDomain.SignalChangedEventArgs"/> object with data about the event.</param>        
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _sigOpenOutput_Changed(object sender, SignalChangedEventArgs e)
        {
            try
            {
                // Marshals to the UI thread and repaints both state boxes through
                // UpdateValveState.
                if (InvokeRequired)
                {
                    SignalChangedEventHandler handler = _sigCloseOutPut_Changed;
                    object[] o = { sender, e };
                    Invoke(handler, o);
                }
                else
                {
                    UpdateValveState();
                }
            }
            catch (Exception Ex)
            {
                ExceptionHandler.HandleException(this, "_sigOpenOutput_Changed",Ex);
            }
        }

        /// <summary>
        /// Event handler that gets invoked when the tool code changes
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">a <see cref="DRAVEVIO.Robotics.Controllers.IOSystemDomain.SignalChangedEventArgs"/> object with data about the event.</param>  
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _sigToolCode_Changed(object sender, DRAVEVIO.Robotics.Controllers.IOSystemDomain.SignalChangedEventArgs e)
        {
            try
            {
                // Ignored while _bInitialize is true, so a tool-code change during construction or
                // a task switch does not start a second rebuild. Otherwise a new tool code
                // rebuilds the whole page, because every list is filtered by it.
                if (_bInitialize) return;

                if (InvokeRequired)
                {
                    SignalChangedEventHandler handler = _sigToolCode_Changed;
                    object[] o = { sender, e };
                    Invoke(handler, o);
                }
                else
                {
                    UpdateGripperPage();
                }
            }
            catch (Exception Ex)
            {
                ExceptionHandler.HandleException(this, "_sigToolCode_Changed",Ex);
            }
        }
        #endregion

        //-----------------------------------------------------------------------------
        // ITpsViewActivation Members
        //-----------------------------------------------------------------------------               
        /// <summary>
        /// Activates the gripper view 
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Activate()
        {
            try
            {
                //subscribe events
                if (_dravevioCtrl != null)
                {
                    // Controller handlers are added on every call, so each Activate must be
                    // balanced by a Deactivate to avoid duplicate handlers. The menu and state
                    // boxes are then brought up to date, since state may have changed while the
                    // view was inactive.
                    _dravevioCtrl.CtrlOpModeChanged += _dravevioCtrl_CrtlOpModeChanged;
                    _dravevioCtrl.CtrlStateChanged += _dravevioCtrl_CrtlStateChanged;
                    _dravevioCtrl.RapidExecStatusChanged += _dravevioCtrl_RapidExecStatusChanged;
                    UpdateMenuButtons();
                    UpdateValveState();
                }
                // Signal handlers are added back only on later activations; during construction
                // and task switches they were already attached by AssignToolCodeSignal and the
                // actuator selection.
                if (!_bInitialize)
                {
                    if (_sigToolCode != null)
                    {
                        _sigToolCode.Changed += _sigToolCode_Changed;
                    }
                    if (_sigOpenOutput != null)
                    {
                        _sigOpenOutput.Changed += _sigOpenOutput_Changed;
                    }
                    if (_sigCloseOutPut != null)
                    {
                        _sigCloseOutPut.Changed += _sigCloseOutPut_Changed;
                    }
                }
                // Sensor panels and part sensor items are activated as well, matching what
                // Deactivate turns off.
                if (_gspSensors != null)
                {
                    foreach (GripSignalPanel gsp in _gspSensors)
                        gsp.Activate();
                }
                if (lsvPartSensors != null)
                {
                    for (int i = 0; i < lsvPartSensors.Items.Count; i++)
                    {
                        SignalListViewItem item = lsvPartSensors.Items[i] as SignalListViewItem;
                        if (item != null)
                            item.Activate();
                    }
                }
            }
            catch (Exception Ex)
            {
                ExceptionHandler.HandleException(this, "Activate",Ex);
            }
        }

        /// <summary>
        /// Deactivates the gripper view 
        /// </summary>        
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Deactivate()
        {
            try
            {
                //usubscribe events
                if ( _dravevioCtrl != null )
                {
                    // Removes every handler that Activate adds, including those on the tool-code
                    // and valve signals, and deactivates the sensor panels and part sensor items.
                    _dravevioCtrl.CtrlOpModeChanged -= _dravevioCtrl_CrtlOpModeChanged;
                    _dravevioCtrl.CtrlStateChanged -= _dravevioCtrl_CrtlStateChanged;
                    _dravevioCtrl.RapidExecStatusChanged -= _dravevioCtrl_RapidExecStatusChanged;
                }
                if (_sigToolCode != null)
                {
                    _sigToolCode.Changed -= _sigToolCode_Changed;
                }
                if (_sigOpenOutput != null)
                {
                    _sigOpenOutput.Changed -= _sigOpenOutput_Changed;
                }
                if (_sigCloseOutPut != null)
                {
                    _sigCloseOutPut.Changed -= _sigCloseOutPut_Changed;                    
                }
                if (_gspSensors != null)
                {
                    foreach (GripSignalPanel gsp in _gspSensors)
                        gsp.Deactivate();
                }
                if (lsvPartSensors != null)
                {
                    for (int i = 0; i < lsvPartSensors.Items.Count; i++)
                    {
                        SignalListViewItem item = lsvPartSensors.Items[i] as SignalListViewItem;
                        if (item != null)
                            item.Deactivate();
                    }
                }
            }
            catch (Exception Ex)
            {
                ExceptionHandler.HandleException(this, "Deactivate",Ex);
            }
        }

    }
}
#pragma warning restore 1591
