/*
 * Builds the text of a task message, tints and sizes a pull-down panel for it, and decides whether
 * the panel is shown. WriteMessage stores the message and fills the text box and signal label. It
 * picks a colour, counts lines with CountTextLines and hands off to SetMsgWindowSize. That method
 * picks one of five Setup methods by whether an image, an OK button and signal text are present.
 * Two flags, _bShowMsgDetails and _bShowButtonDetails, are toggled by InvertMsgDetails and read by
 * WriteMessage and OnPullDownIconChanged to decide visibility and the icon status sent to the
 * title bar. Both OK buttons clear the stored message and tell the parent title panel.
 */
using System;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Text;
using System.ComponentModel;
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace TpsViewSYMERIA
{
    /// <summary>
    /// Shows the details of the current task message.
    /// </summary>
    internal class TpsCtrlMsgDetails : TpsControl
    {
        #region Further IDE Generated Fields

        /// <summary>
        /// _btnOK1 sits in the full-size panel below the text. _btnOK2 is the only visible control
        /// in the small 64 by 60 panel used for an empty OK message. Both run btnOK_Click.
        /// </summary>
        private DRAVEVIO.Robotics.Tps.Windows.Forms.Button _btnOK1;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.Button _btnOK2;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox _picMsgImage;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox _txtMessage;
        private System.Windows.Forms.Panel _panExpectedSignals;
        private TpsLabel _lblExpectedSignals;
        private TpsLabel _lblSignalState;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #endregion

        #region Further TPS Generated Fields

        private bool _bShowMsgDetails;               // Flag which indicates if message details should be displayed
        private bool _bShowButtonDetails;            // Flag which indicates if message detalils should be displayed, if "OK"-button is clicked
        /// <summary>
        /// True when the current message has no text, no signal text and no shown image; it starts
        /// true before any message is written.
        /// </summary>
        private bool _bEmptyMessage;
        /// <summary>
        /// The last message passed to WriteMessage, read again by InvertMsgDetails,
        /// OnPullDownIconChanged and btnOK_Click.
        /// </summary>
        private IntMsgData _msg;
        private readonly RapidKernel _rapKernel;
        /// <summary>
        /// Title panel asked to clear its message when OK is pressed; btnOK_Click checks it for
        /// null before use.
        /// </summary>
        private readonly TpsCtrlMsgTitlePanel _parent;
        #endregion

        #region PullDownIconChanged Event

        /// <summary>
        /// Occurs when the icon in the title panel should be changed
        /// </summary>
        internal event EventHandler<PullDownIconEventArgs> PullDownIconChanged;

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void OnPullDownIconChanged()
        {
            try
            {
                // Nothing is computed when no handler is attached.
                if (PullDownIconChanged != null)
                {
                    int status;
                    // Checks run in order and the first match wins. An OK message whose TaskIndex
                    // is not 21 follows _bShowButtonDetails and gives 1 before emptiness is
                    // tested. Any OK message with _bShowButtonDetails off gives 0 at the second
                    // check. Only after those does an empty message give -1, and any other message
                    // follows _bShowMsgDetails. Example: an OK message with TaskIndex 21 and
                    // _bShowButtonDetails false gives 0 from the second branch.
                    if (_bShowButtonDetails && _msg.Buttons == MsgButton.OK && _msg.TaskIndex != 21)
                    {
                        status = 1;
                    }
                    else if (!_bShowButtonDetails && _msg.Buttons == MsgButton.OK)
                    {
                        status = 0;
                    }
                    else if (_bEmptyMessage)
                    {
                        status = -1;
                    }
                    else if (_bShowMsgDetails)
                    {
                        status = 1;
                    }
                    else
                    {
                        status = 0;
                    }

                    PullDownIconChanged(this, new PullDownIconEventArgs(status));
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "OnPullDownIconChanged", ex);
            }
        }
        #endregion

        #region Message Details Member Function

        /// <summary>
        /// Does all of the setup; the public constructor chains here and only adds the parent. The
        /// panel starts hidden, with message details off and button details on. As a result, the
        /// first OK message whose TaskIndex is not 21 is shown straight away by WriteMessage.
        /// </summary>
        private TpsCtrlMsgDetails()
        {
            try
            {
                InitializeComponent();

                _lblSignalState.Text = GRM.GetString("TXT_MSG_SIGNAL_STATE");

                Visible = false;
                _bEmptyMessage = true;
                _bShowMsgDetails = false;
                _bShowButtonDetails = true;

                _msg = IntMsgData.Empty;
                _rapKernel = RapidKernel.GetInstance();
            }
            catch (Exception ex)
            {
                // The handler is told of the failure and the exception is then rethrown, so
                // construction fails instead of returning a half-built control.
                ExceptionHandler.ReThrowException(this, "MessageDetails", ex);
                throw;
            }
        }

        public TpsCtrlMsgDetails(TpsCtrlMsgTitlePanel titelPanel)
            : this()
        {
            _parent = titelPanel;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void WriteMessage(IntMsgData msg)
        {
            try
            {
                _msg = msg;
                // Captured before Visible is changed below, because an explicit Refresh is only
                // needed when the panel was already on screen.
                bool bRefresh = Visible;

                // Sub-header, message text and info are joined with a blank line between them.
                // Example: no sub-header, text "T" and info "I" give "T\r\n\r\nI".
                StringBuilder builder = new StringBuilder();
                if (!string.IsNullOrEmpty(msg.SubHeader))
                {
                    builder.Append(msg.SubHeader);
                    builder.Append("\r\n\r\n");
                }
                builder.Append(msg.Message.Text);
                if (!string.IsNullOrEmpty(msg.Info))
                {
                    if (!string.IsNullOrEmpty(msg.Message.Text) || !string.IsNullOrEmpty(msg.SubHeader))
                    {
                        builder.Append("\r\n\r\n");
                    }
                    builder.Append(msg.Info);
                }
                _txtMessage.Text = builder.ToString();
                // Signal text is only evaluated when a kernel instance exists and the message
                // carries signal info. An empty label later hides the signal panel through
                // SetMsgWindowSize.
                _lblExpectedSignals.Text = _rapKernel == null || string.IsNullOrEmpty(msg.SignalInfo) ? string.Empty : _rapKernel.EvaluateSignalInfo(msg);

                Color color;

                // Error, warning, and info or general messages each get their own tint. Any other
                // type hides the panel and returns before the size is set and before the icon
                // event is raised, so the title bar icon is not updated for it.
                if (msg.Message.MsgType == MsgType.Error)
                {
                    color = Color.FromArgb(0xFF, 0x80, 0x80);
                }
                else if (msg.Message.MsgType == MsgType.Warning)
                {
                    color = Color.FromArgb(0xFF, 0xFF, 0x80);
                }
                else if (msg.Message.MsgType == MsgType.Info || msg.Message.MsgType == MsgType.General)
                {
                    color = Color.FromArgb(0xC0, 0xFF, 0xC0);
                }
                else
                {
                    Visible = false;
                    SendToBack();
                    _bEmptyMessage = true;
                    return;
                }
                SetBackColor(color);

                // Computed before SetMsgWindowSize because SetupTextButtonWindow reads
                // _bEmptyMessage to choose the small OK-only layout. SetMsgWindowSize may compute
                // it again when the named image can't be loaded.
                int lineCount = CountTextLines(_txtMessage.Text);
                _bEmptyMessage = lineCount == 0 && String.IsNullOrEmpty(_lblExpectedSignals.Text) && String.IsNullOrEmpty(msg.Message.ImageName);

                SetMsgWindowSize(msg, lineCount);

                // Raised after sizing so the status uses the final _bEmptyMessage.
                OnPullDownIconChanged();
                // Shown when details are on and there is content, or for an OK message with
                // TaskIndex other than 21 while button details are on. The second case shows even
                // an empty message, which then uses the small OK-only panel.
                if ((_bShowMsgDetails && !_bEmptyMessage) ||
                    (_bShowButtonDetails && msg.Buttons == MsgButton.OK && _msg.TaskIndex != 21))
                {
                    Visible = true;
                    if (bRefresh)
                    {
                        Refresh();
                    }
                    BringToFront();
                }
                else
                {
                    Visible = false;
                    SendToBack();
                }
            }
            catch (ObjectDisposedException ex)
            {
                // A disposed control is only reported, without touching Visible.
                ExceptionHandler.HandleException(this, "WriteMessage", ex);
            }
            catch (Exception ex)
            {
                // Any other failure hides the panel so a half-updated message is not left showing.
                Visible = false;
                SendToBack();

                ExceptionHandler.HandleException(this, "WriteMessage", ex);
            }
        }


        /// <summary>
        /// The panel and all its child surfaces take the same colour.
        /// </summary>
        private void SetBackColor(Color color)
        {
            BackColor = color;
            _txtMessage.BackColor = color;
            _panExpectedSignals.BackColor = color;
            _lblExpectedSignals.BackColor = color;
            _lblSignalState.BackColor = color;
        }
        #endregion

        #region More Private Functions

        /// <summary>
        /// The image layout is used when the named image loads; otherwise a text layout is chosen
        /// by whether an OK button and signal text are present. Failures are rethrown to
        /// WriteMessage.
        /// </summary>
        private void SetMsgWindowSize(IntMsgData msg, int lineCount)
        {
            try
            {
                bool bShowSignals = !String.IsNullOrEmpty(_lblExpectedSignals.Text);
                bool bShowButton = msg.Buttons == MsgButton.OK;

                if (!string.IsNullOrEmpty(msg.Message.ImageName))
                {
                    _picMsgImage.Image = GRM.GetImage(msg.Message.ImageName);
                    if (_picMsgImage.Image != null)
                    {
                        SetupImageWindow(bShowButton, bShowSignals, lineCount);
                        return;
                    }
                    else
                    {
                        // An image was named but not loaded, so emptiness is judged again without
                        // the image and the text layouts below are used.
                        _bEmptyMessage = lineCount == 0 && !bShowSignals;
                    }
                }

                if (bShowButton && bShowSignals)
                {
                    SetupTextButtonSignalWindow(lineCount);
                }
                else if (bShowButton)
                {
                    SetupTextButtonWindow(lineCount);
                }
                else if (bShowSignals)
                {
                    SetupTextSignalWindow(lineCount);
                }
                else
                {
                    SetupTextWindow(lineCount);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "SetMsgWindowSize", ex);
                throw;
            }
        }

        /// <summary>
        /// Estimates display lines: one for the first line and one for each "\r\n". Each break also
        /// adds one more for every full 50 characters before it. Example: 120 characters, then
        /// "\r\n", then "ok" give 1 + 1 + 121/50 = 4. Null or empty gives 0.
        /// </summary>
        private static int CountTextLines(string value)
        {
            try
            {
                if (string.IsNullOrEmpty(value))
                {
                    return 0;
                }

                const int LineWidth = 50;

                int lineCount = 1;
                int idx = 0;
                int lastIndex = 0;

                do
                {
                    // The +1 turns a miss (-1) into 0, which ends the loop, and starts the next
                    // search just past the '\r'.
                    idx = value.IndexOf("\r\n", idx, StringComparison.Ordinal) + 1;
                    if (idx > 0)
                    {
                        lineCount++;
                        int lineLen = (idx - lastIndex) / LineWidth;
                        if (lineLen > 0)
                        {
                            lineCount += lineLen;
                        }
                        lastIndex = idx;
                    }
                }
                while (idx > 0);

                return lineCount;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException("TpsCtrlMsgDetails", "CountTextLines", ex);
                throw;
            }
        }

        /// <summary>
        /// Uses a full-width panel at the left edge, with the picture on the left and the text
        /// moved to x 230. The text height, and the line count at which scrolling turns on, shrink
        /// as the signal panel and OK button take space at the bottom.
        /// </summary>
        private void SetupImageWindow(bool bShowButton, bool bShowSignals, int lineCount)
        {
            try
            {
                Location = new Point(0, 26);
                Size = new Size(640, 320);
                _txtMessage.Left = 230;
                _txtMessage.Visible = true;
                _picMsgImage.Visible = true;
                _panExpectedSignals.Visible = bShowSignals;

                _btnOK1.Visible = bShowButton;
                _btnOK2.Visible = false;

                if (bShowButton && bShowSignals)
                {
                    _txtMessage.Height = 200;
                    _panExpectedSignals.Location = new Point(225, 217);
                    _btnOK1.Location = new Point(380, 270);
                    _txtMessage.ScrollBars = lineCount > 10 ? ScrollBars.Vertical : ScrollBars.None;
                }
                else if (bShowButton)
                {
                    _txtMessage.Height = 254;                    
                    _btnOK1.Location = new Point(380, 270);
                    _txtMessage.ScrollBars = lineCount > 12 ? ScrollBars.Vertical : ScrollBars.None;
                }
                else if (bShowSignals)
                {
                    _txtMessage.Height = 250;
                    _panExpectedSignals.Location = new Point(225, 267);
                    _txtMessage.ScrollBars = lineCount > 12 ? ScrollBars.Vertical : ScrollBars.None;
                }
                else
                {
                    _txtMessage.Height = 300;
                    _txtMessage.ScrollBars = lineCount > 15 ? ScrollBars.Vertical : ScrollBars.None;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "SetupImageWindow", ex);
                throw;
            }
        }

        /// <summary>
        /// Text only: the panel height follows the text, 20 px per line, up to 15
        /// lines. Example: 5 lines give a 100 px text box and a 120 px panel. Above 15 lines the
        /// text box is 300 px and scrolls.
        /// </summary>
        private void SetupTextWindow(int lineCount)
        {
            try
            {
                _panExpectedSignals.Visible = false;
                _picMsgImage.Visible = false;
                _btnOK1.Visible = false;
                _btnOK2.Visible = false;

                Location = new Point(220, 26);
                Size = new Size(419, 320);
                _txtMessage.Left = 10;
                _txtMessage.Visible = true;
                _txtMessage.Height = lineCount > 15 ? 300 : lineCount * 20;

                Height = _txtMessage.Height + 20;

                _txtMessage.ScrollBars = lineCount > 15 ? ScrollBars.Vertical : ScrollBars.None;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "SetupTextWindow", ex);
                throw;
            }
        }

        /// <summary>
        /// Text plus signals: 72 px under the text hold the signal panel, placed 53 px above the
        /// bottom. Example: 4 lines give 80 px of text, a 152 px panel and signals at y 99.
        /// </summary>
        private void SetupTextSignalWindow(int lineCount)
        {
            try
            {
                _panExpectedSignals.Visible = true;
                _picMsgImage.Visible = false;
                _btnOK1.Visible = false;
                _btnOK2.Visible = false;

                Location = new Point(220, 26);
                Size = new Size(419, 320);
                _txtMessage.Left = 10;
                _txtMessage.Visible = true;
                _txtMessage.Height = lineCount > 12 ? 248 : lineCount * 20;

                Height = _txtMessage.Height + 72;
                _panExpectedSignals.Location = new Point(5, Height - 53);

                _txtMessage.ScrollBars = lineCount > 12 ? ScrollBars.Vertical : ScrollBars.None;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "SetupTextSignalWindow", ex);
                throw;
            }
        }

        /// <summary>
        /// An empty message shows only the small OK button, in a 64 by 60 panel at the right.
        /// Otherwise the text sits above the OK button at x 160, with 58 px of extra height.
        /// Example: 3 lines give 60 px of text, a 118 px panel and the button at y 68.
        /// </summary>
        private void SetupTextButtonWindow(int lineCount)
        {
            try
            {
                _panExpectedSignals.Visible = false;
                _picMsgImage.Visible = false;

                if (_bEmptyMessage)
                {
                    Location = new Point(576, 26);
                    Size = new Size(64, 60);
                    _txtMessage.Visible = false;
                    _btnOK1.Visible = false;
                    _btnOK2.Visible = true;
                }
                else
                {
                    _btnOK1.Visible = true;
                    _btnOK2.Visible = false;

                    Location = new Point(220, 26);
                    Size = new Size(419, 320);
                    _txtMessage.Left = 10;
                    _txtMessage.Visible = true;
                    _txtMessage.Height = lineCount > 13 ? 262 : lineCount * 20;

                    Height = _txtMessage.Height + 58;
                    _btnOK1.Location = new Point(160, Height - 50);

                    _txtMessage.ScrollBars = lineCount > 13 ? ScrollBars.Vertical : ScrollBars.None;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "SetupTextButtonWindow", ex);
                throw;
            }
        }

        /// <summary>
        /// Text, signals and button: 111 px under the text hold the signal panel 103 px above the
        /// bottom and the button 50 px above it. Above 10 lines the text box is fixed at 209 px and
        /// scrolls.
        /// </summary>
        private void SetupTextButtonSignalWindow(int lineCount)
        {
            try
            {
                _panExpectedSignals.Visible = true;
                _picMsgImage.Visible = false;
                _btnOK1.Visible = true;
                _btnOK2.Visible = false;

                Location = new Point(220, 26);
                Size = new Size(419, 320);
                _txtMessage.Left = 10;
                _txtMessage.Visible = true;
                _txtMessage.Height = lineCount > 10 ? 209 : lineCount * 20;

                Height = _txtMessage.Height + 111;
                _panExpectedSignals.Location = new Point(5, Height - 103);
                _btnOK1.Location = new Point(160, Height - 50);

                _txtMessage.ScrollBars = lineCount > 10 ? ScrollBars.Vertical : ScrollBars.None;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "SetupTextButtonSignalWindow", ex);
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Invert the Details of the Message Box
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void InvertMsgDetails()
        {
            try
            {
                // For an OK message with TaskIndex not 21, both flags are toggled together.
                // Otherwise only the details flag toggles, and turning it on also turns button
                // details back on.
                if (_msg.Buttons == MsgButton.OK && _msg.TaskIndex != 21)
                {
                    _bShowButtonDetails = !_bShowButtonDetails;
                    _bShowMsgDetails = _bShowButtonDetails;
                }
                else
                {
                    _bShowMsgDetails = !_bShowMsgDetails;

                    if (_bShowMsgDetails)
                    {
                        _bShowButtonDetails = true;
                    }
                }

                // Same visibility rule as in WriteMessage, applied to the stored message without
                // rebuilding the layout.
                if ((_bShowButtonDetails && _msg.Buttons == MsgButton.OK && _msg.TaskIndex != 21) ||
                    (_bShowMsgDetails && !_bEmptyMessage))
                {
                    Visible = true;
                    BringToFront();
                }
                else
                {
                    Visible = false;
                    SendToBack();
                }

                OnPullDownIconChanged();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "ShowMsgDetails.set", ex);
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The IsDisposed check makes a second call do nothing, and base.Dispose runs in
            // finally even if disposing the components throws.
            if (!IsDisposed)
            {
                try
                {
                    if (disposing)
                    {
                        if (components != null)
                        {
                            components.Dispose();
                        }
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }

        /// <summary>
        /// Passes a double click on the message text on as a double click of this control.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _txtMessage_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                // Raises this control's own DoubleClick, so a handler attached to the panel also
                // reacts when the text box is double-clicked.
                OnDoubleClick(e);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "_txtMessage_DoubleClick", ex);
            }
        }

        #region IDE Generated Code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TpsCtrlMsgDetails));
            _txtMessage = new DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox();
            _picMsgImage = new DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox();
            _btnOK1 = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
            _btnOK2 = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
            _panExpectedSignals = new System.Windows.Forms.Panel();
            _lblExpectedSignals = new TpsLabel();
            _lblSignalState = new TpsLabel();
            _panExpectedSignals.SuspendLayout();
            SuspendLayout();
            // 
            // _txtMessage
            // 
            _txtMessage.BorderStyle = BorderStyle.None;
            _txtMessage.CaretVisible = false;
            _txtMessage.Font = TpsFont.Font11;
            _txtMessage.Location = new Point(230, 9);
            _txtMessage.Multiline = true;
            _txtMessage.ScrollBars = ScrollBars.Vertical;
            _txtMessage.SelectionLength = 0;
            _txtMessage.SelectionStart = 0;
            _txtMessage.SelectionVisible = false;
            _txtMessage.Size = new Size(400, 185);
            _txtMessage.TabIndex = 5;
            _txtMessage.Text = "";
            _txtMessage.TextAlign = HorizontalAlignment.Center;
            _txtMessage.WordWrap = true;
            _txtMessage.DoubleClick += _txtMessage_DoubleClick;
            // 
            // _picMsgImage
            // 
            _picMsgImage.BorderStyle = BorderStyle.None;
            _picMsgImage.Font = TpsFont.Font12b;
            _picMsgImage.Image = null;
            _picMsgImage.Location = new Point(9, 9);
            _picMsgImage.Size = new Size(185, 300);
            _picMsgImage.SizeMode = PictureBoxSizeMode.StretchImage;
            _picMsgImage.TabIndex = 6;
            // 
            // _btnOK1
            // 
            _btnOK1.BackColor = SystemColors.Control;
            _btnOK1.BackgroundImage = null;
            _btnOK1.BorderStyle = BorderStyle.Fixed3D;
            _btnOK1.Font = TpsFont.Font12b;
            _btnOK1.Image = ((Image)(resources.GetObject("_btnOK1.Image")));
            _btnOK1.Location = new Point(380, 270);
            _btnOK1.Size = new Size(100, 42);
            _btnOK1.TabIndex = 7;
            _btnOK1.Text = "";
            _btnOK1.TextAlign = ContentAlignmentDRAVEVIO.MiddleCenter;
            _btnOK1.Visible = false;
            _btnOK1.Click += btnOK_Click;
            // 
            // _btnOK2
            // 
            _btnOK2.BackColor = SystemColors.Control;
            _btnOK2.BackgroundImage = null;
            _btnOK2.BorderStyle = BorderStyle.Fixed3D;
            _btnOK2.Font = TpsFont.Font12b;
            _btnOK2.Image = ((Image)(resources.GetObject("_btnOK2.Image")));
            _btnOK2.Location = new Point(8, 8);
            _btnOK2.Size = new Size(48, 44);
            _btnOK2.TabIndex = 8;
            _btnOK2.Text = "";
            _btnOK2.TextAlign = ContentAlignmentDRAVEVIO.MiddleCenter;
            _btnOK2.Visible = false;
            _btnOK2.Click += btnOK_Click;
            // 
            // _panExpectedSignals
            // 
            _panExpectedSignals.Controls.Add(_lblExpectedSignals);
            _panExpectedSignals.Controls.Add(_lblSignalState);
            _panExpectedSignals.Location = new Point(225, 200);
            _panExpectedSignals.Name = "_panExpectedSignals";
            _panExpectedSignals.Size = new Size(410, 45);
            // 
            // _lblExpectedSignals
            // 
            _lblExpectedSignals.BorderStyle = BorderStyle.None;
            _lblExpectedSignals.Font = TpsFont.Font10;
            _lblExpectedSignals.Location = new Point(5, 23);
            _lblExpectedSignals.Multiline = true;
            _lblExpectedSignals.Size = new Size(400, 18);
            _lblExpectedSignals.TabIndex = 12;
            _lblExpectedSignals.TextAlignment = ContentAlignment.TopCenter;
            _lblExpectedSignals.Title = "Expected signals";
            // 
            // _lblSignalState
            // 
            _lblSignalState.BorderStyle = BorderStyle.None;
            _lblSignalState.Font = TpsFont.Font10b;
            _lblSignalState.Location = new Point(5, 2);
            _lblSignalState.Multiline = true;
            _lblSignalState.Size = new Size(400, 18);
            _lblSignalState.TabIndex = 11;
            _lblSignalState.TextAlignment = ContentAlignment.TopCenter;
            _lblSignalState.Title = "Expected signal state:";
            // 
            // TpsCtrlMsgDetails
            // 
            AutoScaleMode = AutoScaleMode.Inherit;
            BackColor = Color.LightGray;
            Controls.Add(_panExpectedSignals);
            Controls.Add(_btnOK2);
            Controls.Add(_btnOK1);
            Controls.Add(_picMsgImage);
            Controls.Add(_txtMessage);
            Location = new Point(220, 26);
            Size = new Size(640, 320);
            _panExpectedSignals.ResumeLayout(false);
            ResumeLayout(false);

        }
        #endregion
       
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // The parent title panel, when present, clears its own display first; clearing the
                // task message then brings up the next message, if any.
                if (_parent != null)
                {
                    _parent.ClearMessage();
                }

                MessageHandling.ClearTaskMessage(_msg);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "btnOK_Click", ex);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                base.OnPaint(e);
                // Draws two black frames. The outer one lies on the edge, with width and height
                // minus 1 so the right and bottom lines stay inside; the inner one is inset by 3
                // px.
                Rectangle r1 = new Rectangle(0, 0, Size.Width - 1, Size.Height - 1);
                e.Graphics.DrawRectangle(DRAVEVIO.Robotics.Helper.Pens.Black, r1);

                Rectangle r2 = new Rectangle(3, 3, Size.Width - 7, Size.Height - 7);
                e.Graphics.DrawRectangle(DRAVEVIO.Robotics.Helper.Pens.Black, r2);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "OnPaint", ex);
            }
        }
    }
}
