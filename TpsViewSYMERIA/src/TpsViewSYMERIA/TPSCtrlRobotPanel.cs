/*
 * Robot station panel whose icon follows the robot task's cell operation mode. The constructor
 * hands the base panel the robot name, a default icon and a grid column and row from the task's
 * GUI settings. It then subscribes to CellOperationModeChanged and sets the icon once. Mode-change
 * events are moved onto the UI thread before UpdateOperationMode picks one of three images.
 * Activate refreshes the icon, and Dispose removes the subscription.
 */
namespace TpsViewSYMERIA
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    internal class TpsCtrlRobotPanel : TpsCtrlStationPanel
    {
        public TpsCtrlRobotPanel(RapidTask task) : base(task.RobotName, TpsViewSYMERIA.Properties.Resources.station_robot, task.ConfigGuiSettings.RobotIconColumn, task.ConfigGuiSettings.RobotIconRow)
        {
            // Exceptions are reported and then rethrown, so a panel that failed to subscribe or to
            // set its first icon is never returned to the caller.
            try
            {
                this._rapTask = task;
                this._rapTask.CellOperationModeChanged += new EventHandler(this._rapTask_CellOperationModeChanged);
                base.StationSelected = true;
                this.UpdateOperationMode();
            }
            catch (Exception exception)
            {
                DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.ReThrowException(this, "RobotStationPanel", exception);
                throw;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _rapTask_CellOperationModeChanged(object sender, EventArgs e)
        {
            try
            {
                // The event can arrive on a non-UI thread. Invoke runs this same method again on
                // the control's thread and blocks until it is done; there InvokeRequired is false,
                // so UpdateOperationMode runs.
                if (base.InvokeRequired)
                {
                    EventHandler method = new EventHandler(this._rapTask_CellOperationModeChanged);
                    base.Invoke(method, new object[] { sender, e });
                }
                else
                {
                    this.UpdateOperationMode();
                }
            }
            catch (Exception exception)
            {
                DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.HandleException(this, "_rapTask_CellOperationModeChanged", exception);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public override void Activate()
        {
            try
            {
                // The icon is recomputed after the base activation, so it matches the current mode
                // when the panel is shown again.
                base.Activate();
                this.UpdateOperationMode();
            }
            catch (Exception exception)
            {
                DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.HandleException(this, "Activate", exception);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribing before dropping the task reference stops the task from calling into a
            // disposed panel. After the first call _rapTask is null, so a repeated Dispose only
            // reaches the base.
            if (disposing && (this._rapTask != null))
            {
                this._rapTask.CellOperationModeChanged -= new EventHandler(this._rapTask_CellOperationModeChanged);
                this._rapTask = null;
            }
            base.Dispose(disposing);
        }

        private void UpdateOperationMode()
        {
            try
            {
                // When NoCellOpMode is set, the cell mode is ignored and the plain robot icon is
                // always shown.
                if (this._rapTask.ConfigApiCommand.NoCellOpMode)
                {
                    this.Image = TpsViewSYMERIA.Properties.Resources.station_robot;
                    base.StationSelected = true;
                }
                else
                {
                    // Production shows the normal icon, Service shows the service icon, and
                    // Undefined or NoRobot share the robot-absent icon. A mode not listed here
                    // leaves the image unchanged. StationSelected is set true in every branch.
                    switch (this._rapTask.CellOperationMode)
                    {
                        case CellModeType.Production:
                            this.Image = TpsViewSYMERIA.Properties.Resources.station_robot;
                            base.StationSelected = true;
                            return;

                        case CellModeType.Service:
                            this.Image = TpsViewSYMERIA.Properties.Resources.station_robot_service;
                            base.StationSelected = true;
                            return;

                        case CellModeType.Undefined:
                        case CellModeType.NoRobot:
                            this.Image = TpsViewSYMERIA.Properties.Resources.station_robot_without;
                            base.StationSelected = true;
                            break;
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors are rethrown, so they reach the constructor, Activate or the mode-change
                // handler; only the constructor rethrows further.
                DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.ReThrowException(this, "UpdateOperationMode", exception);
                throw;
            }
        }

        private RapidTask _rapTask;
    }
}
