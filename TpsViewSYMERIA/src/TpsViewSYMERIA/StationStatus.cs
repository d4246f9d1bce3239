/*
 * Combines three station signals (ready, busy and error) into one status and tells listeners when
 * it changes. The constructor wires all three signals to one shared handler. That handler
 * recomputes the combined status through Value and raises StatusValueChanged only when the result
 * differs from the last one seen. It also raises StatusSignalChanged for every single signal
 * change. Activate and Deactivate pass through to the signals, and Dispose unhooks and releases
 * them. Any signal field may be null, so every member checks it first.
 */
namespace TpsViewSYMERIA
{
    using DRAVEVIO.Robotics.Helper;
    using DRAVEVIO.Robotics.Tps.Resources;
    using DRAVEVIO.Robotics.Tps.Taf;
    using System;
    using System.Diagnostics.CodeAnalysis;

    public class StationStatus : IDisposable, ITpsViewActivation
    {
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public StationStatus(Station station, string readySignals, string busySignals, string errorSignals)
        {
            // If any signal's construction throws, the error is only logged, and the signals not
            // yet built stay null; the null checks in every other member rely on this.
            try
            {
                // Starting from None means the first change to any real status is reported, and a
                // first recompute that still gives None is not.
                this._sstLastStatus = StationStatusType.None;
                this._statusReady = new StationStatusSignal(station, StationStatusType.Ready, readySignals);
                this._statusBusy = new StationStatusSignal(station, StationStatusType.Busy, busySignals);
                this._statusError = new StationStatusSignal(station, StationStatusType.Error, errorSignals);
                // All three signals share one handler, because the handler ignores the sender and
                // recomputes the combined status from all of them.
                this._statusReady.StatusValueChanged += new StationStatusSignal.ValueChanged(this._statusReady_StatusValueChanged);
                this._statusBusy.StatusValueChanged += new StationStatusSignal.ValueChanged(this._statusReady_StatusValueChanged);
                this._statusError.StatusValueChanged += new StationStatusSignal.ValueChanged(this._statusReady_StatusValueChanged);
            }
            catch (Exception exception)
            {
                ErrLog.WriteToLog(ErrorCategory.Startup, "StationStatus.Constructor", exception);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Activate()
        {
            try
            {
                if (this._statusReady != null)
                {
                    this._statusReady.Activate();
                }
                if (this._statusBusy != null)
                {
                    this._statusBusy.Activate();
                }
                if (this._statusError != null)
                {
                    this._statusError.Activate();
                }
                // Raised unconditionally with EventArgs.Empty, so listeners refresh on activation
                // even though _sstLastStatus is neither compared nor updated here.
                if (this.StatusValueChanged != null)
                {
                    this.StatusValueChanged(this, EventArgs.Empty);
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(this, "Activate", exception);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Deactivate()
        {
            try
            {
                if (this._statusReady != null)
                {
                    this._statusReady.Deactivate();
                }
                if (this._statusBusy != null)
                {
                    this._statusBusy.Deactivate();
                }
                if (this._statusError != null)
                {
                    this._statusError.Deactivate();
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(this, "Deactivate", exception);
            }
        }

        /// <summary>
        /// Standard dispose pattern; there is no finalizer, so SuppressFinalize only marks the
        /// object as handled.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (this._statusReady != null)
                    {
                        // The handler is unhooked before the signal is disposed so it cannot call
                        // back into this object during or after release. Setting the field to null
                        // makes a second Dispose skip it and makes the state getters return false.
                        this._statusReady.StatusValueChanged -= new StationStatusSignal.ValueChanged(this._statusReady_StatusValueChanged);
                        this._statusReady.Dispose();
                        this._statusReady = null;
                    }
                    if (this._statusBusy != null)
                    {
                        this._statusBusy.StatusValueChanged -= new StationStatusSignal.ValueChanged(this._statusReady_StatusValueChanged);
                        this._statusBusy.Dispose();
                        this._statusBusy = null;
                    }
                    if (this._statusError != null)
                    {
                        this._statusError.StatusValueChanged -= new StationStatusSignal.ValueChanged(this._statusReady_StatusValueChanged);
                        this._statusError.Dispose();
                        this._statusError = null;
                    }
                }
                catch (Exception exception)
                {
                    ExceptionHandler.HandleException(this, "Dispose", exception);
                }
            }
        }

        /// <summary>
        /// Calls each subscriber separately so one failing handler does not stop the rest; the
        /// exception is handled and the loop continues.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void OnStatusSignalChanged(EventArgs e)
        {
            if (this.StatusSignalChanged != null)
            {
                foreach (Delegate delegate2 in this.StatusSignalChanged.GetInvocationList())
                {
                    EventHandler handler = (EventHandler) delegate2;
                    try
                    {
                        handler(this, e);
                    }
                    catch (ObjectDisposedException)
                    {
                        // An ObjectDisposedException ends the loop, so later subscribers in the
                        // list are not called for this change.
                        break;
                    }
                    catch (Exception exception)
                    {
                        ExceptionHandler.HandleException(this, "OnStationStatusChanged", exception);
                    }
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _statusReady_StatusValueChanged(object sender, EventArgs e)
        {
            try
            {
                StationStatusType type = this.Value;
                // The last status is stored only when someone subscribes to StatusValueChanged, so
                // a listener that subscribes later still gets the next change. StatusSignalChanged
                // below fires on every signal change, even when the combined status stays the
                // same.
                if ((this.StatusValueChanged != null) && (this._sstLastStatus != type))
                {
                    this._sstLastStatus = type;
                    this.StatusValueChanged(this, e);
                }
                this.OnStatusSignalChanged(e);
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(this, "_statusReady_StatusValueChanged", exception);
            }
        }

        /// <summary>
        /// A missing signal reads as false, the same as an inactive one.
        /// </summary>
        public bool ReadyState
        {
            get
            {
                return ((this._statusReady != null) && this._statusReady.Value);
            }
        }

        public bool BusyState
        {
            get
            {
                return ((this._statusBusy != null) && this._statusBusy.Value);
            }
        }

        public bool ErrorState
        {
            get
            {
                return ((this._statusError != null) && this._statusError.Value);
            }
        }

        /// <summary>
        /// False both when the signal is missing and when it reports invalid, so a missing signal
        /// cannot be told apart here from a bad one.
        /// </summary>
        public bool ReadyStateValid
        {
            get
            {
                return ((this._statusReady != null) && this._statusReady.Valid);
            }
        }

        public bool BusyStateValid
        {
            get
            {
                return ((this._statusBusy != null) && this._statusBusy.Valid);
            }
        }

        public bool ErrorStateValid
        {
            get
            {
                return ((this._statusError != null) && this._statusError.Valid);
            }
        }

        /// <summary>
        /// Priority is Error over Busy over Ready. For example, ready and busy both true gives
        /// Busy, and error true gives Error whatever the others are. Any exception falls back to
        /// None.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal StationStatusType Value
        {
            get
            {
                try
                {
                    if (this.ErrorState)
                    {
                        return StationStatusType.Error;
                    }
                    if (this.BusyState)
                    {
                        return StationStatusType.Busy;
                    }
                    if (this.ReadyState)
                    {
                        return StationStatusType.Ready;
                    }
                    return StationStatusType.None;
                }
                catch (Exception exception)
                {
                    ExceptionHandler.HandleException(this, "Value.get", exception);
                    return StationStatusType.None;
                }
            }
        }

        /// <summary>
        /// True only when a signal exists and is invalid. A missing (null) signal is not a
        /// configuration error here, unlike the *StateValid properties, which return false for it.
        /// </summary>
        public bool ConfigError
        {
            get
            {
                if ((this._statusReady != null) && !this._statusReady.Valid)
                {
                    return true;
                }
                if ((this._statusBusy != null) && !this._statusBusy.Valid)
                {
                    return true;
                }
                if ((this._statusError != null) && !this._statusError.Valid)
                {
                    return true;
                }
                return false;
            }
        }

        internal event EventHandler StatusValueChanged;

        public event EventHandler StatusSignalChanged;

        private StationStatusSignal _statusReady;

        private StationStatusSignal _statusBusy;

        private StationStatusSignal _statusError;

        /// <summary>
        /// Last combined status reported through StatusValueChanged; it is compared only in the
        /// shared signal handler.
        /// </summary>
        private StationStatusType _sstLastStatus;
    }
}
