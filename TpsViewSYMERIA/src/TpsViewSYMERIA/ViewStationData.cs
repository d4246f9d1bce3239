/*
 * Shows one Station on a tabbed form: a status tab with lamps and an enable check box, a signals
 * tab, up to two variable tabs, and a menu row of Set, Reset, applications and Back buttons. The
 * public constructor first runs the private one, which builds the designer controls and loads
 * localized texts. It then reads the user's grants, builds each tab from the station's lists,
 * removes tabs that would be empty, builds the applications menu and hooks up the menu handlers.
 * Activate and Deactivate add and remove the event subscriptions together: station events lead to
 * UpDateStatus, while tab changes and signal access changes lead to UpdateMenuButtons. The single
 * application button deactivates the view while its application runs, and the application-closed
 * event activates it again.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Taf;
using TpsViewSYMERIA.Properties;
using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;
using TabControl = DRAVEVIO.Robotics.Tps.Windows.Forms.TabControl;
using TabPage = DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage;
using CheckBox = DRAVEVIO.Robotics.Tps.Windows.Forms.CheckBox;


namespace TpsViewSYMERIA
{
    /// <summary>
    /// This class is used to view and change the station-related data of a <see cref="Station"/>.
    /// </summary>
    internal class ViewStationData : TpsForm, ITpsViewActivation
    {
        private MenuItem mnuSetData;
        private MenuItem mnuResetData;
        private MenuItem mnuApplications;
        private MenuItem mnuBack;
        private TabControl tabControl1;
        private TabPage tabStatus;
        private TabPage tabVariables1;
        private TabPage tabVariables2;
        private TabPage tabSignals;
        private TpsLabel lblDescription;
        private TpsLabel lblStationName;
        private TpsLabel lblStationDescriptionText;
        private TpsLabel lblStationNameText;
        private Led ledStationFault;
        private Led ledStationBusy;
        private Led ledStationReady;
        private Led ledInStation;
        private Led ledStationEnabled;
        /// <summary>
        /// Created in CreateStatusPage with the station passed in. It is activated and deactivated
        /// along with the form and disposed in Dispose.
        /// </summary>
        private TpsCtrlStationPanel _panStationStatus;
        private CheckBox chkStationEnabled;
        private ImageList imlTabPage;
        /// <summary>
        /// The station on display, assigned once in the public constructor. Dispose sets it to
        /// null, and after that Activate and Deactivate skip all station work.
        /// </summary>
        private Station _theStation;
        /// <summary>
        /// Stays null when the station has no signals. In that case tabSignals is removed and also
        /// set to null.
        /// </summary>
        private SignalPanel _panSignals;
        /// <summary>
        /// Holds StationVariables1 and StationVariables2 together. It is null when both lists are
        /// empty.
        /// </summary>
        private VariablePanel _panVariables1;
        /// <summary>
        /// Holds StationVariables3 and StationVariables4 together. It is null when both lists are
        /// empty.
        /// </summary>
        private VariablePanel _panVariables2;

        private IContainer components;
        /// <summary>
        /// Readonly, so it can only be set in the constructor. A change in the user's grants while
        /// the form is open is not seen.
        /// </summary>
        private readonly bool _bUAS_SelectStation;		// enabling, disabling, start, stop and quit a station
        private readonly bool _bUAS_WriteSignals;		// permitted to write signals
        /// <summary>
        /// Used only when the station has two or more external applications. Slot i belongs to
        /// ExternalApps[i], and an invalid application leaves its slot null.
        /// </summary>
        private MenuItem[] _mnuExtApplications;
        #region private auxilliary constructor
        /// <summary>
        /// Private auxilliary constructor
        /// </summary>
        /// <remarks>
        /// This constructor is needed while the Windows Forms Designer is used.
        /// It can be activated in the Designer Code Sections
        /// </remarks>
        private ViewStationData()
        {
            // The info message shown here is cleared by the public constructor in its finally
            // block, once all tabs and menus are built.
            try
            {
                MessageHandling.ShowInfoMsg(GRM.GetString("TXT_INFO_STATION"));

                // This call is required by the Windows Form Designer.
                // do not put any code between two lines of InitializeComponent!!
                InitializeComponent();
                // Now it's allowed to put your Code. Remember the Designer Code
                // Section above!!!
                InitializeText();
                // The returned instance is not kept; the call alone is all this constructor needs.
                DravevioController.GetInstance();
            }
            catch (Exception e)
            {
                // ReThrowException is given the form and the method name. The bare throw then
                // rethrows the same exception with its stack trace unchanged, so construction
                // fails.
                ExceptionHandler.ReThrowException(this, "ViewStationData", e);
                throw;
            }
        }
        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="station">
        /// An instance of type <see cref="Station"/> representing the station whose data are to be viewed or changed.
        /// </param>
        public ViewStationData(Station station) : this()
        {
            try
            {
                // Both grants must be read before the pages are built, because CreateStatusPage
                // and UpdateMenuButtons read these fields.
                _bUAS_SelectStation = UserAuthorization.CheckApplicationGrant(ApplicationGrant.SelectStation);
                _bUAS_WriteSignals = UserAuthorization.CheckApplicationGrant(ApplicationGrant.WriteSignals);
                _theStation = station;
                // The title uses the station Label and falls back to Data.Name when the Label is
                // null or empty. For example, Label "" and Name "St1" give the header text
                // followed by " (St1)".
                Text = string.Format(
                    System.Globalization.CultureInfo.InvariantCulture,
                    "{0} ({1})",
                    GRM.GetString("TXT_STATION_VIEW_HEADER"),
                    string.IsNullOrEmpty(_theStation.Label) ? _theStation.Data.Name : _theStation.Label);
                // The order matters. CreateVariablePage2 checks whether tabVariables1 still exists
                // to choose the tab titles, so it must run after CreateVariablePage1.
                // UpdateMenuButtons further down reads panels that these calls create.
                CreateStatusPage();
                CreateSignalPage();
                CreateVariablePage1();
                CreateVariablePage2();
                CreateExtApplicationMenu();
                // hook up delegates
                mnuSetData.Click += mnuSetData_Click;
                mnuResetData.Click += mnuResetData_Click;
                mnuBack.Click += mnuBack_Click;
                // At this point the designer's selected index 0 is the status tab, so both Set and
                // Reset start disabled and blank.
                UpdateMenuButtons();
                // Activate subscribes to station and panel events. Back calls Deactivate before
                // closing, which removes these subscriptions again.
                Activate();
            }
            catch (Exception e)
            {
                ExceptionHandler.ReThrowException(this, "ViewStationData", e);
                throw;
            }
            finally
            {
                // Runs on both success and failure, so the info message from the private
                // constructor never stays on screen.
                MessageHandling.ClearInfoMsg();
            }
        }

        private void CreateStatusPage()
        {
            try
            {
                // Uses the same fallback as the form title: the Label when it has text, otherwise
                // Data.Name.
                lblStationNameText.Text = string.IsNullOrEmpty(_theStation.Label) ?
                    _theStation.Data.Name : _theStation.Label;
                lblStationDescriptionText.Text = _theStation.Data.Description;
                // create status panel
                _panStationStatus = new TpsCtrlStationPanel(_theStation)
                {
                    Location = new System.Drawing.Point(43, 16),
                    Name = "_panStationStatus",
                    Size = new System.Drawing.Size(85, 100)
                };
                // The status panel sits inside the status tab, so it is shown only on that page.
                tabStatus.Controls.Add(_panStationStatus);
                // check on user authorization: if station can be, disabled, select special check box control
                if (_bUAS_SelectStation && _theStation.Data.AllowDisable &&
                    (!_theStation.RemoteEnableInUse || _theStation.Task.TestMode))
                {
                    ledStationEnabled.Visible = false;
                    chkStationEnabled.Visible = true;
                }
                else
                {
                    chkStationEnabled.Visible = false;
                    ledStationEnabled.Visible = true;
                }
                // initialize signal displays
                if (!_theStation.StatusReadyValid)
                {
                    ledStationReady.OffImage = Resources.digital_X;
                    ledStationReady.Value = 0;
                }
                if (!_theStation.StatusBusyValid)
                {
                    ledStationBusy.OffImage = Resources.digital_X;
                    ledStationBusy.Value = 0;
                }
                if (!_theStation.StatusErrorValid)
                {
                    ledStationFault.OffImage = Resources.digital_X;
                    ledStationFault.Value = 0;
                }
                // The enable lamp is marked only when remote enable is in use but its signal is
                // not valid. Without remote enable, the lamp shows the station's own Enabled flag.
                if (_theStation.RemoteEnableInUse && !_theStation.RemoteEnableValid)
                {
                    ledStationEnabled.OffImage = Resources.digital_X;
                    ledStationEnabled.Value = 0;
                }
                // Fills the lamps for the first time. Later updates arrive through
                // _station_StationDataChanged once Activate has subscribed.
                UpDateStatus();
            }
            catch (Exception e)
            {
                ExceptionHandler.ReThrowException(this, "CreateStatusPage", e);
                throw;
            }
        }

        private void CreateSignalPage()
        {
            try
            {
                // Signals appear in the panel in the order of the StationSignals collection, each
                // with its name and description.
                if (_theStation.StationSignals.Count > 0)
                {
                    _panSignals = new SignalPanel {SignalChangingInAutoModeAllowed = true};
                    tabSignals.Controls.Add(_panSignals);
                    foreach (StationSignal oneStationSignal in _theStation.StationSignals)
                    {
                        _panSignals.AddSignal(oneStationSignal.SignalName, oneStationSignal.Description);
                    }
                }
                else
                {
                    // RemoveTabPage takes an index, so the page is searched for by reference. The
                    // field is then set to null, so the tab comparisons in UpdateMenuButtons and
                    // the click handlers can never match a removed page.
                    for (int i = 0; i < tabControl1.TabPages.Count; i++)
                    {
                        if (tabControl1.TabPages[i] == tabSignals)
                        {
                            tabControl1.RemoveTabPage(i);
                            tabSignals.Dispose();
                            tabSignals = null;
                            break;
                        }
                    }
                }
            }
            catch(Exception e)
            {
                ExceptionHandler.ReThrowException(this, "CreateSignalPage", e);
                throw;
            }
        }

        private void CreateVariablePage1()
        {
            try
            {
                // Page 1 is built when either list has entries. For example, counts 0 and 3 still
                // build the page.
                if (_theStation.StationVariables1.Count > 0 || _theStation.StationVariables2.Count > 0)
                {
                    _panVariables1 = new VariablePanel(this);
                    tabVariables1.Controls.Add(_panVariables1);
                    _panVariables1.AddVariableItems(_theStation.StationVariables1, _theStation.StationVariables2);
                }
                else
                {
                    for (int i = 0; i < tabControl1.TabPages.Count; i++)
                    {
                        if (tabControl1.TabPages[i] == tabVariables1)
                        {
                            tabControl1.RemoveTabPage(i);
                            tabVariables1.Dispose();
                            tabVariables1 = null;
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.ReThrowException(this, "CreateVariablePage1", e);
                throw;
            }
        }

        private void CreateVariablePage2()
        {
            try
            {
                // Page 2 holds lists 3 and 4 and follows the same rule: either list having entries
                // is enough.
                if (_theStation.StationVariables3.Count > 0 || _theStation.StationVariables4.Count > 0)
                {
                    // exchange page titles if necessary
                    if (tabVariables1 != null)
                    {
                        tabVariables1.Text = GRM.GetString("TXT_STATION_TAB_VARIABLES1");
                    }
                    else
                    {
                        tabVariables2.Text = GRM.GetString("TXT_STATION_TAB_VARIABLES");
                    }
                    _panVariables2 = new VariablePanel(this);
                    tabVariables2.Controls.Add(_panVariables2);
                    _panVariables2.AddVariableItems(_theStation.StationVariables3, _theStation.StationVariables4);
                }
                else
                {
                    // The search-and-remove steps match CreateSignalPage; tabVariables2 becomes
                    // null when its lists are empty.
                    for (int i = 0; i < tabControl1.TabPages.Count; i++)
                    {
                        if (tabControl1.TabPages[i] == tabVariables2)
                        {
                            tabControl1.RemoveTabPage(i);
                            tabVariables2.Dispose();
                            tabVariables2 = null;
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.ReThrowException(this, "CreateVariablePage2", e);
                throw;
            }
        }

        /// <summary>
        /// Has three cases. With no applications, the button image is cleared and no click handler
        /// is attached. With one application, the button starts it directly. With two or more, the
        /// button opens a sub-menu with one item per valid application.
        /// </summary>
        private void CreateExtApplicationMenu()
        {
            try
            {
                if (_theStation.ExternalApps == null || _theStation.ExternalApps.Count == 0)
                {
                    mnuApplications.Image = null;
                }
                else if (_theStation.ExternalApps.Count == 1) // add single menu item
                {
                    if (_theStation.ExternalApps[0].IsValid)
                    {
                        // If no menu name is configured, the application's image stands in for the
                        // text. Otherwise the text is shown and the image is removed.
                        if (string.IsNullOrEmpty(_theStation.ExternalApps[0].MenuName))
                        {
                            // no text specified in xml file, so use the image
                            mnuApplications.Image = _theStation.ExternalApps[0].Image;
                            mnuApplications.Text = string.Empty;
                        }
                        else
                        {
                            mnuApplications.Text = _theStation.ExternalApps[0].MenuName;
                            mnuApplications.Image = null;
                        }
                        // This is the only place mnuApplications_Click is attached, which is why
                        // that handler always uses index 0.
                        mnuApplications.Click += mnuApplications_Click;
                    }
                    else
                    {
                        // An invalid single application gets no handler, so the button then does
                        // nothing.
                        mnuApplications.Image = null;
                    }
                }
                else // create a sub-menu: the menu itself is not pushable
                {
                    // The array has one slot for each application, so item indexes line up with
                    // ExternalApps positions even when invalid applications are skipped.
                    _mnuExtApplications = new MenuItem[_theStation.ExternalApps.Count];
                    for (int i = 0; i < _mnuExtApplications.Length; i++)
                    {
                        if (_theStation.ExternalApps[i].IsValid)
                        {
                            // Index is set to i, and mnuExternalApp_Click reads it back to find
                            // the matching ExternalApps entry.
                            _mnuExtApplications[i] = new MenuItem
                            {
                                Checked = false,
                                DockToRight = false,
                                Enabled = true,
                                Image = _theStation.ExternalApps[i].Image,
                                ImageSelected = null,
                                Index = i,
                                Pressed = false,
                                Width = 128,
                                Text = _theStation.ExternalApps[i].MenuName
                            };
                            _mnuExtApplications[i].Click += mnuExternalApp_Click;
                            mnuApplications.MenuItems.Add(_mnuExtApplications[i]);
                        }
                    }
                    // When every application is invalid, the sub-menu is empty and the button
                    // loses its image.
                    if (mnuApplications.MenuItems.Count == 0)
                    {
                        mnuApplications.Image = null;
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.ReThrowException(this, "CreateExtApplicationMenu", e);
                throw;
            }
        }

        /// <summary>
        /// Sets Set and Reset to match the selected tab. On the status tab both are disabled and
        /// blank. On a variables tab only Set can be enabled, and only while the panel reports
        /// ManualUpdateRequired. On the signals tab both are enabled and get captions only when
        /// the WriteSignals grant holds and the panel reports SignalChangeable.
        /// </summary>
        private void UpdateMenuButtons()
        {
            try
            {
                // Removed tabs are null, so they never equal the selected page and their panels
                // are never used here.
                if (tabControl1.TabPages[tabControl1.SelectedIndex] == tabStatus)
                {
                    mnuSetData.Enabled = false;
                    mnuResetData.Enabled = false;
                    mnuSetData.Text = "";
                    mnuResetData.Text = "";
                }
                else if (tabControl1.TabPages[tabControl1.SelectedIndex] == tabVariables1)
                {
                    mnuSetData.Enabled = _panVariables1.ManualUpdateRequired;
                    mnuResetData.Enabled = false;
                    mnuResetData.Text = "";
                    mnuSetData.Text = mnuSetData.Enabled ? GRM.GetString("TXT_MENU_UPDATE_VALUES") : string.Empty;
                }
                else if (tabControl1.TabPages[tabControl1.SelectedIndex] == tabVariables2)
                {
                    mnuSetData.Enabled = _panVariables2.ManualUpdateRequired;
                    mnuResetData.Enabled = false;
                    mnuResetData.Text = "";
                    mnuSetData.Text = mnuSetData.Enabled ? GRM.GetString("TXT_MENU_UPDATE_VALUES") : string.Empty;
                }
                else if (tabControl1.TabPages[tabControl1.SelectedIndex] == tabSignals)
                {
                    mnuSetData.Enabled = _bUAS_WriteSignals && _panSignals.SignalChangeable;
                    mnuResetData.Enabled = _bUAS_WriteSignals && _panSignals.SignalChangeable;
                    // check on user authorization: signal writing is allowed?
                    if (_bUAS_WriteSignals && _panSignals.SignalChangeable)
                    {
                        mnuResetData.Text = GRM.GetString("TXT_MENU_RESET");
                        // The Set caption becomes TXT_MENU_123 when the panel reports
                        // SignalEditorRequired, and TXT_MENU_SET otherwise.
                        mnuSetData.Text = GRM.GetString(_panSignals.SignalEditorRequired ? "TXT_MENU_123" : "TXT_MENU_SET");
                    }
                    else
                    {
                        mnuSetData.Text = string.Empty;
                        mnuResetData.Text = string.Empty;
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.ReThrowException(this, "UpdateMenuButtons", e);
                throw;
            }
        }

        /// <summary>
        /// Copies the station's current state into the lamps. The check box and the enable lamp
        /// both follow Enabled, so whichever one is visible is correct. Errors are handled here and
        /// not rethrown, because this also runs from station events.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void UpDateStatus()
        {
            try
            {
                ledInStation.Value = _theStation.RobotInsideStation;
                ledStationReady.Value = _theStation.StatusReady;
                ledStationBusy.Value = _theStation.StatusBusy;
                ledStationFault.Value = _theStation.StatusError;
                chkStationEnabled.Checked = _theStation.Enabled;
                ledStationEnabled.Value = chkStationEnabled.Checked;
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(this, "UpDateStatus", e);
            }
        }

        /// <summary>
        /// What it does depends on the selected tab. On signals it writes the selected output and
        /// reports failures in the General category. On a variables tab it writes the edited value
        /// and reports failures in the Info category. On the status tab it does nothing.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void mnuSetData_Click(object sender, EventArgs e)
        {
            // Guards against a selected index beyond the pages that remain after tabs were
            // removed.
            if (tabControl1.TabPages.Count > tabControl1.SelectedIndex)
            {
                if (tabControl1.TabPages[tabControl1.SelectedIndex] == tabSignals)
                {
                    try
                    {
                        _panSignals.SetOutputSignal();
                    }
                    catch (Exception ex)
                    {
                        ErrLog.ShowErrorMessage(this, ErrorCategory.General, "ViewStationdata.mnuSetData_Click",
                            GRM.GetString("TXT_ERR_WRITE_SIGNAL"), ex);
                    }
                }
                else
                {
                    try
                    {
                        if (tabControl1.TabPages[tabControl1.SelectedIndex] == tabVariables1)
                        {
                            _panVariables1.UpdateValue();
                        }
                        else if (tabControl1.TabPages[tabControl1.SelectedIndex] == tabVariables2)
                        {
                            _panVariables2.UpdateValue();
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrLog.ShowErrorMessage(this, ErrorCategory.Info, "ViewStationData.mnuSetData_Click",
                            GRM.GetString("TXT_ERR_STATION_UPDATE_VAR"), ex);
                    }
                }
            }
        } // End Of mnuSetData_Click

        /// <summary>
        /// Acts only on the signals tab. UpdateMenuButtons keeps Reset disabled on every other tab.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void mnuResetData_Click(object sender, EventArgs e)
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
                ErrLog.ShowErrorMessage(this, ErrorCategory.Info, "ViewStationData.mnuResetData_Click",
                    GRM.GetString("TXT_ERR_WRITE_SIGNAL"), ex);
            }
        }
        
        /// <summary>
        /// Handles one item of the applications sub-menu. The item's Index, set when the item was
        /// created, selects the ExternalApps entry. As with a single application, the view is
        /// deactivated while the application is shown; ExternalApps_ApplicationClosed activates it
        /// again when the application closes, and the catch block when it fails to start.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void mnuExternalApp_Click(object sender, EventArgs e)
        {
            var button = sender as MenuItem;
            if (button != null)
            {
                // appInfo is read before ShowMe, so the error message can name the application
                // even when ShowMe throws.
                string appInfo = string.Empty;
                try
                {
                    int index = button.Index;
                    appInfo = _theStation.ExternalApps[index].AppInfo;
                    Deactivate();
                    _theStation.ExternalApps[index].ShowMe(this);
                    // The handler is subscribed only after ShowMe succeeds, and it removes itself
                    // when it runs.
                    _theStation.ExternalApps.ApplicationClosed += ExternalApps_ApplicationClosed;
                    if (!_theStation.ExternalApps[index].IsValid)
                    {
                        button.Enabled = false;
                    }
                }
                catch (Exception ex)
                {
                    // After any failure the item stays disabled for as long as this form exists.
                    button.Enabled = false;
                    ErrLog.ShowErrorMessage(this, ErrorCategory.Info, "ViewStationData.mnuExternalApp_Click",
                        string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            GRM.GetString("TXT_ERR_START_EXT_APP"), appInfo), ex);
                    Activate();
                }
            }
        }

        /// <summary>
        /// Handles the button when there is exactly one application. It deactivates the view before
        /// showing the application. The view is activated again either by
        /// ExternalApps_ApplicationClosed or, on failure, in the catch block below.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void mnuApplications_Click(object sender, EventArgs e)
        {
            string appInfo = string.Empty;
            try
            {
                try
                {
                    // The count check protects the use of index 0 below.
                    if (_theStation.ExternalApps.Count > 0)
                    {
                        // appInfo is kept before ShowMe, so the error text can name the
                        // application even if ShowMe fails.
                        appInfo = _theStation.ExternalApps[0].AppInfo;    // save current info to get access to the name even when error occurs
                        Cursor.Current = Cursors.WaitCursor;
                        Deactivate();
                        _theStation.ExternalApps[0].ShowMe(this);
                        // The closed event is subscribed only after ShowMe returns. If ShowMe
                        // throws, there is no subscription, so the catch block must call Activate
                        // itself.
                        _theStation.ExternalApps.ApplicationClosed += ExternalApps_ApplicationClosed;
                        if (!_theStation.ExternalApps[0].IsValid)
                        {
                            mnuApplications.Enabled = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    mnuApplications.Enabled = false;
                    ErrLog.ShowErrorMessage(this, ErrorCategory.Info, "ViewStationData.mnuExternalApp_Click",
                        string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        GRM.GetString("TXT_ERR_START_EXT_APP"), appInfo), ex);
                    // Restores the subscriptions that Deactivate removed above, because no closed
                    // event will come after a failed start.
                    Activate();
                }
            }
            finally
            {
                // The outer finally resets the cursor on every path, including after the catch
                // block has run.
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Removes itself, so each subscription made at a launch fires only once. The finally block
        /// calls Activate even if removing the handler fails.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void ExternalApps_ApplicationClosed(object sender, EventArgs e)
        {
            try
            {
                _theStation.ExternalApps.ApplicationClosed -= ExternalApps_ApplicationClosed;
            }
            catch(Exception ex)
            {
                ExceptionHandler.HandleException(this, "ExternalApps_ApplicationClosed", ex);
            }
            finally
            {
                Activate();
            }
        }
        
        /// <summary>
        /// Deactivate must come before CloseMe so that the station and panel events are
        /// unsubscribed before the form closes.
        /// </summary>
        private void mnuBack_Click(object sender, EventArgs e)
        {
            Deactivate();
            CloseMe();
        } // End Of mnuBackItem_Click

        /// <summary>
        /// Both station events arrive here. When they are raised off the UI thread, Invoke calls
        /// this handler again on the UI thread with the same arguments and blocks until it
        /// finishes. Only the UI-thread call reaches UpDateStatus.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _station_StationDataChanged(object sender, EventArgs e)
        {
            try
            {
                if (InvokeRequired)
                {
                    Invoke(new EventHandler(_station_StationDataChanged), new[] { sender, e });
                }
                else
                {
                    UpDateStatus();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "_station_StationDataChanged", ex);
            }
		
        } // End Of _station_StationDataChanged

        /// <summary>
        /// Asks for confirmation and changes nothing itself. The two calls differ in their last
        /// argument: false when the station is enabled, true when it is disabled. That matches the
        /// value MsgBox_ActivateStation_Closed takes from e.State and writes back on Yes.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void chkStationActive_Click(object sender, EventArgs e)
        {
            try
            {
                if (_theStation.Enabled)
                {
                    GTPUMessageBox.Show(
                        this,
                        MsgBox_ActivateStation_Closed,
                        string.Format(
                            System.Globalization.CultureInfo.InvariantCulture,
                            GRM.GetString("TXT_STATION_DEACTIVATE"),
                            _theStation.Label),
                        GRM.GetString("TXT_STATION_DEACTIVATE_HEADER"),
                        MessageBoxIcon.Question,
                        MessageBoxButtons.YesNo,
                        false,
                        false);
                }
                else
                {
                    GTPUMessageBox.Show(
                        this,
                        MsgBox_ActivateStation_Closed,
                        string.Format(
                            System.Globalization.CultureInfo.InvariantCulture,
                            GRM.GetString("TXT_STATION_ACTIVATE"),
                            _theStation.Label),
                        GRM.GetString("TXT_STATION_ACTIVATE_HEADER"),
                        MessageBoxIcon.Question,
                        MessageBoxButtons.YesNo,
                        false,
                        true);

                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "chkStationActive_Click", ex);
            }
        }

        /// <summary>
        /// Only a Yes answer writes Enabled to the station. The finally block always copies the
        /// station's actual state back to the check box and the lamp. So a declined or failed
        /// change puts the check box back to the real state, whatever it shows after the click.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void MsgBox_ActivateStation_Closed(object sender, MessageBoxEventArgs e)
        {
            try
            {
                if (e.DialogResult == DialogResult.Yes)
                {
                    _theStation.Enabled = (bool) e.State;
                }
            }
            catch (Exception ex)
            {
                ErrLog.ShowErrorMessage(this, ErrorCategory.Controller, "ViewStationData.MsgBox_ActivateStation_Closed",
                        GRM.GetString("TXT_ERR_STATION_ACTIVATE"), ex);
            }
            finally
            {
                chkStationEnabled.Checked = _theStation.Enabled;
                ledStationEnabled.Value = _theStation.Enabled;
            }
        }

        /// <summary>
        /// The signal panel's access mode decides which Set and Reset states UpdateMenuButtons
        /// chooses. The handler moves to the UI thread first, the same way
        /// _station_StationDataChanged does.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _panSignals_SignalAccessModeChanged(object sender, EventArgs e)
        {
            try
            {
                if (InvokeRequired)
                {
                    Invoke(new EventHandler(_panSignals_SignalAccessModeChanged), new[] {sender, e});
                }
                else
                {
                    UpdateMenuButtons();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "_panSignals_SignalAccessModeChanged", ex);
            }
        }

        /// <summary>
        /// Every tab switch recomputes the Set and Reset buttons for the new page.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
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

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        ///  true if managed resources should be disposed; otherwise, false.
        /// </param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void Dispose(bool disposing)
        {
            // The IsDisposed check makes a repeated Dispose skip the cleanup. Each panel is set to
            // null after it is disposed, so any later Activate or Deactivate skips it.
            // base.Dispose runs on every call.
            if (!IsDisposed)
            {
                if (disposing)
                {
                    try
                    {
                        if (_panStationStatus != null)
                        {
                            _panStationStatus.Dispose();
                            _panStationStatus = null;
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
                        _theStation = null;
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


        /// <summary>
        /// Lays out the designer controls. The caption texts set here are replaced by
        /// InitializeText. TabPages receives status, variables 1, variables 2 and signals in that
        /// order, which is the tab order that SelectedIndex refers to. The image list order gives
        /// image index 0 for status, 1 for both variable tabs and 2 for signals. The enable check
        /// box and the enable lamp share one location, and the lamp starts hidden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewStationData));
            this.mnuSetData = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.mnuResetData = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.tabControl1 = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabControl();
            this.tabStatus = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage();
            this.lblStationDescriptionText = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.lblStationNameText = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.lblDescription = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.lblStationName = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.ledStationFault = new DRAVEVIO.Robotics.Tps.Windows.Forms.Led();
            this.ledStationBusy = new DRAVEVIO.Robotics.Tps.Windows.Forms.Led();
            this.ledStationReady = new DRAVEVIO.Robotics.Tps.Windows.Forms.Led();
            this.ledInStation = new DRAVEVIO.Robotics.Tps.Windows.Forms.Led();
            this.ledStationEnabled = new DRAVEVIO.Robotics.Tps.Windows.Forms.Led();
            this.chkStationEnabled = new DRAVEVIO.Robotics.Tps.Windows.Forms.CheckBox();
            this.tabSignals = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage();
            this.tabVariables2 = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage();
            this.tabVariables1 = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage();
            this.imlTabPage = new System.Windows.Forms.ImageList();
            this.mnuBack = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.mnuApplications = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.tabControl1.SuspendLayout();
            this.tabStatus.SuspendLayout();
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
            this.tabControl1.Controls.Add(this.tabSignals);
            this.tabControl1.Controls.Add(this.tabVariables2);
            this.tabControl1.Controls.Add(this.tabVariables1);
            this.tabControl1.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            this.tabControl1.ImageList = this.imlTabPage;
            this.tabControl1.Location = new System.Drawing.Point(1, 26);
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
            this.tabStatus.Controls.Add(this.lblStationDescriptionText);
            this.tabStatus.Controls.Add(this.lblStationNameText);
            this.tabStatus.Controls.Add(this.lblDescription);
            this.tabStatus.Controls.Add(this.lblStationName);
            this.tabStatus.Controls.Add(this.ledStationFault);
            this.tabStatus.Controls.Add(this.ledStationBusy);
            this.tabStatus.Controls.Add(this.ledStationReady);
            this.tabStatus.Controls.Add(this.ledInStation);
            this.tabStatus.Controls.Add(this.ledStationEnabled);
            this.tabStatus.Controls.Add(this.chkStationEnabled);
            this.tabStatus.ImageIndex = 0;
            this.tabStatus.Location = new System.Drawing.Point(0, 40);
            this.tabStatus.Size = new System.Drawing.Size(638, 280);
            this.tabStatus.TabIndex = 1;
            this.tabStatus.Text = "Status";
            // 
            // lblStationDescriptionText
            // 
            this.lblStationDescriptionText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblStationDescriptionText.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11;
            this.lblStationDescriptionText.Location = new System.Drawing.Point(299, 61);
            this.lblStationDescriptionText.Multiline = true;
            this.lblStationDescriptionText.Size = new System.Drawing.Size(325, 55);
            this.lblStationDescriptionText.TabIndex = 9;
            this.lblStationDescriptionText.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.lblStationDescriptionText.Title = "xxx";
            this.lblStationDescriptionText.WordWrap = true;
            // 
            // lblStationNameText
            // 
            this.lblStationNameText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblStationNameText.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11;
            this.lblStationNameText.Location = new System.Drawing.Point(299, 21);
            this.lblStationNameText.Multiline = true;
            this.lblStationNameText.Size = new System.Drawing.Size(315, 24);
            this.lblStationNameText.TabIndex = 8;
            this.lblStationNameText.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.lblStationNameText.Title = "xxx";
            // 
            // lblDescription
            // 
            this.lblDescription.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblDescription.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
            this.lblDescription.Location = new System.Drawing.Point(158, 61);
            this.lblDescription.Multiline = true;
            this.lblDescription.Size = new System.Drawing.Size(135, 18);
            this.lblDescription.TabIndex = 7;
            this.lblDescription.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.lblDescription.Title = "Beschreibung:";
            // 
            // lblStationName
            // 
            this.lblStationName.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblStationName.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
            this.lblStationName.Location = new System.Drawing.Point(158, 21);
            this.lblStationName.Multiline = true;
            this.lblStationName.Size = new System.Drawing.Size(100, 24);
            this.lblStationName.TabIndex = 6;
            this.lblStationName.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.lblStationName.Title = "Station:";
            // 
            // ledStationFault
            // 
            this.ledStationFault.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ledStationFault.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
            this.ledStationFault.IndeterminateImage = null;
            this.ledStationFault.Location = new System.Drawing.Point(316, 224);
            this.ledStationFault.OffImage = null;
            this.ledStationFault.OffValue = ((object)(false));
            this.ledStationFault.OnImage = null;
            this.ledStationFault.OnValue = ((object)(true));
            this.ledStationFault.Size = new System.Drawing.Size(308, 36);
            this.ledStationFault.TabIndex = 4;
            this.ledStationFault.Text = "Störung";
            // 
            // ledStationBusy
            // 
            this.ledStationBusy.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ledStationBusy.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
            this.ledStationBusy.IndeterminateImage = null;
            this.ledStationBusy.Location = new System.Drawing.Point(316, 181);
            this.ledStationBusy.OffImage = null;
            this.ledStationBusy.OffValue = ((object)(false));
            this.ledStationBusy.OnImage = null;
            this.ledStationBusy.OnValue = ((object)(true));
            this.ledStationBusy.Size = new System.Drawing.Size(308, 36);
            this.ledStationBusy.TabIndex = 3;
            this.ledStationBusy.Text = "Station nicht bereit für Roboter";
            // 
            // ledStationReady
            // 
            this.ledStationReady.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ledStationReady.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
            this.ledStationReady.IndeterminateImage = ((System.Drawing.Image)(resources.GetObject("ledStationReady.IndeterminateImage")));
            this.ledStationReady.Location = new System.Drawing.Point(316, 139);
            this.ledStationReady.OffImage = null;
            this.ledStationReady.OffValue = ((object)(false));
            this.ledStationReady.OnImage = null;
            this.ledStationReady.OnValue = ((object)(true));
            this.ledStationReady.Size = new System.Drawing.Size(308, 36);
            this.ledStationReady.TabIndex = 2;
            this.ledStationReady.Text = "Station bereit für Roboter";
            this.ledStationReady.Value = ((object)(-1));
            // 
            // ledInStation
            // 
            this.ledInStation.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ledInStation.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
            this.ledInStation.IndeterminateImage = null;
            this.ledInStation.Location = new System.Drawing.Point(43, 224);
            this.ledInStation.OffImage = null;
            this.ledInStation.OffValue = ((object)(false));
            this.ledInStation.OnImage = null;
            this.ledInStation.OnValue = ((object)(true));
            this.ledInStation.Size = new System.Drawing.Size(303, 36);
            this.ledInStation.TabIndex = 0;
            this.ledInStation.Text = "Roboter in Station";
            // 
            // ledStationEnabled
            // 
            this.ledStationEnabled.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ledStationEnabled.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
            this.ledStationEnabled.IndeterminateImage = null;
            this.ledStationEnabled.Location = new System.Drawing.Point(43, 165);
            this.ledStationEnabled.OffImage = null;
            this.ledStationEnabled.OffValue = ((object)(false));
            this.ledStationEnabled.OnImage = null;
            this.ledStationEnabled.OnValue = ((object)(true));
            this.ledStationEnabled.Size = new System.Drawing.Size(287, 36);
            this.ledStationEnabled.TabIndex = 10;
            this.ledStationEnabled.Text = "Station enabled";
            this.ledStationEnabled.Visible = false;
            // 
            // chkStationEnabled
            // 
            this.chkStationEnabled.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.chkStationEnabled.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
            this.chkStationEnabled.Location = new System.Drawing.Point(43, 165);
            this.chkStationEnabled.Size = new System.Drawing.Size(303, 36);
            this.chkStationEnabled.TabIndex = 1;
            this.chkStationEnabled.Text = "Station active";
            this.chkStationEnabled.Click += new System.EventHandler(this.chkStationActive_Click);
            // 
            // tabSignals
            // 
            this.tabSignals.ImageIndex = 2;
            this.tabSignals.Location = new System.Drawing.Point(0, 40);
            this.tabSignals.Size = new System.Drawing.Size(638, 280);
            this.tabSignals.TabIndex = 3;
            this.tabSignals.Text = "Signale";
            // 
            // tabVariables2
            // 
            this.tabVariables2.ImageIndex = 1;
            this.tabVariables2.Location = new System.Drawing.Point(0, 40);
            this.tabVariables2.Size = new System.Drawing.Size(638, 280);
            this.tabVariables2.TabIndex = 4;
            this.tabVariables2.Text = "Variablen 2";
            // 
            // tabVariables1
            // 
            this.tabVariables1.ImageIndex = 1;
            this.tabVariables1.Location = new System.Drawing.Point(0, 40);
            this.tabVariables1.Size = new System.Drawing.Size(638, 280);
            this.tabVariables1.TabIndex = 2;
            this.tabVariables1.Text = "Variablen 1";
            // 
            // imlTabPage
            // 
            this.imlTabPage.ImageSize = new System.Drawing.Size(24, 24);
            this.imlTabPage.Images.Clear();
            this.imlTabPage.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.imlTabPage.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            this.imlTabPage.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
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
            // mnuApplications
            // 
            this.mnuApplications.Checked = false;
            this.mnuApplications.DockToRight = true;
            this.mnuApplications.Enabled = true;
            this.mnuApplications.Image = ((System.Drawing.Image)(resources.GetObject("mnuApplications.Image")));
            this.mnuApplications.ImageSelected = null;
            this.mnuApplications.Index = 2;
            this.mnuApplications.Pressed = false;
            this.mnuApplications.Width = 128;
            // 
            // ViewStationData
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.tabControl1);
            this.MainMenu.MenuItems.Add(this.mnuSetData);
            this.MainMenu.MenuItems.Add(this.mnuResetData);
            this.MainMenu.MenuItems.Add(this.mnuApplications);
            this.MainMenu.MenuItems.Add(this.mnuBack);
            this.Size = new System.Drawing.Size(640, 390);
            this.Text = "Stationsdaten";
            this.Controls.SetChildIndex(this.tabControl1, 0);
            this.tabControl1.ResumeLayout(false);
            this.tabStatus.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Runs in the private constructor right after InitializeComponent, so every caption comes
        /// from GRM. The variable tab titles set here may be changed again by CreateVariablePage2.
        /// </summary>
        private void InitializeText()
        {
            mnuSetData.Text = GRM.GetString("TXT_MENU_SET");
            mnuResetData.Text = GRM.GetString("TXT_MENU_RESET");
            lblDescription.Title = GRM.GetString("TXT_STATION_DESCRIPTION");
            lblStationName.Title = GRM.GetString("TXT_STATION_NAME");
            ledStationFault.Text = GRM.GetString("TXT_STATION_LED_ERROR");
            ledStationBusy.Text = GRM.GetString("TXT_STATION_LED_BUSY");
            ledStationReady.Text = GRM.GetString("TXT_STATION_LED_READY");
            ledStationEnabled.Text = GRM.GetString("TXT_STATION_ACTIVE");
            chkStationEnabled.Text = GRM.GetString("TXT_STATION_ACTIVE");
            ledInStation.Text = GRM.GetString("TXT_STATION_LED_INSIDE");
            tabVariables1.Text = GRM.GetString("TXT_STATION_TAB_VARIABLES");
            tabVariables2.Text = GRM.GetString("TXT_STATION_TAB_VARIABLES2");
            tabSignals.Text = GRM.GetString("TXT_STATION_TAB_SIGNALS");
        }

        
        #region Implementation of ITpsViewActivation

        /// <summary>
        /// Activates the view
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Activate()
        {
            // Every call adds event subscriptions, so each Activate must be paired with a
            // Deactivate. The constructor calls it, as do ExternalApps_ApplicationClosed and a
            // failed application launch. Both station events share one handler. Panels that
            // were never built are null and are skipped. Errors are handled here and not rethrown.
            try
            {
                if (_theStation != null)
                {
                    _theStation.StationdataChanged += _station_StationDataChanged;
                    _theStation.State.StatusSignalChanged += _station_StationDataChanged;
                    _theStation.Task.Controller.StartUpdateTimer2();
                    if (_theStation.ExternalApps != null)
                    {
                        _theStation.ExternalApps.Activate();
                    }
                }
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
                    // This subscription is removed again in Deactivate before that panel is
                    // deactivated.
                    _panSignals.SignalAccessModeChanged += _panSignals_SignalAccessModeChanged;
                    _panSignals.Activate();
                }
                if (_panStationStatus != null)
                {
                    _panStationStatus.Activate();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "Activate", ex);
            }
        }

        /// <summary>
        /// Deactivates the view
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Deactivate()
        {
            // Removes the subscriptions and deactivates the same parts that Activate handles.
            // After Dispose has cleared the station and the panels, it does nothing.
            try
            {
                if (_theStation != null)
                {
                    _theStation.StationdataChanged -= _station_StationDataChanged;
                    _theStation.State.StatusSignalChanged -= _station_StationDataChanged;
                    if (_theStation.ExternalApps != null)
                    {
                        _theStation.ExternalApps.Deactivate();
                    }
                }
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
                    _panSignals.SignalAccessModeChanged -= _panSignals_SignalAccessModeChanged;
                    _panSignals.Deactivate();
                }
                if (_panStationStatus != null)
                {
                    _panStationStatus.Deactivate();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "Deactivate", ex);
            }
        }

        #endregion
    } // End Of ViewStationData //
} // End Of Namespace
