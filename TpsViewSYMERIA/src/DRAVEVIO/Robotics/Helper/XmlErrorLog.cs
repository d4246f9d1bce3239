/*
 * Collects error messages from an external XML log file into an in-memory list. LoadXmlFile calls
 * ErrLog.CopyLogFileToController, opens ErrLog.ExternalErrorXmlFile and scans every Message
 * element after the Messages element. When the list already holds entries, it skips everything up
 * to and including the message whose No attribute equals the last stored number, so each call adds
 * only newer entries. AddXMLMessage reads one message's fields into an XmlErrorMessage, and
 * ErrLog.DeleteExternalLogFile always runs afterwards. Dispose clears the list, and
 * XmlErrorMessage holds one entry's strings, returning empty text for null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using System.Collections.ObjectModel;
using System.Globalization;
using DRAVEVIO.Robotics.Tps.Resources;


namespace DRAVEVIO.Robotics.Helper
{
    /// <summary>
    /// Class that contains information about
    /// an Xml error(s).
    /// </summary>
    public class XmlErrorLog:IDisposable
    {
        /// <summary>
        /// Holds the messages in file order; the number of the last entry is the resume point for
        /// the next LoadXmlFile.
        /// </summary>
        private Collection<XmlErrorMessage> _errMsgList;

        /// <summary>
        /// Gets all the loaded error messages.
        /// </summary>
        public Collection<XmlErrorMessage> ErrorMessages
        {
            get
            {
                // Recreates the list if Dispose has set it to null, so this property never returns
                // null.
                if (_errMsgList == null)
                    _errMsgList = new Collection<XmlErrorMessage>();

                return _errMsgList;
            }
        }


        /// <summary>
        /// ctor
        /// </summary>
        public XmlErrorLog()
        {
            try
            {
                _errMsgList = new Collection<XmlErrorMessage>();
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "XmlErrorLog",ex);
                throw;
            }

        }


        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="msg"></param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public XmlErrorLog(Collection<XmlErrorMessage> msg)
        {
            try
            {
                _errMsgList = new Collection<XmlErrorMessage>();
                // Each message is copied through the XmlErrorMessage copy constructor, so later
                // changes to the source items do not affect this log.
                foreach (XmlErrorMessage item in msg)
                {
                    //Copy all items in msg
                    ErrorMessages.Add(new XmlErrorMessage(item));
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "XmlErrorLog", ex);
                throw;
            }

        }


        /// <summary>
        /// Destructor
        /// </summary>
        ~XmlErrorLog()
        {
            // Runs only when Dispose was not called, since Dispose suppresses finalization; the
            // trace line records that case.
            Dispose(false);
            DRAVEVIO.Robotics.Diagnostics.Trace.WriteLine("XmlErrorLog has not been disposed");
        }

        #region IDisposable Members

        /// <summary>
		/// Clean up 'unmanaged' resources
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// Do not call finalizer (since now object is cleaned up).
			GC.SuppressFinalize(this);
		}

        /// <summary>
        /// Dispose resourcses
        /// </summary>
        /// <param name="disposing"></param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		protected virtual void Dispose(bool disposing)
		{
			try
			{
				if (_errMsgList != null)
				{
                    // Clears the list before dropping the reference. Callers that obtained the
                    // same instance from ErrorMessages then see it empty.
                    _errMsgList.Clear();
                    _errMsgList = null;
				}
			}
			catch (Exception ex)
			{
                ExceptionHandler.HandleException(this, "Dispose", ex);
			}
		}
        #endregion IDisposable Member


        /// <summary>
        /// Open and read external log file,
        /// It read all new messages to the ErrorLog.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void LoadXmlFile()
        {
            try
            {
                //Copy log file to controller
                ErrLog.CopyLogFileToController();
                // bReadLog starts true only when the list is empty, so the first load takes every
                // message. Example: the list ends with number 17 and the file holds messages 15 to
                // 19; then 15, 16 and 17 are skipped and 18 and 19 are added. If no message
                // carries number 17, nothing is added.
                bool bReadLog = false;
                string strLastError = "";

                //To get the errors since last time
                if (_errMsgList.Count > 0)
                {
                    strLastError = _errMsgList[(_errMsgList.Count - 1)].ErrNumber;
                }
                else
                {
                    bReadLog = true;
                }

                using (FileStream xmlFs = new FileStream(ErrLog.ExternalErrorXmlFile, FileMode.Open))
                {
                    using (XmlTextReader xmlLogReader = new XmlTextReader(xmlFs))
                    {
                        // A null resolver stops the reader from fetching external resources, such
                        // as DTDs referenced by the log.
                        xmlLogReader.XmlResolver = null;
                        xmlLogReader.MoveToContent();
                        //Move to messages
                        xmlLogReader.ReadToFollowing("Messages");

                        /***************************************************************
                         * Now xmlLogReader is at "Messages" position, so we must 
                         * read next node to get the messages
                         * **************************************************************/
                        while (xmlLogReader.Read())
                        {
                            //bReadLog is true when there are no previous messages in the error log
                            //or when last error is found (after this all messages should be loaded)
                            if (xmlLogReader.NodeType == XmlNodeType.Element && xmlLogReader.Name == "Message")
                            {
                                // The marker message itself is not added; only the messages after
                                // it are.
                                if (bReadLog == false && xmlLogReader.HasAttributes && xmlLogReader.GetAttribute("No") == strLastError)
                                {
                                    bReadLog = true;
                                }
                                else if (bReadLog)
                                {
                                    // ReadSubtree gives AddXMLMessage a reader limited to this
                                    // Message element, so its field searches cannot run into the
                                    // next message.
                                    AddXMLMessage(xmlLogReader.ReadSubtree());
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any read failure is passed on with a localised text from the
                // TXT_ERR_LOADING_FILE resource, formatted with the log file path.
                ExceptionHandler.GenerateException(this, "XmlErrorLog.LoadXmlFile", ex,
                    string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ERR_LOADING_FILE"), ErrLog.ExternalErrorXmlFile));
            }
            finally
            {
                // Runs whether loading succeeded or not, after the using blocks have closed the
                // file stream.
                ErrLog.DeleteExternalLogFile();
            }
        }

        /// <summary>
        /// Method that add a Xml message to the ErrrorLog
        /// </summary>
        /// <param name="reader"></param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void AddXMLMessage(XmlReader reader)
        {
            try
            {
                // The subtree reader starts before the Message element, so this first search moves
                // onto it and makes its No and Category attributes readable.
                if (reader.ReadToFollowing("Message"))
                {
                    //After a new Message tag, the attributes number and type is read
                    XmlErrorMessage msg = new XmlErrorMessage();
                    if (reader.HasAttributes)
                    {
                        msg.ErrNumber = reader.GetAttribute("No");
                        msg.ErrCategory = reader.GetAttribute("Category");
                    }


                    // Fields are searched forward in document order: Date, Time, MethodName, Info,
                    // Message1, Message2. If one is absent, the search runs to the end of this
                    // message, so that field and all later ones stay empty strings.
                    if (reader.ReadToFollowing("Date"))
                    {
                        msg.ErrDate = reader.ReadElementContentAsString();
                    }

                    if (reader.ReadToFollowing("Time"))
                    {
                        msg.ErrTime = reader.ReadElementContentAsString();
                    }

                    if (reader.ReadToFollowing("MethodName"))
                    {
                        msg.ErrMethodName = reader.ReadElementContentAsString();
                    }

                    if (reader.ReadToFollowing("Info"))
                    {
                        msg.ErrInfoText = reader.ReadElementContentAsString();
                    }

                    if (reader.ReadToFollowing("Message1"))
                    {
                        msg.ErrMessage1 = reader.ReadElementContentAsString();
                    }

                    if (reader.ReadToFollowing("Message2"))
                    {
                        msg.ErrMessage2 = reader.ReadElementContentAsString();
                    }
                    // The message is added even when some fields were not found; those fields are
                    // left empty.
                    _errMsgList.Add(msg);
                }
            }
            catch (Exception ex)
            {
                // A failure while reading a single message goes to
                // ExceptionHandler.HandleException under this method's name.
                ExceptionHandler.HandleException(this, "AddXMLMessage", ex);
            }
        } // the end of AddXMLMessage()
    }


    public class XmlErrorMessage
    {
        /// <summary>
        /// Fields start as empty strings. The getters turn a null set value, such as a missing
        /// attribute returned by GetAttribute, into empty text.
        /// </summary>
        private string _strErrNumber = "";
        private string _strErrCategory = "";
        private string _strErrorDate = "";
        private string _strErrorTime = "";
        private string _strClassMethodName = "";
        private string _strErrorInfoText = "";
        private string _strMessage1 = "";
        private string _strMessage2 = "";

        public string ErrNumber
        {
            get
            {
                return _strErrNumber??string.Empty;
            }
            set
            {
                _strErrNumber = value;
            }
        }


        public string ErrCategory
        {
            get
            {
                return _strErrCategory??string.Empty;
            }
            set
            {
                _strErrCategory = value;
            }
        }


        public string ErrDate
        {
            get
            {
                return _strErrorDate??string.Empty;
            }
            set
            {
                _strErrorDate = value;
            }
        }


        public string ErrTime
        {
            get
            {
                return _strErrorTime ?? string.Empty;
            }
            set
            {
                _strErrorTime = value;
            }
        }


        public string ErrMethodName
        {
            get
            {
                return _strClassMethodName ?? string.Empty;
            }
            set
            {
                _strClassMethodName = value;
            }
        }


        public string ErrInfoText
        {
            get
            {
                return _strErrorInfoText ?? string.Empty;
            }
            set
            {
                _strErrorInfoText = value;
            }
        }


        public string ErrMessage1
        {
            get
            {
                return _strMessage1??string.Empty;
            }
            set
            {
                _strMessage1 = value;
            }
        }


        public string ErrMessage2
        {
            get
            {
                return _strMessage2 ?? string.Empty;
            }
            set
            {
                _strMessage2 = value;
            }
        }

        /// <summary>
        /// ctor
        /// </summary>
        public XmlErrorMessage()
        {}

        public XmlErrorMessage(XmlErrorMessage msg)
        {
            try
            {
                // Copies through the getters, so null fields in the source arrive here as empty
                // strings. A null msg throws and is passed to ExceptionHandler.ReThrowException
                // before the rethrow.
                this.ErrNumber = msg.ErrNumber;
                this.ErrCategory = msg.ErrCategory;
                this.ErrDate = msg.ErrDate;
                this.ErrTime = msg.ErrTime;
                this.ErrMethodName = msg.ErrMethodName;
                this.ErrInfoText = msg.ErrInfoText;
                this.ErrMessage1 = msg.ErrMessage1;
                this.ErrMessage2 = msg.ErrMessage2;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "XmlErrorMessage", ex);
                throw;
            }
        }
    }
}
