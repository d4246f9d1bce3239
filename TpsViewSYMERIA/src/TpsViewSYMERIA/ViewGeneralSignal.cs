/*
 * Shows one robot task's signal pages as tabs, with one SignalPanel per tab, and drives the Set,
 * Reset, Refresh, Task and Back menu items. The private constructor builds the form, reads the
 * write-signals grant once and builds the task-switch submenu. The public constructor then creates
 * enough tabs and panels for the largest page count of any task and fills them for the given task.
 * Switching task and refreshing both follow the same sequence: deactivate the panels, refill them
 * through UpdateSignalPages, then reactivate them. The Set and Reset items are recomputed by
 * UpdateMenuButtons after every refill, on every tab change and whenever a panel's access mode
 * changes.
 */
using System;
using String = System.String;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Globalization;

using System.Resources;
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Tps.Resources;

namespace TpsViewSYMERIA
{
    /// <summary>
    /// Implements the View Tasks with General Signals. Both general input and general output views
    /// implement in this class. Also General Access signals are handling.
    /// </summary>
    class ViewGeneralSignal : DRAVEVIO.Robotics.Tps.Windows.Forms.TpsForm, ITpsViewActivation
    {

        // Menu item for setting a general signal.
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuSetSignal;
        // Menu item for resetting a general signal.
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuResetSignal;
        // Menu item for refreshing a general signal view.
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuRefresh;
        // Menu item for changing the view to the specified task.
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuSelectTask;
        // Menu item for returning to program pointer view.
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuBack;
        // Tabcontrol positioned in the form.  Holds all the Signal Pages
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TabControl tabControl;

        // Menu items for changing the view specific task
        DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem[] _mnuRobotTask;

        // Tabpage that are placed in the tabcontrol
        Collection<DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage> _tabSignalPageList;
        // Signalpanel that are placed on the tabpage.  Contains one signal page.
        Collection<SignalPanel> _panSignalViewList;

        // References to rapid kernel and rapid task.
        RapidTask _rapTask;
        /// <summary>
        /// Singleton kernel from RapidKernel.GetInstance. Its task count and task list size the
        /// task submenu, size the signal pages, and supply the task chosen in mnuSelectTask_Click.
        /// </summary>
        RapidKernel _rapKernel;
        // Holds all the controls and components that the view needs
        private System.ComponentModel.IContainer components;
        // True if write signal is granted.
        readonly bool _bUAS_WriteSignals;

        //===================================================================================
        /// <summary>
        /// Hidden constructor, cannot use it.
        /// </summary>
        private ViewGeneralSignal()
        {
            try
            {
                // The info message stays visible while the view is built and is cleared in the
                // public constructor's finally block and again on Load.
                MessageHandling.ShowInfoMsg(GRM.GetString("TXT_INFO_SIGNALS"));

                ///
                /// Initialize the form.
                ///
                InitializeComponent();
                // This must follow InitializeComponent, because the menu items it captions are
                // created there. It replaces the designer captions with the strings looked up by
                // key.
                InitializeText();

                ///
                /// Setup  menu item y events.
                ///
                mnuSetSignal.Click += new System.EventHandler(mnuSetSignal_Click);
                // Only the fixed menu items are wired here. Each task item in the submenu gets its
                // own Click handler in CreateTaskSelectMenu.
                mnuResetSignal.Click += new System.EventHandler(mnuResetSignal_Click);
                mnuRefresh.Click += new System.EventHandler(mnuRefresh_Click);
                mnuBack.Click += new System.EventHandler(mnuBack_Click);


                ///
                /// Create local reference to rapid kernel.
                ///
                _rapKernel = RapidKernel.GetInstance();

                // The grant is read once and kept in a readonly field, so UpdateMenuButtons uses
                // the value from the moment the view was opened for the view's whole lifetime.
                _bUAS_WriteSignals = UserAuthorization.CheckApplicationGrant(ApplicationGrant.WriteSignals);

                // This needs _rapKernel, which is assigned just above, because the task count and
                // robot names come from it.
                CreateTaskSelectMenu();

                ///
                /// Set buttons to inactive and hide the text on the buttons. The text is activated
                /// and restored when a signalpage becomes the active one.
                ///
                this.mnuSetSignal.Enabled = false;
                // Set and Reset start disabled and blank. They get a caption only when
                // UpdateMenuButtons finds a selected panel whose signal can be changed and the
                // grant allows writing.
                this.mnuResetSignal.Enabled = false;
                this.mnuSetSignal.Text = string.Empty;
                this.mnuResetSignal.Text = string.Empty;
            }
            catch (Exception ex)
            {
                // The helper is given the exception first, and the bare throw then rethrows the
                // same exception with its original stack trace, so construction still fails.
                ExceptionHandler.ReThrowException(this, "ViewGeneralSignal", ex);
                throw;
            }
        }
        //===================================================================================
        /// <summary>
        /// This is the entry point for the view.
        /// </summary>
        public ViewGeneralSignal(RapidTask task)
            : this()
        {
            try
            {
                // The task must be stored before the two page calls, because UpdateSignalPages
                // returns without filling anything while _rapTask is null.
                _rapTask = task;
                // The robot name is placed into the title format string looked up under
                // TXT_GSP_TITLE; UpdateSignalPages and mnuSelectTask_Click set the same title
                // again.
                this.Text = string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_GSP_TITLE"), _rapTask.RobotName);
                // Tabs and panels are created for the maximum page count over all tasks, so a
                // later task switch can reuse them instead of building new ones.
                CreateSignalPages();
                // Fills the pre-built panels with the signals of this task, hides surplus or empty
                // tabs and finally updates the Set and Reset items.
                UpdateSignalPages();

                // Disables the submenu item of the task now shown; it has no effect when there is
                // only one task, because the submenu is then empty.
                UpdateTaskSelectMenu();
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "ViewGeneralSignal", ex);
                throw;
            }
            finally
            {
                // This runs even when construction threw. Activate tolerates a null panel list, so
                // it simply does nothing if no pages were created.
                Activate();
                MessageHandling.ClearInfoMsg();
            }
        }

        //===================================================================================
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void Dispose(bool disposing)
        {
            // The IsDisposed guard turns a repeated Dispose call into a no-op, so the panels and
            // the base form are released only once.
            if (!this.IsDisposed)
            {

                try
                {
                    // Panels, event handlers and references are released only on an explicit
                    // Dispose, but base.Dispose runs in every case from the finally block.
                    if (disposing)
                    {
                        // Do not use std style of dispose for subcomponents.
                        // Since this class overwrite the base class, the style is different.

                        try
                        {

                            // Delete panels, tabpages and tabcontrol for signalpages.
                            DeleteAllSignalPages();

                            /// Clear manually added menu events.
                            ///
                            mnuSetSignal.Click -= new System.EventHandler(this.mnuSetSignal_Click);
                            mnuResetSignal.Click -= new System.EventHandler(this.mnuResetSignal_Click);
                            mnuBack.Click -= new System.EventHandler(this.mnuBack_Click);

                            // Dropping these references leaves RapidTask returning null after
                            // disposal.
                            _rapTask = null;
                            _rapKernel = null;
                        }
                        catch (Exception ex)
                        {
                            // A failure while tearing down pages or handlers is handled and not
                            // rethrown, so components and the base form are still disposed.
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

        //===================================================================================
        /// <summary>
        /// Set texts to buttons etc.
        /// </summary>
        private void InitializeText()
        {
            // Sets the localized captions; the constructor then blanks Set and Reset again until a
            // changeable panel is selected.
            mnuSetSignal.Text = GRM.GetString("TXT_MENU_SET");
            mnuResetSignal.Text = GRM.GetString("TXT_MENU_RESET");
            mnuSelectTask.Text = GRM.GetString("TXT_MENU_TASK");
        }


        //===================================================================================
        /// <summary>
        /// Delete all panels, tabpages and tabcontrol for the signalpages.
        /// </summary>
        private void DeleteAllSignalPages()
        {
            // Tabs are detached from the control first, then each panel is unhooked and disposed,
            // then the tab pages are disposed. Both lists end as null, so Activate, Deactivate and
            // UpdateSignalPages skip them afterwards.
            try
            {
                // Stop rendering the page when no changes have been made.
                this.SuspendLayout();
                tabControl.SuspendLayout();

                // Remove "old" signalpages and panels.
                while (tabControl.TabPages.Count > 0)
                {
                    // Removing index 0 over and over empties the control no matter how many tabs
                    // it holds.
                    tabControl.RemoveTabPage(0);
                }
                // Delete all "old" panels
                if (_panSignalViewList != null)
                {
                    foreach (SignalPanel pan in _panSignalViewList)
                    {
                        if (pan != null)
                        {
                            // Remove the access mode event handler.
                            pan.SignalAccessModeChanged -= new EventHandler(_panSignals_SignalAccessModeChanged);
                            // The access-mode handler is removed before disposal, so a disposed
                            // panel no longer triggers UpdateMenuButtons.
                            pan.Dispose();
                        }
                    }
                    _panSignalViewList.Clear();
                    _panSignalViewList = null;
                }
                // Delete all "old" tab pages
                if (_tabSignalPageList != null)
                {
                    foreach (DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage tabPage in _tabSignalPageList)
                    {
                        if (tabPage != null)
                        {
                            tabPage.Dispose();
                        }
                    }
                    _tabSignalPageList.Clear();
                    _tabSignalPageList = null;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "DeleteAllSignalPages", ex);
                throw;
            }
            finally
            {
                // Layout is resumed in finally, so a failure during removal does not leave the
                // form with its layout suspended.
                tabControl.ResumeLayout();
                this.ResumeLayout();
            }
        }


        /// <summary>
        /// Creates the menu items for all tasks to be selectable.
        /// </summary>
        void CreateTaskSelectMenu()
        {
            try
            {
                // With zero or one task there is nothing to switch to. The Task caption is blanked
                // and _mnuRobotTask stays null.
                if (_rapKernel.RapidTaskCount <= 1)
                {
                    mnuSelectTask.Text = "";
                }
                else
                {
                    // There is one item per task, and each item's position, Index and RapidTasks
                    // index are equal. mnuSelectTask_Click relies on this by reading Index back.
                    // For example, with three tasks the items get Index 0, 1 and 2.
                    _mnuRobotTask = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem[_rapKernel.RapidTaskCount];
                    for (int task = 0; task < _mnuRobotTask.Length; task++)
                    {
                        _mnuRobotTask[task] = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
                        _mnuRobotTask[task].Checked = false;
                        _mnuRobotTask[task].DockToRight = false;
                        _mnuRobotTask[task].Enabled = true;
                        _mnuRobotTask[task].Image = null;
                        _mnuRobotTask[task].ImageSelected = null;
                        _mnuRobotTask[task].Index = task;
                        _mnuRobotTask[task].Pressed = false;
                        _mnuRobotTask[task].Width = 128;
                        // The robot name is the caption, and UpdateTaskSelectMenu matches the
                        // current task by comparing this text with _rapTask.RobotName.
                        _mnuRobotTask[task].Text = _rapKernel.RapidTasks[task].RobotName;
                        _mnuRobotTask[task].Click += new EventHandler(mnuSelectTask_Click);
                        mnuSelectTask.MenuItems.Add(_mnuRobotTask[task]);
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
        /// Updates the selectable task menu list.
        /// </summary>
        void UpdateTaskSelectMenu()
        {
            try
            {
                // No task means nothing is disabled, which is the state after a failed task
                // switch.
                if (_rapTask != null)
                {
                    // Update enable
                    for (int task = 0; task < mnuSelectTask.MenuItems.Count; task++)
                    {
                        // The loop bound is the submenu count, which is zero for a single task, so
                        // the null _mnuRobotTask array is never indexed. For example, with robots
                        // A and B and A shown, item 0 is disabled and item 1 is enabled.
                        _mnuRobotTask[task].Enabled = _mnuRobotTask[task].Text != _rapTask.RobotName;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "UpdateTaskSelectMenu", ex);
                throw;
            }
        }


        //===================================================================================
        /// <summary>
        /// Create tabs for the actual task. The number of tabs should be the same as the
        /// number of signal pages. Also creates signalpanels and place them in the tabs.
        /// </summary>
        private void CreateSignalPages()
        {
            try
            {
                // Takes the maximum page count over every task, not just the shown one. For
                // example, tasks with 2, 4 and 3 pages give 4 tabs and 4 panels.
                int numberOfPages = 0;
                // Determine max number of signalpanes for all tasks
                for (int i = 0; i < _rapKernel.RapidTaskCount; i++)
                {
                    if (_rapKernel.RapidTasks[i].SignalPages.Count > numberOfPages)
                    {
                        numberOfPages = _rapKernel.RapidTasks[i].SignalPages.Count;
                    }
                }
                // With no pages anywhere both lists stay null; UpdateSignalPages then returns
                // early and Activate and Deactivate do nothing.
                if (numberOfPages > 0)
                {
                    _tabSignalPageList = new Collection<DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage>();
                    _panSignalViewList = new Collection<SignalPanel>();

                    // What the heck... we do not want to re-order the control for each change
                    // that is made (They go all over the place)...
                    tabControl.SuspendLayout();
                    // Maximum number of pages to display

                    for (int i = 0; i < numberOfPages; i++)
                    {
                        // Pages are added in order 0, 1, 2 and so on, so each page's position in
                        // both lists equals its page index.
                        AddSignalPage(i);
                    }
                }
                // Resumes layout without forcing an immediate layout pass.
                this.tabControl.ResumeLayout(false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "CreateSignalPages", ex);
                throw;
            }
        }

        /// <summary>
        /// Add one complete signal page. tabpage with signalpanel
        /// </summary>
        /// <param name="iPage"></param>
        private void AddSignalPage(int iPage)
        {
            try
            {
                // The tab page and its panel are appended at the end of their lists, so the list
                // position, not iPage, decides which page index they serve. Callers add pages in
                // increasing order to keep the two aligned.
                DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage tabPage = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage();
                _tabSignalPageList.Add(tabPage);
                tabPage.ImageIndex = -1;
                tabPage.Location = new System.Drawing.Point(0, 40);
                tabPage.Size = new System.Drawing.Size(637, 275);
                tabPage.TabIndex = iPage;
                // This first caption comes from the zero-based iPage. UpdateSignalPages later
                // replaces it with the page name or a one-based number.
                tabPage.Text = string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_GSP_PAGE"), iPage);
                tabControl.Controls.Add(tabPage);

                // Create local reference to panel. Much easier to deal with.
                SignalPanel panSignals = new SignalPanel();
                // The panel sits at the same list position as its tab page, which
                // UpdateSignalPages relies on when it fills page n from _panSignalViewList[n].
                _panSignalViewList.Add(panSignals);
                panSignals.SignalChangingInAutoModeAllowed = true;
                // Add event to update the buttons when the access signal changes.
                panSignals.SignalAccessModeChanged += new EventHandler(_panSignals_SignalAccessModeChanged);
                tabPage.Controls.Add(panSignals);
                // The Tag links the tab to its panel, and SelectedSignalPanel reads the panel back
                // from the selected tab through it.
                tabPage.Tag = panSignals;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "AddSignalPage", ex);
                throw;
            }
        }

        //===================================================================================
        /// <summary>
        /// Create tabs for the actual task. The number of tabs should be the same as the
        /// number of signal pages. Also creates signalpanels and place them in the tabs.
        /// </summary>
        private void UpdateSignalPages()
        {
            // Layout is suspended before the try block so the finally block always has a matching
            // resume, even on the early return.
            this.SuspendLayout();
            this.tabControl.SuspendLayout();
            try
            {
                // We have to find out how many signal pages that the controller has in this task.
                if (_rapTask == null ||
                    _rapTask.SignalPages == null ||
                    _panSignalViewList == null)
                {
                    // The early return still runs the finally block, which resumes layout and
                    // updates the menu items.
                    return; // Nothing we can do...
                }
                // New see if we need to delete tab pages and reuse old ones or read on disk.
                // Remove all signals in all active pages.
                for (int iPage = 0; iPage < _panSignalViewList.Count; iPage++)
                {
                    // Every panel is emptied, including those whose tabs are about to be hidden,
                    // so no signals from the previous task remain.
                    _panSignalViewList[iPage].DeleteAllSignals();
                }


                // Add new pages as well
                if (tabControl.TabPages.Count > _rapTask.SignalPages.Count)
                {
                    // remove unused tabs
                    for (int page = tabControl.TabPages.Count - 1; page >= _rapTask.SignalPages.Count; page--)
                    {
                        // Tabs are removed from the end so the lower indexes stay valid. They
                        // leave the control but stay in the lists for reuse. For example, with 4
                        // tabs shown and a task of 2 pages, indexes 3 and then 2 are removed.
                        tabControl.RemoveTabPage(page);
                    }
                }
                else if (tabControl.TabPages.Count < _rapTask.SignalPages.Count)
                {
                    // Hidden tabs are shown again from the lists, and a new one is created only
                    // when the lists are shorter than the task's page count. For example, with 4
                    // pages in the lists, 2 shown and 3 needed, list entry 2 is added back.
                    for (int page = tabControl.TabPages.Count; page < _rapTask.SignalPages.Count; page++)
                    {
                        if (_tabSignalPageList.Count < _rapTask.SignalPages.Count)
                        {
                            // Create a new page
                            AddSignalPage(page);
                        }
                        tabControl.AddTabPage(_tabSignalPageList[page]);
                    }
                }

                // The title is set again here so it also follows refreshes and task switches.
                this.Text = string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_GSP_TITLE"), _rapTask.RobotName);

                // Update pages
                for (int page = _rapTask.SignalPages.Count - 1; page >= 0; page--)
                {
                    // A page with no signals loses its tab, but its panel has already been emptied
                    // above.
                    if (_rapTask.SignalPages[page].Signals.Count == 0)
                    {
                        // Remove empty pages
                        tabControl.RemoveTabPage(page);
                    }
                    else
                    {
                        // Fix valid page name.
                        _tabSignalPageList[page].Text = _rapTask.SignalPages[page].PageName;
                        // With no page name, the caption falls back to a one-based number, so page
                        // index 0 is shown through the TXT_GSP_PAGE format as page 1.
                        if (string.IsNullOrEmpty(_tabSignalPageList[page].Text))
                        {
                            _tabSignalPageList[page].Text = string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_GSP_PAGE"), page + 1);
                        }

                        // Create a local platform object for easier access.
                        SignalPage signalPage = _rapTask.SignalPages[page];
                        // Null or empty signal names are skipped. The panel at the same index as
                        // the page receives the signals.
                        foreach (string signalName in signalPage.Signals)
                        {
                            if (!String.IsNullOrEmpty(signalName))
                            {
                                _panSignalViewList[page].AddSignal(signalName);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "UpdateSignalPages", ex);
                throw;
            }
            finally
            {
                // The menu items are updated last, after layout resumes, so Set and Reset match
                // whichever tab is now selected, even after a failure or the early return.
                tabControl.ResumeLayout();
                this.ResumeLayout();
                UpdateMenuButtons();
            }

        }
        //===================================================================================
        /// <summary>
        /// Sets the enabled and caption for the buttons based upon the access mode.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void UpdateMenuButtons()
        {
            // Set and Reset are enabled only when the grant holds and the selected panel reports
            // SignalChangeable. SignalEditorRequired chooses the Set caption. With no selected
            // panel, both items keep their current state.
            try
            {
                // Update menu buttons.
                SignalPanel panSignals = this.SelectedSignalPanel;
                if (panSignals != null)
                {
                    if (_bUAS_WriteSignals && panSignals.SignalChangeable)
                    {
                        this.mnuSetSignal.Enabled = true;
                        this.mnuResetSignal.Enabled = true;
                        this.mnuResetSignal.Text = GRM.GetString("TXT_MENU_RESET");
                        this.mnuSetSignal.Text = GRM.GetString(panSignals.SignalEditorRequired ? "TXT_MENU_123" : "TXT_MENU_SET"); ;
                    }
                    else
                    {
                        this.mnuSetSignal.Enabled = false;
                        this.mnuResetSignal.Enabled = false;
                        this.mnuSetSignal.Text = string.Empty;
                        this.mnuResetSignal.Text = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                // Display a warning.
                ExceptionHandler.TraceHandledSystemExceptions(this, "SelectedSignalPanel", ex);
                // This can happen, handle it as false.
                this.mnuSetSignal.Enabled = false;
                // A failure while reading the panel is treated like a signal that cannot be
                // changed, so both items are disabled and blanked.
                this.mnuResetSignal.Enabled = false;
                this.mnuSetSignal.Text = string.Empty;
                this.mnuResetSignal.Text = string.Empty;
            }

        }
        //===================================================================================
        /// <summary>
        /// Returns the panel that is displayed in theActual Tab Page
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private SignalPanel SelectedSignalPanel
        {
            get
            {
                try
                {
                    // An index of -1 means no tab is selected, and the upper check covers an index
                    // left past the end after tabs were removed.
                    if ((this.tabControl.SelectedIndex > -1) &&
                        (this.tabControl.TabPages.Count > this.tabControl.SelectedIndex))
                    {
                        // Every tab built by AddSignalPage carries its SignalPanel in Tag, so the
                        // cast yields that panel.
                        return (SignalPanel)tabControl.TabPages[tabControl.SelectedIndex].Tag;
                    }
                }
                catch (Exception ex)
                {
                    // Display a warning.
                    ExceptionHandler.TraceHandledSystemExceptions(this, "SelectedSignalPanel", ex);
                    // This can happen, do not show error message, just return null reference
                }
                // Callers treat null as "no panel selected" and then skip their action.
                return null;
            }
        }

        public RapidTask RapidTask
        {
            get
            {
                // This is null after disposal or after a failed task switch.
                return _rapTask;
            }
        }


        private void ViewGeneralSignal_Load(object sender, EventArgs e)
        {
            // Clears the info message shown by the private constructor once the form has loaded.
            MessageHandling.ClearInfoMsg();
        }

        /// <summary>
        /// Event method for when a new tab is chosen. Handles button enable and
        /// caption for buttons.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.tabControl.SelectedIndex > -1 &&
                    this.tabControl.SelectedIndex < this.tabControl.TabPages.Count)
                {
                    // Recomputes Set and Reset for the panel of the newly selected tab.
                    this.UpdateMenuButtons();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "tabControl_SelectedIndexChanged", ex);
            }
        }
        /// <summary>
        /// Event for changing task.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        void mnuSelectTask_Click(object sender, EventArgs e)
        {
            try
            {
                // First find out which menu item index.
                DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuItem = sender as DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;
                if (mnuItem != null)
                {
                    // Index was set in CreateTaskSelectMenu to the task's position in RapidTasks,
                    // so it selects that task directly.
                    int task = mnuItem.Index;
                    // Choosing the task already shown does nothing; its item is also disabled by
                    // UpdateTaskSelectMenu.
                    if (_rapTask == null || !_rapTask.Equals(_rapKernel.RapidTasks[task]))
                    {
                        // Panels are deactivated before the task is swapped and reactivated after
                        // they are refilled, matching the refresh sequence.
                        Deactivate();
                        _rapTask = _rapKernel.RapidTasks[task];
                        this.Text = string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_GSP_TITLE"), _rapTask.RobotName);
                        this.UpdateSignalPages();
                        this.UpdateTaskSelectMenu();
                        Activate();
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is reported first, and then the task is cleared. With _rapTask null, a
                // later UpdateSignalPages returns early and UpdateTaskSelectMenu disables nothing.
                ErrLog.ShowErrorMessage(this, ErrorCategory.General, "GeneralSignalView.mnuSelectTask_Click", ex);
                // Indicate change of task have failed.
                _rapTask = null;
            }
        }
        /// <summary>
        /// Event for when the access mode changes. This affects if the buttons should be enabled
        /// and what caption they has. Set & Pulse or 1 - 2 - 3
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _panSignals_SignalAccessModeChanged(object d, EventArgs e)
        {
            try
            {
                // Any panel's access-mode change recomputes the items, but UpdateMenuButtons looks
                // only at the selected panel.
                UpdateMenuButtons();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "_panSignals_SignalAccessModeChanged", ex);
            }
        }


        /// <summary>
        /// Event method for when the Set Output button is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void mnuSetSignal_Click(object sender, EventArgs e)
        {
            try
            {
                SignalPanel panSignals = this.SelectedSignalPanel;
                if (panSignals != null)
                {
                    // The selected panel performs the write itself; a failure is reported through
                    // the TXT_ERR_WRITE_SIGNAL message and not rethrown.
                    panSignals.SetOutputSignal();
                }
            }
            catch (Exception ex)
            {
                ErrLog.ShowErrorMessage(this, ErrorCategory.Info, GRM.GetString("TXT_ERR_WRITE_SIGNAL"), ex);
            }
        }

        /// <summary>
        /// Event method for when the Reset Output button is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void mnuResetSignal_Click(object sender, EventArgs e)
        {
            try
            {
                SignalPanel panSignals = this.SelectedSignalPanel;
                if (panSignals != null)
                {
                    // The panel performs the reset on its selected signal; failures are reported
                    // in the same way as for Set.
                    panSignals.ResetOutputSignal();
                }

            }
            catch (Exception ex)
            {
                ErrLog.ShowErrorMessage(this, ErrorCategory.Info, GRM.GetString("TXT_ERR_WRITE_SIGNAL"), ex);
            }
        }

        /// <summary>
        /// Event method for when the Refresh button is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void mnuRefresh_Click(object sender, EventArgs e)
        {
            try
            {
                // Refresh follows this sequence: show a message, deactivate the panels, reload the
                // task's page list, refill the pages and reactivate.
                MessageHandling.ShowInfoMsg(GRM.GetString("TXT_INFO_SIGNALS"));
                // Refresh is disabled while it runs so it cannot start again; the finally block
                // re-enables it together with the cursor and message.
                mnuRefresh.Enabled = false;
                Cursor.Current = Cursors.WaitCursor;
                Deactivate();
                // The task reloads its signal page list first, so UpdateSignalPages fills the
                // panels from the reloaded list.
                _rapTask.UpdateSignalPageList();
                UpdateSignalPages();
                Activate();
            }
            catch (Exception ex)
            {
                ErrLog.ShowErrorMessage(this, ErrorCategory.General, "GeneralSignalView.mnuRefresh_Click", GRM.GetString("TXT_ERR_UPDATE_DATA"), ex);
            }
            finally
            {
                mnuRefresh.Enabled = true;
                Cursor.Current = Cursors.Default;
                MessageHandling.ClearInfoMsg();
            }
        }

        /// <summary>
        /// Return to the parent view.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void mnuBack_Click(object sender, EventArgs e)
        {
            try
            {
                // Panels are deactivated before CloseMe closes the view.
                Deactivate();
                CloseMe();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "mnuBack_Click", ex);
            }
        }

        /// <summary>
        /// Builds the five menu items and the tab control. Index sets their order from 0 to 4, and
        /// Task and Back dock to the right. The constructor then overwrites the captions set here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TpsViewSYMERIA.ViewGeneralSignal));
            this.mnuSetSignal = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.mnuResetSignal = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.mnuSelectTask = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.mnuBack = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.tabControl = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabControl();
            this.mnuRefresh = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mnuSetSignal
            // 
            this.mnuSetSignal.Checked = false;
            this.mnuSetSignal.DockToRight = false;
            this.mnuSetSignal.Enabled = true;
            this.mnuSetSignal.Image = null;
            this.mnuSetSignal.ImageSelected = null;
            this.mnuSetSignal.Index = 0;
            this.mnuSetSignal.Pressed = false;
            this.mnuSetSignal.Text = "Set";
            this.mnuSetSignal.Width = 128;
            // 
            // mnuResetSignal
            // 
            this.mnuResetSignal.Checked = false;
            this.mnuResetSignal.DockToRight = false;
            this.mnuResetSignal.Enabled = true;
            this.mnuResetSignal.Image = null;
            this.mnuResetSignal.ImageSelected = null;
            this.mnuResetSignal.Index = 1;
            this.mnuResetSignal.Pressed = false;
            this.mnuResetSignal.Text = "Reset";
            this.mnuResetSignal.Width = 128;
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
            // tabControl
            // 
            this.tabControl.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tabControl.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            this.tabControl.ImageList = null;
            this.tabControl.Location = new System.Drawing.Point(0, 26);
            this.tabControl.SelectedIndex = -1;
            this.tabControl.Size = new System.Drawing.Size(637, 320);
            this.tabControl.TabIndex = 2;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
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
            // ViewGeneralSignal
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.tabControl);
            this.MainMenu.MenuItems.Add(this.mnuSetSignal);
            this.MainMenu.MenuItems.Add(this.mnuResetSignal);
            this.MainMenu.MenuItems.Add(this.mnuRefresh);
            this.MainMenu.MenuItems.Add(this.mnuSelectTask);
            this.MainMenu.MenuItems.Add(this.mnuBack);
            this.Size = new System.Drawing.Size(640, 390);
            this.Text = "General signals";
            this.Load += new System.EventHandler(this.ViewGeneralSignal_Load);
            this.Controls.SetChildIndex(this.tabControl, 0);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Implements ITpsViewActivation
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Activate()
        {
            try
            {
                // The list is null when no task has pages or after disposal, and in that case
                // nothing is activated.
                if (_panSignalViewList != null)
                {
                    foreach (SignalPanel signal in _panSignalViewList)
                    {
                        if (signal != null)
                            signal.Activate();
                    }
                }
            }
            catch (Exception ex)
            {
                // Activation failures are handled here and not rethrown, so the constructor's
                // finally block and the task switch continue.
                ExceptionHandler.HandleException(this, "Activate", ex);
            }
        }
        /// <summary>
        /// Implements ITpsViewActivation
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Deactivate()
        {
            try
            {
                // This mirrors Activate: each non-null panel is deactivated, and a null list means
                // nothing happens.
                if (_panSignalViewList != null)
                {
                    foreach (SignalPanel signal in _panSignalViewList)
                    {
                        if (signal != null)
                            signal.Deactivate();
                    }
                }
            }
            catch (Exception ex)
            {
                // Deactivation failures are handled and not rethrown, so refresh, task switching
                // and Back carry on afterwards.
                ExceptionHandler.HandleException(this, "Deactivate", ex);
            }
        }
    }
}
