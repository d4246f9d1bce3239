/*
 * Keeps an error log in an XML file and shows errors to the operator in a message box. Initialize
 * must run first: it gets the controller, builds the internal and external file paths, records the
 * current user and calls ClearLog to start a fresh internal file whose Messages element stays
 * open. Each WriteToLog call appends one Message entry under _objLock and bumps the error count.
 * CopyLogFileToController copies the internal file to the external one, closes the XML there and
 * sends it to the controller. The internal file stays open for later appends, and the reviewed
 * count against the total count drives NewErrors and ErrorLogChanged.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.IO;
using System.Reflection;
using System.Security;
using System.Windows.Forms;
using System.Globalization;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Trace = DRAVEVIO.Robotics.Diagnostics.Trace;

namespace DRAVEVIO.Robotics.Helper
{
    internal static class ErrLog
    {
        /// <summary>
        /// Base name for the internal file "SYMERIA_Errors_int.xml", the external file
        /// "SYMERIA_Errors.xml" and the remote copy.
        /// </summary>
        private const string StrLogFile = "SYMERIA_Errors";
        /// <summary>
        /// Makes WriteToLog appends and CopyLogFileToController run one at a time, so the copy
        /// never takes a half-written entry; ClearLog does not take this lock.
        /// </summary>
        private static readonly object _objLock = new object();

        private static DravevioController _dravevioCtrl = null;
        /// <summary>
        /// Number of entries written since the last ClearLog; each new entry takes it as its No
        /// attribute.
        /// </summary>
        private static int _iNoOfErrorLogs = 0;
        /// <summary>
        /// Number of entries treated as seen by the operator; NewErrors compares it with the total
        /// count.
        /// </summary>
        private static int _iNoOfReviewedErrorLogs = 0;
        private static string _strCurrentUser = string.Empty;
        
        /// <summary>
        /// The reviewed setter raises it with the reviewed count as sender and null args, while
        /// WriteToLog raises it with the total count as sender and EventArgs.Empty, so handlers get
        /// a boxed int in sender.
        /// </summary>
        public static event EventHandler ErrorLogChanged;

        public static void Initialize()
        {
            try
            {
                _dravevioCtrl = DravevioController.GetInstance();
                if (_dravevioCtrl != null)
                {
                    // The internal file is never closed off, so entries can keep being appended to
                    // it; the external file is the completed copy.
                    InternalErrorXmlFile = string.Format(CultureInfo.InvariantCulture, "{0}/{1}_int.xml", 
                        _dravevioCtrl.LocalFilePath, StrLogFile);
                    ExternalErrorXmlFile = string.Format(CultureInfo.InvariantCulture, "{0}/{1}.xml",
                        _dravevioCtrl.LocalFilePath, StrLogFile);
                    _strCurrentUser = _dravevioCtrl.Ctrl.CurrentUser;
                }
                // Deletes any files left from an earlier session and resets both counters.
                ClearLog();
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException("Errlog", "Initialize", ex);
                // The bare throw keeps the original stack trace if ReThrowException returns.
                throw;
            }
        }

        public static int NoOfErrorLogs
        {
            get { return _iNoOfErrorLogs; }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static int NoOfReviewedErrorLogs
        {
            set 
            {
                // The value is stored before the event fires, so an exception from a handler is
                // only reported and the new count is kept.
                try
                {
                    _iNoOfReviewedErrorLogs = value;
                    if (ErrorLogChanged != null)
                        ErrorLogChanged(_iNoOfReviewedErrorLogs, null);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException("ErrLog", "NoOfReviewedErrorLogs.set", ex);
                }
            }
            get { return _iNoOfReviewedErrorLogs; }
        }

        

        public static bool NewErrors
        {
            set 
            {
                // True marks only the last entry as unreviewed, e.g. with 5 entries the reviewed
                // count becomes 4; with 0 entries it becomes -1 and NewErrors still reads true.
                if (value)
                {
                    NoOfReviewedErrorLogs = NoOfErrorLogs - 1;
                }
                else
                {
                    // False marks every entry as reviewed.
                    NoOfReviewedErrorLogs = NoOfErrorLogs;
                }
            }
            get { return _iNoOfErrorLogs > _iNoOfReviewedErrorLogs;}
        } 
        
        private static string _strExternalErrorXmlFile;
        public static string ExternalErrorXmlFile
        {
            get { return _strExternalErrorXmlFile; }
            private set { _strExternalErrorXmlFile = value; }
        }

        private static string _strInternalErrorXmlFile;
        public static string InternalErrorXmlFile
        {
            get { return _strInternalErrorXmlFile; }
            private set { _strInternalErrorXmlFile = value; }
        }

        internal static void ShowErrorMessage(Control owner, ErrorCategory category, string text, Exception ex)
        {
            ShowErrorMessage(owner, category, string.Empty, text, ex);
        }

        internal static void ShowErrorMessage(Control owner, ErrorCategory category, 
            string methodName, string text)
        {
            ShowErrorMessage(owner, category, methodName, text, null);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal static void ShowErrorMessage(Control owner, ErrorCategory category, 
            string methodName, string text, Exception ex)
        {
            try
            {
                // With no exception, only the text is shown and logged.
                if (ex == null)
                {
                    GTPUMessageBox.Show(owner, null, text, "Error ...", 48, 0, new object[0]);
                    WriteToLog(category, methodName, text);
                }
                else
                {
                    // Build error message
                    StringBuilder sbException = new StringBuilder(ex.Message);
                    // Append inner exception if it is different from actual exception
                    if (ex.InnerException != null && ex.Message != ex.InnerException.Message)
                    {
                        sbException.Append("\r\n\r\n");
                        sbException.Append(ex.InnerException.Message);
                    }

                    // With empty text, the box shows only the exception messages and the entry is
                    // logged with an empty Info.
                    if (String.IsNullOrEmpty(text))
                    {
                        GTPUMessageBox.Show(owner, null, sbException.ToString(), "Error ...", 48, 0, new object[0]);
                        WriteToLog(category, methodName, ex);
                    }
                    else
                    {
                        // Shows the text, a blank line, then the exception message and any
                        // distinct inner message.
                        GTPUMessageBox.Show(owner, null, 
                            string.Format(CultureInfo.InvariantCulture, "{0}\r\n\r\n{1}", text, sbException), 
                            "Error ...", 48, 0, new object[0]);
                        WriteToLog(category, methodName, text, ex);
                    }
                }
            }
            catch (Exception ex1)
            {
                // The original exception's message is traced first so it is not lost when showing
                // or logging fails.
                if (ex != null)
                {
                    Trace.WriteLine(ex.Message);
                }

                Trace.WriteLine(ex1.Message);
                ExceptionHandler.HandleException("ErrLog", "ShowErrorMessage", ex1);
            }
        }

        /// <summary>
        /// Resets the counters, deletes both files and writes the header of a new internal file,
        /// leaving Messages open for WriteToLog.
        /// </summary>
        public static void ClearLog()
        {
            _iNoOfErrorLogs = 0;
            _iNoOfReviewedErrorLogs = 0;

            if (File.Exists(InternalErrorXmlFile))
            {
                File.Delete(InternalErrorXmlFile);
            }

            if (File.Exists(ExternalErrorXmlFile))
            {
                File.Delete(ExternalErrorXmlFile);
            }

            using (FileStream fs = new FileStream(InternalErrorXmlFile, FileMode.Create))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine("<?xml version=\"1.0\"?>");
                    sw.WriteLine("<ErrorLog xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" " + 
                        "xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
                    sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "  <Date>{0}</Date>", 
                        DateTime.Now));
                    sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "  <User>{0}</User>", 
                        _strCurrentUser));
                    sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "  <Version>{0}</Version>", 
                        GRM.AssemblyVersion));
                    // Closed only in the external copy by CompleteXmlFile, never in the internal
                    // file.
                    sw.WriteLine("  <Messages>");
                }
            }
        }

        /// <summary>
        /// Overwrites the external file with a copy of the internal one and appends the closing
        /// tags to the copy only, so later entries still land inside Messages in the internal file;
        /// File.Copy throws if the internal file is missing, and the caller catches that.
        /// </summary>
        private static void CompleteXmlFile()
        {
            if (File.Exists(ExternalErrorXmlFile))
            {
                File.Delete(ExternalErrorXmlFile);
            }

            File.Copy(InternalErrorXmlFile, ExternalErrorXmlFile);

            using (FileStream fs = new FileStream(ExternalErrorXmlFile, FileMode.Append))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine("  </Messages>");
                    sw.WriteLine("</ErrorLog>");
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static void CopyLogFileToController()
        {
            try
            {
                lock (_objLock)
                {
                    CompleteXmlFile();
                    // The destination is SYMERIA_Errors.xml in an SYMERIA folder under the controller's
                    // RemoteFilePath.
                    _dravevioCtrl.CopyFileToController(String.Format(CultureInfo.InvariantCulture,"{0}.xml", StrLogFile),
                        String.Format(CultureInfo.InvariantCulture,"{0}/SYMERIA/{1}.xml",_dravevioCtrl.RemoteFilePath, StrLogFile));
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException("ErrLog", "CopyLogFileToController", ex);
            }
        }

        /// <summary>
        /// Removes only the completed copy; the internal file and the counters stay unchanged.
        /// </summary>
        public static void DeleteExternalLogFile()
        {
            if (File.Exists(ExternalErrorXmlFile))
            {
                File.Delete(ExternalErrorXmlFile);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal static void WriteToLog(ErrorCategory category, string methodName, string text, Exception ex)
        {
            try
            {
                lock (_objLock)
                {
                    // Updates wether new errors will occure when program will be exitted.
                    if (_iNoOfReviewedErrorLogs == _iNoOfErrorLogs++ && category == ErrorCategory.Info)
                        _iNoOfReviewedErrorLogs = _iNoOfErrorLogs;

                    using (FileStream fs = new FileStream(InternalErrorXmlFile, FileMode.Append))
                    {
                        using (StreamWriter sw = new StreamWriter(fs))
                        {
                            // No takes the already-incremented count, so the first entry after
                            // ClearLog is No="1".
                            sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "    <Message No=\"{0}\" Category=\"{1}\">",
                                _iNoOfErrorLogs, category));
                            // ToShortDateString and ToLongTimeString use the current culture, so
                            // the InvariantCulture passed to Format does not affect these values.
                            sw.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                "      <Date>{0}</Date>", DateTime.Now.ToShortDateString()));
                            sw.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                "      <Time>{0}</Time>", DateTime.Now.ToLongTimeString()));
                            sw.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                "      <MethodName>{0}</MethodName>", SecurityElement.Escape(methodName)));
                            sw.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                "      <Info>{0}</Info>", SecurityElement.Escape(text)));

                            if (ex != null)
                            {
                                sw.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                    "      <Message1>{0}</Message1>", SecurityElement.Escape(ex.Message)));

                                StringBuilder sbExceptions = new StringBuilder();
                                // Walks the whole inner-exception chain and adds each inner
                                // message that differs from its outer one. A("x")→B("x")→C("y")
                                // yields "y", and A("x")→B("z")→C("y") yields "z", a line break,
                                // then "y".
                                for (Exception tempEx = ex; tempEx != null; tempEx = tempEx.InnerException)
                                {
                                    if (tempEx.InnerException != null && tempEx.Message != tempEx.InnerException.Message)
                                    {
                                        if (sbExceptions.Length > 0)
                                            sbExceptions.Append("\r\n");

                                        sbExceptions.Append(tempEx.InnerException.Message);
                                    }
                                }

                                sw.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                    "      <Message2>{0}</Message2>", SecurityElement.Escape(sbExceptions.ToString())));

                                // StackTrace is null for an exception that was never thrown, so it
                                // becomes empty; every '&' is written as '_', '<' and '>' as '(' and ')'.
                                sw.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                    "      <StackTrace>{0}</StackTrace>", (ex.StackTrace ?? string.Empty).Replace('&', '_').Replace('<', '(').Replace('>', ')')));
                            }

                            sw.WriteLine("    </Message>");
                        }
                    }
                }

                // Raised outside the lock and only for non-Info categories, with the total count
                // as sender.
                if (ErrorLogChanged != null && category != ErrorCategory.Info)
                {
                  ErrorLogChanged(_iNoOfErrorLogs, EventArgs.Empty);
                }
            }
            catch (Exception ex1)
            {
                // Reports both the exception being logged and the failure that stopped the write.
                ExceptionHandler.HandleException("ErrLog", "WriteToLog.1", ex);
                ExceptionHandler.HandleException("ErrLog", "WriteToLog.2", ex1);
            }
        }

        internal static void WriteToLog(ErrorCategory category, string methodName, string text)
        {
            WriteToLog(category, methodName, text, null);
        }

        /// <summary>
        /// Writes the entry with an empty Info element.
        /// </summary>
        internal static void WriteToLog(ErrorCategory category, string methodName, Exception ex)
        {
            WriteToLog(category, methodName, string.Empty, ex);
        }
    }
}
