/*
 * Stand-in for the pendant framework's text boxes, over System.Windows.Forms.TextBox. TextBox
 * adds CaretVisible/SelectionVisible (without a caret it only shows text). DataEditor and
 * NumEditor edit their value in the box itself: a click (OnClick, also reached through
 * reflection) starts the edit, Enter or leaving the box accepts it, Escape drops it. TextChanged
 * is raised once per accepted edit, not per keystroke, as the callers expect from the pendant's
 * pop-up keypad. Paint is raised once when the edit has started and once when it is dropped (the
 * callers watch it to learn that the keypad closed without a value).
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using WF = System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// A text box; without a caret it only shows its text and is skipped by the Tab key.
    /// </summary>
    public class TextBox : WF.TextBox
    {
        private bool _caretVisible = true;

        /// <summary>Whether the box shows a caret and takes typing.</summary>
        public bool CaretVisible
        {
            get { return _caretVisible; }
            set
            {
                _caretVisible = value;
                TabStop = value;
                SetReadOnly(!value);
            }
        }

        /// <summary>Whether selected text is shown as selected.</summary>
        public bool SelectionVisible
        {
            get { return !HideSelection; }
            set { HideSelection = !value; }
        }

        /// <summary>
        /// Sets ReadOnly while keeping the box's background colour.
        /// </summary>
        internal void SetReadOnly(bool readOnly)
        {
            Color back = BackColor;
            ReadOnly = readOnly;
            BackColor = back;
        }
    }

    /// <summary>
    /// A text box whose text is edited in place and reported once, when the edit is accepted.
    /// </summary>
    public class DataEditor : TextBox
    {
        private bool _editing;
        private string _before;

        /// <summary>
        /// Starts an edit: the box takes typing, gets the focus and selects its text.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (_editing || !Enabled)
            {
                return;
            }
            _editing = true;
            _before = Text;
            SetReadOnly(false);
            Focus();
            SelectAll();
            if (IsHandleCreated)
            {
                BeginInvoke(new Action(RaisePaint));
            }
        }

        /// <summary>
        /// Enter accepts the edit, Escape drops it.
        /// </summary>
        protected override void OnKeyDown(WF.KeyEventArgs e)
        {
            if (_editing && (e.KeyCode == WF.Keys.Enter || e.KeyCode == WF.Keys.Escape))
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
                EndEdit(e.KeyCode == WF.Keys.Enter);
                return;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Leaving the box accepts the edit.
        /// </summary>
        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            if (_editing)
            {
                EndEdit(true);
            }
        }

        /// <summary>
        /// Raised only outside an edit; an accepted edit raises it once.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            if (!_editing)
            {
                base.OnTextChanged(e);
            }
        }

        /// <summary>
        /// Takes the typed text; returns false when it is not acceptable.
        /// </summary>
        internal virtual bool Accept(string typed)
        {
            return true;
        }

        /// <summary>
        /// Ends the edit: an accepted one raises TextChanged, a dropped one restores the text and
        /// repaints the box.
        /// </summary>
        internal void EndEdit(bool accept)
        {
            accept = accept && Accept(Text);
            if (!accept)
            {
                Text = _before;
            }
            _editing = false;
            SetReadOnly(!CaretVisible);
            if (accept)
            {
                OnTextChanged(EventArgs.Empty);
            }
            else if (IsHandleCreated)
            {
                RaisePaint();
            }
        }

        /// <summary>
        /// Raises Paint. Mono's TextBoxBase keeps its Paint handlers in a field of its own and
        /// never raises them, so they are called from that field; elsewhere OnPaint raises them.
        /// </summary>
        private void RaisePaint()
        {
            using (Graphics g = CreateGraphics())
            {
                WF.PaintEventArgs e = new WF.PaintEventArgs(g, ClientRectangle);
                FieldInfo own = typeof(WF.TextBoxBase).GetField("Paint", BindingFlags.NonPublic | BindingFlags.Instance);
                if (own == null)
                {
                    OnPaint(e);
                    return;
                }
                WF.PaintEventHandler handler = own.GetValue(this) as WF.PaintEventHandler;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }
    }

    /// <summary>
    /// An editor for a number between Minimum and Maximum.
    /// </summary>
    public class NumEditor : DataEditor
    {
        private decimal _value;

        /// <summary>
        /// Starts with 0 in the full decimal range.
        /// </summary>
        public NumEditor()
        {
            Minimum = decimal.MinValue;
            Maximum = decimal.MaxValue;
            Text = "0";
        }

        /// <summary>The number; setting it shows it in the box.</summary>
        public decimal Value
        {
            get { return _value; }
            set
            {
                _value = value;
                Text = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>The smallest number accepted.</summary>
        public decimal Minimum { get; set; }

        /// <summary>The largest number accepted.</summary>
        public decimal Maximum { get; set; }

        /// <summary>
        /// Accepts a number (point or comma as decimal separator), limited to Minimum..Maximum.
        /// </summary>
        internal override bool Accept(string typed)
        {
            decimal number;
            if (!decimal.TryParse((typed ?? string.Empty).Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return false;
            }
            _value = Math.Max(Minimum, Math.Min(Maximum, number));
            Text = _value.ToString(CultureInfo.InvariantCulture);
            return true;
        }
    }
}
