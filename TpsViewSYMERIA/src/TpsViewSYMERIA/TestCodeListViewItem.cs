/*
 * Represents one numbered check code as a list row that compares an expected code with a live
 * controller signal and shows the result as an icon. The constructor looks the signal up by name;
 * when the signal exists, the row subscribes to its Changed event. Each change is moved onto the
 * list view's thread, where the icon is recomputed and SignalValueChanged is raised. Setting
 * TestCode or calling Clear also recomputes the icon, Deactivate and Activate detach and reattach
 * the subscription, and Dispose detaches and releases the signal.
 */
#region using directives
using System;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using ListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;
#endregion

namespace TpsViewSYMERIA
{
    internal class TestCodeListViewItem : ListViewItem, ITpsViewActivation
    {
        #region common data
        private Signal _theSignal;
        private DravevioController _dravevioCtrl;
        /// <summary>
        /// Expected code; -1 marks an unused check code and -9999 is what Clear stores.
        /// </summary>
        private Int64 _lngTestCode;
        private readonly int _iNumber;
        #endregion
        #region constructor
        public TestCodeListViewItem(int number,int codeValue ,string signalName)
        {
            try
            {
                _dravevioCtrl = DravevioController.GetInstance();
                _iNumber = number;
                _lngTestCode = codeValue;
                _theSignal = _dravevioCtrl.GetSignal(signalName);
                Text = number.ToString(System.Globalization.CultureInfo.InvariantCulture);
                // Without a signal the row shows the not-defined text, has no icon and never
                // subscribes, and TestCode assignments are ignored.
                if (_theSignal == null)
                {
                    ImageIndex = -1;
                    SubItems.Add(GRM.GetString("TXT_NOT_DEFINED"));
                }
                else
                {
                    SubItems.Add(codeValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    Activate();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "TestCodeListViewItem", ex);
                throw;
            }
        }
        #endregion

        #region events

        public event EventHandler SignalValueChanged;
        #endregion
        #region events handling
        /// <summary>
        /// Chooses the icon: 1 when the expected code equals the signal value or is -1, 0 when a
        /// positive code differs, and none otherwise. Example: code 5 with signal 5 gives 1, code 5
        /// with signal 3 gives 0, and code 0 with signal 3 gives no icon.
        /// </summary>
        private void UpDateValue()
        {
            try
            {
                // Exact match
                if ((Math.Abs(_lngTestCode-_theSignal.Value) < float.Epsilon) || (_lngTestCode == -1))
                {
                    ImageIndex = 1;
                }
                    // Not a match!
                else if (_lngTestCode > 0)
                {
                    ImageIndex = 0;
                }
                else
                {
                    ImageIndex = -1;
                }
                // Repaints the list so the new icon shows; a row not yet added to a list has no
                // ListView.
                if (ListView != null) ListView.Invalidate();

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "UpDateValue", ex);
            }
        }

        public void Clear()
        {
            try
            {
                // -9999 is neither -1 nor positive, so unless the signal itself reads -9999 the
                // icon is removed.
                if (_theSignal != null)
                {
                    _lngTestCode = -9999;
                    SubItems[1].Text = string.Empty;
                    UpDateValue();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "Clear", ex);
            }
        }

        private void _signal_Changed(object sender, SignalChangedEventArgs e)
        {
            try
            {
                // Changes that arrive while the row is not in a list are dropped, including the
                // SignalValueChanged notification.
                if (ListView != null)
                {
                    if (ListView.InvokeRequired)
                    {
                        // Invoke runs this handler again on the list's thread and waits for it;
                        // the return stops the off-thread call from updating as well.
                        ListView.Invoke(new SignalChangedEventHandler(_signal_Changed),
                                        new object[] {sender, e});
                        return;
                    }
                    UpDateValue();
                    if (SignalValueChanged != null)
                    {
                        SignalValueChanged(sender, e);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "_signal_Changed", ex);
            }
        }
        #endregion
        #region public properties
        public int TestCodeNo
        {
            get { return _iNumber; }
        }
        public Int64 TestCode
        {
            get
            {
                return _lngTestCode;
            }
            set
            {
                try
                {
                    if (_theSignal != null)
                    {
                        _lngTestCode = value;
                        // Reads back through TestCode, so -1 shows the unused text instead of the
                        // number.
                        SubItems[1].Text = TestCode == -1
                                               ? GRM.GetString("TXT_PART_UNUSED")
                                               : _lngTestCode.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        UpDateValue();
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(this, "TestCode.set", ex);
                }
            }
        }
        public Int64 SignalValue
        {
            get
            {

                if (_theSignal != null)
                {
                    // The cast to Int64 drops any fractional part of the signal value; -1 is
                    // returned when no signal was found.
                    return (Int64)_theSignal.Value;
                }
                else
                {
                    return -1;
                }
            }
        }
        #endregion
        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_theSignal != null)
                {
                    // The handler is detached before the signal is released.
                    _theSignal.Changed -= _signal_Changed;
                    _theSignal.Dispose();
                    _theSignal = null;
                }
                _dravevioCtrl = null; ;
            }
            base.Dispose(disposing);
        }
        #endregion
        #region ITpsViewActivation Members

        public void Activate()
        {
            try
            {
                if (_theSignal != null)
                {
                    _theSignal.Changed += _signal_Changed;
                    UpDateValue();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "Activate", ex);
            }
        }

        /// <summary>
        /// Only detaches the handler; the signal stays allocated so Activate can reattach it.
        /// </summary>
        public void Deactivate()
        {
            try
            {
                if (_theSignal != null)
                {
                    _theSignal.Changed -= _signal_Changed;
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
