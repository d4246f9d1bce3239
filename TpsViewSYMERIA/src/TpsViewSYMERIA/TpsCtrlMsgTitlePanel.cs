/*
 * Shows the latest message from the shared MessageHandling source as a coloured title bar, and
 * owns a details control that opens and closes beside it. Message events may arrive on any thread;
 * they are moved to the UI thread, then either hide the bar or go through UpdateMessage, which
 * picks colour and icon from the message type, writes the title and passes the whole message to
 * the details control. The details control is added to this panel's parent on the first update or
 * tap, so the panel must already have a parent by then. The details control reports its pull-down
 * state back, and the small icon follows it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace TpsViewSYMERIA
{
    internal class TpsCtrlMsgTitlePanel : TpsCtrlTitlePanel
    {
        private IContainer components = null;
        /// <summary>
        /// Created once in the constructor with this panel as owner, and later added to the
        /// parent's controls rather than this panel's.
        /// </summary>
        private TpsCtrlMsgDetails _frmDetails;
        /// <summary>
        /// Held around the attach-and-toggle step in the click handler, and set to null in Dispose.
        /// </summary>
        private object _objLock = new object();

        #region Constructor, Destructor, Dispose

        /// <summary>
        /// The bar starts hidden and stays so until a message with a non-blank header arrives.
        /// Because the subscription is to a static event, that event keeps this panel reachable
        /// until Dispose unsubscribes.
        /// </summary>
        public TpsCtrlMsgTitlePanel()
        {
            try
            {
                //init all. For control viewing in form design view.
                this.InitializeComponent();

                //add Eventhandler for MessageChanged
                TpsViewSYMERIA.MessageHandling.MessageChanged += new EventHandler<MessageChangedEventArgs>(this.MessageHandling_MessageChanged);

                //Hide the control, therewill be no messages
                this.Hide();

                //create the details control
                if (this._frmDetails == null)
                {
                    _frmDetails = new TpsCtrlMsgDetails(this);
                    // A double-click on the details control toggles it the same way a click on the
                    // bar does.
                    _frmDetails.DoubleClick += new EventHandler(this.MessageTitlePanel_Click);
                    _frmDetails.PullDownIconChanged += new EventHandler<PullDownIconEventArgs>(_frmDetails_PullDownIconChanged);
                }
                
                //init the Details control, start hidden
                _frmDetails.Visible = false;

                //RXSEQ-666
                _picInfo.SelectedStateIndex = -1;

            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "MessageTitlePanel", ex);
                // The bare throw rethrows after the failure has been passed to ReThrowException,
                // keeping the original stack trace.
                throw;
            }
        }

        #region Dispose
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void Dispose(bool disposing)
        {
            //remove eventhandler
            try
            {
                // Removing a new delegate instance works because delegates compare equal on target
                // and method, so this undoes the constructor's subscription.
                TpsViewSYMERIA.MessageHandling.MessageChanged -= new EventHandler<MessageChangedEventArgs>(this.MessageHandling_MessageChanged);

                if (_frmDetails != null)
                {
                    _frmDetails.DoubleClick -= new EventHandler(this.MessageTitlePanel_Click);
                    _frmDetails.PullDownIconChanged -= new EventHandler<PullDownIconEventArgs>(_frmDetails_PullDownIconChanged);
                    _frmDetails.Dispose();
                    _frmDetails = null;
                }

                _objLock = null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "Dispose", ex);
            }
            
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion 
        #endregion //Constructor, Destructor

        #region Public Methods

        /// <summary>
        /// Updates the message, either clears it, or sets it.
        /// </summary>
        /// <param name="msg"></param>
        private void UpdateMessage(IntMsgData msg)
        {  
            try
            {
                //add the details control to the controls
                if (_frmDetails.Parent == null)
                {
                    // The first update adds the details control as a sibling of this panel. With
                    // no parent yet, this throws NullReferenceException, which is only logged
                    // below and leaves the bar as it was.
                    this.Parent.Controls.Add(_frmDetails);
                }

                // A null or whitespace-only header means there is nothing to show, so both
                // controls are hidden without looking at the message type.
                if (msg.Message.Header != null)
                {
                    //see if there is content to show
                    if (msg.Message.Header.Trim() != string.Empty)
                    {
                        //msg we always show the info picture 
                        _picInfo.Visible = true;

                        //set backcolor depending on message type
                        if (msg.Message.MsgType == MsgType.Error)
                        {   
                            this.BackColor = Color.OrangeRed;
                            this.Icon = DRAVEVIO.Robotics.Tps.Drawing.TpsIcon.Error;
                        }
                        else if (msg.Message.MsgType == MsgType.Warning)
                        {
                            this.BackColor = Color.Yellow;
                            this.Icon = DRAVEVIO.Robotics.Tps.Drawing.TpsIcon.Warning;
                        }
                        else if ((msg.Message.MsgType == MsgType.Info) || //RXSEQ-464
                                 (msg.Message.MsgType == MsgType.None))
                        {
                            this.BackColor = Color.LightGreen;
                            this.Icon = DRAVEVIO.Robotics.Tps.Drawing.TpsIcon.Info;
                        }
                        else if (msg.Message.MsgType == MsgType.Gui)
                        {
                            // Gui messages drop the pull-down icon and close any open details,
                            // leaving only the title line.
                            this.BackColor = Color.Cyan;
                            this.Icon = DRAVEVIO.Robotics.Tps.Drawing.TpsIcon.Info;
                            _picInfo.Visible = false; //don't show info icon
                            _frmDetails.Hide();//close details automatically
                        }
                        else //unknown message
                        {
                            // An unrecognised type hides everything and returns before the title
                            // or details are changed.
                            this.Hide();
                            _frmDetails.Hide();
                            return;
                        }

                        //first clear the title, 
                        //then update the message, then show it
                        if (msg.Message.Number > 0)
                        {
                            // Number 41 with header "Motor off" gives " 41 Motor off"; a number of
                            // 0 or less leaves it out, giving " Motor off". The invariant culture
                            // keeps the number's text the same on every locale.
                            this.Title = string.Format(CultureInfo.InvariantCulture, " {0} {1}", 
                                                       msg.Message.Number, msg.Message.Header);
                        }
                        else
                        {
                            this.Title = string.Format(CultureInfo.InvariantCulture, " {0}", msg.Message.Header);
                        }

                        //details
                        this._frmDetails.WriteMessage(msg);

                        this.Show();
                        this.BringToFront();

                        //WriteMessage is overridden in TpsCtrlMsgDetail to update the messages, but for 'Gui' messages
                        //we need to refresh the control.
                        if (msg.Message.MsgType == MsgType.Gui)
                        {
                            this.Refresh();
                        }
                    }
                    //if we don't have a header, we hide the messagewindow
                    //(remember that message can have header = null)
                    else
                    {
                        this.Hide();
                        _frmDetails.Hide();
                    }
                }
                else
                {
                    this.Hide();
                    _frmDetails.Hide();
                }
            }
            catch (ObjectDisposedException ex)
            {
                // A disposed or missing control is only logged. Any other error hides both
                // controls first and is then rethrown to the caller.
                ExceptionHandler.HandleException(this, "UpdateMessage", ex);
            }
            catch (NullReferenceException ex)
            {
                ExceptionHandler.HandleException(this, "UpdateMessage", ex);
            }
            catch (Exception ex)
            {
                this.Hide();
                _frmDetails.Hide();
                ExceptionHandler.ReThrowException(this, "UpdateMessage", ex);
                throw;
            }
        }

        #region ClearMessage
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void ClearMessage()
        {
            try
            {
                // Clearing takes the same path as an update, so the parent attach and the hide
                // rules apply. Anything UpdateMessage rethrows is logged here and does not reach
                // the caller.
                UpdateMessage(IntMsgData.Empty);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "ClearMessage", ex);
            }
        }

        #endregion ClearMessage
        #endregion Public Methods

        #region Component Designer generated code
        /// <summary>
        /// Picture states 0 and 1 hold the two pull-down images, and the undefined state has no
        /// image. A click on the icon is wired to the same toggle as a click on the bar.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TpsCtrlMsgTitlePanel));
            DRAVEVIO.Robotics.Tps.Windows.Forms.StateObject resource = new DRAVEVIO.Robotics.Tps.Windows.Forms.StateObject(0);
            DRAVEVIO.Robotics.Tps.Windows.Forms.StateObject resource1 = new DRAVEVIO.Robotics.Tps.Windows.Forms.StateObject(1);
            DRAVEVIO.Robotics.Tps.Windows.Forms.StateObject resource2 = new DRAVEVIO.Robotics.Tps.Windows.Forms.StateObject(null);

            this._picInfo = new DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox();
            this.SuspendLayout();
            // 
            // _picInfo
            // 
            this._picInfo.AllowMultipleStates = true;
            this._picInfo.BackColor = System.Drawing.Color.Transparent;
            this._picInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._picInfo.Font = TpsFont.Font12b;
            this._picInfo.Image = ((System.Drawing.Image)(resources.GetObject("_picInfo.Image")));
            this._picInfo.Location = new System.Drawing.Point(615, 0);
            this._picInfo.Size = new System.Drawing.Size(23, 23);
            this._picInfo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            resource.Add("Image", ((System.Drawing.Bitmap)(resources.GetObject("_picInfo.States"))));
            resource1.Add("Image", ((System.Drawing.Bitmap)(resources.GetObject("_picInfo.States1"))));
            this._picInfo.States.Add(resource);
            this._picInfo.States.Add(resource1);
            this._picInfo.TabIndex = 0;
            resource2.Add("Image", null);
            this._picInfo.UndefinedState = resource2;
            this._picInfo.Click += new System.EventHandler(this.MessageTitlePanel_Click);
            // 
            // TpsCtrlMsgTitlePanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this._picInfo);
            this.Click += new System.EventHandler(this.MessageTitlePanel_Click);
            this.ResumeLayout(false);
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void MessageHandling_MessageChanged(object sender, MessageChangedEventArgs e)
        {
            try
            {
                // Invoke runs this same handler on the UI thread and blocks the raising thread
                // until it returns. The return stops the first call from running the body a second
                // time.
                if (this.InvokeRequired == true)
                {
                    EventHandler<MessageChangedEventArgs> d = new EventHandler<MessageChangedEventArgs>(MessageHandling_MessageChanged);
                    
                    object[] param = new object[] { sender, e };
                    Invoke(d, param);
                    return;
                }

                // When ShowMessage is false, both controls are hidden whatever the message holds.
                if (e.ShowMessage)
                {
                    UpdateMessage(e.Message);
                }
                else
                {
                    this.Hide();
                    _frmDetails.Hide();
                }
            }
            catch (ObjectDisposedException)
            {
                //If SYMERIA is closing, this control has been disposed
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(this, "_rapKernel_MessageChanged", exception);
            }
        }
        #endregion

        private DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox _picInfo;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void MessageTitlePanel_Click(object sender, EventArgs e)
        {
            try
            {
                // Adds the details control if no update has done so yet, then flips it between
                // open and closed. With no parent, the resulting exception is logged and nothing
                // toggles.
                lock (this._objLock)
                {
                    //add the details control to the controls
                    if (_frmDetails.Parent == null)
                    {
                        this.Parent.Controls.Add(_frmDetails);
                    }
                    
                    _frmDetails.InvertMsgDetails();                    
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "MessageTitlePanel_Click", ex);
            }
        }

        /// <summary>
        /// Make sure the right icon is shown when the update event is received.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _frmDetails_PullDownIconChanged(object sender, PullDownIconEventArgs e)
        {
            try
            {
                // An iconStatus of -1 hides the icon. Any other value selects that picture state,
                // and only 0 and 1 are set up in InitializeComponent. If that fails, the catch
                // goes back to -1, the imageless undefined state.
                if (e.iconStatus == -1)
                {
                    _picInfo.Visible = false;
                }
                else
                {
                    _picInfo.Visible = true;
                    _picInfo.SelectedStateIndex = e.iconStatus;
                }

                _picInfo.Invalidate();
            }
            catch (Exception ex)
            {
                //RXSEQ-666 default is empty
                _picInfo.SelectedStateIndex = -1;

                ExceptionHandler.HandleException(this, "_frmDetails_PullDownIconChanged", ex);
            }
        }
    }
}
