/*
 * Loads the per-task view settings from MT_GUI_SETTINGS at construction. These are the tab caption
 * and position, the inhibit flags for part selection and ghost mode, which buttons to show, the
 * robot tile's grid cell, the production-view launch value and the project folder. Each parsed
 * value has its own FormatException fallback, so a malformed or empty entry, including NO_SIGNAL,
 * goes to ExceptionHandler.HandleException and takes a default. Failed reads reach the outer
 * handler, which writes the startup log and rethrows. Only the tab index can change afterwards,
 * and only in memory.
 */
using System;
using System.Globalization;
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Resources;

namespace TpsViewSYMERIA
{
    internal class ProcessGuiSettings : ProcessParameter
    {
        public ProcessGuiSettings(string task)
        {
            try
            {
                ConfigType = "MT_GUI_SETTINGS";
                TaskName = task;

                // Stored as read; an empty value makes TabPageText fall back to the task name.
                _strTabTextName = ReadParameter("common_name");

                try
                {
                    // Convert.ToInt16 throws FormatException for empty or non-numeric text, which
                    // is handled here. It throws OverflowException for values outside the Int16
                    // range, which only the outer catch receives.
                    _iTabIndex = Convert.ToInt16(ReadParameter("tab_index"),
                                                  CultureInfo.InvariantCulture);
                }
                catch (FormatException ex)
                {
                    ExceptionHandler.HandleException(this, 
                        "ProcessGuiSettings", 
                        ex);
                    _iTabIndex = -1;
                }

                // Zero, negative and unparsable indexes are replaced by the default for the
                // standard robot task names. For example, an empty tab_index on T_ROB2 gives -1
                // and then 2, while on any other task name it stays -1.
                if (_iTabIndex <= 0)
                {
                    _iTabIndex = DefaultTaskIndex(TaskName);
                }

                try
                {
                    _bInhibitPartSelectionInAuto = Convert.ToBoolean(
                        ReadParameter("inhib_part_sel_in_auto"), CultureInfo.InvariantCulture);
                }
                catch (FormatException ex)
                {
                    ExceptionHandler.HandleException(this, 
                        "ProcessGuiSettings", 
                        ex);
                    _bInhibitPartSelectionInAuto = false;
                }

                try
                {
                    _bInhibitGhostModeSelection = Convert.ToBoolean(
                        ReadParameter("inhib_ghost_mode_sel"), CultureInfo.InvariantCulture);
                }
                catch (FormatException ex)
                {
                    ExceptionHandler.HandleException(this, 
                        "ProcessGuiSettings", 
                        ex);
                    _bInhibitGhostModeSelection = false;
                }

                try
                {
                    // This button flag and the two that follow default to true when the text is
                    // not a boolean.
                    _bUseOpModeSelectionButton = Convert.ToBoolean(
                        ReadParameter("UseOpModeSelBtn"), CultureInfo.InvariantCulture);
                }
                catch (FormatException ex)
                {
                    ExceptionHandler.HandleException(this,
                        "ProcessGuiSettings",
                        ex);
                    _bUseOpModeSelectionButton = true;
                }

                try
                {
                    _bUseHomerunButton = Convert.ToBoolean(
                        ReadParameter("UseHomeRunBtn"), CultureInfo.InvariantCulture);
                }
                catch (FormatException ex)
                {
                    ExceptionHandler.HandleException(this,
                        "ProcessGuiSettings",
                        ex);
                    _bUseHomerunButton = true;
                }

                try
                {
                    _bUseStopCycleButton = Convert.ToBoolean(
                        ReadParameter("UseStopCycleBtn"), CultureInfo.InvariantCulture);
                }
                catch (FormatException ex)
                {
                    ExceptionHandler.HandleException(this,
                        "ProcessGuiSettings",
                        ex);
                    _bUseStopCycleButton = true;
                }

                try
                {
                    // A parse failure uses column 3. A parsed value outside 1..5 is stored as it
                    // is and corrected only by RobotIconColumn.
                    _iRobIconColumn = Convert.ToInt32(ReadParameter("RobIconCol"),
                        CultureInfo.InvariantCulture);
                }
                catch (FormatException ex)
                {
                    ExceptionHandler.HandleException(this,
                        "ProcessGuiSettings",
                        ex);
                    _iRobIconColumn = 3;
                }

                try
                {
                    // A parse failure uses row 2. A parsed value out of range is mapped to row 1
                    // by RobotIconRow, so "" gives row 2 but "7" gives row 1.
                    _iRobIconRow = Convert.ToInt32(ReadParameter("RobIconRow"),
                        CultureInfo.InvariantCulture);
                }
                catch (FormatException ex)
                {
                    ExceptionHandler.HandleException(this,
                        "ProcessGuiSettings",
                        ex);
                    _iRobIconRow = 2;
                }

                try
                {
                    // Unparsable text gives 0; the parsed number is passed out as it is by
                    // ProductionViewLaunchTime.
                    _iProdViewLaunchTime = Convert.ToInt32(ReadParameter("AutoStartProdView"),
                        CultureInfo.InvariantCulture);
                }
                catch (FormatException ex)
                {
                    ExceptionHandler.HandleException(this,
                        "ProcessGuiSettings",
                        ex);
                    _iProdViewLaunchTime = 0;
                }

                try
                {
                    _bUseProjectButton = Convert.ToBoolean(
                        ReadParameter("UseProjectBtn"), CultureInfo.InvariantCulture);
                }
                catch (FormatException ex)
                {
                    ExceptionHandler.HandleException(this,
                        "ProcessGuiSettings",
                        ex);
                    _bUseProjectButton = true;
                }

                // Unlike the parsed values, this read has no fallback, so a failure here aborts
                // construction.
                ProjectFolderPath = ReadParameter("ProjectFolder").Trim();
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Startup,
                    "ProcessGuiSettings.ctor",
                    ex);

                ExceptionHandler.ReThrowException(this,
                    "ProcessGuiSettings",
                    ex);

                throw;
            }
        }

        #region priv methods
        /// <summary>
        /// Maps T_ROB1 to T_ROB4 to 1 to 4 by exact, case-sensitive comparison; any other name
        /// gives -1.
        /// </summary>
        private static int DefaultTaskIndex(string task)
        {
            if (task == "T_ROB1")
            {
                return 1;
            }

            if (task == "T_ROB2")
            {
                return 2;
            }

            if (task == "T_ROB3")
            {
                return 3;
            }

            if (task == "T_ROB4")
            {
                return 4;
            }

            return -1;
        }
        #endregion

        #region public props
        public string TabPageText
        {
            get
            {
                // An empty or NO_SIGNAL common_name shows the task name instead.
                return !string.IsNullOrEmpty(_strTabTextName) ? _strTabTextName : TaskName;
            }
        }

        public int TabPageIndex
        {
            get { return _iTabIndex; }
            // The setter changes only the in-memory value and writes nothing back.
            set { _iTabIndex = value; }
        }

        public bool InhibitPartSelectionInAuto
        {
            get { return _bInhibitPartSelectionInAuto; }
        }

        public int ProductionViewLaunchTime
        {
            get { return _iProdViewLaunchTime; }
        }

        public int RobotIconColumn
        {
            get
            {
                // Columns 1 to 5 match the five-column grid of the station view. Any other stored
                // value, such as 0 or 6, gives column 3.
                return _iRobIconColumn > 0 && _iRobIconColumn <= 5 ? _iRobIconColumn : 3;
            }
        }          

        public int RobotIconRow
        {
            get
            {
                // Rows 1 to 3 are kept. Anything else gives row 1, not the row 2 used on a parse
                // failure.
                return _iRobIconRow > 0 && _iRobIconRow <= 3 ? _iRobIconRow : 1;
            }
        }

        public bool UseOpModeSelectionButton
        {
            get { return _bUseOpModeSelectionButton; }
        }

        public bool UseHomerunButton
        {
            get { return _bUseHomerunButton; }
        }

        public bool UseStopCycleButton
        {
            get { return _bUseStopCycleButton; }
        }

        public bool UseProjectButton
        {
            get { return _bUseProjectButton; }
        }

        public bool InhibitGhostModeSelection
        {
            get { return _bInhibitGhostModeSelection; }
        }

        /// <summary>
        /// Set only in the constructor, trimmed, and empty when the entry is NO_SIGNAL.
        /// </summary>
        public string ProjectFolderPath { get; private set; }
        #endregion

        #region private members
        private readonly string _strTabTextName;
        private int _iTabIndex;

        private readonly bool _bInhibitPartSelectionInAuto;
        private readonly int _iRobIconColumn;
        private readonly int _iRobIconRow;
        private readonly bool _bUseOpModeSelectionButton;
        private readonly bool _bUseHomerunButton;
        private readonly bool _bUseStopCycleButton;
        private readonly bool _bInhibitGhostModeSelection;
        private readonly bool _bUseProjectButton;

        private readonly int _iProdViewLaunchTime;
        #endregion
    } // ProcessGuiSettings
} // TpsViewSYMERIA
