/*
 * Keeps the four parts that locate a configuration entry: domain, type, attribute and an optional
 * attribute value. They sit in readonly fields set by the only constructor, so a value never
 * changes after creation. ToString and ToArray both pick between a three-part and a four-part
 * form, depending on whether the attribute value is null or empty. Equality and hashing compare
 * the ToString text, so identity follows the same rule.
 */
#define CODE_ANALYSIS

using System;
using System.Xml.Serialization;

namespace DRAVEVIO.Robotics.Helper
{
    // Summary:
    //     Covers all elements of a configuration data entry path.
    internal struct ConfigDataPath
    {
        /// <summary>
        /// These are readonly and have no setters. default(ConfigDataPath) has all four null and
        /// prints as three empty parts.
        /// </summary>
        private readonly string _strDomain;
        private readonly string _strType;
        private readonly string _strAttribute;
        private readonly string _strAttrValue;

        // Summary:
        //     Constructs configuration path.
        //
        // Parameters:
        //   domain:
        //     The domain where the path is located in.
        //
        //   type:
        //     Type as defined in the configuraiton reference, i.e. given by the full prefix.
        //
        //   attribute:
        //     The name of attribute refered by the path.
        //
        //   value:
        //     The value of the referenced attribute.
        public ConfigDataPath(string domain, string type, string attribute, string attributeValue)
        {
            // No checks are made. Passing null or an empty string as attributeValue selects the
            // three-part forms in both ToString and ToArray.
            this._strDomain = domain;
            this._strType = type;
            this._strAttribute = attribute;
            this._strAttrValue = attributeValue;
        }

        // Summary:
        //   The domain a path is located in.
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public string Domain
        {
            get
            {
                return this._strDomain;
            }
        }


        // Summary:
        //   Type names are given as described in the DRAVEVIO Robotics configuration reference.
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public string ParameterType
        {
            get
            {
                // Named ParameterType, but it returns the type argument given to the constructor.
                return this._strType;
            }
        }


        // Summary:
        //   This is the attribute that is referenced by the configuration path.
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public string Attribute
        {
            get
            {
                return this._strAttribute;
            }
        }


        // Summary:
        //   Possible reference to an attribute value.
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public string AttributeValue
        {
            get
            {
                return this._strAttrValue;
            }
        }

        // Summary:
        //   Returns string representation of path.
        //
        // Returns:
        //   String representation of path. For example:  "[MOC\ARM\Mechunit]" or "[MOC\ARM\Mechunit\MyRobot]".
        public override string ToString()
        {
            // For example, domain D, type T and attribute A give "[D\T\A]", and adding value V
            // gives "[D\T\A\V]". Null parts print as empty text.
            if (string.IsNullOrEmpty(this._strAttrValue))
                return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                     "[{0}\\{1}\\{2}]", this._strDomain, this._strType, this._strAttribute);
            else
                return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                     "[{0}\\{1}\\{2}\\{3}]", this._strDomain, this._strType,
                                     this._strAttribute, this._strAttrValue);
        }

        /// <summary>
        /// Turns the ConfigDataPath into an string array
        /// </summary>
        /// <returns>Returns the array</returns>
        public string[] ToArray()
        {
            // This follows the same rule as ToString, so there are 3 entries without a value and 4
            // with one. A null domain, type or attribute stays null in the array, whereas ToString
            // prints it as empty.
            if (string.IsNullOrEmpty(this._strAttrValue))
            {
                return new string[3] { this._strDomain, this._strType, this._strAttribute };
            }
            else
            {
                return new string[4] { this._strDomain, this._strType, this._strAttribute, this._strAttrValue };
            }
        }

        // Summary:
        //     Determines whether the specified Object is equal to the current Object.
        //
        // Parameters:
        //   obj:
        //     The Object to compare with the current Object.
        //
        // Returns:
        //     true if the specified Object is equal to the current Object; otherwise, false.
        public override bool Equals(object obj)
        {
            // A boxed struct is never null, so only a null argument ends here.
            if (obj == null)
                return false;

            // The runtime types must match exactly, so a RapidVariablePath with the same text is
            // still unequal.
            if (this.GetType() != obj.GetType())
                return false;

            ConfigDataPath castedObject = (ConfigDataPath)obj;

            // Because the comparison uses text, a null attribute value equals an empty one, and
            // null parts equal empty parts.
            return this.ToString() == castedObject.ToString();
        }

        // Summary:
        //     Serves as a hash function for a particular type, suitable for use in hashing
        //     algorithms and data structures such as a hash table.
        //
        // Returns:
        //     A hash code for the current Object.
        public override int GetHashCode()
        {
            // This hashes the same text that Equals compares, so equal paths always share a hash
            // code.
            return this.ToString().GetHashCode();
        }

        // Summary:
        //     Compares two paths.
        //
        // Parameters:
        //   value1:
        //     First path to compare.
        //   value2:
        //     Second path to compare.
        //
        // Returns:
        //     true if value1 and value2 are equal; otherwise, false.
        public static bool operator ==(ConfigDataPath value1, ConfigDataPath value2)
        {
            // value2 is boxed to call Equals(object), so the type check there always passes for
            // this operator.
            return value1.Equals(value2);
        }

        //
        // Summary:
        //     Compares two paths.
        //
        // Parameters:
        //   value1:
        //     First path to compare.
        //
        //   value2:
        //     Second paths to compare.
        //
        // Returns:
        //     true if value1 and value2 are not equal; otherwise, false.
        public static bool operator !=(ConfigDataPath value1, ConfigDataPath value2)
        {
            // This is always the exact negation of ==, since both go through Equals.
            return !value1.Equals(value2);
        }
    }
}
