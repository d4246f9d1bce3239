/*
 * Keeps a list of at most eight ExternalApplication entries and makes them act as one. The Boolean
 * constructor fills the list from the keys APP1 to APP8 and keeps only entries that pass
 * validation; Add appends valid entries one at a time. Every kept entry has its ApplicationClosed
 * event wired to a private handler, which re-raises this class's own ApplicationClosed. Activate
 * and Deactivate are passed to each entry in list order. Dispose unhooks and disposes every entry
 * and then nulls the list, so it must be the last call made on an instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Security.Cryptography;
using System.IO;
using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Resources;


namespace TpsViewSYMERIA
{
    /// <summary>
    /// Read and supply information about all defined external views.
    /// </summary>
    public class ExternalApplications : IDisposable, ITpsViewActivation
    {
        // Event to indicate that an external application closed
        public event EventHandler<EventArgs> ApplicationClosed;

        //Applications List
        private Collection<ExternalApplication> _applications;

        /// <summary>
        /// Raises the <see cref="ApplicationClosed" /> event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void OnApplicationClosed(EventArgs e)
        {
            try
            {
                // The delegate is copied to a local before the null test, so a subscriber that
                // detaches between the test and the call cannot cause a call through null.
                EventHandler<EventArgs> eventHandler = ApplicationClosed;
                if (eventHandler != null)
                    eventHandler(this, e);
            }
            catch (Exception ex)
            {
                // A subscriber's exception stops here, so it never reaches the entry that raised
                // the close.
                ExceptionHandler.HandleException(this, "OnApplicationClosed", ex);
            }
        }
        #region "Constructor"
        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalApplications" /> class.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public ExternalApplications()
        {
            try
            {
                // The list is created here because the Boolean constructor chains to this one and
                // fills the same list.
                _applications = new Collection<ExternalApplication>();
                _applications.Clear();
            }
            catch (Exception ex)
            {
                ErrLog.WriteToLog(ErrorCategory.Info, "ExternalApplications.ctor", ex);
                ExceptionHandler.HandleException(this, "ExternalApplications", ex);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalApplications" /> class.
        /// </summary>
        /// <param name="appsFromSystemParameter">if set to <c>true</c> [apps from system parameter].</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public ExternalApplications(Boolean appsFromSystemParameter)
            : this()
        {
            try
            {
                // With false the list stays empty and grows only through Add.
                if (appsFromSystemParameter)
                    ReadGeneralApplications();
            }
            catch (Exception ex)
            {
                // Exceptions that ReadGeneralApplications rethrows are logged and handled here, so
                // construction still finishes and keeps any entries added before the failure.
                ErrLog.WriteToLog(ErrorCategory.Info, "ExternalApplications.ctor", ex);
                ExceptionHandler.HandleException(this, "ExternalApplications", ex);
            }
        }
        #endregion ''Constructor''

        #region "Properties"
        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <value>The count.</value>
        public Int32 Count
        {
            get
            {
                // Add and ReadGeneralApplications never hold more than eight entries, so the cap
                // matches the list size; for example, three entries give 3.
                return Math.Min(_applications.Count, 8);
            }
        }

        /// <summary>
        /// Gets the <see cref="TpsViewSYMERIA.ExternalApplication"/> with the specified index.
        /// </summary>
        /// <value></value>
        public ExternalApplication this[Int32 index]
        {
            get
            {
                try
                {
                    // The bounds come from the list itself, not from Count; an index out of range
                    // returns null instead of throwing, so index 5 with three entries gives null.
                    if (_applications != null && index >= 0 && index < _applications.Count)
                        return _applications[index];
                }
                catch (Exception ex)
                {
                    // The handler records the error first, then the bare throw rethrows it with
                    // its original stack.
                    ExceptionHandler.ReThrowException(this, "this.get", ex);
                    throw;
                }
                return null;
            }
        }
        #endregion ''Properties''

        #region "Methods"
        /// <summary>
        /// Add a custom application.
        /// </summary>
        /// <param name="app">The app.</param>
        /// <returns>
        /// 	<c>true</c> if succeeded; otherwise, <c>false</c>.
        /// </returns>
        public Boolean Add(ExternalApplication app)
        {
            // The result stays false when the app is invalid or the list already holds eight
            // entries.
            Boolean isAddSucceed = false;

            //Deal with the case when there is no element
            if (_applications.Count == 0)
            {
                // An invalid app is neither stored nor subscribed, so nothing has to be undone.
                if (app.IsValid)
                {
                    _applications.Add(app);
                    app.ApplicationClosed += ApplicationApplicationClosed;

                    isAddSucceed = true;
                }
            }
            else if (_applications.Count < 8)
            {
                // With three entries a valid app becomes the fourth; with eight the call returns
                // false and the app is left untouched.
                if (app.IsValid)
                {
                    _applications.Add(app);
                    app.ApplicationClosed += ApplicationApplicationClosed;

                    //Deal with the case when there is two applications and use another application to validate firstly
                    //added one. The reason of adding this justification is because we set four tabs for some external applications.
                    if (2 == _applications.Count)
                    {
                        // Validate the first one
                        _applications[0].ValidateMenuName(true);
                        // When the second entry arrives, the first is validated again with
                        // ValidateMenuName(true); if it now fails it is dropped, so the list goes
                        // from 2 to 1, the new app moves to index 0 and the call still returns
                        // true.
                        if (!_applications[0].IsValid)
                        {
                            // Unsubscribing before removal stops the dropped entry from forwarding
                            // closes to this class; a new delegate over the same method removes
                            // the earlier subscription.
                            _applications[0].ApplicationClosed -= new EventHandler<EventArgs>(ApplicationApplicationClosed);
                            _applications[0].Dispose();
                            _applications.RemoveAt(0);
                        }
                    }

                    isAddSucceed = true;
                }
            }

            return isAddSucceed;
        }

        /// <summary>
        /// Clear all data.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        void Clear()
        {
            try
            {
                // Remove events and dispose
                if (_applications != null)
                {
                    // Each entry is unhooked before it is disposed, so a close raised during its
                    // disposal is not forwarded to subscribers.
                    foreach (ExternalApplication app in _applications)
                    {
                        app.ApplicationClosed -= ApplicationApplicationClosed;
                        app.Dispose();
                    }
                    // Emptying the list after disposal keeps disposed entries from being reached
                    // again through the indexer, Activate or Deactivate.
                    _applications.Clear();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "Clear", ex);
            }
        }

        /// <summary>
        /// Read the supported application.
        /// </summary>
        void ReadGeneralApplications()
        {

            try
            {
                // Always clear all data before load general application
                _applications.Clear();

                // Initialize 1 to 8 applications
                for (Int32 i = 1; i <= 8; ++i)
                {
                    // Invariant culture keeps the key independent of the pendant's locale; i = 3
                    // gives "APP3".
                    ExternalApplication app = new ExternalApplication(String.Format(CultureInfo.InvariantCulture, "APP{0}", i));
                    // Only entries that pass validation are kept and subscribed.
                    if (app.IsValid)
                    {
                        _applications.Add(app);
                        app.ApplicationClosed += ApplicationApplicationClosed;
                    }
                    else
                        app.Dispose();
                }
            }
            catch (DllNotFoundException ex)
            {
                // A missing DLL or file is handled here and ends the loading loop, keeping the
                // entries added before it; any other exception is rethrown to the constructor.
                ExceptionHandler.HandleException(this, "ExternalApplications.Dllnotfound", ex);
            }
            catch (System.IO.FileNotFoundException ex)
            {
                ExceptionHandler.HandleException(this, "ExternalApplications.FileNotfound", ex);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "ReadGeneralApplications", ex);
                throw;
            }
        }

        /// <summary>
        /// Handles the ApplicationClosed event of the Application control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        void ApplicationApplicationClosed(Object sender, EventArgs e)
        {
            // Wraps the forward so a failure here cannot reach the entry that raised the close.
            try
            {
                // Forwards the event to our subscribers
                OnApplicationClosed(e);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "ApplicationApplicationClosed", ex);
            }
        }
        #endregion //''Methods''

        #region IDisposable Members
        /// <summary>
        /// Releases all resources used by this <see cref="ExternalApplications" /> instance.
        /// </summary>
        public void Dispose()
        {
            // All release work takes the disposing path; the finalizer queue is then told to skip
            // this instance.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected virtual void Dispose(bool disposing)
        {
            // Only the managed list is released, so nothing runs when disposing is false.
            if (disposing)
            {
                // dispose managed resources
                try
                {
                    // Clear checks the list for null, so a second Dispose after the list has been
                    // set to null does nothing further.
                    Clear();
                    _applications = null;
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(this, "Dispose", ex);
                }
            }
        }
        #endregion IDisposable Members

        #region ITpsViewActivation Members
        /// <summary>
        /// Activates this instance.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Activate()
        {
            // An exception from one entry's Activate ends the loop, so entries after it in the
            // list are not activated.
            try
            {
                // Iterate all applications
                foreach (ExternalApplication app in _applications)
                    app.Activate();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "Activate", ex);
            }
        }
        /// <summary>
        /// Deactivates this instance.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Deactivate()
        {
            // As in Activate, an exception from one entry stops the loop, so the entries after it
            // are not deactivated.
            try
            {
                // Iterate all applications
                foreach (ExternalApplication app in _applications)
                    // Send deactivate event to embedded application
                    app.Deactivate();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "Deactivate", ex);
            }
        }
        #endregion ITpsViewActivation Members
    }
}
