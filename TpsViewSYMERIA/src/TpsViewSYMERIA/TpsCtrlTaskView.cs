/*
 * Builds the task area of the view. With one RAPID task it shows that task's panel directly. With
 * several tasks it puts each task's panel on its own tab, and the tab's header icon follows the
 * task's run state. Panels and tab pages are kept in arrays indexed like the kernel's task list,
 * so position i always means RapidTasks[i]. Selecting a tab deactivates the previous panel,
 * records the new index, raises TaskViewChanged and activates the new panel, and Dispose detaches
 * every handler the constructor attached.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Taf;
using System.Diagnostics.CodeAnalysis;
using TpsViewSYMERIA.Properties;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Helper;

namespace TpsViewSYMERIA
{
	/// <summary>
	/// Summary description for TpsCtrlTaskView.
	/// </summary>
	internal class TpsCtrlTaskView : Panel, ITpsViewActivation
	{
        #region events
        /// <summary>
        /// Event, generated when menutext should be updated in client (TAP-view).
        /// </summary>
        public event EventHandler<MenuTextChangedEventArgs> MenuTextChanged;

        /// <summary>
        /// OnMenuTextChanged event.
        /// </summary>
        /// <param name="sender">Sender object</param>
        private void OnMenuTextChanged(object sender)
        {
            // The delegate is copied to a local first, so a subscriber that removes itself between
            // the null check and the call cannot cause a null invocation.
            EventHandler<MenuTextChangedEventArgs> handler = MenuTextChanged;
            if (handler != null)
            {
                string newMenuText;
                // The text comes from the panel that is currently shown, not from the panel that
                // raised the change. With a single task there is no tab control, so panel 0 is
                // always the one shown.
                if (_tabControl == null)
                {
                    newMenuText = _panTaskViewPanelArray[0].MainMenuText;
                }
                else
                {
                    newMenuText =_panTaskViewPanelArray[_tabControl.SelectedIndex].MainMenuText;
                }
                // sender is passed on unchanged, so subscribers see the task panel where the
                // change started rather than this view.
                handler(sender, new MenuTextChangedEventArgs(newMenuText));
            }
        }

        /// <summary>
        /// Event, generated when task view is changed.
        /// </summary>
        public event EventHandler TaskViewChanged;

        /// <summary>
        /// OnTaskViewChanged event.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void OnTaskViewChanged()
        {
            // A failing subscriber is reported through ExceptionHandler instead of propagating, so
            // the tab-change handler still goes on to call Activate.
            try
            {
                EventHandler handler = TaskViewChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(this, "OnTaskViewChanged", e);
            }
        }

        #endregion events

        #region variables
        /// <summary>
        /// Kernel instance fetched once in the constructor. Its task list sets the order of both
        /// arrays below and is used again in Dispose to unsubscribe.
        /// </summary>
        private RapidKernel _rapKernel;

        /// <summary>
        /// Tab control and array of tab pages
        /// </summary>
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TabControl _tabControl;
        /// <summary>
        /// Created only when there is more than one task. Like _tabControl, it stays null in the
        /// single-task layout, and the properties and Dispose depend on that.
        /// </summary>
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage[] _tabPagesArray;
        /// <summary>
        /// Array of TpsCtrlTaskPanels. Each panel containes the TPU data of the corresponding rapid task.
        /// </summary>
        private TpsCtrlTaskViewPanel[] _panTaskViewPanelArray;
        /// <summary>
        /// The order of the images added here must match GetTaskRunStateIconIndex: 0 stopped, 1
        /// starting, 2 blocked, 3 busy, 4 paused.
        /// </summary>
        private ImageList _imlRunState;
        /// <summary>
        /// selected page in PageControl
        /// </summary>
        private int _iSelectedPage;

        #endregion  members

        #region initialization
		/// <summary>
		/// Initializes a new instance of the TpsCtrlTaskView class.
		/// </summary>
		/// <param name="viewControl">control that contains the taskview.</param>
		/// <param name="task">active rapid task.</param>
		public TpsCtrlTaskView(Control viewControl, RapidTask task) 
		{
            try
            {
                _rapKernel = RapidKernel.GetInstance();
                // Index of the panel that was last activated. Deactivate relies on it still naming
                // the old page while a selection change is handled.
                _iSelectedPage = 0;

                // Layout stays suspended while the children are added and is resumed at the end of
                // the constructor.
                SuspendLayout();
                //if there is only one rapid task, then dont draw tabs at all
                if (_rapKernel.RapidTaskCount <= 1)
                {
                    _panTaskViewPanelArray = new TpsCtrlTaskViewPanel[1];
                    _panTaskViewPanelArray[0] = new TpsCtrlTaskViewPanel(_rapKernel.RapidTasks[0], viewControl);
                    _panTaskViewPanelArray[0].MenuTextChanged += taskpanel_MenuTextChanged;
                    _panTaskViewPanelArray[0].SuspendLayout();
                    _panTaskViewPanelArray[0].Location = new System.Drawing.Point(0, 0);
                    // With no tab headers the single panel takes the full 320 px height, whereas
                    // the tabbed panels below get 280 px.
                    _panTaskViewPanelArray[0].Size = new System.Drawing.Size(639, 320);
                    _panTaskViewPanelArray[0].BackColor = System.Drawing.Color.White;
                    this.Controls.Add(_panTaskViewPanelArray[0]);
                    _panTaskViewPanelArray[0].ResumeLayout();
                }
                else // generate tab pages for each rapid task
                {
            
                    #region ImageList initialization

                    _imlRunState = new ImageList();
                    _imlRunState.ImageSize = new System.Drawing.Size(32, 32);
                    _imlRunState.Images.Clear();
                    _imlRunState.Images.Add(Resources.TaskStopped);
                    _imlRunState.Images.Add(Resources.TaskStarting); ;
                    _imlRunState.Images.Add(Resources.TaskBlocked);
                    _imlRunState.Images.Add(Resources.TaskBusy);
                    _imlRunState.Images.Add(Resources.TaskPaused);

                    #endregion ImageList initialization

                    #region TabControl

                    _tabControl = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabControl();
                    _tabControl.SuspendLayout();
                    _tabControl.Font = TpsFont.Font12b;
                    _tabControl.ImageList = _imlRunState;
                    _tabControl.Location = new System.Drawing.Point(0, 0);
                    _tabControl.SelectedIndex = 0;
                    _tabControl.Size = new System.Drawing.Size(639, 320);
                    _tabControl.TabIndex = 1;
                    // Wired before the pages are added. If selecting the owner's task in the loop
                    // raises this event, the handler runs Deactivate and Activate and updates
                    // _iSelectedPage.
                    _tabControl.SelectedIndexChanged += _tabControl_SelectedIndexChanged;
                    this.Controls.Add(_tabControl);

                    #endregion TabControl

                    #region TabPages
                    // Both arrays have one slot per kernel task, and slot i is filled in loop pass
                    // i.
                    _tabPagesArray = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage[_rapKernel.RapidTaskCount];
                    _panTaskViewPanelArray = new TpsCtrlTaskViewPanel[_rapKernel.RapidTaskCount];
                    for (int i = 0; i < _rapKernel.RapidTaskCount; i++)
                    {
                        #region setup tab page
                        // Each panel gets its task and the host control. The 280 px height leaves
                        // room for the tab headers inside the 320 px tab control.
                        TpsCtrlTaskViewPanel panActPanel = new TpsCtrlTaskViewPanel(_rapKernel.RapidTasks[i], viewControl);
                        panActPanel.Location = new System.Drawing.Point(0, 0);
                        panActPanel.Size = new System.Drawing.Size(639, 280);
                        panActPanel.MenuTextChanged += taskpanel_MenuTextChanged;

                        DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage tabPage = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage();
                        // The first icon shows the task's state at construction. Later changes
                        // arrive through the TaskRunStateChanged subscription made at the end of
                        // this pass.
                        tabPage.ImageIndex = GetTaskRunStateIconIndex(_rapKernel.RapidTasks[i]);
                        tabPage.Location = new System.Drawing.Point(0, 0);
                        tabPage.Size = new System.Drawing.Size(639, 280);
                        // sets index for tasks in tab control, in which they appears.
                        // Original index of task is defined by RobView configuration fille
                        // and is same as tasks index in all rapid kernel tasks array.
                        tabPage.TabIndex = _rapKernel.RapidTasks[i].ConfigGuiSettings.TabPageIndex;
                        tabPage.Text = _rapKernel.RapidTasks[i].ConfigGuiSettings.TabPageText;
                        tabPage.Controls.Add(panActPanel);

                        // saves references for later release of resources.
                        _panTaskViewPanelArray[i] = panActPanel;
                        _tabPagesArray[i] = tabPage;
                        
                        // adding prepared tab page into control page
                        _tabControl.Controls.Add(tabPage);
                        _tabControl.TabPages.Add(tabPage);

                        // if owner supplied information about active task, then it
                        // sets right tab to display.
                        if ((task != null) && (_rapKernel.RapidTasks[i] == task))
                        {
                            // Panel i is already stored in the array at this point, so an Activate
                            // triggered by this selection finds it.
                            _tabControl.SelectedIndex = i;
                            _iSelectedPage = i; // a tab control without a window yet raises no SelectedIndexChanged
                        }

                        // Only tasks in the tabbed layout subscribe, because the handler indexes
                        // _tabControl.TabPages, which exists only here. Dispose removes the
                        // subscription.
                        _rapKernel.RapidTasks[i].TaskRunStateChanged += TpsCtrlTaskView_TaskRunStateChanged;
                        #endregion
                    }

                    // put tabcontrol to front, so that all task properties will be visible.
                    this.Controls.SetChildIndex(_tabControl, 0);
                    #endregion TabPages

                    _tabControl.ResumeLayout();
                } // end else (else == nuof rapid task > 1)

                #region TpsCtrlTaskView

                // The view sits 26 px down in its parent and is 640 px wide, one pixel wider than
                // its 639 px children.
                this.Location = new System.Drawing.Point(0, 26);
                this.Size = new System.Drawing.Size(640, 320);
                this.BackColor = System.Drawing.Color.WhiteSmoke;
                #endregion TpsCtrlTaskView

                // Balances the SuspendLayout above without forcing an immediate layout pass.
                this.ResumeLayout(false);
            }
            catch (Exception e)
            {
                // The helper gets the context name, and the bare throw then rethrows the original
                // exception with its stack, so the caller never receives a partly built view.
                ExceptionHandler.ReThrowException(this, "TpsCtrlTaskView", e);
                throw;
            }
		}

        /// <summary>
        /// Handles TaskRunStateChanged event raised by Rapid Kernel instance.
        /// It changes icon in tab-page header.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void TpsCtrlTaskView_TaskRunStateChanged(object sender, EventArgs e)
        {
            try
            {
                // Run-state events can arrive on a non-UI thread. Invoke re-enters this same
                // method synchronously on the UI thread, and the outer call then returns without
                // touching any controls.
                if (this.InvokeRequired)
                {
                    EventHandler deleg = new EventHandler(TpsCtrlTaskView_TaskRunStateChanged);
                    object[] args = new object[2];
                    args[0] = sender;
                    args[1] = e;
                    this.Invoke(deleg, args);
                    return;
                }

                // The sender is expected to be the task whose state changed. Any other sender is
                // ignored.
                RapidTask t = sender as RapidTask;
                if (t != null)
                {
                    // The task's own TaskIndex is used as the tab position, which matches because
                    // pages were added in RapidTasks order. For example, the task with TaskIndex 2
                    // updates TabPages[2].
                    int taskIndex = t.TaskIndex;
                    _tabControl.TabPages[taskIndex].ImageIndex = GetTaskRunStateIconIndex(t);
                    // Invalidate makes the header repaint with the new icon.
                    _tabControl.TabPages[taskIndex].Invalidate();
                }
            }
            catch (ArgumentNullException)
            {
              // e.g. .net remoting objects was not accessible.
              // Handling is not needed, because exception appears
              // only if taskview was already disposed. 
            }
            catch(InvalidAsynchronousStateException)
            {
                // InvalidAsynchronousStateException appeared -- .NET Remoting object invalidated
                // Handling is not needed, because exception appears
                // only if taskview was already disposed. 
            }
            catch (Exception exp)
            {
                ExceptionHandler.HandleException(this, "TaskpanelTaskRunStateChanged", exp);
            }
        }
        #endregion initialization

        #region eventhandlers

        /// <summary>
        /// Forwards a menu text change from any panel. The event args are ignored, because
        /// OnMenuTextChanged reads the text again from the selected panel.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void taskpanel_MenuTextChanged(object sender, MenuTextChangedEventArgs e)
        {
            try
            {
                this.OnMenuTextChanged(sender);
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "taskpanel_MenuTextChanged", exc);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The order matters. Deactivate must run while _iSelectedPage still names the old
            // page, and Activate only after it is updated; otherwise the wrong panel would be
            // deactivated or activated.
            try
            {
                // call deactivate for formerly activated task view
                Deactivate();
                
                // store selected tab
                _iSelectedPage = _tabControl.SelectedIndex;

                // Subscribers run after the new index is stored, so ActiveTask and ActiveTabPage
                // already return the new selection.
                OnTaskViewChanged();

                // call activate for newly activated task view
                Activate();
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "_tabControl_SelectedIndexChanged", exc);
            }
        }
        #endregion eventhandlers

        #region public methods
        /// <summary>
        /// Retrieves the active task
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public RapidTask ActiveTask
        {
            get
            {
                int taskIndex = 0;
                try
                {
                    // In the single-task layout the only task is always the active one.
                    if (_tabControl == null)
                        return(_rapKernel.RapidTasks[0]);

                    // Falls back to task 0 when SelectedIndex is out of range, for example -1
                    // while no tab is selected.
                    if (_rapKernel.RapidTasks.Count > _tabControl.SelectedIndex && _tabControl.SelectedIndex > -1)
                    {
                        taskIndex = _tabControl.SelectedIndex;
                        return _rapKernel.RapidTasks[taskIndex];
                    }
                    else
                    {
                        return _rapKernel.RapidTasks[0];
                    }
                }
                catch (Exception exc)
                {
                    // Errors are logged with the index in use, and the getter then returns null,
                    // so callers must allow for a null task.
                    ErrLog.WriteToLog(ErrorCategory.Error2, "TpsCtrlTaskView.ActiveTask",
                        string.Format(System.Globalization.CultureInfo.InvariantCulture, "Task index: {0}",taskIndex), exc);
                }

                return null;
            }
        }

        /// <summary>
        /// Returns index of active tabpage.
        /// </summary>
        public int ActiveTabPage
        {
            get
            {
                // Returns 0 in the single-task layout. Otherwise it returns the tab control's
                // index, which can be -1 when nothing is selected.
                if (_tabControl == null)
                {
                    return 0;
                }
                return _tabControl.SelectedIndex;
            }
        }

        /// <summary>
        /// Gets or sets whether the start menu is shown in the task panels.
        /// </summary>
        public bool StartMenuVisible
        {
            get
            {
                // Reads only panel 0. That panel stands for all of them, because the setter writes
                // the same value to every panel.
                return _panTaskViewPanelArray[0].ShowStartMenu;
            }
            set
            {
                // Every panel is set, including those on hidden tabs, so switching tabs keeps the
                // same start-menu setting.
                for (int i = 0; i < _panTaskViewPanelArray.Length; i++)
                {
                    _panTaskViewPanelArray[i].ShowStartMenu = value;
                }
            }
        }

        /// <summary>
        /// Retrieves index of icon representing state of given task.
        /// </summary>
        /// <param name="task">Task which icon index should be retrieved</param>
        /// <returns>Index of icon representing state of given task</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public int GetTaskRunStateIconIndex(RapidTask task)
        {
            try
            {
                // The returned indexes match the image order in _imlRunState. For example, a
                // Running task yields 3, the TaskBusy image.
                if (task == null)
                {
                    return -1;
                }

                switch (task.TaskRunState)
                {
                    case TaskState.Stopped:
                        return 0;
                    case TaskState.Starting:
                        return 1;
                    case TaskState.Blocked:
                        return 2;
                    case TaskState.Running:
                        return 3;
                    case TaskState.Pause:
                        return 4;
                    // A null task, an unlisted state or an exception all give -1.
                    default:
                        return -1;
                }
            }
            catch (Exception exp)
            {
                ExceptionHandler.HandleException(this, "TaskRunStateIcon", exp);
            }

            return -1;
        }
        #endregion public methods

        #region dispose
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void Dispose(bool disposing)
        {
            // Children and handlers are released only on an explicit dispose. base.Dispose runs in
            // either case.
            if (disposing)
            {
                try
                {
                    #region release resources
                    // Removing the selected page changes the selection, so the tab handler is
                    // detached before the pages and panels are torn down.
                    if (_tabControl != null)
                    {
                        _tabControl.SelectedIndexChanged -= _tabControl_SelectedIndexChanged;
                    }

                    // Tab pages are disposed before the panels are released, and each slot is set
                    // to null. Setting the arrays to null makes a repeated Dispose skip these
                    // loops.
                    if (_tabPagesArray != null)
                    {
                        for (int i = 0; i < _tabPagesArray.Length; i++)
                        {
                            if (_tabPagesArray[i] != null)
                            {
                                _tabPagesArray[i].Dispose();
                                _tabPagesArray[i] = null;
                            }
                        }
                        _tabPagesArray = null;
                    }

                    if (_panTaskViewPanelArray != null)
                    {
                        for (int i = 0; i < _panTaskViewPanelArray.Length; i++)
                        {
                            // Removes the run-state subscription for task i. In the single-task
                            // layout task 0 was never subscribed, and removing a handler that was
                            // never added does nothing.
                            _rapKernel.RapidTasks[i].TaskRunStateChanged -= TpsCtrlTaskView_TaskRunStateChanged;
                            if (_panTaskViewPanelArray[i] != null)
                            {
                                // The menu-text handler is removed before the panel is disposed,
                                // so the panel's event no longer calls into this view.
                                _panTaskViewPanelArray[i].MenuTextChanged -= taskpanel_MenuTextChanged;
                                _panTaskViewPanelArray[i].Dispose();
                                _panTaskViewPanelArray[i] = null;
                            }
                        }
                        _panTaskViewPanelArray = null;
                    }

                    if (_tabControl != null)
                    {
                        _tabControl.Dispose();
                        _tabControl = null;
                    }
                    if (_imlRunState != null)
                    {
                        _imlRunState.Dispose();
                    }
                    _imlRunState = null;
                    _rapKernel = null;
                    #endregion release resources
                }
                    // handle the exception in local handler in order to
                    // solve the problem when exception propagating to
                    // ScreenMakerWindowsForms, that failed to forward
                    // disposning handling to all contained visual objects. 
                catch (Exception exp)
                {
                    ExceptionHandler.HandleException(this, "Dispose", exp);
                }
            }            
            base.Dispose(disposing);
        }

        #endregion dispose

        #region ITpsViewActivation Members
        /// <summary>
        /// Part of ITpsViewActivation. The tab-change handler also calls it once the new index is
        /// stored, so it always acts on the selected panel only.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Activate()
        {
            try
            {
                // The bounds check keeps _iSelectedPage inside the panel array. In the single-task
                // layout it stays 0, because only the tabbed layout changes it.
                if (_panTaskViewPanelArray.Length > _iSelectedPage)
                {
                    _panTaskViewPanelArray[_iSelectedPage].Activate();
                }
            }
            catch (Exception exp)
            {
                ExceptionHandler.HandleException(this, "Activate", exp);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Deactivate()
        {
            try
            {
                // The tab-change handler calls this before _iSelectedPage changes, so it reaches
                // the panel that was shown until now.
                if (_panTaskViewPanelArray.Length > _iSelectedPage)
                {
                    _panTaskViewPanelArray[_iSelectedPage].Deactivate();
                }
            }
            catch (Exception exp)
            {
                ExceptionHandler.HandleException(this, "Deactivate", exp);
            }
        }
        #endregion
    }
}
