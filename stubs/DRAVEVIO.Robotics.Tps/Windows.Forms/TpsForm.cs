/*
 * Stand-in for the pendant framework's view classes TpsForm and TpsControl, over
 * System.Windows.Forms.UserControl. A TpsForm is shown with ShowMe(owner), which lays it over the
 * owner's top-level area less its padding (a title strip above it when the title bar is visible,
 * its MainMenu as a bar of buttons along its bottom) and brings it to the front; CloseMe takes it
 * away and raises Closed. A form with FormAppearance keeps its own size, is centred and draws its
 * own title bar.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// Base of the pendant's views and dialogs.
    /// </summary>
    public class TpsForm : UserControl
    {
        /// <summary>Height of the title strip shown above a full view.</summary>
        private const int TitleHeight = 30;
        /// <summary>Height of the title bar a dialog-like form draws at its top.</summary>
        private const int FormTitleHeight = 32;

        private readonly MenuItem _mainMenu = new MenuItem();
        private readonly MenuBar _menuBar;
        private readonly TitleStrip _titleStrip;
        private bool _formAppearance;
        private bool _titleBarVisible = true;
        private Color _titleBarColor = Color.FromArgb(0, 48, 135);
        private BorderStyle _controlBorderStyle = BorderStyle.None;

        /// <summary>
        /// Raised by CloseMe after the form has been taken off the screen.
        /// </summary>
        public event EventHandler Closed;

        /// <summary>
        /// Creates an empty view with an empty main menu.
        /// </summary>
        public TpsForm()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.White;
            _menuBar = new MenuBar(_mainMenu);
            _titleStrip = new TitleStrip(this);
            Controls.Add(_menuBar);
        }

        /// <summary>
        /// The menu whose items appear as buttons along the bottom of the form.
        /// </summary>
        public MenuItem MainMenu
        {
            get { return _mainMenu; }
        }

        /// <summary>
        /// The result the form closes with; kept until it is set again.
        /// </summary>
        public DialogResult DialogResult { get; set; }

        /// <summary>
        /// The border drawn around the form.
        /// </summary>
        public BorderStyle ControlBorderStyle
        {
            get { return _controlBorderStyle; }
            set { _controlBorderStyle = value; Invalidate(); }
        }

        /// <summary>
        /// True for a dialog-like form: it keeps its size, is centred over the owner and draws its
        /// own title bar.
        /// </summary>
        public bool FormAppearance
        {
            get { return _formAppearance; }
            set { _formAppearance = value; Invalidate(); }
        }

        /// <summary>
        /// Colour of the title bar of a dialog-like form.
        /// </summary>
        public Color TitleBarColor
        {
            get { return _titleBarColor; }
            set { _titleBarColor = value; Invalidate(); _titleStrip.Invalidate(); }
        }

        /// <summary>
        /// Whether the title (the form's Text) is shown.
        /// </summary>
        public bool TitleBarVisible
        {
            get { return _titleBarVisible; }
            set { _titleBarVisible = value; Invalidate(); }
        }

        /// <summary>
        /// Icon drawn in the title; null for none.
        /// </summary>
        public Icon Icon { get; set; }

        /// <summary>
        /// Lays the form over the owner's top-level area and brings it to the front. A null owner
        /// means the application's active window.
        /// </summary>
        public void ShowMe(Control owner)
        {
            Control area = owner == null ? (Control)Form.ActiveForm ?? FirstOpenForm() : owner.TopLevelControl ?? owner;
            if (area != null && area.InvokeRequired)
            {
                area.Invoke(new Action<Control>(ShowMe), owner);
                return;
            }
            Showing();
            if (area == null)
            {
                Visible = true;
                return;
            }
            LayInto(area);
            Visible = true;
        }

        /// <summary>
        /// Called by ShowMe before the form is laid over its owner.
        /// </summary>
        internal virtual void Showing()
        {
        }

        /// <summary>
        /// Runs a delegate on the form's thread. An EventHandler given no arguments is called with
        /// the form and EventArgs.Empty, as the framework does (Mono's Control.Invoke does that
        /// only for a null argument list).
        /// </summary>
        public new object Invoke(Delegate method, params object[] args)
        {
            return base.Invoke(method, method is EventHandler && (args == null || args.Length == 0) ? new object[] { this, EventArgs.Empty } : args);
        }

        /// <summary>
        /// Takes the form off the screen and raises Closed.
        /// </summary>
        public void CloseMe()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(CloseMe));
                return;
            }
            RemoveTitleStrip();
            if (Parent != null)
            {
                Parent.Controls.Remove(this);
            }
            OnClosed(EventArgs.Empty);
        }

        /// <summary>
        /// Raises Closed.
        /// </summary>
        protected virtual void OnClosed(EventArgs e)
        {
            EventHandler handler = Closed;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// The part of a container that forms and message boxes are laid over: its client area
        /// less its padding (where the start program keeps the pendant's start key).
        /// </summary>
        internal static Rectangle ScreenOf(Control area)
        {
            Rectangle r = area.ClientRectangle;
            return new Rectangle(r.X + area.Padding.Left, r.Y + area.Padding.Top, r.Width - area.Padding.Horizontal, r.Height - area.Padding.Vertical);
        }

        /// <summary>
        /// Places the form (and its title strip) into the given container, over its whole screen
        /// area, or centred for a dialog-like form, and brings both to the front.
        /// </summary>
        internal void LayInto(Control area)
        {
            Rectangle r = ScreenOf(area);
            if (Parent != area)
            {
                area.Controls.Add(this);
            }
            if (_formAppearance)
            {
                RemoveTitleStrip();
                Location = new Point(r.X + Math.Max(0, (r.Width - Width) / 2), r.Y + Math.Max(0, (r.Height - Height) / 2));
            }
            else if (_titleBarVisible)
            {
                if (_titleStrip.Parent != area)
                {
                    area.Controls.Add(_titleStrip);
                }
                _titleStrip.Bounds = new Rectangle(r.X, r.Y, r.Width, TitleHeight);
                Bounds = new Rectangle(r.X, r.Y + TitleHeight, r.Width, r.Height - TitleHeight);
            }
            else
            {
                RemoveTitleStrip();
                Bounds = r;
            }
            BringToFront();
            _titleStrip.BringToFront();
        }

        private void RemoveTitleStrip()
        {
            if (_titleStrip.Parent != null)
            {
                _titleStrip.Parent.Controls.Remove(_titleStrip);
            }
        }

        private static Form FirstOpenForm()
        {
            return Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
        }

        /// <summary>
        /// Keeps the menu bar at the bottom and the title strip in step with the text.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            _menuBar.SendToBack();
        }

        /// <summary>
        /// Repaints the title when the text changes.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            _titleStrip.Invalidate();
            Invalidate(new Rectangle(0, 0, Width, FormTitleHeight));
        }

        /// <summary>
        /// Draws the border and, for a dialog-like form, its title bar.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_formAppearance && _titleBarVisible)
            {
                TitleStrip.Draw(e.Graphics, new Rectangle(0, 0, Width, FormTitleHeight), _titleBarColor, Icon, Text);
            }
            if (_controlBorderStyle != BorderStyle.None)
            {
                ControlPaint.DrawBorder(e.Graphics, ClientRectangle, Color.DimGray,
                    _controlBorderStyle == BorderStyle.Fixed3D ? ButtonBorderStyle.Outset : ButtonBorderStyle.Solid);
            }
        }

        /// <summary>
        /// Takes the title strip away with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                RemoveTitleStrip();
                _titleStrip.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The strip that shows a full view's title above it.
        /// </summary>
        private sealed class TitleStrip : Control
        {
            private readonly TpsForm _form;

            public TitleStrip(TpsForm form)
            {
                _form = form;
                SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                Draw(e.Graphics, ClientRectangle, _form._titleBarColor, _form.Icon, _form.Text);
            }

            public static void Draw(Graphics g, Rectangle r, Color back, Icon icon, string text)
            {
                using (Brush b = new SolidBrush(back))
                {
                    g.FillRectangle(b, r);
                }
                int x = r.Left + 6;
                if (icon != null)
                {
                    g.DrawIcon(icon, new Rectangle(x, r.Top + (r.Height - 22) / 2, 22, 22));
                    x += 28;
                }
                TextRenderer.DrawText(g, text, TpsFont.Font12b, new Rectangle(x, r.Top, r.Right - x, r.Height), Color.White,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            }
        }
    }

    /// <summary>
    /// Base of the pendant's composite controls. As on the pendant, the control has its window from
    /// the start, so that Invoke works before the control is first shown.
    /// </summary>
    public class TpsControl : UserControl
    {
        /// <summary>Creates the control and its window.</summary>
        public TpsControl()
        {
            CreateControl();
        }
    }
}
