/*
 * Stand-in for the pendant framework's resource manager (DRAVEVIO.Robotics.Tps.Resources): with a
 * base name and an assembly it answers GetString, GetObject and GetImage from that assembly's
 * resources; the parameterless one answers GetImage from image files in the program's folder and
 * the simulated controller's SYSTEM folder (where GRM.GetImage copies controller images). Names
 * are matched ignoring case when IgnoreCase is set. Also TpsIcon (DRAVEVIO.Robotics.Tps.Drawing).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;

using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;

namespace DRAVEVIO.Robotics.Tps.Resources
{
    /// <summary>
    /// Looks up texts and images.
    /// </summary>
    public class TpsResourceManager
    {
        private readonly ResourceManager _resources;
        private bool _ignoreCase;

        /// <summary>
        /// Creates a manager for image files.
        /// </summary>
        public TpsResourceManager()
        {
        }

        /// <summary>
        /// Creates a manager for the resource set baseName of the assembly.
        /// </summary>
        public TpsResourceManager(string baseName, Assembly assembly)
        {
            _resources = new ResourceManager(baseName, assembly);
        }

        /// <summary>Whether names are matched ignoring case.</summary>
        public bool IgnoreCase
        {
            get { return _resources != null ? _resources.IgnoreCase : _ignoreCase; }
            set
            {
                _ignoreCase = value;
                if (_resources != null)
                {
                    _resources.IgnoreCase = value;
                }
            }
        }

        /// <summary>
        /// The text of the name; the name itself when there is none.
        /// </summary>
        public string GetString(string name)
        {
            string text = _resources == null ? null : _resources.GetString(name);
            return text ?? name;
        }

        /// <summary>
        /// The resource of the name, or null.
        /// </summary>
        public object GetObject(string name)
        {
            return _resources == null ? null : _resources.GetObject(name);
        }

        /// <summary>
        /// The image of the name: a resource, or for the file manager an image file of that name;
        /// null when there is none.
        /// </summary>
        public Image GetImage(string name)
        {
            if (_resources != null)
            {
                return GetObject(name) as Image;
            }
            foreach (string folder in ImageFolders())
            {
                string file = Find(folder, name);
                if (file != null)
                {
                    using (MemoryStream stream = new MemoryStream(File.ReadAllBytes(file)))
                    using (Image image = Image.FromStream(stream))
                    {
                        return new Bitmap(image);
                    }
                }
            }
            return null;
        }

        private string Find(string folder, string name)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return null;
            }
            string path = Path.Combine(folder, name);
            if (File.Exists(path) || !_ignoreCase)
            {
                return File.Exists(path) ? path : null;
            }
            foreach (string file in Directory.GetFiles(folder))
            {
                if (string.Equals(Path.GetFileName(file), name, StringComparison.OrdinalIgnoreCase))
                {
                    return file;
                }
            }
            return null;
        }

        private static IEnumerable<string> ImageFolders()
        {
            yield return AppDomain.CurrentDomain.BaseDirectory;
            yield return ControllerSystemFolder();
        }

        private static string ControllerSystemFolder()
        {
            try
            {
                using (Controller controller = new Controller())
                using (FileSystem files = controller.FileSystem)
                {
                    return files.GetEnvironmentVariableValue("SYSTEM");
                }
            }
            catch (GeneralException)
            {
                return null;
            }
        }
    }
}

namespace DRAVEVIO.Robotics.Tps.Drawing
{
    /// <summary>
    /// The pendant's message icons.
    /// </summary>
    public static class TpsIcon
    {
        /// <summary>The error icon.</summary>
        public static Icon Error
        {
            get { return SystemIcons.Error; }
        }

        /// <summary>The warning icon.</summary>
        public static Icon Warning
        {
            get { return SystemIcons.Warning; }
        }

        /// <summary>The information icon.</summary>
        public static Icon Info
        {
            get { return SystemIcons.Information; }
        }
    }
}
