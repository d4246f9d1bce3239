/*
 * Stand-in for the pendant framework's device file system (DRAVEVIO.Robotics.Dcl.FileSystem):
 * copies, creates, checks and removes files and folders. The paths it gets are folders of the
 * (simulated) controller, which are real folders: a "ctrl:" prefix is dropped, and a controller
 * prefix such as "HOME:" is replaced by the folder the controller gives for it.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

using DRAVEVIO.Robotics.Controllers;

namespace DRAVEVIO.Robotics.Dcl
{
    /// <summary>
    /// File and folder operations on the controller's folders.
    /// </summary>
    public class FileSystem : IDisposable
    {
        /// <summary>
        /// Copies the folder with everything in it; existing files are overwritten.
        /// </summary>
        public void CopyDirectory(string sourcePath, string destPath)
        {
            string source = Local(sourcePath);
            string dest = Local(destPath);
            Directory.CreateDirectory(dest);
            foreach (string file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(dest, Path.GetFileName(file)), true);
            }
            foreach (string dir in Directory.GetDirectories(source))
            {
                CopyDirectory(dir, Path.Combine(dest, Path.GetFileName(dir)));
            }
        }

        /// <summary>
        /// Copies the file; an existing target is overwritten.
        /// </summary>
        public void CopyFile(string sourcePath, string destPath)
        {
            File.Copy(Local(sourcePath), Local(destPath), true);
        }

        /// <summary>
        /// Removes the folder with everything in it.
        /// </summary>
        public void RemoveDirectory(string path)
        {
            Directory.Delete(Local(path), true);
        }

        /// <summary>
        /// Whether the folder exists.
        /// </summary>
        public bool DirectoryExists(string path)
        {
            return Directory.Exists(Local(path));
        }

        /// <summary>
        /// Creates the folder (and missing parents).
        /// </summary>
        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(Local(path));
        }

        /// <summary>
        /// Nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        private static string Local(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            if (path.StartsWith("ctrl:", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring(5);
            }
            Match prefix = Regex.Match(path, @"^([A-Za-z]{2,}):/?(.*)$");
            if (prefix.Success)
            {
                using (Controller controller = new Controller())
                using (Controllers.FileSystemDomain.FileSystem files = controller.FileSystem)
                {
                    path = files.GetEnvironmentVariableValue(prefix.Groups[1].Value) + "/" + prefix.Groups[2].Value;
                }
            }
            string trimmed = path.TrimEnd('/', '\\');
            return trimmed.Length == 0 ? path : trimmed;
        }
    }
}
