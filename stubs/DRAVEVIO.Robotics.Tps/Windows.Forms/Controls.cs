/*
 * Stand-in for the pendant framework's simple controls, as thin classes over System.Windows.Forms:
 * the drawn controls Button, PictureBox (both with selectable states), Led, TpsLabel, GroupBox and
 * TpsCtrlTitlePanel, the WinForms namesakes CheckBox, RadioButton, ComboBox, TabControl and
 * TabPage with the few members the pendant adds, ComboBoxItem, the layout enums and TpsFont.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Reflection;
using WF = System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    #region Enums

    /// <summary>Alignment of a button's text.</summary>
    public enum ContentAlignmentDRAVEVIO
    {
        MiddleCenter = 0,
        MiddleLeft,
        MiddleRight,
    }

    /// <summary>Horizontal alignment of a group box title.</summary>
    public enum HorAlign
    {
        Left = 0,
    }

    /// <summary>Vertical alignment of a group box title.</summary>
    public enum VerAlign
    {
        Top = 0,
        Bottom,
    }

    /// <summary>How a group box draws its frame.</summary>
    public enum LineStyle
    {
        Thin = 0,
        Single,
        SurroundingLine,
        Rectangle1,
        Etched,
        TopLines,
    }

    /// <summary>Size of a list's scroll buttons.</summary>
    public enum ScrollImageSize
    {
        Normal = 0,
        Height28,
        Medium,
        Large,
        BigImage,
    }

    /// <summary>Sort order of a list.</summary>
    public enum SortOrder
    {
        None = 0,
        Normal,
        Ascending,
    }

    #endregion

    #region TpsFont

    /// <summary>
    /// The pendant's fonts.
    /// </summary>
    public static class TpsFont
    {
        private static readonly Font _font8 = Make(8F, FontStyle.Regular);
        private static readonly Font _font9 = Make(9F, FontStyle.Regular);
        private static readonly Font _font9b = Make(9F, FontStyle.Bold);
        private static readonly Font _font10 = Make(10F, FontStyle.Regular);
        private static readonly Font _font10b = Make(10F, FontStyle.Bold);
        private static readonly Font _font11 = Make(11F, FontStyle.Regular);
        private static readonly Font _font11b = Make(11F, FontStyle.Bold);
        private static readonly Font _font12 = Make(12F, FontStyle.Regular);
        private static readonly Font _font12b = Make(12F, FontStyle.Bold);

        /// <summary>8 point.</summary>
        public static Font Font8 { get { return _font8; } }
        /// <summary>9 point.</summary>
        public static Font Font9 { get { return _font9; } }
        /// <summary>9 point bold.</summary>
        public static Font Font9b { get { return _font9b; } }
        /// <summary>10 point.</summary>
        public static Font Font10 { get { return _font10; } }
        /// <summary>10 point bold.</summary>
        public static Font Font10b { get { return _font10b; } }
        /// <summary>11 point.</summary>
        public static Font Font11 { get { return _font11; } }
        /// <summary>11 point bold.</summary>
        public static Font Font11b { get { return _font11b; } }
        /// <summary>12 point.</summary>
        public static Font Font12 { get { return _font12; } }
        /// <summary>12 point bold.</summary>
        public static Font Font12b { get { return _font12b; } }

        private static Font Make(float size, FontStyle style)
        {
            return new Font(FontFamily.GenericSansSerif, size * 0.8F, style);
        }
    }

    #endregion

    #region States

    /// <summary>
    /// One state of a multi-state control: a value and the property values (e.g. "Image",
    /// "BackColor") the control takes on while the state is selected.
    /// </summary>
    public class StateObject
    {
        private readonly Collection<Tuple<string, object>> _properties = new Collection<Tuple<string, object>>();

        /// <summary>
        /// Creates a state selected by the given value.
        /// </summary>
        public StateObject(object value)
        {
            Value = value;
        }

        /// <summary>The value that selects this state.</summary>
        public object Value { get; private set; }

        /// <summary>
        /// Adds a property value the control takes on in this state.
        /// </summary>
        public void Add(string propertyName, object value)
        {
            _properties.Add(Tuple.Create(propertyName, value));
        }

        /// <summary>
        /// Sets the state's property values on the control.
        /// </summary>
        internal void ApplyTo(WF.Control control)
        {
            foreach (Tuple<string, object> p in _properties)
            {
                PropertyInfo info = control.GetType().GetProperty(p.Item1, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    ?? control.GetType().GetProperty(p.Item1);
                if (info != null && info.CanWrite)
                {
                    info.SetValue(control, p.Item2, null);
                }
            }
        }

        /// <summary>
        /// Whether two state values match: equal, or equal in their text (so that a controller
        /// boolean matches a plain bool).
        /// </summary>
        internal static bool Matches(object a, object b)
        {
            if (Equals(a, b))
            {
                return true;
            }
            return a != null && b != null && string.Equals(Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture),
                Convert.ToString(b, System.Globalization.CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// The states of a multi-state control.
    /// </summary>
    public class StateObjectCollection : Collection<StateObject>
    {
    }

    /// <summary>
    /// A control that draws itself, with a border and a background that may be transparent.
    /// </summary>
    public abstract class DrawnControl : WF.Control
    {
        private WF.BorderStyle _borderStyle = WF.BorderStyle.None;

        /// <summary>
        /// Sets up double-buffered drawing with transparent backgrounds allowed.
        /// </summary>
        protected DrawnControl()
        {
            SetStyle(WF.ControlStyles.SupportsTransparentBackColor | WF.ControlStyles.OptimizedDoubleBuffer |
                WF.ControlStyles.ResizeRedraw | WF.ControlStyles.UserPaint | WF.ControlStyles.AllPaintingInWmPaint, true);
        }

        /// <summary>The control's border.</summary>
        public WF.BorderStyle BorderStyle
        {
            get { return _borderStyle; }
            set { _borderStyle = value; Invalidate(); }
        }

        /// <summary>Repaints with the new text.</summary>
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        /// <summary>
        /// Draws the border.
        /// </summary>
        protected void DrawBorder(Graphics g, bool pressed)
        {
            if (_borderStyle == WF.BorderStyle.FixedSingle)
            {
                WF.ControlPaint.DrawBorder(g, ClientRectangle, Color.Gray, WF.ButtonBorderStyle.Solid);
            }
            else if (_borderStyle == WF.BorderStyle.Fixed3D)
            {
                WF.ControlPaint.DrawBorder3D(g, ClientRectangle, pressed ? WF.Border3DStyle.Sunken : WF.Border3DStyle.Raised);
            }
        }

        /// <summary>
        /// Draws an image, greyed when the control is disabled.
        /// </summary>
        protected void DrawImage(Graphics g, Image image, Rectangle r)
        {
            if (image == null)
            {
                return;
            }
            if (Enabled)
            {
                g.DrawImage(image, r);
            }
            else
            {
                using (Bitmap grey = new Bitmap(image, r.Size))
                {
                    WF.ControlPaint.DrawImageDisabled(g, grey, r.X, r.Y, Color.Transparent);
                }
            }
        }
    }

    /// <summary>
    /// A drawn control that can take on one of several states.
    /// </summary>
    public abstract class MultiStateControl : DrawnControl
    {
        private readonly StateObjectCollection _states = new StateObjectCollection();

        /// <summary>Whether the control switches between its States.</summary>
        public bool AllowMultipleStates { get; set; }

        /// <summary>The selectable states.</summary>
        public StateObjectCollection States
        {
            get { return _states; }
        }

        /// <summary>The state taken on when the selected value or index matches no state.</summary>
        public StateObject UndefinedState { get; set; }

        /// <summary>
        /// Selects the state at the index; an index outside the states selects UndefinedState.
        /// </summary>
        public int SelectedStateIndex
        {
            set { Select(value >= 0 && value < _states.Count ? _states[value] : UndefinedState); }
        }

        /// <summary>
        /// Selects the first state with this value, or UndefinedState when none has it.
        /// </summary>
        public object SelectedStateValue
        {
            set
            {
                StateObject found = null;
                foreach (StateObject state in _states)
                {
                    if (StateObject.Matches(state.Value, value))
                    {
                        found = state;
                        break;
                    }
                }
                Select(found ?? UndefinedState);
            }
        }

        private void Select(StateObject state)
        {
            if (state != null)
            {
                state.ApplyTo(this);
            }
            Invalidate();
        }
    }

    #endregion

    #region Button, PictureBox, Led, TpsLabel, GroupBox, TpsCtrlTitlePanel

    /// <summary>
    /// A push button with an image and text.
    /// </summary>
    public class Button : MultiStateControl
    {
        private Image _image;
        private ContentAlignmentDRAVEVIO _textAlign;
        private bool _pressed;

        /// <summary>The image drawn on the button.</summary>
        public Image Image
        {
            get { return _image; }
            set { _image = value; Invalidate(); }
        }

        /// <summary>Alignment of the text.</summary>
        public ContentAlignmentDRAVEVIO TextAlign
        {
            get { return _textAlign; }
            set { _textAlign = value; Invalidate(); }
        }

        /// <summary>Shows the button pressed while the mouse is down.</summary>
        protected override void OnMouseDown(WF.MouseEventArgs e)
        {
            _pressed = true;
            Invalidate();
            base.OnMouseDown(e);
        }

        /// <summary>Shows the button released.</summary>
        protected override void OnMouseUp(WF.MouseEventArgs e)
        {
            _pressed = false;
            Invalidate();
            base.OnMouseUp(e);
        }

        /// <summary>Draws image, text and border.</summary>
        protected override void OnPaint(WF.PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle r = ClientRectangle;
            r.Inflate(-3, -3);
            if (_image != null)
            {
                Size s = _image.Size;
                int x = string.IsNullOrEmpty(Text) ? r.X + (r.Width - s.Width) / 2 : r.X;
                DrawImage(e.Graphics, _image, new Rectangle(x, r.Y + (r.Height - s.Height) / 2, s.Width, s.Height));
                if (!string.IsNullOrEmpty(Text))
                {
                    r = new Rectangle(r.X + s.Width + 4, r.Y, Math.Max(0, r.Width - s.Width - 4), r.Height);
                }
            }
            WF.TextFormatFlags flags = WF.TextFormatFlags.VerticalCenter | WF.TextFormatFlags.WordBreak |
                (_textAlign == ContentAlignmentDRAVEVIO.MiddleLeft ? WF.TextFormatFlags.Left :
                 _textAlign == ContentAlignmentDRAVEVIO.MiddleRight ? WF.TextFormatFlags.Right : WF.TextFormatFlags.HorizontalCenter);
            WF.TextRenderer.DrawText(e.Graphics, Text, Font, r, Enabled ? ForeColor : SystemColors.GrayText, flags);
            DrawBorder(e.Graphics, _pressed);
        }
    }

    /// <summary>
    /// A drawn picture.
    /// </summary>
    public class PictureBox : MultiStateControl
    {
        private Image _image;
        private WF.PictureBoxSizeMode _sizeMode;

        /// <summary>The picture.</summary>
        public Image Image
        {
            get { return _image; }
            set { _image = value; Invalidate(); }
        }

        /// <summary>How the picture is fitted into the control.</summary>
        public WF.PictureBoxSizeMode SizeMode
        {
            get { return _sizeMode; }
            set { _sizeMode = value; Invalidate(); }
        }

        /// <summary>Draws the picture and the border.</summary>
        protected override void OnPaint(WF.PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_image != null)
            {
                Rectangle r = new Rectangle(Point.Empty, _image.Size);
                if (_sizeMode == WF.PictureBoxSizeMode.StretchImage)
                {
                    r = ClientRectangle;
                }
                else if (_sizeMode == WF.PictureBoxSizeMode.CenterImage)
                {
                    r.Location = new Point((Width - r.Width) / 2, (Height - r.Height) / 2);
                }
                else if (_sizeMode == WF.PictureBoxSizeMode.Zoom && r.Width > 0 && r.Height > 0)
                {
                    float f = Math.Min((float)Width / r.Width, (float)Height / r.Height);
                    Size s = new Size((int)(r.Width * f), (int)(r.Height * f));
                    r = new Rectangle(new Point((Width - s.Width) / 2, (Height - s.Height) / 2), s);
                }
                DrawImage(e.Graphics, _image, r);
            }
            DrawBorder(e.Graphics, false);
        }
    }

    /// <summary>
    /// A lamp with a text: shows OnImage when Value equals OnValue, OffImage when it equals
    /// OffValue, and IndeterminateImage otherwise.
    /// </summary>
    public class Led : DrawnControl
    {
        private object _value;
        private object _onValue = 1;
        private object _offValue = 0;
        private Image _onImage;
        private Image _offImage;
        private Image _indeterminateImage;

        /// <summary>The current value.</summary>
        public object Value
        {
            get { return _value; }
            set { _value = value; Invalidate(); }
        }

        /// <summary>The value that lights the lamp (default 1).</summary>
        public object OnValue
        {
            get { return _onValue; }
            set { _onValue = value; Invalidate(); }
        }

        /// <summary>The value that turns the lamp off (default 0).</summary>
        public object OffValue
        {
            get { return _offValue; }
            set { _offValue = value; Invalidate(); }
        }

        /// <summary>Image of the lit lamp.</summary>
        public Image OnImage
        {
            get { return _onImage; }
            set { _onImage = value; Invalidate(); }
        }

        /// <summary>Image of the dark lamp.</summary>
        public Image OffImage
        {
            get { return _offImage; }
            set { _offImage = value; Invalidate(); }
        }

        /// <summary>Image for a value that is neither on nor off.</summary>
        public Image IndeterminateImage
        {
            get { return _indeterminateImage; }
            set { _indeterminateImage = value; Invalidate(); }
        }

        /// <summary>Whether the lamp is lit (true), dark (false) or neither (null).</summary>
        private bool? State
        {
            get
            {
                if (StateObject.Matches(_value, _onValue))
                {
                    return true;
                }
                return StateObject.Matches(_value, _offValue) ? false : (bool?)null;
            }
        }

        /// <summary>Draws the lamp (its image, or a coloured dot) and the text beside it.</summary>
        protected override void OnPaint(WF.PaintEventArgs e)
        {
            base.OnPaint(e);
            bool? state = State;
            Image image = state == true ? _onImage : state == false ? _offImage : _indeterminateImage;
            int size = Math.Min(Height - 2, 20);
            Rectangle lamp = new Rectangle(1, (Height - size) / 2, size, size);
            if (image != null)
            {
                lamp.Size = new Size(Math.Min(image.Width, Width), Math.Min(image.Height, Height));
                lamp.Y = (Height - lamp.Height) / 2;
                DrawImage(e.Graphics, image, lamp);
            }
            else
            {
                using (Brush b = new SolidBrush(state == true ? Color.LimeGreen : state == false ? Color.DarkGray : Color.Gold))
                {
                    e.Graphics.FillEllipse(b, lamp);
                }
            }
            Rectangle text = new Rectangle(lamp.Right + 6, 0, Math.Max(0, Width - lamp.Right - 6), Height);
            WF.TextRenderer.DrawText(e.Graphics, Text, Font, text, ForeColor, WF.TextFormatFlags.VerticalCenter | WF.TextFormatFlags.WordBreak);
            DrawBorder(e.Graphics, false);
        }
    }

    /// <summary>
    /// A drawn label; Title is its text.
    /// </summary>
    public class TpsLabel : DrawnControl
    {
        private bool _multiline;
        private bool _wordWrap;
        private ContentAlignment _textAlignment = ContentAlignment.TopLeft;

        /// <summary>The label's text (the same as Text).</summary>
        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        /// <summary>Whether the text may span several lines.</summary>
        public bool Multiline
        {
            get { return _multiline; }
            set { _multiline = value; Invalidate(); }
        }

        /// <summary>Whether long lines wrap.</summary>
        public bool WordWrap
        {
            get { return _wordWrap; }
            set { _wordWrap = value; Invalidate(); }
        }

        /// <summary>Alignment of the text.</summary>
        public ContentAlignment TextAlignment
        {
            get { return _textAlignment; }
            set { _textAlignment = value; Invalidate(); }
        }

        /// <summary>Draws the text and the border.</summary>
        protected override void OnPaint(WF.PaintEventArgs e)
        {
            base.OnPaint(e);
            WF.TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, Enabled ? ForeColor : SystemColors.GrayText,
                Flags(_textAlignment, _multiline && _wordWrap));
            DrawBorder(e.Graphics, false);
        }

        /// <summary>
        /// Text flags for a ContentAlignment.
        /// </summary>
        internal static WF.TextFormatFlags Flags(ContentAlignment a, bool wrap)
        {
            WF.TextFormatFlags f = wrap ? WF.TextFormatFlags.WordBreak : WF.TextFormatFlags.EndEllipsis | WF.TextFormatFlags.SingleLine;
            string name = a.ToString();
            f |= name.StartsWith("Middle", StringComparison.Ordinal) ? WF.TextFormatFlags.VerticalCenter :
                 name.StartsWith("Bottom", StringComparison.Ordinal) ? WF.TextFormatFlags.Bottom : WF.TextFormatFlags.Top;
            f |= name.EndsWith("Center", StringComparison.Ordinal) ? WF.TextFormatFlags.HorizontalCenter :
                 name.EndsWith("Right", StringComparison.Ordinal) ? WF.TextFormatFlags.Right : WF.TextFormatFlags.Left;
            return f;
        }
    }

    /// <summary>
    /// A frame with a title around other controls.
    /// </summary>
    public class GroupBox : DrawnControl
    {
        private string _title = string.Empty;
        private LineStyle _lineStyle;

        /// <summary>The title drawn on the frame.</summary>
        public string Title
        {
            get { return _title; }
            set { _title = value ?? string.Empty; Invalidate(); }
        }

        /// <summary>Horizontal position of the title.</summary>
        public HorAlign HorizontalAlign { get; set; }

        /// <summary>Vertical position of the title.</summary>
        public VerAlign VerticalAlign { get; set; }

        /// <summary>How the frame is drawn.</summary>
        public LineStyle LineStyle
        {
            get { return _lineStyle; }
            set { _lineStyle = value; Invalidate(); }
        }

        /// <summary>Draws the frame and the title.</summary>
        protected override void OnPaint(WF.PaintEventArgs e)
        {
            base.OnPaint(e);
            Size text = WF.TextRenderer.MeasureText(_title, TpsFont.Font10b);
            bool bottom = VerticalAlign == VerAlign.Bottom;
            int titleY = bottom ? Height - text.Height : 0;
            int lineY = titleY + text.Height / 2;
            using (Pen pen = new Pen(Color.FromArgb(120, 130, 150)))
            {
                if (_lineStyle == LineStyle.TopLines)
                {
                    e.Graphics.DrawLine(pen, 0, lineY, Width - 1, lineY);
                }
                else
                {
                    int top = bottom ? 0 : lineY;
                    int end = bottom ? lineY : Height - 1;
                    e.Graphics.DrawRectangle(pen, 0, top, Width - 1, end - top);
                }
            }
            if (_title.Length > 0)
            {
                Rectangle r = new Rectangle(6, titleY, Math.Min(text.Width, Width - 12), text.Height);
                using (Brush b = new SolidBrush(BackColor.A == 0 ? Color.White : BackColor))
                {
                    e.Graphics.FillRectangle(b, r);
                }
                WF.TextRenderer.DrawText(e.Graphics, _title, TpsFont.Font10b, r, Color.FromArgb(0, 48, 135), WF.TextFormatFlags.Left);
            }
        }
    }

    /// <summary>
    /// A title bar: an icon and a title on the control's background.
    /// </summary>
    public class TpsCtrlTitlePanel : TpsControl
    {
        private string _title = string.Empty;
        private Icon _icon;

        /// <summary>
        /// Creates the bar across the top of a view (640 by 26 pixels).
        /// </summary>
        public TpsCtrlTitlePanel()
        {
            SetStyle(WF.ControlStyles.ResizeRedraw | WF.ControlStyles.OptimizedDoubleBuffer, true);
            Size = new Size(640, 26);
        }

        /// <summary>The title.</summary>
        public string Title
        {
            get { return _title; }
            set { _title = value ?? string.Empty; Invalidate(); }
        }

        /// <summary>The icon drawn before the title; null for none.</summary>
        public Icon Icon
        {
            get { return _icon; }
            set { _icon = value; Invalidate(); }
        }

        /// <summary>Draws icon and title.</summary>
        protected override void OnPaint(WF.PaintEventArgs e)
        {
            base.OnPaint(e);
            int x = 4;
            if (_icon != null)
            {
                int size = Math.Min(Height - 2, 22);
                e.Graphics.DrawIcon(_icon, new Rectangle(x, (Height - size) / 2, size, size));
                x += size + 6;
            }
            WF.TextRenderer.DrawText(e.Graphics, _title, TpsFont.Font11b, new Rectangle(x, 0, Math.Max(0, Width - x - 30), Height), ForeColor,
                WF.TextFormatFlags.VerticalCenter | WF.TextFormatFlags.EndEllipsis | WF.TextFormatFlags.SingleLine);
        }
    }

    #endregion

    #region WinForms namesakes

    /// <summary>
    /// A check box with a settable border.
    /// </summary>
    public class CheckBox : WF.CheckBox
    {
        /// <summary>Border of the box; kept for the designer code.</summary>
        public WF.BorderStyle BorderStyle { get; set; }
    }

    /// <summary>
    /// A radio button.
    /// </summary>
    public class RadioButton : WF.RadioButton
    {
    }

    /// <summary>
    /// A combo box with a settable border; its items are usually ComboBoxItems.
    /// </summary>
    public class ComboBox : WF.ComboBox
    {
        /// <summary>Border of the box; kept for the designer code.</summary>
        public WF.BorderStyle BorderStyle { get; set; }
    }

    /// <summary>
    /// An entry of a combo box: the text shown and the value behind it.
    /// </summary>
    public class ComboBoxItem
    {
        /// <summary>Creates an entry whose value is its text.</summary>
        public ComboBoxItem(string text)
            : this(text, text)
        {
        }

        /// <summary>Creates an entry with a text and a value.</summary>
        public ComboBoxItem(string text, object value)
        {
            Text = text;
            Value = value;
        }

        /// <summary>The text shown.</summary>
        public string Text { get; private set; }

        /// <summary>The value behind the entry.</summary>
        public object Value { get; private set; }

        /// <summary>Returns the text, which the combo box shows.</summary>
        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// A tab control with the pendant's add and remove calls. It raises no SelectedIndexChanged
    /// while it is being disposed (Mono would, for every page it removes).
    /// </summary>
    public class TabControl : WF.TabControl
    {
        private bool _disposing;

        /// <summary>Border of the control; kept for the designer code.</summary>
        public WF.BorderStyle BorderStyle { get; set; }

        /// <summary>Adds a page at the end.</summary>
        public void AddTabPage(TabPage page)
        {
            TabPages.Add(page);
        }

        /// <summary>Removes the page at the index.</summary>
        public void RemoveTabPage(int index)
        {
            TabPages.RemoveAt(index);
        }

        /// <summary>Raises SelectedIndexChanged, except while disposing.</summary>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (!_disposing)
            {
                base.OnSelectedIndexChanged(e);
            }
        }

        /// <summary>Disposes the control and its pages without selection events.</summary>
        protected override void Dispose(bool disposing)
        {
            _disposing = true;
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// A tab page.
    /// </summary>
    public class TabPage : WF.TabPage
    {
    }

    #endregion
}
