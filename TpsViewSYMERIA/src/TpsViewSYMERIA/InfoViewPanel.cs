/*
 * Builds a panel with the task's status icons at the top and a variable list view below, whose
 * first row shows the task's cycle time and whose further rows show the task's user info variables
 * by description and path. The constructor stores the view control and task, creates the controls,
 * fills the rows and subscribes to CycleTimeChanged, whose handler marshals to the UI thread and
 * rewrites the cycle time row. OnResize keeps the list filling the panel below the icons. Activate
 * and Deactivate forward to both child controls, and Dispose disposes the rows and controls and
 * detaches the event handler.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace TpsViewSYMERIA
{
    /// <summary>
    /// Diese Klasse stellt das Infopanel dar.
    /// </summary>
    internal class InfoViewPanel : Panel, ITpsViewActivation
    {
        #region Private Members
        /// <summary>
        /// Zeitkontroll TaskInstanz
        /// </summary>
        private RapidTask _rapTask;


        /// <summary>
        /// TPS StatusDisplay
        /// </summary>
        private TpsCtrlStatusIcons _statusDisplay;

        /// <summary>
        /// Listview, in dem alle Infos angezeigt werden.
        /// </summary>
        private  VariableListView _lsvInfoData;

        /// <summary>
        /// ListView-Item für die Zykluszeitanzeige
        /// </summary>
        private VariableListViewItem _lviCycleTimeItem;

        /// <summary>
        /// Steuerelement der View
        /// </summary>
        private readonly Control _ViewControl;

        #endregion

        #region Construction
        /// <summary>
        /// Konstruktor.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public InfoViewPanel(Control viewControl, RapidTask task)
        {
            try
            {
                // Both fields must be set before InitComponent, which passes _rapTask to the
                // status icons and _ViewControl to the list view.
                _ViewControl = viewControl;
                _rapTask = task;

                // The list view exists only after this call, so every row operation below must
                // follow it. The cycle time row is added first so it is always the top row, and
                // its value is shown once before the event is attached so it is never blank.
                InitComponent();

                //clear all lvitems
                _lsvInfoData.Items.Clear();

                // add main Infos
                _lviCycleTimeItem = _lsvInfoData.AddVariableItem(GRM.GetString("TXT_INFO_CYCLE_TIME"));

                // Update cycle time
                UpDateCycleInfos();

                //attach Cycle-EventHandler to update cylce time in info view
                _rapTask.CycleTimeChanged += _rapTask_CycleTimeChanged;
    
                // now add user added infos
                for (int i = 0; i <_rapTask.UserInfoVariableList.Count; i++)
                {
                    // Each user variable is added in its own try, so a failing one is logged as
                    // critical with its description and path and skipped while the rest are still
                    // added.
                    try
                    {
                        _lsvInfoData.AddVariableItem(_rapTask.UserInfoVariableList[i].Description, _rapTask.UserInfoVariableList[i].VariablePath);
                    }
                    catch(Exception ex)
                    {
                        ErrLog.WriteToLog(ErrorCategory.Critical, "InfoViewPanel.ctor", String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ERR_INFO_CREATING_USER_DEF"), _rapTask.UserInfoVariableList[i].Description, _rapTask.UserInfoVariableList[i].VariablePath), ex);
                    }
                }

            }
            catch (Exception ex)
            {
                // Any other failure during construction is reported and rethrown, so no half-built
                // panel is returned.
                ExceptionHandler.ReThrowException(this, "InfoViewPanel", ex);
                throw;
            }
        }

        /// <summary>
        /// Setzt Eigenschaften der Controlls
        /// </summary>
        private void InitComponent()
        {
            try
            {
                // Layout is suspended on the panel and both children while positions and sizes are
                // set, and resumed at the end.
                SuspendLayout();
                
                this._statusDisplay= new TpsCtrlStatusIcons(_rapTask);
                this._lsvInfoData = new VariableListView(_ViewControl, new System.Drawing.Size(200, 174), 25, 1, 97, false);
                _statusDisplay.SuspendLayout();
                _lsvInfoData.SuspendLayout();

                // Icons sit at the top left; the list starts at y 41 below them, which OnResize
                // uses to work out the list height.
                this._statusDisplay.Location = new System.Drawing.Point(5, 0);

                //
                // _lsvInfoData
                //
                
                this._lsvInfoData.Font = TpsFont.Font10;
                this._lsvInfoData.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
                this._lsvInfoData.Location = new System.Drawing.Point(5, 41);
                this._lsvInfoData.Sorting = DRAVEVIO.Robotics.Tps.Windows.Forms.SortOrder.None;
                this._lsvInfoData.TabIndex = 0;
                this._lsvInfoData.TopItemIndex = 0;
                this._lsvInfoData.View = View.Details;
                this._lsvInfoData.SelectionEnabledOverScrollbuttons = false;
                this._lsvInfoData.ShowNumberOfItems = false;
                this._lsvInfoData.ShowSelection = false;

                Controls.Add(this._statusDisplay);
                Controls.Add(this._lsvInfoData); 
                // Initial panel size; the list's size is recalculated by OnResize whenever the
                // panel is resized.
                this.Size = new System.Drawing.Size(219, 300);
                _statusDisplay.ResumeLayout();
                _lsvInfoData.ResumeLayout();
                ResumeLayout();

            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "InitComponent", ex);
                throw;
            }
        }

        /// <summary>
        /// zeigt Zykluszeit im Info-View-Panel
        /// </summary>
        private void UpDateCycleInfos()
        {
            try
            {
                // The guard covers a call made before the cycle time row exists.
                if (_lviCycleTimeItem != null)
                {
                    // Shows the task's current CycleTime in the row; formatting is left to
                    // ShowValue.
                    _lviCycleTimeItem.ShowValue(_rapTask.CycleTime);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "UpDateCycleInfos", ex);
                throw;
            }
        }


        /// <summary>
        /// Eventhandler für CycleTimeChanged. In ihr wird die Zykluszeit aktualisiert.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _rapTask_CycleTimeChanged(object sender, EventArgs e)
        {
            try
            {
                // If the method called on another thread, the call must be marshalled to main thread
                if (InvokeRequired)
                {                  
                    // CycleTimeChanged may be raised off the UI thread, so the handler calls
                    // itself synchronously on the control's thread, where InvokeRequired is false
                    // and the update runs.
                    EventHandler method = _rapTask_CycleTimeChanged;
                    this.Invoke(method, new object[] { sender, e });
                    return;
                }

                // Update cycle time
                UpDateCycleInfos();
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception ex)
            {
                // ObjectDisposedException is ignored above because the event can arrive while the
                // panel is being torn down; any other error is handled here so it never reaches
                // the code raising the event.
                ExceptionHandler.HandleException(this, "_rapTask_CycleTimeChanged", ex);
            }
        }



        /// <summary>
        /// Diese Methode wird aufgerufen, wenn sich die Fenstergroesse verändert.
        /// </summary>
        /// <param name="e"></param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void OnResize(EventArgs e)
        {
            try
            {
                base.OnResize (e);
                // Null before InitComponent creates the list and after Dispose clears it.
                if (_lsvInfoData != null)
                {
                    // Width leaves 5 pixels on each side to match x 5, and height runs from y 41
                    // to the bottom. Example: a 219 x 300 client area gives a 209 x 259 list.
                    _lsvInfoData.Size=new System.Drawing.Size(ClientSize.Width-10, ClientSize.Height-_lsvInfoData.Location.Y);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "OnResize", ex);
            }
            
            
            
        }
        #endregion
        #region Dispose
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void Dispose(bool disposing)
        {                
            try
            {
                if(disposing)
                {
                    // dispose all variable LVItems.
                    if (_lsvInfoData != null)
                    {
                        
                        // Every row is disposed before the items are cleared and the list itself
                        // is disposed.
                        foreach (VariableListViewItem item in _lsvInfoData.Items)
                        {
                            item.Dispose();
                        }
                        _lsvInfoData.Items.Clear();
                        _lsvInfoData.Dispose();
                        _lsvInfoData = null;
                    }

                    // StatusIcons (GTP Display) Dispose
                    if (_statusDisplay != null)
                    {
                        _statusDisplay.Dispose();
                        _statusDisplay = null;
                    }                

                    // kill eventhandler
                    if(_rapTask != null)
                    {
                        // Detaching stops the task from calling into this disposed panel and from
                        // keeping a reference to it.
                        _rapTask.CycleTimeChanged -= _rapTask_CycleTimeChanged;
                        _rapTask = null;
                    }
                }
                // Runs for both the explicit and the finalizer path so the base Panel can release
                // its own resources.
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "Dispose", ex);
            }
        }
        #endregion
        #region ITpsViewActivation Members

        /// <summary>
        /// Activates the view.
        /// The root control of the view is in turn shown to the user
        /// and the view is added to the activation path.
        /// The view has been deactivated before this call.
        /// Autonomous updates can be started now, e. g by a Timer component.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Activate()
        {
            try
            {
                // Null checks skip children already released by Dispose; a failure is logged
                // rather than thrown, so activating the view carries on.
                if (_lsvInfoData != null)
                {
                    _lsvInfoData.Activate();
                }

                if (_statusDisplay != null)
                {
                    _statusDisplay.Activate();
                }
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.General, "InfoViewPanel.Activate", ex);
            }
        }

        /// <summary>
        /// Deactivates the view.
        /// The root control of the view is removed from sight
        /// and the view is removed from the activation path.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Deactivate()
        {
            try
            {
                // Mirrors Activate: both children are told to stop, and errors are only logged.
                if (_lsvInfoData != null)
                {
                    _lsvInfoData.Deactivate();
                }

                if (_statusDisplay != null)
                {
                    _statusDisplay.Deactivate();
                }
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.General, "InfoViewPanel.Deactivate", ex);
            }
        }

        #endregion        
    }
}
