// Stand-in for the controller API's file system: the simulated controller's files are real
// folders inside the system folder (HOME, SYSTEM, TEMP, ...); remote paths are controller paths,
// local paths are the client's, relative names resolve against RemoteDirectory / LocalDirectory.

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace DRAVEVIO.Robotics.Controllers.FileSystemDomain
{
    /// <summary>A file or folder found on the controller.</summary>
    public abstract class ControllerFileSystemInfo
    {
        internal ControllerFileSystemInfo(string path)
        {
            Name = Path.GetFileName(path);
        }

        /// <summary>File or folder name without its folder.</summary>
        public string Name { get; private set; }
    }

    /// <summary>A file on the controller.</summary>
    public class ControllerFileInfo : ControllerFileSystemInfo
    {
        internal ControllerFileInfo(string path)
            : base(path)
        {
        }
    }

    /// <summary>A folder on the controller.</summary>
    public class ControllerDirectoryInfo : ControllerFileSystemInfo
    {
        internal ControllerDirectoryInfo(string path)
            : base(path)
        {
        }
    }

    /// <summary>A storage device of the controller.</summary>
    public class StorageDevice
    {
        internal StorageDevice(string name)
        {
            Name = name;
        }

        /// <summary>Device name (its root path).</summary>
        public string Name { get; private set; }
    }

    /// <summary>The storage devices of the controller.</summary>
    public class StorageDeviceCollection : Collection<StorageDevice>
    {
    }

    /// <summary>The controller file system.</summary>
    public class FileSystem : IDisposable
    {
        private readonly SimState _state;
        private string _remote;
        private string _local;

        internal FileSystem(SimState state)
        {
            _state = state;
            _remote = state.EnvironmentFolder("HOME");
            _local = state.ResolvePath("LOCAL", null);
        }

        /// <summary>Controller folder relative remote names resolve against (default HOME).</summary>
        public string RemoteDirectory
        {
            get { return _remote; }
            set { _remote = value; }
        }

        /// <summary>Client folder relative local names resolve against (default LOCAL in the system folder, created on demand).</summary>
        public string LocalDirectory
        {
            get
            {
                Directory.CreateDirectory(_local);
                return _local;
            }
            set { _local = value; }
        }

        /// <summary>The storage devices: the system folder.</summary>
        public StorageDeviceCollection StorageDevices
        {
            get
            {
                StorageDeviceCollection devices = new StorageDeviceCollection();
                devices.Add(new StorageDevice(_state.Folder));
                return devices;
            }
        }

        private string Remote(string path)
        {
            return _state.ResolvePath(path, _state.ResolvePath(_remote, null));
        }

        private string Local(string path)
        {
            return _state.ResolvePath(path, LocalDirectory);
        }

        /// <summary>Value of a controller environment variable (HOME, SYSTEM, TEMP, RELEASE, INTERNAL): a folder path.</summary>
        public string GetEnvironmentVariableValue(string name)
        {
            string folder = _state.EnvironmentFolder(name);
            if (folder == null)
            {
                throw new GeneralException("No environment variable " + name);
            }
            return folder.Replace('\\', '/');
        }

        /// <summary>Creates a folder (and its parents).</summary>
        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(Remote(path));
        }

        /// <summary>Removes a folder with its content.</summary>
        public void RemoveDirectory(string path)
        {
            string dir = Remote(path);
            if (!Directory.Exists(dir))
            {
                throw new GeneralException("No folder " + path);
            }
            Directory.Delete(dir, true);
        }

        /// <summary>Removes a file.</summary>
        public void RemoveFile(string path)
        {
            string file = Remote(path);
            if (!File.Exists(file))
            {
                throw new GeneralException("No file " + path);
            }
            File.Delete(file);
        }

        /// <summary>True when the file or folder exists.</summary>
        public bool Exists(string path)
        {
            string p = Remote(path);
            return File.Exists(p) || Directory.Exists(p);
        }

        /// <summary>Copies a controller file to the client.</summary>
        public void GetFile(string remoteFile, string localFile)
        {
            Copy(Remote(remoteFile), Local(localFile), remoteFile);
        }

        /// <summary>Copies a client file to the controller.</summary>
        public void PutFile(string localFile, string remoteFile)
        {
            Copy(Local(localFile), Remote(remoteFile), localFile);
        }

        private static void Copy(string source, string target, string name)
        {
            if (!File.Exists(source))
            {
                throw new GeneralException("No file " + name);
            }
            File.Copy(source, target, true);
        }

        /// <summary>Files and folders of a folder; the last part of the path may be a pattern such as <c>*</c> or <c>*.mod</c>.</summary>
        public ControllerFileSystemInfo[] GetFilesAndDirectories(string path)
        {
            string dir = Remote(path);
            string pattern = "*";
            string last = Path.GetFileName(dir);
            if (last.IndexOfAny(new[] { '*', '?' }) >= 0)
            {
                pattern = last;
                dir = Path.GetDirectoryName(dir);
            }
            if (!Directory.Exists(dir))
            {
                throw new GeneralException("No folder " + path);
            }
            List<ControllerFileSystemInfo> list = new List<ControllerFileSystemInfo>();
            string[] dirs = Directory.GetDirectories(dir, pattern);
            string[] files = Directory.GetFiles(dir, pattern);
            Array.Sort(dirs, StringComparer.OrdinalIgnoreCase);
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            Array.ForEach(dirs, d => list.Add(new ControllerDirectoryInfo(d)));
            Array.ForEach(files, f => list.Add(new ControllerFileInfo(f)));
            return list.ToArray();
        }

        /// <summary>Nothing to release: the connection keeps this object.</summary>
        public void Dispose()
        {
        }
    }
}
