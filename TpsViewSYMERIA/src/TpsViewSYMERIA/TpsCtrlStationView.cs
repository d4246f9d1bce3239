/*
 * Shows a RAPID task as a grid of five columns by three rows: one robot tile first, then one tile
 * per station until fifteen tiles exist. CheckPanelPositions gives every tile a distinct slot from
 * 1 to 15 before any layout. OnResize then places each tile by its Column and Row. Tapping a tile
 * stops the controller's update timer, opens a data form over the view control and restarts the
 * timer. Closing that form disposes it and refreshes all tiles. The task's UpdateControlMenu event
 * recolours the view and every tile, and Activate and Deactivate are passed on to the tiles and to
 * any open form.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Taf;

namespace TpsViewSYMERIA
{
    /// <summary>
    /// Holds the tiles in _liPanels in creation order, with the robot tile at index 0. That order
    /// decides which tile keeps a slot when two tiles claim the same one.
    /// </summary>
    internal class TpsCtrlStationView : Panel, ITpsViewActivation
    {
        #region Konstruktor
        /// <summary>
        /// All construction runs between SuspendLayout and ResumeLayout, so tiles are added without
        /// a layout pass for each one.
        /// </summary>
        public TpsCtrlStationView(Control viewControl, RapidTask task)
        {
            TpsCtrlStationPanel stationPanel = null;

            _viewControl = viewControl;

            try
            {
                SuspendLayout();

                _rapTask = task;

                _liPanels = new Collection<TpsCtrlStationPanel>();

                // The robot tile is created first so that it sits at index 0 of _liPanels and wins
                // any slot conflict in CheckPanelPositions.
                stationPanel = new TpsCtrlRobotPanel(_rapTask);
                stationPanel.Click += RobotStationPanel_Click;
                Controls.Add(stationPanel);
                _liPanels.Add(stationPanel);

                foreach (Station stat in _rapTask.Stations)
                {
                    // The robot tile already counts toward the limit, so at most 14 stations get
                    // tiles. For example, with 20 stations the first 14 in enumeration order get
                    // tiles and the rest are skipped without notice.
                    if (_liPanels.Count < 15)
                    {
                        stationPanel = new TpsCtrlStationPanel(stat);
                        stationPanel.Click += StationPanel_Click;
                        Controls.Add(stationPanel);
                        _liPanels.Add(stationPanel);
                    }
                }

                // Slots are settled here, before any resize lays the tiles out.
                CheckPanelPositions();

                // The colour handler is called once directly so the first background matches the
                // task's current test and logging mode, and is then subscribed for later changes.
                _rapTask_UpdateControlMenu(this, EventArgs.Empty);
                _rapTask.UpdateControlMenu += _rapTask_UpdateControlMenu;

                // The size at construction is recorded so that OnResize does no layout until the
                // size differs from it.
                _szControlSize = Size;
            }
            catch (Exception ex)
            {
                // The tiles created so far are disposed and the list is dropped before the
                // exception is passed on.
                if (_liPanels != null)
                {
                    for (int i = 0; i < _liPanels.Count; i++)
                    {
                        _liPanels[i].Dispose();
                        _liPanels[i] = null;
                    }
                    _liPanels.Clear();
                    _liPanels = null;
                }

                if (stationPanel != null)
                {
                    stationPanel.Dispose();
                }

                ExceptionHandler.ReThrowException(this, "TpsCtrlStationView", ex);
                // The bare throw rethrows the original exception with its stack trace, so a failed
                // construction never returns a half-built view.
                throw;
            }
            finally
            {
                // ResumeLayout runs on both the success path and the failure path, so the panel is
                // never left with layout suspended.
                ResumeLayout();
            }
        }
        #endregion

        #region private methods
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void CheckPanelPositions()
        {
            // quad collects the slots that have already been claimed.
            Collection<int> quad = new Collection<int>();
            try
            {
                int index;
                foreach (TpsCtrlStationPanel stationPanel in _liPanels)
                {
                    index = stationPanel.PositionIndex;
                    // The first tile in list order that claims a valid slot keeps it. A later
                    // claimant of the same slot, or any value outside 1..15, is reset to -1. For
                    // example, with robot 8, station A 8 and station B 20, the robot keeps 8 while
                    // A and B become -1.
                    if (index > 0 && index <= 15
                        && quad.IndexOf(index) < 0 )
                    {
                        quad.Add(index);
                    }
                    else
                    {
                        stationPanel.PositionIndex = -1;
                    }
                }

                // The second pass gives each reset tile the lowest free slot; continuing the
                // example, A gets 1 and B gets 2. With at most fifteen tiles a free slot always
                // exists, so every tile ends up with a slot.
                foreach (TpsCtrlStationPanel stationPanel in _liPanels)
                {
                    if (stationPanel.PositionIndex < 0)
                    {
                        for (int j = 1; j <= 15; j++)
                        {
                            if (quad.IndexOf(j) < 0 )
                            {
                                stationPanel.PositionIndex = j;
                                quad.Add(j);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors here are written to the error log and not thrown, so construction goes on
                // with whatever slots were assigned.
                ErrLog.WriteToLog(ErrorCategory.Parameter, "TpsCtrlStationView.CheckPanelPositions", ex);
            }
            finally
            {
                quad.Clear();
            }
        } // CheckPanelPositions

        /// <summary>
        /// Asks every tile to refresh. Both close handlers call this so the tiles show values the
        /// closed form may have changed.
        /// </summary>
        private void UpdateStationPanels()
        {
            foreach (TpsCtrlStationPanel stationPanel in _liPanels)
            {
                stationPanel.ForceUpdate();
            }
        } // UpdateStationPanels

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void StationPanel_Click(object sender, EventArgs e)
        {
            try
            {
                // The as-cast gives null for any sender that is not a station tile, and such a
                // click is ignored.
                TpsCtrlStationPanel stationPanel = sender as TpsCtrlStationPanel;

                if (stationPanel == null)
                    return;

                Cursor.Current = Cursors.WaitCursor;

                if (_rapTask != null)
                {
                    // The controller's update timer is stopped while the form is created and
                    // shown. The finally block restarts it whether opening succeeded or not.
                    _rapTask.Kernel.Controller.StopUpdateTimer1();
                }

                // The form is kept in a field so that Activate, Deactivate, the close handler and
                // Dispose can reach it.
                _frmViewStationData = new ViewStationData(stationPanel.StationClass);
                _frmViewStationData.Closed += _frmStationData_Closed;
                _frmViewStationData.ShowMe(_viewControl);
                _frmViewStationData.BringToFront();
            }
            catch (Exception ex)
            {
                // A failure to open is shown to the user as a message instead of leaving the event
                // handler as an exception.
                ErrLog.ShowErrorMessage(null,
                            ErrorCategory.General,
                            "TpsCtrlStationView.StationPanel_Click",
                            GRM.GetString("TXT_ERR_OPEN_FORM"),
                            ex);
            }
            finally
            {
                if (_rapTask != null)
                {
                    _rapTask.Kernel.Controller.StartUpdateTimer1();
                }
                Cursor.Current = Cursors.Default;
            }

        } // StationPanel_Click

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void RobotStationPanel_Click(object sender, EventArgs e)
        {
            try
            {
                // Same sequence as StationPanel_Click, but for the robot tile.
                TpsCtrlRobotPanel stationPanel = sender as TpsCtrlRobotPanel;

                if (stationPanel == null)
                    return;

                Cursor.Current = Cursors.WaitCursor;

                if (_rapTask != null)
                {
                    _rapTask.Kernel.Controller.StopUpdateTimer1();
                }

                // The robot form receives the whole task rather than one station.
                _frmRobotData = new ViewRobotStation(_rapTask);
                _frmRobotData.Closed += _frmRobotData_Closed;
                _frmRobotData.ShowMe(_viewControl);
            }
            catch (Exception ex)
            {
                ErrLog.ShowErrorMessage(null,
                            ErrorCategory.General,
                            "TpsCtrlStationView.RobotStationPanel_Click",
                            GRM.GetString("TXT_ERR_OPEN_FORM"),
                            ex);
            }
            finally
            {
                if (_rapTask != null)
                {
                    _rapTask.Kernel.Controller.StartUpdateTimer1();
                }
                Cursor.Current = Cursors.Default;
            }

        } // RobotStationPanel_Click

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _frmStationData_Closed(object sender, EventArgs e)
        {
            try
            {
                // The handler is detached before Dispose. Nulling the field afterwards stops
                // Activate, Deactivate and Dispose from reaching the closed form.
                _frmViewStationData.Closed -= _frmStationData_Closed;
                _frmViewStationData.Dispose();
                _frmViewStationData = null;

                UpdateStationPanels();
            }
            catch (Exception ex)
            {
                ErrLog.ShowErrorMessage(null,
                            ErrorCategory.General,
                            "TpsCtrlStationView._frmStationData_Closed",
                            GRM.GetString("TXT_ERR_CLOSING_FORM"),
                            ex);
            }

        } // _frmStationData_Closed

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _frmRobotData_Closed(object sender, EventArgs e)
        {
            try
            {
                _frmRobotData.Closed -= _frmRobotData_Closed;


                // CycleDataChanged is read before the form is disposed. Only a change in cycle
                // data triggers the task's control-menu update, while the tiles are refreshed in
                // every case.
                if (_frmRobotData.CycleDataChanged)
                {
                    _rapTask.OnUpdateControlMenu();
                }

                _frmRobotData.Dispose();
                _frmRobotData = null;

                UpdateStationPanels();
            }
            catch (Exception ex)
            {
                ErrLog.ShowErrorMessage(null,
                            ErrorCategory.General,
                            "TpsCtrlStationView._frmRobotData_Closed",
                            GRM.GetString("TXT_ERR_CLOSING_FORM"),
                            ex);
            }

        } // _frmRobotData_Closed


        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _rapTask_UpdateControlMenu(object sender, EventArgs e)
        {
            try
            {
                // Sky blue marks a task that is in test mode or has LoggingMode above zero, and
                // white is used otherwise. For example, TestMode false with LoggingMode 2 gives
                // sky blue.
                if (_rapTask != null &&
                    (_rapTask.TestMode || _rapTask.LoggingMode > 0))
                {
                    BackColor = System.Drawing.Color.SkyBlue;
                }
                else
                {
                    BackColor = System.Drawing.Color.White;
                }

                // Each tile takes the view's colour, so the tiles and the gaps between them match.
                for (int i = 0; i < _liPanels.Count; i++)
                {
                    _liPanels[i].BackColor = BackColor;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "_rapTask_UpdateControlMenu", ex);
            }
        }
        #endregion

        #region ueberlagert Methoden
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void OnResize(EventArgs e)
        {
            // The base handler runs first, so Resize subscribers are raised even when layout is
            // skipped.
            base.OnResize(e);

            // Layout is skipped when the size equals the last recorded size, including the size
            // recorded by the constructor.
            if (_szControlSize == Size)
            {
                return;
            }

            try
            {
                SuspendLayout();

                // Six pixels are reserved for the margins and the one-pixel gaps, and the rest is
                // split into cells by integer division. For example, a ClientSize of 646 by 366
                // gives cells of 128 by 120.
                int iW = (ClientSize.Width - 6) / 5;
                int iH = (ClientSize.Height - 6) / 3;

                foreach (TpsCtrlStationPanel stationPanel in _liPanels)
                {
                    // Column and Row are 1-based. Tiles step by the cell size plus one pixel,
                    // starting at 1. For example, column 3 and row 2 with 128 by 120 cells give iX
                    // = 2*129+1 = 259 and iY = 1*121+1 = 122.
                    int iX = ((stationPanel.Column - 1) * (iW + 1)) + 1;
                    int iY = ((stationPanel.Row - 1) * (iH + 1)) + 1;

                    stationPanel.Location = new System.Drawing.Point(iX, iY);

                    stationPanel.Size = new System.Drawing.Size(iW, iH);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "OnResize", ex);
            }
            finally
            {
                ResumeLayout();
                // The size is recorded in finally, so even a failed layout counts as done for this
                // size and the next resize to the same size is skipped.
                _szControlSize = Size;
            }
        } // OnResize

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                // Width-1 and Height-1 keep the right and bottom edges of the one-pixel border
                // inside the control. The one-pixel tile offset leaves the border uncovered.
                System.Drawing.Rectangle r = new System.Drawing.Rectangle(0, 0, Width - 1, Height - 1);
                e.Graphics.DrawRectangle(Pens.Black, r);

                base.OnPaint(e);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "OnPaint", ex);
            }
        }// OnPaint

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void Dispose(bool disposing)
        {
            // Managed cleanup runs only when disposing is true.
            if (disposing)
            {
                try
                {
                    if (_liPanels != null)
                    {
                        foreach (TpsCtrlStationPanel stationPanel in _liPanels)
                        {
                            if (stationPanel != null)
                            {
                                stationPanel.Click -= StationPanel_Click;
                                stationPanel.Dispose();
                            }
                        }
                        _liPanels.Clear();
                        _liPanels = null;
                    }

                    // Any open form has its Closed handler detached before it is disposed, the
                    // same as in the close handlers.
                    if (_frmViewStationData != null)
                    {
                        _frmViewStationData.Closed -= _frmStationData_Closed;
                        _frmViewStationData.Dispose();
                        _frmViewStationData = null;
                    }

                    if (_frmRobotData != null)
                    {
                        _frmRobotData.Closed -= _frmRobotData_Closed;
                        _frmRobotData.Dispose();
                        _frmRobotData = null;
                    }

                    if (_rapTask != null)
                    {
                        _rapTask.UpdateControlMenu -= _rapTask_UpdateControlMenu;
                    }

                    // With the task reference dropped, the click handlers skip the timer calls.
                    _rapTask = null;

                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(this, "Dispose", ex);
                }
            }

            // The base Dispose always runs, because any exception from the cleanup is handled
            // above.
            base.Dispose(disposing);
        } // Dispose
        #endregion

        #region ITpsViewActivation Members

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Activate()
        {
            try
            {
                // Each tile is activated first, then whichever data forms are currently open.
                foreach (TpsCtrlStationPanel stationPanel in _liPanels)
                {
                    stationPanel.Activate();
                }

                if (_frmViewStationData != null)
                {
                    _frmViewStationData.Activate();
                }

                if (_frmRobotData != null)
                {
                    _frmRobotData.Activate();
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "Activate", ex);
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Deactivate()
        {
            try
            {
                // Mirrors Activate for the tiles and the open forms.
                foreach (TpsCtrlStationPanel stationPanel in _liPanels)
                {
                    stationPanel.Deactivate();
                }

                if (_frmViewStationData != null)
                {
                    _frmViewStationData.Deactivate();
                }

                if (_frmRobotData != null)
                {
                    _frmRobotData.Deactivate();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "Deactivate", ex);
            }
        }
        #endregion

        #region private members
        /// <summary>
        /// The task whose robot and stations are shown; it is set to null by Dispose.
        /// </summary>
        private RapidTask _rapTask;
        /// <summary>
        /// Robot tile at index 0, then up to 14 station tiles; null after Dispose.
        /// </summary>
        private Collection<TpsCtrlStationPanel> _liPanels;

        /// <summary>
        /// Open station form, or null when none is open.
        /// </summary>
        private ViewStationData _frmViewStationData;
        private ViewRobotStation _frmRobotData;

        /// <summary>
        /// Passed to ShowMe as the parent of each data form.
        /// </summary>
        private readonly Control _viewControl;

        /// <summary>
        /// The size at the last layout, compared in OnResize.
        /// </summary>
        private System.Drawing.Size _szControlSize = new System.Drawing.Size(0, 0);
        #endregion
    } // TpsCtrlStationView
} // TpsViewSYMERIA
