/*
 * Carries the icon status computed by OnPullDownIconChanged in TpsCtrlMsgDetails, one of -1, 0 or
 * 1, to subscribers of PullDownIconChanged.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace TpsViewSYMERIA
{
    /// <summary>
    /// Event data for a change of the pull down icon.
    /// </summary>
    internal class PullDownIconEventArgs : EventArgs
    {
        private int _iconStatus;
        /// <summary>
        /// Holds the actual display status as an int
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames")]
        public int iconStatus
        {
            get
            {
                return this._iconStatus;
            }
            // The setter is private, so the status is fixed when the object is built and receivers
            // can only read it.
            private set
            {
                this._iconStatus = value;
            }
        }

        /// <summary>
        /// Default PullDownIconEventArgs Ctor
        /// </summary>
        /// <param name="status">new pulldown menu status for the pull down icon</param>
		public PullDownIconEventArgs(int status)
        {
            iconStatus = status;
        }
    }
}
