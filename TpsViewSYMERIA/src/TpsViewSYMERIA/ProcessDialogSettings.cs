/*
 * Loads, once at construction, the task's three confirmation-dialog switches and the
 * select-all-robots cycle flag from MT_GUI_SETTINGS. Each flag is parsed on its own. Text that is
 * not a boolean, including the empty string ReadParameter returns for NO_SIGNAL, goes to
 * ExceptionHandler.HandleException and is replaced by a default: true for the dialogs and false
 * for the cycle flag. Any other failure is written to the startup log and rethrown. The dialog
 * flags can be changed later, and each change is written straight back to the configuration.
 */
using System;
using System.Globalization;

using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Resources;

namespace TpsViewSYMERIA
{
    internal class ProcessDialogSettings : ProcessParameter
    {
        public ProcessDialogSettings(string task)
        {
            try
            {
                ConfigType = "MT_GUI_SETTINGS";
                TaskName = task;

                try
                {
                    // Convert.ToBoolean accepts true or false in any letter case. For example,
                    // "False" gives false, while "" throws FormatException and falls back to true.
                    _bConfDialogProgStart = Convert.ToBoolean(
                        ReadParameter("conf_dialog_progstart"), CultureInfo.InvariantCulture);
                }
                catch (FormatException ex)
                {
                    ExceptionHandler.HandleException(this, "ProcessDialogSettings", ex);
                    _bConfDialogProgStart = true;
                }

                try
                {
                    _bConfDialogHomerun = Convert.ToBoolean(
                        ReadParameter("conf_dialog_homerun"), CultureInfo.InvariantCulture);
                }
                catch (FormatException ex)
                {
                    ExceptionHandler.HandleException(this, "ProcessDialogSettings", ex);
                    _bConfDialogHomerun = true;
                }

                try
                {
                    _bConfDialogGripper = Convert.ToBoolean(
                        ReadParameter("conf_dialog_gripper"), CultureInfo.InvariantCulture);
                }
                catch (FormatException ex)
                {
                    ExceptionHandler.HandleException(this, "ProcessDialogSettings", ex);
                    _bConfDialogGripper = true;
                }

                try
                {
                    // A parse failure here defaults to false, unlike the dialog flags.
                    _bCycleSelectAllRobots = Convert.ToBoolean(
                        ReadParameter("cycle_select_all_robot"), CultureInfo.InvariantCulture);
                }
                catch (FormatException ex)
                {
                    ExceptionHandler.HandleException(this, "ProcessDialogSettings", ex);
                    _bCycleSelectAllRobots = false;
                }
            }
            catch (Exception ex)
            {
                // This catch receives failures of the controller read itself, not parse errors,
                // and construction is aborted.
                ErrLog.WriteToLog(ErrorCategory.Startup, 
                    "ProcessDialogSettings.ctor", 
                    ex);

                ExceptionHandler.ReThrowException(this,
                    "ProcessDialogSettings",
                    ex);

                throw;
            }
        }

        public bool ConfDialogProgStart
        {
            get { return _bConfDialogProgStart; }

            set
            {
                try
                {
                    // Assigning the current value writes nothing, so repeated assignments do not
                    // reach the controller.
                    if (_bConfDialogProgStart == value)
                    {
                        return;
                    }

                    _bConfDialogProgStart = value;
                    // bool.ToString gives True or False, which the constructor's Convert.ToBoolean
                    // reads back.
                    WriteParameter("conf_dialog_progstart", value.ToString(CultureInfo.InvariantCulture));
                }
                catch (Exception ex)
                {
                    ExceptionHandler.ReThrowException(this, "ConfDialogProgStart.set", ex);
                    throw;
                }
            }
        }

        public bool ConfDialogHomerun
        {
            get { return _bConfDialogHomerun; }

            set
            {
                try
                {
                    if (_bConfDialogHomerun == value)
                    {
                        return;
                    }

                    _bConfDialogHomerun = value;
                    WriteParameter("conf_dialog_homerun", value.ToString(CultureInfo.InvariantCulture));
                }
                catch (Exception ex)
                {
                    ExceptionHandler.ReThrowException(this, "ConfDialogHomerun.set", ex);
                    throw;
                }
            }
        }

        public bool ConfDialogGripper
        {
            get { return _bConfDialogGripper; }

            set
            {
                try
                {
                    if (_bConfDialogGripper == value)
                    {
                        return;
                    }

                    _bConfDialogGripper = value;
                    WriteParameter("conf_dialog_gripper", value.ToString(CultureInfo.InvariantCulture));
                }
                catch (Exception ex)
                {
                    ExceptionHandler.ReThrowException(this, "ConfDialogGripper.set", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Read once at construction; there is no setter and no write-back.
        /// </summary>
        public bool CycleSelectAllRobots
        {
            get { return _bCycleSelectAllRobots; }
        }
        #region private members
        private bool _bConfDialogProgStart;
        private bool _bConfDialogHomerun;
        private bool _bConfDialogGripper;

        private readonly bool _bCycleSelectAllRobots;
        #endregion
    } // ProcessDialogSettings
} // TpsViewSYMERIA
