/*
 * Stand-in for the pendant framework's menu: MenuItem (not a control; a Click event and its own
 * sub-items) and the command bar that shows a TpsForm's MainMenu items as buttons along the bottom
 * of the form. A button click raises the item's Click, or opens the item's sub-items as a pop-up;
 * the buttons follow the items' Text, Image, Enabled and Width; items that dock to the right sit,
 * in their order, at the right end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using WF = System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// One command of a menu; its sub-items open as a pop-up.
    /// </summary>
    public class MenuItem : IDisposable
    {
        private string _text = string.Empty;
        private Image _image;
        private bool _enabled = true;
        private bool _pressed;
        private bool _checked;
        private int _width = 128;
        private bool _dockToRight;

        /// <summary>Raised when the item is clicked.</summary>
        public event EventHandler Click;

        /// <summary>Raised (bubbling up to the parent) when the item or its sub-items change.</summary>
        internal event EventHandler Changed;

        /// <summary>
        /// Creates an empty item.
        /// </summary>
        public MenuItem()
        {
            MenuItems = new MenuItemCollection(this);
            Index = -1;
        }

        /// <summary>The item's sub-items.</summary>
        public MenuItemCollection MenuItems { get; private set; }

        /// <summary>The menu this item belongs to, or null.</summary>
        internal MenuItem Parent { get; set; }

        /// <summary>The item's text.</summary>
        public string Text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; OnChanged(); }
        }

        /// <summary>The item's image.</summary>
        public Image Image
        {
            get { return _image; }
            set { _image = value; OnChanged(); }
        }

        /// <summary>The image shown while the item is pressed; null for the normal image.</summary>
        public Image ImageSelected { get; set; }

        /// <summary>Whether the item can be clicked.</summary>
        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; OnChanged(); }
        }

        /// <summary>Whether the item shows as pressed.</summary>
        public bool Pressed
        {
            get { return _pressed; }
            set { _pressed = value; OnChanged(); }
        }

        /// <summary>Whether a click toggles Pressed.</summary>
        public bool Toggle { get; set; }

        /// <summary>Whether the item shows a check mark in a pop-up.</summary>
        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; OnChanged(); }
        }

        /// <summary>Width of the item's button in the command bar.</summary>
        public int Width
        {
            get { return _width; }
            set { _width = value; OnChanged(); }
        }

        /// <summary>Whether the item's button sits at the right end of the command bar.</summary>
        public bool DockToRight
        {
            get { return _dockToRight; }
            set { _dockToRight = value; OnChanged(); }
        }

        /// <summary>The position the designer gave the item.</summary>
        public int Index { get; set; }

        /// <summary>
        /// Clicks the item: toggles it when it is a toggle item and raises Click. Nothing happens
        /// while it is disabled.
        /// </summary>
        public void PerformClick()
        {
            if (!_enabled)
            {
                return;
            }
            if (Toggle)
            {
                Pressed = !_pressed;
            }
            EventHandler handler = Click;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Takes the item out of its menu.
        /// </summary>
        public void Dispose()
        {
            if (Parent != null)
            {
                Parent.MenuItems.Remove(this);
            }
            GC.SuppressFinalize(this);
        }

        internal void OnChanged()
        {
            EventHandler handler = Changed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            if (Parent != null)
            {
                Parent.OnChanged();
            }
        }
    }

    /// <summary>
    /// The sub-items of a menu item.
    /// </summary>
    public class MenuItemCollection : Collection<MenuItem>
    {
        private readonly MenuItem _owner;

        internal MenuItemCollection(MenuItem owner)
        {
            _owner = owner;
        }

        /// <summary>Adds the item and tells the menu.</summary>
        protected override void InsertItem(int index, MenuItem item)
        {
            base.InsertItem(index, item);
            item.Parent = _owner;
            _owner.OnChanged();
        }

        /// <summary>Removes the item and tells the menu.</summary>
        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
            _owner.OnChanged();
        }

        /// <summary>Replaces the item and tells the menu.</summary>
        protected override void SetItem(int index, MenuItem item)
        {
            this[index].Parent = null;
            base.SetItem(index, item);
            item.Parent = _owner;
            _owner.OnChanged();
        }

        /// <summary>Removes all items and tells the menu.</summary>
        protected override void ClearItems()
        {
            foreach (MenuItem item in this)
            {
                item.Parent = null;
            }
            base.ClearItems();
            _owner.OnChanged();
        }
    }

    /// <summary>
    /// The command bar along the bottom of a TpsForm: one button per item of the main menu.
    /// </summary>
    internal sealed class MenuBar : WF.Control
    {
        /// <summary>Height of the command bar.</summary>
        internal const int BarHeight = 44;

        private readonly MenuItem _menu;
        private readonly Dictionary<MenuItem, WF.Button> _buttons = new Dictionary<MenuItem, WF.Button>();

        public MenuBar(MenuItem menu)
        {
            _menu = menu;
            Dock = WF.DockStyle.Bottom;
            Height = BarHeight;
            BackColor = Color.FromArgb(214, 219, 226);
            Visible = false;
            _menu.Changed += delegate { if (IsHandleCreated && InvokeRequired) { BeginInvoke(new Action(Sync)); } else { Sync(); } };
        }

        /// <summary>
        /// Brings the buttons in line with the menu's items.
        /// </summary>
        private void Sync()
        {
            if (IsDisposed)
            {
                return;
            }
            foreach (MenuItem gone in new List<MenuItem>(_buttons.Keys))
            {
                if (!_menu.MenuItems.Contains(gone))
                {
                    _buttons[gone].Dispose();
                    _buttons.Remove(gone);
                }
            }
            int left = 0;
            int right = Width;
            foreach (MenuItem item in _menu.MenuItems)
            {
                if (item.DockToRight)
                {
                    right -= Math.Max(item.Width, 40);
                }
            }
            foreach (MenuItem item in _menu.MenuItems)
            {
                WF.Button button;
                if (!_buttons.TryGetValue(item, out button))
                {
                    button = new WF.Button { FlatStyle = WF.FlatStyle.Flat, Font = TpsFont.Font10b, TextImageRelation = WF.TextImageRelation.ImageBeforeText };
                    button.FlatAppearance.BorderColor = Color.Gray;
                    MenuItem clicked = item;
                    button.Click += delegate { ButtonClick(clicked); };
                    _buttons.Add(item, button);
                    Controls.Add(button);
                }
                button.Text = item.Text;
                button.Image = item.Pressed && item.ImageSelected != null ? item.ImageSelected : item.Image;
                button.Enabled = item.Enabled;
                button.BackColor = item.Pressed ? Color.FromArgb(170, 190, 220) : Color.FromArgb(236, 239, 243);
                int width = Math.Max(item.Width, 40);
                if (item.DockToRight)
                {
                    button.Bounds = new Rectangle(right, 1, width - 1, Height - 2);
                    right += width;
                }
                else
                {
                    button.Bounds = new Rectangle(left, 1, width - 1, Height - 2);
                    left += width;
                }
            }
            Visible = _menu.MenuItems.Count > 0;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Sync();
        }

        /// <summary>
        /// Raises the item's Click, or opens its sub-items above the button.
        /// </summary>
        private void ButtonClick(MenuItem item)
        {
            if (item.MenuItems.Count == 0)
            {
                item.PerformClick();
                return;
            }
            WF.ContextMenuStrip popup = new WF.ContextMenuStrip { Font = TpsFont.Font12 };
            AddItems(popup.Items, item.MenuItems);
            popup.Closed += delegate { popup.BeginInvoke(new Action(popup.Dispose)); };
            WF.Control anchor = _buttons[item];
            popup.Show(anchor, new Point(0, -popup.GetPreferredSize(Size.Empty).Height));
        }

        private static void AddItems(WF.ToolStripItemCollection target, MenuItemCollection items)
        {
            foreach (MenuItem sub in items)
            {
                MenuItem clicked = sub;
                WF.ToolStripMenuItem entry = new WF.ToolStripMenuItem(sub.Text, sub.Image) { Enabled = sub.Enabled, Checked = sub.Checked };
                entry.AutoSize = true;
                if (sub.MenuItems.Count > 0)
                {
                    AddItems(entry.DropDownItems, sub.MenuItems);
                }
                else
                {
                    entry.Click += delegate { clicked.PerformClick(); };
                }
                target.Add(entry);
            }
        }
    }
}
