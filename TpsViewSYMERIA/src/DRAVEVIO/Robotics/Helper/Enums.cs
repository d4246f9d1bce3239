/*
 * Helper enumerations for controller environment paths, RAPID data search filters, configuration
 * domains and error log categories. ErrorCategory is passed to ErrLog.WriteToLog, for example
 * Parameter for malformed message records and Controller for failed reads.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.Robotics.Helper
{
    internal enum EnvironmentPath
    {
        Home = 0,
        System = 1,
        Release = 2,
        Internal = 3,
        Temp = 4
    }

    internal enum RapidDataFilter
    {
        InTask = 0,
        SharedInTask = 1,
        GlobalInTask = 2,
        LocalInTask = 3,
        LocalInRoutines = 4,
        GlobalAndLocalInTask = 5,
        /// <summary>
        /// Data of the whole task, searched through every module of the task.
        /// </summary>
        Task = 6,
        /// <summary>
        /// Module-level data only: symbols declared in a module, not inside routines.
        /// </summary>
        Module = 7
    }

    internal enum ConfigDomainType
    {
        EIO = 0,
        MOC = 1,
        SIO = 2,
        SYS = 3,
        MMC = 4,
        PROC = 5
    }

    internal enum ErrorCategory
    {
        Controller = 0,
        Configuration = 1,
        General = 2,
        Startup = 3,
        Parameter = 4,
        Info = 5,
        Error = 6,
        Warning = 7,
        UserDefined = 8,
        Ignore = 9,
        Critical = 10,
        ExecutionOfRapidCode = 11,
        Text = 12,
        Error2 = 13,
        Internal = 14,
        Operation = 15,
        Service = 16,
        GUI = 17,
        External = 18,
        ProzessData = 19
    }
}
