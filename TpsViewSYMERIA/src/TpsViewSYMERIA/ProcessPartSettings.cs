/*
 * Reads the part module name and type prefix from MT_PART_SETTINGS for the fixed task SYMERIA.
 */
using System;

namespace TpsViewSYMERIA
{
    class ProcessPartSettings : ProcessParameter
    {
        #region public properties

        public string ModuleName { get; private set; }

        /// <summary>
        /// Unlike ModuleName, callers may overwrite the prefix after construction.
        /// </summary>
        public string TypePrefix { get; set; }

        #endregion
        #region constructor
        public ProcessPartSettings()
        {
            try
            {
                ConfigType = "MT_PART_SETTINGS";
                TaskName = "SYMERIA";

                ModuleName = ReadParameter("partmod_name");
                TypePrefix = ReadParameter("TypePrefix");
            }
            catch (Exception ex)
            {
                // Any read failure is passed on, so construction never completes with unread
                // settings.
                DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.ReThrowException(this, "ProcessPartSettings", ex);
                throw;
            }
        }

        #endregion
    }
}
