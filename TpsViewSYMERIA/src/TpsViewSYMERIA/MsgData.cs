/*
 * Holds one operator message and builds it from three sources: an eleven-component controller
 * record, a bare header with an icon, or a controller event-log entry. The record layout is
 * domain, number, buttons, header, five text rows, icon and image. The five text rows are joined
 * into one CRLF-separated Text, so ToString writes seven fields with the whole text in one quoted
 * field. ToRapidString instead writes the eleven-field layout with blank text rows, and
 * FillFromString reads that eleven-field layout. Equality and hashing both come from ToString, so
 * the task index plays no part in them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using System.Globalization;
using DRAVEVIO.Robotics.Controllers.EventLogDomain;
using DRAVEVIO.Robotics.Helper;

namespace TpsViewSYMERIA
{
    /// <summary>
    /// Instances of the MsgData type holds a row of data in the rmqmessages package. 
    /// It is also possible to convert a MsgData variable to a UserDefined variable and vice versa.
    /// </summary>
    internal struct MsgData : IRapidData
    {
        public const int CharsPerLine = 50;
        private int _iMsgDomain;
        private int _iMsgNumber;
        private MsgButton _mbButtons;
        private string _strHeader;
        private string _strText;
        private MsgType _mtIcon;
        private string _strImage;
        private int _iTaskIndex;

        /// <summary>
        /// Get Message number.
        /// </summary>
        public int Number { get { return _iMsgDomain * 10000 + _iMsgNumber; } }

        /// <summary>
        /// Get icon type.
        /// </summary>
        public MsgType MsgType { get { return _mtIcon; } }

        /// <summary>
        /// Get Header.
        /// </summary>
        public string Header { get { return _strHeader; } }

        /// <summary>
        /// Get text.
        /// </summary>
        public string Text { get { return _strText; } }

        /// <summary>
        /// Get task index.
        /// </summary>
        public int TaskIndex { get { return _iTaskIndex; } }

        /// <summary>
        /// Get image name.
        /// </summary>
        public string ImageName { get { return _strImage; } }

        /// <summary>
        /// Constructs a new instance of the MsgData type.
        /// </summary>
        /// <param name="taskIndex">Index of the task where the data is located on the IRC5 controller.</param>
        /// <param name="value">The user defined rapid variable to assign 
        /// MsgData struct fields to.</param>
        public MsgData(int taskIndex, UserDefined value)
        {
            try
            {
                _iTaskIndex = taskIndex;
                // A record whose header is empty, or holds only quotes and trailing dots, yields
                // an all-empty message, with the task index reset to 0 too.
                if (string.IsNullOrEmpty(value.Components[3].ToString())
                    || string.IsNullOrEmpty(value.Components[3].ToString().Trim('"').TrimEnd('.')))
                {
                    _iMsgDomain = 0;
                    _iMsgNumber = 0;
                    _mbButtons = MsgButton.None;
                    _strHeader = string.Empty;
                    _strText = string.Empty;
                    _mtIcon = MsgType.None;
                    _strImage = string.Empty;
                    _iTaskIndex = 0;
                    return;
                }
                // Components 0 to 2 are domain, number and button set; a non-numeric value throws
                // and is wrapped below.
                _iMsgDomain = Convert.ToInt32(value.Components[0].ToString(), CultureInfo.InvariantCulture);
                _iMsgNumber = Convert.ToInt32(value.Components[1].ToString(), CultureInfo.InvariantCulture);
                _mbButtons = (MsgButton)Convert.ToInt32(value.Components[2].ToString(),
                    CultureInfo.InvariantCulture);
                // Quotes and trailing dots are trimmed, so "\"Robot stopped...\"" becomes "Robot
                // stopped".
                _strHeader = value.Components[3].ToString().Trim('"').TrimEnd('.');
                StringBuilder textBuilder = new StringBuilder();
                bool empty = false;
                // Components 4 to 8 are the five text rows; only non-empty rows are appended, each
                // followed by CRLF, so rows "", "A", "", "", "B" give "A\r\nB\r\n".
                for (int i = 0; i < 5; i++)
                {
                    string tmpStr = value.Components[i + 4].ToString().Trim('"');
                    bool tempEmpty = string.IsNullOrEmpty(tmpStr);
                    if (tempEmpty && textBuilder.Length == 0)
                    {
                        //It is allow to have empty row at the beginning of the message.
                        continue;
                    }


                    if (empty && tempEmpty)
                    {
                        //do not allow more than one empty row in a row.
                        continue;
                    }
                    if (!string.IsNullOrEmpty(tmpStr))
                    {
                        textBuilder.Append(tmpStr);
                        textBuilder.Append("\r\n");
                        empty = tempEmpty;
                    }
                }
                _strText = textBuilder.ToString();
                //remove last "\r\n" if they exist
                while (_strText.EndsWith("\r\n\r\n", StringComparison.OrdinalIgnoreCase))
                {
                    _strText = _strText.Remove(_strText.Length - 2, 2);
                }

                // Component 9 is the icon number, cast to MsgType without a range check, and
                // component 10 is the image name.
                _mtIcon = (MsgType)Convert.ToInt32(value.Components[9].ToString(),
                    CultureInfo.InvariantCulture);
                _strImage = value.Components[10].ToString().Trim('"');
            }
            catch (Exception e)
            {
                // Any failure, including fewer than eleven components, is rethrown with the record
                // text for context.
                throw StringHelper.CreateException(value.ToString(),
                    "msgdata", e);
            }
        }

        /// <summary>
        /// Constructs a new instance of the MsgData type.
        /// </summary>
        /// <param name="taskIndex">Index of the task where the data is located on 
        /// the IRC5 controller.</param>
        /// <param name="text">The headers text in a message.</param>
        /// <param name="type">The type of message (MsgType).</param>
        public MsgData(int taskIndex, string text, MsgType type)
        {
            try
            {
                _iTaskIndex = taskIndex;
                _strHeader = text;
                _mtIcon = type;
                _iMsgDomain = 0;
                _iMsgNumber = 0;
                _mbButtons = MsgButton.None;
                _strText = string.Empty;
                _strImage = string.Empty;
            }
            catch (Exception e)
            {
                throw StringHelper.CreateException(text,
                    "msgdata", e);
            }
        }

        /// <summary>
        /// Constructs a new instance of the MsgData type from a EventLogMessage.
        /// </summary>
        /// <param name="taskIndex">Index of the task where the data is located on the IRC5 controller.</param>
        /// <param name="logMessage">The message that will be shown in the messagebox</param>
        public MsgData(int taskIndex, EventLogMessage logMessage)
        {
            // Defaults are set first so that a null logMessage still gives a complete message with
            // an OK button and no text.
            _iTaskIndex = taskIndex;
            _iMsgDomain = 0;
            _iMsgNumber = 0;
            _mbButtons = MsgButton.OK;
            _strHeader = string.Empty;
            _strText = string.Empty;
            _mtIcon = MsgType.None;
            _strImage = string.Empty;
            if (logMessage != null)
            {
                // Only used as context if parsing fails; it starts as category times 10000 plus
                // number, e.g. category 1 and number 234 give "10234", and gets the text appended
                // later.
                string headerString = (logMessage.CategoryId * 10000 + logMessage.Number).ToString(CultureInfo.InvariantCulture);

                // Used to strip out unused information in the message body.
                string displayText,
                    originalCode,
                    causeOfProblem,
                    consequences;
                try
                {
                    _iTaskIndex = taskIndex;
                    _iMsgDomain = logMessage.CategoryId;
                    _iMsgNumber = logMessage.Number;
                    _mbButtons = MsgButton.OK;
                    // The title is trimmed of quotes and trailing dots, like the header read from
                    // a controller record.
                    _strHeader = logMessage.Title.Trim('"').TrimEnd('.');
                    // Of the four parts returned for the body, only displayText is used; the
                    // others are discarded.
                    DravevioController.GetInstance().GetErrorBodyDetails
                        (
                        logMessage.Body,
                        out displayText,
                        out originalCode,
                        out causeOfProblem,
                        out consequences
                        );

                    // Below is done to strip out context details in the message body.
                    if (displayText.IndexOf(GRM.GetString("TXT_MSG_CONTEXT"), StringComparison.OrdinalIgnoreCase) > -1)
                    {
                        StringBuilder sb = new StringBuilder();
                        string[] displayTexts = displayText.Split(new char[] { '\n' });
                        for (int i = 0; i < displayTexts.Length; i++)
                        {
                            if (displayTexts[i].IndexOf(GRM.GetString("TXT_MSG_CONTEXT"), StringComparison.OrdinalIgnoreCase) == -1)
                            {
                                sb.Append(displayTexts[i]);
                                if (i < displayTexts.Length - 1)
                                {
                                    sb.Append("\n");
                                }
                            }
                        }
                        _strText = sb.ToString();
                    }
                    else
                    {
                        // Without context lines, the body is only trimmed of surrounding white
                        // space.
                        _strText = displayText.Trim();
                    }

                    // for some reason all this should have an extra "\r\n"
                    if (!_strText.EndsWith("\r\n", StringComparison.OrdinalIgnoreCase))
                    {
                        _strText += "\r\n";
                    }

                    // remove last "\r\n"s if they exist
                    while (_strText.EndsWith("\r\n\r\n", StringComparison.OrdinalIgnoreCase))
                    {
                        _strText = _strText.Remove(_strText.Length - 2, 2);
                    }

                    headerString += _strText;

                    // Error and Warning map to their own icons; every other entry type is shown as
                    // Info.
                    switch (logMessage.Type)
                    {
                        case EventLogEntryType.Error:
                            _mtIcon = MsgType.Error;
                            break;
                        case EventLogEntryType.Warning:
                            _mtIcon = MsgType.Warning;
                            break;
                        default:
                            _mtIcon = MsgType.Info;
                            break;
                    }
                    _strImage = string.Empty;

                }
                catch (Exception e)
                {
                    // The exception carries the number and whatever text was built before the
                    // failure.
                    throw StringHelper.CreateException(headerString,
                        "msgdata", e);
                }
            }
        }

        /// <summary>
        /// Gets Empty representation of data.
        /// </summary>
        public static MsgData Empty
        {
            // Built fresh on each read, every field assigned, so the caller gets its own value
            // matching the empty-header result of the record constructor.
            get
            {
                MsgData v;
                v._iMsgDomain = 0;
                v._iMsgNumber = 0;
                v._mbButtons = MsgButton.None;
                v._strHeader = string.Empty;
                v._strText = string.Empty;
                v._mtIcon = MsgType.None;
                v._strImage = string.Empty;
                v._iTaskIndex = 0;
                return v;
            }
        }

        /// <summary>
        /// Converts the MsgData instance to a string representation.
        /// </summary>
        /// <returns>The string representation of the MsgData instance.</returns>
        public override string ToString()
        {
            string value;
            try
            {
                // Seven fields in this order: domain, number, buttons, quoted header, the whole
                // text as one quoted field with its line breaks, icon number, quoted image.
                value = StringHelper.CreateValues(_iMsgDomain.ToString(CultureInfo.InvariantCulture),
                    _iMsgNumber.ToString(CultureInfo.InvariantCulture),
                    ((int)_mbButtons).ToString(CultureInfo.InvariantCulture),
                    string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strHeader),
                    string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strText),
                    ((int)_mtIcon).ToString(CultureInfo.InvariantCulture),
                    string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strImage));
            }
            catch (Exception e)
            {
                throw StringHelper.CreateException(_strHeader,
                    "msgdata", e);
            }

            return value;
        }

        /// <summary>
        /// Converts the MsgData instance to a string representation. 
        /// Used to send the MsgData to a controller, since RAPID doesn't allow 
        /// linefeeds in strings which ArrayOfString uses.
        /// </summary>
        /// <returns>The string representation of the MsgData instance.</returns>
        public string ToRapidString()
        {
            string value;
            try
            {
                // Same fields as ToString, but the text is sent as five empty quoted rows, giving
                // the eleven-field layout the controller record uses.
                value = StringHelper.CreateValues(_iMsgDomain.ToString(CultureInfo.InvariantCulture),
                    _iMsgNumber.ToString(CultureInfo.InvariantCulture),
                    ((int)_mbButtons).ToString(CultureInfo.InvariantCulture),
                    string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strHeader),
                    "\"\"", "\"\"", "\"\"", "\"\"", "\"\"",
                    ((int)_mtIcon).ToString(CultureInfo.InvariantCulture),
                    string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strImage));
            }
            catch (Exception e)
            {
                throw StringHelper.CreateException(_strHeader,
                    "msgdata", e);
            }

            return value;
        }

        /// <summary>
        /// Fills in attributes of the MsgData instance from a string.
        /// </summary>
        /// <param name="newValue">The string to fill in attributes from.</param>
        public void FillFromString(string newValue)
        {
            try
            {
                string[] values;
                // Expects the eleven-field layout; fewer fields make the indexing below throw,
                // which is wrapped.
                StringHelper.GetSubValues(newValue, out values);
                _iMsgDomain = Convert.ToInt32(values[0], CultureInfo.InvariantCulture);
                _iMsgNumber = Convert.ToInt32(values[1], CultureInfo.InvariantCulture);
                _mbButtons = (MsgButton)Convert.ToInt32(values[2], CultureInfo.InvariantCulture);
                _strHeader = values[3].Trim('"').TrimEnd('.');
                StringBuilder textBuilder = new StringBuilder();
                // Unlike the record constructor, empty rows are kept here: rows "A", "", "B", "",
                // "" first give "A\r\n\r\nB\r\n\r\n\r\n\r\n", which the loop below trims to
                // "A\r\n\r\nB\r\n".
                for (int i = 0; i < 5; i++)
                {
                    string tmpStr = values[i + 4].Trim('"');
                    textBuilder.Append(tmpStr);
                    textBuilder.Append("\r\n");
                }

                _strText = textBuilder.ToString();

                //remove last "\r\n" if they exist
                while (_strText.EndsWith("\r\n\r\n", StringComparison.OrdinalIgnoreCase))
                {
                    _strText = _strText.Remove(_strText.Length - 2, 2);
                }

                _mtIcon = (MsgType)Convert.ToInt32(values[9], CultureInfo.InvariantCulture);
                _strImage = values[10].Trim('"');
            }
            catch (Exception e)
            {
                throw StringHelper.CreateException(newValue,
                    "msgdata", e);
            }
        }

        /// <summary>
        /// Compares the seven-field text forms, so two messages differing only in task index are
        /// equal, and a boxed value of another type never is.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (GetType() != obj.GetType())
            {
                return false;
            }
            MsgData msgData = (MsgData)obj;
            return this.ToString() == msgData.ToString();
        }

        /// <summary>
        /// Hashes the same text that Equals compares, so equal messages always give equal hash
        /// codes.
        /// </summary>
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        /// <summary>
        /// Determines whether two specified MsgData instances are equal.
        /// </summary>
        /// <param name="value1">The first MsgData instance.</param>
        /// <param name="value2">The second MsgData instance.</param>
        /// <returns>True if they are equal; otherwise, false.</returns>
        public static bool operator ==(MsgData value1, MsgData value2)
        {
            // Both operators delegate to Equals, so they follow the text-form comparison above.
            return value1.Equals(value2);
        }

        /// <summary>
        /// Determines whether two specified MsgData instances are not equal.
        /// </summary>
        /// <param name="value1">The first MsgData instance.</param>
        /// <param name="value2">The second MsgData instance.</param>
        /// <returns>True if they are not equal; otherwise, false.</returns>
        public static bool operator !=(MsgData value1, MsgData value2)
        {
            return !value1.Equals(value2);
        }
    }
}
