/*
 * Holds the names that locate a program variable: task, module, an optional routine and the
 * variable itself. The fields and properties can be changed after creation. Every constructor
 * chains down to the four-argument one, so each creation path ends in the same field assignments.
 * The bracketed text from ToString is the only measure of identity: Equals, GetHashCode and both
 * operators compare that text, so two paths are equal exactly when they print alike. Path() hands
 * out the parts as a string array, and the properties carry the XML element names Task, Module,
 * Routine and Variable.
 */
#define CODE_ANALYSIS

using System;
using System.Xml.Serialization;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace DRAVEVIO.Robotics.Helper
{
    // Summary
    //   Represents a variable name as a collection of string values.
    //   Contains svriour methods for working with paths.
    internal struct RapidVariablePath
    {

        /// <summary>
        /// The constructors store whatever they are given, so any of these may be null.
        /// default(RapidVariablePath) has all four null and prints the same text as Empty.
        /// </summary>
        private string _strTaskName;
        private string _strModuleName;
        private string _strVariableName;
        private string _strRoutineName;

        // Summary:
        //     Constructs a path from task, module, routine and variable names.
        //
        // Parameters:
        //   routineName:
        //     The name of the routine where the variable is declared.
        //   variableName:
        //     The name of the variable.
        public RapidVariablePath(string taskName, string moduleName, string routineName,
            string variableName)
        {
            // No checks are made here. The shorter constructors pass string.Empty for the parts
            // they omit, so a path built without a routine takes the three-part form in ToString.
            // The constructor that takes a new task name and an old path also goes through the
            // three-argument constructor, which sets the routine to empty.
            this._strTaskName = taskName;
            this._strModuleName = moduleName;
            this._strRoutineName = routineName;
            this._strVariableName = variableName;
        }

        // Summary:
        //     Constructs a path from task, module and variable names.
        //
        // Parameters:
        //   variableName:
        //     The name of the variable.
        public RapidVariablePath(string taskName, string moduleName, string variableName)
            : this(taskName, moduleName, string.Empty, variableName)
        {

        }

        // Summary:
        //     Constructs a path from variable name.
        //
        // Parameters:
        //   variableName:
        //     The name of the variable.
        public RapidVariablePath(string variableName) :
            this(string.Empty, string.Empty, string.Empty, variableName)
        {
        }

        // Summary:
        //     Constructs a path from a given path and a new task name.
        //
        // Parameters:
        //   newTaskName:
        //     New name of the associated task.
        //
        //   oldPath:
        //     Path to be copied for module and variable names.
        public RapidVariablePath(string newTaskName, RapidVariablePath oldPath) :
            this(newTaskName, oldPath.ModuleName, oldPath.VariableName)
        {
        }

        //
        // Summary:
        //     Copy constructor.
        //
        // Parameters:
        //   value:
        //     Variable path to copy.
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public RapidVariablePath(RapidVariablePath value)
            : this(value.TaskName, value.ModuleName, value.RoutineName, value.VariableName)
        {
        }

        // Summary:
        //     Returns a copy of this variable path.
        //
        // Returns:
        //     A new object that is an exact copy of this instance.
        public RapidVariablePath Copy()
        {
            // A struct local can be returned only after every field is assigned, so all four are
            // set. Strings cannot change, so sharing the references still gives an independent
            // copy, the same as a plain assignment of the struct.
            RapidVariablePath newValue;
            newValue._strTaskName = this.TaskName;
            newValue._strModuleName = this.ModuleName;
            newValue._strRoutineName = this.RoutineName;
            newValue._strVariableName = this.VariableName;
            return newValue;
        }

        // Summary:
        //     Converts path to string representation.
        //
        // Returns:
        //     String representation of the path.
        public override string ToString()
        {
            // A routine that is null or empty selects the three-part form. For example, task T1,
            // module M1 and variable v1 give "[T1\M1\v1]", and adding routine R1 gives
            // "[T1\M1\R1\v1]". string.Format writes a null argument as empty text, so a null task
            // prints as "[\M1\v1]".
            if (string.IsNullOrEmpty(this._strRoutineName))
                return string.Format(CultureInfo.InvariantCulture,
                                     "[{0}\\{1}\\{2}]",
                                     this._strTaskName,
                                     this._strModuleName,
                                     this._strVariableName);

            else
                return string.Format(CultureInfo.InvariantCulture,
                                     "[{0}\\{1}\\{2}\\{3}]",
                                     this._strTaskName,
                                     this._strModuleName,
                                     this._strRoutineName,
                                     this._strVariableName);

        }

        //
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
            // A boxed struct is never null, so this only catches a null argument.
            if (obj == null)
                return false;

            // The runtime types must match exactly, so an object of any other type is unequal even
            // if it prints the same text.
            if (this.GetType() != obj.GetType())
                return false;

            RapidVariablePath castedObject = (RapidVariablePath)obj;

            // Because the comparison uses text, a null part equals an empty one, and Empty equals
            // default(RapidVariablePath).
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
            // This hashes the same text that Equals compares, so equal paths always give equal
            // hash codes, which hash tables keyed by path depend on.
            return this.ToString().GetHashCode();
        }

        // Summary:
        //     Compares two variable paths for equality.
        //
        // Parameters:
        //   value1:
        //     First variable path to compare.
        //   value2:
        //     Second variable path to compare.
        //
        // Returns:
        //     true if value1 and value2 are equal; otherwise, false.
        public static bool operator ==(RapidVariablePath value1, RapidVariablePath value2)
        {
            // value2 is boxed to call Equals(object), so the type check there always passes for
            // this operator.
            return value1.Equals(value2);
        }

        //
        // Summary:
        //     Compares two variable paths for inequality.
        //
        // Parameters:
        //   value1:
        //     First variable path to compare.
        //
        //   value2:
        //     Second variable path to compare.
        //
        // Returns:
        //     true if value1 and value2 are not equal; otherwise, false.
        public static bool operator !=(RapidVariablePath value1, RapidVariablePath value2)
        {
            // This is always the exact negation of ==, since both go through Equals.
            return !value1.Equals(value2);
        }

        // Summary:
        // Gets an empty path.
        public static RapidVariablePath Empty
        {
            get
            {
                // Each read returns a new value with all four parts empty, which prints as "[\\]".
                RapidVariablePath newValue;
                newValue._strTaskName = string.Empty;
                newValue._strModuleName = string.Empty;
                newValue._strRoutineName = string.Empty;
                newValue._strVariableName = string.Empty;
                return newValue;
            }
        }

        // Summary:
        //   Gets or sets the associated task name of the variables declaration.
        [XmlElement("Task")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public string TaskName
        {
            // The setters change only the copy they are called on. Setting a property on a value
            // read from another property or a collection leaves the stored value as it was.
            get { return this._strTaskName; }
            set { this._strTaskName = value; }
        }

        // Summary:
        //   Gets or sets the associated module name of the variables declaration.
        [XmlElement("Module")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public string ModuleName
        {
            get { return this._strModuleName; }
            set { this._strModuleName = value; }
        }

        // Summary:
        //   Gets or sets the associated routine name of the variables declaration.
        [XmlElement("Routine")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public string RoutineName
        {
            get { return this._strRoutineName; }
            set { this._strRoutineName = value; }
        }

        // Summary:
        //   Gets or sets the variable name.
        [XmlElement("Variable")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public string VariableName
        {
            get { return this._strVariableName; }
            set { this._strVariableName = value; }
        }

        // Summary:
        //   Gets the path to a variable consisting of a number of strings.
        //
        // Returns:
        //   Array of strings constituting the variable path.
        public string[] Path()
        {
            // When task and module are both null or empty, the array holds only the variable, e.g.
            // ["v1"]. Otherwise it holds three entries, even if only one of the two is set: task
            // T1 with an empty module gives ["T1", "", "v1"]. The routine name is in neither
            // array.
            if (string.IsNullOrEmpty(this._strTaskName) && string.IsNullOrEmpty(this._strModuleName))
            {
                return new string[] { this._strVariableName };
            }
            else
            {
                return new string[] { this._strTaskName, this._strModuleName, this._strVariableName };
            }
        }
    }
}
