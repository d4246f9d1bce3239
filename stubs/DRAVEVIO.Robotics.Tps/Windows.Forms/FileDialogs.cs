/*
 * Stand-in for the pendant framework's file and folder dialogs, as TpsForms over real directories.
 * The dialog lists the folders (and, for the open-file dialog, the files matching the filter) of
 * its current folder; a tap on a folder opens it, a tap on a file chooses it, "Up" goes to the
 * parent. OK closes with DialogResult.OK and the chosen FileName or SelectedPath, Cancel with
 * DialogResult.Cancel; both raise Closed. Hidden entries (names starting with a dot) are not
 * listed. Paths are written with forward slashes; a "ctrl:" prefix is ignored for the lookup.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using WF = System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// Common part of the file and folder dialogs: title, current folder, list and menu.
    /// </summary>
    public abstract class GTPUFileDialogBase : TpsForm
    {
        private readonly TpsLabel _lblFolder = new TpsLabel();
        private readonly ListView _lsvEntries = new ListView();
        private readonly MenuItem _mnuUp = new MenuItem { Text = "Up" };
        private readonly MenuItem _mnuOK = new MenuItem { Text = "OK", DockToRight = true };
        private readonly MenuItem _mnuCancel = new MenuItem { Text = "Cancel", DockToRight = true };
        private string _folder = string.Empty;

        /// <summary>
        /// Builds the list and the menu.
        /// </summary>
        protected GTPUFileDialogBase()
        {
            _lblFolder.Font = TpsFont.Font10b;
            _lblFolder.Location = new Point(6, 4);
            _lblFolder.Size = new Size(628, 22);
            _lsvEntries.Location = new Point(6, 30);
            _lsvEntries.Size = new Size(628, 300);
            _lsvEntries.Font = TpsFont.Font12;
            _lsvEntries.View = WF.View.List;
            _lsvEntries.BorderStyle = WF.BorderStyle.FixedSingle;
            _lsvEntries.ShowNumberOfItems = true;
            _lsvEntries.ItemActivate += EntryActivate;
            Controls.Add(_lblFolder);
            Controls.Add(_lsvEntries);
            _mnuUp.Click += delegate { Browse(ParentOf(_folder)); };
            _mnuOK.Click += delegate { Finish(WF.DialogResult.OK); };
            _mnuCancel.Click += delegate { Finish(WF.DialogResult.Cancel); };
            MainMenu.MenuItems.Add(_mnuUp);
            MainMenu.MenuItems.Add(_mnuOK);
            MainMenu.MenuItems.Add(_mnuCancel);
        }

        /// <summary>The dialog's title.</summary>
        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        /// <summary>Kept for the callers; every folder is listed.</summary>
        public bool ShowHiddenDevices { get; set; }

        /// <summary>The folder listed now.</summary>
        public string CurrentFolder
        {
            get { return _folder; }
        }

        /// <summary>The rows of the list: folders first (text ending in "/"), then files.</summary>
        public ListView Entries
        {
            get { return _lsvEntries; }
        }

        /// <summary>
        /// Lists the given folder (the user's documents when it is empty or missing).
        /// </summary>
        public void Browse(string folder)
        {
            string local = LocalPath(folder);
            if (string.IsNullOrEmpty(local) || !Directory.Exists(local))
            {
                folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                local = folder;
            }
            _folder = folder.Replace('\\', '/').TrimEnd('/');
            if (_folder.Length == 0)
            {
                _folder = "/";
            }
            _lblFolder.Title = _folder;
            _lsvEntries.Items.Clear();
            List<string> folders = new List<string>(Directory.GetDirectories(local));
            folders.Sort(StringComparer.OrdinalIgnoreCase);
            foreach (string dir in folders)
            {
                Add(Path.GetFileName(dir) + "/", true);
            }
            foreach (string file in ListFiles(local))
            {
                Add(Path.GetFileName(file), false);
            }
            _lsvEntries.TopItemIndex = 0;
            Browsed();
        }

        private void Add(string name, bool isFolder)
        {
            if (!name.StartsWith(".", StringComparison.Ordinal))
            {
                _lsvEntries.Items.Add(new Entry(name, isFolder));
            }
        }

        /// <summary>
        /// Closes the dialog with the result.
        /// </summary>
        public void Finish(WF.DialogResult result)
        {
            DialogResult = result;
            CloseMe();
        }

        /// <summary>The files of the folder to list; none for a folder dialog.</summary>
        internal virtual IEnumerable<string> ListFiles(string folder)
        {
            return new string[0];
        }

        /// <summary>Called after a folder has been listed.</summary>
        internal virtual void Browsed()
        {
        }

        /// <summary>Called when a file row is tapped.</summary>
        internal virtual void FileChosen(string path)
        {
        }

        /// <summary>Joins the current folder and a name.</summary>
        private string Combine(string name)
        {
            return _folder.EndsWith("/", StringComparison.Ordinal) ? _folder + name : _folder + "/" + name;
        }

        /// <summary>The path in the file system: without a "ctrl:" prefix.</summary>
        internal static string LocalPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            return path.StartsWith("ctrl:", StringComparison.OrdinalIgnoreCase) ? path.Substring(5) : path;
        }

        private static string ParentOf(string folder)
        {
            string parent = Path.GetDirectoryName(LocalPath(folder));
            return string.IsNullOrEmpty(parent) ? folder : parent;
        }

        private void EntryActivate(object sender, EventArgs e)
        {
            Entry entry = _lsvEntries.SelectedItem as Entry;
            if (entry == null)
            {
                return;
            }
            if (entry.IsFolder)
            {
                Browse(Combine(entry.Text.TrimEnd('/')));
            }
            else
            {
                FileChosen(Combine(entry.Text));
            }
        }

        /// <summary>
        /// A row: a folder or a file.
        /// </summary>
        private sealed class Entry : ListViewItem
        {
            public Entry(string text, bool isFolder)
                : base(text)
            {
                IsFolder = isFolder;
            }

            public bool IsFolder { get; private set; }
        }
    }

    /// <summary>
    /// Chooses a file.
    /// </summary>
    public class GTPUOpenFileDialog : GTPUFileDialogBase
    {
        private string _fileName = string.Empty;

        /// <summary>The chosen file (full path).</summary>
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value ?? string.Empty; }
        }

        /// <summary>The folder listed first.</summary>
        public string InitialDirectory { get; set; }

        /// <summary>Kept for the callers; the chosen name is used as it is.</summary>
        public bool AddExtension { get; set; }

        /// <summary>Kept for the callers; the chosen name is used as it is.</summary>
        public string DefaultExt { get; set; }

        /// <summary>Filter in the form "description|*.ext;*.ext2|description2|pattern2".</summary>
        public string Filter { get; set; }

        /// <summary>Which pattern of Filter is used, counted from 1.</summary>
        public int FilterIndex { get; set; }

        /// <summary>
        /// Lists the initial folder (or the folder of FileName) before the dialog is shown.
        /// </summary>
        internal override void Showing()
        {
            Browse(string.IsNullOrEmpty(_fileName) ? InitialDirectory : Path.GetDirectoryName(LocalPath(_fileName)));
        }

        internal override IEnumerable<string> ListFiles(string folder)
        {
            List<string> files = new List<string>();
            foreach (string pattern in Patterns())
            {
                foreach (string file in Directory.GetFiles(folder, pattern))
                {
                    if (!files.Contains(file))
                    {
                        files.Add(file);
                    }
                }
            }
            files.Sort(StringComparer.OrdinalIgnoreCase);
            return files;
        }

        internal override void FileChosen(string path)
        {
            _fileName = path;
        }

        private IEnumerable<string> Patterns()
        {
            string[] parts = (Filter ?? string.Empty).Split('|');
            int index = Math.Max(1, FilterIndex) * 2 - 1;
            if (index >= parts.Length)
            {
                return new[] { "*" };
            }
            return parts[index].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }

    /// <summary>
    /// Chooses a folder.
    /// </summary>
    public class GTPUFolderBrowserDialog : GTPUFileDialogBase
    {
        private string _selectedPath = string.Empty;

        /// <summary>The chosen folder: the folder listed when OK is pressed.</summary>
        public string SelectedPath
        {
            get { return _selectedPath; }
            set { _selectedPath = value ?? string.Empty; }
        }

        /// <summary>
        /// Lists SelectedPath before the dialog is shown.
        /// </summary>
        internal override void Showing()
        {
            Browse(_selectedPath);
        }

        internal override void Browsed()
        {
            _selectedPath = CurrentFolder;
        }
    }
}
