/*
 * Loads a migration project's XML description into in-memory lists, or builds the same lists from
 * the controller's current tasks, and can write them back out as XML. The file-reading constructor
 * walks the elements after Project and passes each section's subtree to a reader method, which
 * appends to the shared collections. The task-based constructor fills those same collections from
 * each task's program modules and a fixed set of parameter domains. SaveToFile writes the element
 * layout that the reading constructor expects, and the lookup methods search the task list by
 * name. Dispose nulls every collection, so it must come after any save or lookup that needs the
 * data.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Xml;
using System.IO;
using System.Text;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Controllers.RapidDomain;

namespace TpsViewSYMERIA
{
    /// <summary>
    /// Store and retrieve information for Work Session
    /// Uses XML to store and retrieve information
    /// </summary>
    internal class XmlProjectFile : IDisposable
    {
        /// <summary>
        /// One entry per task, in the order the tasks appear. Module names read from the file are
        /// appended to the most recently added entry, so the list order must follow the order of
        /// elements in the document.
        /// </summary>
        private Collection<TaskModules> _liRapidModules;
        /// <summary>
        /// Parameter set names. When read from a file they are trimmed and have any extension
        /// removed.
        /// </summary>
        private Collection<string> _liSystemParameter;
        private Collection<string> _liImages;

        /// <summary>
        /// Raw text of the PackandGo element. It stays empty when the element is absent and when
        /// the object is built from controller tasks.
        /// </summary>
        public string PackAndGo;
        private string _title;
        private string _details;
        private string _version;
        private string _date;
        /// <summary>
        /// Set to true by the file-reading constructor and false by the task-based constructor;
        /// nothing in this class reads it.
        /// </summary>
        private bool _valid;
        /// <summary>
        /// Held for callers only; no method here reads it.
        /// </summary>
        private object _tag;

        /// <summary>
        /// Project title
        /// </summary>
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }

        /// <summary>
        /// Project Details
        /// </summary>
        public string Details
        {
            get
            {
                return _details;
            }
            set
            {
                _details = value;
            }
        }

        /// <summary>
        /// Software Version the SYMERIA project file is created
        /// </summary>
        public string Version
        {
            get
            {
                return _version;
            }
            set
            {
                _version = value;
            }
        }

        /// <summary>
        /// Date the SYMERIA project file is created
        /// </summary>
        public string Date
        {
            get
            {
                return _date;
            }
            set
            {
                _date = value;
            }
        }
        /// <summary>
        /// Initialize the file stream used to retrieve xml information
        /// Reads current project information
        /// </summary>
        /// <param name="fileName"></param>
        public XmlProjectFile(string fileName)
        {
            // Every field is reset before the file is opened, so a section missing from the file
            // leaves empty strings and empty lists rather than nulls. For example, a file with
            // only a Description section yields zero tasks and zero parameters.
            try
            {
                _liRapidModules = new Collection<TaskModules>();
                _liSystemParameter = new Collection<string>();
                _liImages = new Collection<string>();
                PackAndGo = string.Empty;
                Title = string.Empty;
                Details = string.Empty;
                Version = string.Empty;
                Date = string.Empty;
                Valid = true;

                // Read and create the master list for the current views
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    using (XmlTextReader xmlReader = new XmlTextReader(fs))
                    {
                        // With no resolver, external DTD and entity references in the file are not
                        // fetched.
                        xmlReader.XmlResolver = null;
                        // Whitespace nodes are skipped, so Read stops only on markup and text.
                        xmlReader.WhitespaceHandling = WhitespaceHandling.None;
                        // If there is no Project element, the reader ends at end of file, the loop
                        // below never runs, and the object keeps its empty defaults with Valid
                        // still true.
                        xmlReader.ReadToFollowing("Project");
                        while (xmlReader.Read())
                        {
                            if (xmlReader.NodeType == XmlNodeType.Element)
                            {
                                switch (xmlReader.Name)
                                {
                                    case "Description":
                                        // The subtree's root is the Description element itself.
                                        // This is why ReadDescription sees the Description element
                                        // first and can read its attributes.
                                        ReadDescription(xmlReader.ReadSubtree());
                                        break;
                                    case "Rapid":
                                        ReadTaskModules(xmlReader.ReadSubtree());
                                        break;
                                    case "Syspar":
                                        ReadSystemParameter(xmlReader.ReadSubtree());
                                        break;
                                    case "Images":
                                        ReadImages(xmlReader.ReadSubtree());
                                        break;
                                    case "PackandGo":
                                        // This is the only value taken without trimming.
                                        PackAndGo = xmlReader.ReadString();
                                        break;
                                }
                            }
                        }  // End while
                    }
                }

            }
            catch (System.Exception ex)
            {
                // The helper receives the context name, and the bare throw then rethrows the
                // original exception with its stack trace intact.
                ExceptionHandler.ReThrowException(this, "XmlProjectFile", ex);
                throw;
            }
        }

        /// <summary>
        /// Init XmlProject File with current Project Information, RAPID Task & Modules
        /// </summary>
        /// <param name="project"></param>
        /// <param name="rapidTask"></param>
        public XmlProjectFile(ProjectInfo project, Collection<RapidTask> rapidTask)
        {
            try
            {
                // One entry is added per task before that task's modules are scanned. This keeps
                // index i of _liRapidModules aligned with index i of rapidTask, which the module
                // loop relies on. Program names are left empty.
                _liRapidModules = new Collection<TaskModules>();
                _liSystemParameter = new Collection<string>();
                _liImages = new Collection<string>();
                PackAndGo = string.Empty;
                Title = project.Title;
                Details = project.Details;
                Version = project.Version;
                Date = project.Date;
                for (int i = 0; i < rapidTask.Count; i++)
                {
                    _liRapidModules.Add(new TaskModules(rapidTask[i].TaskName, string.Empty));
                    // Only Program modules are kept, each with ".mod" appended, so a module named
                    // MainModule is stored as "MainModule.mod".
                    Module[] modules = rapidTask[i].RobotTask.GetModules();
                    foreach (Module module in modules)
                    {
                        if (module != null)
                        {
                            if (module.ModuleType == ModuleType.ProgramModule)
                            {
                                _liRapidModules[i].ModuleNames.Add(string.Format(CultureInfo.InvariantCulture, "{0}.mod", module.Name));
                            }
                            // Every non-null module is disposed after its type and name have been
                            // read, whether or not it was kept. Reading them after this call would
                            // come too late.
                            module.Dispose();
                        }
                    }
                }
                // The same six domain names are always listed, whatever the controller holds.
                _liSystemParameter.Add("EIO");
                _liSystemParameter.Add("MMC");
                _liSystemParameter.Add("MOC");
                _liSystemParameter.Add("PROC");
                _liSystemParameter.Add("SYS");
                _liSystemParameter.Add("SIO");
                // Marks an object that was built from tasks rather than loaded from a file.
                Valid = false;
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "XmlProjectFile", ex);
                throw;
            }
        }

        /// <summary>
        /// Read, Parse and fill the project description with data from the node
        /// </summary>
        /// <param name="xmlReader"></param>
        private void ReadDescription(XmlReader xmlReader)
        {
            try
            {
                // Attributes that are missing become empty strings instead of null. Title and
                // Details text is trimmed, so " Cell A " is stored as "Cell A".
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        switch (xmlReader.Name)
                        {
                            case "Description":
                                string temp = xmlReader.GetAttribute("Version");
                                Version = temp == null ? string.Empty : temp.Trim();
                                temp = xmlReader.GetAttribute("Date");
                                Date = temp == null ? string.Empty : temp.Trim();
                                break;
                            case "Title":
                                Title = xmlReader.ReadString().Trim();
                                break;
                            case "Details":
                                Details = xmlReader.ReadString().Trim();
                                break;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "ReadDescription", ex);
                throw;
            }
        }

        /// <summary>
        /// Read All Rapid Modules
        /// </summary>
        /// <param name="xmlReader"></param>
        private void ReadTaskModules(XmlReader xmlReader)
        {
            try
            {
                // Each Task element opens a new entry, and the Module elements after it attach to
                // that entry. A Module that comes before any Task is dropped by the Count check,
                // and empty Module text is skipped. Module names are stored untrimmed. For
                // example, <Task Name="T_ROB1" Program="main"><Module>a.mod</Module></Task> gives
                // the entry T_ROB1/main with a.mod.
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        switch (xmlReader.Name)
                        {
                            case "Task":
                                if (_liRapidModules != null)
                                {
                                    // GetAttribute returns null for an attribute that is absent;
                                    // the TaskModules constructor turns that null into an empty
                                    // string.
                                    _liRapidModules.Add(new TaskModules(xmlReader.GetAttribute("Name"), xmlReader.GetAttribute("Program")));
                                }
                                break;
                            case "Module":
                                string module = xmlReader.ReadString();
                                if (!string.IsNullOrEmpty(module))
                                {
                                    if (_liRapidModules != null && _liRapidModules.Count > 0)
                                    {
                                        _liRapidModules[_liRapidModules.Count -1].ModuleNames.Add(module);
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "ReadTaskModules", ex);
                throw;
            }
        }

        /// <summary>
        /// Collects the text of each Param element. A name containing a dot loses its directory and
        /// extension, so "EIO.cfg" becomes "EIO". The second emptiness check is there because
        /// stripping can leave nothing, as ".cfg" does.
        /// </summary>
        private void ReadSystemParameter(XmlReader xmlReader)
        {
            try
            {
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Param")
                    {
                            string systemParamName = xmlReader.ReadString();
                            if (!string.IsNullOrEmpty(systemParamName))
                            {
                                if(systemParamName.IndexOf('.') > -1)
                                {
                                    systemParamName = Path.GetFileNameWithoutExtension(systemParamName);
                                }
                                if (!string.IsNullOrEmpty(systemParamName))
                                {
                                    _liSystemParameter.Add(systemParamName.Trim());
                                }
                            }
                    }
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "ReadTaskModules", ex);
                throw;
            }
        }

        /// <summary>
        /// Appends the trimmed text of every Image element. Unlike Param and Module, empty values
        /// are kept.
        /// </summary>
        private void ReadImages(XmlReader xmlReader)
        {
            try
            {
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Image")
                    {
                        _liImages.Add(xmlReader.ReadString().Trim());
                    }
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "ReadImages", ex);
                throw;
            }
        }

        /// <summary>
        /// Task modules as provided by the .symeria.xml file
        /// </summary>
        public Collection<TaskModules> RapidModules
        {
            // Returns the live collection rather than a copy, so changes a caller makes appear in
            // what SaveToFile writes.
            get
            {
                return _liRapidModules;
            }
        }
        /// <summary>
        /// System parameter names as provided by the .symeria.xml file
        /// </summary>
        public Collection<string> SystemParameter
        {
            get
            {
                return _liSystemParameter;
            }
        }

        /// <summary>
        /// Is Valid .symeria.xml file
        /// </summary>
        public bool Valid
        {
            get
            {
                return _valid;
            }
            set
            {
                _valid = value;
            }
        }

        #region IDisposable Implemented
        public object Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                _tag = value;
            }
        }

        /// <summary>
        /// Dispose the Xml Project Object
        /// </summary>
        public void Dispose()
        {
            // Runs the shared cleanup.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Release the collections held by the Xml Project Object
        /// </summary>
        /// <param name="disposing"></param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected virtual void Dispose(bool disposing)
        {
            try
            {
                // Each task's module list is cleared and its slot nulled before the outer list is
                // cleared. Afterwards all three collections are null: lookups then return empty
                // strings, and SaveToFile throws when it reaches the task count. Exceptions raised
                // here go to HandleException instead of being rethrown.
                if (_liRapidModules != null)
                {
                    for (int i = 0; i < _liRapidModules.Count; i++)
                    {
                        _liRapidModules[i].ModuleNames.Clear();
                        _liRapidModules[i] = null;
                    }
                    _liRapidModules.Clear();
                }
                _liRapidModules = null;
                if (_liSystemParameter != null)
                {
                    _liSystemParameter.Clear();
                }
                _liSystemParameter = null;
                if (_liImages != null)
                {
                    _liImages.Clear();
                }
                _liImages = null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "Dispose", ex);
            }
        }
        #endregion

        /// <summary>
        /// Retrieve the Program Name for the given task name
        /// </summary>
        /// <param name="taskName"></param>
        /// <returns></returns>
        public string ProgramName(string taskName)
        {
            // The search is linear and compares task names exactly, so case matters. The first
            // match wins. The result is empty when no task matches or after Dispose.
            try
            {
                if (_liRapidModules != null)
                {
                    for (int i = 0; i < _liRapidModules.Count; i++)
                    {
                        if (_liRapidModules[i].TaskName == taskName)
                        {
                            return _liRapidModules[i].ProgramName;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "ProgramName", ex);
                throw;
            }
            return string.Empty;
        }

        /// <summary>
        /// Finds the first task whose name matches exactly. It then compares moduleName, ignoring
        /// case, against each stored name with its extension removed. For example, "mainmodule"
        /// matches "MainModule.mod" in task T_ROB1 and gives "RAPID/T_ROB1/MainModule.mod".
        /// </summary>
        public string GetProjectModulePath(string taskName, string moduleName)
        {
            try
            {
                if (_liRapidModules != null)
                {
                    for (int i = 0; i < _liRapidModules.Count; i++)
                    {
                        if (_liRapidModules[i].TaskName == taskName)
                        {
                            for (int j = 0; j < _liRapidModules[i].ModuleNames.Count; j++)
                            {
                                if(moduleName.Equals(Path.GetFileNameWithoutExtension(_liRapidModules[i].ModuleNames[j]), StringComparison.OrdinalIgnoreCase))
                                {
                                    return string.Format(CultureInfo.InvariantCulture, "RAPID/{0}/{1}", taskName, _liRapidModules[i].ModuleNames[j]);
                                }
                            }
                            // Returns as soon as the first matching task has no matching module,
                            // so any later task with the same name is never searched. moduleName
                            // must not be null once a matching task has modules.
                            return string.Empty;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "GetProjectModulePath", ex);
                throw;
            }
            return string.Empty;
        }
        /// <summary>
        /// Write given project information to the file
        /// </summary>
        /// <param name="fileName"></param>
        public void SaveToFile(string fileName)
        {
            try
            {
                // Creates or overwrites the file in UTF-16 encoding. The element names and nesting
                // below match what the file-reading constructor parses, so a saved file reloads
                // with the same values. The only exceptions are that Module names get no trimming
                // and Param names lose any extension.
                using (XmlTextWriter xmlWriter = new XmlTextWriter(fileName, Encoding.Unicode))
                {
                    xmlWriter.Formatting = Formatting.Indented;
                    xmlWriter.WriteStartDocument();
                    xmlWriter.WriteComment("SYMERIA project file V1.0");
                    xmlWriter.WriteStartElement("Project");
                    xmlWriter.WriteStartElement("Description");
                    xmlWriter.WriteAttributeString("Version", Version);
                    xmlWriter.WriteAttributeString("Date", Date);
                    xmlWriter.WriteStartElement("Title");
                    xmlWriter.WriteValue(Title);
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteStartElement("Details");
                    xmlWriter.WriteValue(Details);
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();


                    xmlWriter.WriteStartElement("Rapid");
                    // The loops below need non-null collections, so this method must run before
                    // Dispose.
                    for (int i = 0; i < _liRapidModules.Count; i++)
                    {
                        // Write Module Names for every Task
                        xmlWriter.WriteStartElement("Task");
                        xmlWriter.WriteAttributeString("Name", _liRapidModules[i].TaskName);
                        xmlWriter.WriteAttributeString("Program", _liRapidModules[i].ProgramName);
                        for (int j = 0; j < _liRapidModules[i].ModuleNames.Count; j++)
                        {
                            xmlWriter.WriteStartElement("Module");
                            xmlWriter.WriteValue(_liRapidModules[i].ModuleNames[j]);
                            xmlWriter.WriteEndElement();
                        }
                        xmlWriter.WriteEndElement();
                    }
                    xmlWriter.WriteEndElement();


                    xmlWriter.WriteStartElement("Syspar");
                    for (int i = 0; i < _liSystemParameter.Count; i++)
                    {
                        xmlWriter.WriteStartElement("Param");
                        xmlWriter.WriteValue(_liSystemParameter[i]);
                        xmlWriter.WriteEndElement();
                    }
                    xmlWriter.WriteEndElement();


                    xmlWriter.WriteStartElement("Images");
                    for (int i = 0; i < _liImages.Count; i++)
                    {
                        xmlWriter.WriteStartElement("Image");
                        xmlWriter.WriteValue(_liImages[i]);
                        xmlWriter.WriteEndElement();
                    }
                    xmlWriter.WriteEndElement();


                    xmlWriter.WriteStartElement("PackandGo");
                    // A null reference is written as an empty element.
                    xmlWriter.WriteValue(string.IsNullOrEmpty(PackAndGo) ? string.Empty : PackAndGo);
                    xmlWriter.WriteEndElement();


                    xmlWriter.WriteEndElement();
                    // The using block would also close the writer, so disposing it after this
                    // explicit Close is harmless.
                    xmlWriter.Flush();
                    xmlWriter.Close();
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "SaveToFile", ex);
                throw;
            }
        }

        /// <summary>
        /// Is given ProjectInfo the same as the Project Info in the Project Xml
        /// </summary>
        /// <param name="pinfo"></param>
        /// <returns></returns>
        public bool IsProjectInfoEqual(ProjectInfo pinfo)
        {
            // Compares the four fields ordinally and with case sensitivity, returning false at the
            // first difference. Values loaded from a file were trimmed, so a ProjectInfo whose
            // Title is "Cell A " compares unequal to a file holding "Cell A".
            if (pinfo.Title != Title)
            {
                return false;
            }
            if (pinfo.Details != Details)
            {
                return false;
            }
            if (pinfo.Version != Version)
            {
                return false;
            }
            if (pinfo.Date != Date)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// One task's program name and module file names. The constructor turns null or empty names
        /// into empty strings and trims the rest, so both names are non-null when it finishes.
        /// ModuleNames always starts as an empty list.
        /// </summary>
        internal class TaskModules
        {
            public Collection<string> ModuleNames;
            public string TaskName;
            public string ProgramName;
            public TaskModules(string taskName, string programName)
            {
                TaskName = string.IsNullOrEmpty(taskName) ? string.Empty : taskName.Trim();
                ProgramName = string.IsNullOrEmpty(programName) ? string.Empty : programName.Trim();
                ModuleNames = new Collection<string>();
            }
        }
    }
}
