/*
 * Stand-in for the pendant framework's message box. GTPUMessageBox.Show lays a box with the text,
 * caption, icon and buttons over the owner's top-level window, less its padding (the active window
 * when there is no owner) and returns at once; pressing a button takes the box away and calls the
 * callback with MessageBoxEventArgs (DialogResult, the state passed to Show, the button's text).
 * The open boxes are listed in OpenBoxes and announced by Opened, so that a test can press a button
 * without a click on the screen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using WF = System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// Called when a message box button is pressed.
    /// </summary>
    public delegate void MessageBoxEventHandler(object sender, MessageBoxEventArgs e);

    /// <summary>
    /// What the pressed message box button reports.
    /// </summary>
    public class MessageBoxEventArgs : EventArgs
    {
        /// <summary>Creates the arguments.</summary>
        public MessageBoxEventArgs(WF.DialogResult dialogResult, object state, string buttonText)
        {
            DialogResult = dialogResult;
            State = state;
            ButtonText = buttonText;
        }

        /// <summary>The result of the pressed button (None for a button given by its text).</summary>
        public WF.DialogResult DialogResult { get; private set; }

        /// <summary>The state object passed to Show.</summary>
        public object State { get; private set; }

        /// <summary>The text of the pressed button.</summary>
        public string ButtonText { get; private set; }
    }

    /// <summary>
    /// Shows message boxes that report the pressed button to a callback.
    /// </summary>
    public static class GTPUMessageBox
    {
        private static readonly List<MessageBoxDialog> _open = new List<MessageBoxDialog>();

        /// <summary>Raised with the box as sender when a box opens.</summary>
        public static event EventHandler Opened;

        /// <summary>The boxes open now, the latest last.</summary>
        public static ReadOnlyCollection<MessageBoxDialog> OpenBoxes
        {
            get
            {
                lock (_open)
                {
                    return new List<MessageBoxDialog>(_open).AsReadOnly();
                }
            }
        }

        /// <summary>
        /// Shows a box; the further arguments may hold, in any order, the caption (the first
        /// string), the icon and buttons (as enums or their numbers, icon first), button texts
        /// (string[]) and the state object.
        /// </summary>
        public static void Show(WF.Control owner, MessageBoxEventHandler callback, string text, params object[] args)
        {
            string caption = string.Empty;
            WF.MessageBoxIcon icon = WF.MessageBoxIcon.None;
            WF.MessageBoxButtons buttons = WF.MessageBoxButtons.OK;
            string[] texts = null;
            object state = null;
            int numbers = 0;
            foreach (object arg in args ?? new object[0])
            {
                if (arg is string && caption.Length == 0)
                {
                    caption = (string)arg;
                }
                else if (arg is WF.MessageBoxIcon)
                {
                    icon = (WF.MessageBoxIcon)arg;
                }
                else if (arg is WF.MessageBoxButtons)
                {
                    buttons = (WF.MessageBoxButtons)arg;
                }
                else if (arg is int && numbers < 2)
                {
                    if (numbers++ == 0)
                    {
                        icon = (WF.MessageBoxIcon)(int)arg;
                    }
                    else
                    {
                        buttons = (WF.MessageBoxButtons)(int)arg;
                    }
                }
                else if (arg is string[])
                {
                    texts = (string[])arg;
                }
                else if (arg != null && !(arg is object[] && ((object[])arg).Length == 0))
                {
                    state = arg;
                }
            }
            Open(owner, callback, text, caption, icon, texts ?? ButtonTexts(buttons), texts == null, state);
        }

        /// <summary>Shows a box with standard buttons.</summary>
        public static void Show(WF.Control owner, MessageBoxEventHandler callback, string text, string caption,
            WF.MessageBoxIcon icon, WF.MessageBoxButtons buttons)
        {
            Open(owner, callback, text, caption, icon, ButtonTexts(buttons), true, null);
        }

        /// <summary>Shows a box with standard buttons; the state comes back in the callback.</summary>
        public static void Show(WF.Control owner, MessageBoxEventHandler callback, string text, string caption,
            WF.MessageBoxIcon icon, WF.MessageBoxButtons buttons, object state)
        {
            Open(owner, callback, text, caption, icon, ButtonTexts(buttons), true, state);
        }

        /// <summary>
        /// Shows a box with standard buttons; the first further argument is the state that comes
        /// back in the callback (the flag is kept for the callers and has no effect).
        /// </summary>
        public static void Show(WF.Control owner, MessageBoxEventHandler callback, string text, string caption,
            WF.MessageBoxIcon icon, WF.MessageBoxButtons buttons, bool flag, params object[] args)
        {
            Open(owner, callback, text, caption, icon, ButtonTexts(buttons), true, args != null && args.Length > 0 ? args[0] : null);
        }

        /// <summary>Shows a box with buttons of the given texts; the callback gets the pressed text.</summary>
        public static void Show(WF.Control owner, MessageBoxEventHandler callback, string text, string caption,
            WF.MessageBoxIcon icon, string[] buttons)
        {
            Open(owner, callback, text, caption, icon, buttons, false, null);
        }

        private static string[] ButtonTexts(WF.MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case WF.MessageBoxButtons.OKCancel: return new[] { "OK", "Cancel" };
                case WF.MessageBoxButtons.AbortRetryIgnore: return new[] { "Abort", "Retry", "Ignore" };
                case WF.MessageBoxButtons.YesNoCancel: return new[] { "Yes", "No", "Cancel" };
                case WF.MessageBoxButtons.YesNo: return new[] { "Yes", "No" };
                case WF.MessageBoxButtons.RetryCancel: return new[] { "Retry", "Cancel" };
                default: return new[] { "OK" };
            }
        }

        private static void Open(WF.Control owner, MessageBoxEventHandler callback, string text, string caption,
            WF.MessageBoxIcon icon, string[] buttons, bool standard, object state)
        {
            MessageBoxDialog box = new MessageBoxDialog(callback, text, caption, icon, buttons, standard, state);
            lock (_open)
            {
                _open.Add(box);
            }
            WF.Control area = owner != null && !owner.IsDisposed ? owner.TopLevelControl ?? owner :
                WF.Form.ActiveForm ?? (WF.Application.OpenForms.Count > 0 ? WF.Application.OpenForms[0] : null);
            if (area != null)
            {
                if (area.InvokeRequired)
                {
                    area.BeginInvoke(new Action<WF.Control>(box.LayOver), area);
                }
                else
                {
                    box.LayOver(area);
                }
            }
            EventHandler handler = Opened;
            if (handler != null)
            {
                handler(box, EventArgs.Empty);
            }
        }

        internal static void Closed(MessageBoxDialog box)
        {
            lock (_open)
            {
                _open.Remove(box);
            }
        }
    }

    /// <summary>
    /// An open message box.
    /// </summary>
    public sealed class MessageBoxDialog : WF.Control
    {
        private const int CaptionHeight = 30;
        private readonly MessageBoxEventHandler _callback;
        private readonly object _state;
        private readonly bool _standard;
        private readonly WF.MessageBoxIcon _icon;

        internal MessageBoxDialog(MessageBoxEventHandler callback, string text, string caption, WF.MessageBoxIcon icon,
            string[] buttons, bool standard, object state)
        {
            _callback = callback;
            _state = state;
            _standard = standard;
            _icon = icon;
            Message = text ?? string.Empty;
            Caption = caption ?? string.Empty;
            Buttons = Array.AsReadOnly(buttons);
            BackColor = Color.White;
            SetStyle(WF.ControlStyles.OptimizedDoubleBuffer | WF.ControlStyles.ResizeRedraw, true);
        }

        /// <summary>The message.</summary>
        public string Message { get; private set; }

        /// <summary>The caption.</summary>
        public string Caption { get; private set; }

        /// <summary>The button texts, in order.</summary>
        public ReadOnlyCollection<string> Buttons { get; private set; }

        /// <summary>
        /// Presses the button with this text: the box goes away and the callback is called.
        /// </summary>
        public void Press(string buttonText)
        {
            if (!Buttons.Contains(buttonText))
            {
                throw new ArgumentException("The box has no button " + buttonText, "buttonText");
            }
            if (InvokeRequired)
            {
                Invoke(new Action<string>(Press), buttonText);
                return;
            }
            GTPUMessageBox.Closed(this);
            if (Parent != null)
            {
                Parent.Controls.Remove(this);
            }
            Dispose();
            WF.DialogResult result = WF.DialogResult.None;
            if (_standard)
            {
                result = (WF.DialogResult)Enum.Parse(typeof(WF.DialogResult), buttonText);
            }
            if (_callback != null)
            {
                _callback(this, new MessageBoxEventArgs(result, _state, buttonText));
            }
        }

        /// <summary>
        /// A box taken away unpressed (with the window that shows it) is no longer open.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            GTPUMessageBox.Closed(this);
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays the box, sized to its text, in the middle of the area (less its padding) and brings it
        /// to the front.
        /// </summary>
        internal void LayOver(WF.Control area)
        {
            if (IsDisposed)
            {
                return;
            }
            Rectangle screen = TpsForm.ScreenOf(area);
            int width = Math.Min(480, screen.Width - 20);
            Size text = WF.TextRenderer.MeasureText(Message, TpsFont.Font12, new Size(width - 80, 0), WF.TextFormatFlags.WordBreak);
            int height = Math.Min(screen.Height - 20, CaptionHeight + Math.Max(text.Height, 40) + 30 + 50);
            Bounds = new Rectangle(screen.X + (screen.Width - width) / 2, screen.Y + (screen.Height - height) / 2, width, height);
            int buttonWidth = Math.Min(120, (width - 20) / Buttons.Count - 6);
            int x = width - 10 - Buttons.Count * (buttonWidth + 6);
            foreach (string caption in Buttons)
            {
                string pressed = caption;
                WF.Button button = new WF.Button { Text = caption, Font = TpsFont.Font11b, FlatStyle = WF.FlatStyle.Flat, BackColor = Color.FromArgb(236, 239, 243) };
                button.Bounds = new Rectangle(x, height - 50, buttonWidth, 40);
                button.Click += delegate { Press(pressed); };
                Controls.Add(button);
                x += buttonWidth + 6;
            }
            area.Controls.Add(this);
            BringToFront();
        }

        /// <summary>Draws caption, icon, text and frame.</summary>
        protected override void OnPaint(WF.PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            using (Brush b = new SolidBrush(Color.FromArgb(0, 48, 135)))
            {
                g.FillRectangle(b, 0, 0, Width, CaptionHeight);
            }
            WF.TextRenderer.DrawText(g, Caption, TpsFont.Font12b, new Rectangle(8, 0, Width - 16, CaptionHeight), Color.White,
                WF.TextFormatFlags.VerticalCenter | WF.TextFormatFlags.EndEllipsis);
            Icon icon = IconOf(_icon);
            int x = 12;
            if (icon != null)
            {
                g.DrawIcon(icon, new Rectangle(x, CaptionHeight + 12, 32, 32));
            }
            x += 44;
            WF.TextRenderer.DrawText(g, Message, TpsFont.Font12, new Rectangle(x, CaptionHeight + 12, Width - x - 12, Height - CaptionHeight - 70),
                Color.Black, WF.TextFormatFlags.WordBreak);
            WF.ControlPaint.DrawBorder(g, ClientRectangle, Color.DimGray, WF.ButtonBorderStyle.Solid);
        }

        private static Icon IconOf(WF.MessageBoxIcon icon)
        {
            switch (icon)
            {
                case WF.MessageBoxIcon.Error: return SystemIcons.Error;
                case WF.MessageBoxIcon.Question: return SystemIcons.Question;
                case WF.MessageBoxIcon.Warning: return SystemIcons.Warning;
                case WF.MessageBoxIcon.Information: return SystemIcons.Information;
                default: return null;
            }
        }
    }
}
