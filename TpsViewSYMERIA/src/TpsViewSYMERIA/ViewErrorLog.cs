/*
 * Shows the application's error log as a list of entries beside a details panel for the selected
 * entry. The constructor builds and localises the controls, wires the menu handlers, creates an
 * XmlErrorLog, fills the list through LoadErrorFile and then subscribes to ErrLog.ErrorLogChanged.
 * Loading reads the XML file and appends only entries not yet listed, then picks a row and fills
 * the details through lsvMessages_ItemActivate. A change notification only lights the refresh
 * button, and the user reloads by pressing it. The ErrLog counters NoOfErrorLogs and
 * NoOfReviewedErrorLogs are shared state that decide which row is selected after a load.
 */
namespace TpsViewSYMERIA
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Windows.Forms;
    using DRAVEVIO.Robotics.Helper;

    internal class ViewErrorLog : DRAVEVIO.Robotics.Tps.Windows.Forms.TpsForm
    {
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuRefresh;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuBack;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuGoFirst;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuClear;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuGoLast;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ListView lsvMessages;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader colMsgNo;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader colMsgTime;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader colCategory;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox grpDetails;        
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblDate;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblMessage;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblInfo;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblDateText;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblTimeText;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblMethodNameText;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblMethodName;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblTime;
        private System.ComponentModel.IContainer components = null;
            
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader colMsgDate;        
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox txtMessageText;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox txtInfoText;
        /// <summary>
        /// Source of the listed entries; it is reloaded on every LoadErrorFile call, and Dispose
        /// disposes it and sets it to null.
        /// </summary>
        private XmlErrorLog _xmlErrLog;

        public ViewErrorLog()
        {
            try
            {
                // The info message is shown while the screen is built, and the finally block
                // removes it even if construction fails.
                MessageHandling.ShowInfoMsg(GRM.GetString("TXT_INFO_MESSAGES"));

                this.InitializeComponent();
                this.InitializeText();
  
                // Handlers are attached after InitializeComponent because that is where the menu
                // items are created.
                this.mnuRefresh.Click += new EventHandler(this.mnRefresh_Click);
                this.mnuClear.Click += new EventHandler(this.mnuClear_Click);
                this.mnuBack.Click += new EventHandler(this.mnuBack_Click);
                this.mnuGoFirst.Click += new EventHandler(this.mnuGoFirst_Click);
                this.mnuGoLast.Click += new EventHandler(this.mnuGoLast_Click);

                // Must exist before LoadErrorFile, which reads through it.
                this._xmlErrLog = new XmlErrorLog();

                this.lsvMessages.Items.Clear();
                // Wipes the designer's sample texts from the details labels and boxes before the
                // first entry is shown.
                this.ClearDetails();

                this.LoadErrorFile();

                // Subscribed only after the first load, so a change notification always finds a
                // filled list; Dispose removes this handler again.
                ErrLog.ErrorLogChanged += new EventHandler(this.ErrLog_ErrorLogChanged);

            }
            catch (Exception e)
            {
                // The exception is passed to the handler and then rethrown, so the caller still
                // sees the failed construction.
                DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.ReThrowException(this, "ViewErrorLog", e);
                throw;
            }
            finally
            {

                MessageHandling.ClearInfoMsg();
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls do nothing after the first.
            if (this.IsDisposed == false)
            {
                try
                {
                    if (disposing)
                    {
                        try
                        {
                            // Removing a new delegate instance works because delegates compare
                            // equal by target and method; without this, ErrLog would keep a
                            // reference to the closed form.
                            ErrLog.ErrorLogChanged -= new EventHandler(this.ErrLog_ErrorLogChanged);
                            if (this._xmlErrLog != null)
                            {
                                this._xmlErrLog.Dispose();
                                this._xmlErrLog = null;
                            }
                        }
                        catch (Exception e)
                        {
                            // Failures here are only reported, so the components and the base
                            // class are still disposed.
                            DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.HandleException(this, "Dispose", e);
                        }

                        if (this.components != null)
                        {
                            this.components.Dispose();
                        }
                    }
                }
                finally
                {
                    // The base class is disposed in every case, even if the cleanup above throws.
                    base.Dispose(disposing);
                }
            }
        }
 
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.DateTime.Parse(System.String)")]
        private void LoadErrorFile()
        {
            try
            {
                // Picks the row to select: with unreviewed entries it is the last reviewed one,
                // e.g. 12 logs with 9 reviewed gives index 8; otherwise the current selection is
                // kept, and with no selection it falls back to 0.
                int previousRow = 0;
                if (ErrLog.NoOfErrorLogs != ErrLog.NoOfReviewedErrorLogs)
                {
                    previousRow = ErrLog.NoOfReviewedErrorLogs - 1;
                }
                else if (this.lsvMessages.SelectedIndex > -1)
                {
                    previousRow = this.lsvMessages.SelectedIndex;
                }

                try
                {
                    this._xmlErrLog.LoadXmlFile();

                    // Starting at the current item count means only entries past those already
                    // shown are added, which assumes the XML list keeps earlier entries in the
                    // same order. After the list is cleared, every entry is added again.
                    for (int i = lsvMessages.Items.Count; i < this._xmlErrLog.ErrorMessages.Count; i++)
                    {
                        DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem listViewItem = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem(this._xmlErrLog.ErrorMessages[i].ErrNumber);
                        // Parsed with the current culture and shown as month and day, so 10
                        // December becomes "12-10".
                        DateTime date = DateTime.Parse(this._xmlErrLog.ErrorMessages[i].ErrDate);

                        listViewItem.SubItems.Add(date.ToString("MM-dd", CultureInfo.InvariantCulture));

                        // Cuts the time at its last colon, so "10:30:15" is shown as "10:30". A
                        // time with no colon makes Substring throw, which ends up in the
                        // read-error message below.
                        string time = this._xmlErrLog.ErrorMessages[i].ErrTime.Substring(0, this._xmlErrLog.ErrorMessages[i].ErrTime.LastIndexOf(':'));
                        listViewItem.SubItems.Add(time);

                        listViewItem.SubItems.Add(this._xmlErrLog.ErrorMessages[i].ErrCategory);

                        // The Tag carries the whole message so lsvMessages_ItemActivate can show
                        // its details without looking it up again.
                        listViewItem.Tag = this._xmlErrLog.ErrorMessages[i];
                        this.lsvMessages.Items.Add(listViewItem);
                    }
                    if (previousRow > -1 && previousRow < this.lsvMessages.Items.Count)
                    {
                        this.lsvMessages.SelectedIndex = previousRow;
                        lsvMessages.EnsureVisible(previousRow);
                    }
                    else if (this.lsvMessages.Items.Count > 0)
                    {
                        this.lsvMessages.SelectedIndex = 0;
                    }
                    // Fills the details panel for the row just selected in code.
                    this.lsvMessages_ItemActivate(this, EventArgs.Empty);
                    // Marks every entry as reviewed and dims the refresh button until
                    // ErrLog_ErrorLogChanged reports new errors.
                    ErrLog.NoOfReviewedErrorLogs = ErrLog.NoOfErrorLogs;
                    this.mnuRefresh.Image = null;
                    this.mnuRefresh.Enabled = false;
                }
                catch (Exception e)
                {
                    ErrLog.ShowErrorMessage(this, ErrorCategory.Info, "ErrorLogView.LoadErrorFile", GRM.GetString("TXT_ERR_LOGFILE_READ"), e);
                }
                finally
                {
                    // Runs whether or not the load failed, so Clear is offered only while the list
                    // has entries.
                    mnuClear.Enabled = (this.lsvMessages.Items.Count > 0);
                }
            }
            catch (Exception e)
            {
                DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.ReThrowException(this, "LoadErrorFile", e);
                throw;
            }
        }

        private void ClearDetails()
        {
            this.lblDateText.Text = string.Empty;
            this.lblTimeText.Text = string.Empty;
            this.txtMessageText.Text = string.Empty;
            this.txtInfoText.Text = string.Empty;
            this.lblMethodNameText.Text = string.Empty;
        }

        /// <summary>
        /// Flattens text onto one line: line breaks and tabs become spaces, "ü" becomes "ue", and
        /// runs of spaces shrink to one.
        /// </summary>
        private static string CleanUpString(string text)
        {
            System.Text.StringBuilder Text = new System.Text.StringBuilder(text);
            Text.Replace("\n", " ");
            Text.Replace("\r", " ");
            Text.Replace("\t", " ");
            Text.Replace("ü", "ue");

            // One Replace pass only halves runs of spaces, e.g. four spaces become two, so the
            // loop repeats until no double space remains; "a\r\n\tb" ends as "a b".
            while (Text.ToString().IndexOf("  ",StringComparison.Ordinal) > -1)
            {
                Text.Replace("  ", " ");
            }
            return Text.ToString();
        }

        /// <summary>
        /// Designer layout of the list, the details panel and the five menu buttons. The captions
        /// set here are replaced by InitializeText, and Back is docked to the right end of the menu
        /// bar.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TpsViewSYMERIA.ViewErrorLog));
            this.mnuRefresh = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.lsvMessages = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListView();
            this.colMsgNo = new DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader();
            this.colMsgDate = new DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader();
            this.colMsgTime = new DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader();
            this.colCategory = new DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader();
            this.grpDetails = new DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox();
            this.txtInfoText = new DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox();
            this.txtMessageText = new DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox();
            this.lblTimeText = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.lblTime = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.lblMethodNameText = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.lblMethodName = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.lblDateText = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.lblMessage = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.lblInfo = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.lblDate = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.mnuGoFirst = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.mnuClear = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.mnuBack = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.mnuGoLast = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.grpDetails.SuspendLayout();
            this.SuspendLayout();
            // 
            // mnuRefresh
            // 
            this.mnuRefresh.Checked = false;
            this.mnuRefresh.DockToRight = false;
            this.mnuRefresh.Enabled = true;
            this.mnuRefresh.Image = null;
            this.mnuRefresh.ImageSelected = null;
            this.mnuRefresh.Index = 3;
            this.mnuRefresh.Pressed = false;
            this.mnuRefresh.Width = 128;
            // 
            // lsvMessages
            // 
            this.lsvMessages.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lsvMessages.Columns.Add(this.colMsgNo);
            this.lsvMessages.Columns.Add(this.colMsgDate);
            this.lsvMessages.Columns.Add(this.colMsgTime);
            this.lsvMessages.Columns.Add(this.colCategory);
            this.lsvMessages.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11;
            this.lsvMessages.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
            this.lsvMessages.ListViewItemFont = 12F;
            this.lsvMessages.Location = new System.Drawing.Point(5, 31);
            this.lsvMessages.ScrollButtonSize = DRAVEVIO.Robotics.Tps.Windows.Forms.ScrollImageSize.Medium;
            this.lsvMessages.ShowSelection = true;
            this.lsvMessages.Size = new System.Drawing.Size(266, 310);
            this.lsvMessages.Sorting = DRAVEVIO.Robotics.Tps.Windows.Forms.SortOrder.None;
            this.lsvMessages.TabIndex = 13;
            this.lsvMessages.TopItemIndex = 0;
            this.lsvMessages.View = System.Windows.Forms.View.Details;
            this.lsvMessages.ItemActivate += new System.EventHandler(this.lsvMessages_ItemActivate);
            // 
            // colMsgNo
            // 
            this.colMsgNo.HeaderSorter = null;
            this.colMsgNo.Text = "No.";
            this.colMsgNo.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colMsgNo.Width = 55;
            // 
            // colMsgDate
            // 
            this.colMsgDate.HeaderSorter = null;
            this.colMsgDate.Text = "Date";
            this.colMsgDate.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.colMsgDate.Width = 48;
            // 
            // colMsgTime
            // 
            this.colMsgTime.HeaderSorter = null;
            this.colMsgTime.Text = "Time";
            this.colMsgTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colMsgTime.Width = 45;
            // 
            // colCategory
            // 
            this.colCategory.HeaderSorter = null;
            this.colCategory.Text = "Category";
            this.colCategory.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.colCategory.Width = 150;
            // 
            // grpDetails
            // 
            this.grpDetails.Controls.Add(this.txtInfoText);
            this.grpDetails.Controls.Add(this.txtMessageText);
            this.grpDetails.Controls.Add(this.lblTimeText);
            this.grpDetails.Controls.Add(this.lblTime);
            this.grpDetails.Controls.Add(this.lblMethodNameText);
            this.grpDetails.Controls.Add(this.lblMethodName);
            this.grpDetails.Controls.Add(this.lblDateText);
            this.grpDetails.Controls.Add(this.lblMessage);
            this.grpDetails.Controls.Add(this.lblInfo);
            this.grpDetails.Controls.Add(this.lblDate);
            this.grpDetails.HorizontalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.HorAlign.Left;
            this.grpDetails.LineStyle = DRAVEVIO.Robotics.Tps.Windows.Forms.LineStyle.Etched;
            this.grpDetails.Location = new System.Drawing.Point(275, 31);
            this.grpDetails.Name = "grpDetails";
            this.grpDetails.Size = new System.Drawing.Size(360, 309);
            this.grpDetails.Title = "Details";
            this.grpDetails.VerticalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.VerAlign.Top;
            // 
            // txtInfoText
            // 
            this.txtInfoText.BackColor = System.Drawing.Color.Silver;
            this.txtInfoText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtInfoText.CaretVisible = false;
            this.txtInfoText.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10;
            this.txtInfoText.Location = new System.Drawing.Point(15, 205);
            this.txtInfoText.Multiline = true;
            this.txtInfoText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;

            this.txtInfoText.SelectionLength = 0;
            this.txtInfoText.SelectionStart = 0;
            this.txtInfoText.SelectionVisible = false;
            this.txtInfoText.Size = new System.Drawing.Size(331, 51);
            this.txtInfoText.TabIndex = 14;
            this.txtInfoText.Text = "textBox2";
            this.txtInfoText.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.txtInfoText.WordWrap = true;
            // 
            // txtMessageText
            // 
            this.txtMessageText.BackColor = System.Drawing.Color.Silver;
            this.txtMessageText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtMessageText.CaretVisible = false;
            this.txtMessageText.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10;
            this.txtMessageText.Location = new System.Drawing.Point(15, 70);
            this.txtMessageText.Multiline = true;
            this.txtMessageText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;

            this.txtMessageText.SelectionLength = 0;
            this.txtMessageText.SelectionStart = 0;
            this.txtMessageText.SelectionVisible = false;
            this.txtMessageText.Size = new System.Drawing.Size(331, 110);
            this.txtMessageText.TabIndex = 13;
            this.txtMessageText.Text = "textBox1";
            this.txtMessageText.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.txtMessageText.WordWrap = true;
            // 
            // lblTimeText
            // 
            this.lblTimeText.BackColor = System.Drawing.Color.Silver;
            this.lblTimeText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblTimeText.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10;
            this.lblTimeText.Location = new System.Drawing.Point(257, 23);
            this.lblTimeText.Multiline = true;
            this.lblTimeText.Size = new System.Drawing.Size(89, 20);
            this.lblTimeText.TabIndex = 9;
            this.lblTimeText.TextAlignment = System.Drawing.ContentAlignment.TopCenter;
            this.lblTimeText.Title = "10:30";
            // 
            // lblTime
            // 
            this.lblTime.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblTime.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
            this.lblTime.Location = new System.Drawing.Point(193, 23);
            this.lblTime.Multiline = true;
            this.lblTime.Size = new System.Drawing.Size(77, 20);
            this.lblTime.TabIndex = 12;
            this.lblTime.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.lblTime.Title = "Time:";
            // 
            // lblMethodNameText
            // 
            this.lblMethodNameText.BackColor = System.Drawing.Color.Silver;
            this.lblMethodNameText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblMethodNameText.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10;
            this.lblMethodNameText.Location = new System.Drawing.Point(15, 280);
            this.lblMethodNameText.Multiline = true;
            this.lblMethodNameText.Size = new System.Drawing.Size(331, 22);
            this.lblMethodNameText.TabIndex = 11;
            this.lblMethodNameText.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.lblMethodNameText.Title = "Method name";
            this.lblMethodNameText.WordWrap = true;
            // 
            // lblMethodName
            // 
            this.lblMethodName.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblMethodName.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
            this.lblMethodName.Location = new System.Drawing.Point(15, 260);
            this.lblMethodName.Multiline = true;
            this.lblMethodName.Size = new System.Drawing.Size(110, 14);
            this.lblMethodName.TabIndex = 10;
            this.lblMethodName.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.lblMethodName.Title = "Source:";
            // 
            // lblDateText
            // 
            this.lblDateText.BackColor = System.Drawing.Color.Silver;
            this.lblDateText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblDateText.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10;
            this.lblDateText.Location = new System.Drawing.Point(83, 23);
            this.lblDateText.Multiline = true;
            this.lblDateText.Size = new System.Drawing.Size(89, 20);
            this.lblDateText.TabIndex = 8;
            this.lblDateText.TextAlignment = System.Drawing.ContentAlignment.TopCenter;
            this.lblDateText.Title = "10.12.2010";
            // 
            // lblMessage
            // 
            this.lblMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblMessage.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
            this.lblMessage.Location = new System.Drawing.Point(15, 52);
            this.lblMessage.Multiline = true;
            this.lblMessage.Size = new System.Drawing.Size(157, 16);
            this.lblMessage.TabIndex = 3;
            this.lblMessage.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.lblMessage.Title = "Message:";
            // 
            // lblInfo
            // 
            this.lblInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblInfo.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
            this.lblInfo.Location = new System.Drawing.Point(15, 190);
            this.lblInfo.Multiline = true;
            this.lblInfo.Size = new System.Drawing.Size(77, 10);
            this.lblInfo.TabIndex = 2;
            this.lblInfo.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.lblInfo.Title = "Info:";
            // 
            // lblDate
            // 
            this.lblDate.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblDate.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
            this.lblDate.Location = new System.Drawing.Point(15, 23);
            this.lblDate.Multiline = true;
            this.lblDate.Size = new System.Drawing.Size(77, 20);
            this.lblDate.TabIndex = 0;
            this.lblDate.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.lblDate.Title = "Date:";
            // 
            // mnuGoFirst
            // 
            this.mnuGoFirst.Checked = false;
            this.mnuGoFirst.DockToRight = false;
            this.mnuGoFirst.Enabled = true;
            this.mnuGoFirst.Image = ((System.Drawing.Image)(resources.GetObject("mnuGoFirst.Image")));
            this.mnuGoFirst.ImageSelected = null;
            this.mnuGoFirst.Index = 0;
            this.mnuGoFirst.Pressed = false;
            this.mnuGoFirst.Width = 128;
            // 
            // mnuClear
            // 
            this.mnuClear.Checked = false;
            this.mnuClear.DockToRight = false;
            this.mnuClear.Enabled = true;
            this.mnuClear.Image = ((System.Drawing.Image)(resources.GetObject("mnuClear.Image")));
            this.mnuClear.ImageSelected = null;
            this.mnuClear.Index = 2;
            this.mnuClear.Pressed = false;
            this.mnuClear.Width = 128;
            // 
            // mnuBack
            // 
            this.mnuBack.Checked = false;
            this.mnuBack.DockToRight = true;
            this.mnuBack.Enabled = true;
            this.mnuBack.Image = ((System.Drawing.Image)(resources.GetObject("mnuBack.Image")));
            this.mnuBack.ImageSelected = null;
            this.mnuBack.Index = 4;
            this.mnuBack.Pressed = false;
            this.mnuBack.Width = 128;
            // 
            // mnuGoLast
            // 
            this.mnuGoLast.Checked = false;
            this.mnuGoLast.DockToRight = false;
            this.mnuGoLast.Enabled = true;
            this.mnuGoLast.Image = ((System.Drawing.Image)(resources.GetObject("mnuGoLast.Image")));
            this.mnuGoLast.ImageSelected = null;
            this.mnuGoLast.Index = 1;
            this.mnuGoLast.Pressed = false;
            this.mnuGoLast.Width = 128;
             
            // 
            // ViewErrorLog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.grpDetails);
            this.Controls.Add(this.lsvMessages);
            this.MainMenu.MenuItems.Add(this.mnuGoFirst);
            this.MainMenu.MenuItems.Add(this.mnuGoLast);
            this.MainMenu.MenuItems.Add(this.mnuClear);
            this.MainMenu.MenuItems.Add(this.mnuRefresh);
            this.MainMenu.MenuItems.Add(this.mnuBack);
            this.Size = new System.Drawing.Size(640, 390);
            this.Text = "Application errors";
            this.Controls.SetChildIndex(this.lsvMessages, 0);
            this.Controls.SetChildIndex(this.grpDetails, 0);
            this.grpDetails.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Replaces the designer's captions with resource strings, so it must run after
        /// InitializeComponent. The value labels are left alone because each selected entry fills
        /// them.
        /// </summary>
        private void InitializeText()
        {
            this.colMsgNo.Text = GRM.GetString("TXT_COL_NUMBER");
            this.colMsgDate.Text = GRM.GetString("TXT_COL_DATE");
            this.colMsgTime.Text = GRM.GetString("TXT_COL_TIME");
            this.colCategory.Text = GRM.GetString("TXT_COL_CATEGORY");

            this.grpDetails.Title = GRM.GetString("TXT_ELV_DETAILS");
            
            this.lblTime.Title = GRM.GetString("TXT_ELV_TIME");
            this.lblMethodName.Title = GRM.GetString("TXT_ELV_SOURCE");
            this.lblMessage.Title = GRM.GetString("TXT_ELV_MESSAGE");
            this.lblInfo.Title = GRM.GetString("TXT_ELV_INFO");
            this.lblDate.Title = GRM.GetString("TXT_ELV_DATE");

            this.Text = GRM.GetString("TXT_ELV_TITLE");
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void ErrLog_ErrorLogChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.InvokeRequired == true)
                {
                    this.Invoke(new EventHandler(this.ErrLog_ErrorLogChanged), new object[] { sender, e });
                    return;
                }

                // Only signals new errors by showing the reload image and enabling Refresh and
                // Clear; the list stays as it is until the user refreshes.
                if (ErrLog.NewErrors == true)
                {
                    this.mnuRefresh.Image = TpsViewSYMERIA.Properties.Resources.reload_25;
                    this.mnuRefresh.Enabled = true;
                    this.mnuClear.Enabled = true;
                    this.Refresh();
                }
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.HandleException(this, "ErrLog_ErrorLogChanged", ex);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void lsvMessages_ItemActivate(object sender, EventArgs e)
        {
            try
            {
                // Cleared first so that a missing selection or Tag leaves an empty panel and not
                // the previous entry.
                this.ClearDetails();
                 
                if (this.lsvMessages.SelectedItem != null && this.lsvMessages.SelectedItem.Tag != null)
                {
                    XmlErrorMessage err = (XmlErrorMessage)this.lsvMessages.SelectedItem.Tag;
                    lblDateText.Text = err.ErrDate;
                    lblTimeText.Text = err.ErrTime;
                    lblMethodNameText.Text = err.ErrMethodName;
 
                    // The info box is shown only when there is info text and at least one message;
                    // otherwise it is hidden and the message box grows from 111 to 181 pixels to
                    // fill its space.
                    if (string.IsNullOrEmpty(err.ErrInfoText) || (string.IsNullOrEmpty(err.ErrMessage1) && string.IsNullOrEmpty(err.ErrMessage2)))
                    {
                        this.lblInfo.Visible = false;
                        this.txtInfoText.Visible = false;
                        this.txtInfoText.Text = string.Empty;
                        this.txtMessageText.Size = new System.Drawing.Size(331, 181);
                    }
                    else
                    {
                        this.lblInfo.Visible = true;
                        this.txtInfoText.Visible = true;                       
                        this.txtMessageText.Size = new System.Drawing.Size(331, 111);
                    }

                    // With neither message set, the info text is shown in the message box and the
                    // info box stays empty.
                    if (string.IsNullOrEmpty(err.ErrMessage1) && string.IsNullOrEmpty(err.ErrMessage2))
                    {
                        this.txtMessageText.Text = CleanUpString(err.ErrInfoText);
                        this.txtInfoText.Text = "";
                    }
                    else 
                    { 
                        // Each part is flattened first, so the blank line between the two messages
                        // is the only line break in the box.
                        this.txtMessageText.Text = string.Format(CultureInfo.InvariantCulture, "{0}\r\n\r\n{1}", CleanUpString(err.ErrMessage1), CleanUpString(err.ErrMessage2));
                        this.txtInfoText.Text = CleanUpString(err.ErrInfoText);
                    }
                }
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.HandleException(this, "lsvMessages_ItemActivate", ex);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void mnRefresh_Click(object sender, EventArgs e)
        {
            try
            {
                MessageHandling.ShowInfoMsg(GRM.GetString("TXT_INFO_MESSAGES"));

                this.mnuRefresh.Enabled = false;
                Cursor.Current = Cursors.WaitCursor;

                this.LoadErrorFile();
            }
            catch (Exception ex)
            {
                // Reports exceptions rethrown from LoadErrorFile's outer handler; read failures
                // are already reported inside it.
                ErrLog.ShowErrorMessage(this, ErrorCategory.General, "ViewErrorLog.mnuRefresh_Click", GRM.GetString("TXT_ERR_UPDATE_DATA"), ex);
            }
            finally
            {
                this.mnuRefresh.Enabled = this.mnuRefresh.Image != null;
                Cursor.Current = Cursors.Default;
                MessageHandling.ClearInfoMsg();
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void mnuClear_Click(object sender, EventArgs e)
        {
            try
            {
                ErrLog.ClearLog();
                this._xmlErrLog.ErrorMessages.Clear();
                this.lsvMessages.Items.Clear();
                this.ClearDetails();
                this.mnuClear.Enabled = false;
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.HandleException(this, "mnuClear_Click", ex);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void mnuGoFirst_Click(object sender, EventArgs e)
        {
            try
            {
                this.lsvMessages.SelectedIndex = 0;
                this.lsvMessages.EnsureVisible(0);
                this.lsvMessages_ItemActivate(sender, e);
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.HandleException(this, "mnuGoFirst_Click", ex);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void mnuGoLast_Click(object sender, EventArgs e)
        {
            try
            {
                this.lsvMessages.SelectedIndex = lsvMessages.Items.Count - 1;
                this.lsvMessages.EnsureVisible(lsvMessages.Items.Count - 1);
                this.lsvMessages_ItemActivate(sender, e);
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.HandleException(this, "mnuGoLast_Click", ex);
            }
        }

         
        /// <summary>
        /// Closes the screen through CloseMe; this starts the Dispose path that unsubscribes from
        /// ErrLog.
        /// </summary>
        private void mnuBack_Click(object sender, EventArgs e)
        {
            this.CloseMe();
        }
    }
}
