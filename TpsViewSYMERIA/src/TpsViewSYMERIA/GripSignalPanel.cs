/*
 * Shows the state of one gripper's open and close sensor signals as two icons next to a text
 * label. The public AddSignals clears any earlier binding and looks up each signal by name through
 * the shared DravevioController instance. It then sets each icon from the signal's current value and
 * subscribes to that signal's Changed event. Change events are moved onto the UI thread before an
 * icon is updated. Deactivate and Activate drop and restore those subscriptions without releasing
 * the signals, while ClearSignals and Dispose unsubscribe, dispose and forget them.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;


namespace TpsViewSYMERIA
{
    /// <summary>
    /// This class is used for showing grip sensor signals.
    /// </summary>
    internal class GripSignalPanel : TpsControl, ITpsViewActivation
    {
        #region Components
        /// <summary>
        /// Both icons have image states -1, 0, 1, 2 and 3. State 3 and the undefined state carry no
        /// image, so a cleared panel shows no icons.
        /// </summary>
        private DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox _picCloseSensor;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox _picOpenSensor;
        private TpsLabel _lblDescription;
        private IContainer components;
        #endregion
        /// <summary>
        /// Shared controller from DravevioController.GetInstance, used only to look up signals by name;
        /// Dispose sets it to null.
        /// </summary>
        private DravevioController _dravevioCtrl;
        /// <summary>
        /// Null when no open signal is bound. While it is non-null and the view is active,
        /// _sigOpen_Changed is subscribed to its Changed event; _sigClose follows the same rule.
        /// </summary>
        private Signal _sigOpen;
        private Signal _sigClose;

        #region Creates & Disposes
        /// <summary>
        /// Default constructor
        /// </summary>
        public GripSignalPanel()
        {
            // This call is required by the windows form designer.
            try
            {
                // Must run first, because ClearSignals below writes to the label and icons created
                // here.
                InitializeComponent();

                _dravevioCtrl = DravevioController.GetInstance();
                // Starts in the cleared look: an empty label and both icons in state 3, which has
                // no image.
                ClearSignals();
            }
            catch (Exception ex)
            {
                // Reports the failure, then the bare throw rethrows the original exception with
                // its stack intact.
                ExceptionHandler.ReThrowException(this, "GripSignalPanel", ex);
                throw;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void Dispose(bool disposing)
        {
            // Keeps a second Dispose call from repeating the cleanup.
            if (!IsDisposed)
            {
                try
                {
                    if (disposing)
                    {
                        try
                        {
                            // Unsubscribes before disposing so the signal raises no more events
                            // into this panel. The field is then set to null so the handlers and
                            // ClearSignals see nothing bound.
                            if (_sigOpen != null)
                            {
                                _sigOpen.Changed -= _sigOpen_Changed;

                                _sigOpen.Dispose();
                                _sigOpen = null;
                            }

                            if (_sigClose != null)
                            {
                                _sigClose.Changed -= _sigClose_Changed;

                                _sigClose.Dispose();
                                _sigClose = null;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure while releasing the signals is only reported, so the
                            // components and the controller reference are still released below.
                            ExceptionHandler.HandleException(this, "Dispose", ex);
                        }
                        if (components != null)
                        {
                            components.Dispose();
                        }
                        _dravevioCtrl = null;
                    }
                }
                finally
                {
                    // Sits in finally so the base control is disposed even if the cleanup above
                    // throws.
                    base.Dispose(disposing);
                }
            }
        }
        #endregion

        #region Designer
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(GripSignalPanel));
            var StateObject1 = new DRAVEVIO.Robotics.Tps.Windows.Forms.StateObject(-1);
            var StateObject2 = new DRAVEVIO.Robotics.Tps.Windows.Forms.StateObject(0);
            var StateObject3 = new DRAVEVIO.Robotics.Tps.Windows.Forms.StateObject(1);
            var StateObject4 = new DRAVEVIO.Robotics.Tps.Windows.Forms.StateObject(2);
            var StateObject5 = new DRAVEVIO.Robotics.Tps.Windows.Forms.StateObject(3);
            var StateObject6 = new DRAVEVIO.Robotics.Tps.Windows.Forms.StateObject(null);
            var StateObject7 = new DRAVEVIO.Robotics.Tps.Windows.Forms.StateObject(-1);
            var StateObject8 = new DRAVEVIO.Robotics.Tps.Windows.Forms.StateObject(0);
            var StateObject9 = new DRAVEVIO.Robotics.Tps.Windows.Forms.StateObject(1);
            var StateObject10 = new DRAVEVIO.Robotics.Tps.Windows.Forms.StateObject(2);
            var StateObject11 = new DRAVEVIO.Robotics.Tps.Windows.Forms.StateObject(3);
            var StateObject12 = new DRAVEVIO.Robotics.Tps.Windows.Forms.StateObject(null);
            this._lblDescription = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this._picOpenSensor = new DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox();
            this._picCloseSensor = new DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox();
            this.SuspendLayout();
            // 
            // _lblDescription
            // 
            this._lblDescription.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10;
            this._lblDescription.Location = new System.Drawing.Point(60, 7);
            this._lblDescription.Size = new System.Drawing.Size(85, 17);
            this._lblDescription.TabIndex = 2;
            this._lblDescription.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
            this._lblDescription.Title = "tpsLabel1";
            this._lblDescription.WordWrap = true;
            // 
            // _picOpenSensor
            // 
            this._picOpenSensor.AllowMultipleStates = true;
            this._picOpenSensor.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            this._picOpenSensor.Image = ((System.Drawing.Image)(resources.GetObject("_picOpenSensor.Image")));
            this._picOpenSensor.Location = new System.Drawing.Point(30, 1);
            this._picOpenSensor.Size = new System.Drawing.Size(28, 28);
            this._picOpenSensor.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            StateObject1.Add("Image", ((System.Drawing.Bitmap)(resources.GetObject("_picOpenSensor.States"))));
            StateObject2.Add("Image", ((System.Drawing.Bitmap)(resources.GetObject("_picOpenSensor.States1"))));
            StateObject3.Add("Image", ((System.Drawing.Bitmap)(resources.GetObject("_picOpenSensor.States2"))));
            StateObject4.Add("Image", ((System.Drawing.Bitmap)(resources.GetObject("_picOpenSensor.States3"))));
            StateObject5.Add("Image", null);
            this._picOpenSensor.States.Add(StateObject1);
            this._picOpenSensor.States.Add(StateObject2);
            this._picOpenSensor.States.Add(StateObject3);
            this._picOpenSensor.States.Add(StateObject4);
            this._picOpenSensor.States.Add(StateObject5);
            this._picOpenSensor.TabIndex = 1;
            StateObject6.Add("Image", null);
            this._picOpenSensor.UndefinedState = StateObject6;
            // 
            // _picCloseSensor
            // 
            this._picCloseSensor.AllowMultipleStates = true;
            this._picCloseSensor.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            this._picCloseSensor.Image = ((System.Drawing.Image)(resources.GetObject("_picCloseSensor.Image")));
            this._picCloseSensor.Location = new System.Drawing.Point(1, 1);
            this._picCloseSensor.Size = new System.Drawing.Size(28, 28);
            this._picCloseSensor.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            StateObject7.Add("Image", ((System.Drawing.Bitmap)(resources.GetObject("_picCloseSensor.States"))));
            StateObject8.Add("Image", ((System.Drawing.Bitmap)(resources.GetObject("_picCloseSensor.States1"))));
            StateObject9.Add("Image", ((System.Drawing.Bitmap)(resources.GetObject("_picCloseSensor.States2"))));
            StateObject10.Add("Image", ((System.Drawing.Bitmap)(resources.GetObject("_picCloseSensor.States3"))));
            StateObject11.Add("Image", null);
            this._picCloseSensor.States.Add(StateObject7);
            this._picCloseSensor.States.Add(StateObject8);
            this._picCloseSensor.States.Add(StateObject9);
            this._picCloseSensor.States.Add(StateObject10);
            this._picCloseSensor.States.Add(StateObject11);
            this._picCloseSensor.TabIndex = 3;
            StateObject12.Add("Image", null);
            this._picCloseSensor.UndefinedState = StateObject12;
            // 
            // GripSignalPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this._picCloseSensor);
            this.Controls.Add(this._lblDescription);
            this.Controls.Add(this._picOpenSensor);
            this.Size = new System.Drawing.Size(145, 30);
            this.ResumeLayout(false);

        }
        #endregion

        #region Functions
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void AddSignals(string openSignal, string closeSignal, string text)
        {
            try
            {
                // Remove old events if any
                if (_sigOpen != null || _sigClose != null)
                {
                    // Detaches and disposes the previous signals first; otherwise their handlers
                    // would keep updating the icons for the old sensor.
                    ClearSignals();
                }


                // With neither name given, no label text is set and no signal is bound, so the
                // panel keeps the look ClearSignals or an earlier call left.
                if (string.IsNullOrEmpty(openSignal) && string.IsNullOrEmpty(closeSignal))
                {
                    return;
                }

                _lblDescription.Text = text;

                // Handle open signal
                if (string.IsNullOrEmpty(openSignal))
                {
                    // State 2 marks a side with no signal configured, which differs from -1 for a
                    // name the controller returned no signal for.
                    _picOpenSensor.SelectedStateValue = 2;
                }
                else
                {
                    try
                    {
                        // A lookup that throws is logged and ignored below. The open icon then
                        // keeps its previous state, and the close signal is still processed.
                        _sigOpen = _dravevioCtrl.GetSignal(openSignal);

                        if (_sigOpen == null)
                        {
                            _picOpenSensor.SelectedStateValue = -1;
                        }
                        else
                        {
                            // The current value picks the state directly: a value of 1 selects
                            // state 1 and a value of 0 selects state 0. The subscription comes
                            // after the read so that later changes reach _sigOpen_Changed.
                            _picOpenSensor.SelectedStateValue = (int)_sigOpen.Value;
                            _sigOpen.Changed += new SignalChangedEventHandler(_sigOpen_Changed);
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrLog.WriteToLog(ErrorCategory.Ignore, "GripSignalPanel", string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_OPEN_SIGNAL"), openSignal), ex);
                    }
                }
                // Raises the icon above overlapping controls and forces a repaint with its new
                // state.
                _picOpenSensor.BringToFront();
                _picOpenSensor.Invalidate();

                // Handle close signal
                if (string.IsNullOrEmpty(closeSignal))
                {
                    _picCloseSensor.SelectedStateValue = 2;
                }
                else
                {
                    try
                    {
                        // Same handling as the open signal: an empty name gives state 2, a null
                        // result gives -1, and otherwise the icon shows the live value and a
                        // Changed subscription is added.
                        _sigClose = _dravevioCtrl.GetSignal(closeSignal);

                        if (_sigClose == null)
                        {
                            _picCloseSensor.SelectedStateValue = -1;
                        }
                        else
                        {
                            _picCloseSensor.SelectedStateValue = (int)_sigClose.Value;
                            _sigClose.Changed += new SignalChangedEventHandler(_sigClose_Changed);
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrLog.WriteToLog(ErrorCategory.Ignore, "GripSignalPanel", string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_CLOSE_SIGNAL"), closeSignal), ex);
                    }
                }
                _picCloseSensor.BringToFront();
                _picCloseSensor.Invalidate();

                // Repaints the whole panel so the new label text shows.
                Invalidate();
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "AddSignals", ex);
                throw;
            }
        }

        public void AddSignals(GripSensor sensor, int sensorNo)
        {
            try
            {
                // An empty sensor unbinds everything instead of keeping the old signals.
                if (sensor.Equals(GripSensor.Empty))
                {
                    ClearSignals();
                }
                else if (string.IsNullOrEmpty(sensor.Label))
                {
                    // Without a label, the text comes from the TXT_GRIP_SENSOR resource formatted
                    // with sensorNo. For sensorNo 2, that resource text is used with 2 filled in.
                    AddSignals(sensor.OpenSignal, sensor.CloseSignal, string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_GRIP_SENSOR"), sensorNo));
                }
                else
                {
                    AddSignals(sensor.OpenSignal, sensor.CloseSignal, sensor.Label);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "AddSignals", ex);
                throw;
            }
        }

        public void ClearSignals()
        {
            try
            {
                if (_sigOpen != null)
                {
                    // Uses the same unsubscribe-then-dispose order as Dispose. When no signals are
                    // bound, it only resets the label and icons.
                    _sigOpen.Changed -= _sigOpen_Changed;

                    _sigOpen.Dispose();
                    _sigOpen = null;
                }
                if (_sigClose != null)
                {
                    _sigClose.Changed -= _sigClose_Changed;

                    _sigClose.Dispose();
                    _sigClose = null;
                }

                _lblDescription.Text = "";
                // State 3 has no image, so both icons vanish until new signals are bound.
                _picCloseSensor.SelectedStateValue = 3;
                _picOpenSensor.SelectedStateValue = 3;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "ClearSignals", ex);
                throw;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _sigOpen_Changed(object sender, SignalChangedEventArgs e)
        {
            try
            {
                // Changed can be raised off the UI thread. Invoke reruns this handler on the
                // thread that owns the control and waits until it finishes.
                if (InvokeRequired)
                {
                    Invoke(new SignalChangedEventHandler(_sigOpen_Changed), new object[] { sender, e });
                    return;
                }

                // Checks the field again, because ClearSignals or Dispose may have released the
                // signal after the event was raised.
                if (_sigOpen != null)
                {
                    _picOpenSensor.SelectedStateValue = (int)_sigOpen.Value;
                    _picOpenSensor.Invalidate();
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (NullReferenceException)
            {
            }
            catch (Exception ex)
            {
                // ObjectDisposedException and NullReferenceException above are dropped without a
                // report. Any other exception goes to ExceptionHandler and is not rethrown, so
                // nothing propagates back into the signal's event source.
                ExceptionHandler.HandleException(this, "_sigOpen_Changed", ex);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _sigClose_Changed(object sender, SignalChangedEventArgs e)
        {
            try
            {
                // Same thread handling and checks as _sigOpen_Changed, applied to the close icon.
                if (InvokeRequired)
                {
                    Invoke(new SignalChangedEventHandler(_sigClose_Changed), new object[] { sender, e });
                    return;
                }

                if (_sigClose != null)
                {
                    _picCloseSensor.SelectedStateValue = (int)_sigClose.Value;
                    _picCloseSensor.Invalidate();
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (NullReferenceException)
            {
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "_sigClose_Changed", ex);
            }
        }
        #endregion

        #region Activation
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Activate()
        {
            try
            {
                // Resubscribes the handlers on signals still held after Deactivate. Each call adds
                // one more subscription, so calls must alternate with Deactivate, or the handler
                // runs more than once per change.
                if (_sigOpen != null)
                {
                    _picOpenSensor.SelectedStateValue = (int)_sigOpen.Value;
                    _picOpenSensor.Invalidate();
                    _sigOpen.Changed += new SignalChangedEventHandler(_sigOpen_Changed);
                }

                if (_sigClose != null)
                {
                    _picCloseSensor.SelectedStateValue = (int)_sigClose.Value;
                    _picCloseSensor.Invalidate();
                    _sigClose.Changed += new SignalChangedEventHandler(_sigClose_Changed);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "Activate", ex);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Deactivate()
        {
            try
            {
                // Removes only the subscriptions. The signals stay bound, and the icons keep their
                // last state while inactive.
                if (_sigOpen != null)
                {
                    _sigOpen.Changed -= _sigOpen_Changed;
                }

                if (_sigClose != null)
                {
                    _sigClose.Changed -= _sigClose_Changed;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "Deactivate", ex);
            }
        }
        #endregion
    }
}
