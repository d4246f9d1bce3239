/*
 * Builds one shared kernel over the controller's motion tasks and keeps their per-task data
 * consistent for the operator panel. The constructor wraps each motion task in a RapidTask, fixes
 * unique tab page indexes, orders the tasks by them and derives the project folder from the first
 * task. LoadProject and the Reload methods have every task read its data first and then run the
 * cross-task checks, which remove, flag or link entries that disagree between tasks. The same task
 * list also serves signal text formatting, program pointer resets, the motors-on pulse and view
 * activation. Dispose clears the static instance, so the next GetInstance call builds a fresh
 * kernel.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Xml.Serialization;
using System.Globalization;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Resources;
using GRM = DRAVEVIO.Robotics.Helper.GRM;
using Activation = DRAVEVIO.Robotics.Tps.Taf.ITpsViewActivation;
using Micc = DRAVEVIO.Robotics.Controllers.RapidDomain;

namespace TpsViewSYMERIA
{
    /// <summary>
    /// Only one instance is meant to exist: the constructor is private and callers go through
    /// GetInstance.
    /// </summary>
    public sealed class RapidKernel : IDisposable, Activation
    {
        /// <summary>
        /// Raised again for every task's CellOperationModeChanged, so a view subscribes once here
        /// instead of once per task.
        /// </summary>
        public event EventHandler CellOperationModeChanged;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        void OnCellOperationModeChanged()
        {
            // An exception thrown by a subscriber is passed to the exception handler and does not
            // reach the task that raised the change.
            try
            {
                if (CellOperationModeChanged != null)
                {
                    CellOperationModeChanged(this, EventArgs.Empty);
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "OnTaskViewChanged", exc);
            }
        }

        #region Singleton with double checked locking

        /// <summary>
        /// Builds the kernel on the first call and returns that same object until Dispose clears
        /// the static reference.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public static RapidKernel GetInstance()
        {
            try
            {
                // Dispose sets the lock object to null, so it is created again here before anyone
                // can lock on it.
                if (_objLock == null)
                {
                    _objLock = new Object();
                }

                lock (_objLock)
                {
                    // The lock makes sure only one caller runs the constructor, because the
                    // constructor reads the controller and writes signals.
                    return _rapKernel ?? (_rapKernel = new RapidKernel());
                }
            }
            catch (Exception exc)
            {
                // The handler reports the error, and the rethrow passes the original exception on
                // to the caller.
                ExceptionHandler.ReThrowException("RapidKernel", "GetInstance", exc);
                throw;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Setup order matters: tasks are wrapped first, then the project folder is read from task
        /// 0, then tab indexes are fixed, then the list is reordered by those indexes.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        RapidKernel()
        {
            _dravevioCtrl = DravevioController.GetInstance();
            // Each motion task gets its position in this list as its number in the RapidTask
            // wrapper, before any reordering.
            Collection<Micc.Task> tskList = _dravevioCtrl.GetMotionTaskList;
            _tskRapidTaskList = new Collection<RapidTask>();
            Collection<RapidTask> tskListSortedByPageIndex = new Collection<RapidTask>();
            try
            {
                int i;
                for (i = 0; i < tskList.Count; i++)
                {
                    this._tskRapidTaskList.Add(new RapidTask(this, i, tskList[i]));
                }

                SetProjectFolderPath();

                // This must run before the ordering loop, because the ordering compares
                // TabPageIndex values that are only unique and in range after this call.
                ValidateTabIndex();

                ExternalApplications = new ExternalApplications(true);

                foreach (RapidTask rt in this._tskRapidTaskList)
                {
                    rt.CellOperationModeChanged += new EventHandler(this.tskSource_CellOperationModeChanged);

                    // Each task goes in front of the first task already placed whose tab page index
                    // is larger, or at the end when none is larger. For example, indexes arriving
                    // as 1, 3, 2 end up as 1, 2, 3.
                    int index = -1;
                    for (int j = 0; j < tskListSortedByPageIndex.Count; j++)
                    {
                        if (rt.ConfigGuiSettings.TabPageIndex < tskListSortedByPageIndex[j].ConfigGuiSettings.TabPageIndex)
                        {
                            index = j;
                            break;
                        }
                    }

                    if (index == -1)
                    {
                        tskListSortedByPageIndex.Add(rt);
                    }
                    else
                    {
                        tskListSortedByPageIndex.Insert(index, rt);
                    }
                }
                // The sorted items replace the original contents of the same collection, so code
                // holding a reference to RapidTasks sees the new order.
                this._tskRapidTaskList.Clear();
                foreach (RapidTask rt in tskListSortedByPageIndex)
                {
                    this._tskRapidTaskList.Add(rt);
                }

                if (this._tskRapidTaskList != null && this._tskRapidTaskList.Count > 0)
                {
                    // Dialog settings are keyed on whichever task ends up first after the
                    // reordering, and they stay null when there are no tasks.
                    this._cfgDialogSettings = new ProcessDialogSettings(this._tskRapidTaskList[0].TaskName);
                }

                ConfigPartSettings = new ProcessPartSettings();

                if (_dravevioCtrl != null)
                {
                    // Both outputs start low, so the first SwitchMotorsOn pulse begins from a
                    // known level.
                    _dravevioCtrl.WriteSignal(Declaration.Signals.DoMotorsOn, 0);
                    _dravevioCtrl.WriteSignal(Declaration.Signals.DoResetEStop, 0);
                }
            }
            catch (Exception exc)
            {
                // Startup errors are logged and not thrown, so the instance can exist with only
                // part of its setup done; the rest of the class reads the task list with that in
                // mind.
                ErrLog.WriteToLog(ErrorCategory.Startup, "Rapidkernel.Constructor", exc);
            }
            finally
            {
                tskListSortedByPageIndex.Clear();
                tskList.Clear();
                // Runs even when setup failed, so messages queued during startup, including the
                // one logged above, still get shown.
                MessageHandling.ShowMessages();
            }
        }

        /// <summary>
        /// Works out the folder that holds the projects. Task 0's configured folder is used on a
        /// real controller, and the home project path is used on a virtual one or when nothing is
        /// configured.
        /// </summary>
        void SetProjectFolderPath()
        {
            // The default folder is the controller home path joined with the configured home
            // project path.
            string projectFolderPath = string.Format(CultureInfo.InvariantCulture, "{0}/{1}", _dravevioCtrl.GetEnvironmentPath(EnvironmentPath.Home), Declaration.Settings.HomeProjectPath);
            string confFolderPath = DravevioController.IsVirtual || this._tskRapidTaskList == null || this._tskRapidTaskList[0] == null ? projectFolderPath : this._tskRapidTaskList[0].ConfigGuiSettings.ProjectFolderPath;
            if (string.IsNullOrEmpty(confFolderPath))
            {
                confFolderPath = projectFolderPath;
            }
            // A "HOME:" prefix stands for the controller home path. For example, "HOME:Projects"
            // becomes "<home>/Projects".
            if (confFolderPath.StartsWith("HOME:", StringComparison.OrdinalIgnoreCase))
            {
                confFolderPath = string.Format(CultureInfo.InvariantCulture, "{0}/{1}", _dravevioCtrl.GetEnvironmentPath(EnvironmentPath.Home), confFolderPath.Remove(0, 5));
            }
            // The following path rules apply only on a real controller.
            if (!DravevioController.IsVirtual)
            {
                // A path that names hd0a without a leading slash gets one, so "hd0a/x" becomes
                // "/hd0a/x".
                if (confFolderPath.StartsWith("hd0a", StringComparison.OrdinalIgnoreCase))
                {
                    confFolderPath = string.Format(CultureInfo.InvariantCulture, "/{0}", confFolderPath);
                }
                // Any other path that still does not start with "/hd0a" is treated as relative to
                // home. For example, "Projects" becomes "<home>/Projects".
                if (!confFolderPath.StartsWith("/hd0a", StringComparison.OrdinalIgnoreCase))
                {
                    confFolderPath = string.Format(CultureInfo.InvariantCulture, "{0}/{1}", _dravevioCtrl.GetEnvironmentPath(EnvironmentPath.Home), confFolderPath);
                }
            }
            ProjectFolderPath = confFolderPath;
        }

        /// <summary>
        /// Subscribed to every task in the constructor and unsubscribed in Dispose, using the same
        /// handler method.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        void tskSource_CellOperationModeChanged(object sender, EventArgs e)
        {
            try
            {
                OnCellOperationModeChanged();
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "tskSource_CellOperationModeChanged", exc);
            }
        }

        #endregion

        #region Reload

        /// <summary>
        /// Every task rereads its menu data before validation starts, because the checks compare
        /// entries across tasks.
        /// </summary>
        public void ReloadMenudata()
        {
            try
            {
                foreach (RapidTask tsk in _tskRapidTaskList)
                {
                    tsk.UpdateMenudataList(true);
                }
                ValidateMenuData();
            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "ReloadMenuData", exc);
                throw;
            }
        }

        /// <summary>
        /// Each task first checks that its own program numbers are unique. Cross-task checks run
        /// only when there is more than one motion task. Setup menus that fail are removed from
        /// their own task and from every task in their list.
        /// </summary>
        void ValidateMenuData()
        {
            try
            {
                foreach (RapidTask tsk in _tskRapidTaskList)
                {
                    tsk.ValidateMenudataProgNoUnique();

                    if (IsMultiMoveSystem)
                    {
                        for (int i = 0; i < tsk.SetupMenuDataList.Count; i++)
                        {
                            MenuData testMenu = tsk.SetupMenuDataList[i];

                            if (!VerifySetupMenuData(testMenu, tsk.TaskName))
                            {
                                DeleteSetupMenuDataItem(testMenu, tsk.TaskName);
                                i--;
                            }
                        }

                        for (int i = 0; i < tsk.ServiceMenuDataList.Count; i++)
                        {
                            MenuData testMenu = tsk.ServiceMenuDataList[i];

                            if (!VerifyServiceMenuData(testMenu, tsk.TaskName))
                            {
                                DeleteServiceMenuDataItem(testMenu, tsk.TaskName);
                                i--;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "ValidateMenuData", exc);
                throw;
            }
        }

        /// <summary>
        /// Checks that every non-empty name in the menu's task list matches a kernel task, ignoring
        /// case. Empty entries are skipped, and an empty list passes.
        /// </summary>
        bool VerifyTaskList(MenuData menu)
        {
            try
            {
                if (menu.TaskListEmpty)
                {
                    return true;
                }

                string[] tsknms = menu.GetTaskList();
                int j;
                for (int i = 0; i < tsknms.Length; i++)
                {
                    if (!string.IsNullOrEmpty(tsknms[i]))
                    {
                        bool bFoundIt = false;
                        for (j = 0; j < _tskRapidTaskList.Count; j++)
                        {
                            if (tsknms[i].Equals(_tskRapidTaskList[j].TaskName, StringComparison.OrdinalIgnoreCase))
                            {
                                bFoundIt = true;
                                break;
                            }
                        }

                        if (!bFoundIt)
                        {
                            ErrLog.ShowErrorMessage(null, ErrorCategory.UserDefined, "RapidKernel.VerifySetupMenuData", string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_RAPID_TASKLIST_TASK_UNDEF"), menu.VariablePath.VariableName, tsknms[i]));
                            return false;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "VerifyTaskList", exc);
                throw;
            }
            return true;
        }




        /// <summary>
        /// Rules for a setup menu shared between tasks: an empty task list always passes. Otherwise
        /// the list must include the owning task and name only known tasks. Every other task in the
        /// list must define a setup menu with the same variable name (ignoring case) and an equal
        /// task list.
        /// </summary>
        bool VerifySetupMenuData(MenuData testMenu, string taskName)
        {
            try
            {
				if (testMenu.TaskListEmpty)
				{
					return true;
				}

				// For example, a menu in T_ROB1 whose list names only T_ROB2 fails here and is
				// removed.
				if (!testMenu.InTaskList(taskName))
				{
					ErrLog.ShowErrorMessage(null, ErrorCategory.UserDefined, "RapidKernel.VerifySetupMenuData", string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_RAPID_MENUDATA_NO_TASK"), testMenu.VariablePath, testMenu.TaskListAsString, taskName));
					return false;
				}

				if (!VerifyTaskList(testMenu))
				{
					return false;
				}

				string symbol = testMenu.VariablePath.VariableName;
				// The first failure shows a dialog and returns false, so each menu produces at
				// most one message.
				foreach (RapidTask tsk in _tskRapidTaskList)
				{
					if (tsk != null && tsk.TaskName != taskName && testMenu.InTaskList(tsk.TaskName))
					{
						bool bFoundIt = false;
						foreach (MenuData menu in tsk.SetupMenuDataList)
						{
							if (symbol.Equals(menu.VariablePath.VariableName, StringComparison.OrdinalIgnoreCase))
							{
								bFoundIt = true;
								// Finding a same-named menu with an equal list ends the search in
								// that task; the outer loop then checks the next listed task.
								if (menu.IsTaskListEqual(testMenu.GetTaskList()))
								{
									break;
								}

								ErrLog.ShowErrorMessage(null, ErrorCategory.UserDefined, "RapidKernel.VerifySetupMenuData", string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_RAPID_MENUDATA_TASKLIST_UNEQUAL"), testMenu.VariablePath, menu.VariablePath));
								return false;
							}
						}

						if (!bFoundIt)
						{
							ErrLog.ShowErrorMessage(null, ErrorCategory.UserDefined, "RapidKernel.VerifySetupMenuData", string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_RAPID_MENUDATA_NOT_DEF"), tsk.TaskName, testMenu.VariablePath.VariableName));
							return false;
						}
					}
				}
            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "VerifySetupMenuData", exc);
                throw;
            }
            return true;
        }

        /// <summary>
        /// Removes the first setup menu with the same variable name, ignoring case, from the owning
        /// task and from every task in the menu's list. Later tasks then no longer hold the broken
        /// entry when their own validation runs.
        /// </summary>
        void DeleteSetupMenuDataItem(MenuData menu, string taskName)
        {
            try
            {
                foreach (RapidTask tsk in _tskRapidTaskList)
                {
                    if (tsk.TaskName == taskName || menu.InTaskList(tsk.TaskName))
                    {
                        string symbol = menu.VariablePath.VariableName;
                        for (int i = 0; i < tsk.SetupMenuDataList.Count; i++)
                        {
                            if (tsk.SetupMenuDataList[i].VariablePath.VariableName.Equals(symbol, StringComparison.OrdinalIgnoreCase))
                            {
                                tsk.SetupMenuDataList.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "DeleteSetupMenuDataItem", exc);
                throw;
            }
        }

        /// <summary>
        /// Uses the same rules as VerifySetupMenuData, but compares against each other task's
        /// service menu list.
        /// </summary>
        bool VerifyServiceMenuData(MenuData testMenu, string taskName)
        {
            try
            {
				if (testMenu.TaskListEmpty)
				{
					return true;
				}

				if (!testMenu.InTaskList(taskName))
				{
					ErrLog.ShowErrorMessage(null, ErrorCategory.UserDefined, "RapidKernel.VerifySetupMenuData", string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_RAPID_MENUDATA_NO_TASK"), testMenu.VariablePath, testMenu.TaskListAsString, taskName));
					return false;
				}

				if (!VerifyTaskList(testMenu))
				{
					return false;
				}

				string symbol = testMenu.VariablePath.VariableName;
				foreach (RapidTask tsk in _tskRapidTaskList)
				{
					if (tsk != null && tsk.TaskName != taskName && testMenu.InTaskList(tsk.TaskName))
					{
						bool bFoundIt = false;
						foreach (MenuData menu in tsk.ServiceMenuDataList)
						{
							if (symbol.Equals(menu.VariablePath.VariableName, StringComparison.OrdinalIgnoreCase))
							{
								bFoundIt = true;
								if (menu.IsTaskListEqual(testMenu.GetTaskList()))
								{
									break;
								}

								ErrLog.ShowErrorMessage(null, ErrorCategory.UserDefined, "RapidKernel.VerifyServiceMenuData", string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_RAPID_MENUDATA_TASKLIST_UNEQUAL"), testMenu.VariablePath, menu.VariablePath));
								return false;
							}
						}

						if (!bFoundIt)
						{
							ErrLog.ShowErrorMessage(null, ErrorCategory.UserDefined, "RapidKernel.VerifyServiceMenuData", string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_RAPID_MENUDATA_NOT_DEF"), tsk.TaskName, testMenu.VariablePath.VariableName));
							return false;
						}
					}
				}
            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "VerifyServiceMenuData", exc);
                throw;
            }
            return true;
        }

        /// <summary>
        /// Works like DeleteSetupMenuDataItem, but on the service menu lists.
        /// </summary>
        void DeleteServiceMenuDataItem(MenuData menu, string taskName)
        {
            try
            {
                foreach (RapidTask tsk in _tskRapidTaskList)
                {
                    if (tsk.TaskName == taskName || menu.InTaskList(tsk.TaskName))
                    {
                        string symbol = menu.VariablePath.VariableName;
                        for (int i = 0; i < tsk.ServiceMenuDataList.Count; i++)
                        {
                            if (tsk.ServiceMenuDataList[i].VariablePath.VariableName.Equals(symbol, StringComparison.OrdinalIgnoreCase))
                            {
                                tsk.ServiceMenuDataList.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "DeleteServiceMenuDataItem", exc);
                throw;
            }
        }

        /// <summary>
        /// With a non-null owner, part data problems are shown as dialogs; with a null owner they
        /// only go to the log.
        /// </summary>
        public void ReloadPartdata(Control owner)
        {
            try
            {
                foreach (RapidTask tsk in _tskRapidTaskList)
                {
                    tsk.UpdatePartdataList(true);
                }
                ValidatePartData(owner);
            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "ReloadPartData", exc);
                throw;
            }
        }

        /// <summary>
        /// Unlike menus, part data that fails the checks is kept in the list and only marked with
        /// TaskListIsValid set to false.
        /// </summary>
        void ValidatePartData(Control owner)
        {
            try
            {
                foreach (RapidTask tsk in _tskRapidTaskList)
                {
                    tsk.ValidatePartdataProgNoUnique();
                }

                if (IsMultiMoveSystem)
                {
                    foreach (RapidTask tsk in _tskRapidTaskList)
                    {
                        for (int i = 0; i < tsk.PartDataList.Count; i++)
                        {
                            PartData part = tsk.PartDataList[i];

                            if (!VerifyPartData(owner, part, tsk.TaskName))
                            {
                                part.TaskListIsValid = false;
                                // The changed item is written back into the list at the same index
                                // after its flag is set.
                                tsk.PartDataList[i] = part;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "ValidatePartData", exc);
                throw;
            }
        }

        /// <summary>
        /// Follows the same rules as the MenuData version, but messages go through LogMessage so
        /// the owner decides between dialog and log.
        /// </summary>
        bool VerifyTaskList(Control owner, PartData part)
        {
            try
            {
				if (part.TaskListEmpty)
				{
					return true;
				}

				string[] tsknms = part.GetTaskList();
				int j;
				for (int i = 0; i < tsknms.Length; i++)
				{
					if (!string.IsNullOrEmpty(tsknms[i]))
					{
						bool bFoundIt = false;
						for (j = 0; j < _tskRapidTaskList.Count; j++)
						{
							if (tsknms[i].Equals(_tskRapidTaskList[j].TaskName, StringComparison.OrdinalIgnoreCase))
							{
								bFoundIt = true;
								break;
							}
						}

						if (!bFoundIt)
						{
							LogMessage(owner, ErrorCategory.UserDefined, "RapidKernel.VerifySetupMenuData", string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_RAPID_TASKLIST_TASK_UNDEF"), part.VariablePath.VariableName, tsknms[i]));
							return false;
						}
					}
				}

            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "VerifyTaskList", exc);
                throw;
            }
            return true;
        }

        /// <summary>
        /// Applies the shared task list rules to part data. A mismatch does not stop the scan:
        /// every listed task is checked, each problem is logged, and the result is false if any
        /// check failed.
        /// </summary>
        bool VerifyPartData(Control owner, PartData checkpart, string taskName)
        {
            try
            {
				if (checkpart.TaskListEmpty)
				{
					return true;
				}

				if (!checkpart.InTaskList(taskName))
				{
					LogMessage(owner, ErrorCategory.UserDefined, "RapidKernel.VerifySetupMenuData", string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_RAPID_PARTDATA_NO_TASK"), checkpart.VariablePath, checkpart.TaskListAsString, taskName));
					return false;
				}

				if (!VerifyTaskList(owner, checkpart))
				{
					return false;
				}

				bool bVerified = true;
				string symbol = checkpart.VariablePath.VariableName;
				foreach (RapidTask tsk in _tskRapidTaskList)
				{
					// The owning task is skipped, because the InTaskList check above already
					// covered it.
					if (tsk != null && tsk.TaskName != taskName && checkpart.InTaskList(tsk.TaskName))
					{
						bool bFoundIt = false;
						for (int i = 0; i < tsk.PartDataList.Count; i++)
						{
							PartData part = tsk.PartDataList[i];
							if (part.VariablePath.VariableName.Equals(symbol, StringComparison.OrdinalIgnoreCase))
							{
								bFoundIt = true;
								if (checkpart.IsTaskListEqual(part.GetTaskList()))
								{
									break;
								}

								// The other task's same-named part is flagged as well, so both
								// sides of an unequal pair show as invalid.
								bVerified = false;
								part.TaskListIsValid = false;
								tsk.PartDataList[i] = part;
								LogMessage(owner, ErrorCategory.UserDefined, "RapidKernel.VerifyPartData", string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_RAPID_PARTDATA_TASKLIST_UNEQUAL"), checkpart.VariablePath, part.VariablePath));
							}
						}

						if (!bFoundIt)
						{
							bVerified = false;
							LogMessage(owner, ErrorCategory.UserDefined, "RapidKernel.VerifySetupMenuData", string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_RAPID_PARTDATA_NOT_DEF"), tsk.TaskName, checkpart.VariablePath.VariableName));
						}
					}
				}
				return bVerified;
			}
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "VerifyPartData", exc);
                throw;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        void LogMessage(Control owner, ErrorCategory category, string methodName, string text)
        {
            try
            {
                if (owner == null)
                {
                    ErrLog.WriteToLog(category, methodName, text);
                }
                else
                {
                    ErrLog.ShowErrorMessage(null, category, methodName, text);
                }
            }
            catch (Exception exc)
            {
               ExceptionHandler.HandleException(this, "LogMessage", exc);
            }

        }

        /// <summary>
        /// Links cycle entries across tasks, but only on a multi-move system with
        /// CycleSelectAllRobots set in the dialog settings.
        /// </summary>
        void ValidateCycleData()
        {
            try
            {
                if (IsMultiMoveSystem && DialogSettings.CycleSelectAllRobots)
                {
                    foreach (RapidTask tsk in _tskRapidTaskList)
                    {
                        foreach (RapidTask tsk2 in _tskRapidTaskList)
                        {
                            // Every ordered pair of different tasks is visited, so each matching
                            // pair is handled twice, once from each side.
                            if (tsk.TaskName != tsk2.TaskName)
                            {
                                for (int outIdx = 0; outIdx < tsk.CycleDataList.Count; outIdx++)
                                {
                                    for (int inIdx = 0; inIdx < tsk2.CycleDataList.Count; inIdx++)
                                    {
                                        // Only CycleCountStart and CycleStoppedIdle entries take
                                        // part, and they must be equal by their own Equals. Both
                                        // entries are given both task names.
                                        if ((tsk.CycleDataList[outIdx].CycleType == CycleType.CycleCountStart ||
                                             tsk.CycleDataList[outIdx].CycleType == CycleType.CycleStoppedIdle) &&
                                            tsk.CycleDataList[outIdx].Equals(tsk2.CycleDataList[inIdx]))
                                        {
                                            tsk.CycleDataList[outIdx].AddTaskNames(tsk.TaskName, tsk2.TaskName);
                                            tsk2.CycleDataList[inIdx].AddTaskNames(tsk.TaskName, tsk2.TaskName);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "ValidateCycleData", exc);
                throw;
            }
        }

        #endregion

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal string EvaluateSignalInfo(IntMsgData msg)
        {
            try
            {
                if(_tskRapidTaskList == null || string.IsNullOrEmpty(msg.SignalInfo))
                {
                    return string.Empty;
                }

                // If no task matches the message's task name, taskPtr stays null and the signal
                // names are passed through unchanged.
                RapidTask taskPtr = null;
                foreach (RapidTask tsk in _tskRapidTaskList)
                {
                    if (msg.TaskName.Equals(tsk.TaskName, StringComparison.OrdinalIgnoreCase))
                    {
                        taskPtr = tsk;
                        break;
                    }
                }

                string retVal;
                if (msg.SignalInfo.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    retVal = SplitGroupSignals(taskPtr, msg.SignalInfo.Remove(0, 1));
                }
                else
                {
                    retVal = SplitDigitalSignals(taskPtr, msg.SignalInfo);
                }
                return retVal;
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "GetSignalNames", exc);
                return msg.SignalInfo;
            }
        }

        /// <summary>
        /// Takes the leading run of letters, digits and underscores as the signal name and replaces
        /// every occurrence of it with the task's real signal name. For example, "gi_Code=5"
        /// becomes "&lt;real name of gi_Code&gt;=5".
        /// </summary>
        string SplitGroupSignals(RapidTask tsk, string value)
        {
            StringBuilder txtSigName = new StringBuilder();
            string txtSigNameAlias;

            try
            {
                foreach (char t in value)
                {
                    if (!char.IsLetterOrDigit(t) && t != '_')
                    {
                        break;
                    }
                    txtSigName.Append(t);
                }
                if (txtSigName.Length > 0 && tsk != null)
                {
                    txtSigNameAlias = value.Replace(txtSigName.ToString(), tsk.GetRealSignalName(txtSigName.ToString()));
                }
                else
                {
                    txtSigNameAlias = value;
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "SplitDigitalSignals", exc);
                throw;
            }

            return txtSigNameAlias;
        }

        /// <summary>
        /// Parses a condition such as "*di_A&amp;di_B": "*" before a name inverts it, "&amp;", "!"
        /// and "^" set AND, OR and XOR for the next name, and a separator ends a name. That example
        /// yields "di_A=0 AND di_B=1", with real names filled in.
        /// </summary>
        string SplitDigitalSignals(RapidTask tsk, string value)
        {
            StringBuilder txtSigName = new StringBuilder();
            StringBuilder txtSigNameAlias = new StringBuilder();
            CrossSignalOperand cso = CrossSignalOperand.None;
            bool invertValue = false;
            string retVal;

            try
            {
                foreach (char t in value)
                {
                    if (char.IsLetterOrDigit(t) || t == '_')
                    {
                        txtSigName.Append(t);
                    }
                    else
                    {
                        // Only names longer than one character are emitted before a separator or
                        // operator. The name buffer is then cleared, and invert and operand are
                        // reset, so they apply to one name only.
                        if (char.IsSeparator(t) || (txtSigName.Length > 1 && (t == '!' || t == '&' || t == '^')))
                        {
                            if (txtSigName.Length > 1)
                            {
                                txtSigNameAlias.Append(AddSignalCondition(tsk, txtSigName.ToString(), invertValue, cso));
                                invertValue = false;
                                cso = CrossSignalOperand.None;
                            }
                            txtSigName.Length = 0;
                        }

                        if (t == '^')
                        {
                            cso = CrossSignalOperand.XOR;
                        }
                        else if (t == '!')
                        {
                            cso = CrossSignalOperand.OR;
                        }
                        else if (t == '&')
                        {
                            cso = CrossSignalOperand.AND;
                        }
                        else if (t == '*' && txtSigName.Length == 0)
                        {
                            invertValue = true;
                        }
                    }
                }
                // The last name has no separator after it, so any non-empty remainder is emitted
                // here.
                if (txtSigName.Length > 0)
                {
                    txtSigNameAlias.Append(AddSignalCondition(tsk, txtSigName.ToString(), invertValue, cso));
                }

                retVal = txtSigNameAlias.ToString();
            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "SplitDigitalSignals", exc);
                throw;
            }
            return retVal;
        }

        /// <summary>
        /// Builds one term as operand prefix, signal name and "=0" when inverted or "=1" otherwise.
        /// For example, AND with "di_B" not inverted gives " AND di_B=1". With no task, the name is
        /// used as given.
        /// </summary>
        string AddSignalCondition(RapidTask tsk, string signalName, bool bInvert, CrossSignalOperand operand)
        {
            StringBuilder resStr;
            string retStr;

            try
            {
                resStr = new StringBuilder();

                switch (operand)
                {
                    case CrossSignalOperand.AND:
                        resStr.Append(" AND ");
                        break;
                    case CrossSignalOperand.OR:
                        resStr.Append(" OR ");
                        break;
                    case CrossSignalOperand.XOR:
                        resStr.Append(" XOR ");
                        break;
                }

                resStr.Append(tsk == null ? signalName : tsk.GetRealSignalName(signalName));
                resStr.Append(bInvert ? "=0" : "=1");
                retStr = resStr.ToString();
            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "AddSignalCondition", exc);
                throw;
            }

            return retStr;
        }

        #region Public

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void SetGuiIsRunning()
        {
            try
            {
                if (this._tskRapidTaskList != null)
                {
                    foreach (RapidTask tsk in this._tskRapidTaskList)
                    {
                        tsk.SetGuiIsRunning();
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(this, "SetGuiIisRunning", exc);
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        void ValidateTabIndex()
        {
            Collection<int> index = new Collection<int>();
            try
            {
                int i;
                foreach (RapidTask tsk in this._tskRapidTaskList)
                {
                    i = tsk.ConfigGuiSettings.TabPageIndex;
                    if (i > 0 && i <= this._tskRapidTaskList.Count && index.IndexOf(i) < 0)
                    {
                        index.Add(i);
                    }
                    else
                    {
                        tsk.ConfigGuiSettings.TabPageIndex = -1;
                    }
                }
                foreach (RapidTask tsk in this._tskRapidTaskList)
                {
                    if (tsk.ConfigGuiSettings.TabPageIndex < 0)
                    {
                        for (int l = 1; l <= this._tskRapidTaskList.Count; l++)
                        {
                            if (index.IndexOf(l) < 0)
                            {
                                tsk.ConfigGuiSettings.TabPageIndex = l;
                                index.Add(l);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ErrLog.WriteToLog(ErrorCategory.Startup, "Rapidkernel.ValidateTabIndex", exc);
            }
            finally
            {
                index.Clear();
            }
        }

        /// <summary>
        /// Pulses the motors-on output, with a length of 1000, only in Auto mode and while the
        /// controller is not in the EmergencyStop state (that one is reset first). In every other
        /// mode or state the call does nothing.
        /// </summary>
        public void SwitchMotorsOn()
        {
            try
            {
                if (_dravevioCtrl.CtrlOpMode == DRAVEVIO.Robotics.Controllers.ControllerOperatingMode.Auto &&
                    _dravevioCtrl.CtrlStatus != DRAVEVIO.Robotics.Controllers.ControllerState.EmergencyStop)
                {
                    _dravevioCtrl.PulseDigitalSignal(Declaration.Signals.DoMotorsOn, 1000);
                }
            }
            catch (DRAVEVIO.Robotics.GeneralException exc)
            {
                ExceptionHandler.HandleException(this, "SwitchMotorsOn", exc);
            }
        }

        /// <summary>
        /// Returns the task shown on the given tab page, or null if no task has that index. After
        /// ValidateTabIndex, indexes run from 1 to the task count.
        /// </summary>
        public RapidTask GetRapidTaskByPageIndex(int index)
        {
            try
            {
                foreach (RapidTask tsk in this._tskRapidTaskList)
                {
                    if (tsk.ConfigGuiSettings.TabPageIndex == index)
                    {
                        return tsk;
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "GetRapidTaskByPageIndex", exc);
                throw;
            }
            return null;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void AllPPtoMain()
        {
            string currentTaskName = string.Empty;

            try
            {
                // Tasks are reset in tab order. The first failure stops the loop, so later tasks
                // keep their program pointer, and currentTaskName names the task that failed in
                // the dialog.
                foreach (RapidTask tsk in this._tskRapidTaskList)
                {
                    currentTaskName = tsk.TaskName;
                    tsk.PPtoMain();
                    // The GUI message display is refreshed after each task, so results show up
                    // while the loop is still running.
                    MessageHandling.UpdateGuiMessage();
                }
            }
            catch (Exception exc)
            {
                ErrLog.ShowErrorMessage(null,
                                        ErrorCategory.ExecutionOfRapidCode,
                                        String.Format(CultureInfo.InvariantCulture,
                                                      GRM.GetString("TXT_ERR_RESET_PP"),
                                                      currentTaskName),
                                        GRM.GetString("TXT_DLG_RESET_PP_TITLE"),
                                        exc);
            }
        }

        /// <summary>
        /// Read from the first task in tab order; the other tasks' UseProjectButton settings are
        /// not consulted.
        /// </summary>
        public bool HideProjectButton
        {
            get
            {
                return _tskRapidTaskList != null && _tskRapidTaskList[0] != null && !_tskRapidTaskList[0].ConfigGuiSettings.UseProjectButton;
            }
        }

        /// <summary>
        /// Project info comes from the first task only, and falls back to ProjectInfo.Empty when
        /// there are no tasks.
        /// </summary>
        public void UpdateProjectInfo()
        {
            try
            {
                if (_rapKernel.RapidTasks.Count > 0)
                {
                    CurrentProject = _rapKernel.RapidTasks[0].GetProjectInfo();
                }
                else
                {
                    CurrentProject = ProjectInfo.Empty;
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "UpdateProjectInfo", exc);
                throw;
            }
        }

        /// <summary>
        /// Order matters: every task loads before the cross-task checks, because the checks compare
        /// data between tasks. Part data is validated with a null owner, so its problems go to the
        /// log, not to dialogs.
        /// </summary>
        public void LoadProject(bool startup)
        {
            try
            {
                // The new-errors flag is reset first, so it reflects only errors raised during
                // this load.
                ErrLog.NewErrors = false;
                foreach (RapidTask tsk in _tskRapidTaskList)
                {
                    tsk.LoadProject(startup);
                }

                ValidateCycleData();
                ValidateMenuData();
                ValidatePartData(null);

                bool bSigPagesExists = false;
                // Signal pages are reported when at least one task has any.
                foreach (RapidTask tsk in _rapKernel.RapidTasks)
                {
                    if (tsk.SignalPages.Count > 0)
                    {
                        bSigPagesExists = true;
                    }
                }
                HasSignalPages = bSigPagesExists;

                UpdateProjectInfo();

                if (string.IsNullOrEmpty(CurrentProject.Title))
                {
                    GRM.ImageLibPath = string.Empty;
                }
                else
                {
                    // Images are looked up under "<ProjectFolderPath>/<Title>/IMAGES". An untitled
                    // project clears the image path.
                    GRM.ImageLibPath = string.Format(CultureInfo.InvariantCulture, "{0}/{1}/IMAGES", ProjectFolderPath, CurrentProject.Title);
                }
            }
            catch(Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "LoadProject", exc);
                throw;
            }
        }

        /// <summary>
        /// Resets the kernel-level project state first, then has each task clear its own project
        /// data.
        /// </summary>
        public void ClearProject()
        {
            try
            {
                GRM.ImageLibPath = string.Empty;
                CurrentProject = ProjectInfo.Empty;
                HasSignalPages = false;
                foreach (RapidTask tsk in _tskRapidTaskList)
                {
                    tsk.ClearProject();
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.ReThrowException(this, "ClearProject", exc);
                throw;
            }

        }

        /// <summary>
        /// Returns 0 when the first task has no stations; otherwise returns the first task's
        /// configured launch time.
        /// </summary>
        public int ProductionViewLaunchTime
        {
            get
            {
                if (_tskRapidTaskList != null && _tskRapidTaskList[0] != null && _tskRapidTaskList[0].Stations.Count > 0)
                {
                    return _tskRapidTaskList[0].ConfigGuiSettings.ProductionViewLaunchTime;
                }
                return 0;
            }
        }

        public DravevioController Controller
        {
            get
            {
                return _dravevioCtrl;
            }
        }

        /// <summary>
        /// With no tasks, both AllTasksRunning and AllTasksStopped return true.
        /// </summary>
        public bool AllTasksRunning
        {
            get
            {
                foreach (RapidTask tsk in _tskRapidTaskList)
                {
                    if (tsk.TaskExecutionState != Micc.ExecutionState.Running)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Any state other than Running counts as stopped here.
        /// </summary>
        public bool AllTasksStopped
        {
            get
            {
                foreach (RapidTask tsk in _tskRapidTaskList)
                {
                    if (tsk.TaskExecutionState == Micc.ExecutionState.Running)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Exposes the live collection in tab order, not a copy, so changes made through it affect
        /// the kernel.
        /// </summary>
        public Collection<RapidTask> RapidTasks
        {
            get
            {
                return _tskRapidTaskList;
            }
        }

        public int RapidTaskCount
        {
            get
            {
                if (_tskRapidTaskList != null)
                {
                    return _tskRapidTaskList.Count;
                }
                return 0;
            }
        }

        /// <summary>
        /// More than one motion task turns on all the cross-task checks on menu, part and cycle
        /// data.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Multi")]
        public bool IsMultiMoveSystem
        {
            get
            {
                return (RapidTaskCount > 1);
            }
        }

        #endregion

        #region Internal

        public ExternalApplications ExternalApplications
        {
            get;
            private set;
        }


        public bool HasSignalPages
        {
            get;
            private set;
        }

        /// <summary>
        /// Set by UpdateProjectInfo and reset to ProjectInfo.Empty by ClearProject.
        /// </summary>
        internal ProjectInfo CurrentProject
        {
            get;
            set;
        }

        /// <summary>
        /// Set once in the constructor by SetProjectFolderPath.
        /// </summary>
        internal string ProjectFolderPath
        {
            get;
            private set;
        }

        /// <summary>
        /// Null when the kernel was built with no tasks, and again after Dispose.
        /// </summary>
        internal ProcessDialogSettings DialogSettings
        {
            get { return _cfgDialogSettings; }
        }

        internal ProcessPartSettings ConfigPartSettings
        {
            get;
            private set;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// The flag makes a second Dispose call do nothing.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Dispose()
        {
            try
            {
                if (!_bIsDisposed)
                {
                    Dispose(true);
                    this._bIsDisposed = true;
                }
            }
            catch(Exception exc)
            {
               ExceptionHandler.HandleException(this, "Dispose", exc);
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        void Dispose(bool disposing)
        {
            try
            {
                // Each task is unsubscribed before it is disposed, so a late mode change cannot
                // call back into a disposed kernel. The static instance and the lock are cleared
                // so that GetInstance builds anew.
                if (disposing)
                {
                    if (this._cfgDialogSettings != null)
                    {
                        this._cfgDialogSettings.Dispose();
                    }
                    this._cfgDialogSettings = null;

                    if (ExternalApplications != null)
                    {
                        ExternalApplications.Dispose();
                        ExternalApplications = null;
                    }

                    if (_tskRapidTaskList != null)
                    {
                        for (int i = 0; i < _tskRapidTaskList.Count; i++)
                        {
                            _tskRapidTaskList[i].CellOperationModeChanged -= new EventHandler(this.tskSource_CellOperationModeChanged);
                            this._tskRapidTaskList[i].Dispose();
                            this._tskRapidTaskList[i] = null;
                        }
                        this._tskRapidTaskList.Clear();
                        this._tskRapidTaskList = null;
                    }

                    _rapKernel = null;
                    _dravevioCtrl = null;
                    _objLock = null;
                }
            }
            catch (Exception exc)
            {
               ExceptionHandler.HandleException(this, "Dispose", exc);
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Controller wrapper, obtained once in the constructor and used for signals, modes and
        /// environment paths.
        /// </summary>
        DravevioController _dravevioCtrl;

        /// <summary>
        /// Motion tasks in tab page order after construction; set to null by Dispose.
        /// </summary>
        Collection<RapidTask> _tskRapidTaskList;

        /// <summary>
        /// The single instance that GetInstance returns; Dispose resets it to null.
        /// </summary>
        static RapidKernel _rapKernel;

        bool _bIsDisposed;

        ProcessDialogSettings _cfgDialogSettings;

        /// <summary>
        /// Guards creation in GetInstance; Dispose resets it to null, and GetInstance creates a new
        /// one.
        /// </summary>
        static object _objLock = new Object();

        #endregion

        #region ITpsViewActivation Members

        /// <summary>
        /// External applications and tasks are activated before message handling, so messages start
        /// only once the views they refer to are active.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Activate()
        {
            try
            {
                if (ExternalApplications != null)
                {
                    ExternalApplications.Activate();
                }

                foreach (RapidTask tsk in _tskRapidTaskList)
                {
                    if (tsk != null)
                    {
                        tsk.Activate();
                    }
                }

                MessageHandling.Activate();
            }
            catch (Exception exc)
            {
               ExceptionHandler.HandleException(this, "Activate", exc);
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Deactivate()
        {
            try
            {
                MessageHandling.Deactivate();

                if (ExternalApplications != null)
                {
                    ExternalApplications.Deactivate();
                }

                foreach (RapidTask tsk in _tskRapidTaskList)
                {
                    if (tsk != null)
                    {
                        tsk.Deactivate();
                    }
                }
            }
            catch (Exception exc)
            {
               ExceptionHandler.HandleException(this, "Deactivate", exc);
            }
        }

        #endregion
    }
}
