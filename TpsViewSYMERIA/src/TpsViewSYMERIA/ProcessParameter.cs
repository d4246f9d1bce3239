/*
 * Reads and writes string attributes in the controller's PROC configuration for one config type
 * and one task, through the object returned by DravevioController.GetInstance. Derived classes set
 * ConfigType and TaskName in their constructors before calling ReadParameter or WriteParameter.
 * Failures are passed on to the caller.
 */
using System;

using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Resources;

namespace TpsViewSYMERIA
{
    internal class ProcessParameter : IDisposable
    {
        protected ProcessParameter()
        {
            try
            {
                // Empty strings keep both fields non-null until a derived constructor sets them.
                ConfigType = "";
                TaskName = "";

                _dravevioCtrl = DravevioController.GetInstance();
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "ProcessParameter", ex);
                throw;
            }
        }

        protected string ReadParameter(string attributeValue)
        {
            string value;
            try
            {
                string val = _dravevioCtrl.ReadParameter("PROC", ConfigType, TaskName, attributeValue).Trim();
                // The value is trimmed, and the text NO_SIGNAL becomes an empty string, so callers
                // see an unset signal the same way as an empty attribute.
                value = val == "NO_SIGNAL" ? string.Empty : val;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this,
                    "ReadParameter",
                    ex);
                throw;
            }

            return value;
        } // ReadParameter

        protected void WriteParameter(string attributeValue, string value)
        {
            try
            {
                _dravevioCtrl.WriteParameter(value, "PROC", ConfigType, TaskName, attributeValue);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this,
                    "WriteParameter",
                    ex);
                throw;
            }
        } // WriteParameter

        #region IDisposable-Mitglieder
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        } // Dispose

        protected virtual void Dispose(bool disposing)
        {
            // Only the controller reference is dropped, so any later read or write on this object
            // throws.
            _dravevioCtrl = null;
        } // Dispose

        #endregion

        protected string ConfigType;
        protected string TaskName;

        private DravevioController _dravevioCtrl;
    } // ProcessParameter
} // TpsViewSYMERIA
