/*
 * Shows one RAPID task of the cell at a time on a tabbed pendant view. The status tab holds the
 * task's cycle list with counters, the preselected cycle, test mode, ghost mode and the engine
 * logging level. Further tabs show variables and signals taken from the task's robot station. The
 * constructor passes the task to UpdateTaskView, which rebuilds every tab, the menus and the
 * controller data bindings, then calls Activate to attach change handlers; task switching, Back
 * and disposal go through the same attach and detach pair. Controller events arrive off the UI
 * thread and are marshalled with Invoke before any control changes, and every write to the
 * controller waits for a confirmation dialog whose closed callback performs it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static DRAVEVIO.Robotics.Helper.Declaration;
using DRAVEVIO.Robotics.Tps.Taf;
using Rapid = DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Helper;
using System.Globalization;
using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;
using TabControl = DRAVEVIO.Robotics.Tps.Windows.Forms.TabControl;
using GroupBox = DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox;
using ListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;

namespace TpsViewSYMERIA
{
  /// <summary>
  /// View showing the status, variables and signals of a robot station.
  /// </summary>
  internal class ViewRobotStation : TpsForm, ITpsViewActivation
  {
    /// <summary>
    /// Soft key whose meaning depends on the selected tab: UpdateMenuButtons sets its label and
    /// enabled state, and mnuSetData_Click dispatches it to the matching panel.
    /// </summary>
    private MenuItem mnuSetData;
    private MenuItem mnuResetData;
    /// <summary>
    /// Parent menu holding one entry per RAPID task. CreateTaskSelectMenu fills it only when the
    /// kernel reports more than one task; otherwise it blanks the label.
    /// </summary>
    private MenuItem mnuSelectTask;
    private MenuItem mnuBack;
    private TabControl tabControl1;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage tabStatus;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage tabVariables1;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage tabVariables2;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage tabSignals;
    private GroupBox grpCycles;
    private GroupBox grpGhostMode;
    private GroupBox grpDebug;
    private TpsLabel lblDebugMode;
    private TpsLabel lblPreSelectedCycle;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.Button btnResetCycle;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox cbxLogging;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.CheckBox chkTestMode;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.CheckBox chkGhostModeRequest;
    private Led ledGhostModeActive;
    private System.Windows.Forms.ImageList imlTabPage;
    #region Instance variables
    /// <summary>
    /// The signal panel and the two variable panels are created on first need and then reused
    /// across task switches; the Create...Page methods empty and refill them.
    /// </summary>
    private SignalPanel _panSignals = null;
    private VariablePanel _panVariables1 = null;
    private VariablePanel _panVariables2 = null;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.ListView lsvCycleList;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader colCycleName;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader colCycleType;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader colCycles;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader colMaxCycles;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox cbxPreSelectedCycle;
    /// <summary>
    /// Both come from GetInstance in the constructor. _rapTask is the task currently shown and is
    /// replaced when the user switches task.
    /// </summary>
    private DravevioController _dravevioCtrl = null;
    private RapidKernel _rapKernel = null;
    private RapidTask _rapTask = null;
    /// <summary>
    /// Controller variable named by the task's VariableResetCycleCounter. Its boolean value drives
    /// the reset button's state, and the button is disabled while the value is true.
    /// </summary>
    private Rapid.RapidData _rdResetCycleCnt = null;
    /// <summary>
    /// Built by CreateTaskSelectMenu. Entry i has Index i and carries the robot name of
    /// RapidTasks[i], so a click can be mapped back to its task through Index.
    /// </summary>
    private MenuItem[] _mnuRobotTask = null;
    /// <summary>
    /// Permission grants are read once in the constructor. Being readonly, they hold for the view's
    /// lifetime and are not read again on task switch.
    /// </summary>
    private readonly bool _bUAS_ChangeGhostMode = false;
    private readonly bool _bUAS_ChangeTestMode = false;
    private readonly bool _bUAS_WriteSignals = false;
    /// <summary>
    /// Test mode of the current task at the moment it was chosen. On Back and on task switch it is
    /// compared with the checkbox to decide TestModeChanged.
    /// </summary>
    private bool _bStartTestMode = false;
    /// <summary>
    /// Cycle editor opened from the list. At most one exists, because any previous editor is
    /// disposed before a new one is created and again when it closes.
    /// </summary>
    private ViewCycleData _frmCycleDataSetting = null;

    /// <summary>
    /// Captions for the multi-move reset dialog: [0] the current task name, set by UpdateTaskView
    /// on each task change; [1] all robots; [2] cancel. ResetCycleMMDialogClosed identifies the
    /// pressed button by comparing its caption with these entries.
    /// </summary>
    private string[] _strCycleResetDialogButtons = new string[3];

    /// <summary>
    /// The task's whole cycle-data array, read through VariablePath.IntCycleDataList; its
    /// ValueChanged event feeds the current-count column. The same object serves as the lock shared
    /// by the event thread and the UI thread.
    /// </summary>
    private Rapid.RapidData _rdIntCycleData = null;
    /// <summary>
    /// Current-count text per cycle, at index RAPID array index minus one.
    /// _rdIntCycleData_ValueChanged writes it under the lock and GUI_CycleCounterUpdate reads it
    /// under the same lock; the length checks in both skip array elements beyond its 20 slots.
    /// </summary>
    private string[] _strCycleCounter;
    /// <summary>
    /// Both flags are set to false in the constructor and afterwards only ever set to true. They
    /// are exposed through the read-only public properties below.
    /// </summary>
    private bool _bTestModeChanged = false;
    private bool _bCycleDataChanged = false;

    #endregion
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    #region Enter/Exit methods
    /// <summary>
    /// The constructor for the class.
    /// </summary>
    private ViewRobotStation ()
    {
      // Shared setup for the public constructor: builds the controls, localises the texts, reads
      // the grants and wires the menu handlers. Any failure is passed to
      // ExceptionHandler.ReThrowException and then rethrown, so construction fails as a whole.
      try
      {
        InitializeComponent();
        // Must follow InitializeComponent, because it writes texts into controls created there.
        InitializeText();
        CycleDataChanged = false;

        _rapKernel = RapidKernel.GetInstance ();
        // The info message raised here is cleared in the finally block of the public constructor,
        // after the first task view has been built.
        MessageHandling.ShowInfoMsg(GRM.GetString("TXT_INFO_ROBOT_STATION"));

        _dravevioCtrl = DravevioController.GetInstance ();

        // Set, Reset and Back are wired here rather than in InitializeComponent. The per-task
        // entries get mnuSelectTask_Click in CreateTaskSelectMenu.
        mnuSetData.Click += new System.EventHandler(mnuSetData_Click);
        mnuResetData.Click += new System.EventHandler(mnuResetData_Click);
        mnuBack.Click += new System.EventHandler(mnuBack_Click);

        _bUAS_ChangeGhostMode = UserAuthorization.CheckApplicationGrant(ApplicationGrant.GhostMode);
        _bUAS_WriteSignals = UserAuthorization.CheckApplicationGrant(ApplicationGrant.WriteSignals);
        _bUAS_ChangeTestMode = UserAuthorization.CheckApplicationGrant(ApplicationGrant.TestMode);

        // Without the CycleSetting grant no double-click handler is attached, so the cycle editor
        // cannot be opened from the list.
        if (UserAuthorization.CheckApplicationGrant(ApplicationGrant.CycleSetting))
        {
          lsvCycleList.DoubleClick += new System.EventHandler(this.lsvCycleList_DoubleClick);
        }

        TestModeChanged = false;
        btnResetCycle.SelectedStateValue = false;
        _strCycleCounter = new string[20];
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "ViewRobotStation", ex);
        throw;
      }
    }

    /// <summary>
    /// ViewRobotStation class constructor
    /// </summary>
    /// <param name="task">Rapid Task object.</param>
    public ViewRobotStation(RapidTask task)
      :this()
    {
      try
      {
        // The task must be set before CreateTaskSelectMenu and UpdateTaskView, because both read
        // _rapTask.
        _rapTask = task;
        _bStartTestMode = _rapTask.TestMode;

        CreateTaskSelectMenu();
        UpdateTaskView();
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "ViewRobotStation", ex);
        throw;
      }
      finally
      {
        // Runs even when construction fails, so the info message shown by the private constructor
        // does not stay on screen.
        MessageHandling.ClearInfoMsg();
      }
    }
    #endregion

    private void InitializeText()
    {
      // The title is formatted with a fixed task name here. UpdateTaskView later formats it again
      // with the selected task's robot name.
      Text = String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ROBOT_TITLE"), "T_ROB1");
      grpGhostMode.Title = GRM.GetString("TXT_ROBOT_GRP_GHOSTMODE");
      this.chkGhostModeRequest.Text = GRM.GetString("TXT_ROBOT_GHOST_REQ");
      this.ledGhostModeActive.Text = GRM.GetString("TXT_ROBOT_GHOST_ACTIVE");
      grpCycles.Title = GRM.GetString("TXT_ROBOT_GRP_CYCLE");
      this.btnResetCycle.Text = GRM.GetString("TXT_ROBOT_CYCLE_RESET_COUNTER");
      colCycleName.Text = GRM.GetString("TXT_ROBOT_CYCLE_NAME");
      colCycleType.Text = GRM.GetString("TXT_ROBOT_CYCLE_TYPE");
      colCycles.Text = GRM.GetString("TXT_ROBOT_CYCLE_CURCOUNT");
      colMaxCycles.Text = GRM.GetString("TXT_ROBOT_CYCLE_MAXCOUNT");
      grpDebug.Title = GRM.GetString("TXT_ROBOT_GRP_DEBUG");
      this.chkTestMode.Text = GRM.GetString("TXT_ROBOT_TESTMODE");
      this.lblDebugMode.Text = GRM.GetString("TXT_ROBOT_LOG_TITLE");
      this.lblPreSelectedCycle.Text = GRM.GetString("TXT_ROBOT_PRESEL_CYCLE");

      // Each entry's value is the number stored in the task's LoggingMode, and ActivateDebugMode
      // matches on these values. Value 0 means logging off, which CbxLoggingSelectedIndexChanged
      // uses to decide which notice to show.
      cbxLogging.Items.Clear();
      cbxLogging.Items.Add(new ComboBoxItem(GRM.GetString("TXT_ROBOT_LOG_OFF"), 0));
      cbxLogging.Items.Add(new ComboBoxItem(GRM.GetString("TXT_ROBOT_LOG_EXEC_LOOP"), 1));
      cbxLogging.Items.Add(new ComboBoxItem(GRM.GetString("TXT_ROBOT_LOG_EXEC_HANDLER"), 2));
      cbxLogging.Items.Add(new ComboBoxItem(GRM.GetString("TXT_ROBOT_LOG_CYCLE_SELECT"), 3));
      cbxLogging.Items.Add(new ComboBoxItem(GRM.GetString("TXT_ROBOT_LOG_PRODUCTION"), 4));
      cbxLogging.Items.Add(new ComboBoxItem(GRM.GetString("TXT_ROBOT_LOG_SERVICE"), 5));
      cbxLogging.Items.Add(new ComboBoxItem(GRM.GetString("TXT_ROBOT_LOG_PROG_NUMBER"), 6));
      cbxLogging.Items.Add(new ComboBoxItem(GRM.GetString("TXT_ROBOT_LOG_ALL"), 7));
      mnuSetData.Text = GRM.GetString("TXT_MENU_SET");
      mnuResetData.Text = GRM.GetString("TXT_MENU_RESET");
      tabVariables1.Text = GRM.GetString("TXT_STATION_TAB_VARIABLES");
      tabVariables2.Text = GRM.GetString("TXT_STATION_TAB_VARIABLES2");
      tabSignals.Text = GRM.GetString("TXT_STATION_TAB_SIGNALS");

      // Slot 0 is left empty here because it holds the task name, which UpdateTaskView fills for
      // each task.
      _strCycleResetDialogButtons[1] = GRM.GetString("TXT_DLG_BTN_ALLROBOTS");
      _strCycleResetDialogButtons[2] = GRM.GetString("TXT_DLG_BTN_CANCEL");
    }

    /// <summary>
    /// Rebuilds the whole view for _rapTask, and the order of steps matters. The Create...Page
    /// methods rebind controller data and fill the panels. UpdateMenuButtons needs those panels to
    /// exist. Activate runs last so that the change handlers attach to the data objects just
    /// created.
    /// </summary>
    private void UpdateTaskView()
    {
      try
      {
        // The wait cursor and the info message are reset in finally, also when the rebuild fails
        // and the exception is rethrown.
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
        MessageHandling.ShowInfoMsg(GRM.GetString("TXT_INFO_ROBOT_STATION"));

        Text = String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ROBOT_TITLE"), _rapTask.RobotName);
        _strCycleResetDialogButtons[0] = _rapTask.TaskName;
        CreateStatusPage();
        CreateSignalPage();
        CreateVariablePage1();
        CreateVariablePage2();

        UpdateMenuButtons();
        UpdateTaskSelectMenu();
        FillCycleListView();
        ActivateDebugMode();
        Activate();
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "UpdateTaskView", ex);
        throw;
      }
      finally
      {
         MessageHandling.ClearInfoMsg();
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
      }
    }

    /// <summary>
    /// Builds one menu entry per task only when there is more than one task. With a single task the
    /// Task label is blanked instead, and neither entries nor the array are created. The entries
    /// are built once, in the constructor, and not rebuilt on task switch.
    /// </summary>
    private void CreateTaskSelectMenu()
    {
      try
      {
        if (_rapKernel.RapidTaskCount > 1)
        {
          _mnuRobotTask = new MenuItem[_rapTask.Kernel.RapidTaskCount];
          for (int i = 0; i < _mnuRobotTask.Length; i++)
          {
            MenuItem menuItem = new MenuItem();
            menuItem.Checked = false;
            menuItem.DockToRight = false;
            menuItem.Enabled = true;
            menuItem.Image = null;
            menuItem.ImageSelected = null;
            // Index equals the task's position in RapidTasks; mnuSelectTask_Click relies on this
            // to pick the task.
            menuItem.Index = i;
            menuItem.Pressed = false;
            menuItem.Width = 128;
            menuItem.Text = _rapTask.Kernel.RapidTasks[i].RobotName;
            _mnuRobotTask[i] = menuItem;
            _mnuRobotTask[i].Click +=
              new System.EventHandler(mnuSelectTask_Click);

            mnuSelectTask.MenuItems.Add(_mnuRobotTask[i]);
          }
        }
        else
        {
          mnuSelectTask.Text = "";
        }

      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "CreateTaskSelectMenu", ex);
        throw;
      }
    }

    /// <summary>
    /// Matches entries by robot name. The entry of the task being shown is disabled so it cannot be
    /// chosen again, and all others are enabled. Example: with robots A and B and B shown, entry B
    /// is disabled and entry A enabled.
    /// </summary>
    private void UpdateTaskSelectMenu()
    {
      try
      {
        if (_rapTask != null)
        {
          for (int iIndex = 0; iIndex < mnuSelectTask.MenuItems.Count; iIndex++)
          {
            if (_mnuRobotTask[iIndex].Text == _rapTask.RobotName)
            {
              _mnuRobotTask[iIndex].Enabled = false;
              Text = String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ROBOT_TITLE"), _rapTask.RobotName);
            }
            else
            {
              _mnuRobotTask[iIndex].Enabled = true;
            }
          }
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "UpdateTaskSelectMenu", ex);
        throw;
      }
    }

    /// <summary>
    /// Refills the cycle list and the preselect combo from _rapTask.CycleDataList. Each row's Tag
    /// is the cycle's RAPID array index, which links the row to _strCycleCounter and to the cycle
    /// editor. The current-count column starts empty and is filled later by the cycle-data change
    /// event.
    /// </summary>
    private void FillCycleListView()
    {
      try
      {
        lsvCycleList.Items.Clear();

        cbxPreSelectedCycle.Items.Clear();
        // The first entry is a blank with value 0, meaning no cycle is preselected.
        // cbxPreSelectedCycle_SelectedIndexChanged treats value 0 as a request to deselect.
        cbxPreSelectedCycle.Items.Add(new ComboBoxItem(" ", 0));

        for (int iCycle = 0; iCycle < _rapTask.CycleDataList.Count; iCycle++)
        {
          // Clears the previous task's count, so stale numbers are not shown before the next
          // change event arrives. Cycles past the array's length keep no count.
          if (iCycle < _strCycleCounter.Length)
          {
            _strCycleCounter[iCycle] = string.Empty;
          }

          ListViewItem item = new ListViewItem(_rapTask.CycleDataList[iCycle].Name);
          item.Tag = _rapTask.CycleDataList[iCycle].ArrayIndex;
          // Subitems are added in column order: current count, maximum count, type.
          // GUI_CycleCounterUpdate and frmCycleDataSettingClosed write to them by position 1, 2
          // and 3, so this order must stay.
          item.SubItems.Add(string.Empty);
          // Continuous cycles have no maximum, so their maximum column stays empty; every other
          // type shows NoOfExecCycles.
          item.SubItems.Add(_rapTask.CycleDataList[iCycle].CycleType == CycleType.Continuous ? string.Empty : _rapTask.CycleDataList[iCycle].NoOfExecCycles.ToString(CultureInfo.InvariantCulture));
          // Only Continuous and CycleCountStart cycles can be preselected. Action and periodical
          // cycles appear in the list but not in the combo.
          if ((_rapTask.CycleDataList[iCycle].CycleType == CycleType.Continuous) ||
              (_rapTask.CycleDataList[iCycle].CycleType == CycleType.CycleCountStart))
          {
            ComboBoxItem cbxItem = new ComboBoxItem(_rapTask.CycleDataList[iCycle].Name, _rapTask.CycleDataList[iCycle].ArrayIndex);
            cbxPreSelectedCycle.Items.Add(cbxItem);
          }

          item.SubItems.Add(GetCycleType(_rapTask.CycleDataList[iCycle]));

          this.lsvCycleList.Items.Add(item);
        }

        // The preselect controls are shown only when the task has cycles and its
        // ConfigProgramSelect.GiCycleIndex is empty. Otherwise they are hidden and the list takes
        // their space.
        if ((_rapTask.CycleDataList.Count > 0) && string.IsNullOrEmpty(_rapTask.ConfigProgramSelect.GiCycleIndex))
        {
          try
          {
            // The change handler is detached while the combo is set from the controller, so this
            // programmatic selection does not open the confirmation dialog. The finally block
            // re-attaches it even on failure, which keeps exactly one subscription.
            this.cbxPreSelectedCycle.SelectedIndexChanged -= new System.EventHandler(this.cbxPreSelectedCycle_SelectedIndexChanged);
            this.lblPreSelectedCycle.Visible = true;
            this.cbxPreSelectedCycle.Visible = true;
            // With the preselect controls visible, the list ends at y 196 (top 25 plus 171), above
            // the label at 207. When they are hidden, height 235 lets the list reach y 260, the
            // bottom edge of the combo.
            this.lsvCycleList.Height = 171;

            // If no combo entry carries the task's current index, the combo is left without a
            // selection.
            int iIndex = _rapTask.PreSelectedCycleIndex;
            foreach (ComboBoxItem item in cbxPreSelectedCycle.Items)
            {
              if ((int)item.Value == iIndex)
              {
                this.cbxPreSelectedCycle.SelectedItem = item;
                break;
              }
            }
          }
          finally
          {
            this.cbxPreSelectedCycle.SelectedIndexChanged += new System.EventHandler(this.cbxPreSelectedCycle_SelectedIndexChanged);
          }
        }
        else
        {
          this.lblPreSelectedCycle.Visible = false;
          this.cbxPreSelectedCycle.Visible = false;
          this.lsvCycleList.Height = 235;
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "FillCycleListView", ex);
        throw;
      }
    }

    /// <summary>
    /// Maps a cycle's type to its localised label for the type column; a type not listed here gives
    /// an empty string.
    /// </summary>
    private string GetCycleType(CycleData cycle)
    {
      try
      {
        switch (cycle.CycleType)
        {
          case CycleType.Continuous:
            return GRM.GetString("TXT_CYCLE_TYPE_CONT");
          case CycleType.CycleCountStart:
            return GRM.GetString("TXT_CYCLE_TYPE_COUNT");
          case CycleType.CycleCountAction:
            return GRM.GetString("TXT_CYCLE_TYPE_ACTION");
          case CycleType.Periodical:
            return GRM.GetString("TXT_CYCLE_TYPE_PERIODICAL");
          default:
            return string.Empty;
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "GetCycleType", ex);
        throw;
      }
    }

    /// <summary>
    /// Releases the previous task's controller data objects, unhooking their handlers first so that
    /// no late event reaches the view. It then binds the current task's reset flag and cycle array.
    /// Handlers for the new objects are attached later by Activate, not here.
    /// </summary>
    private void CreateStatusPage()
    {
      try
      {
        if (_rdResetCycleCnt != null)
        {
          _rdResetCycleCnt.ValueChanged -= _rdResetCycleCnt_ValueChanged;
          _rdResetCycleCnt.Dispose();
          _rdResetCycleCnt = null;
        }

        if (_rdIntCycleData != null)
        {
          _rdIntCycleData.ValueChanged -= _rdIntCycleData_ValueChanged;
          _rdIntCycleData.Dispose();
          _rdIntCycleData = null;
        }

        // The test-mode group follows the grant read in the constructor. If the task's GUI
        // settings inhibit ghost-mode selection, the whole ghost group is hidden. Otherwise it is
        // shown and the ghost request checkbox follows its grant.
        grpDebug.Enabled = _bUAS_ChangeTestMode;
        if (_rapTask.ConfigGuiSettings.InhibitGhostModeSelection)
        {
          grpGhostMode.Visible = false;
        }
        else
        {
          grpGhostMode.Visible = true;
          chkGhostModeRequest.Enabled =_bUAS_ChangeGhostMode;
        }

        // While the reset flag is true, the button shows its second state from InitializeComponent
        // and is disabled. When the controller clears the flag, _rdResetCycleCnt_ValueChanged
        // enables it again. If the variable is not found, the button stays disabled.
        _rdResetCycleCnt = _dravevioCtrl.GetRapidData(_rapTask.VariableResetCycleCounter);
        if (_rdResetCycleCnt != null)
        {
          btnResetCycle.SelectedStateValue = (Rapid.Bool)_rdResetCycleCnt.Value;
          btnResetCycle.Enabled = !(bool)(Rapid.Bool)_rdResetCycleCnt.Value;
        }
        else
        {
          btnResetCycle.Enabled = false;
        }

        // Reads the current task's whole cycle array; its change events keep _strCycleCounter up
        // to date.
        _rdIntCycleData = _dravevioCtrl.GetRapidData(new RapidVariablePath(_rapTask.TaskName, VariablePath.IntCycleDataList));

        // Loads ghost and test mode into the status controls right away instead of waiting for a
        // DataChanged event.
        UpDateStatus();
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "CreateStatusPage", ex);
        throw;
      }
    }

    /// <summary>
    /// Fills the signal panel from the station's signals, creating the panel on first use. With no
    /// signals the Signals tab is removed from the control but kept, so that a task with signals
    /// shows it again as the last tab.
    /// </summary>
    private void CreateSignalPage()
    {
      try
      {
        if (_rapTask.RobotStation.StationSignals.Count > 0)
        {
          if (!tabControl1.TabPages.Contains(tabSignals))
          {
            tabControl1.AddTabPage(tabSignals);
          }

          if (_panSignals == null)
          {
            _panSignals = new SignalPanel();
            _panSignals.SignalChangingInAutoModeAllowed = true;
            tabSignals.Controls.Add(_panSignals);
          }

          // Emptied before refilling, so signals of a previously shown task do not remain.
          _panSignals.DeleteAllSignals();

          foreach (StationSignal signal in _rapTask.RobotStation.StationSignals)
          {
            _panSignals.AddSignal(signal.SignalName, signal.Description);
          }
        }
        else
        {
          // The tab is found by reference because its position shifts when earlier tabs have been
          // removed.
          for (int i = 0; i < tabControl1.TabPages.Count; i++)
          {
            if (tabControl1.TabPages[i] == tabSignals)
            {
              tabControl1.RemoveTabPage(i);
              break;
            }
          }
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "CreateSignalPage", ex);
        throw;
      }
    }

    /// <summary>
    /// The first variable tab shows variable sets 1 and 2 together in one panel. It is shown,
    /// second after the status tab, when either set has entries and is removed from the control,
    /// but kept for a later task, when both are empty.
    /// </summary>
    private void CreateVariablePage1()
    {
      try
      {
        if (_rapTask.RobotStation.StationVariables1.Count > 0 ||
          _rapTask.RobotStation.StationVariables2.Count > 0)
        {
          if (!tabControl1.TabPages.Contains(tabVariables1))
          {
            tabControl1.TabPages.Insert(1, tabVariables1);
          }

          if (_panVariables1 == null)
          {
            _panVariables1 = new VariablePanel(this);
            tabVariables1.Controls.Add(_panVariables1);
          }

          _panVariables1.DeleteAllVariables();
          _panVariables1.AddVariableItems(_rapTask.RobotStation.StationVariables1, _rapTask.RobotStation.StationVariables2);
        }
        else
        {
          for (int i = 0; i < tabControl1.TabPages.Count; i++)
          {
            if (tabControl1.TabPages[i] == tabVariables1)
            {
              tabControl1.RemoveTabPage(i);
              break;
            }
          }
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "CreateVariablePage1", ex);
        throw;
      }
    }

    /// <summary>
    /// Does the same for sets 3 and 4 on the second tab, shown after the first one. When this tab
    /// is shown, the first tab is relabelled with TXT_STATION_TAB_VARIABLES1 so the two tabs carry
    /// distinct names; otherwise the first tab keeps TXT_STATION_TAB_VARIABLES from InitializeText.
    /// </summary>
    private void CreateVariablePage2()
    {
      try
      {
        if (_rapTask.RobotStation.StationVariables3.Count > 0 ||
          _rapTask.RobotStation.StationVariables4.Count > 0)
        {
          if (!tabControl1.TabPages.Contains(tabVariables2))
          {
            tabControl1.TabPages.Insert(tabControl1.TabPages.Contains(tabVariables1) ? 2 : 1, tabVariables2);
          }

          tabVariables1.Text = GRM.GetString("TXT_STATION_TAB_VARIABLES1");

          if (_panVariables2 == null)
          {
            _panVariables2 = new VariablePanel(this);
            tabVariables2.Controls.Add(_panVariables2);
          }

          _panVariables2.DeleteAllVariables();
          _panVariables2.AddVariableItems(_rapTask.RobotStation.StationVariables3, _rapTask.RobotStation.StationVariables4);
        }
        else
        {
          for (int i = 0; i < tabControl1.TabPages.Count; i++)
          {
            if (tabControl1.TabPages[i] == tabVariables2)
            {
              tabControl1.RemoveTabPage(i);
              break;
            }
          }
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "CreateVariablePage2", ex);
        throw;
      }
    }

    /// <summary>
    /// Sets the label and enabled state of the two left soft keys for the selected tab, comparing
    /// the page by reference. It runs on every tab change, on signal access-mode changes and after
    /// each task rebuild.
    /// </summary>
    private void UpdateMenuButtons()
    {
      try
      {
        if (tabControl1.TabPages[tabControl1.SelectedIndex] == tabStatus)
        {
          mnuSetData.Enabled = false;
          mnuResetData.Enabled = false;

          mnuSetData.Text = "";
          mnuResetData.Text = "";
        }
        else
        if (tabControl1.TabPages[tabControl1.SelectedIndex] == tabVariables1)
        {
          // Set is offered as "update values" only when the panel reports that its values need a
          // manual update.
          mnuSetData.Enabled = _panVariables1.ManualUpdateRequired;
          mnuResetData.Enabled = false;

          mnuResetData.Text = "";
          mnuSetData.Text = mnuSetData.Enabled ? GRM.GetString("TXT_MENU_UPDATE_VALUES") : string.Empty;
        }
        else
        if (tabControl1.TabPages[tabControl1.SelectedIndex] == tabVariables2)
        {
          mnuSetData.Enabled = _panVariables2.ManualUpdateRequired;
          mnuResetData.Enabled = false;

          mnuResetData.Text = "";
          mnuSetData.Text = mnuSetData.Enabled ? GRM.GetString("TXT_MENU_UPDATE_VALUES") : string.Empty;
        }
        else
        if (tabControl1.TabPages[tabControl1.SelectedIndex] == tabSignals)
        {
          // Both are enabled and labelled only when the WriteSignals grant holds and the panel
          // reports SignalChangeable. Set reads TXT_MENU_123 when the panel needs its signal
          // editor, and TXT_MENU_SET otherwise.
          mnuSetData.Enabled = _bUAS_WriteSignals && _panSignals.SignalChangeable;
          mnuResetData.Enabled = _bUAS_WriteSignals && _panSignals.SignalChangeable;

          if (_bUAS_WriteSignals && _panSignals.SignalChangeable)
          {
            mnuResetData.Text = GRM.GetString("TXT_MENU_RESET");
            mnuSetData.Text = GRM.GetString(
              _panSignals.SignalEditorRequired ? "TXT_MENU_123" : "TXT_MENU_SET");
          }
          else
          {
            mnuSetData.Text = string.Empty;
            mnuResetData.Text = string.Empty;
          }
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "UpdateMenuButtons", ex);
        throw;
      }
    }

    /// <summary>
    /// Copies ghost active, ghost request and test mode from the task into the status controls. It
    /// is called on build, on Activate and from every DataChanged event.
    /// </summary>
    private void UpDateStatus()
    {
      try
      {
        ledGhostModeActive.Value = _rapTask.GhostModeActive;
        chkGhostModeRequest.Checked = _rapTask.GhostModeRequest;
        chkTestMode.Checked = _rapTask.TestMode;
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "UpDateStatus", ex);
        throw;
      }
    }

    /// <summary>
    /// Selects the entry whose value equals the task's LoggingMode. Example: LoggingMode 4 selects
    /// the fifth entry, while a value such as 9 matches nothing, so index 0, logging off, is shown.
    /// The handler is detached meanwhile, also on the error path, so showing the value never writes
    /// it back or pops up a notice.
    /// </summary>
    private void ActivateDebugMode()
    {
      try
      {
        cbxLogging.SelectedIndexChanged -= CbxLoggingSelectedIndexChanged;
        foreach (ComboBoxItem item in cbxLogging.Items)
        {
          if (_rapTask.LoggingMode == (int)item.Value)
          {
            cbxLogging.SelectedItem = item;
            break;
          }
        }

        if (cbxLogging.SelectedItem == null)
        {
          cbxLogging.SelectedIndex = 0;
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "ActivateDebugMode", ex);
        cbxLogging.SelectedIndex = 0;
      }
      finally
      {
        cbxLogging.SelectedIndexChanged += CbxLoggingSelectedIndexChanged;
      }
    }

    #region Public properties and methods related to Exit method
    #region IMPLEMENTED
    /// <summary>
    /// Releases the resources used by the view.
    /// </summary>
    /// <param name="disposing">true to release managed resources.</param>
    protected override void Dispose( bool disposing )
    {
      // Releases the controller data objects, the panels and the cycle editor, and drops the
      // references to the singletons. Errors are logged rather than thrown, so components and the
      // base form are still disposed.
      if (!IsDisposed)
      {
        if( disposing )
        {
          try
          {
            _rapTask = null;

            if (_rdResetCycleCnt != null)
            {
              _rdResetCycleCnt.Dispose();
              _rdResetCycleCnt = null;
            }

            if (_rdIntCycleData != null)
            {
              _rdIntCycleData.Dispose();
              _rdIntCycleData = null;
            }
            if (_panVariables1 != null)
            {
              _panVariables1.Dispose();
              _panVariables1 = null;
            }
            if (_panVariables2 != null)
            {
              _panVariables2.Dispose();
              _panVariables2 = null;
            }
            if (_panSignals != null)
            {
              _panSignals.Dispose();
              _panSignals = null;
            }
            // A tab removed for a task is no longer among the tab control's pages, so the pages
            // are released here.
            tabVariables1.Dispose();
            tabVariables2.Dispose();
            tabSignals.Dispose();
            if (_frmCycleDataSetting != null)
            {
              _frmCycleDataSetting.Dispose();
              _frmCycleDataSetting = null;
            }

            _dravevioCtrl = null;
            _rapKernel = null;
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

      base.Dispose(disposing);
    }
    #endregion

    #endregion

    #region ITpsView Members

    #region IMPLEMENTED
    /// <summary>
    /// Gets if the test mode was changed in this view.
    /// </summary>
    public bool TestModeChanged
    {
      // Set to true only by mnuBack_Click and mnuSelectTask_Click, when the checkbox differs from
      // the test mode read when the task was chosen. After construction it is never reset to
      // false.
      get
      {
        return _bTestModeChanged;
      }
      private set
      {
        _bTestModeChanged = value;
      }
    }

    /// <summary>
    /// Gets/sets if the cycle data is changed.
    /// </summary>
    public bool CycleDataChanged
    {
      // Becomes true after a confirmed preselect change or when the cycle editor reports a change,
      // and stays true for the rest of the view's life.
      get
      {
        return _bCycleDataChanged;
      }
      private set
      {
        _bCycleDataChanged = value;
      }
    }
    #endregion
    #endregion

    /// <summary>
    /// Returns the combo entry matching the task's current preselected index. When there is no
    /// task, no match or an error, it returns a new blank entry with value 0. Its text feeds the
    /// deselect dialog, and PreSelectIndexClosed uses it to put the combo back.
    /// </summary>
    private ComboBoxItem PreSelectedCycle
    {
      get
      {
        try
        {
          if (_rapTask != null)
          {
            int iCycleIndex = _rapTask.PreSelectedCycleIndex;
            foreach (ComboBoxItem item in cbxPreSelectedCycle.Items)
            {
              if ((int)item.Value == iCycleIndex)
              {
                return item;
              }
            }
          }
        }
        catch (Exception ex)
        {
          ExceptionHandler.HandleException(this, "PreSelectedCycle.get", ex);
        }

        return new ComboBoxItem(string.Empty, 0);
      }
    }

    /// <summary>
    /// Runs on the controller event thread. It rebuilds the count texts from the RAPID array, which
    /// is one-based, so element 3 goes to _strCycleCounter[2]. Elements with an empty name leave
    /// their slot unchanged, and continuous cycles get an empty text.
    /// </summary>
    private void _rdIntCycleData_ValueChanged(object sender, DRAVEVIO.Robotics.Controllers.RapidDomain.DataValueChangedEventArgs e)
    {
      try
      {
        if (_rdIntCycleData != null && _rdIntCycleData.IsArray)
        {
          lock (_rdIntCycleData)
          {
            // 1 to x
            DRAVEVIO.Robotics.Controllers.RapidDomain.ArrayData arrayData = ((DRAVEVIO.Robotics.Controllers.RapidDomain.ArrayData)_rdIntCycleData.Value);
            for(int iIndex = 1; iIndex <= arrayData.Length; iIndex++)
            {
              if (_strCycleCounter.Length >= iIndex)
              {
                CycleData cycleData = new CycleData(iIndex, ((DRAVEVIO.Robotics.Controllers.RapidDomain.UserDefined)arrayData[iIndex]));
                if (!string.IsNullOrEmpty(cycleData.Name))
                {
                  _strCycleCounter[iIndex - 1] = cycleData.CycleType == CycleType.Continuous ? string.Empty : cycleData.CurrentCycleCount.ToString(CultureInfo.InvariantCulture);
                }
              }
            }
          }

          // Invoke runs GUI_CycleCounterUpdate on the UI thread and waits for it to finish. It is
          // called after the lock is released: called inside, it would block, because the UI
          // handler takes the same lock while this thread waits for the UI.
          this.Invoke(new System.EventHandler(GUI_CycleCounterUpdate), new object[] { });
        }

      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "_rdIntCycleData_ValueChanged", ex);
      }
    }

    /// <summary>
    /// Copies the count texts into each row's current-count column, using the row's Tag (RAPID
    /// array index) minus one as the slot. Example: the row with Tag 3 shows _strCycleCounter[2]. A
    /// row whose Tag lies past the array length keeps its text.
    /// </summary>
    private void GUI_CycleCounterUpdate(object sender, EventArgs e)
    {
      try
      {
        if (_rdIntCycleData != null)
        {
          lock (_rdIntCycleData)
          {
            foreach (ListViewItem lvItem in lsvCycleList.Items)
            {
              if (lvItem.Tag != null)
              {
                int iItemNumber = (int)lvItem.Tag;

                if (_strCycleCounter.Length >= iItemNumber)
                {
                  lvItem.SubItems[1].Text = _strCycleCounter[iItemNumber - 1];
                }
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "GUI_CycleCounterUpdate", ex);
      }
    }

    /// <summary>
    /// When called off the UI thread, it re-invokes itself there and returns, so the button is only
    /// touched on the UI thread. The button then mirrors the flag: true shows the set state and
    /// disables it, false enables it for the next reset.
    /// </summary>
    private void _rdResetCycleCnt_ValueChanged(object sender, DRAVEVIO.Robotics.Controllers.RapidDomain.DataValueChangedEventArgs e)
    {
      try
      {
        if (InvokeRequired)
        {
          Rapid.DataValueChangedEventHandler del = new Rapid.DataValueChangedEventHandler(_rdResetCycleCnt_ValueChanged);
          Invoke(del, new object[] { sender, e });
          return;
        }

        btnResetCycle.SelectedStateValue = (Rapid.Bool)_rdResetCycleCnt.Value;
        btnResetCycle.Enabled = !(bool)(Rapid.Bool)_rdResetCycleCnt.Value;
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "_rdResetCycleCnt_ValueChanged", ex);
      }
    }

    /// <summary>
    /// Writes the chosen level to the task and reports only switches between off and on. Example: 0
    /// to 3 shows the activation notice, 3 to 0 the deactivation notice, and 2 to 5 shows nothing.
    /// The comparison uses the value read back from the task after the write.
    /// </summary>
    private void CbxLoggingSelectedIndexChanged(object sender, System.EventArgs e)
    {
      try
      {
        if (cbxLogging.SelectedItem == null)
        {
          _rapTask.LoggingMode = 0;
        }
        else
        {
          int iLoggingMode = _rapTask.LoggingMode;
          _rapTask.LoggingMode = (int)((ComboBoxItem)cbxLogging.SelectedItem).Value;

          if ((_rapTask.LoggingMode > 0) && ((iLoggingMode == 0)))
          {
            GTPUMessageBox.Show(this, null, GRM.GetString("TXT_ROBOT_LOG_ACTIVATE_DLG"), "", MessageBoxIcon.Asterisk, MessageBoxButtons.OK);
          }
          else if ((_rapTask.LoggingMode == 0) && ((iLoggingMode > 0)))
          {
            GTPUMessageBox.Show(this, null, GRM.GetString("TXT_ROBOT_LOG_DEACTIVATE_DLG"), "", MessageBoxIcon.Asterisk, MessageBoxButtons.OK);
          }
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "CbxLoggingSelectedIndexChanged", ex);
      }
    }

    /// <summary>
    /// Asks how to reset the production-cycle counter. In a multi-move system the dialog offers
    /// this task, all robots or cancel, using the caption array; otherwise it is a plain yes/no.
    /// The reset itself happens in the matching closed callback.
    /// </summary>
    private void cmdResetCycle_Click(object sender, EventArgs e)
    {
      try
      {
        if (_rapKernel.IsMultiMoveSystem)
        {
          GTPUMessageBox.Show(
            this,
            ResetCycleMMDialogClosed,
            String.Format(
            CultureInfo.InvariantCulture,
            GRM.GetString("TXT_DLG_RESET_CYCLE_MM"),
            _rapTask.TaskName),
            GRM.GetString("TXT_DLG_RESET_CYCLE_HEADER"),
            System.Windows.Forms.MessageBoxIcon.Question,
            _strCycleResetDialogButtons);
        }
        else
        {
          GTPUMessageBox.Show(
            this,
            ResetCycleSMDialogClosed,
            GRM.GetString("TXT_DLG_RESET_CYCLE_SM"),
            GRM.GetString("TXT_DLG_RESET_CYCLE_HEADER"),
            System.Windows.Forms.MessageBoxIcon.Question,
            System.Windows.Forms.MessageBoxButtons.YesNo);
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "cmdResetCycle_Click", ex);
      }
    }

    /// <summary>
    /// On Yes, sets the task's reset flag and disables the button until the controller clears the
    /// flag. If the task is not running, it also offers to move the program pointer to main. That
    /// dialog passes no state, so ResetCyclePPToMainDialogClosed moves only this task.
    /// </summary>
    private void ResetCycleSMDialogClosed(object sender, MessageBoxEventArgs e)
    {
      if (e.DialogResult == DialogResult.Yes)
      {
        try
        {
          _rapTask.ResetCycleCounter = true;
          btnResetCycle.Enabled = false;
          if (_rapTask.TaskExecutionState != Rapid.ExecutionState.Running)
          {
            GTPUMessageBox.Show(
              this,
              ResetCyclePPToMainDialogClosed,
              String.Format(
              CultureInfo.InvariantCulture,
              GRM.GetString("TXT_DLG_RESET_PP"),
              _rapTask.TaskName),
              GRM.GetString("TXT_DLG_RESET_CYCLE_HEADER"),
              System.Windows.Forms.MessageBoxIcon.Question,
              System.Windows.Forms.MessageBoxButtons.YesNo);
          }
        }
        catch (Exception ex)
        {
          ErrLog.ShowErrorMessage(this, ErrorCategory.Controller,
            "RobotStationView.ResetCycleSMDialogClosed",
            String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_TASK"), _rapTask.TaskName),
            ex);
        }
      }
    }

    /// <summary>
    /// Tells the buttons apart by caption. The task-name button resets only this task, and the
    /// all-robots button sets the flag on every task in the kernel. Cancel, or any other caption,
    /// does nothing.
    /// </summary>
    private void ResetCycleMMDialogClosed(object sender, MessageBoxEventArgs e)
    {
      try
      {
        if (e.ButtonText == _strCycleResetDialogButtons[0])
        {
          _rapTask.ResetCycleCounter = true;
          btnResetCycle.Enabled = false;
          if (_rapTask.TaskExecutionState != Rapid.ExecutionState.Running)
          {
            GTPUMessageBox.Show(
              this,
              ResetCyclePPToMainDialogClosed,
              String.Format(
              CultureInfo.InvariantCulture,
              GRM.GetString("TXT_DLG_RESET_PP"),
              _rapTask.TaskName),
              GRM.GetString("TXT_DLG_RESET_CYCLE_HEADER"),
              System.Windows.Forms.MessageBoxIcon.Question,
              System.Windows.Forms.MessageBoxButtons.YesNo);
          }
        }
        else if (e.ButtonText == _strCycleResetDialogButtons[1])
        {
          foreach (RapidTask taskLoop in _rapKernel.RapidTasks)
          {
            taskLoop.ResetCycleCounter = true;
          }

          if (_dravevioCtrl.CtrlRapidExecStatus != Rapid.ExecutionStatus.Running)
          {
            // The state string AllRobots marks this dialog as covering all tasks, so the closed
            // callback calls AllPPtoMain instead of the single-task PPtoMain.
            GTPUMessageBox.Show(
              this,
              ResetCyclePPToMainDialogClosed,
              GRM.GetString("TXT_DLG_RESET_ALL_PP"),
              GRM.GetString("TXT_DLG_RESET_CYCLE_HEADER"),
              System.Windows.Forms.MessageBoxIcon.Question,
              System.Windows.Forms.MessageBoxButtons.YesNo,
                      "AllRobots");
          }
        }
      }
      catch (Exception ex)
      {
        ErrLog.ShowErrorMessage(this, ErrorCategory.Controller,
          "RobotStationView.ResetCycle_Dialog_Closed",
          String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_TASK"), _rapTask.TaskName),
          ex);
      }
    }

    /// <summary>
    /// Chooses the scope from the dialog state: a missing or empty state means the current task
    /// only, and any other string means all tasks.
    /// </summary>
    private void ResetCyclePPToMainDialogClosed(object sender, MessageBoxEventArgs e)
    {
      // Lets queued window messages, such as the repaint after the dialog closes, run before the
      // controller call.
      Application.DoEvents();
      if (e.DialogResult == DialogResult.Yes)
      {
        try
        {
          if (string.IsNullOrEmpty((string)e.State))
          {
            _rapTask.PPtoMain();
          }
          else
          {
            _rapKernel.AllPPtoMain();
          }
        }
        catch (Exception ex)
        {
          ErrLog.ShowErrorMessage(this, ErrorCategory.Controller,
            "RobotStationView.ResetCyclePPToMainDialogClosed",
            String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_TASK"), _rapTask.TaskName),
            ex);
        }
      }
    }

    /// <summary>
    /// The click does not write test mode itself. It opens a confirmation that carries the opposite
    /// of the task's current value as state, and MsgBox_TestModeRequest_Closed performs the write.
    /// </summary>
    private void chkTestMode_Click(object sender, EventArgs e)
    {
      try
      {
        if (_rapTask != null)
        {
          if (_rapTask.TestMode)
          {
            GTPUMessageBox.Show(
              this,
              MsgBox_TestModeRequest_Closed,
              GRM.GetString("TXT_DLG_TESTMODE_DEACTIVATE"),
              GRM.GetString("TXT_DLG_TESTMODE_DEACTIVATE_HEADER"),
              MessageBoxIcon.Question,
              MessageBoxButtons.YesNo,
              false,
              new object[] { false });
          }
          else
          {
            GTPUMessageBox.Show(
              this,
              MsgBox_TestModeRequest_Closed,
              GRM.GetString("TXT_DLG_TESTMODE_ACTIVATE"),
              GRM.GetString("TXT_DLG_TESTMODE_ACTIVATE_HEADER"),
              MessageBoxIcon.Question,
              MessageBoxButtons.YesNo,
              false,
              new object[] { true });
          }
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "chkTestMode_Click", ex);
      }
    }

    /// <summary>
    /// Writes the requested value only on Yes. The finally block always reloads the checkbox from
    /// the task, which undoes the checkbox's own toggle when the user answers No or the write
    /// fails.
    /// </summary>
    private void MsgBox_TestModeRequest_Closed(object sender, MessageBoxEventArgs e)
    {
      try
      {
        if (e.DialogResult == DialogResult.Yes)
        {
          _rapTask.TestMode = (bool)e.State;
        }
      }
      catch (Exception ex)
      {
        ErrLog.ShowErrorMessage(this, ErrorCategory.Controller,
          "RobotStationView.MsgBox_TestModeRequest_Closed",
          GRM.GetString("TXT_ERR_TESTMODE"), ex);
      }
      finally
      {
        chkTestMode.Checked = _rapTask.TestMode;
      }
    }

    /// <summary>
    /// Covers three cases. An active request can be withdrawn. With no request and ghost mode
    /// inactive, a request can be made. With no request but ghost mode already active nothing may
    /// change, so the checkbox is reset and a warning is shown.
    /// </summary>
    private void chkGhostModeRequest_Click(object sender, EventArgs e)
    {
      try
      {
        if (_rapTask != null)
        {
          if (_rapTask.GhostModeRequest)
          {
            GTPUMessageBox.Show(
              this,
              MsgBox_GhostModeRequest_Closed,
              GRM.GetString("TXT_DLG_GHOST_DEACTIVATE"),
              GRM.GetString("TXT_DLG_GHOST_DEACTIVATE_HEADER"),
              MessageBoxIcon.Question,
              MessageBoxButtons.YesNo,
              false,
              new object[] { false });
          }
          else
            if (!_rapTask.GhostModeActive)
          {
            GTPUMessageBox.Show(
              this,
              MsgBox_GhostModeRequest_Closed,
              GRM.GetString("TXT_DLG_GHOST_ACTIVATE"),
              GRM.GetString("TXT_DLG_GHOST_ACTIVATE_HEADER"),
              MessageBoxIcon.Question,
              MessageBoxButtons.YesNo,
              false,
              new object[] { true });
          }
          else
          {
            chkGhostModeRequest.Checked = _rapTask.GhostModeRequest;
            GTPUMessageBox.Show(
              this,
              null,
              GRM.GetString("TXT_DLG_GHOST_NOT_CHANGEABLE"),
              GRM.GetString("TXT_DLG_GHOST_ACTIVATE_HEADER"),
              MessageBoxIcon.Warning,
              MessageBoxButtons.OK);
          }
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "chkGhostModeRequest_Click", ex);
      }
    }

    /// <summary>
    /// Like the test-mode callback: the write happens only on Yes, and finally resyncs the checkbox
    /// with the task's request value.
    /// </summary>
    private void MsgBox_GhostModeRequest_Closed(object sender, MessageBoxEventArgs e)
    {
      try
      {
        if (e.DialogResult == DialogResult.Yes)
        {
          _rapTask.GhostModeRequest = (bool)e.State;
        }
      }
      catch (Exception ex)
      {
        ErrLog.ShowErrorMessage(this, ErrorCategory.Controller,
          "RobotStationView.MsgBox_GhostModeRequest_Closed",
          GRM.GetString("TXT_ERR_GHOST_REQUEST"), ex);
      }
      finally
      {
        chkGhostModeRequest.Checked = _rapTask.GhostModeRequest;
      }
    }

    /// <summary>
    /// A tab change affects only the soft-key labels and their enabled states.
    /// </summary>
    private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      try
      {
        UpdateMenuButtons();
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "tabControl1_SelectedIndexChanged", ex);
      }
    }

    private void lsvCycleList_SelectedIndexChanged(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// Opens the cycle editor for the selected row, passing the row's Tag, which is its RAPID array
    /// index. Any previous editor is disposed first, and the Closed event brings the editor's
    /// changes back into the row.
    /// </summary>
    private void lsvCycleList_DoubleClick (object sender, System.EventArgs e)
    {
      try
      {
        if (lsvCycleList.SelectedItem != null)
        {
          if (lsvCycleList.SelectedItem.Tag != null)
          {
            try
            {
              if (_frmCycleDataSetting != null)
              {
                _frmCycleDataSetting.Dispose();
                _frmCycleDataSetting = null;
              }
              _frmCycleDataSetting = new ViewCycleData (_rapTask, (int)lsvCycleList.SelectedItem.Tag);
              _frmCycleDataSetting.Closed += new EventHandler(frmCycleDataSettingClosed);
              _frmCycleDataSetting.ShowMe(this);
            }
            catch (Exception ex)
            {
              ErrLog.ShowErrorMessage(this, ErrorCategory.Info, "ViewRobotStation.btnEditCycle_Click", GRM.GetString("TXT_ERR_CYCLE_EDITOR"), ex);
            }
          }
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "lsvCycleList_DoubleClick", ex);
      }
    }

    /// <summary>
    /// Fires when the user picks a combo entry. Picking a real cycle always asks for confirmation.
    /// Picking the blank entry asks only when a named cycle is currently preselected; otherwise 0
    /// is written directly, without a dialog and without setting CycleDataChanged. The selected
    /// item is passed as dialog state to PreSelectIndexClosed.
    /// </summary>
    private void cbxPreSelectedCycle_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      ComboBoxItem selectedItem = cbxPreSelectedCycle.SelectedItem as ComboBoxItem;
      if (selectedItem != null)
      {
        if ((int)selectedItem.Value == 0)
        {
          if (_rapTask.PreSelectedCycleIndex > 0 && !string.IsNullOrEmpty(PreSelectedCycle.Text))
          {
            GTPUMessageBox.Show(
              this,
              PreSelectIndexClosed,
              String.Format(
              CultureInfo.InvariantCulture,
              GRM.GetString("TXT_ROBOT_DLG_DESEL_CYCLE"),
              PreSelectedCycle.Text),
              GRM.GetString("TXT_ROBOT_DLG_PRESEL_TITLE"),
              MessageBoxIcon.Question,
              MessageBoxButtons.YesNo,
              cbxPreSelectedCycle.SelectedItem);
          }
          else
          {
            _rapTask.PreSelectedCycleIndex = 0;
          }
        }
        else
        {
          GTPUMessageBox.Show(
            this,
            PreSelectIndexClosed,
            String.Format(
            CultureInfo.InvariantCulture,
            GRM.GetString("TXT_ROBOT_DLG_PRESEL_CYCLE"),
            selectedItem.Text),
            GRM.GetString("TXT_ROBOT_DLG_PRESEL_TITLE"),
            MessageBoxIcon.Question,
            MessageBoxButtons.YesNo,
            cbxPreSelectedCycle.SelectedItem);
        }
      }
    }

    /// <summary>
    /// On Yes, writes the item's value as the task's preselected index and flags the change.
    /// Otherwise the combo is set back to the task's current entry with the handler detached, so
    /// the revert does not ask again. Example: with index 4 preselected and the blank entry picked,
    /// No returns the combo to the entry with value 4.
    /// </summary>
    private void PreSelectIndexClosed(object sender, MessageBoxEventArgs e)
    {
      try
      {
        if (e.DialogResult == DialogResult.Yes)
        {
          ComboBoxItem item = e.State as ComboBoxItem;
          if (item != null)
          {
            _rapTask.PreSelectedCycleIndex = (int)item.Value;
            CycleDataChanged = true;
          }
        }
        else
        {
          try
          {
            this.cbxPreSelectedCycle.SelectedIndexChanged -= new System.EventHandler(this.cbxPreSelectedCycle_SelectedIndexChanged);
            this.cbxPreSelectedCycle.SelectedItem = PreSelectedCycle;
          }
          finally
          {
            this.cbxPreSelectedCycle.SelectedIndexChanged += new System.EventHandler(this.cbxPreSelectedCycle_SelectedIndexChanged);
          }
        }
      }
      catch (Exception ex)
      {
        ErrLog.ShowErrorMessage(this, ErrorCategory.Info, "ViewRobotStation.PreSelectIndexClosed", ex);
      }
    }

    /// <summary>
    /// Opens the editor the same way as the double-click handler, but without its outer exception
    /// guard.
    /// </summary>
    private void btnEditCycle_Click(object sender, System.EventArgs e)
    {
      if (lsvCycleList.SelectedItem != null)
      {
        if (lsvCycleList.SelectedItem.Tag != null)
        {
          try
          {
            if (_frmCycleDataSetting != null)
            {
              _frmCycleDataSetting.Dispose();
              _frmCycleDataSetting = null;
            }
            _frmCycleDataSetting = new ViewCycleData (_rapTask, (int)lsvCycleList.SelectedItem.Tag);
            _frmCycleDataSetting.Closed += new EventHandler(frmCycleDataSettingClosed);
            _frmCycleDataSetting.ShowMe(this);
          }
          catch (Exception ex)
          {
            ErrLog.ShowErrorMessage(this, ErrorCategory.Info, "ViewRobotStation.btnEditCycle_Click", GRM.GetString("TXT_ERR_CYCLE_EDITOR"), ex);
          }
        }
      }
    }

    /// <summary>
    /// If the editor reports changed data, sets CycleDataChanged and refreshes the maximum and type
    /// columns of the selected row from the task's cycle at that array index; the current count is
    /// left to the change event. The handler is then removed and the editor disposed, so the next
    /// open starts fresh.
    /// </summary>
    private void frmCycleDataSettingClosed(object sender, EventArgs e)
    {
      try
      {
        if (_frmCycleDataSetting != null)
        {
          if (_frmCycleDataSetting.CycleDataChanged)
          {
            CycleDataChanged = true;

            if (lsvCycleList.SelectedItem.Tag != null)
            {
              int iIndex = (int)lsvCycleList.SelectedItem.Tag;
              if (_rapTask.CycleDataList.Count > iIndex)
              {
                CycleData cycleData = _rapTask.GetCycleByArrayIndex(iIndex);
                lsvCycleList.SelectedItem.SubItems[2].Text = cycleData.CycleType == CycleType.Continuous ? string.Empty : cycleData.NoOfExecCycles.ToString(CultureInfo.InvariantCulture);
                lsvCycleList.SelectedItem.SubItems[3].Text = GetCycleType(cycleData);
              }
            }
          }

          _frmCycleDataSetting.Closed -= new System.EventHandler(this.frmCycleDataSettingClosed);
          _frmCycleDataSetting.Dispose();
          _frmCycleDataSetting = null;
        }
      }
      catch (Exception ex)
      {
        ErrLog.ShowErrorMessage(this, ErrorCategory.Info, "ViewRobotStation.frmCycleDataSetting_Closed", GRM.GetString("TXT_ERR_CYCLE_EDITOR"), ex);
      }
    }

    /// <summary>
    /// Dispatches Set to the panel of the selected tab: the variable panels update their values and
    /// the signal panel sets its output. The status tab has no Set action.
    /// </summary>
    private void mnuSetData_Click(object sender, EventArgs e)
    {
      try
      {
        if (tabControl1.TabPages[tabControl1.SelectedIndex] == tabVariables1)
        {
          _panVariables1.UpdateValue();
        }
        else
        if (tabControl1.TabPages[tabControl1.SelectedIndex] == tabVariables2)
        {
          _panVariables2.UpdateValue();
        }
        else
        if (tabControl1.TabPages[tabControl1.SelectedIndex] == tabSignals)
        {
          _panSignals.SetOutputSignal();
        }
      }
      catch (Exception ex)
      {
        ErrLog.ShowErrorMessage(this, ErrorCategory.Info, "ViewRobotStation.mnuSetData_Click", ex);
      }
    }

    /// <summary>
    /// Reset acts only on the Signals tab; on other tabs the key does nothing.
    /// </summary>
    private void mnuResetData_Click (object sender, EventArgs e)
    {
      try
      {
        if (tabControl1.TabPages[tabControl1.SelectedIndex] == tabSignals)
        {
          _panSignals.ResetOutputSignal();
        }
      }
      catch (Exception ex)
      {
        ErrLog.ShowErrorMessage(this, ErrorCategory.Info, "ViewRobotStation.mnuResetData_Click", ex);
      }
    }

    /// <summary>
    /// Switches the view to the task whose menu entry was clicked. It first records any pending
    /// test-mode change for the old task and unhooks that task's DataChanged. It then maps the
    /// entry's Index into RapidTasks and rebuilds the view; clicking the task already shown
    /// rebuilds nothing.
    /// </summary>
    private void mnuSelectTask_Click(object sender, System.EventArgs e)
    {
      string strTaskName = string.Empty;
      try
      {
        if (_bStartTestMode != chkTestMode.Checked)
        {
          TestModeChanged = true;
        }

        _rapTask.DataChanged -= _rapTask_DataChanged;

        MenuItem item = sender as MenuItem;
        if (item != null)
        {
          int iIndex = item.Index;
          strTaskName = item.Text;

          if (!_rapTask.Equals(_rapKernel.RapidTasks[iIndex]))
          {
            _rapTask = _rapKernel.RapidTasks[iIndex];
            _rapTask.DataChanged += _rapTask_DataChanged;
            _bStartTestMode = _rapTask.TestMode;

            UpdateTaskView();
          }
        }
      }
      catch (Exception ex)
      {
        // On failure the view falls back to the kernel's first task, or to no task when the kernel
        // has none.
        ErrLog.ShowErrorMessage(this, ErrorCategory.ProzessData,
          "RobotStationView.mnuSelectTask_Click",
          String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ERR_TASK_CHANGING"), strTaskName),
          ex);

        if (_rapKernel.RapidTasks.Count > 0)
        {
          _rapTask = _rapKernel.RapidTasks[0];
          _rapTask.DataChanged += _rapTask_DataChanged;
          _bStartTestMode = _rapTask.TestMode;

          UpdateTaskView();
        }
        else
        {
          _rapTask = null;
        }
      }
    }

    /// <summary>
    /// Records whether test mode changed since the task was chosen, detaches every handler through
    /// Deactivate, then closes the view.
    /// </summary>
    private void mnuBack_Click(object sender, System.EventArgs e)
    {
      try
      {
        if (_bStartTestMode != chkTestMode.Checked)
        {
          TestModeChanged = true;
        }

        Deactivate();
        this.CloseMe();
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "mnuBack_Click", ex);
      }
    }

    /// <summary>
    /// Re-invokes itself on the UI thread when needed, then refreshes the status controls.
    /// </summary>
    private void _rapTask_DataChanged(object sender, EventArgs e)
    {
      try
      {
        if (_rapTask != null)
        {
          if (this.InvokeRequired)
          {
            EventHandler del = new EventHandler(_rapTask_DataChanged);
            Invoke(del, new object[] { sender, e });
            return;
          }

          UpDateStatus();
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "_rapTask_DataChanged", ex);
      }
    }

    /// <summary>
    /// The signal panel raises this event when its access mode changes. After moving to the UI
    /// thread, the soft keys are worked out again, since their enabled state depends on
    /// SignalChangeable.
    /// </summary>
    private void _panSignals_SignalAccessModeChanged(object sender, EventArgs e)
    {
      try
      {
        if (this.InvokeRequired)
        {
          EventHandler del = new EventHandler(_panSignals_SignalAccessModeChanged);
          Invoke(del, new object[] { sender, e });
          return;
        }

        UpdateMenuButtons();
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "_panSignals_SignalAccessModeChanged", ex);
      }
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      DRAVEVIO.Robotics.Tps.Windows.Forms.StateObject stateObject1 = new DRAVEVIO.Robotics.Tps.Windows.Forms.StateObject(false);
      DRAVEVIO.Robotics.Tps.Windows.Forms.StateObject stateObject2 = new DRAVEVIO.Robotics.Tps.Windows.Forms.StateObject(true);
      DRAVEVIO.Robotics.Tps.Windows.Forms.StateObject stateObject3 = new DRAVEVIO.Robotics.Tps.Windows.Forms.StateObject(null);
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewRobotStation));
      this.mnuSetData = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
      this.mnuResetData = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
      this.tabControl1 = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabControl();
      this.tabStatus = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage();
      this.grpCycles = new DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox();
      this.lblPreSelectedCycle = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
      this.cbxPreSelectedCycle = new DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox();
      this.lsvCycleList = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListView();
      this.colCycleName = new DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader();
      this.colCycles = new DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader();
      this.colMaxCycles = new DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader();
      this.colCycleType = new DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader();
      this.btnResetCycle = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
      this.grpDebug = new DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox();
      this.lblDebugMode = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
      this.cbxLogging = new DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox();
      this.chkTestMode = new DRAVEVIO.Robotics.Tps.Windows.Forms.CheckBox();
      this.grpGhostMode = new DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox();
      this.chkGhostModeRequest = new DRAVEVIO.Robotics.Tps.Windows.Forms.CheckBox();
      this.ledGhostModeActive = new DRAVEVIO.Robotics.Tps.Windows.Forms.Led();
      this.tabVariables1 = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage();
      this.tabVariables2 = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage();
      this.tabSignals = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage();
      this.imlTabPage = new System.Windows.Forms.ImageList();
      this.mnuSelectTask = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
      this.mnuBack = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
      this.tabControl1.SuspendLayout();
      this.tabStatus.SuspendLayout();
      this.grpCycles.SuspendLayout();
      this.grpDebug.SuspendLayout();
      this.grpGhostMode.SuspendLayout();
      this.SuspendLayout();
      // 
      // mnuSetData
      // 
      this.mnuSetData.Checked = false;
      this.mnuSetData.DockToRight = false;
      this.mnuSetData.Enabled = true;
      this.mnuSetData.Image = null;
      this.mnuSetData.ImageSelected = null;
      this.mnuSetData.Index = 0;
      this.mnuSetData.Pressed = false;
      this.mnuSetData.Text = "Set";
      this.mnuSetData.Width = 128;
      // 
      // mnuResetData
      // 
      this.mnuResetData.Checked = false;
      this.mnuResetData.DockToRight = false;
      this.mnuResetData.Enabled = true;
      this.mnuResetData.Image = null;
      this.mnuResetData.ImageSelected = null;
      this.mnuResetData.Index = 1;
      this.mnuResetData.Pressed = false;
      this.mnuResetData.Text = "Reset";
      this.mnuResetData.Width = 128;
      // 
      // tabControl1
      // 
      this.tabControl1.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.tabControl1.Controls.Add(this.tabStatus);
      this.tabControl1.Controls.Add(this.tabVariables1);
      this.tabControl1.Controls.Add(this.tabVariables2);
      this.tabControl1.Controls.Add(this.tabSignals);
      this.tabControl1.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
      this.tabControl1.ImageList = this.imlTabPage;
      this.tabControl1.Location = new System.Drawing.Point(1, 21);
      this.tabControl1.SelectedIndex = 0;
      this.tabControl1.Size = new System.Drawing.Size(638, 320);
      this.tabControl1.TabIndex = 2;
      this.tabControl1.TabPages.Add(this.tabStatus);
      this.tabControl1.TabPages.Add(this.tabVariables1);
      this.tabControl1.TabPages.Add(this.tabVariables2);
      this.tabControl1.TabPages.Add(this.tabSignals);
      this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
      // 
      // tabStatus
      // 
      this.tabStatus.Controls.Add(this.grpCycles);
      this.tabStatus.Controls.Add(this.grpDebug);
      this.tabStatus.Controls.Add(this.grpGhostMode);
      this.tabStatus.ImageIndex = 0;
      this.tabStatus.Location = new System.Drawing.Point(0, 40);
      this.tabStatus.Size = new System.Drawing.Size(638, 280);
      this.tabStatus.TabIndex = 1;
      this.tabStatus.Text = "Status";
      // 
      // grpCycles
      // 
      this.grpCycles.Controls.Add(this.lblPreSelectedCycle);
      this.grpCycles.Controls.Add(this.cbxPreSelectedCycle);
      this.grpCycles.Controls.Add(this.lsvCycleList);
      this.grpCycles.Controls.Add(this.btnResetCycle);
      this.grpCycles.HorizontalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.HorAlign.Left;
      this.grpCycles.LineStyle = DRAVEVIO.Robotics.Tps.Windows.Forms.LineStyle.SurroundingLine;
      this.grpCycles.Location = new System.Drawing.Point(5, 5);
      this.grpCycles.Name = "grpCycles";
      this.grpCycles.Size = new System.Drawing.Size(380, 272);
      this.grpCycles.Title = "Cycles";
      this.grpCycles.VerticalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.VerAlign.Top;
      // 
      // lblPreSelectedCycle
      // 
      this.lblPreSelectedCycle.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.lblPreSelectedCycle.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
      this.lblPreSelectedCycle.Location = new System.Drawing.Point(10, 207);
      this.lblPreSelectedCycle.Multiline = true;
      this.lblPreSelectedCycle.Size = new System.Drawing.Size(150, 17);
      this.lblPreSelectedCycle.TabIndex = 3;
      this.lblPreSelectedCycle.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
      this.lblPreSelectedCycle.Title = "Preselected cycle";
      // 
      // cbxPreSelectedCycle
      // 
      this.cbxPreSelectedCycle.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.cbxPreSelectedCycle.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
      this.cbxPreSelectedCycle.Location = new System.Drawing.Point(10, 230);
      this.cbxPreSelectedCycle.Size = new System.Drawing.Size(179, 30);
      this.cbxPreSelectedCycle.TabIndex = 10;
      this.cbxPreSelectedCycle.Text = "Production";
      this.cbxPreSelectedCycle.SelectedIndexChanged += new System.EventHandler(this.cbxPreSelectedCycle_SelectedIndexChanged);
      // 
      // lsvCycleList
      // 
      this.lsvCycleList.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.lsvCycleList.Columns.Add(this.colCycleName);
      this.lsvCycleList.Columns.Add(this.colCycles);
      this.lsvCycleList.Columns.Add(this.colMaxCycles);
      this.lsvCycleList.Columns.Add(this.colCycleType);
      this.lsvCycleList.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
      this.lsvCycleList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
      this.lsvCycleList.ItemHeigth = 29;
      this.lsvCycleList.ListViewItemFont = 12;
      this.lsvCycleList.Location = new System.Drawing.Point(10, 25);
      this.lsvCycleList.ScrollButtonSize = DRAVEVIO.Robotics.Tps.Windows.Forms.ScrollImageSize.Large;
      this.lsvCycleList.SelectionEnabledOverScrollbuttons = true;
      this.lsvCycleList.ShowSelection = true;
      this.lsvCycleList.Size = new System.Drawing.Size(360, 171);
      this.lsvCycleList.Sorting = DRAVEVIO.Robotics.Tps.Windows.Forms.SortOrder.None;
      this.lsvCycleList.TabIndex = 8;
      this.lsvCycleList.TopItemIndex = 0;
      this.lsvCycleList.View = System.Windows.Forms.View.Details;
      this.lsvCycleList.SelectedIndexChanged += new System.EventHandler(this.lsvCycleList_SelectedIndexChanged);
      // 
      // colCycleName
      // 
      this.colCycleName.HeaderSorter = null;
      this.colCycleName.Text = "Name";
      this.colCycleName.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
      this.colCycleName.Width = 110;
      // 
      // colCycles
      // 
      this.colCycles.HeaderSorter = null;
      this.colCycles.Text = "Cur cycl";
      this.colCycles.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      this.colCycles.Width = 70;
      // 
      // colMaxCycles
      // 
      this.colMaxCycles.HeaderSorter = null;
      this.colMaxCycles.Text = "Max cycle";
      this.colMaxCycles.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      this.colMaxCycles.Width = 70;
      // 
      // colCycleType
      // 
      this.colCycleType.HeaderSorter = null;
      this.colCycleType.Text = "Type";
      this.colCycleType.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      this.colCycleType.Width = 100;
      // 
      // btnResetCycle
      // 
      this.btnResetCycle.AllowMultipleStates = true;
      this.btnResetCycle.BackColor = System.Drawing.SystemColors.Control;
      this.btnResetCycle.BackgroundImage = null;
      this.btnResetCycle.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.btnResetCycle.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
      this.btnResetCycle.Image = null;
      this.btnResetCycle.Location = new System.Drawing.Point(220, 207);
      this.btnResetCycle.Size = new System.Drawing.Size(150, 53);
      stateObject1.Add("Image", null);
      stateObject1.Add("BackColor", System.Drawing.SystemColors.Control);
      stateObject2.Add("Image", null);
      stateObject2.Add("BackColor", System.Drawing.Color.FromArgb(128, 255, 128));
      this.btnResetCycle.States.Add(stateObject1);
      this.btnResetCycle.States.Add(stateObject2);
      this.btnResetCycle.TabIndex = 6;
      this.btnResetCycle.Text = "Reset production cycle";
      this.btnResetCycle.TextAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.ContentAlignmentDRAVEVIO.MiddleCenter;
      stateObject3.Add("Image", null);
      stateObject3.Add("BackColor", System.Drawing.SystemColors.Control);
      this.btnResetCycle.UndefinedState = stateObject3;
      this.btnResetCycle.Visible = true;
      this.btnResetCycle.Click += new System.EventHandler(this.cmdResetCycle_Click);
      // 
      // grpDebug
      // 
      this.grpDebug.Controls.Add(this.lblDebugMode);
      this.grpDebug.Controls.Add(this.cbxLogging);
      this.grpDebug.Controls.Add(this.chkTestMode);
      this.grpDebug.HorizontalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.HorAlign.Left;
      this.grpDebug.LineStyle = DRAVEVIO.Robotics.Tps.Windows.Forms.LineStyle.SurroundingLine;
      this.grpDebug.Location = new System.Drawing.Point(395, 5);
      this.grpDebug.Name = "grpDebug";
      this.grpDebug.Size = new System.Drawing.Size(240, 140);
      this.grpDebug.Title = "Debug";
      this.grpDebug.VerticalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.VerAlign.Top;
      // 
      // lblDebugMode
      // 
      this.lblDebugMode.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.lblDebugMode.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
      this.lblDebugMode.Location = new System.Drawing.Point(15, 70);
      this.lblDebugMode.Multiline = true;
      this.lblDebugMode.Size = new System.Drawing.Size(210, 17);
      this.lblDebugMode.TabIndex = 2;
      this.lblDebugMode.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
      this.lblDebugMode.Title = "Logging SYMERIA-Engine";
      // 
      // cbxLogging
      // 
      this.cbxLogging.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.cbxLogging.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
      this.cbxLogging.Location = new System.Drawing.Point(15, 90);
      this.cbxLogging.Size = new System.Drawing.Size(210, 30);
      this.cbxLogging.TabIndex = 1;
      this.cbxLogging.Text = "";
      this.cbxLogging.SelectedIndexChanged += new System.EventHandler(this.CbxLoggingSelectedIndexChanged);
      // 
      // chkTestMode
      // 
      this.chkTestMode.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.chkTestMode.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
      this.chkTestMode.Location = new System.Drawing.Point(15, 25);
      this.chkTestMode.Size = new System.Drawing.Size(220, 36);
      this.chkTestMode.TabIndex = 0;
      this.chkTestMode.Text = "Testmodus active";
      this.chkTestMode.Click += new System.EventHandler(this.chkTestMode_Click);
      // 
      // grpGhostMode
      // 
      this.grpGhostMode.Controls.Add(this.chkGhostModeRequest);
      this.grpGhostMode.Controls.Add(this.ledGhostModeActive);
      this.grpGhostMode.HorizontalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.HorAlign.Left;
      this.grpGhostMode.LineStyle = DRAVEVIO.Robotics.Tps.Windows.Forms.LineStyle.SurroundingLine;
      this.grpGhostMode.Location = new System.Drawing.Point(395, 154);
      this.grpGhostMode.Name = "grpGhostMode";
      this.grpGhostMode.Size = new System.Drawing.Size(240, 123);
      this.grpGhostMode.Title = "GhostMode";
      this.grpGhostMode.VerticalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.VerAlign.Top;
      // 
      // chkGhostModeRequest
      // 
      this.chkGhostModeRequest.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.chkGhostModeRequest.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
      this.chkGhostModeRequest.Location = new System.Drawing.Point(15, 25);
      this.chkGhostModeRequest.Size = new System.Drawing.Size(220, 42);
      this.chkGhostModeRequest.TabIndex = 5;
      this.chkGhostModeRequest.Text = "Ghost mode request";
      this.chkGhostModeRequest.Click += new System.EventHandler(this.chkGhostModeRequest_Click);
      // 
      // ledGhostModeActive
      // 
      this.ledGhostModeActive.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.ledGhostModeActive.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
      this.ledGhostModeActive.IndeterminateImage = null;
      this.ledGhostModeActive.Location = new System.Drawing.Point(15, 75);
      this.ledGhostModeActive.OffImage = null;
      this.ledGhostModeActive.OffValue = false;
      this.ledGhostModeActive.OnImage = null;
      this.ledGhostModeActive.OnValue = true;
      this.ledGhostModeActive.Size = new System.Drawing.Size(220, 36);
      this.ledGhostModeActive.TabIndex = 6;
      this.ledGhostModeActive.Text = "GhostMode active";
      // 
      // tabVariables1
      // 
      this.tabVariables1.ImageIndex = 1;
      this.tabVariables1.Location = new System.Drawing.Point(0, 40);
      this.tabVariables1.Size = new System.Drawing.Size(638, 280);
      this.tabVariables1.TabIndex = 2;
      this.tabVariables1.Text = "Variablen 1";
      // 
      // tabVariables2
      // 
      this.tabVariables2.ImageIndex = 1;
      this.tabVariables2.Location = new System.Drawing.Point(0, 40);
      this.tabVariables2.Size = new System.Drawing.Size(638, 280);
      this.tabVariables2.TabIndex = 4;
      this.tabVariables2.Text = "Variablen 2";
      // 
      // tabSignals
      // 
      this.tabSignals.ImageIndex = 2;
      this.tabSignals.Location = new System.Drawing.Point(0, 40);
      this.tabSignals.Size = new System.Drawing.Size(638, 280);
      this.tabSignals.TabIndex = 3;
      this.tabSignals.Text = "Signale";
      // 
      // imlTabPage
      // 
      this.imlTabPage.ImageSize = new System.Drawing.Size(24, 24);
      this.imlTabPage.Images.Clear();
      this.imlTabPage.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
      this.imlTabPage.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
      this.imlTabPage.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
      // 
      // mnuSelectTask
      // 
      this.mnuSelectTask.Checked = false;
      this.mnuSelectTask.DockToRight = true;
      this.mnuSelectTask.Enabled = true;
      this.mnuSelectTask.Image = null;
      this.mnuSelectTask.ImageSelected = null;
      this.mnuSelectTask.Index = 2;
      this.mnuSelectTask.Pressed = false;
      this.mnuSelectTask.Text = "Task";
      this.mnuSelectTask.Width = 128;
      // 
      // mnuBack
      // 
      this.mnuBack.Checked = false;
      this.mnuBack.DockToRight = true;
      this.mnuBack.Enabled = true;
      this.mnuBack.Image = ((System.Drawing.Image)(resources.GetObject("mnuBack.Image")));
      this.mnuBack.ImageSelected = null;
      this.mnuBack.Index = 3;
      this.mnuBack.Pressed = false;
      this.mnuBack.Width = 128;
      // 
      // ViewRobotStation
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
      this.Controls.Add(this.tabControl1);
      this.MainMenu.MenuItems.Add(this.mnuSetData);
      this.MainMenu.MenuItems.Add(this.mnuResetData);
      this.MainMenu.MenuItems.Add(this.mnuSelectTask);
      this.MainMenu.MenuItems.Add(this.mnuBack);
      this.Size = new System.Drawing.Size(640, 390);
      this.Text = "Robot station";
      this.Controls.SetChildIndex(this.tabControl1, 0);
      this.tabControl1.ResumeLayout(false);
      this.tabStatus.ResumeLayout(false);
      this.grpCycles.ResumeLayout(false);
      this.grpDebug.ResumeLayout(false);
      this.grpGhostMode.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion
    #region IMPLEMENTED PRIVATE METHODS

    #region ITpsViewActivation Members
    /// <summary>
    /// This method is called when the view is getting focus.
    /// </summary>
    /// <remarks>
    /// This method is used when a view in this application has got focus to
    /// update the current application status.
    /// </remarks>
    public void Activate()
    {
      // Attaches all change handlers for the current task and its data objects and starts the
      // panels; Deactivate removes the same set. Each call adds one subscription per event, so
      // calls should alternate with Deactivate to avoid duplicate handlers.
      try
      {
        if (_rapTask != null)
        {
          if (_panVariables1 != null)
          {
            _panVariables1.Activate();
          }
          if (_panVariables2 != null)
          {
            _panVariables2.Activate();
          }
          if (_panSignals != null)
          {
            _panSignals.SignalAccessModeChanged += new EventHandler(_panSignals_SignalAccessModeChanged);
            _panSignals.Activate();
          }

          _rapTask.DataChanged += _rapTask_DataChanged;

          if (_rdResetCycleCnt != null)
          {
            _rdResetCycleCnt.ValueChanged += _rdResetCycleCnt_ValueChanged;
          }
          if (_rdIntCycleData != null)
          {
            _rdIntCycleData.ValueChanged += _rdIntCycleData_ValueChanged;
          }

          // Refreshes the status once, since changes made while the view was inactive raised no
          // event here.
          UpDateStatus();
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "Activate", ex);
      }
    }

    /// <summary>
    /// This method is called when the view is losing focus.
    /// </summary>
    /// <remarks>
    /// This method is used to perform cleaning when the view is de-activated.
    /// Remove references to event handlers which is not needed when the view
    /// is de-activated.
    /// </remarks>
    public void Deactivate()
    {
      // Mirror of Activate: stops the panels and removes each handler that Activate added. It runs
      // whether or not a task is set; only the task's DataChanged needs _rapTask.
      try
      {
        if (_panVariables1 != null)
        {
          _panVariables1.Deactivate();
        }
        if (_panVariables2 != null)
        {
          _panVariables2.Deactivate();
        }
        if (_panSignals != null)
        {
          _panSignals.SignalAccessModeChanged -= new EventHandler(_panSignals_SignalAccessModeChanged);
          _panSignals.Deactivate();
        }

        if (_rapTask != null)
        {
          _rapTask.DataChanged -= _rapTask_DataChanged;
        }

        if (_rdResetCycleCnt != null)
        {
          _rdResetCycleCnt.ValueChanged -= _rdResetCycleCnt_ValueChanged;
        }
        if (_rdIntCycleData != null)
        {
          _rdIntCycleData.ValueChanged -= _rdIntCycleData_ValueChanged;
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "Deactivate", ex);
      }
    }
    #endregion
    #endregion

  }
}
