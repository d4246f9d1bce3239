/*
 * Holds a project's title, details, version and date as RAPID text values, together with the path
 * of the variable they came from. Values arrive either from a UserDefined record or from a string
 * split by StringHelper.GetSubValues, with surrounding double quotes trimmed in both cases.
 * ToString writes them back as four quoted strings through StringHelper.CreateValues, and equality
 * and hashing compare those text forms.
 */
using System;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Helper;
using System.Globalization;
using DRAVEVIO.Robotics.Controllers;


namespace TpsViewSYMERIA
{
    internal struct ProjectInfo : IRapidData
    {
        #region Private Members

        private string _strTitle;
        private string _strDetails;
        private string _strVersion;
        private string _strDate;
        /// <summary>
        /// The path is not part of ToString, so two values from different variables with the same
        /// four strings compare equal.
        /// </summary>
        private RapidVariablePath _rvpVariablePath;
        
        #endregion Private Members

        #region Public Properties

        public string Title
        {
            get
            {
                return _strTitle;
            }
        }


        public string Details
        {
            get
            {
                return _strDetails;
            }
        }

        public string Version
        {
            get
            {
                return _strVersion;
            }
        }

        public string Date
        {
            get
            {
                return _strDate;
            }
        }

        internal RapidVariablePath VariablePath
        {
            get
            {
                return _rvpVariablePath;
            }
        }

        #endregion Public Properties


        #region Constructors

        internal ProjectInfo(RapidVariablePath path, UserDefined value)
        {
            try
            {
                // Components 0 to 3 are the title, details, version and date. Trim removes the
                // RAPID string quotes, e.g. "Cell 1" becomes Cell 1.
                this._strTitle = value.Components[0].ToString().Trim('"');
                this._strDetails = value.Components[1].ToString().Trim('"');
                this._strVersion = value.Components[2].ToString().Trim('"');
                this._strDate = value.Components[3].ToString().Trim('"');
                this._rvpVariablePath = path;
            }
            catch (Exception ex)
            {
                // A record with fewer than four components ends here and is wrapped with its text
                // and the type name.
                throw StringHelper.CreateException(value.ToString(), "ProjectInfo", ex);
            }

        }

        internal ProjectInfo(RapidVariablePath path, string title, string details, string version, string date)
        {
            try
            {
                this._strTitle = title;
                this._strDetails = details;
                this._strVersion = version;
                this._strDate = date;
                this._rvpVariablePath = path;
            }
            catch (Exception ex)
            {
                throw StringHelper.CreateException(string.Format(CultureInfo.InvariantCulture, "[{0},{1},{2},{3}]", title, details, version, date), "ProjectInfo", ex);
            }

        }

        #endregion Constructors

        public static ProjectInfo Empty
        {
            get
            {
                // Empty strings and an empty path give the GUI a value whose ToString and Equals
                // work without null fields.
                ProjectInfo newVal = new ProjectInfo();
                newVal._strTitle = string.Empty;
                newVal._strDetails = string.Empty;
                newVal._strVersion = string.Empty;
                newVal._strDate = string.Empty;
                newVal._rvpVariablePath = RapidVariablePath.Empty;
                return newVal;
            }
        }

        #region IRapidData Members

        public void FillFromString(string newValue)
        {
            try
            {
                string[] strValues;
                // Uses the same index layout as the UserDefined constructor. The path is reset to
                // RapidVariablePath.Empty because the text carries no variable location.
                StringHelper.GetSubValues(newValue, out strValues);
                this._strTitle = strValues[0].Trim('"');
                this._strDetails = strValues[1].Trim('"');
                this._strVersion = strValues[2].Trim('"');
                this._strDate = strValues[3].Trim('"');
                this._rvpVariablePath = RapidVariablePath.Empty;
            }
            catch (Exception ex)
            {
                throw StringHelper.CreateException(newValue, "ProjectInfo", ex);
            }

        }

        #endregion IRapidData Members

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (GetType() != obj.GetType())
                return false;

            ProjectInfo other = (ProjectInfo)obj;
            return this.ToString() == other.ToString();
        }


        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }


        public override string ToString()
        {
            string[] strValues = new string[4];
            // Each field is wrapped in double quotes, e.g. title Cell 1 and version 2 become "Cell
            // 1" and "2". FillFromString trims those quotes again, so a round trip keeps any
            // string that has no leading or trailing quotes of its own.
            strValues[0] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strTitle);
            strValues[1] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strDetails);
            strValues[2] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strVersion);
            strValues[3] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strDate);
            return StringHelper.CreateValues(strValues);
        }

        public static bool operator ==(ProjectInfo value1, ProjectInfo value2)
        {
            return value1.Equals(value2);
        }


        public static bool operator !=(ProjectInfo value1, ProjectInfo value2)
        {
            return !value1.Equals(value2);
        }
    }
}
