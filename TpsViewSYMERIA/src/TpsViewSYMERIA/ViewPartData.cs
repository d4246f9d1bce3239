/*
 * Lists one RAPID task's part data sorted by program code, shows the selected part's codes or
 * picture, and marks rows with icons driven by live controller signals: 0 for the manually
 * activated part, 1 for the part whose program code equals the program-code signal, 2 for parts
 * whose gripper and check codes match the signals, and 3 for invalid parts. UpdateTaskView
 * rebuilds everything for the current task in a fixed order: unhook events, recreate signals,
 * refill the lists, then rehook through Activate. Signal events that arrive off the UI thread are
 * reposted with BeginInvoke before UpDateSignalState or CheckWhichPartMatchTheCode redraws the
 * icons. The Select button opens a Yes/No box, and its closing handler writes or clears the manual
 * part, across every task in the part's task list when the kernel reports a MultiMove system.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using ListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;

namespace TpsViewSYMERIA
{
    /// <summary>
    /// Pendant view form; through ITpsViewActivation the host can call Activate and Deactivate, so
    /// signal subscriptions exist only while the view is active.
    /// </summary>
    internal class ViewPartData : TpsForm, ITpsViewActivation
    {

        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuPartSelect;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuProperties;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuSelectTask;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuRefresh;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuBack;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ListView lsvPartData;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ListView lsvTestCodes;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader colProgNo;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader colDescription;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader colNumber;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader colTestCodes;
        private System.Windows.Forms.ImageList imlPartData;
        private System.Windows.Forms.ImageList imlTestCodes;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox grpProperties;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox grpPartPicture;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblTaskList;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblRoutine;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblVariable;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblTypeCode;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblGripCode;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblProgCode;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblAuxCode;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox txtTaskList;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox txtRoutine;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox txtVariable;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox txtCode;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox txtTypeCode;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox txtProgCode;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox txtGripCode;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox txtAuxCode;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TabControl tabControl1;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage tabPartList;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage tabCurrentCodes;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ListView lsvCurrentCodes;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader colCurrentDescription;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader colCurrentValue;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.Led ledGripCode;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.Led ledProgCode;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox picPartPicture;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox picRoutineInvalid;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox picProgNoInvalid;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox picTaskListInvalid;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The right-hand panel the user last chose: -1 before any choice, 1 for the picture, 0 for
        /// the properties. ShowDataPanel and mnuProperties_Click read and update it.
        /// </summary>
        private int _iPartImageVisible = -1;
        /// <summary>
        /// Task whose part data is shown. It is replaced by mnuSelectTask_Click and read by nearly
        /// every method, so it must be set before UpdateTaskView runs.
        /// </summary>
        private RapidTask _rapTask;
        private RapidKernel _rapKernel;
        /// <summary>
        /// One menu entry per RAPID task, each at the same index the task has in RapidTasks. It
        /// stays null when the kernel has one task or fewer.
        /// </summary>
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem[] _mnuRobotTask;
        /// <summary>
        /// True while the task has a manual part set; mnuPartSelect_Click uses it to choose between
        /// the deactivate and the activate dialog.
        /// </summary>
        private bool _bPartIsSelected;
        private DRAVEVIO.Robotics.Helper.DravevioController _dravevioCtrl;
        /// <summary>
        /// Program-code signal. When present it drives row marking through
        /// UpdateExtProgramSelection and turns off gripper and check-code matching.
        /// </summary>
        private DRAVEVIO.Robotics.Controllers.IOSystemDomain.Signal _sigProgramCode;
        private DRAVEVIO.Robotics.Controllers.IOSystemDomain.Signal _sigToolCode;
        /// <summary>
        /// False when there is neither a gripper-code signal nor any check-code row.
        /// CheckWhichPartMatchTheCode then has nothing to compare and does nothing.
        /// </summary>
        private bool _bVerifyCode = true;
        /// <summary>
        /// Whether the list has something selectable. RefreshPartSelectButton combines it with the
        /// user grant, the active tab and the operating mode.
        /// </summary>
        private bool _bPartSelectAllowed;
        /// <summary>
        /// Set when a part reports a non-unique program number; mnuRefresh_Click then also reloads
        /// the menu data. UpdateTaskView resets it to false before the list is rebuilt.
        /// </summary>
        private bool _bProgNoNotUnique = true;
        /// <summary>
        /// Read once in the constructor from the SelectParts application grant. Because the field
        /// is readonly, later grant changes are not seen by this form.
        /// </summary>
        private readonly bool _bUasPartSelect;

        /// <summary>
        /// Shared setup for the public constructor: it gets the kernel, builds the controls, wires
        /// the menu handlers and hooks operating-mode changes. Failures go to
        /// ExceptionHandler.ReThrowException and are then rethrown, so construction fails rather
        /// than returning a partly set-up form.
        /// </summary>
        private ViewPartData()
        {
            try
            {
                _rapKernel = RapidKernel.GetInstance();
                MessageHandling.ShowInfoMsg(GRM.GetString("TXT_INFO_PARTDATA"));
                // InitializeComponent creates the controls, so it must run before InitializeText
                // and every control access below.
                InitializeComponent();
                InitializeText();

                _dravevioCtrl = DravevioController.GetInstance();
                // This subscription is made once here. Each operating-mode change re-evaluates
                // whether the Select button may be enabled.
                _dravevioCtrl.CtrlOpModeChanged += new EventHandler<OperatingModeChangedEventArgs>(_dravevioCtrl_CrtlOpModeChanged);

                mnuPartSelect.Click += new EventHandler(mnuPartSelect_Click);
                mnuRefresh.Click += new EventHandler(mnuRefresh_Click);
                mnuProperties.Click += new EventHandler(mnuProperties_Click);
                mnuBack.Click += new EventHandler(mnuBack_Click);
                mnuPartSelect.Enabled = false;
                // Set after InitializeText, so this caption replaces the one InitializeText wrote.
                // The button starts pressed to match the picture panel made visible below.
                mnuProperties.Text = GRM.GetString("TXT_MENU_PART_PROPERTY");
                mnuProperties.Toggle = true;
                mnuProperties.Pressed = true;
                mnuProperties.Enabled = false;

                lsvTestCodes.Items.Clear();
                lsvPartData.Items.Clear();
                lsvCurrentCodes.Items.Clear();

                // Two controller message numbers are suppressed while this view is open;
                // mnuBack_Click lifts the suppression.
                MessageHandling.SupressMessage(new int[] { 119017, 119018 });

                _bUasPartSelect = UserAuthorization.CheckApplicationGrant(ApplicationGrant.SelectParts);

                grpProperties.Visible = false;
                grpPartPicture.Visible = true;

                // ClearPropertyFields also loads the empty-part image, so the picture panel shown
                // above is not blank before a part is selected.
                ClearPropertyFields();
                // Needs _rapKernel, which is set at the top of this constructor.
                CreateTaskSelectMenu();
             }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "ViewPartData", ex);
                throw;
            }
        }

        /// <summary>
        /// Public entry point. The task must be stored before UpdateTaskView, which reads it at
        /// once. The finally clears the info message shown during construction, even when
        /// construction fails.
        /// </summary>
        public ViewPartData(RapidTask task) : this()
        {
            try
            {
                _rapTask = task;
                // Passing false runs the program-number uniqueness validation; only the Refresh
                // path skips it.
                UpdateTaskView(false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "ViewPartData", ex);
                throw;
            }
            finally
            {
                MessageHandling.ClearInfoMsg();
            }
        }

        /// <summary>
        /// Rebuilds the view for _rapTask. Deactivate has to come before CreateSignals disposes the
        /// old signals, so no handler stays attached to them, and Activate at the end hooks the new
        /// ones. Refresh is disabled for the duration and re-enabled in the finally, also when an
        /// exception is rethrown.
        /// </summary>
        private void UpdateTaskView(bool skipValidation)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                MessageHandling.ShowInfoMsg(GRM.GetString("TXT_INFO_PARTDATA"));				
                mnuRefresh.Enabled = false;
                Deactivate();

                Text = string.Format(CultureInfo.InvariantCulture,
                                     GRM.GetString("TXT_PART_VIEW_TITLE"), _rapTask.RobotName);

                // Cleared here, then set again by UpdatePartDataListView for any invalid part
                // whose program number is not unique.
                _bProgNoNotUnique = false;

                // Old current-codes rows are disposed before CreateSignals and
                // UpdateTestCodeListView append fresh ones, since both add to this list.
                ClearCurrentCodeListView();
                CreateSignals();
                UpdatePartDataListView();
                UpdateTestCodeListView();

                UpdateTaskSelectMenu();

                // Evaluated only after the check-code rows exist, because their count is part of
                // the test. For example, with no gripper signal and no configured check codes the
                // result is false.
                _bVerifyCode = (_sigToolCode != null || lsvTestCodes.Items.Count > 0);

                UpDateSignalState();

                // When signal marking selected no row, the first row is selected. This raises
                // SelectedIndexChanged, which fills the property panel.
                if (lsvPartData.SelectedIndex == -1)
                {
                    lsvPartData.SelectedIndex = 0;
                }
                if (!skipValidation)
                {
                    // skipValidation is true only when called from mnuRefresh_Click.
                    _rapTask.ValidatePartdataProgNoUnique();
                }

                RefreshPartSelectButton();
                Activate();
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "UpdateTaskView", ex);
                throw;
            }
            finally
            {
                mnuRefresh.Enabled = true;
                Cursor.Current = Cursors.Default;
                MessageHandling.ClearInfoMsg();
            }
        }

        /// <summary>
        /// Recomputes the row icons in two steps. First come the manual-selection marks, then
        /// either the program-code marks when that signal exists or gripper and check-code matching
        /// when it does not. It runs after every signal change, selection change and activation.
        /// </summary>
        private void UpDateSignalState()
        {
            try
            {
                UpdatePartSelectButton();
                if (_sigProgramCode == null)
                {
                    CheckWhichPartMatchTheCode();
                }
                else
                {
                    UpdateExtProgramSelection();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "UpDateSignalState", ex);
                throw;
            }
        }

        #region Task select

        /// <summary>
        /// With one task or fewer, the Tasks caption is blanked, no entries are created and
        /// _mnuRobotTask stays null. Otherwise each entry's Index equals its task's position in
        /// RapidTasks, which is how mnuSelectTask_Click finds the task again.
        /// </summary>
        private void CreateTaskSelectMenu()
        {
            try
            {
                if (_rapKernel.RapidTaskCount <= 1)
                {
                    mnuSelectTask.Text = string.Empty;
                }				
                else
                {
                    _mnuRobotTask = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem[_rapKernel.RapidTaskCount];
                    for (int ix = 0; ix < _mnuRobotTask.Length; ix++)
                    {
                        _mnuRobotTask[ix] = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem
                        {
                            Checked = false,
                            DockToRight = false,
                            Enabled = true,
                            Image = null,
                            ImageSelected = null,
                            Index = ix,
                            Pressed = false,
                            Width = 128,
                            Text = _rapKernel.RapidTasks[ix].RobotName
                        };
                        _mnuRobotTask[ix].Click += new EventHandler(mnuSelectTask_Click);
                        // add menu item to the Task menu
                        mnuSelectTask.MenuItems.Add(_mnuRobotTask[ix]);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "CreateTaskSelectMenu", ex);
                throw;
            }
        }

        /// <summary>
        /// Disables the entry for the task already shown, matched by robot name, and enables the
        /// rest. The loop bound is the submenu's item count, which is zero when _mnuRobotTask was
        /// never created, so the array is not read in that case.
        /// </summary>
        private void UpdateTaskSelectMenu()
        {
            try
            {
                if (_rapTask != null)
                {
                    for (int ix = 0; ix < mnuSelectTask.MenuItems.Count; ix++)
                    {
                        if (_mnuRobotTask[ix].Text == _rapTask.RobotName)
                        {
                            _mnuRobotTask[ix].Enabled = false;
                        }
                        else
                        {
                            _mnuRobotTask[ix].Enabled = true;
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

        #endregion

        #region Controls methods

        #region Part listview mathods

        /// <summary>
        /// Refills the part list from _rapTask.PartDataList. Each row carries its PartData in Tag,
        /// and every other list method reads it back from there. An empty list leaves part
        /// selection disallowed.
        /// </summary>
        private void UpdatePartDataListView()
        {
            try
            {
                ClearPropertyFields();
                // Stays disabled until a row is selected again, since the property fields were
                // just cleared.
                mnuProperties.Enabled = false;

                lsvPartData.Items.Clear();
                foreach (PartData part in _rapTask.PartDataList)
                {
                    ListViewItem partItem = new ListViewItem(part.ProgCode.ToString(CultureInfo.InvariantCulture));
                    partItem.SubItems.Add(part.Description);
                    partItem.Tag = part;

                    if (!part.IsValid)
                    {
                        // Invalid parts get icon 3 at once. Only those whose program number is not
                        // unique also set the flag that makes Refresh reload menu data.
                        partItem.ImageIndex = 3;
                        if (!part.ProgNoIsUnique)
                        {
                            _bProgNoNotUnique = true;
                        }
                    }

                    AddPartDataItem(part.ProgCode, partItem);
                }
                _bPartSelectAllowed = _rapTask.PartDataList.Count > 0;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "UpdatePartDataListView", ex);
                throw;
            }
        }

        /// <summary>
        /// Inserts a row so the list stays in ascending program-code order: the row goes before the
        /// first row with a larger code, or at the end. Because the comparison is strict, equal
        /// codes go after existing ones. Example: with rows 3 and 7, a new 5 is inserted at index
        /// 1, a new 7 lands after the existing 7, and a new 1 goes to index 0.
        /// </summary>
        private void AddPartDataItem(long newProgCode, ListViewItem newItem)
        {
            try
            {
                int index = -1;
                foreach (ListViewItem item in lsvPartData.Items)
                {
                    PartData part = (PartData)item.Tag;
                    if (newProgCode < part.ProgCode)
                    {
                        index = item.Index;
                        break;
                    }
                }

                if (index == -1)
                {
                    lsvPartData.Items.Add(newItem);
                }
                else
                {
                    lsvPartData.Items.Insert(index, newItem);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "AddPartDataItem", ex);
                throw;
            }
        }

        #endregion

        #region Signal methods

        /// <summary>
        /// Looks up the program-code and gripper-code signals named in the task's program-select
        /// configuration. An empty name, or a signal GetSignal does not return, leaves the field
        /// null and adds no current-codes row. A null field makes the matching signal value
        /// property return -1.
        /// </summary>
        private void CreateSignals()
        {
            try
            {
                // The old signals are disposed first, because this runs again on every task switch
                // and refresh.
                DeleteSignals();

                SignalListViewItem curCodeItem;
                if (!string.IsNullOrEmpty(_rapTask.ConfigProgramSelect.GiProgramCode))
                {
                    _sigProgramCode = _dravevioCtrl.GetSignal(_rapTask.ConfigProgramSelect.GiProgramCode);
                    if (_sigProgramCode != null)
                    {
                        curCodeItem = new SignalListViewItem(_rapTask.ConfigProgramSelect.GiProgramCode,
                                                             GRM.GetString("TXT_PART_LIST_PROG_CODE"), string.Empty);
                        lsvCurrentCodes.Items.Add(curCodeItem);
                    }
                }

                if (!string.IsNullOrEmpty(_rapTask.ConfigProgramSelect.GiToolCode))
                {
                    _sigToolCode = _dravevioCtrl.GetSignal(_rapTask.ConfigProgramSelect.GiToolCode);
                    if (_sigToolCode != null)
                    {
                        curCodeItem = new SignalListViewItem(_rapTask.ConfigProgramSelect.GiToolCode,
                                                             GRM.GetString("TXT_PART_LIST_GRIPPER_CODE"), string.Empty);
                        lsvCurrentCodes.Items.Add(curCodeItem);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "CreateSignals", ex);
                throw;
            }
        }

        /// <summary>
        /// Disposes both signals and sets the fields to null, because the rest of the form uses
        /// null to mean the signal is absent. Errors are handled here and not rethrown, so a failed
        /// dispose does not stop the rebuild.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void DeleteSignals()
        {
            try
            {
                if (_sigToolCode != null)
                {
                    _sigToolCode.Dispose();
                    _sigToolCode = null;
                }

                if (_sigProgramCode != null)
                {
                    _sigProgramCode.Dispose();
                    _sigProgramCode = null;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "DeleteSignals", ex);
            }
        }

        #endregion

        #region PartSelect menus

        /// <summary>
        /// Applies the manual-selection state. With no manual part, the button offers selection and
        /// is allowed only while a row is selected; with a manual part, it offers deselection. The
        /// manual part's row then gets icon 0 and is selected and scrolled into view, invalid rows
        /// keep icon 3, and leftover 0 or 2 icons are cleared. Icon 1 is left for
        /// UpdateExtProgramSelection. Layout is suspended for the loop and resumed in the finally.
        /// </summary>
        private void UpdatePartSelectButton()
        {
            try
            {
                PartData curPart = _rapTask.ManualSelectedPartData;

                lsvPartData.SuspendLayout();
                // Equality with PartData.Empty is what means the task has no manual part.
                if (curPart.Equals(PartData.Empty))
                {
                    _bPartIsSelected = false;
                    mnuPartSelect.Text = GRM.GetString("TXT_MENU_SELECT_PART");
                    if (lsvPartData.SelectedItem == null)
                    {
                        PartSelectAllowed = false;
                        mnuProperties.Enabled = false;
                    }
                    else
                    {
                        PartSelectAllowed = true;
                    }
                }
                else
                {
                    _bPartIsSelected = true;
                    mnuPartSelect.Text = GRM.GetString("TXT_MENU_DESELECT_PART");
                    PartSelectAllowed = true;
                }

                foreach (ListViewItem listItem in lsvPartData.Items)
                {
                    PartData part = (PartData)listItem.Tag;
                    if (!(part.IsValid))
                    {
                        listItem.ImageIndex = 3;
                    }
                    else if (curPart.Equals(part))
                    {
                        listItem.ImageIndex = 0;
                        lsvPartData.SelectedIndex = listItem.Index;
                        lsvPartData.EnsureVisible(listItem.Index);
                    }
                    else if (listItem.ImageIndex == 0 || listItem.ImageIndex == 2)
                    {
                        listItem.ImageIndex = -1;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "UpdatePartSelectButton", ex);
                throw;
            }
            finally
            {
                lsvPartData.ResumeLayout();
                lsvPartData.Invalidate();
            }
        }

        /// <summary>
        /// Drives the program-code LED and the icon-1 marks from the program-code signal. The LED
        /// is on when the signal equals the selected part's code held in txtProgCode.Tag, or when
        /// that tag is -1. It is off for any other code and hidden when the value is below zero.
        /// Errors are handled here without rethrow.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void UpdateExtProgramSelection()
        {
            try
            {
                long value = SignalValueProgramCode;
                if (value >= 0)
                {
                    // signal value OK
                    ledProgCode.Visible = true;

                    // Check if same program number as marked in the partlist
                    if (txtProgCode.Tag != null &&
                        (value == (long)txtProgCode.Tag || (long)txtProgCode.Tag == -1))
                    {
                        ledProgCode.Value = 1;
                    }
                    else
                    {
                        // Wrong part selected
                        ledProgCode.Value = 0;
                    }
                }
                else
                {
                    // signal value not available
                    ledProgCode.Visible = false;
                }

                // Mark program no
                foreach (ListViewItem listItem in lsvPartData.Items)
                {
                    // Earlier signal-based marks are cleared first, so only the current match
                    // remains marked.
                    if (listItem.ImageIndex == 2 || listItem.ImageIndex == 1)
                    {
                        listItem.ImageIndex = -1;
                    }

                    if (listItem.Tag != null)
                    {
                        PartData part = (PartData)listItem.Tag;
                        if (!(part.IsValid))
                        {
                            listItem.ImageIndex = 3;
                        }
                        else if (part.ProgCode == value && value > 0)
                        {
                            // Requires a value above zero, so a signal reading of 0 marks nothing.
                            // Example: a signal of 12 gives icon 1 to every valid row with program
                            // code 12, including a row that held icon 0.
                            listItem.ImageIndex = 1;
                            // Selects the matching row only when nothing is selected, so the
                            // operator's selection is not moved.
                            if (lsvPartData.SelectedIndex == -1)
                            {
                                lsvPartData.SelectedIndex = listItem.Index;
                            }
                            lsvPartData.EnsureVisible(listItem.Index);
                        }
                    }
                }
                lsvPartData.Invalidate();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "UpdateExtProgramSelection", ex);
            }
        }

        #endregion

        /// <summary>
        /// Rebuilds the check-code rows from the eight configured signal names. Unconfigured slots
        /// are skipped, but each row keeps its slot number: configuring only slots 1 and 3 gives
        /// rows numbered 1 and 3. CheckTestCode and SetTestCodeValue find rows by this number, not
        /// by position.
        /// </summary>
        private void UpdateTestCodeListView()
        {
            try
            {
                ClearTestCodeListView();
                AddTestCodeItem(1, _rapTask.ConfigProgramSelect.GiTestCode1);
                AddTestCodeItem(2, _rapTask.ConfigProgramSelect.GiTestCode2);
                AddTestCodeItem(3, _rapTask.ConfigProgramSelect.GiTestCode3);
                AddTestCodeItem(4, _rapTask.ConfigProgramSelect.GiTestCode4);
                AddTestCodeItem(5, _rapTask.ConfigProgramSelect.GiTestCode5);
                AddTestCodeItem(6, _rapTask.ConfigProgramSelect.GiTestCode6);
                AddTestCodeItem(7, _rapTask.ConfigProgramSelect.GiTestCode7);
                AddTestCodeItem(8, _rapTask.ConfigProgramSelect.GiTestCode8);
               }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "UpdateTestCodeListView", ex);
                throw;
            }
        }

        /// <summary>
        /// Unsubscribes and disposes each check-code row. The list is cleared in the finally even
        /// when disposal fails partway, so no row survives a rebuild. It is used both on rebuild
        /// and in Dispose.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void ClearTestCodeListView()
        {
            try
            {
                try
                {
                    if (lsvTestCodes != null)
                    {
                        foreach (TestCodeListViewItem listitem in lsvTestCodes.Items)
                        {
                            if (listitem != null)
                            {
                                listitem.SignalValueChanged -= new EventHandler(TestCode_SignalValueChanged);
                                listitem.Dispose();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(this, "ClearTestCodeListView", ex);
                }
            }
            finally
            {
                if (lsvTestCodes != null)
                {
                    lsvTestCodes.Items.Clear();
                }
            }
        }

        /// <summary>
        /// Disposes every current-codes row and handles each failure separately, so one failing row
        /// does not keep the others from being disposed. The list is then emptied.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void ClearCurrentCodeListView()
        {
            try
            {
                foreach (SignalListViewItem listitem in lsvCurrentCodes.Items)
                {
                    try
                    {
                        if (listitem != null)
                        {
                            listitem.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.HandleException(this, "ClearCurrentCodeListView", ex);
                    }
                }
                lsvCurrentCodes.Items.Clear();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "ClearCurrentCodeListView", ex);
            }
        }

        /// <summary>
        /// For a configured signal name, adds one check-code row and a matching current-codes row;
        /// an empty name adds nothing. The value-changed event is hooked only when no program-code
        /// signal is configured, since code matching is off whenever that signal exists.
        /// </summary>
        private void AddTestCodeItem(int index, string signalName)
        {
            try
            {
                if (!string.IsNullOrEmpty(signalName))
                {
                    TestCodeListViewItem item = new TestCodeListViewItem(index, -1, signalName);
                    if (string.IsNullOrEmpty(_rapTask.ConfigProgramSelect.GiProgramCode))
                    {
                        item.SignalValueChanged += new EventHandler(TestCode_SignalValueChanged);
                    }
                    lsvTestCodes.Items.Add(item);

                    SignalListViewItem curCodeItem = new SignalListViewItem(signalName,
                                                         string.Format(CultureInfo.InvariantCulture,
                                                         GRM.GetString("TXT_PART_CHECK_CODE"), index), string.Empty);
                    lsvCurrentCodes.Items.Add(curCodeItem);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "ClearTestCodeListView", ex);
                throw;
            }
        }

        /// <summary>
        /// Decides whether check code number index accepts a part's expected value. A negative
        /// expected value means the part does not use that code, so it always passes. Otherwise the
        /// first row with that number decides by comparing its live signal value; no such row, or
        /// an error, gives false. Example: CheckCodes [5, -1, 7] needs row 1 to read 5, skips row
        /// 2, and fails if there is no row 3.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private bool CheckTestCode(int index, long value)
        {
            try
            {
                if (value < 0)
                {
                    return true;
                }
                foreach (TestCodeListViewItem listitem in lsvTestCodes.Items)
                {
                    if (listitem.TestCodeNo == index)
                    {
                        if(listitem.SignalValue == value)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "ClearTestCodeListView", ex);
                return false;
            }
        }

        /// <summary>
        /// Returns the property panel and LEDs to an empty state before another part is shown or
        /// the list is rebuilt. Errors are handled without rethrow.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void ClearPropertyFields()
        {
            try
            {
                txtVariable.Text = string.Empty;
                txtRoutine.Text = string.Empty;
                txtTaskList.Text = string.Empty;
                txtTypeCode.Text = string.Empty;
                txtAuxCode.Text = string.Empty;
                txtProgCode.Text = string.Empty;
                ledProgCode.Value = -1;
                txtProgCode.Tag = -1L;
                txtGripCode.Text = string.Empty;
                // A boxed long is stored so the (long) unboxing in _sigToolCode_Changed works; a
                // plain -1 would box an int, and that cast would throw.
                txtGripCode.Tag = -1L;
                ledGripCode.Value = -1;
                ledGripCode.Visible = false;
                ledProgCode.Visible = false;

                picRoutineInvalid.Visible = false;
                picProgNoInvalid.Visible = false;
                picTaskListInvalid.Visible = false;

                // The picture is reset here, so lsvPartData_SelectedIndexChanged only has to
                // replace it when the part names an image.
                picPartPicture.Image = Properties.Resources.EmptyPart200;
                foreach (TestCodeListViewItem item in lsvTestCodes.Items)
                {
                    item.Clear();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "PartDataView.ClearPropertyFields", ex);
            }
        }

        /// <summary>
        /// Writes a part's expected value into the first check-code row with the given number; a
        /// number that has no row is ignored.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void SetTestCodeValue(int index, long value)
        {
            try
            {
                foreach (TestCodeListViewItem item in lsvTestCodes.Items)
                {
                    if (item.TestCodeNo == index)
                    {
                        item.TestCode = value;
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "SetTestCodeValue", ex);
            }
        }

        #endregion

        #region Display panel

        /// <summary>
        /// Switches the right-hand area between the picture group and the properties group. A
        /// stored choice always wins, and showImage decides only while the state is -1. Both
        /// branches record the result, so after the first call the state never returns to -1.
        /// Example: if the first part has an image, the picture is shown and the state becomes 1,
        /// so a later part without an image still shows the picture.
        /// </summary>
        private void ShowDataPanel(bool showImage)
        {
            try
            {
                if (_iPartImageVisible == 1 || (showImage && _iPartImageVisible == -1))
                {
                    // show the picture
                    grpProperties.Visible = false;
                    grpPartPicture.Visible = true;
                    grpPartPicture.BringToFront();
                    mnuProperties.Pressed = true;
                    mnuProperties.Text = GRM.GetString("TXT_MENU_PART_PROPERTY");
                    _iPartImageVisible = 1;					
                }
                else
                {
                    // show the part data
                    grpPartPicture.Visible = false;
                    grpProperties.Visible = true;
                    grpProperties.BringToFront();
                    mnuProperties.Pressed = false;
                    mnuProperties.Text = GRM.GetString("TXT_MENU_PART_IMAGE");
                    _iPartImageVisible = 0;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "ShowDataPanel", ex);
                throw;
            }
        }

        #endregion

        #region ToolBar properties

        /// <summary>
        /// Write-only flag whose setter also refreshes the Select button, so callers need not call
        /// RefreshPartSelectButton; errors are handled without rethrow.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private bool PartSelectAllowed
	    {
            set 
            {
                try
                {
                    _bPartSelectAllowed = value;
                    RefreshPartSelectButton();
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(this, "PartSelectAllowed.set", ex);
                }
            }
	    }

        /// <summary>
        /// Enables Select only when all of these hold: the user has the SelectParts grant, the list
        /// has a selectable part, the Parts tab (index 0) is showing, and selection is not
        /// inhibited in Auto while the controller is in Auto. It runs again on tab change,
        /// operating-mode change and selection change.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void RefreshPartSelectButton()
        {
            try
            {
                if (_bUasPartSelect && _bPartSelectAllowed && tabControl1.SelectedIndex == 0)
                {
                    if (_rapTask.ConfigGuiSettings.InhibitPartSelectionInAuto && _dravevioCtrl.CtrlOpMode == ControllerOperatingMode.Auto)
                    {
                        mnuPartSelect.Enabled = false;
                    }
                    else
                    {
                        mnuPartSelect.Enabled = true;
                    }
                }
                else
                {
                    mnuPartSelect.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "RefreshPartSelectButton", ex);
            }
        }

        /// <summary>
        /// Activates a part manually. On a MultiMove system with a non-empty task list, every
        /// listed task is checked first: its same-named variable must be valid, or a warning is
        /// shown and nothing is written. The part is then written to each listed task, and the
        /// first failed write stops the loop. In all other cases only this task's manual part is
        /// set. Exceptions are rethrown.
        /// </summary>
        private void SetManualPartData(PartData part)
        {
            try
            {
                if (_rapTask.Kernel.IsMultiMoveSystem && !part.TaskListEmpty)
                {
                    // Check that all tasks has a valid partdata for the selected part
                    bool valid = part.IsValid;
                    int i;
                    PartData tmpPart;
                    foreach (RapidTask tmpTask in _rapTask.Kernel.RapidTasks)
                    {
                        if (tmpTask != null && part.InTaskList(tmpTask.TaskName))
                        {
                            for (i = 0; i < tmpTask.PartDataList.Count; i++)
                            {
                                tmpPart = tmpTask.PartDataList[i];
                                // Tasks are matched by variable name only; a listed task without
                                // such a variable leaves valid unchanged.
                                if (tmpPart.VariablePath.VariableName == part.VariablePath.VariableName)
                                {
                                    if (!tmpPart.IsValid)
                                    {
                                        valid = false;
                                    }
                                    break;
                                }
                            }
                        }
                    }

                    if (!valid)
                    {
                        GTPUMessageBox.Show(this, null, string.Format(CultureInfo.InvariantCulture,
                                            GRM.GetString("TXT_DLG_ACTIVATE_INVALID_PART"), part.Description),
                                            GRM.GetString("TXT_DLG_PART_ACTIVATE_HEADER"), MessageBoxIcon.Warning,
                                            MessageBoxButtons.OK);
                        return;
                    }

                    int taskCount = 0;
                    // Set the partmanual data on all tasks that has the part in the tasklist
                    foreach (RapidTask tmpTask in _rapTask.Kernel.RapidTasks)
                    {
                        if (tmpTask != null && part.InTaskList(tmpTask.TaskName))
                        {
                            taskCount++;
                            if (!tmpTask.WriteManualPartData(part))
                            {
                                // Before the failing task is reported, this clears the tasks
                                // listed in this task's current manual part, as
                                // ClearManualPartData does.
                                ClearManualPartData();
                                GTPUMessageBox.Show(this, null, string.Format(CultureInfo.InvariantCulture,
                                    GRM.GetString("TXT_PART_ACTIVATE_ERROR"), part.VariablePath, tmpTask.TaskName),
                                    new object[] { GRM.GetString("TXT_DLG_PART_ACTIVATE_HEADER"), null });
                                return;
                            }
                        }
                    }

                    // Show message if the part was activatet on more then one task
                    if (taskCount > 1)
                    {
                        // The summary message appears only when the part went to more than one
                        // task; a single-task write stays silent.
                        GTPUMessageBox.Show(this, null, string.Format(CultureInfo.InvariantCulture,
                                                                     GRM.GetString("TXT_PART_ACTIVATED_TASKLIST"),
                                                                      part.Description, part.TaskListAsString),
                                                                      GRM.GetString("TXT_DLG_PART_ACTIVATE_HEADER"),
                                                                      MessageBoxIcon.Information, MessageBoxButtons.OK);
                    }
                }
                else
                {
                    _rapTask.ManualSelectedPartData = part;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "SetManualPartData", ex);
                throw;
            }
        }

        /// <summary>
        /// Deactivates the manual part. On a MultiMove system it reads this task's manual part and
        /// returns at once if there is none. If that part's task list is not empty, every listed
        /// task is reset to PartData.Empty and the method returns, with a message when more than
        /// one task was reset. On other systems, or with an empty task list, only this task is
        /// reset.
        /// </summary>
        private void ClearManualPartData()
        {
            try
            {
                if (_rapTask.Kernel.IsMultiMoveSystem)
                {
                    PartData tmpPart = _rapTask.ManualSelectedPartData;
                    if (tmpPart.Equals(PartData.Empty))
                    {
                        return;
                    }

                    int taskCount = 0;
                    if (!tmpPart.TaskListEmpty)
                    {
                        foreach (RapidTask tmpTask in _rapTask.Kernel.RapidTasks)
                        {
                            if (tmpTask != null && tmpPart.InTaskList(tmpTask.TaskName))
                            {
                                taskCount++;
                                tmpTask.ManualSelectedPartData = PartData.Empty;
                            }
                        }

                        // Show message if the part was deactivated on more then one task
                        if (taskCount > 1)
                        {
                            GTPUMessageBox.Show(this, null, string.Format(CultureInfo.InvariantCulture,
                                                                          GRM.GetString("TXT_PART_DEACTIVATED_TASKLIST"),
                                                                          tmpPart.Description, tmpPart.TaskListAsString),
                                                                          GRM.GetString("TXT_DLG_PART_ACTIVATE_HEADER"),
                                                                          MessageBoxIcon.Information, MessageBoxButtons.OK);
                        }
                        return;
                    }
                }
                _rapTask.ManualSelectedPartData = PartData.Empty;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "ClearManualPartData", ex);
                throw;
            }
        }

        /// <summary>
        /// Marks with icon 2 the parts whose gripper code and check codes agree with the live
        /// signals. It runs only without a program-code signal and with something to verify. If any
        /// row holds icon 0, a manual part is active and all marks are left as they are. Errors are
        /// only logged.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void CheckWhichPartMatchTheCode()
        {
            try
            {
                #region If a part is selected, clear it from Part selection pick list

                if (_sigProgramCode == null && _bVerifyCode)
                {
                    foreach (ListViewItem listItem in lsvPartData.Items)
                    {
                        if (listItem.ImageIndex == 0)
                        {
                            return;
                        }
                    }

                    #endregion

                    bool match;
                    PartData part;
                    long value;
                    foreach(ListViewItem listItem in lsvPartData.Items)
                    {
                        match = true;
                        if (listItem.ImageIndex == 2 || listItem.ImageIndex == 1)
                        {
                            listItem.ImageIndex = -1;
                        }
                        if (listItem.Tag != null)
                        {
                            part = (PartData)listItem.Tag;

                            #region If the signal is equal to the part value in the Part selection pick list, check if the other codes match the values

                            value = SignalValueGripperCode;
                            // A negative signal value (no gripper signal) or a negative part
                            // gripper code (unused) counts as a match, so then only the check
                            // codes decide. Example: a gripper signal of 4 lets parts with gripper
                            // 4 or -1 through to the check-code test.
                            if (value < 0 || part.GripperCode < 0 ||  value == part.GripperCode)
                            {
                                for (int i = 0; i < part.CheckCodes.Count; i++)
                                {
                                    if (!CheckTestCode(i + 1, part.CheckCodes[i]))
                                    {
                                        match = false;
                                        break;
                                    }
                                }

                                // Only rows without an icon are marked, so invalid parts keep icon
                                // 3. A row is selected only when nothing is selected yet.
                                if (match && listItem.ImageIndex == -1)
                                {
                                    listItem.ImageIndex = 2;
                                    if (lsvPartData.SelectedIndex == -1)
                                    {
                                        lsvPartData.SelectedIndex = listItem.Index;
                                    }
                                    lsvPartData.EnsureVisible(listItem.Index);
                                }
                            }

                            #endregion
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.General, "PartDataView.TestCode_SignalValueChanged", ex);
             }
            finally
            {
                lsvPartData.ResumeLayout();
                lsvPartData.Invalidate();
            }
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Releases the view's resources once. The IsDisposed check prevents a second pass, and
        /// base.Dispose runs in the finally even if cleanup throws. Errors while clearing rows and
        /// signals are handled, so the designer components are still disposed.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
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
                            // Clearing the lists unhooks the check-code events and disposes the
                            // signal-backed rows before the two signals themselves are disposed.
                            ClearTestCodeListView();
                            ClearCurrentCodeListView();
                            if (_sigProgramCode != null)
                            {
                                _sigProgramCode.Dispose();
                                _sigProgramCode = null;
                            }				
                            if (_sigToolCode != null)
                            {
                                _sigToolCode.Dispose();
                                _sigToolCode = null;
                            }
                            _rapTask = null;
                            _rapKernel = null;
                            if (_dravevioCtrl != null)
                            {
                                _dravevioCtrl.CtrlOpModeChanged -= new EventHandler<OperatingModeChangedEventArgs>(_dravevioCtrl_CrtlOpModeChanged);
                            }
                            _dravevioCtrl = null;
                            imlPartData = null;
                            imlTestCodes = null;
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
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewPartData));
            this.mnuPartSelect = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.mnuProperties = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.mnuSelectTask = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.lsvPartData = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListView();
            this.colProgNo = new DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader();
            this.colDescription = new DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader();
            this.imlPartData = new System.Windows.Forms.ImageList();
            this.grpProperties = new DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox();
            this.picProgNoInvalid = new DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox();
            this.picRoutineInvalid = new DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox();
            this.txtAuxCode = new DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox();
            this.lsvTestCodes = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListView();
            this.colNumber = new DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader();
            this.colTestCodes = new DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader();
            this.imlTestCodes = new System.Windows.Forms.ImageList();
            this.txtProgCode = new DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox();
            this.txtGripCode = new DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox();
            this.txtTypeCode = new DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox();
            this.ledProgCode = new DRAVEVIO.Robotics.Tps.Windows.Forms.Led();
            this.ledGripCode = new DRAVEVIO.Robotics.Tps.Windows.Forms.Led();
            this.txtTaskList = new DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox();
            this.txtRoutine = new DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox();
            this.txtVariable = new DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox();
            this.lblTaskList = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.lblRoutine = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.lblVariable = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.lblTypeCode = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.lblGripCode = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.lblProgCode = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.lblAuxCode = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.txtCode = new DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox();
            this.grpPartPicture = new DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox();
            this.picPartPicture = new DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox();
            this.mnuRefresh = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.mnuBack = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.tabControl1 = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabControl();
            this.tabPartList = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage();
            this.tabCurrentCodes = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage();
            this.lsvCurrentCodes = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListView();
            this.colCurrentDescription = new DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader();
            this.colCurrentValue = new DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader();
            this.picTaskListInvalid = new DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox();
            this.grpProperties.SuspendLayout();
            this.grpPartPicture.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPartList.SuspendLayout();
            this.tabCurrentCodes.SuspendLayout();
            this.SuspendLayout();
            // 
            // mnuPartSelect
            // 
            this.mnuPartSelect.Checked = false;
            this.mnuPartSelect.DockToRight = false;
            this.mnuPartSelect.Enabled = false;
            this.mnuPartSelect.Image = null;
            this.mnuPartSelect.ImageSelected = null;
            this.mnuPartSelect.Index = 0;
            this.mnuPartSelect.Pressed = false;
            this.mnuPartSelect.Text = "Select";
            this.mnuPartSelect.Width = 128;
            // 
            // mnuProperties
            // 
            this.mnuProperties.Checked = false;
            this.mnuProperties.DockToRight = false;
            this.mnuProperties.Enabled = true;
            this.mnuProperties.Image = null;
            this.mnuProperties.ImageSelected = null;
            this.mnuProperties.Index = 1;
            this.mnuProperties.Pressed = false;
            this.mnuProperties.Text = "Part picture";
            this.mnuProperties.Width = 128;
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
            this.mnuSelectTask.Text = "Tasks";
            this.mnuSelectTask.Width = 128;
            // 
            // lsvPartData
            // 
            this.lsvPartData.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lsvPartData.Columns.Add(this.colProgNo);
            this.lsvPartData.Columns.Add(this.colDescription);
            this.lsvPartData.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
            this.lsvPartData.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
            this.lsvPartData.ItemHeigth = 29;
            this.lsvPartData.ListViewItemFont = 12F;
            this.lsvPartData.Location = new System.Drawing.Point(0, 3);
            this.lsvPartData.ScrollButtonSize = DRAVEVIO.Robotics.Tps.Windows.Forms.ScrollImageSize.Large;
            this.lsvPartData.SelectionEnabledOverScrollbuttons = true;
            this.lsvPartData.ShowNumberOfItems = true;
            this.lsvPartData.ShowSelection = true;
            this.lsvPartData.Size = new System.Drawing.Size(300, 267);
            this.lsvPartData.SmallImageList = this.imlPartData;
            this.lsvPartData.Sorting = DRAVEVIO.Robotics.Tps.Windows.Forms.SortOrder.None;
            this.lsvPartData.TabIndex = 2;
            this.lsvPartData.TopItemIndex = 0;
            this.lsvPartData.View = System.Windows.Forms.View.Details;
            this.lsvPartData.SelectedIndexChanged += new System.EventHandler(this.lsvPartData_SelectedIndexChanged);
            // 
            // colProgNo
            // 
            this.colProgNo.HeaderSorter = null;
            this.colProgNo.Text = "Program-No";
            this.colProgNo.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.colProgNo.Width = 125;
            // 
            // colDescription
            // 
            this.colDescription.HeaderSorter = null;
            this.colDescription.Text = "Part";
            this.colDescription.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.colDescription.Width = 220;
            // 
            // imlPartData
            // 
            this.imlPartData.ImageSize = new System.Drawing.Size(24, 24);
            this.imlPartData.Images.Clear();
            this.imlPartData.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.imlPartData.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            this.imlPartData.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
            this.imlPartData.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
            // 
            // grpProperties
            // 
            this.grpProperties.Controls.Add(this.picTaskListInvalid);
            this.grpProperties.Controls.Add(this.picProgNoInvalid);
            this.grpProperties.Controls.Add(this.picRoutineInvalid);
            this.grpProperties.Controls.Add(this.txtAuxCode);
            this.grpProperties.Controls.Add(this.lsvTestCodes);
            this.grpProperties.Controls.Add(this.txtProgCode);
            this.grpProperties.Controls.Add(this.txtGripCode);
            this.grpProperties.Controls.Add(this.txtTypeCode);
            this.grpProperties.Controls.Add(this.ledProgCode);
            this.grpProperties.Controls.Add(this.ledGripCode);
            this.grpProperties.Controls.Add(this.txtTaskList);
            this.grpProperties.Controls.Add(this.txtRoutine);
            this.grpProperties.Controls.Add(this.txtVariable);
            this.grpProperties.Controls.Add(this.lblTaskList);
            this.grpProperties.Controls.Add(this.lblRoutine);
            this.grpProperties.Controls.Add(this.lblVariable);
            this.grpProperties.Controls.Add(this.lblTypeCode);
            this.grpProperties.Controls.Add(this.lblGripCode);
            this.grpProperties.Controls.Add(this.lblProgCode);
            this.grpProperties.Controls.Add(this.lblAuxCode);
            this.grpProperties.HorizontalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.HorAlign.Left;
            this.grpProperties.LineStyle = DRAVEVIO.Robotics.Tps.Windows.Forms.LineStyle.Single;
            this.grpProperties.Location = new System.Drawing.Point(315, 30);
            this.grpProperties.Name = "grpProperties";
            this.grpProperties.Size = new System.Drawing.Size(318, 310);
            this.grpProperties.Title = "Properties";
            this.grpProperties.VerticalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.VerAlign.Bottom;
            // 
            // picProgNoInvalid
            // 
            this.picProgNoInvalid.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.picProgNoInvalid.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            this.picProgNoInvalid.Image = ((System.Drawing.Image)(resources.GetObject("picProgNoInvalid.Image")));
            this.picProgNoInvalid.Location = new System.Drawing.Point(100, 135);
            this.picProgNoInvalid.Size = new System.Drawing.Size(20, 20);
            this.picProgNoInvalid.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picProgNoInvalid.TabIndex = 23;
            this.picProgNoInvalid.Visible = false;
            // 
            // picRoutineInvalid
            // 
            this.picRoutineInvalid.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.picRoutineInvalid.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            this.picRoutineInvalid.Image = ((System.Drawing.Image)(resources.GetObject("picRoutineInvalid.Image")));
            this.picRoutineInvalid.Location = new System.Drawing.Point(290, 53);
            this.picRoutineInvalid.Size = new System.Drawing.Size(20, 20);
            this.picRoutineInvalid.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picRoutineInvalid.TabIndex = 22;
            this.picRoutineInvalid.Visible = false;
            // 
            // txtAuxCode
            // 
            this.txtAuxCode.BackColor = System.Drawing.Color.LemonChiffon;
            this.txtAuxCode.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtAuxCode.CaretVisible = false;
            this.txtAuxCode.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10;
            this.txtAuxCode.Location = new System.Drawing.Point(5, 285);
            this.txtAuxCode.Multiline = true;
            this.txtAuxCode.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.txtAuxCode.SelectionLength = 0;
            this.txtAuxCode.SelectionStart = 0;
            this.txtAuxCode.SelectionVisible = false;
            this.txtAuxCode.Size = new System.Drawing.Size(92, 18);
            this.txtAuxCode.TabIndex = 21;
            this.txtAuxCode.Text = "1";
            this.txtAuxCode.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtAuxCode.Visible = false;
            this.txtAuxCode.WordWrap = true;
            // 
            // lsvTestCodes
            // 
            this.lsvTestCodes.BackColor = System.Drawing.Color.LemonChiffon;
            this.lsvTestCodes.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lsvTestCodes.Columns.Add(this.colNumber);
            this.lsvTestCodes.Columns.Add(this.colTestCodes);
            this.lsvTestCodes.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
            this.lsvTestCodes.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
            this.lsvTestCodes.ItemHeigth = 19;
            this.lsvTestCodes.ListViewItemFont = 12F;
            this.lsvTestCodes.Location = new System.Drawing.Point(124, 111);
            this.lsvTestCodes.ScrollButtonSize = DRAVEVIO.Robotics.Tps.Windows.Forms.ScrollImageSize.Large;
            this.lsvTestCodes.Size = new System.Drawing.Size(184, 196);
            this.lsvTestCodes.SmallImageList = this.imlTestCodes;
            this.lsvTestCodes.Sorting = DRAVEVIO.Robotics.Tps.Windows.Forms.SortOrder.None;
            this.lsvTestCodes.TabIndex = 0;
            this.lsvTestCodes.TopItemIndex = 0;
            this.lsvTestCodes.View = System.Windows.Forms.View.Details;
            // 
            // colNumber
            // 
            this.colNumber.HeaderSorter = null;
            this.colNumber.Text = "No";
            this.colNumber.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colNumber.Width = 45;
            // 
            // colTestCodes
            // 
            this.colTestCodes.HeaderSorter = null;
            this.colTestCodes.Text = "Check codes";
            this.colTestCodes.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colTestCodes.Width = 130;
            // 
            // imlTestCodes
            // 
            this.imlTestCodes.ImageSize = new System.Drawing.Size(14, 14);
            this.imlTestCodes.Images.Clear();
            this.imlTestCodes.Images.Add(((System.Drawing.Image)(resources.GetObject("resource4"))));
            this.imlTestCodes.Images.Add(((System.Drawing.Image)(resources.GetObject("resource5"))));
            // 
            // txtProgCode
            // 
            this.txtProgCode.BackColor = System.Drawing.Color.LemonChiffon;
            this.txtProgCode.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtProgCode.CaretVisible = false;
            this.txtProgCode.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10;
            this.txtProgCode.Location = new System.Drawing.Point(5, 135);
            this.txtProgCode.Multiline = true;
            this.txtProgCode.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.txtProgCode.SelectionLength = 0;
            this.txtProgCode.SelectionStart = 0;
            this.txtProgCode.SelectionVisible = false;
            this.txtProgCode.Size = new System.Drawing.Size(92, 18);
            this.txtProgCode.TabIndex = 19;
            this.txtProgCode.Text = "4294967296";
            this.txtProgCode.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtProgCode.WordWrap = true;
            // 
            // txtGripCode
            // 
            this.txtGripCode.BackColor = System.Drawing.Color.LemonChiffon;
            this.txtGripCode.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtGripCode.CaretVisible = false;
            this.txtGripCode.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10;
            this.txtGripCode.Location = new System.Drawing.Point(5, 185);
            this.txtGripCode.Multiline = true;
            this.txtGripCode.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.txtGripCode.SelectionLength = 0;
            this.txtGripCode.SelectionStart = 0;
            this.txtGripCode.SelectionVisible = false;
            this.txtGripCode.Size = new System.Drawing.Size(92, 18);
            this.txtGripCode.TabIndex = 18;
            this.txtGripCode.Text = "1";
            this.txtGripCode.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtGripCode.WordWrap = true;
            // 
            // txtTypeCode
            // 
            this.txtTypeCode.BackColor = System.Drawing.Color.LemonChiffon;
            this.txtTypeCode.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtTypeCode.CaretVisible = false;
            this.txtTypeCode.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10;
            this.txtTypeCode.Location = new System.Drawing.Point(5, 235);
            this.txtTypeCode.Multiline = true;
            this.txtTypeCode.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.txtTypeCode.SelectionLength = 0;
            this.txtTypeCode.SelectionStart = 0;
            this.txtTypeCode.SelectionVisible = false;
            this.txtTypeCode.Size = new System.Drawing.Size(92, 18);
            this.txtTypeCode.TabIndex = 17;
            this.txtTypeCode.Text = "1";
            this.txtTypeCode.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtTypeCode.WordWrap = true;
            // 
            // ledProgCode
            // 
            this.ledProgCode.BackColor = System.Drawing.SystemColors.Window;
            this.ledProgCode.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ledProgCode.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10;
            this.ledProgCode.IndeterminateImage = null;
            this.ledProgCode.Location = new System.Drawing.Point(100, 135);
            this.ledProgCode.OffImage = ((System.Drawing.Image)(resources.GetObject("ledProgCode.OffImage")));
            this.ledProgCode.OnImage = ((System.Drawing.Image)(resources.GetObject("ledProgCode.OnImage")));
            this.ledProgCode.Size = new System.Drawing.Size(20, 20);
            this.ledProgCode.TabIndex = 16;
            this.ledProgCode.Text = "";
            this.ledProgCode.Value = -1;
            // 
            // ledGripCode
            // 
            this.ledGripCode.BackColor = System.Drawing.SystemColors.Window;
            this.ledGripCode.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ledGripCode.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10;
            this.ledGripCode.IndeterminateImage = null;
            this.ledGripCode.Location = new System.Drawing.Point(100, 180);
            this.ledGripCode.OffImage = ((System.Drawing.Image)(resources.GetObject("ledGripCode.OffImage")));
            this.ledGripCode.OnImage = ((System.Drawing.Image)(resources.GetObject("ledGripCode.OnImage")));
            this.ledGripCode.Size = new System.Drawing.Size(20, 20);
            this.ledGripCode.TabIndex = 14;
            this.ledGripCode.Text = "";
            this.ledGripCode.Value = 1;
            // 
            // txtTaskList
            // 
            this.txtTaskList.BackColor = System.Drawing.Color.LemonChiffon;
            this.txtTaskList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtTaskList.CaretVisible = false;
            this.txtTaskList.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10;
            this.txtTaskList.Location = new System.Drawing.Point(76, 80);
            this.txtTaskList.Multiline = true;
            this.txtTaskList.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.txtTaskList.SelectionLength = 0;
            this.txtTaskList.SelectionStart = 0;
            this.txtTaskList.SelectionVisible = false;
            this.txtTaskList.Size = new System.Drawing.Size(232, 18);
            this.txtTaskList.TabIndex = 10;
            this.txtTaskList.Text = "T_ROB1:T_ROB2";
            this.txtTaskList.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.txtTaskList.WordWrap = true;
            // 
            // txtRoutine
            // 
            this.txtRoutine.BackColor = System.Drawing.Color.LemonChiffon;
            this.txtRoutine.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtRoutine.CaretVisible = false;
            this.txtRoutine.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10;
            this.txtRoutine.Location = new System.Drawing.Point(76, 54);
            this.txtRoutine.Multiline = true;
            this.txtRoutine.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.txtRoutine.SelectionLength = 0;
            this.txtRoutine.SelectionStart = 0;
            this.txtRoutine.SelectionVisible = false;
            this.txtRoutine.Size = new System.Drawing.Size(232, 18);
            this.txtRoutine.TabIndex = 9;
            this.txtRoutine.Text = "Production";
            this.txtRoutine.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.txtRoutine.WordWrap = true;
            // 
            // txtVariable
            // 
            this.txtVariable.BackColor = System.Drawing.Color.LemonChiffon;
            this.txtVariable.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtVariable.CaretVisible = false;
            this.txtVariable.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10;
            this.txtVariable.Location = new System.Drawing.Point(76, 28);
            this.txtVariable.Multiline = true;
            this.txtVariable.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.txtVariable.SelectionLength = 0;
            this.txtVariable.SelectionStart = 0;
            this.txtVariable.SelectionVisible = false;
            this.txtVariable.Size = new System.Drawing.Size(232, 18);
            this.txtVariable.TabIndex = 8;
            this.txtVariable.Text = "T_ROB1/IMM1/PART1";
            this.txtVariable.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.txtVariable.WordWrap = true;
            // 
            // lblTaskList
            // 
            this.lblTaskList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblTaskList.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
            this.lblTaskList.Location = new System.Drawing.Point(5, 80);
            this.lblTaskList.Multiline = true;
            this.lblTaskList.Size = new System.Drawing.Size(100, 19);
            this.lblTaskList.TabIndex = 7;
            this.lblTaskList.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.lblTaskList.Title = "Task list:";
            // 
            // lblRoutine
            // 
            this.lblRoutine.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblRoutine.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
            this.lblRoutine.Location = new System.Drawing.Point(5, 54);
            this.lblRoutine.Multiline = true;
            this.lblRoutine.Size = new System.Drawing.Size(100, 19);
            this.lblRoutine.TabIndex = 6;
            this.lblRoutine.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.lblRoutine.Title = "Routine:";
            // 
            // lblVariable
            // 
            this.lblVariable.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblVariable.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
            this.lblVariable.Location = new System.Drawing.Point(5, 28);
            this.lblVariable.Multiline = true;
            this.lblVariable.Size = new System.Drawing.Size(100, 19);
            this.lblVariable.TabIndex = 5;
            this.lblVariable.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.lblVariable.Title = "Variable:";
            // 
            // lblTypeCode
            // 
            this.lblTypeCode.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblTypeCode.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
            this.lblTypeCode.Location = new System.Drawing.Point(5, 215);
            this.lblTypeCode.Multiline = true;
            this.lblTypeCode.Size = new System.Drawing.Size(130, 15);
            this.lblTypeCode.TabIndex = 4;
            this.lblTypeCode.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.lblTypeCode.Title = "Type code:";
            // 
            // lblGripCode
            // 
            this.lblGripCode.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblGripCode.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
            this.lblGripCode.Location = new System.Drawing.Point(5, 165);
            this.lblGripCode.Multiline = true;
            this.lblGripCode.Size = new System.Drawing.Size(130, 15);
            this.lblGripCode.TabIndex = 3;
            this.lblGripCode.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.lblGripCode.Title = "Gripper code:";
            // 
            // lblProgCode
            // 
            this.lblProgCode.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblProgCode.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
            this.lblProgCode.Location = new System.Drawing.Point(5, 115);
            this.lblProgCode.Multiline = true;
            this.lblProgCode.Size = new System.Drawing.Size(130, 15);
            this.lblProgCode.TabIndex = 2;
            this.lblProgCode.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.lblProgCode.Title = "Program code:";
            // 
            // lblAuxCode
            // 
            this.lblAuxCode.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblAuxCode.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
            this.lblAuxCode.Location = new System.Drawing.Point(5, 265);
            this.lblAuxCode.Multiline = true;
            this.lblAuxCode.Size = new System.Drawing.Size(130, 15);
            this.lblAuxCode.TabIndex = 20;
            this.lblAuxCode.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.lblAuxCode.Title = "Aux. code:";
            // 
            // txtCode
            // 
            this.txtCode.BackColor = System.Drawing.Color.LemonChiffon;
            this.txtCode.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtCode.CaretVisible = false;
            this.txtCode.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10;
            this.txtCode.Location = new System.Drawing.Point(13, 266);
            this.txtCode.Multiline = true;
            this.txtCode.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.txtCode.SelectionLength = 0;
            this.txtCode.SelectionStart = 0;
            this.txtCode.SelectionVisible = false;
            this.txtCode.Size = new System.Drawing.Size(110, 18);
            this.txtCode.TabIndex = 17;
            this.txtCode.Text = "1";
            this.txtCode.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.txtCode.WordWrap = true;
            // 
            // grpPartPicture
            // 
            this.grpPartPicture.Controls.Add(this.picPartPicture);
            this.grpPartPicture.HorizontalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.HorAlign.Left;
            this.grpPartPicture.LineStyle = DRAVEVIO.Robotics.Tps.Windows.Forms.LineStyle.Single;
            this.grpPartPicture.Location = new System.Drawing.Point(315, 31);
            this.grpPartPicture.Name = "grpPartPicture";
            this.grpPartPicture.Size = new System.Drawing.Size(318, 304);
            this.grpPartPicture.Title = "Part";
            this.grpPartPicture.VerticalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.VerAlign.Bottom;
            this.grpPartPicture.Visible = false;
            // 
            // picPartPicture
            // 
            this.picPartPicture.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.picPartPicture.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            this.picPartPicture.Image = null;
            this.picPartPicture.Location = new System.Drawing.Point(25, 23);
            this.picPartPicture.Size = new System.Drawing.Size(270, 270);
            this.picPartPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picPartPicture.TabIndex = 3;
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
            // tabControl1
            // 
            this.tabControl1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tabControl1.Controls.Add(this.tabPartList);
            this.tabControl1.Controls.Add(this.tabCurrentCodes);
            this.tabControl1.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            this.tabControl1.ImageList = null;
            this.tabControl1.Location = new System.Drawing.Point(5, 30);
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(300, 315);
            this.tabControl1.TabIndex = 4;
            this.tabControl1.TabPages.Add(this.tabPartList);
            this.tabControl1.TabPages.Add(this.tabCurrentCodes);
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPartList
            // 
            this.tabPartList.Controls.Add(this.lsvPartData);
            this.tabPartList.ImageIndex = -1;
            this.tabPartList.Location = new System.Drawing.Point(0, 40);
            this.tabPartList.Size = new System.Drawing.Size(300, 275);
            this.tabPartList.TabIndex = 1;
            this.tabPartList.Text = "Parts";
            // 
            // tabCurrentCodes
            // 
            this.tabCurrentCodes.Controls.Add(this.lsvCurrentCodes);
            this.tabCurrentCodes.ImageIndex = -1;
            this.tabCurrentCodes.Location = new System.Drawing.Point(0, 40);
            this.tabCurrentCodes.Size = new System.Drawing.Size(300, 275);
            this.tabCurrentCodes.TabIndex = 2;
            this.tabCurrentCodes.Text = "Current codes";
            // 
            // lsvCurrentCodes
            // 
            this.lsvCurrentCodes.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lsvCurrentCodes.Columns.Add(this.colCurrentDescription);
            this.lsvCurrentCodes.Columns.Add(this.colCurrentValue);
            this.lsvCurrentCodes.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
            this.lsvCurrentCodes.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
            this.lsvCurrentCodes.ItemHeigth = 23;
            this.lsvCurrentCodes.ListViewItemFont = 12F;
            this.lsvCurrentCodes.Location = new System.Drawing.Point(0, 3);
            this.lsvCurrentCodes.ScrollButtonSize = DRAVEVIO.Robotics.Tps.Windows.Forms.ScrollImageSize.Large;
            this.lsvCurrentCodes.Size = new System.Drawing.Size(300, 267);
            this.lsvCurrentCodes.Sorting = DRAVEVIO.Robotics.Tps.Windows.Forms.SortOrder.None;
            this.lsvCurrentCodes.TabIndex = 3;
            this.lsvCurrentCodes.TopItemIndex = 0;
            this.lsvCurrentCodes.View = System.Windows.Forms.View.Details;
            // 
            // colCurrentDescription
            // 
            this.colCurrentDescription.HeaderSorter = null;
            this.colCurrentDescription.Text = "Description";
            this.colCurrentDescription.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.colCurrentDescription.Width = 170;
            // 
            // colCurrentValue
            // 
            this.colCurrentValue.HeaderSorter = null;
            this.colCurrentValue.Text = "Value";
            this.colCurrentValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colCurrentValue.Width = 120;
            // 
            // picTaskListInvalid
            // 
            this.picTaskListInvalid.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.picTaskListInvalid.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            this.picTaskListInvalid.Image = ((System.Drawing.Image)(resources.GetObject("picTaskListInvalid.Image")));
            this.picTaskListInvalid.Location = new System.Drawing.Point(290, 80);
            this.picTaskListInvalid.Size = new System.Drawing.Size(20, 20);
            this.picTaskListInvalid.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picTaskListInvalid.TabIndex = 24;
            this.picTaskListInvalid.Visible = false;
            // 
            // ViewPartData
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.grpProperties);
            this.Controls.Add(this.grpPartPicture);
            this.MainMenu.MenuItems.Add(this.mnuPartSelect);
            this.MainMenu.MenuItems.Add(this.mnuProperties);
            this.MainMenu.MenuItems.Add(this.mnuRefresh);
            this.MainMenu.MenuItems.Add(this.mnuSelectTask);
            this.MainMenu.MenuItems.Add(this.mnuBack);
            this.Size = new System.Drawing.Size(640, 390);
            this.Text = "Part data (T_ROB1)";
            this.Load += new System.EventHandler(this.ViewPartData_Load);
            this.Controls.SetChildIndex(this.grpPartPicture, 0);
            this.Controls.SetChildIndex(this.grpProperties, 0);
            this.Controls.SetChildIndex(this.tabControl1, 0);
            this.grpProperties.ResumeLayout(false);
            this.grpPartPicture.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPartList.ResumeLayout(false);
            this.tabCurrentCodes.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Loads the localized captions. UpdateTaskView later replaces the title written here with
        /// the current task's robot name, and the constructor replaces the Properties caption.
        /// </summary>
        private void InitializeText()
        {
            mnuPartSelect.Text = GRM.GetString("TXT_MENU_SELECT_PART");
            mnuProperties.Text = GRM.GetString("TXT_PART_IMAGE");
            mnuSelectTask.Text = GRM.GetString("TXT_MENU_TASK");

            colProgNo.Text = GRM.GetString("TXT_COL_PROG_NO");
            colDescription.Text = GRM.GetString("TXT_COL_PART");
            grpProperties.Title = GRM.GetString("TXT_PART_PROPERTIES");
            colNumber.Text = GRM.GetString("TXT_COL_PART_NUMBER");
            colTestCodes.Text = GRM.GetString("TXT_COL_PART_CHECK_CODE");
            lblTaskList.Title = GRM.GetString("TXT_PART_TASK_LIST");
            lblRoutine.Title = GRM.GetString("TXT_PART_ROUTINE_NAME");
            lblVariable.Title = GRM.GetString("TXT_VARIABLE_LBL");
            lblTypeCode.Title = GRM.GetString("TXT_PART_TYPE_CODE");
            lblGripCode.Title = GRM.GetString("TXT_PART_GRIPPER_CODE");
            lblProgCode.Title = GRM.GetString("TXT_PART_PROG_CODE");
            lblAuxCode.Title = GRM.GetString("TXT_PART_AUX_CODE");
            grpPartPicture.Title = GRM.GetString("TXT_COL_PART");

            Text = string.Format(CultureInfo.InvariantCulture,
                                 GRM.GetString("TXT_PART_VIEW_TITLE"), "T_ROB1");

            tabPartList.Text = GRM.GetString("TXT_PART_PAGE_PART");
            tabCurrentCodes.Text = GRM.GetString("TXT_PART_PAGE_CUR_CODE");
            colCurrentDescription.Text = GRM.GetString("TXT_COL_DESCRIPTION");
            colCurrentValue.Text = GRM.GetString("TXT_COL_SIGNAL_VALUE");
        }

        #region Eventhandlers

        #region Controls eventhandlers

        /// <summary>
        /// Clears the info message the constructor showed while the form was being built.
        /// </summary>
        private void ViewPartData_Load(object sender, EventArgs e)
        {
            MessageHandling.ClearInfoMsg();
        }

        /// <summary>
        /// Changing tabs re-evaluates the Select button, which is allowed only on the Parts tab.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                RefreshPartSelectButton();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "tabControl1_SelectedIndexChanged", ex);
            }
        }

        /// <summary>
        /// Fills the property panel for the selected row and compares the part's codes with the
        /// current signal values. Rows without a PartData tag are ignored. The program and gripper
        /// codes are also kept in the text boxes' Tag, so the signal handlers can compare against
        /// them later without the row.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void lsvPartData_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (lsvPartData.SelectedItem == null || lsvPartData.SelectedItem.Tag == null)
                {
                    return;
                }

                PartSelectAllowed = true;

                PartData part = (PartData)lsvPartData.SelectedItem.Tag;
                // Fields and check-code rows are cleared first, so nothing from the previously
                // shown part remains.
                ClearPropertyFields();
                txtVariable.Text = part.VariablePath.ToString();
                txtRoutine.Text = part.Routine;
                txtTaskList.Text = part.TaskListAsString;
                picRoutineInvalid.Visible = !part.RoutineNameIsValid;
                picProgNoInvalid.Visible = !part.ProgNoIsUnique;
                picTaskListInvalid.Visible = !part.TaskListIsValid;

                // The invalid marker sits at the LED's position, so the LED is hidden and the
                // marker brought forward. The flag makes the next Refresh also reload menu data.
                if (picProgNoInvalid.Visible)
                {
                    ledProgCode.Visible = false;
                    picProgNoInvalid.BringToFront();
                    _bProgNoNotUnique = true;
                }

                // A code of -1 is shown as the localized unused text; this applies to the type,
                // aux and gripper codes.
                txtTypeCode.Text = part.TypeCode == -1 ? GRM.GetString("TXT_PART_UNUSED") :
                               part.TypeCode.ToString(CultureInfo.InvariantCulture);

                txtAuxCode.Text = part.AuxCode == -1 ? GRM.GetString("TXT_PART_UNUSED") :
                               part.AuxCode.ToString(CultureInfo.InvariantCulture);

                txtProgCode.Text = part.ProgCode.ToString(CultureInfo.InvariantCulture);
                // Stored as the part's long value, because UpdateExtProgramSelection unboxes it
                // with a (long) cast.
                txtProgCode.Tag = part.ProgCode;
                txtGripCode.Text = part.GripperCode == -1 ? GRM.GetString("TXT_PART_UNUSED") :
                                part.GripperCode.ToString(CultureInfo.InvariantCulture);
                txtGripCode.Tag = part.GripperCode;

                #region Get image from Image

                // A missing image resource is only logged as a warning; the operator sees the
                // empty-part picture instead.
                try
                {
                    if (!string.IsNullOrEmpty(part.Image))
                    {
                        picPartPicture.Image = GRM.GetImage(part.Image);
                    }
                }
                catch (Exception ex)
                {
                    ErrLog.WriteToLog(ErrorCategory.Warning, "PartDataView.lsvPartData_SelectedIndexChanged",
                                      string.Format(CultureInfo.InvariantCulture,
                                                    GRM.GetString("TXT_VAR_NOT_DEFINED"),
                                                    part.Image), ex);
                }

                // If the assignment above left no image, the empty-part picture is restored.
                if (picPartPicture.Image == null)
                {
                    picPartPicture.Image = Properties.Resources.EmptyPart200;
                }

                #endregion

                // Check code i is written to row number i+1, which matches the 1-based numbering
                // from UpdateTestCodeListView.
                for (int i = 0; i < part.CheckCodes.Count; i++)
                {
                    SetTestCodeValue(i + 1, part.CheckCodes[i]);
                }

                #region Update Program No field

                long value = SignalValueProgramCode;
                // The program LED is shown only when the signal exists and the part's number is
                // unique. A part program code of -1 always lights it; for example, signal 12 with
                // part code 12 gives on, and with code 15 gives off.
                if (value >= 0 && part.ProgNoIsUnique)
                {
                    // signal value OK
                    ledProgCode.Visible = true;
                    if (value == part.ProgCode || part.ProgCode == -1)
                    {
                        ledProgCode.Value = 1;
                    }
                    else
                    {
                        // Wrong part selected
                        ledProgCode.Value = 0;
                    }
                }
                else
                {
                    // signal value not available
                    ledProgCode.Visible = false;					
                    ledProgCode.SendToBack();
                }

                #endregion

                #region Update Gripper code field

                // Gripper LED, same rule: it is hidden when the signal is missing, lit when the
                // codes match or the part's gripper code is -1, and off otherwise.
                value = SignalValueGripperCode;
                if (value >= 0)
                {
                    // signal value OK
                    ledGripCode.Visible = true;
                    if (value == part.GripperCode || part.GripperCode == -1)
                    {
                        ledGripCode.Value = 1;
                    }
                    else
                    {
                        // Wrong part selected
                        ledGripCode.Value = 0;
                    }
                }
                else
                {
                    // signal value not available
                    ledGripCode.Visible = false;
                }

                #endregion

                mnuProperties.Enabled = true;
                // The picture becomes the default panel only for parts that name an image, and
                // only until the user has chosen a panel.
                ShowDataPanel(!string.IsNullOrEmpty(part.Image));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "lsvPartData_SelectedIndexChanged", ex);
            }
        }

        /// <summary>
        /// Opens a Yes/No box, and its handler MsgBox_PartSelect_Closed makes the change. The last
        /// argument comes back there as e.State: false deactivates the active manual part, true
        /// activates the selected row. An invalid part only gets a warning, with no callback.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void mnuPartSelect_Click(object sender, EventArgs e)
        {
            try
            {
                PartData part;
                if (_bPartIsSelected)
                {
                    GTPUMessageBox.Show(this, MsgBox_PartSelect_Closed,
                                        string.Format(CultureInfo.InvariantCulture,
                                                      GRM.GetString("TXT_DLG_PART_DEACTIVATE"),
                                                      _rapTask.ManualSelectedPartData.Description),
                                        GRM.GetString("TXT_DLG_PART_ACTIVATE_HEADER"),
                                        MessageBoxIcon.Question, MessageBoxButtons.YesNo, false, false);
                }
                else if (lsvPartData.SelectedItem != null)
                {
                    part = (PartData)lsvPartData.SelectedItem.Tag;
                    if (!(part.Equals(PartData.Empty)))
                    {
                        if (part.IsValid)
                        {
                            GTPUMessageBox.Show(this, MsgBox_PartSelect_Closed,
                                                string.Format(CultureInfo.InvariantCulture,
                                                GRM.GetString("TXT_DLG_PART_ACTIVATE"), part.Description),
                                                GRM.GetString("TXT_DLG_PART_ACTIVATE_HEADER"),
                                                MessageBoxIcon.Question, MessageBoxButtons.YesNo, false, true);
                        }
                        else
                        {
                            GTPUMessageBox.Show(this, null, string.Format(CultureInfo.InvariantCulture,
                            GRM.GetString("TXT_DLG_ACTIVATE_INVALID_PART"), part.Description),
                            GRM.GetString("TXT_DLG_PART_ACTIVATE_HEADER"),
                            MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
                        }
                    }
                 }
             }
            catch (Exception ex)
            {
                ErrLog.ShowErrorMessage(this, ErrorCategory.General, "ViewPartData.mnuPartSelect_Click",
                                       GRM.GetString("TXT_ERR_PART_SELECT"), ex);
            }
        }

         /// <summary>
         /// Flips the stored panel choice and redraws. A state of -1 or 1 becomes 0 (properties),
         /// and 0 becomes 1 (picture); for example, (-1 + 1) % 2 = 0. Once a choice is stored, the
         /// false argument has no effect.
         /// </summary>
         [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void mnuProperties_Click(object sender, EventArgs e)
        {
            try
            {
                _iPartImageVisible = ((_iPartImageVisible + 1) % 2);
                ShowDataPanel(false);
            }
            catch (Exception ex)
            {
                ErrLog.ShowErrorMessage(this, ErrorCategory.General, 
                                        "ViewPartData.mnuRefresh_Click", ex);
            }
        }

        /// <summary>
        /// Reloads the kernel's part data, and first its menu data when a duplicate program number
        /// was seen, then rebuilds the view without the uniqueness validation.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void mnuRefresh_Click(object sender, EventArgs e)
        {
            try
            {
                if (_bProgNoNotUnique)
                {
                    _rapKernel.ReloadMenudata();
                }
                _rapKernel.ReloadPartdata(this);
                UpdateTaskView(true);
            }
            catch (Exception ex)
            {
                ErrLog.ShowErrorMessage(this, ErrorCategory.General, 
                "ViewPartData.mnuRefresh_Click", GRM.GetString("TXT_ERR_UPDATE_DATA"), ex);
            }
        }

        /// <summary>
        /// Maps the clicked entry's Index back to a task and rebuilds only when that task differs
        /// from the current one. On failure it reports the error and falls back to the first task,
        /// or clears the panel when there are no tasks; a second failure is only handled.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void mnuSelectTask_Click(object sender, EventArgs e)
        {
            string taskName = string.Empty;

            try
            {
                DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mi = sender as DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;
                if (mi != null)
                {
                    taskName = mi.Text;
                    int index = mi.Index;
                    // An index that is not present in RapidTasks is ignored.
                    if (_rapKernel.RapidTasks.Count > index)
                    {
                        RapidTask newtask = _rapKernel.RapidTasks[index];
                        if (!_rapTask.Equals(newtask))
                        {
                            _rapTask = newtask;
                            UpdateTaskView(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrLog.ShowErrorMessage(this, ErrorCategory.General, "ViewPartData.mnuSelectTask_Click",
                                        string.Format(CultureInfo.InvariantCulture, 
                                                      GRM.GetString("TXT_ERR_TASK_CHANGING"), taskName), ex);
                try
                {
                    if (_rapKernel.RapidTasks.Count > 0)
                    {
                        _rapTask = _rapKernel.RapidTasks[0];
                        UpdateTaskView(false);
                    }
                    else
                    {
                        _rapTask = null;
                        ClearPropertyFields();
                    }
                }
                catch (Exception exc)
                {
                    ExceptionHandler.HandleException(this, "mnuSelectTask_Click", exc);
                }
            }
        }

        /// <summary>
        /// Runs after the operator answers; any answer other than Yes does nothing. After
        /// deactivation, a row already marked by the program-code signal (icon 1) is scrolled into
        /// view, and without one the code matching is rerun. UpDateSignalState then redraws the
        /// marks for the new manual state.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void MsgBox_PartSelect_Closed(object sender, MessageBoxEventArgs e)
        {
            try
            {
                if (e.DialogResult == DialogResult.Yes)
                {
                    // e.State carries the bool that mnuPartSelect_Click passed when it opened the
                    // box.
                    if ((bool)e.State)
                    {
                        // Activate part
                        if (lsvPartData.SelectedItem != null)
                        {
                            SetManualPartData((PartData)lsvPartData.SelectedItem.Tag);
                        }
                    }
                    else
                    {
                        // Deactivate
                        ClearManualPartData();
                        bool handled = false;
                        foreach (ListViewItem item in lsvPartData.Items)
                        {
                            if (item.ImageIndex == 1)
                            {
                                lsvPartData.EnsureVisible(item.Index);
                                handled = true;
                                break;
                            }
                        }
                        if (!handled)
                        {
                            CheckWhichPartMatchTheCode();
                        }
                        lsvPartData.Invalidate();
                    }
                    UpDateSignalState();
                }
            }
            catch (Exception ex)
            {
                ErrLog.ShowErrorMessage(this, ErrorCategory.General,
                      "ViewPartData.MsgBox_PartSelect_Closed", GRM.GetString("TXT_ERR_WRITE_MAN_PARTDATA"), ex);
            }
        }

        /// <summary>
        /// Unhooks all signal events before the form closes, then lifts the message suppression set
        /// in the constructor.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void mnuBack_Click(object sender, EventArgs e)
        {
            try
            {
                Deactivate();
                CloseMe();
                MessageHandling.ClearSupressedMessages();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "mnuBack_Click", ex);
            }
        }

        #endregion

        #region Signal Changed eventhandler

        /// <summary>
        /// A program-code change redraws all marks. A call from another thread is reposted to the
        /// UI thread with BeginInvoke and returns at once.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        void _sigProgramCode_Changed(object sender, SignalChangedEventArgs e)
        {
            try
            {
                // Since we are about to access the UI controls, we need to check if we need to 
                // use BeginInvoke to ensure that it's done on the UI thread

                if (InvokeRequired)
                {
                    BeginInvoke(new SignalChangedEventHandler(_sigProgramCode_Changed), sender, e);
                    return;
                }

                UpDateSignalState();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "_sigProgramCode_Changed", ex);
            }
        }

        /// <summary>
        /// Compares the gripper signal with the selected part's code in txtGripCode.Tag, using the
        /// same -1 rules as on selection. It then reruns code matching when no program-code signal
        /// exists.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        void _sigToolCode_Changed(object sender, SignalChangedEventArgs e)
        {
            try
            {
                // Since we are about to access the UI controls, we need to check if we need to 
                // use BeginInvoke to ensure that it's done on the UI thread
                if (InvokeRequired)
                {
                    BeginInvoke(new SignalChangedEventHandler(_sigToolCode_Changed), sender, e);
                    return;
                }

                long value = SignalValueGripperCode;
                if (value >= 0)
                {
                    // signal value OK
                    ledGripCode.Visible = true;
                    if(value == (long)txtGripCode.Tag || (long)txtGripCode.Tag == -1)                                    
                    {
                        ledGripCode.Value = 1;
                    }
                    else
                    {
                        // Wrong part selected
                        ledGripCode.Value = 0;
                    }
                }
                else
                {
                    // signal value not available
                    ledGripCode.Visible = false;
                }

                if (_sigProgramCode == null)
                {
                    CheckWhichPartMatchTheCode();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "_sigToolCode_Changed", ex);
            }
        }


        /// <summary>
        /// Any check-code change reruns code matching on the UI thread. This event is hooked only
        /// when no program-code signal exists.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        void TestCode_SignalValueChanged(object sender, EventArgs e)
        {
            try
            {
                // Since we are about to access the UI controls, we need to check if we need to 
                // use BeginInvoke to ensure that it's done on the UI thread

                if (InvokeRequired)
                {
                    BeginInvoke(new EventHandler(TestCode_SignalValueChanged), sender, e);
                    return;
                }

                CheckWhichPartMatchTheCode();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "TestCode_SignalValueChanged", ex);
            }
        }

        /// <summary>
        /// An operating-mode change can enable or disable Select because of the setting that
        /// inhibits selection in Auto.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        void _dravevioCtrl_CrtlOpModeChanged(object sender, OperatingModeChangedEventArgs e)
        {
            try
            {
                // Since we are about to access the UI controls, we need to check if we need to 
                // use BeginInvoke to ensure that it's done on the UI thread
                if (InvokeRequired)
                {
                    BeginInvoke(new OperatingModeChangedEventHandler(_dravevioCtrl_CrtlOpModeChanged), sender, e);
                    return;
                }

                RefreshPartSelectButton();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "_dravevioCtrl_CrtlOpModeChanged", ex);
            }
        }

        /// <summary>
        /// Live program-code value cast to long, or -1 when there is no signal; every caller treats
        /// a negative value as not available.
        /// </summary>
        private long SignalValueProgramCode
        {
            get
            {
                return (_sigProgramCode != null) ? (long)_sigProgramCode.Value : -1;
            }
        }

        /// <summary>
        /// Live gripper-code value cast to long, or -1 when there is no gripper signal; callers
        /// hide the gripper LED and skip the gripper test for negative values.
        /// </summary>
        private long SignalValueGripperCode
        {
            get
            {
                return (_sigToolCode != null) ? (long)_sigToolCode.Value : -1;
            }
        }

        /// <summary>
        /// Hooks the signal events and activates every signal-backed row, then redraws the marks so
        /// they match the current values at once. It is meant to pair with Deactivate; two calls in
        /// a row would attach the handlers twice.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Activate()
        {
            try
            {
                if (_sigProgramCode != null)
                {
                    _sigProgramCode.Changed += new SignalChangedEventHandler(_sigProgramCode_Changed);
                }

                if (_sigToolCode != null)
                {
                    _sigToolCode.Changed += new SignalChangedEventHandler(_sigToolCode_Changed);
                }

                if (lsvTestCodes != null)
                {
                    foreach (TestCodeListViewItem item in lsvTestCodes.Items)
                    {
                        if (item != null)
                        {
                            item.Activate();
                        }
                    }
                }

                 if (lsvCurrentCodes != null)
                {
                    foreach (SignalListViewItem item in lsvCurrentCodes.Items)
                    {
                        if (item != null)
                        {
                            item.Activate();
                        }
                    }
                }

                UpDateSignalState();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "Activate", ex);
            }
        }

        /// <summary>
        /// Mirrors Activate by removing the same handlers and deactivating the rows. UpdateTaskView
        /// and mnuBack_Click call it before the signals or the form go away.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Deactivate()
        {
            try
            {
                if (_sigProgramCode != null)
                {
                    _sigProgramCode.Changed -= new SignalChangedEventHandler(_sigProgramCode_Changed);
                }

                if (_sigToolCode != null)
                {
                    _sigToolCode.Changed -= new SignalChangedEventHandler(_sigToolCode_Changed);
                }

                if (lsvTestCodes != null)
                {
                    foreach (TestCodeListViewItem item in lsvTestCodes.Items)
                    {
                        if (item != null)
                        {
                            item.Deactivate();
                        }
                    }
                }

                if (lsvCurrentCodes != null)
                {
                    foreach (SignalListViewItem item in lsvCurrentCodes.Items)
                    {
                        if (item != null)
                        {
                            item.Deactivate();
                        }
                    }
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
