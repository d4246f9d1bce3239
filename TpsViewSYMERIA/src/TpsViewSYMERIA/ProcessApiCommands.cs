/*
 * Reads three sections of cell configuration for a given task and keeps the results as read-only
 * values: API command signal names and operating-mode numbers, the program-select and check-code
 * signal names, and the return-home abort flag. Each constructor sets ConfigType and TaskName,
 * then pulls every parameter through the inherited ReadParameter in one pass. Numeric and boolean
 * entries that fail to parse fall back to fixed defaults after the error is reported. Any other
 * failure is logged as a startup error and passed on, so no object is returned with partly read
 * settings.
 */
using System;
using System.Globalization;
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Resources;

namespace TpsViewSYMERIA
{
    /// <summary>
    /// Holds the operating-mode signal names and the numeric codes for the three cell modes, read
    /// from MT_API_COMMANDS.
    /// </summary>
    class ProcessApiCommands : ProcessParameter
    {

        private readonly string _strGiOpMode;
        private readonly string _strGoOpMode;
        private readonly string _strDiGhostModeRequest;
        /// <summary>
        /// The three mode codes fall back to 0, 1 and 2 (without robot, service, production) when
        /// the stored text is not a number.
        /// </summary>
        private readonly uint   _uiOpModeWithoutRobot;
        private readonly uint   _uiOpModeService;
        private readonly uint   _uiOpModeProduction;
        private readonly bool   _bNoCellOpModes;
        /// <summary>
        /// Not readonly because the constructor assigns it through the private DirectStopAfterCycle
        /// setter.
        /// </summary>
        private bool            _bDirectStopAfterCycle;
        public uint OpModeValueService
        {
            get { return _uiOpModeService; }
        }
        public uint OpModeValueProduction
        {
            get { return _uiOpModeProduction; }
        }
        public uint OpModeValueWithoutRobot
        {
            get { return _uiOpModeWithoutRobot; }
        }
        public bool DirectStopAfterCycle
        {
            get { return _bDirectStopAfterCycle; }
            private set { _bDirectStopAfterCycle = value; }
        }
        public ProcessApiCommands(string task)
        {
            try
            {
                // Both are assigned ahead of every ReadParameter call in this constructor.
                ConfigType = "MT_API_COMMANDS";
                TaskName = task;
                // Signal names are stored as read; only the settings below are converted, so these
                // three have no fallback.
                _strGiOpMode = ReadParameter("GI_OpMode");
                _strGoOpMode = ReadParameter("GO_OpMode");
                _strDiGhostModeRequest = ReadParameter("DI_GhostMode_REQ");
                try
                {
                    string Value = ReadParameter("OpMode_NoRobot");
                    // Only FormatException is caught here. A value such as "-1" or "4294967296"
                    // throws OverflowException, which reaches the outer catch and aborts
                    // construction, while a null string converts to 0 without an exception.
                    _uiOpModeWithoutRobot = Convert.ToUInt32(Value, CultureInfo.InvariantCulture);
                }
                catch (FormatException ex)
                {
                    ExceptionHandler.HandleException(this, "ProcessApiCommands", ex);
                    _uiOpModeWithoutRobot = 0;
                }

                try
                {
                    string Value = ReadParameter("OpMode_Service");
                    _uiOpModeService = Convert.ToUInt32(Value, CultureInfo.InvariantCulture);
                }
                catch (FormatException ex)
                {
                    ExceptionHandler.HandleException(this, "ProcessApiCommands", ex);
                    _uiOpModeService = 1;

                }
                try
                {
                    string Value = ReadParameter("OpMode_Production");
                    _uiOpModeProduction = Convert.ToUInt32(Value, CultureInfo.InvariantCulture);
                }
                catch (FormatException ex)
                {
                    ExceptionHandler.HandleException(this, "ProcessApiCommands", ex);
                    _uiOpModeProduction = 2;
                }

                try
                {
                    // Convert.ToBoolean accepts only "true" or "false" in any letter case, so a
                    // stored "1" raises FormatException and the flag becomes false.
                    _bNoCellOpModes = Convert.ToBoolean(ReadParameter("no_cell_opmodes"),
                                                        CultureInfo.InvariantCulture);
                }
                catch (FormatException ex)
                {
                    ExceptionHandler.HandleException(this, "ProcessApiCommands", ex);
                    _bNoCellOpModes = false;

                }
                try
                {
                    DirectStopAfterCycle = Convert.ToBoolean(ReadParameter("direct_stop_after_cycle"),
                                                        CultureInfo.InvariantCulture);
                }
                catch (FormatException ex)
                {
                    ExceptionHandler.HandleException(this, "ProcessGuiSettings", ex);
                    DirectStopAfterCycle = false;

                }
            }
            catch (Exception ex)
            {
                // Logged under the startup category before being passed on; the bare throw
                // rethrows the original exception if ReThrowException returns.
                ErrLog.WriteToLog(ErrorCategory.Startup, "ProcessApiCommands.ctor", ex);
                ExceptionHandler.ReThrowException(this,"ProcessApiCommands",ex);
                throw;
            }
        }
        public string GiOpMode
        {
            get { return _strGiOpMode; }
        }
        /// <summary>
        /// Exposes the name read from GO_OpMode.
        /// </summary>
        public string GoOpModeAcknowledge
        {
            get { return _strGoOpMode; }
        }

        public string DiGhostModeRequest
        {
            get { return _strDiGhostModeRequest; }
        }
        /// <summary>
        /// Returns the no_cell_opmodes flag, which is false when that entry could not be parsed.
        /// </summary>
        public bool NoCellOpMode
        {
            get { return _bNoCellOpModes; }
        }
    }

    #region ProcessProgramSelect

    /// <summary>
    /// Keeps the signal names for the program number, cycle index, tool code and eight check codes
    /// from MT_PRG_SELECT. Nothing here is converted, so there are no fallbacks, and any read
    /// failure is logged and rethrown.
    /// </summary>
    internal class ProcessProgramSelect : ProcessParameter
    {
        private readonly string _strGiProgCode;
        private readonly string _strGiCycleIndex;
        private readonly string _strGiToolCode;
        private readonly string _strGiTestCode1;
        private readonly string _strGiTestCode2;
        private readonly string _strGiTestCode3;
        private readonly string _strGiTestCode4;
        private readonly string _strGiTestCode5;
        private readonly string _strGiTestCode6;
        private readonly string _strGiTestCode7;
        private readonly string _strGiTestCode8;

        public ProcessProgramSelect(string task)
        {
            try
            {
                ConfigType = "MT_PRG_SELECT";
                TaskName = task;
                _strGiProgCode = ReadParameter("GI_Prg_Number");
                _strGiTestCode1 = ReadParameter("GI_Check_Code1");
                _strGiTestCode2 = ReadParameter("GI_Check_Code2");
                _strGiTestCode3 = ReadParameter("GI_Check_Code3");
                _strGiTestCode4 = ReadParameter("GI_Check_Code4");
                _strGiTestCode5 = ReadParameter("GI_Check_Code5");
                _strGiTestCode6 = ReadParameter("GI_Check_Code6");
                _strGiTestCode7 = ReadParameter("GI_Check_Code7");
                _strGiTestCode8 = ReadParameter("GI_Check_Code8");
                _strGiToolCode = ReadParameter("GI_Tool_Code");
                _strGiCycleIndex = ReadParameter("GI_Cycle_Index");
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Startup, "PROC_PRG_SELECT.Constructor",ex);
                ExceptionHandler.ReThrowException(this, "PROC_PRG_SELECT", ex);
                throw;
            }
        }


        public string GiProgramCode { get { return _strGiProgCode; } }
        public string GiCycleIndex { get { return _strGiCycleIndex; } }
        public string GiToolCode { get { return _strGiToolCode; } }
        public string GiTestCode1 { get { return _strGiTestCode1; } }
        public string GiTestCode2 { get { return _strGiTestCode2; } }
        public string GiTestCode3 { get { return _strGiTestCode3; } }
        public string GiTestCode4 { get { return _strGiTestCode4; } }
        public string GiTestCode5 { get { return _strGiTestCode5; } }
        public string GiTestCode6 { get { return _strGiTestCode6; } }
        public string GiTestCode7 { get { return _strGiTestCode7; } }
        public string GiTestCode8 { get { return _strGiTestCode8; } }
    }

    #endregion

    #region ProcHomerun

    /// <summary>
    /// Holds the AbortProgram setting from MT_HOMERUN.
    /// </summary>
    internal class ProcHomerun : ProcessParameter
    {
        private readonly bool _bAbortProgram;

        public ProcHomerun(string task)
        {
            try
            {
                ConfigType = "MT_HOMERUN";
                TaskName = task;
                try
                {
                    _bAbortProgram = Convert.ToBoolean(ReadParameter("AbortProgram"), CultureInfo.InvariantCulture);
                }
                catch (FormatException ex)
                {
                    ExceptionHandler.HandleException(this, "ProcHomerun", ex);
                    // Unlike the other boolean settings, an unparsable value here falls back to
                    // true.
                    _bAbortProgram = true;
                }
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Startup, "ProcHomerun.ctor", ex);
                ExceptionHandler.ReThrowException(this,"ProcHomerun",ex);
                throw;
            }
        }

        /// <summary>
        /// True both when configured so and when the stored text failed to parse.
        /// </summary>
        public bool AbortProgram { get { return _bAbortProgram; } }
    }
}
    #endregion
