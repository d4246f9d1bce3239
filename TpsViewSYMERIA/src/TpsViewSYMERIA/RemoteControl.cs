/*
 * Carries out remote cell commands for one RAPID task: a homerun request is an output signal per
 * task set to 1, ResetHomerun clears it in every task, and StopAfterCycle raises the end-of-cycle
 * request of the tasks involved. The constructor can look up a group input, named in the task's
 * API configuration, that carries the cell operation mode. Activate and Deactivate attach and
 * detach its change handler, which passes changed values to the task. ExecuteHomerun and
 * ResetHomerun lock on the instance so they never interleave, and Dispose removes the handler and
 * releases the signal.
 */
using System;
using System.Text;
using System.Threading;
using System.Globalization;

using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Controllers.EventLogDomain;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Helper;

namespace TpsViewSYMERIA
{
	/// <summary>
	/// Class:	RemoteControl
	/// <para>Description:	Handles signal based remote control of robot tasks (and
	///         peripheral devices) issued from a remote location.</para>
	/// </summary>
	public class RemoteControl : IDisposable, ITpsViewActivation
	{
		#region Private Variables

		private DravevioController _dravevioCtrl = null;
		private RapidTask _rapTask = null;
		/// <summary>
		/// Null when no signal name is configured or when the lookup failed, and every use checks
		/// for that.
		/// </summary>
		private GroupSignal _giCellOpMode = null;
		/// <summary>
		/// Last mode passed to the task; a change event that repeats this value is not passed on.
		/// </summary>
		private uint _uiLastCellOpMode = 0;
		/// <summary>
		/// Makes the handler ignore the first change event it receives.
		/// </summary>
		private bool _bStartUp = true;

		#endregion
		/// <summary>
		///  CTOR
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public RemoteControl(RapidTask task)
		{
			_dravevioCtrl = DravevioController.GetInstance();

			_rapTask = task;

            string sSignalName = "";
            Signal fetchedSignal = null;
            
            try
			{
                // The name is read inside the try so a failure can be logged with it; the error is
                // logged with category Ignore, and the object works without a remote operation
                // mode.
                sSignalName = _rapTask.ConfigApiCommand.GiOpMode;

                if (!string.IsNullOrEmpty(sSignalName))
				{
					// The cast throws if the configured signal is not a group signal, and the
					// catch below handles it.
					fetchedSignal = _dravevioCtrl.GetSignal(sSignalName);
					_giCellOpMode = (GroupSignal)fetchedSignal;
				}
			}
			catch (Exception ex)
			{
				if (_giCellOpMode != null)
				{
					_giCellOpMode.Dispose();
					_giCellOpMode = null;
				}
				else if (fetchedSignal != null)
				{
					fetchedSignal.Dispose();
				}
				ErrLog.WriteToLog(ErrorCategory.Ignore, "RemoteControl",
					string.Format(CultureInfo.InvariantCulture,
						GRM.GetString("TXT_ERR_REMOTE_CELL_OPMODE"), sSignalName), ex);
			}
		}

		/// <summary>
		/// Method:		ExecuteHomerun
		/// <para>Description:	Performs remote homerun</para>
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public void ExecuteHomerun()
		{
			// Locking on this instance serializes homerun and reset requests.
			lock (this)
			{
				try
				{
					if (_rapTask != null)
					{
						// In a multi-move system, only this task is flagged when it runs forward,
						// all tasks run and the homerun configuration aborts the program;
						// otherwise all tasks are stopped, moved to main and flagged.
						if (_rapTask.Kernel.IsMultiMoveSystem)
						{
							// Multimove system
							if ((_rapTask.TaskExecutionType == ExecutionType.Forward) &&
									_rapTask.Kernel.AllTasksRunning &&
									_rapTask.ConfigHomerun.AbortProgram)
							{
								// If one TaskActivate=True and if HomerunParams abort abortProg=true
								//  only program in this task -> running
								//  motion execution
								SetHomeRunRequest(_rapTask, 1);
							}
							else
							{
								// Abort program execution
								_dravevioCtrl.ProgramStop();
								// A fixed 500 ms pause, with the lock held, between the stop and
								// the cancel and PP-to-main calls.
								Thread.Sleep(500);
								if (_rapTask.TaskExecutionType == ExecutionType.Cycle)
								{
									_dravevioCtrl.CancelRapidRoutine(_rapTask.TaskName);
								}

								// All tasks are moved to main  
								_rapTask.Kernel.AllPPtoMain();

								// Set go home request 
								foreach (RapidTask task in _rapTask.Kernel.RapidTasks)
								{
									SetHomeRunRequest(task, 1);
								}
							}
						}
						else
						{
							// Single tasking system
							if (_rapTask.TaskExecutionType == ExecutionType.Cycle)
							{
								// Abort program execution
								_dravevioCtrl.ProgramStop();
								_dravevioCtrl.CancelRapidRoutine(_rapTask.TaskName);
							}
							if (_rapTask.TaskExecutionState != ExecutionState.Running)
							{
								// PP to Main
								_rapTask.PPtoMain();
							}

							// Set go home request 
							SetHomeRunRequest(_rapTask, 1);
						}
					}
				}
				catch (Exception ex)
				{
					// Failures are logged and never thrown to the caller.
					ErrLog.WriteToLog(ErrorCategory.Controller, "RemoteControl.ExecuteHomerun", "", ex);
				}
			}
		}

		/// <summary>
		/// Method:		ResetHomerun
		/// <para>Description:	Performs reset go home in active tasks</para>
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public void ResetHomerun()
		{
			lock (this)
			{
				// The program is stopped both before and after the go-home outputs are cleared in
				// every kernel task.
				try
				{
					/// Abort program
					_dravevioCtrl.ProgramStop();

					// Reset go home signals in all tasks
					foreach (RapidTask task in _rapTask.Kernel.RapidTasks)
					{
						SetHomeRunRequest(task, 0);
					}

					/// Abort program
					_dravevioCtrl.ProgramStop();
				}
				catch (Exception ex)
				{
					ErrLog.WriteToLog(ErrorCategory.Controller, "RemoteControl.ResetHomerun", "", ex);
				}
			}
		}

		/// <summary>
		/// Method:		SetHomeRunRequest
		/// <para>Description:	Sets homerun signal for specifed task</para>
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void  SetHomeRunRequest(RapidTask tsk, int value)
		{
			try
			{
				// The signal name is "do", then the task name, then DoGoHomeSuffix, so task T1
				// gives "doT1" followed by the suffix; a failure is logged for that task only, and
				// the callers' loops go on.
				_dravevioCtrl.WriteDigitalSignal(
					string.Format(CultureInfo.InvariantCulture,
					"do{0}{1}", tsk.TaskName, Declaration.Signals.DoGoHomeSuffix), value, true);
			}
			catch (Exception ex)
			{
				ErrLog.WriteToLog(ErrorCategory.Controller, "RemoteControl.SetHomeRunRequest",
					GRM.GetString("TXT_ERR_HOMERUN_START"), ex);
			}
		}

		/// <summary>
		/// Method:		StopAfterCycle
		/// <para>Description:	Signals end of cycle to each task in PartData.TaskList. Exception will propagate to caller</para>
		/// </summary>
		public void StopAfterCycle()
		{
			try
			{
				// This task is always included, along with any task named in the current part's
				// task list.
				PartData currentPartData = _rapTask.CurrentPartData;
				foreach (RapidTask task in _rapTask.Kernel.RapidTasks)
				{
					if ((_rapTask.TaskName == task.TaskName) || (currentPartData.InTaskList(task.TaskName)))
					{
						// Signal end of cycle in task
						if (task.ConfigApiCommand.DirectStopAfterCycle)
						{
							// uses a second level of stop
							task.RequestEndOfCycle = 2;
						}
						else
						{
							if (task.RequestEndOfCycle < 1)
							{
								task.RequestEndOfCycle = 1;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Unlike the homerun methods, this method logs and rethrows so the caller sees the
				// failure.
				ExceptionHandler.ReThrowException(this, "StopAfterCycle", ex);
				throw;
			}
		}

		/// <summary>
		/// Callback function that is fired whenever giCellOpMode input changes
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void  giCellOpMode_Changed(object sender, SignalChangedEventArgs e)
		{
			try
			{
				// The first event after construction is dropped and does not update
				// _uiLastCellOpMode.
				if (_bStartUp)
				{
					/// Just to skip first callout default is cell OP mode = 1
					_bStartUp = false;
				}
				else if (_uiLastCellOpMode != e.NewSignalState.GroupValue)
				{
					_uiLastCellOpMode = (uint)e.NewSignalState.GroupValue;
					_rapTask.SetRemoteCellOperationMode(e.NewSignalState.GroupValue);
				}
			}
			catch (Exception ex)
			{
				// This is a callback function that should not fail, should it do so exit sliently
				ExceptionHandler.HandleException(this, "giCellOpMode_Changed", ex);
			}
		}

		/// <summary>
		/// DTOR
		/// </summary>
		public void Dispose()
		{
			// Dispose of the object.
			Dispose(true);

			// GC.SuppressFinalize keeps the runtime from queuing a finalizer call for this object
			// once it has been disposed.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Disposes the object.
		/// </summary>
		/// <param name="disposing"> True to dispose of all managed and unmanaged resources. </param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		protected virtual void Dispose(Boolean disposing)
		{
			if (disposing)
			{
				try
				{
					if (_giCellOpMode != null)
					{
						// The handler is removed before the signal is disposed, so no callback
						// reaches this object afterwards.
						_giCellOpMode.Changed -= new SignalChangedEventHandler(giCellOpMode_Changed);
						_giCellOpMode.Dispose();
						_giCellOpMode = null;
					}
					_rapTask = null;
					_dravevioCtrl = null;
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException(this, "Dispose", ex);
				}
			}
		}

		#region ITpsViewActivation Members

		/// <summary>
		/// Method called from view Activate. Enabled the signal callbacks to running GUI functions
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public void Activate()
		{
			try
			{
				if (_giCellOpMode != null)
				{
					// Each call adds one handler, so Activate must be paired with Deactivate to
					// avoid duplicate callbacks.
					_giCellOpMode.Changed += new SignalChangedEventHandler(giCellOpMode_Changed);
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(this, "Activate", ex);
			}
		}

		/// <summary>
		/// Method called from view Deactivate. Disables the signal callbacks to running GUI functions
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public void Deactivate()
		{
			try
			{
				if (_giCellOpMode != null)
				{
					_giCellOpMode.Changed -= new SignalChangedEventHandler(giCellOpMode_Changed);
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(this, "Deactivate", ex);
			}
		}
		#endregion
	}
}
