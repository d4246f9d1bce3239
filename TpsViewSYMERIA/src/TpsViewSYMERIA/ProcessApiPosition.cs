/*
 * Loads, at construction, the signal names for the home, safe and three service positions and for
 * the go-home input of one task from MT_API_POSITION. It also loads a flag for checking the
 * production start position. All values are read-only afterwards, and names marked NO_SIGNAL come
 * back as empty strings. Only the flag has a fallback: text that is not a boolean goes to
 * ExceptionHandler.HandleException and becomes false. Any other failure, such as a failed read, is
 * rethrown and construction fails.
 */
using System;
using System.Globalization;
using DRAVEVIO.Robotics.Tps.Resources;

namespace TpsViewSYMERIA
{
    internal class ProcessApiPosition : ProcessParameter
    {
        #region Konstruktoren
        public ProcessApiPosition(string task)
        {
            try
            {
                ConfigType = "MT_API_POSITION";
                TaskName = task;

                // Each name arrives trimmed. An empty string stands for either NO_SIGNAL or an
                // empty entry, and the two cannot be told apart here.
                _strDioAtHome = ReadParameter("DIO_At_Home");
                _strDioAtSafe = ReadParameter("DIO_At_Safe");
                _strDioAtServicePos1 = ReadParameter("DIO_At_Service1");
                _strDioAtServicePos2 = ReadParameter("DIO_At_Service2");
                _strDioAtServicePos3 = ReadParameter("DIO_At_Service3");
                _strDiGoHome = ReadParameter("DI_Go_Home");

                try
                {
                    // For example, "TRUE" gives true, while "" or "yes" throws FormatException and
                    // gives false.
                    _bCheckProdStartPos = Convert.ToBoolean(
                        ReadParameter("check_prod_startpos"), CultureInfo.InvariantCulture);
                }
                catch (FormatException ex)
                {
                    ExceptionHandler.HandleException(this, 
                        "ProcessApiPosition",
                        ex);
                    _bCheckProdStartPos = false;
                }
            }
            catch (Exception ex)
            {
                // The names read before a failure are discarded along with the object, because the
                // exception escapes the constructor.
                ExceptionHandler.ReThrowException(this,
                    "ProcessApiPosition",
                    ex);
                throw;
            }
        }
        #endregion

        #region public Props
        public bool CheckProdStartPos
        {
            get { return _bCheckProdStartPos; }
        }

        public string DioAtHome
        {
            get { return _strDioAtHome; }
        }

        public string DioAtSafe
        {
            get { return _strDioAtSafe; }
        }

        public string DioAtServicePos1
        {
            get { return _strDioAtServicePos1; }
        }

        public string DioAtServicePos2
        {
            get { return _strDioAtServicePos2; }
        }

        public string DioAtServicePos3
        {
            get { return _strDioAtServicePos3; }
        }

        public string DiGoHome
        {
            get { return _strDiGoHome; }
        }
        #endregion

        #region private members
        private readonly string _strDioAtHome;
        private readonly string _strDioAtSafe;
        private readonly string _strDioAtServicePos1;
        private readonly string _strDioAtServicePos2;
        private readonly string _strDioAtServicePos3;
        private readonly string _strDiGoHome;
        private readonly bool _bCheckProdStartPos;
        #endregion
    } // ProcessApiPosition
} // TpsViewSYMERIA
