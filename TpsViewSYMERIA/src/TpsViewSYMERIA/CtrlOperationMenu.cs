/*
 * Shows one of four overlapping list menus (start, action, stop, continue) on the pendant, chosen
 * from the controller state, the task's cycle state and its execution state. The constructor
 * builds the fixed items and the per-cycle items and subscribes to task events. Activate and
 * Deactivate add and remove the controller and execution-state handlers. Every handler moves to
 * the UI thread and calls UpdateMenu, which maps the states to a MenuType and passes it to
 * ActivateMenu; ActivateMenu enables the items, shows that menu and raises MenuTextChanged. Clicks
 * set the task's next cycle, start or stop the program, request a home run or a stop after the
 * cycle, or toggle the cell mode, often through confirmation boxes whose closed callbacks finish
 * the action and use the shared _mnuSelection and _iCurrentNextCycle fields.
 */
using System;
using String = System.String;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Resources;

namespace TpsViewSYMERIA
{
    /// <summary>
	/// Operation menu
	/// </summary>
    internal class CtrlOperationMenu : TpsControl, ITpsViewActivation
    {
        /// <summary>
        /// Eventhandler for MenuTextChanged eventrs
        /// </summary>
        internal event EventHandler<MenuTextChangedEventArgs> MenuTextChanged;
        /// <summary>
        /// TextChanged event
        /// </summary>
        /// <param name="menuText"></param>
        public void OnMenuTextChanged(string menuText) 
        {
            // Raises the event only when someone has subscribed. ActivateMenu calls it with the
            // localized heading of the menu it has just shown, so the host can label the menu.
            if (MenuTextChanged != null)
            {
                MenuTextChanged(this, new MenuTextChangedEventArgs(menuText));
            }
            
        }//OnMenuTextChanged
        
        // Menu Controls
        private CtrlListMenu          _mnuActiveMenu;
        /// <summary>
        /// The four menus are each created once in InitializeBasicMenu at the same location and
        /// maximum size. ShowMenu keeps exactly one of them visible.
        /// </summary>
        private CtrlListMenu          _mnuCtrlStart;
        private CtrlListMenu          _mnuCtrlStop;
        private CtrlListMenu          _mnuCtrlAction;
        private CtrlListMenu          _mnuCtrlContinue;
        
        // Objects
        private RapidTask          _rapTask;
        /// <summary>
        /// Taken from DravevioController.GetInstance() in the constructor and set to null in Dispose;
        /// UpdateMenu returns early once it is null.
        /// </summary>
        private DravevioController      _dravevioCtrl;
        /// <summary>
        /// The same item instance can sit in several menus; the home-run item is added to all four,
        /// so a single Click handler serves every menu.
        /// </summary>
        private CtrlMenuItem       _mniHomeRun;
        private CtrlTwoStateMenuItem _mniChangeOpMode;
        private CtrlMenuItem       _mniStopAfterCycle;
        private CtrlMenuItem       _mniProgStop;
        /// <summary>
        /// A two-state item whose first text starts the program and whose second text stops it.
        /// ActivateMenu sets SecondStateActive from the execution state, and MniProgStartClick
        /// reads it to choose between stop and start.
        /// </summary>
        private CtrlTwoStateMenuItem _mniProgStart;
        /// <summary>
        /// The operator's last choice. FrmCycleStartDialogClosed reads it when the start box is
        /// cancelled: HomeRun resets the home-run request and StartCycle clears the queued cycle.
        /// </summary>
        private MenuSelection       _mnuSelection;
        
        /// <summary>
        /// Set by the click and dialog handlers. Only HomeRun and StartCycle get any rollback when
        /// the start box is cancelled.
        /// </summary>
        private enum MenuSelection
        {
            None,
            HomeRun,
            StopAfterCycle,
            StartCycle,
            ActionCycle
        }

        /// <summary>
        /// Enum of menu types
        /// </summary>
        private enum MenuType
        {
            /// <summary>
            /// Start menu
            /// </summary>
            Start,
            /// <summary>
            /// Action menu
            /// </summary>
            Action,
            /// <summary>
            /// Stop menu
            /// </summary>
            Stop,
            /// <summary>
            /// Continue menu
            /// </summary>
            Continue
        }
        
        //Dialog
		private ViewCycleData	    _frmCycleDataSetting;

        
        //Controls
        private Control             _viewControl;
        /// <summary>
        /// Created on demand by the start-dialog methods and reused while it exists.
        /// HideStartDialog and Dispose close it, dispose it and set it to null, so there is never
        /// more than one.
        /// </summary>
        private CycleStartMessageBox _frmCycleStartMessageBox;

        // Private variables
        private readonly Point      _ptMaxLocation;
        /// <summary>
        /// Passed to each menu when it is created and replaced by MaxSize, which also forwards the
        /// new value to every existing menu.
        /// </summary>
        private Size                _szMaxSize;
        /// <summary>
        /// Holds the task's queued next-cycle index while an action-cycle confirmation box is open,
        /// so a No answer can restore it; -1 means nothing was queued.
        /// </summary>
        private int                 _iCurrentNextCycle;
        
        // flags
        private readonly bool       _bIsMultiMove;
        /// <summary>
        /// Read once at construction. It decides whether the cycle items get a settings button and
        /// the MenuItemSettingButtonClick handler, and it is never re-read if the grant changes.
        /// </summary>
        private readonly bool       _bCycleSettingAllowed;

        #region Constructors

        /// <summary>
		/// Contructor
		/// </summary>
		/// <param name="viewControl">Hosting control</param>
		/// <param name="task">Rapid task</param>
        /// <param name="locX">Control x-pos</param>
        /// <param name="locY">Control y-pos</param>
        /// <param name="maxSize">Max size for control</param>
		public CtrlOperationMenu(Control viewControl, RapidTask task, int locX, int locY, Size maxSize)
		{
            // Fields are assigned before InitializeBasicMenu because it reads _rapTask,
            // _ptMaxLocation and _szMaxSize. The start menu is made active before
            // UpdateDynamicMenuItems so its finally block resizes it. The task events are attached
            // last, so none of their handlers can run against menus that are not yet built.
            try
            {
                _viewControl = viewControl;
                _rapTask = task;
                // Fixed for the lifetime of the control. It selects the multi-task path when
                // starting a cycle, when setting the program pointer to main and when showing the
                // start dialog.
                _bIsMultiMove = _rapTask.Kernel.IsMultiMoveSystem;
                _ptMaxLocation = new Point(locX, locY);
                _szMaxSize = maxSize;
                _dravevioCtrl = DravevioController.GetInstance();

                // Checked once for the current user; later changes to that user's grants are not
                // seen by this control.
                _bCycleSettingAllowed = UserAuthorization.CheckApplicationGrant(ApplicationGrant.CycleSetting);

                //Add basic menus
                InitializeBasicMenu();

                //Add changeable menus
                _mnuActiveMenu = _mnuCtrlStart;
                UpdateDynamicMenuItems();

                //Add eventhandlers
                _rapTask.ProgramPointerChanged += RapTaskProgramPointerChanged;                  //Changes in main
                // These five task handlers are removed again in Dispose. The controller and
                // execution-state handlers are attached in Activate instead.
                _rapTask.CtrlMenudataChanged += RapTaskDataChanged;                              //Changes in config
                _rapTask.CellOperationModeChanged += RapTaskCellOperationModeChanged;                 //Changes in runwithrobot
                _rapTask.UpdateControlMenu += RapTaskUpdateControlMenu;
                _rapTask.PartdataChanged += _rapTask_PartDataChanged;
            }
            catch (Exception ex)
            {
                // Logs through ExceptionHandler and then rethrows the original exception, so a
                // failed construction still reaches the caller.
                ExceptionHandler.ReThrowException(this, "CtrlOperationMenu", ex);
                throw;
            }
        }
	    #endregion

		#region Manually added code - Do not remove !!
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// CtrlOperationMenu
			// 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.Size = new Size(210, 280);
			this.ResumeLayout(false);

        }
        #endregion

        #region Menu initialisation

        /// <summary>
        /// The null checks create each menu only once. The items below are created on every call.
        /// The start menu starts out visible and the other three start out hidden until ShowMenu
        /// picks one.
        /// </summary>
        private void InitializeBasicMenu()
        {
            try
            {
                //Control menus
                if (_mnuCtrlStart == null)
                {
                    // All four menus get the same location and maximum size, so they overlay each
                    // other; the BringToFront call in ShowMenu keeps the chosen menu on top.
                    _mnuCtrlStart = new CtrlListMenu(_ptMaxLocation, _szMaxSize, 5, 65);
                    _mnuCtrlStart.Text = GRM.GetString("TXT_MENU_START");
                    _mnuCtrlStart.Font = TpsFont.Font10b;
                    _mnuCtrlStart.Visible = true;
                    this.Controls.Add(_mnuCtrlStart);
                }

                if (_mnuCtrlAction == null)
                {
                    _mnuCtrlAction = new CtrlListMenu(_ptMaxLocation, _szMaxSize, 5, 65);
                    _mnuCtrlAction.Text = GRM.GetString("TXT_MENU_ACTION");
                    _mnuCtrlAction.Font = TpsFont.Font10b;
                    _mnuCtrlAction.Visible = false;
                    this.Controls.Add(_mnuCtrlAction);
                }

                if (_mnuCtrlStop == null)
                {
                    _mnuCtrlStop = new CtrlListMenu(_ptMaxLocation, _szMaxSize, 5, 65);
                    _mnuCtrlStop.Text = GRM.GetString("TXT_MENU_STOP");
                    _mnuCtrlStop.Font = TpsFont.Font10b;
                    _mnuCtrlStop.Visible = false;
                    this.Controls.Add(_mnuCtrlStop);
                }
                if (_mnuCtrlContinue == null)
                {
                    _mnuCtrlContinue = new CtrlListMenu(_ptMaxLocation, _szMaxSize, 5, 65);
                    _mnuCtrlContinue.Text = GRM.GetString("TXT_MENU_CONTINUE");
                    _mnuCtrlContinue.Font = TpsFont.Font10b;
                    _mnuCtrlContinue.Visible = false;
                    this.Controls.Add(_mnuCtrlContinue);
                }
                // Stop immediately
                _mniProgStop = new CtrlMenuItem(GRM.GetString("TXT_MENU_STOP_IMMEDIATELY"), "", false, true, null);
                _mniProgStop.EnableImageIndex = 8; //new
                _mniProgStop.DisableImageIndex = 9; //new
                _mniProgStop.Click += MniProgStopClick;
                // The same immediate-stop item goes into both the stop menu and the action menu,
                // so MniProgStopClick runs from either menu.
                _mnuCtrlStop.AddMenuItem(_mniProgStop);
                _mnuCtrlAction.AddMenuItem(_mniProgStop);

                //Start and start with powered
                _mniProgStart = new CtrlTwoStateMenuItem(GRM.GetString("TXT_MENU_PROG_START"), GRM.GetString("TXT_MENU_STOP_IMMEDIATELY"), "", false, true, null);
                _mniProgStart.EnableImageIndex = 12; //new
                _mniProgStart.DisableImageIndex = 13; //new
                _mniProgStart.SecondStateImageIndex = 8;//new
                // The item starts in its first (start) state. The same instance goes into the
                // continue menu here and may also go into the start menu below.
                _mniProgStart.SecondStateActive = false;
                _mniProgStart.Click += MniProgStartClick;
                _mnuCtrlContinue.AddMenuItem(_mniProgStart);

                // The plain start item is added to the start menu only when the task has no cycles
                // or when a GiCycleIndex is configured; otherwise the cycle items take its place.
                // The finally block of UpdateDynamicMenuItems later adds or removes it again,
                // depending on whether any cycle items were created.
                if (_rapTask.CycleDataList.Count == 0 || !String.IsNullOrEmpty(_rapTask.ConfigProgramSelect.GiCycleIndex))
                {
                    _mnuCtrlStart.AddMenuItem(_mniProgStart);
                }

                // Home run button
                if (_rapTask.UseHomerunButton)
                {
                    // When enabled by the task, the home-run item is added to all four menus, so
                    // it can be reached in every state. UpdateHomeRunButton decides whether it is
                    // enabled.
                    _mniHomeRun = new CtrlMenuItem(GRM.GetString("TXT_MENU_HOMERUN"), "", false, true, null);
                    _mniHomeRun.EnableImageIndex = 6; //new
                    _mniHomeRun.DisableImageIndex = 7; //new
                    _mniHomeRun.Click += MniHomeRunClick;
                    _mnuCtrlContinue.AddMenuItem(_mniHomeRun);
                    _mnuCtrlAction.AddMenuItem(_mniHomeRun);
                    _mnuCtrlStart.AddMenuItem(_mniHomeRun);
                    _mnuCtrlStop.AddMenuItem(_mniHomeRun);
                }

                // Stop cycle button
                if (_rapTask.UseStopCycleButton)
                {
                    // The stop-after-cycle item exists only in the action menu. ActivateMenu and
                    // StopAfterCycleDialogClosed enable it only while RequestEndOfCycle is 0.
                    _mniStopAfterCycle = new CtrlMenuItem(GRM.GetString("TXT_MENU_STOP_CYCLE"), "", false, true, null);
                    _mniStopAfterCycle.EnableImageIndex = 10; //new
                    _mniStopAfterCycle.DisableImageIndex = 11; //new
                    _mniStopAfterCycle.Click += MniStopAfterCycleClick;
                    _mnuCtrlAction.AddMenuItem(_mniStopAfterCycle);
                }

                // The mode toggle is created only when mode changes are allowed and NoCellOpMode
                // is false, and it is added to the start and continue menus. Its initial state
                // comes from UpDateCellOpModeButton. _mnuActiveMenu is still null at this point,
                // so that method's RefreshAll step is skipped.
                if (_rapTask.OpModeChangingAllowed && !_rapTask.ConfigApiCommand.NoCellOpMode)
                {
                    _mniChangeOpMode = new CtrlTwoStateMenuItem(GRM.GetString("TXT_MENU_RUNWITHROBOT"), GRM.GetString("TXT_MENU_RUNWITHOUTROBOT"), "", false, true, null);
                    _mniChangeOpMode.EnableImageIndex = 2; //new
                    _mniChangeOpMode.DisableImageIndex = 1; //new
                    _mniChangeOpMode.SecondStateImageIndex = 3;//new
                    _mniChangeOpMode.SecondStateActive = false;
                    _mniChangeOpMode.Click += MniChangeOpModeClick;
                    _mnuCtrlStart.AddMenuItem(_mniChangeOpMode);
                    _mnuCtrlContinue.AddMenuItem(_mniChangeOpMode);
                    //Set enabled in base supervision
                    UpDateCellOpModeButton();
                }
            }
            catch (Exception ex)
            {
                // Rethrows after logging, so the constructor's own catch logs the failure a second
                // time and rethrows again.
                ExceptionHandler.ReThrowException(this, "InitializeBasicMenu", ex);
                throw;
            }

        }//InitializeMenu

        /// <summary>
        /// Detaches the click handlers and clears the Tag (the CycleData) of every cycle item
        /// before the lists are emptied, so discarded items keep no reference to this control's
        /// handlers or to task data. Only the start menu and the action menu hold cycle items.
        /// </summary>
        private void ClearDynamicMenus()
        {
            try
            {
                // The foreach casts every entry to CtrlMenuItem; the settings-button handler is
                // removed only from items that have a button, which matches how
                // UpdateDynamicMenuItems attaches it.
                foreach (CtrlMenuItem Item in _mnuCtrlStart.DynamicMenuList.Items)
                {
                    Item.Tag = null;
                    Item.Click -= StartMenuItemClick;
                    if (Item.HasButton)
                    {
                        Item.MenuButtonClick -= MenuItemSettingButtonClick;
                    }
                }

                foreach (CtrlMenuItem Item in _mnuCtrlAction.DynamicMenuList.Items)
                {
                    Item.Tag = null;
                    Item.Click -= ActionMenuItemClick;
                    if (Item.HasButton)
                    {
                        Item.MenuButtonClick -= MenuItemSettingButtonClick;
                    }
                }

                _mnuCtrlStart.ClearDynamicMenu();
                _mnuCtrlAction.ClearDynamicMenu();
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "ClearDynamicMenus", ex);
                throw;
            }
        }//ClearDynamicMenus

        /// <summary>
        /// Rebuilds the cycle items from scratch: it first clears the old ones, then adds one item
        /// per eligible cycle. The finally block runs on both early returns and on exceptions, and
        /// it always reconciles the plain start item and resizes the menus.
        /// </summary>
        private void UpdateDynamicMenuItems()
        {
            try
            {
                ClearDynamicMenus();
                //Special case for run production choose month or production
                if (!(String.IsNullOrEmpty(_rapTask.ConfigProgramSelect.GiCycleIndex)) && (!_rapTask.TestMode))
                {
                    // When a GiCycleIndex is configured and the task is not in test mode, no cycle
                    // items are built. The start menu then holds only the plain start item that
                    // the finally block adds back.
                    return;
                }

                //Special case Part input data has no Cycle alternative
                if (_rapTask.CurrentPartData.NoCyclesUsed)
                {
                    // When the current part data uses no cycles, both cycle lists stay empty.
                    // EnableDynamicMenu disables them for the same reason.
                    return;
                }

                //Loop cycle list
                for (int i = 0; i < _rapTask.CycleDataList.Count; i++)
                {
                    // Cycles are taken in list order, so the items appear in the same order as
                    // CycleDataList.
                    CycleData CycleData = _rapTask.CycleDataList[i];
                    // Periodical cycles never get a menu item.
                    if (CycleData.CycleType != CycleType.Periodical)
                    {
                        //If pre select only one action cycle is allowed
                        if ((_rapTask.PreSelectedCycleIndex <= 0) || (CycleData.CycleType == CycleType.CycleCountAction))
                        {
                            // When a cycle is preselected (PreSelectedCycleIndex > 0), only
                            // CycleCountAction cycles are listed. Example: the list [Continuous,
                            // CycleCountAction, Periodical] with PreSelectedCycleIndex 2 yields
                            // just the action item, so the start menu is empty and gets the plain
                            // start item.
                            string strInfoText = GetCycleInfoString(CycleData);

                            //Create new item for cycle control menu
                            CtrlMenuItem menu;
                            // CycleCountAction cycles go into the action menu and are handled by
                            // ActionMenuItemClick; every other non-periodical type goes into the
                            // start menu and is handled by StartMenuItemClick. The CycleData is
                            // stored as the item's tag, and the click handlers read it back from
                            // there.
                            if (CycleData.CycleType == CycleType.CycleCountAction)
                            {
                                menu = _mnuCtrlAction.AddDynamicMenuItem(CycleData.Name, CycleData.Image, strInfoText, _bCycleSettingAllowed, CycleData, true);
                                menu.Click += ActionMenuItemClick;
                            }
                            else
                            {
                                menu = _mnuCtrlStart.AddDynamicMenuItem(CycleData.Name, CycleData.Image, strInfoText, _bCycleSettingAllowed, CycleData, true);
                                menu.Click += StartMenuItemClick;
                            }
                            // The settings button gets a handler only when cycle settings are
                            // allowed; the same flag was passed when the item was created.
                            if(_bCycleSettingAllowed)
                            {
                                menu.MenuButtonClick += MenuItemSettingButtonClick;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "UpdateDynamicMenuItems", ex);
                throw;
            }
            finally
            {
                // An empty start list brings back the plain start item, so the start menu is never
                // without a way to start. Any cycle item removes the plain start item.
                if (_mnuCtrlStart.DynamicMenuList.Items.Count == 0)
                {
                    _mnuCtrlStart.AddMenuItem(_mniProgStart, true);
                }
                else
                {
                    _mnuCtrlStart.RemoveMenuItem(_mniProgStart);
                }
                // Both cycle menus are resized after their contents change, and the active menu is
                // resized too if it is one of the other two.
                _mnuCtrlStart.SetMenuSize();
                _mnuCtrlAction.SetMenuSize();
                
                if (_mnuActiveMenu != null)
                {
                    _mnuActiveMenu.SetMenuSize();
                }

            }
        }//UpdateDynamicMenuItems
        #endregion

        #region Menu management
        /// <summary>
        /// Updates the menu
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void UpdateMenu()
        {
            // Maps the current states to a menu and switches to it. Exceptions are only logged, so
            // after a failure the previously shown menu stays up.
            try
            {
                // After Dispose has set these fields to null, late event calls end here without
                // touching the menus.
                if (_rapTask == null || _dravevioCtrl == null)
                {
                    return;
                }

                //Get the cycle siutation
                CycleState cyclestate = _rapTask.CurrentCycleStatus;
                // Both states are read once at the start, so every branch below decides on the
                // same snapshot.
                ControllerState ctrlstatus = _dravevioCtrl.CtrlStatus;

                // The cycle state is only consulted under guard stop, with motors on, or when the
                // task has no program pointer; in any other controller state the start menu is
                // shown.
                if (ctrlstatus == ControllerState.GuardStop ||
                    ctrlstatus == ControllerState.MotorsOn || _rapTask.NoProgramPointer)
                {
                    // Control.Invoke runs ActivateMenu on the UI thread. When the caller is
                    // already on that thread, it runs the call directly and waits for it to
                    // finish.
                    switch (cyclestate)
                    {
                        case CycleState.Undefined:
                        case CycleState.BeforeInit:
                        case CycleState.AfterInit:
                            // Show continue menu
                            Invoke(new MenuUpdateEventHandler(ActivateMenu), new object[] { MenuType.Continue, cyclestate });
                            break;
                        case CycleState.WaitOrder:
                            //Only show start menu if no part data messages should be shown
                            if (_rapTask.TaskExecutionState != ExecutionState.Running)
                            {
                                // In WaitOrder with the task not running, empty part data leads to
                                // the continue menu instead of the start menu.
                                PartData CurrentPartData = _rapTask.CurrentPartData;
                                // Compares against PartData.Empty with Equals, so it depends on
                                // how PartData defines equality.
                                if(CurrentPartData.Equals(PartData.Empty))
                                {
                                    Invoke(new MenuUpdateEventHandler(ActivateMenu), new object[] { MenuType.Continue, cyclestate });            
                                    break;
                                }
                                
                            }
                            // Reached in WaitOrder while the task is running, or while it is not
                            // running but part data is set.
                            Invoke(new MenuUpdateEventHandler(ActivateMenu), new object[] { MenuType.Start, cyclestate });
                            break;
                        // In production, a running task shows the action menu (cycle items and
                        // stops), and a stopped task shows the continue menu.
                        case CycleState.RunProduction:
                            Invoke(new MenuUpdateEventHandler(ActivateMenu), new object[] { (_rapTask.TaskExecutionState == ExecutionState.Running ? MenuType.Action : MenuType.Continue), cyclestate });
                            break;
                        // During a home run, a running task shows the stop menu and a stopped task
                        // shows the continue menu.
                        case CycleState.Homerun:
                            if (_rapTask.TaskExecutionState == ExecutionState.Running)
                                // if running show stop menu
                            {
                                Invoke(new MenuUpdateEventHandler(ActivateMenu), new object[] { MenuType.Stop, cyclestate });
                            }
                            else
                                // if stopped, show continue menu
                            {
                                Invoke(new MenuUpdateEventHandler(ActivateMenu), new object[] { MenuType.Continue, cyclestate });
                            }
                            break;
                        // RunMenu and Error follow the same rule as the home run: stop menu while
                        // running, continue menu otherwise.
                        case CycleState.RunMenu:
                        case CycleState.Error:
                            Invoke(new MenuUpdateEventHandler(ActivateMenu), new object[] { (_rapTask.TaskExecutionState == ExecutionState.Running ? MenuType.Stop : MenuType.Continue), cyclestate });
                            break;
                        case CycleState.ProgEnd:
                            // show continue menu
                            Invoke(new MenuUpdateEventHandler(ActivateMenu), new object[] { MenuType.Continue, cyclestate });
                            break;
                        // Any cycle state not listed above falls back to the start menu.
                        default:
                            // Show start menu
                            Invoke(new MenuUpdateEventHandler(ActivateMenu), new object[] { MenuType.Start, cyclestate });
                            break;
                    }//switch cyclestate
                }//if ctrl state
                else
                {
                    // Show start menu
                    Invoke(new MenuUpdateEventHandler(ActivateMenu), new object[] { MenuType.Start, cyclestate });
                }

            }
            catch (Exception ex)
            {
                // Logged only, not rethrown, because this is called from event handlers and from
                // Show, MaxSize and Activate.
                ErrLog.WriteToLog(ErrorCategory.General, "CtrlOperationMenu.UpdateMenu", ex);
            }
        }//UpdateMenu

        /// <summary>
        /// Delegate
        /// </summary>
        /// <param name="menutype"></param>
        /// <param name="cyclestate"></param>
        private delegate void MenuUpdateEventHandler(MenuType menutype, CycleState cyclestate);

        /// <summary>
        /// Activates the menu
        /// </summary>
        /// <param name="menutype"></param>
        /// <param name="cyclestate"></param>
        private void ActivateMenu(MenuType menutype, CycleState cyclestate)
        {
            // Runs on the UI thread through Invoke from UpdateMenu. In every case it updates the
            // home-run item, records the chosen menu as active, shows it and raises
            // MenuTextChanged with its heading.
            try
            {
                // Once RAPID is executing, the cycle-start box has nothing left to do, so it is
                // closed and disposed.
                if (_dravevioCtrl.CtrlRapidExecStatus == ExecutionStatus.Running)
                {
                    HideStartDialog();
                }
                // Done before the switch because the home-run item sits in all four menus.
                UpdateHomeRunButton();

                switch (menutype)
                {
                    case MenuType.Action:
                        // The menu is resized only when the view actually switches to it; repeated
                        // updates of the same menu skip the resize.
                        if (_mnuActiveMenu != _mnuCtrlAction)
                        {
                            _mnuCtrlAction.SetMenuSize();
                        }
                        _mnuActiveMenu = _mnuCtrlAction;
                        EnableDynamicMenu(_mnuCtrlAction, cyclestate);
                        // Stop after cycle can be requested only once: it is disabled while
                        // RequestEndOfCycle is non-zero.
                        if (_mniStopAfterCycle != null)
                        {
                            _mniStopAfterCycle.Enabled = _rapTask.RequestEndOfCycle == 0;
                        }
                        ShowMenu(_mnuCtrlAction);
                        OnMenuTextChanged(GRM.GetString("TXT_MENU_ACTION"));
                        break;

                    case MenuType.Continue:
                        if (_mnuActiveMenu != _mnuCtrlContinue)
                        {
                            _mnuCtrlContinue.SetMenuSize();
                        }
                        _mnuActiveMenu = _mnuCtrlContinue;
                        // While running, the item shows its second (stop) state. It is enabled
                        // only when the task is Running or Stopped, so other states such as
                        // NoProgramPointer disable it.
                        if (_mniProgStart != null)
                        {
                            _mniProgStart.SecondStateActive =
                                _rapTask.TaskExecutionState == ExecutionState.Running;
                            _mniProgStart.Enabled =
                                _rapTask.TaskExecutionState == ExecutionState.Running ||
                                _rapTask.TaskExecutionState == ExecutionState.Stopped;
                        }
                        if (_mniChangeOpMode != null)
                        {
                            // The mode toggle is disabled when NoCellOpMode is set, or when the
                            // cell is not in production while the cycle state is RunProduction. In
                            // every other case it is enabled.
                            if (_rapTask.ConfigApiCommand.NoCellOpMode)
                            {
                                _mniChangeOpMode.Enabled = false;
                            }
                            else if ((_rapTask.CellOperationMode != CellModeType.Production) && (cyclestate == CycleState.RunProduction))
                            {
                                _mniChangeOpMode.Enabled = false;
                            }
                            else
                            {
                                _mniChangeOpMode.Enabled = true;
                            }
                        }
                        ShowMenu(_mnuCtrlContinue);
                        OnMenuTextChanged(GRM.GetString("TXT_MENU_CONTINUE"));
                        break;
                    
                    case MenuType.Stop:
                        // The stop menu changes no items of its own; only the home-run item was
                        // updated above.
                        if (_mnuActiveMenu != _mnuCtrlStop)
                        {
                            _mnuCtrlStop.SetMenuSize();
                        }
                        _mnuActiveMenu = _mnuCtrlStop;
                        ShowMenu(_mnuCtrlStop);
                        OnMenuTextChanged(GRM.GetString("TXT_MENU_STOP"));
                        break;
                    
                    default:
                        // This branch covers MenuType.Start. Here the mode toggle is always
                        // enabled and the start item follows the same Running/Stopped rule as in
                        // the continue menu.
                        if (_mnuActiveMenu != _mnuCtrlStart)
                        {
                            _mnuCtrlStart.SetMenuSize();
                        }
                        _mnuActiveMenu = _mnuCtrlStart;
                        EnableDynamicMenu(_mnuCtrlStart, cyclestate);
                        if (_mniChangeOpMode != null)
                        {
                            _mniChangeOpMode.Enabled = true;
                        }
                        if (_mniProgStart != null)
                        {
                            _mniProgStart.SecondStateActive =
                            _rapTask.TaskExecutionState == ExecutionState.Running;
                            _mniProgStart.Enabled =
                                _rapTask.TaskExecutionState == ExecutionState.Running ||
                                _rapTask.TaskExecutionState == ExecutionState.Stopped;
                        }
                        ShowMenu(_mnuCtrlStart);
                        OnMenuTextChanged(GRM.GetString("TXT_MENU_START"));
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "ActivateMenu", ex);
                throw;
            }
        }

        private void ShowMenu(CtrlListMenu menu)
        {
            try
            {
                // All four menus are hidden first and only the requested one is shown, so exactly
                // one menu is visible at a time.
                _mnuCtrlStart.Hide();
                _mnuCtrlStop.Hide();
                _mnuCtrlAction.Hide();
                _mnuCtrlContinue.Hide();
                menu.Show();
                // The menus share one location, so the shown menu is brought to the top and fully
                // redrawn.
                menu.BringToFront();
                menu.RefreshAll();
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "ShowMenu", ex);
                throw;
            }
        }
        #endregion

        #region Menu updating
        /// <summary>
        /// The item is enabled when RobotInHome is 0. A running task disables it unless
        /// ConfigHomerun.AbortProgram is set. If it is not disabled that way, RunProduction and
        /// RunMenu enable it even when the robot is home. Example: RobotInHome 1, task stopped,
        /// RunProduction gives enabled; RobotInHome 0, running, AbortProgram false gives disabled.
        /// </summary>
        private void UpdateHomeRunButton()
        {
            try
            {
                if (_mniHomeRun != null)
                {
                    _mniHomeRun.Enabled = _rapTask.RobotInHome == 0;
                    if (_rapTask.TaskExecutionState == ExecutionState.Running && !_rapTask.ConfigHomerun.AbortProgram)
                    {
                        _mniHomeRun.Enabled = false;
                    }
                    else
                    {
                        // The cycle status is read again here instead of using UpdateMenu's
                        // snapshot, because this method is also called from
                        // UpDateCellOpModeButton.
                        CycleState Cs = _rapTask.CurrentCycleStatus;
                        if (Cs == CycleState.RunProduction || Cs == CycleState.RunMenu)
                        {
                            _mniHomeRun.Enabled = true;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "UpdateHomeRunButton", ex);
                throw;
            }
        }

        /// <summary>
        /// Sets DynamicMenuEnabled on the given menu from task state. Only the start menu and the
        /// action menu can end up enabled; any other menu gets false.
        /// </summary>
        private void EnableDynamicMenu(CtrlListMenu menu, CycleState cyclestate)
        {
            try
            {
                //Dynamic menus only active in Control menu Start and Action
                if(_rapTask.CurrentPartData.NoCyclesUsed)
                {
                    // Part data without cycles disables the list on every menu, before any other
                    // check.
                    menu.DynamicMenuEnabled = false;
                    return;
                }

                bool bEnableMenu = false;
                if ((menu == _mnuCtrlStart))
                {
                    //Start menu
                    if (_rapTask.ConfigApiPosition.CheckProdStartPos &&
                        (_rapTask.RobotInHome != 1) && (_rapTask.RobotInSafe != 1))
                    {
                        // With the start-position check configured, the cycle list stays disabled
                        // unless RobotInHome or RobotInSafe equals 1.
                        bEnableMenu = false;
                    }
                    else if ((_rapTask.CellOperationMode == CellModeType.Production) || _rapTask.ConfigApiCommand.NoCellOpMode)
                    {
                        // Start items are enabled only in production (or with NoCellOpMode), with
                        // no next cycle queued (Index <= 0), with part data present, and with no
                        // end-of-cycle request (RequestEndOfCycle <= 0). Example: production,
                        // Index -1, part data set, RequestEndOfCycle 0 gives enabled; a queued
                        // cycle with Index 3 gives disabled.
                        if (_rapTask.NextCycleData.Index <= 0)
                        {
                            if (!_rapTask.CurrentPartData.Equals(PartData.Empty))
                            {
                                if (_rapTask.RequestEndOfCycle <= 0)
                                    bEnableMenu = true;
                            }
                        }
                    }
                }
                else if (menu == _mnuCtrlAction)
                {
                    // Action items are enabled only in production (or with NoCellOpMode), in
                    // RunProduction, while the running cycle is not itself a CycleCountAction, and
                    // with RequestEndOfCycle <= 0.
                    if ((_rapTask.CellOperationMode == CellModeType.Production) || _rapTask.ConfigApiCommand.NoCellOpMode)
                    {
                        if (cyclestate == CycleState.RunProduction)
                        {
                            if(!_rapTask.CurrentPartData.NoCyclesUsed)
                            {
                                if ((_rapTask.CurrentCycleData.CycleType != CycleType.CycleCountAction) && (_rapTask.RequestEndOfCycle <= 0))
                                    bEnableMenu = true;
                            }
                        }
                    }
                }
                // A single assignment at the end, so every path that does not return early writes
                // the result, including false for unmatched menus.
                menu.DynamicMenuEnabled = bEnableMenu;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "EnableDynamicMenu", ex);
                throw;
            }
        }

        /// <summary>
        /// Builds the second text line of a cycle item. An empty name gives an empty string,
        /// Periodical gives the continuous text, and any other type gives the formatted cycle count
        /// plus, for Continuous and CycleCountStart, a new line with either the continue text or
        /// the go-home text.
        /// </summary>
        private string GetCycleInfoString(CycleData cycle)
        {
            StringBuilder infoString = new StringBuilder();
            try
            {
                if(String.IsNullOrEmpty(cycle.Name))
                {
                    return String.Empty;
                }

                if (cycle.CycleType == CycleType.Periodical)
                {
                    return GRM.GetString("TXT_BTN_CONTINUOUS");
                }

                // NoOfExecCycles is formatted into the localized pattern with the invariant
                // culture.
                infoString.Append(String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_BTN_CYCLES"), cycle.NoOfExecCycles));

                //Add continue/ go home info
                if (cycle.CycleType == CycleType.Continuous ||
                    cycle.CycleType == CycleType.CycleCountStart)
                {
                    // Example: CycleCountStart with NoOfExecCycles 3 and ContinueIndex 0 gives the
                    // cycles text for 3, then a line break, then the go-home text; with
                    // ContinueIndex 2 it ends with the continue text instead.
                    infoString.Append("\r\n");
                    infoString.Append((cycle.ContinueIndex > 0) ? GRM.GetString("TXT_BTN_CONTINUE") : GRM.GetString("TXT_BTN_GOHOME"));
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "GetCycleInfoString", ex);
                throw;
            }
            return infoString.ToString();
        }

        /// <summary>
        /// Shows the control
        /// </summary>
        public new void Show()
        {
            try
            {
                // Declared with new, so this runs only when called through this type; a call
                // through a Control reference runs the base Show and skips the menu update.
                base.Show();
                BringToFront();
                // The menu is chosen after the control becomes visible, so the first view already
                // matches the current state.
                UpdateMenu();
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "Show", ex);
                throw;
            }
        }//Show

        /// <summary>
        /// Hides the control
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public new void Hide()
        {
            try
            {
                // The active menu is hidden and the start box is closed before the control itself
                // is hidden. Errors are handled here and not rethrown.
                if (_mnuActiveMenu != null)
                {
                    _mnuActiveMenu.Hide();
                }
                HideStartDialog();
                base.Hide();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "Hide", ex);
            }
        }

        #endregion

        #region Dialog Handline
        /// <summary>
        /// Show dialog for set pp to main
        /// </summary>
        private void DialogPPtoMain()
        {
            // Builds the task list for the message. A single task uses its own name. With multiple
            // tasks, the name of each task without a program pointer is appended, and a ';'
            // follows each name that is not at the last index. Example: two tasks A and B, both
            // without a program pointer, give "A;B".
            StringBuilder firstNotResetTaskName = (_bIsMultiMove ? new StringBuilder() : new StringBuilder(_rapTask.TaskName));
            if (_bIsMultiMove)
            {
                for(int i = 0; i < _rapTask.Kernel.RapidTasks.Count; ++i)
                {
                    if(_rapTask.Kernel.RapidTasks[i].TaskExecutionState == ExecutionState.NoProgramPointer)
                    {
                        firstNotResetTaskName.Append(_rapTask.Kernel.RapidTasks[i].TaskName);
                        if(i < (_rapTask.Kernel.RapidTasks.Count-1))
                        {
                            firstNotResetTaskName.Append(";");
                        }
                    }
                }
            }
            // The box is not modal to this code: PPtoMainDialogClosed receives the answer and does
            // the reset.
            GTPUMessageBox.Show(null, PPtoMainDialogClosed, String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_START_WITHOUT_PP"), firstNotResetTaskName), GRM.GetString("TXT_DLG_RESET_PP_TITLE"), MessageBoxIcon.Question, MessageBoxButtons.YesNo);
        }

        /// <summary>
        /// PP to main dialog button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void PPtoMainDialogClosed(object sender, MessageBoxEventArgs e)
        {
            // Pending window messages are processed first, so the closed box is gone from the
            // screen before the controller calls.
            Application.DoEvents();
            if (e.DialogResult == DialogResult.Yes)
            {
                try
                {
                    // With multiple tasks, only the tasks that have no program pointer are moved
                    // to main; the others keep their position.
                    if (_bIsMultiMove)
                    {
                        foreach (RapidTask rapTask in _rapTask.Kernel.RapidTasks)
                        {
                            if (rapTask.TaskExecutionState == ExecutionState.NoProgramPointer)
                            {
                                rapTask.PPtoMain();
                            }
                        }
                    }
                    else
                    {
                        _rapTask.PPtoMain();
                    }
                }
                catch (Exception ex)
                {
                    // A failure is logged and shown with this control's own task name, even when
                    // the failing task was another one in the list.
                    ErrLog.WriteToLog(ErrorCategory.Controller, "TpsViewSYMERIA.SetPPtoMain", 
                        String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_TASK"), _rapTask.TaskName), ex);
                    
                    //Show error message
                     GTPUMessageBox.Show(null, null, String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ERR_RESET_PP"), _rapTask.TaskName),
                        GRM.GetString("TXT_DLG_RESET_PP_TITLE"), MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
                }
            }
        }//PP


        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void ShowStartDialog()
        {
            // Chooses the single-task or multi-task start path. Exceptions are handled here, so
            // callers such as the click handlers continue normally.
            try
            {
                if (!_bIsMultiMove)
                {
                    StartDialogSingleRobot();
                }
                else
                {
                    StartDialogMultiMove();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "ShowStartDialog", ex);
            }
        }

        private void StartDialogSingleRobot()
        {
            try
            {
                // Without a program pointer, only the reset-to-main question is shown; nothing is
                // started.
                if (_rapTask.TaskExecutionState == ExecutionState.NoProgramPointer)
                {
                    DialogPPtoMain();
                }
                else if (_rapTask.TaskExecutionState == ExecutionState.Stopped)
                {
                    ControllerState ctrlState = _dravevioCtrl.CtrlStatus;
                    // For a stopped task, the cycle-start box is shown when there is no kernel,
                    // when the start confirmation is configured, or when motors are not on and the
                    // mode is not Auto. Otherwise, with motors on, the program starts at once; in
                    // Auto with motors off and no confirmation configured, nothing happens.
                    if (_rapTask.Kernel == null || _rapTask.Kernel.DialogSettings.ConfDialogProgStart ||
                        (ctrlState != ControllerState.MotorsOn && _dravevioCtrl.CtrlOpMode != ControllerOperatingMode.Auto))
                    {
                        //Show message box
                        if (_frmCycleStartMessageBox == null)
                        {
                            // The box is created once with a single Closed subscription and is
                            // reused until HideStartDialog disposes it.
                            _frmCycleStartMessageBox = new CycleStartMessageBox();
                            _frmCycleStartMessageBox.Closed += FrmCycleStartDialogClosed;
                        }
                        // Shown over the hosting view control.
                        _frmCycleStartMessageBox.ShowMe(_viewControl);
                    }
                        //Skip dialog!
                    else if (ctrlState == ControllerState.MotorsOn)
                    {
                        _dravevioCtrl.ProgramStart();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "StartDialogSingleRobot", ex);
                throw;
            }
        }

        private void StartDialogMultiMove()
        {
            try
            {
                // Same rules as the single-task path, except that the start also proceeds when not
                // all tasks are running, even if this task itself is not stopped.
                if (_rapTask.TaskExecutionState == ExecutionState.NoProgramPointer)
                {
                    DialogPPtoMain();
                }
                else if (_rapTask.TaskExecutionState == ExecutionState.Stopped || !(_rapTask.Kernel.AllTasksRunning))
                {
                    ControllerState ctrlState = _dravevioCtrl.CtrlStatus;
                    //Show message box ? StartDialogs
                    if (_rapTask.Kernel == null || _rapTask.Kernel.DialogSettings.ConfDialogProgStart ||
                        (ctrlState != ControllerState.MotorsOn && _dravevioCtrl.CtrlOpMode != ControllerOperatingMode.Auto))
                    {
                        //Show message box
                        if (_frmCycleStartMessageBox == null)
                        {
                            _frmCycleStartMessageBox = new CycleStartMessageBox();
                            _frmCycleStartMessageBox.Closed += FrmCycleStartDialogClosed;
                        }
                        _frmCycleStartMessageBox.ShowMe(_viewControl);
                    }
                        //Skip dialog!
                    else if (ctrlState == ControllerState.MotorsOn)
                    {
                        _dravevioCtrl.ProgramStart();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "StartDialogMultiMove", ex);
                throw;
            }
        }

        /// <summary>
        /// Hide message box
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void HideStartDialog()
        {
            try
            {
                if (_frmCycleStartMessageBox != null)
                {
                    // The Closed handler is detached before closing, so FrmCycleStartDialogClosed
                    // does not run for this programmatic close and its cancel rollback of the home
                    // run or queued cycle is skipped.
                    _frmCycleStartMessageBox.Closed -= FrmCycleStartDialogClosed;
                    _frmCycleStartMessageBox.CloseMe();
                    _frmCycleStartMessageBox.Dispose();
                    _frmCycleStartMessageBox = null;
                    // Pending messages are processed so the closed box disappears from the screen
                    // before the caller continues.
                    Application.DoEvents();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "HideStartDialog", ex);
            }
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Handles the cyclestart messsage box closed
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void FrmCycleStartDialogClosed(object sender, EventArgs e)
        {
            try
            {
                // The box is not disposed here; it stays available for the next ShowMe until
                // HideStartDialog or Dispose releases it.
                Application.DoEvents();
                // Only a Cancel answer is handled. It undoes what the last selection queued: a
                // home-run request is reset, and a chosen start cycle is cleared by setting the
                // next-cycle index to -1. Other selections leave the task unchanged.
                if (_frmCycleStartMessageBox.DialogResult == DialogResult.Cancel)
                {
                    switch (_mnuSelection)
                    {
                        case MenuSelection.HomeRun:
                            _rapTask.RemoteCtrl.ResetHomerun();
                            break;
                        case MenuSelection.StartCycle:
                            _rapTask.NextCycleDataIndex = -1;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "_frmCycleStartDialog_Closed", ex);
            }
        }//_frmCycleStartDialog_Closed

        /// <summary>
        /// Handles the NRT Cycle setting window closed
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void FrmCycleDataSettingClosed(object sender, EventArgs e)
        {
            try
            {
                Application.DoEvents();
                
                // After OK, the edited item's info text is rebuilt from its tagged CycleData, so
                // changed counts or continue settings show up in the menu.
                if(_frmCycleDataSetting.DialogResult == DialogResult.OK)
                {
                    CtrlMenuItem menuItem = _frmCycleDataSetting.MenuItem;
                    menuItem.Info = GetCycleInfoString((CycleData)menuItem.Tag);
                }
                // The editor is released whatever the answer was; MenuItemSettingButtonClick
                // creates a new one next time.
                _frmCycleDataSetting.Closed -= FrmCycleDataSettingClosed;
                _frmCycleDataSetting.Dispose();
                _frmCycleDataSetting = null;
                
            }
            catch (Exception ex)
            {
                ErrLog.ShowErrorMessage(null, ErrorCategory.Info, "TpsCtrlOperationMenu.frmCycleDataSetting_Closed", GRM.GetString("TXT_ERR_CYCLE_EDITOR"), ex);
            }
        }
        
        /// <summary>
        /// DRAVEVIO Ctlr eventhandler.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _dravevioCtrl_CtrlOpModeChanged(object sender, OperatingModeChangedEventArgs e)
        {
            try
            {
                // This is the usual thread switch: an off-thread call re-invokes this same handler
                // on the UI thread and returns, and the UI-thread call then does the work.
                if (InvokeRequired)
                {
                    //Thread switch
                    this.Invoke(new OperatingModeChangedEventHandler(_dravevioCtrl_CtrlOpModeChanged), new object[] { sender, e });
                    return;
                }//if

                // A pending start box is closed on an operating-mode change, since whether it was
                // shown depended on the mode.
                if (_frmCycleStartMessageBox != null)
                {
                    HideStartDialog();
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "DRAVEVIOCtrlCtrlStateChanged", ex);
            }
        }


        /// <summary>
        /// RapidTask eventhandler.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void RapTaskUpdateControlMenu(object sender, EventArgs e)
        {
            try
            {
                if (InvokeRequired)
                {
                    //Thread switch
                    this.Invoke(new EventHandler(RapTaskUpdateControlMenu), new object[] { sender, e });
                    return;
                }//if
                // The cycle items are rebuilt first, so the following UpdateMenu enables and shows
                // the new list.
                UpdateDynamicMenuItems();
                UpdateMenu();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "_rapTask_UpdateControlMenu", ex);
            }
        }


        /// <summary>
        /// RapidTask eventhandler.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void RobotTaskExecutionStateChanged(object sender, ExecutionStateChangedEventArgs e)
        {
            try
            {
                if (InvokeRequired)
                {
                    //Thread switch
                    this.Invoke(new ExecutionStateChangedEventHandler(RobotTaskExecutionStateChanged), new object[] { sender, e });
                    return;
                }//if
                // Attached only between Activate and Deactivate, so execution changes update the
                // menu only while the view tab is active.
                UpdateMenu();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "_dravevioCtrl_RapidExecStatusChanged", ex);
            }
        }


        /// <summary>
        /// DRAVEVIO Ctlr eventhandler.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void DRAVEVIOCtrlCtrlStateChanged(object sender, StateChangedEventArgs e)
        {
            try
            {
                if (InvokeRequired)
                {
                    //Thread switch
                    this.Invoke(new StateChangedEventHandler(DRAVEVIOCtrlCtrlStateChanged), new object[] { sender, e });
                    return;
                }//if
                // Also attached only while the view is active; controller state changes such as
                // motors on or guard stop re-run the menu choice.
                UpdateMenu();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "DRAVEVIOCtrlCtrlStateChanged", ex);
            }
        }


        /// <summary>
        /// RapidTask eventhandler.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void RapTaskProgramPointerChanged(object sender, PPChangedEventArgs e)
        {
            try
            {
                if (InvokeRequired)
                {
                    //Thread switch
                    this.Invoke(new PPChangedEventHandler(RapTaskProgramPointerChanged), new object[] { sender, e });
                    return;
                }//if
                // The menu is re-evaluated only when the program pointer is cleared or lands in a
                // routine named main (any letter case); movement inside other routines is ignored.
                if (String.IsNullOrEmpty(e.ProgramPointer.Routine) ||
                    (String.Equals(e.ProgramPointer.Routine, "main", StringComparison.OrdinalIgnoreCase)))
                {
                    UpdateMenu();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "_rapTask_ProgramPointerChanged", ex);
            }
        }


        /// <summary>
        /// RapidTask eventhandler.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void RapTaskDataChanged(object sender, EventArgs e)
        {
            try
            {
                if (InvokeRequired)
                {
                    //Thread switch
                    this.Invoke(new EventHandler(RapTaskDataChanged), new object[] { sender, e });
                    return;
                }//if
                // A menu-data change only re-runs the menu choice; it does not rebuild the cycle
                // items.
                UpdateMenu();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "_rapTask_DataChanged", ex);
            }
        }


        /// <summary>
        /// RapidTask eventhandler.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void RapTaskCellOperationModeChanged(object sender, EventArgs e)
        {
            try
            {
                if (InvokeRequired)
                {
                    //Thread switch
                    this.Invoke(new EventHandler(RapTaskCellOperationModeChanged), new object[] { sender, e });
                    return;
                }//if
                // Only the mode toggle's state is updated here; the menu choice itself is not
                // re-run.
                UpDateCellOpModeButton();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "_rapTask_CellOperationModeChanged", ex);
            }
        }

        private void UpDateCellOpModeButton()
        {
            if (_mniChangeOpMode != null)
            {
                // The toggle shows its second state in production or with NoCellOpMode; Init and
                // every other mode show the first state.
                if ((_rapTask.CellOperationMode == CellModeType.Production) || _rapTask.ConfigApiCommand.NoCellOpMode)
                {
                    _mniChangeOpMode.SecondStateActive = true;
                }
                else if (_rapTask.CellOperationMode == CellModeType.Init)
                {
                    _mniChangeOpMode.SecondStateActive = false;
                }
                else
                {
                    _mniChangeOpMode.SecondStateActive = false;
                }
                // The home-run item and the redraw are updated only when the mode toggle exists;
                // without it, this method changes nothing.
                UpdateHomeRunButton();
                if (_mnuActiveMenu != null)
                {
                    _mnuActiveMenu.RefreshAll();
                }
            }
        }

        /// <summary>
        /// RapidTask eventhandler.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _rapTask_PartDataChanged(object sender, EventArgs e)
        {
            try
            {
                if (InvokeRequired)
                {
                    //Thread switch
                    this.Invoke(new EventHandler(_rapTask_PartDataChanged), new object[] { sender, e });
                    return;
                }//if

                // Nothing happens when the task has no cycles at all.
                if (_rapTask.CycleDataList.Count > 0)
                {
                    //Special Case for selection Part input.
                    if ((!_rapTask.CurrentPartData.NoCyclesUsed &&
                        (_mnuCtrlStart.DynamicMenuList.Items.Count == 0)) ||
                        (_rapTask.CurrentPartData.NoCyclesUsed &&
                        (_mnuCtrlStart.DynamicMenuList.Items.Count > 0)))
                    {
                        // The items are rebuilt only when the list does not match the part data:
                        // it is empty although cycles are used, or it has items although no cycles
                        // are used. With a configured GiCycleIndex outside test mode, the list
                        // stays empty, so every part-data change rebuilds it again.
                        UpdateDynamicMenuItems();
                    }
                    UpdateMenu();
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "_rapTask_UpdateControlMenu", ex);
            }
        }



        #endregion



        #region Public properties
        /// <summary>
        /// Replaces the stored maximum size, forwards it to every existing menu, resizes the active
        /// menu (or the start menu if none is active yet), and then re-runs the menu choice.
        /// </summary>
        public void MaxSize(Size value)
        {
			try
			{
                _szMaxSize = value;
                if (_mnuCtrlStart != null)
                {
                    _mnuCtrlStart.MaxControlSize(value);
                }
                if (_mnuCtrlStop != null)
                {
                    _mnuCtrlStop.MaxControlSize(value);
                }
                if (_mnuCtrlAction != null)
                {
                    _mnuCtrlAction.MaxControlSize(value);
                }
                if (_mnuCtrlContinue != null)
                {
                    _mnuCtrlContinue.MaxControlSize(value);
                }
                if (_mnuActiveMenu != null)
                {
                    _mnuActiveMenu.SetMenuSize();
                }
                else if (_mnuCtrlStart != null)
                {
                    _mnuCtrlStart.SetMenuSize();
                }
                UpdateMenu();
			}
			catch(Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "MaxSize.set", ex);
			    throw;
			}
        }//MaxSize.set
        #endregion

        #region IDisposable Members
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void Dispose(bool disposing)
        {
            // Managed cleanup runs only when disposing is true; base.Dispose is called in both
            // cases.
            if (disposing)
            {
                try
                {
                    // Only the five task events attached in the constructor are removed here. The
                    // controller and execution-state handlers are removed by Deactivate.
                    if (_rapTask != null)
                    {
                        _rapTask.ProgramPointerChanged -= RapTaskProgramPointerChanged;
                        _rapTask.CtrlMenudataChanged -= RapTaskDataChanged;
                        _rapTask.CellOperationModeChanged -= RapTaskCellOperationModeChanged;
                        _rapTask.UpdateControlMenu -= RapTaskUpdateControlMenu;
                        _rapTask.PartdataChanged -= _rapTask_PartDataChanged;
                    }

                    // The start box is closed and released the same way HideStartDialog does it,
                    // without the extra message pumping.
                    if (_frmCycleStartMessageBox != null)
                    {
                        _frmCycleStartMessageBox.Closed -= FrmCycleStartDialogClosed;
                        _frmCycleStartMessageBox.CloseMe();
                        _frmCycleStartMessageBox.Dispose();
                        _frmCycleStartMessageBox = null;
                    }

                    if (_mnuCtrlContinue != null)
                    {
                        _mnuCtrlContinue.Dispose();
                        _mnuCtrlContinue = null;
                    }

                    if (_mnuCtrlStart != null)
                    {
                        _mnuCtrlStart.Dispose();
                        _mnuCtrlStart = null;
                    }

                    if (_mnuCtrlStop != null)
                    {
                        _mnuCtrlStop.Dispose();
                        _mnuCtrlStop = null;
                    }

                    if (_mnuCtrlAction != null)
                    {
                        _mnuCtrlAction.Dispose();
                        _mnuCtrlAction = null;
                    }

                    if (_mniHomeRun != null)
                    {
                        _mniHomeRun.Dispose();
                        _mniHomeRun = null;
                    }

                    if (_mniProgStart != null)
                    {
                        _mniProgStart.Dispose();
                        _mniProgStart = null;
                    }

                    if (_mniProgStop != null)
                    {
                        _mniProgStop.Dispose();
                        _mniProgStop = null;
                    }
                    
                    if (_mniChangeOpMode != null)
                    {
                        _mniChangeOpMode.Dispose();
                        _mniChangeOpMode = null;
                    }

                    if (_mniStopAfterCycle != null)
                    {
                        _mniStopAfterCycle.Dispose();
                        _mniStopAfterCycle = null;
                    }

					if (_frmCycleDataSetting != null)
					{
						_frmCycleDataSetting.Closed -= FrmCycleDataSettingClosed;
						_frmCycleDataSetting.Dispose();
						_frmCycleDataSetting = null;
					}                

					// The shared references are cleared last, so any late event reaching
					// UpdateMenu returns at its null check.
					_rapTask = null;
                    _dravevioCtrl = null;
                    _mnuActiveMenu = null;
                    _viewControl = null;
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(this, "Dispose", ex);
                }
            }
            base.Dispose(disposing);
        }
        #endregion


        #region Menu eventhandlers
        /// <summary>
        /// Start menu eventhandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void StartMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                CtrlMenuItem menuItem = sender as CtrlMenuItem;
                if (menuItem != null)
                {
                    // The selection is recorded before anything else, so a Cancel on the start box
                    // clears the queued cycle.
                    _mnuSelection = MenuSelection.StartCycle;
                    CycleData cycle = (CycleData)menuItem.Tag;
                    // A cycle shared by several tasks is queued in each task that lists it.
                    // Matching uses Index, the cycle's identity, while NextCycleDataIndex takes
                    // that task's ArrayIndex. A task whose current cycle already has that Index is
                    // skipped. Example: Index 4 sits at ArrayIndex 2 in task B, whose current
                    // cycle has Index 1, so B's NextCycleDataIndex becomes 2.
                    if (_bIsMultiMove && (cycle.TaskCount > 1))
                    {
                        foreach (RapidTask rapidTask in _rapTask.Kernel.RapidTasks)
                        {
                            if (cycle.InTaskList(rapidTask.TaskName))
                            {
                                for (int i = 0; i < rapidTask.CycleDataList.Count; ++i)
                                {
                                    if (rapidTask.CycleDataList[i].Index == cycle.Index)
                                    {
                                        if (rapidTask.CurrentCycleData.Index != cycle.Index)
                                        {
                                            rapidTask.NextCycleDataIndex = rapidTask.CycleDataList[i].ArrayIndex;
                                            // Stops searching that task's list once the cycle has
                                            // been queued there.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }//if multicmove
                    else
                    {
                        // A single task, or a cycle used by only one task, sets the next cycle on
                        // this task directly.
                        _rapTask.NextCycleDataIndex = cycle.ArrayIndex;
                    }

                    // A guard-stopped controller is asked to switch motors on before the start
                    // dialog decides how to start.
                    if (_dravevioCtrl.CtrlStatus == ControllerState.GuardStop)
                    {
                        _rapTask.Kernel.SwitchMotorsOn();
                    }
                    ShowStartDialog();
                }//if != null
            }
            catch (Exception ex)
            {
                ErrLog.ShowErrorMessage(null, ErrorCategory.Controller, "CtrlOperationMenu.StartMenuItem_Click", GRM.GetString("TXT_ERR_STARTMENUITEM"), ex);
            }
        }

        /// <summary>
        /// Action menu eventhandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void ActionMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                // The clicked item's tag gives the action cycle. The queued index is cached so the
                // confirmation callback can restore it.
                CtrlMenuItem menuItem = sender as CtrlMenuItem;
                if (menuItem != null)
                {
                    _mnuSelection = MenuSelection.ActionCycle;
                    CycleData cycle = (CycleData)menuItem.Tag;
                    _iCurrentNextCycle = _rapTask.NextCycleDataIndex;
                    // Unless the queued index belongs to an action cycle (IsActionCycle also
                    // returns true when no cycle has that index), the click is ignored while the
                    // running cycle is Periodical or CycleCountAction.
                    CycleData currentCycleData = _rapTask.CurrentCycleData;
                    //Check if Action Cycle or can be
                    if (!(IsActionCycle(_iCurrentNextCycle)))
                    {
                        if (currentCycleData.CycleType == CycleType.Periodical ||
                            currentCycleData.CycleType == CycleType.CycleCountAction)
                        {
                            return;
                        }
                    }
                    //Check if Next Cycle is set 
                    if (_iCurrentNextCycle > 0)
                    {
                        //Deselect next cycle
                        _rapTask.NextCycleDataIndex = -1;
                        // With a cycle already queued, the queue is cleared while the question is
                        // open. Clicking the queued cycle again asks whether to remove it, with -1
                        // as the box state; clicking another cycle asks whether to replace it,
                        // with that cycle's ArrayIndex as the state. Example: queued 3, click the
                        // item with ArrayIndex 3 gives the removal question.
                        if (_iCurrentNextCycle == cycle.ArrayIndex)
                        {
                            //Open question dialog to remove Action cycle
                            GTPUMessageBox.Show(null, ActionSelectDialogClosed, String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_DLG_ACTION_CYCLE_REMOVE"), GetCycleName(_iCurrentNextCycle)),
                                GRM.GetString("TXT_DLG_ACTION_CYCLE_ACTIVE_HEADER"), MessageBoxIcon.Question, MessageBoxButtons.YesNo, -1);
                        }
                        else
                        {
                            //Open question dialog to continue with Action cycle
                            GTPUMessageBox.Show(null, ActionSelectDialogClosed, String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_DLG_ACTION_CYCLE_NEW"), GetCycleName(_iCurrentNextCycle), cycle.Name),
                                GRM.GetString("TXT_DLG_ACTION_CYCLE_ACTIVE_HEADER"), MessageBoxIcon.Question, MessageBoxButtons.YesNo, cycle.ArrayIndex);
                        }
                    }
                    else
                    {
                        //Clear in case of no selection
                        _iCurrentNextCycle = -1;
                        // With nothing queued (index not > 0), the clicked action cycle is queued
                        // at once without a question.
                        _rapTask.NextCycleDataIndex = cycle.ArrayIndex;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrLog.ShowErrorMessage(null, ErrorCategory.Controller, "CtrlOperationMenu.ActionMenuItem_Click", GRM.GetString("TXT_ERR_ACTIONMENUITEM"), ex);
            }
        }

        /// <summary>
        /// Handle select of new action cycle
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void ActionSelectDialogClosed(object sender, MessageBoxEventArgs e)
        {
            try
            {
                Application.DoEvents();
                // The box state passed by ActionMenuItemClick comes back as e.State.
                if (e.DialogResult == DialogResult.Yes)
                {
                    //New cycle selected/ remove selection
                    _mnuSelection = ((int)e.State == -1) ? MenuSelection.None : MenuSelection.ActionCycle;
                    // Yes applies that state: -1 removes the action cycle and resets the selection
                    // to None; any other value queues the new cycle.
                    _rapTask.NextCycleDataIndex = (int)e.State;
                }
                else
                {
                    //Restore old state
                    _mnuSelection = (_iCurrentNextCycle == -1) ? MenuSelection.None : MenuSelection.ActionCycle;
                    // No restores the index cached before the question, so the earlier queue is
                    // back; the cache is then reset to -1.
                    _rapTask.NextCycleDataIndex = _iCurrentNextCycle;
                }
                //Clear cache attribute
                _iCurrentNextCycle = -1;
            }
            catch (Exception ex)
            {
                ErrLog.ShowErrorMessage(null, ErrorCategory.Controller, "CtrlOperationMenu.HomeRun_Dialog_Closed", GRM.GetString("TXT_ERR_HOMERUN"), ex);
            }
        }

        /// <summary>
        /// Gets the name of the active action cycle based on arrayindex
        /// </summary>
        /// <param name="cycleArrayIndex">Action cycle arrayindex</param>
        /// <returns></returns>
        private string GetCycleName(int cycleArrayIndex)
        {
            try
            {
                // Linear search by ArrayIndex over this task's cycle list; when nothing matches,
                // it returns an empty string.
                foreach (CycleData cycle in _rapTask.CycleDataList)
                {
                    if (cycle.ArrayIndex == cycleArrayIndex)
                    {
                        return cycle.Name;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "GetCycleName", ex);
                throw;
            }
            return String.Empty;
        }

        /// <summary>
        /// Check if cycle is action cycle based on arrayindex
        /// </summary>
        /// <param name="cycleArrayIndex"></param>
        /// <returns></returns>
        private bool IsActionCycle(int cycleArrayIndex)
        {
            try
            {
                // Returns true when the matching cycle is a CycleCountAction, false for other
                // types, and true when no cycle has that ArrayIndex.
                foreach (CycleData cycle in _rapTask.CycleDataList)
                {
                    if (cycle.ArrayIndex == cycleArrayIndex)
                    {
                        return cycle.CycleType == CycleType.CycleCountAction;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "IsActionCycle", ex);
                throw;
            }
            return true;
        }
        
        /// <summary>
        /// Handles the NRT cycle editor request
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void MenuItemSettingButtonClick(object sender, EventArgs e)
        {
            try
            {
                // An editor still open from an earlier click is disposed first, so only one editor
                // exists at a time.
                if (_frmCycleDataSetting != null)
                {
                    _frmCycleDataSetting.Dispose();
                    _frmCycleDataSetting = null;
                }
                // The editor gets the clicked item, and FrmCycleDataSettingClosed later reads it
                // back to refresh the item's info text.
                _frmCycleDataSetting = new ViewCycleData(_rapTask, sender as CtrlMenuItem);
                _frmCycleDataSetting.Closed += FrmCycleDataSettingClosed;
                _frmCycleDataSetting.ShowMe(_viewControl);

            }
            catch (Exception ex)
            {
                ErrLog.ShowErrorMessage(null, ErrorCategory.Info, "TpsCtrlOperationMenu.MenuItemSettingButtonClick", GRM.GetString("TXT_ERR_CYCLE_EDITOR"), ex);
            }

        }

        /// <summary>
        /// Handle select of homerun
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void MniHomeRunClick(object sender, EventArgs e)
        {
            try
            {
                // Any pending start box is closed first, so it cannot cancel or roll back the new
                // home-run request.
                HideStartDialog();

                if (_rapTask.Kernel.AllTasksRunning)
				{
                    // When all tasks are running, a confirmation is asked unless dialog settings
                    // exist and turn the home-run confirmation off.
                    if (_rapTask.Kernel.DialogSettings == null || _rapTask.Kernel.DialogSettings.ConfDialogHomerun)
					{
						//Display dialog!
						GTPUMessageBox.Show(null, HomeRunDialogClosed, GRM.GetString("TXT_DLG_HOMERUN_START"), GRM.GetString("TXT_DLG_HOMERUN_HEADER"),
							MessageBoxIcon.Question, MessageBoxButtons.YesNo);
					}
					else
					{
						// The selection is set before requesting the home run, so a later Cancel
						// on the start box resets this request. The queued next cycle is cleared.
						_mnuSelection = MenuSelection.HomeRun;
						_rapTask.RemoteCtrl.ExecuteHomerun();
						_rapTask.NextCycleDataIndex = -1;
					} 
				}
				else
				{
					_mnuSelection = MenuSelection.HomeRun;
					_rapTask.RemoteCtrl.ExecuteHomerun();
					_rapTask.NextCycleDataIndex = -1;
					// When not all tasks are running, the home run is requested and the start
					// dialog follows, so the program can be started to carry it out.
					ShowStartDialog();
				}
            }
            catch (SYMERIAException symeriaEx)
            {
                // An SYMERIAException is shown to the operator with its own message; any other error
                // is logged and shown with the generic home-run text.
                GTPUMessageBox.Show(null, null, symeriaEx.Message, GRM.GetString("TXT_ERR_HOMERUN_REQUEST"), null);
                return;
            }
            catch (Exception ex)
            {
				ErrLog.ShowErrorMessage(null, ErrorCategory.Controller, "CtrlOperationMenu._mniHomeRun_Click", GRM.GetString("TXT_ERR_HOMERUN"), ex);
            }
        }

        /// <summary>
        /// Homerun dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void HomeRunDialogClosed(object sender, MessageBoxEventArgs e)
        {
            Application.DoEvents();
            if (e.DialogResult == DialogResult.Yes)
            {
                try
                {
                    _mnuSelection = MenuSelection.HomeRun;
                    _rapTask.RemoteCtrl.ExecuteHomerun();
                    _rapTask.NextCycleDataIndex = -1;
                    // After Yes, the start dialog is offered only when the task is stopped; a
                    // running task is left as it is.
                    if (_rapTask.TaskExecutionState == ExecutionState.Stopped)
                    {
                        ShowStartDialog();
                    }
                }
                catch (SYMERIAException symeriaEx)
                {
                    GTPUMessageBox.Show(null, null, symeriaEx.Message, GRM.GetString("TXT_ERR_HOMERUN_REQUEST"), null);
                    return;
                }
                catch (Exception ex)
                {
                    ErrLog.ShowErrorMessage(null, ErrorCategory.Controller, "CtrlOperationMenu.HomeRun_Dialog_Closed", GRM.GetString("TXT_ERR_HOMERUN"), ex);
                }
            }
        }

        /// <summary>
        /// Handle select of immediate stop
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void MniProgStopClick(object sender, EventArgs e)
        {
            // The selection is set before the stop attempt; a failed stop is logged and shown
            // without changing it back.
            _mnuSelection = MenuSelection.StopAfterCycle;

            try
            {
                _dravevioCtrl.ProgramStop();
            }
            catch (Exception ex)
            {
                ErrLog.ShowErrorMessage(null, ErrorCategory.Controller, "CtrlOperationMenu._mniStop_Click", ex);
            }

        }

        /// <summary>
        /// Handle select of program start
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void MniProgStartClick(object sender, EventArgs e)
        {
            // Any pending start box is closed, and the item's current state then decides between
            // stop and start.
            HideStartDialog();
            _mnuSelection = MenuSelection.StopAfterCycle;

            try
            {
                // In its second state (the task was running), the item stops the program.
                if (_mniProgStart.SecondStateActive)
                {
                    _dravevioCtrl.ProgramStop();
                }
                else if (_dravevioCtrl.CtrlOpMode == ControllerOperatingMode.Auto)
                {
                    // In Auto, a guard stop first switches motors on. Then either a start
                    // confirmation is shown or the program starts directly, depending on the
                    // dialog settings.
                    if (_dravevioCtrl.CtrlStatus == ControllerState.GuardStop)
                    {
                        _rapTask.Kernel.SwitchMotorsOn();
                    }
                    if (_rapTask.Kernel.DialogSettings == null ||
                        _rapTask.Kernel.DialogSettings.ConfDialogProgStart)
                    {
                        GTPUMessageBox.Show(null, ProgStartDialogClosed, GRM.GetString("TXT_DLG_PROG_START"),
                                            GRM.GetString("TXT_DLG_PROG_START_HEADER"),
                                            MessageBoxIcon.Question, MessageBoxButtons.YesNo);
                    }
                    else
                    {
                        _dravevioCtrl.ProgramStart();
                    }
                }
                else
                    //Show start dialog!
                {

                    // Outside Auto, starting goes through ShowStartDialog and its cycle-start box.
                    ShowStartDialog();
                }
            }
            catch (Exception ex)
            {
                ErrLog.ShowErrorMessage(null, ErrorCategory.Controller, "CtrlOperationMenu._mniProgStart_Click", ex);
            }

        }

        /// <summary>
        /// Handle program start
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void ProgStartDialogClosed(object sender, MessageBoxEventArgs e)
        {
            try
            {
                Application.DoEvents();
                if (e.DialogResult == DialogResult.Yes)
                {
                    // Starts directly only with motors on; otherwise it falls back to the start
                    // dialog, which decides again.
                    if (_dravevioCtrl.CtrlStatus == ControllerState.MotorsOn)
                    {
                        _dravevioCtrl.ProgramStart();
                    }
                    else
                    {
                        ShowStartDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "ProgStart_Dialog_Closed", ex);
            }
        }

        /// <summary>
        /// Handle select of stop after action cycle
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void MniStopAfterCycleClick(object sender, EventArgs e)
        {
            try
            {
                // The request is sent only after the operator confirms, in
                // StopAfterCycleDialogClosed.
                GTPUMessageBox.Show(null, StopAfterCycleDialogClosed, GRM.GetString("TXT_DLG_STOP_CYCLE"),
                        GRM.GetString("TXT_DLG_STOP_CYCLE_HEADER"),
                        MessageBoxIcon.Question, MessageBoxButtons.YesNo);
            }
            catch (Exception ex)
            {
                ErrLog.ShowErrorMessage(null, ErrorCategory.Controller, "CtrlOperationMenu._mniStopAfterCycle_Click", ex);
            }
        }

        /// <summary>
        /// Handle select of stop after action cycle after dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void StopAfterCycleDialogClosed(object sender, MessageBoxEventArgs e)
        {
            Application.DoEvents();
            if (e.DialogResult == DialogResult.Yes)
            {
                try
                {
                    _rapTask.RemoteCtrl.StopAfterCycle();
                    // The item is disabled as soon as RequestEndOfCycle becomes non-zero, which
                    // blocks a second request.
                    if (_mniStopAfterCycle != null)
                    {
                        _mniStopAfterCycle.Enabled = _rapTask.RequestEndOfCycle == 0;
                    }
                }
                catch (Exception ex)
                {
                    ErrLog.ShowErrorMessage(null, ErrorCategory.Controller, "CtrlOperationMenu.StopAfterCycle_Dialog_Closed", GRM.GetString("TXT_ERR_STOP_CYCLE"), ex);
                }
            }
        }

        /// <summary>
        /// Handle selection of state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void MniChangeOpModeClick(object sender, EventArgs e)
        {
            try
            {
                // With NoCellOpMode the mode is always forced to Production. Otherwise Init and
                // Production go to Service and Service goes to Production; any other mode is left
                // unchanged.
                if (_rapTask.ConfigApiCommand.NoCellOpMode)
                {
                    _rapTask.CellOperationMode = CellModeType.Production;
                }
                else if (_rapTask.CellOperationMode == CellModeType.Init)
                {
                    _rapTask.CellOperationMode = CellModeType.Service;
                }
                else if (_rapTask.CellOperationMode == CellModeType.Production)
                {
                    _rapTask.CellOperationMode = CellModeType.Service;
                }
                else if (_rapTask.CellOperationMode == CellModeType.Service)
                {
                    _rapTask.CellOperationMode = CellModeType.Production;
                }
            }
            catch (Exception ex)
            {
                ErrLog.ShowErrorMessage(null, ErrorCategory.Controller, "CtrlOperationMenu.MniChangeOpModeClick", GRM.GetString("TXT_ERR_RUNWITHROBOT"), ex);
            }
            finally
            {
                //Refresh 
                UpdateMenu();
            }
        }
        #endregion
        #region ITpsViewActivation Members
        /// <summary>
        /// Action added when TPS view tab get active
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Activate()
        {
            // Handlers attached here must be paired with Deactivate; calling Activate twice
            // without it subscribes each handler twice, and each event then updates the menu
            // twice.
            try
            {
                if(_dravevioCtrl != null)
                {
                    // Add OPMode and Ctrl state eventhandlers
                    _dravevioCtrl.CtrlStateChanged += DRAVEVIOCtrlCtrlStateChanged;
                    _dravevioCtrl.CtrlOpModeChanged += _dravevioCtrl_CtrlOpModeChanged;
                }

                if(_rapTask != null)
                {
                    _rapTask.RobotTask.ExecutionStateChanged += RobotTaskExecutionStateChanged;
                }

                // The menu is refreshed right away, because state changes while the view was
                // inactive were not tracked.
                UpdateMenu();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "Activate", ex);
            }
        }

        /// <summary>
        /// Action added when TPS view tab gets inactive 
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Deactivate()
        {
            try
            {
                if (_dravevioCtrl != null)
                {
                    // Remove OPMode and Ctrl state eventhandlers
                    _dravevioCtrl.CtrlStateChanged -= DRAVEVIOCtrlCtrlStateChanged;
                    _dravevioCtrl.CtrlOpModeChanged -= _dravevioCtrl_CtrlOpModeChanged;
                }

                if (_rapTask != null)
                {
                    _rapTask.RobotTask.ExecutionStateChanged -= RobotTaskExecutionStateChanged;
                }

                // A pending start box is closed when the view tab becomes inactive.
                HideStartDialog();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "Deactivate", ex);
            }
        }
        #endregion
    }
}
