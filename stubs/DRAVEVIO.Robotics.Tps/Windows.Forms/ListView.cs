/*
 * Stand-in for the pendant framework's list: ListView (a drawn UserControl, not the WinForms
 * list), its items, sub-items and column headers. Rows of ItemHeigth are drawn below a 27 pixel
 * header (Details view with a header style other than None), with the item's image from
 * SmallImageList (LargeImageList in LargeIcon view) and one cell per column. When the rows do not
 * fit, page-up and page-down buttons are drawn at the right. A tap selects the row (raising
 * SelectedIndexChanged when the selection changes) and then raises ItemActivate; the selection
 * is made on mouse up, so that a control handling mouse down still sees the previous selection.
 * Scrolling raises ScopeChange.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using WF = System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// A list of rows with columns, drawn in the pendant's style.
    /// </summary>
    public class ListView : WF.UserControl
    {
        /// <summary>Height of the column header row.</summary>
        private const int HeaderHeight = 27;

        private readonly ListViewItemCollection _items;
        private readonly ColumnHeaderCollection _columns;
        private int _selectedIndex = -1;
        private int _topItemIndex;
        private int _itemHeight = 28;
        private WF.View _view = WF.View.Details;
        private WF.ColumnHeaderStyle _headerStyle = WF.ColumnHeaderStyle.Clickable;
        private bool _showSelection = true;
        private bool _scrollable = true;
        private bool _showNumberOfItems;
        private float _itemFontSize;
        private ScrollImageSize _scrollButtonSize;

        /// <summary>Raised when a row is tapped.</summary>
        public event EventHandler ItemActivate;

        /// <summary>Raised when the selected row changes.</summary>
        public event EventHandler SelectedIndexChanged;

        /// <summary>Raised when the list scrolls (TopItemIndex changes).</summary>
        public event EventHandler ScopeChange;

        /// <summary>
        /// Creates an empty list.
        /// </summary>
        public ListView()
        {
            SetStyle(WF.ControlStyles.OptimizedDoubleBuffer | WF.ControlStyles.ResizeRedraw | WF.ControlStyles.AllPaintingInWmPaint, true);
            _items = new ListViewItemCollection(this);
            _columns = new ColumnHeaderCollection(this);
            BackColor = Color.White;
        }

        #region Properties

        /// <summary>The rows.</summary>
        public ListViewItemCollection Items
        {
            get { return _items; }
        }

        /// <summary>The columns (Details view).</summary>
        public ColumnHeaderCollection Columns
        {
            get { return _columns; }
        }

        /// <summary>The selected row, or null.</summary>
        public ListViewItem SelectedItem
        {
            get { return _selectedIndex >= 0 && _selectedIndex < _items.Count ? _items[_selectedIndex] : null; }
        }

        /// <summary>Index of the selected row, -1 for none. Setting it raises SelectedIndexChanged.</summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                int index = value >= 0 && value < _items.Count ? value : -1;
                if (index == _selectedIndex)
                {
                    return;
                }
                _selectedIndex = index;
                Invalidate();
                OnSelectedIndexChanged(EventArgs.Empty);
            }
        }

        /// <summary>The first row shown, or null for an empty list.</summary>
        public ListViewItem TopItem
        {
            get { return _items.Count == 0 ? null : _items[Math.Min(_topItemIndex, _items.Count - 1)]; }
        }

        /// <summary>Index of the first row shown. Setting it scrolls and raises ScopeChange.</summary>
        public int TopItemIndex
        {
            get { return _topItemIndex; }
            set
            {
                int top = Math.Max(0, Math.Min(value, Math.Max(0, _items.Count - VisibleRows)));
                if (top == _topItemIndex)
                {
                    return;
                }
                _topItemIndex = top;
                Invalidate();
                OnScopeChange(EventArgs.Empty);
            }
        }

        /// <summary>Height of a row.</summary>
        public int ItemHeigth
        {
            get { return _itemHeight; }
            set { _itemHeight = Math.Max(1, value); Invalidate(); }
        }

        /// <summary>Images of the rows in LargeIcon view.</summary>
        public WF.ImageList LargeImageList { get; set; }

        /// <summary>Images of the rows in the other views.</summary>
        public WF.ImageList SmallImageList { get; set; }

        /// <summary>How the rows are shown: Details shows the columns.</summary>
        public WF.View View
        {
            get { return _view; }
            set { _view = value; Invalidate(); }
        }

        /// <summary>Whether the column header is shown (not with None).</summary>
        public WF.ColumnHeaderStyle HeaderStyle
        {
            get { return _headerStyle; }
            set { _headerStyle = value; Invalidate(); }
        }

        /// <summary>Order of the rows; Ascending sorts them by text.</summary>
        public SortOrder Sorting { get; set; }

        /// <summary>Kept for the designer code; one row is selected at a time.</summary>
        public bool MultiSelect { get; set; }

        /// <summary>Whether the selected row is highlighted.</summary>
        public bool ShowSelection
        {
            get { return _showSelection; }
            set { _showSelection = value; Invalidate(); }
        }

        /// <summary>Whether the scroll area shows the position in the list.</summary>
        public bool ShowNumberOfItems
        {
            get { return _showNumberOfItems; }
            set { _showNumberOfItems = value; Invalidate(); }
        }

        /// <summary>Kept for the designer code.</summary>
        public bool SelectionEnabledOverScrollbuttons { get; set; }

        /// <summary>Whether scroll buttons are shown when the rows do not fit.</summary>
        public bool Scrollable
        {
            get { return _scrollable; }
            set { _scrollable = value; Invalidate(); }
        }

        /// <summary>Point size of the row font; 0 uses the list's font.</summary>
        public float ListViewItemFont
        {
            get { return _itemFontSize; }
            set { _itemFontSize = value; Invalidate(); }
        }

        /// <summary>Size of the scroll buttons.</summary>
        public ScrollImageSize ScrollButtonSize
        {
            get { return _scrollButtonSize; }
            set { _scrollButtonSize = value; Invalidate(); }
        }

        #endregion

        #region Geometry

        private int HeaderHeightNow
        {
            get { return _view == WF.View.Details && _headerStyle != WF.ColumnHeaderStyle.None ? HeaderHeight : 0; }
        }

        /// <summary>Number of rows that fit.</summary>
        private int VisibleRows
        {
            get { return Math.Max(1, (ClientSize.Height - HeaderHeightNow) / _itemHeight); }
        }

        private int ScrollWidth
        {
            get
            {
                if (!_scrollable || _items.Count <= VisibleRows)
                {
                    return 0;
                }
                switch (_scrollButtonSize)
                {
                    case ScrollImageSize.Height28: return 28;
                    case ScrollImageSize.Medium: return 36;
                    case ScrollImageSize.Large: return 44;
                    case ScrollImageSize.BigImage: return 52;
                    default: return 32;
                }
            }
        }

        /// <summary>
        /// The row's rectangle in the list's client area (above or below it when scrolled out).
        /// </summary>
        internal Rectangle GetItemBounds(ListViewItem item)
        {
            int index = _items.IndexOf(item);
            return index < 0 ? Rectangle.Empty :
                new Rectangle(0, HeaderHeightNow + (index - _topItemIndex) * _itemHeight, ClientSize.Width - ScrollWidth, _itemHeight);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sorts the rows by text when Sorting is Ascending; the selected row stays selected.
        /// </summary>
        public void Sort()
        {
            if (Sorting != SortOrder.Ascending)
            {
                return;
            }
            ListViewItem selected = SelectedItem;
            _items.SortByText();
            _selectedIndex = selected == null ? -1 : _items.IndexOf(selected);
            Invalidate();
        }

        /// <summary>
        /// Scrolls so that the row at the index is shown.
        /// </summary>
        public void EnsureVisible(int index)
        {
            if (index < _topItemIndex)
            {
                TopItemIndex = index;
            }
            else if (index >= _topItemIndex + VisibleRows)
            {
                TopItemIndex = index - VisibleRows + 1;
            }
        }

        /// <summary>Raises ItemActivate.</summary>
        protected virtual void OnItemActivate(EventArgs e)
        {
            EventHandler handler = ItemActivate;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>Raises SelectedIndexChanged.</summary>
        protected virtual void OnSelectedIndexChanged(EventArgs e)
        {
            EventHandler handler = SelectedIndexChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnScopeChange(EventArgs e)
        {
            EventHandler handler = ScopeChange;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Called by the item collection after a row was inserted (+1) or removed (-1) at the
        /// index, or after all rows were removed (index -1): the selection stays on its row, or
        /// is cleared when its row went.
        /// </summary>
        internal void ItemsChanged(int index, int delta)
        {
            if (_selectedIndex >= 0)
            {
                if (index < 0 || (delta < 0 && index == _selectedIndex))
                {
                    _selectedIndex = -1;
                    OnSelectedIndexChanged(EventArgs.Empty);
                }
                else if (index <= _selectedIndex && (delta > 0 || index < _selectedIndex))
                {
                    _selectedIndex += delta;
                }
            }
            int top = Math.Max(0, Math.Min(_topItemIndex, _items.Count - VisibleRows));
            if (top != _topItemIndex)
            {
                _topItemIndex = top;
                OnScopeChange(EventArgs.Empty);
            }
            if (IsHandleCreated && InvokeRequired)
            {
                BeginInvoke(new Action(Invalidate));
            }
            else
            {
                Invalidate();
            }
        }

        /// <summary>
        /// A tap on the scroll buttons scrolls a page; a tap on a row selects it and raises
        /// ItemActivate.
        /// </summary>
        protected override void OnMouseUp(WF.MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button != WF.MouseButtons.Left)
            {
                return;
            }
            int scroll = ScrollWidth;
            if (scroll > 0 && e.X >= ClientSize.Width - scroll)
            {
                TopItemIndex += e.Y < ClientSize.Height / 2 ? -VisibleRows : VisibleRows;
                return;
            }
            if (e.Y < HeaderHeightNow)
            {
                return;
            }
            int index = _topItemIndex + (e.Y - HeaderHeightNow) / _itemHeight;
            if (index < _items.Count && _items[index] != null && _items[index].Enabled)
            {
                SelectedIndex = index;
                OnItemActivate(EventArgs.Empty);
            }
        }

        /// <summary>Lets the list take the focus when tapped.</summary>
        protected override void OnMouseDown(WF.MouseEventArgs e)
        {
            Focus();
            base.OnMouseDown(e);
        }

        #endregion

        #region Drawing

        /// <summary>Draws header, rows and scroll buttons.</summary>
        protected override void OnPaint(WF.PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            int width = ClientSize.Width - ScrollWidth;
            Font rowFont = _itemFontSize > 0 ? new Font(Font.FontFamily, _itemFontSize * 0.8F, Font.Style) : Font;
            try
            {
                int header = HeaderHeightNow;
                if (header > 0)
                {
                    DrawHeader(g, width, header);
                }
                WF.ImageList images = _view == WF.View.LargeIcon ? LargeImageList ?? SmallImageList : SmallImageList ?? LargeImageList;
                int rows = VisibleRows + 1;
                for (int i = _topItemIndex; i < _items.Count && i < _topItemIndex + rows; i++)
                {
                    if (_items[i] != null)
                    {
                        DrawRow(g, _items[i], GetItemBounds(_items[i]), rowFont, images, i == _selectedIndex && _showSelection);
                    }
                }
                if (ScrollWidth > 0)
                {
                    DrawScrollButtons(g, width);
                }
            }
            finally
            {
                if (!ReferenceEquals(rowFont, Font))
                {
                    rowFont.Dispose();
                }
            }
        }

        private void DrawHeader(Graphics g, int width, int height)
        {
            using (Brush b = new SolidBrush(Color.FromArgb(222, 226, 232)))
            {
                g.FillRectangle(b, 0, 0, width, height);
            }
            int x = 0;
            foreach (ColumnHeader column in _columns)
            {
                Rectangle r = new Rectangle(x + 4, 0, Math.Max(0, column.Width - 8), height);
                WF.TextRenderer.DrawText(g, column.Text, TpsFont.Font10b, r, Color.Black, Align(column.TextAlign));
                x += column.Width;
                g.DrawLine(Pens.Silver, x - 1, 4, x - 1, height - 4);
            }
            g.DrawLine(Pens.Gray, 0, height - 1, width, height - 1);
        }

        private void DrawRow(Graphics g, ListViewItem item, Rectangle row, Font font, WF.ImageList images, bool selected)
        {
            Color fore = !item.Enabled ? SystemColors.GrayText : selected ? Color.White : ForeColor;
            using (Brush b = new SolidBrush(selected ? Color.FromArgb(51, 102, 170) : BackColor))
            {
                g.FillRectangle(b, row);
            }
            g.DrawLine(Pens.Gainsboro, row.Left, row.Bottom - 1, row.Right, row.Bottom - 1);
            int x = row.Left + 3;
            if (images != null && item.ImageIndex >= 0 && item.ImageIndex < images.Images.Count)
            {
                Size s = images.ImageSize;
                int h = Math.Min(s.Height, row.Height - 2);
                int w = s.Height > 0 ? s.Width * h / s.Height : s.Width;
                g.DrawImage(images.Images[item.ImageIndex], new Rectangle(x, row.Top + (row.Height - h) / 2, w, h));
                x += w + 4;
            }
            if (_view != WF.View.Details || _columns.Count == 0)
            {
                // The first cell's colour is the row's own text colour, in every view.
                Color first = item.SubItems[0].ForeColor;
                WF.TextRenderer.DrawText(g, item.Text, font, new Rectangle(x, row.Top, Math.Max(0, row.Right - x), row.Height),
                    !item.Enabled || selected || first.IsEmpty ? fore : first,
                    WF.TextFormatFlags.VerticalCenter | WF.TextFormatFlags.EndEllipsis | WF.TextFormatFlags.SingleLine);
                return;
            }
            int left = 0;
            for (int c = 0; c < _columns.Count; c++)
            {
                int cellLeft = c == 0 ? x : left + 4;
                Rectangle cell = new Rectangle(cellLeft, row.Top, Math.Max(0, left + _columns[c].Width - 4 - cellLeft), row.Height);
                if (c < item.SubItems.Count)
                {
                    ListViewSubItem sub = item.SubItems[c];
                    Color color = !item.Enabled || selected || sub.ForeColor.IsEmpty ? fore : sub.ForeColor;
                    WF.TextRenderer.DrawText(g, sub.Text, font, cell, color,
                        Align(_columns[c].TextAlign) | WF.TextFormatFlags.EndEllipsis | WF.TextFormatFlags.SingleLine);
                }
                left += _columns[c].Width;
            }
        }

        private void DrawScrollButtons(Graphics g, int left)
        {
            int w = ClientSize.Width - left;
            int h = ClientSize.Height / 2;
            Rectangle up = new Rectangle(left, 0, w, h);
            Rectangle down = new Rectangle(left, h, w, ClientSize.Height - h);
            WF.ControlPaint.DrawButton(g, up, _topItemIndex > 0 ? WF.ButtonState.Normal : WF.ButtonState.Inactive);
            WF.ControlPaint.DrawButton(g, down, _topItemIndex + VisibleRows < _items.Count ? WF.ButtonState.Normal : WF.ButtonState.Inactive);
            int a = Math.Min(w, 16) / 2;
            g.FillPolygon(Brushes.DimGray, new[] { new Point(left + w / 2, h / 2 - a / 2), new Point(left + w / 2 - a, h / 2 + a / 2), new Point(left + w / 2 + a, h / 2 + a / 2) });
            int y = h + (ClientSize.Height - h) / 2;
            g.FillPolygon(Brushes.DimGray, new[] { new Point(left + w / 2, y + a / 2), new Point(left + w / 2 - a, y - a / 2), new Point(left + w / 2 + a, y - a / 2) });
            if (_showNumberOfItems)
            {
                string text = string.Format(CultureInfo.InvariantCulture, "{0}-{1}\n{2}", _topItemIndex + 1,
                    Math.Min(_items.Count, _topItemIndex + VisibleRows), _items.Count);
                WF.TextRenderer.DrawText(g, text, TpsFont.Font8, new Rectangle(left, h - 16, w, 32), Color.Black,
                    WF.TextFormatFlags.HorizontalCenter | WF.TextFormatFlags.VerticalCenter);
            }
        }

        private static WF.TextFormatFlags Align(WF.HorizontalAlignment a)
        {
            return WF.TextFormatFlags.VerticalCenter | (a == WF.HorizontalAlignment.Center ? WF.TextFormatFlags.HorizontalCenter :
                a == WF.HorizontalAlignment.Right ? WF.TextFormatFlags.Right : WF.TextFormatFlags.Left);
        }

        #endregion
    }

    /// <summary>
    /// The rows of a ListView.
    /// </summary>
    public class ListViewItemCollection : Collection<ListViewItem>
    {
        private readonly ListView _owner;

        internal ListViewItemCollection(ListView owner)
        {
            _owner = owner;
        }

        /// <summary>Adds the row (in text order when the list sorts ascending).</summary>
        protected override void InsertItem(int index, ListViewItem item)
        {
            if (_owner.Sorting == SortOrder.Ascending && index == Count)
            {
                while (index > 0 && string.Compare(TextOf(this[index - 1]), TextOf(item), StringComparison.CurrentCulture) > 0)
                {
                    index--;
                }
            }
            base.InsertItem(index, item);
            SetList(item, _owner);
            _owner.ItemsChanged(index, 1);
        }

        /// <summary>Removes the row.</summary>
        protected override void RemoveItem(int index)
        {
            SetList(this[index], null);
            base.RemoveItem(index);
            _owner.ItemsChanged(index, -1);
        }

        /// <summary>Replaces the row.</summary>
        protected override void SetItem(int index, ListViewItem item)
        {
            SetList(this[index], null);
            base.SetItem(index, item);
            SetList(item, _owner);
            _owner.ItemsChanged(index, 0);
        }

        /// <summary>Removes all rows.</summary>
        protected override void ClearItems()
        {
            foreach (ListViewItem item in this)
            {
                SetList(item, null);
            }
            base.ClearItems();
            _owner.ItemsChanged(-1, 0);
        }

        internal void SortByText()
        {
            List<ListViewItem> list = (List<ListViewItem>)Items;
            // A stable sort: rows with equal text keep their order.
            List<ListViewItem> sorted = new List<ListViewItem>(list);
            sorted.Sort((a, b) =>
            {
                int c = string.Compare(TextOf(a), TextOf(b), StringComparison.CurrentCulture);
                return c != 0 ? c : list.IndexOf(a).CompareTo(list.IndexOf(b));
            });
            list.Clear();
            list.AddRange(sorted);
        }

        /// <summary>The row's text; empty for an empty slot (callers may store null).</summary>
        private static string TextOf(ListViewItem item)
        {
            return item == null ? string.Empty : item.Text;
        }

        private static void SetList(ListViewItem item, ListView list)
        {
            if (item != null)
            {
                item.ListView = list;
            }
        }
    }

    /// <summary>
    /// A row of a ListView: its text is the first sub-item.
    /// </summary>
    public class ListViewItem : IDisposable
    {
        private readonly ListViewSubItemCollection _subItems;
        private bool _enabled = true;
        private int _imageIndex = -1;

        /// <summary>Creates an empty row.</summary>
        public ListViewItem()
            : this(string.Empty)
        {
        }

        /// <summary>Creates a row with a text.</summary>
        public ListViewItem(string text)
        {
            _subItems = new ListViewSubItemCollection(this);
            _subItems.Add(text);
        }

        /// <summary>The row's text (the first sub-item).</summary>
        public string Text
        {
            get { return _subItems[0].Text; }
            set { _subItems[0].Text = value; }
        }

        /// <summary>Any object the caller attaches to the row.</summary>
        public object Tag { get; set; }

        /// <summary>Whether the row can be selected; a disabled row is greyed.</summary>
        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; Redraw(); }
        }

        /// <summary>Index of the row's image in the list's image list; -1 for none.</summary>
        public int ImageIndex
        {
            get { return _imageIndex; }
            set { _imageIndex = value; Redraw(); }
        }

        /// <summary>Position of the row in its list, -1 when it is in none.</summary>
        public int Index
        {
            get { return ListView == null ? -1 : ListView.Items.IndexOf(this); }
        }

        /// <summary>The row's rectangle in the list's client area.</summary>
        public Rectangle Bounds
        {
            get { return ListView == null ? Rectangle.Empty : ListView.GetItemBounds(this); }
        }

        /// <summary>The list the row is in, or null.</summary>
        public ListView ListView { get; internal set; }

        /// <summary>The cells: the text, then one per further column.</summary>
        public ListViewSubItemCollection SubItems
        {
            get { return _subItems; }
        }

        /// <summary>Releases the row.</summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Releases the row; derived rows free their own resources here.</summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        internal void Redraw()
        {
            ListView list = ListView;
            if (list == null || list.IsDisposed)
            {
                return;
            }
            if (list.IsHandleCreated && list.InvokeRequired)
            {
                list.BeginInvoke(new Action(list.Invalidate));
            }
            else
            {
                list.Invalidate();
            }
        }
    }

    /// <summary>
    /// One cell of a row.
    /// </summary>
    public class ListViewSubItem
    {
        private readonly ListViewItem _owner;
        private string _text;
        private Color _foreColor;

        internal ListViewSubItem(ListViewItem owner, string text)
        {
            _owner = owner;
            _text = text ?? string.Empty;
        }

        /// <summary>The cell's text.</summary>
        public string Text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; _owner.Redraw(); }
        }

        /// <summary>The cell's text colour; empty for the list's.</summary>
        public Color ForeColor
        {
            get { return _foreColor; }
            set { _foreColor = value; _owner.Redraw(); }
        }
    }

    /// <summary>
    /// The cells of a row.
    /// </summary>
    public class ListViewSubItemCollection : Collection<ListViewSubItem>
    {
        private readonly ListViewItem _owner;

        internal ListViewSubItemCollection(ListViewItem owner)
        {
            _owner = owner;
        }

        /// <summary>Adds a cell with the text and returns it.</summary>
        public ListViewSubItem Add(string text)
        {
            ListViewSubItem sub = new ListViewSubItem(_owner, text);
            Add(sub);
            _owner.Redraw();
            return sub;
        }
    }

    /// <summary>
    /// A column of a ListView in Details view.
    /// </summary>
    public class ColumnHeader : IDisposable
    {
        private int _width = 60;
        private string _text = string.Empty;

        /// <summary>The list the column is in, or null.</summary>
        internal ListView ListView { get; set; }

        /// <summary>Width of the column.</summary>
        public int Width
        {
            get { return _width; }
            set { _width = value; Redraw(); }
        }

        /// <summary>The header text.</summary>
        public string Text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; Redraw(); }
        }

        /// <summary>Alignment of the column's texts.</summary>
        public WF.HorizontalAlignment TextAlign { get; set; }

        /// <summary>Kept for the designer code; the list sorts by text.</summary>
        public object HeaderSorter { get; set; }

        /// <summary>Takes the column out of its list.</summary>
        public void Dispose()
        {
            if (ListView != null && !ListView.IsDisposed)
            {
                ListView.Columns.Remove(this);
            }
            GC.SuppressFinalize(this);
        }

        private void Redraw()
        {
            if (ListView != null && ListView.IsHandleCreated && !ListView.InvokeRequired)
            {
                ListView.Invalidate();
            }
        }
    }

    /// <summary>
    /// The columns of a ListView.
    /// </summary>
    public class ColumnHeaderCollection : Collection<ColumnHeader>
    {
        private readonly ListView _owner;

        internal ColumnHeaderCollection(ListView owner)
        {
            _owner = owner;
        }

        /// <summary>Adds the column.</summary>
        protected override void InsertItem(int index, ColumnHeader item)
        {
            base.InsertItem(index, item);
            item.ListView = _owner;
            _owner.Invalidate();
        }

        /// <summary>Removes the column.</summary>
        protected override void RemoveItem(int index)
        {
            this[index].ListView = null;
            base.RemoveItem(index);
            _owner.Invalidate();
        }
    }
}
