/*
 * Draws one station tile into an off-screen bitmap and copies that bitmap to the screen on each
 * paint. OnResize works out the square drawing area and every destination rectangle, and it must
 * run before OnPaint has a buffer to draw into. Station events flow through
 * _station_StationDataChanged, which copies the station's flags, picks the status frame image and
 * sets _bChanged. Setting _bChanged makes the next OnPaint rebuild the buffer. Otherwise OnPaint
 * only copies the existing buffer. Activate and Deactivate add and remove the station event
 * subscription, and Dispose removes it and releases the images.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Taf;

namespace TpsViewSYMERIA
{
    /// <summary>
    /// Tile control that also takes part in view activation. Every setter that changes what is
    /// drawn must set _bChanged, or OnPaint keeps copying the old buffer.
    /// </summary>
    internal class TpsCtrlStationPanel : Panel, ITpsViewActivation
    {
        private const int FixedIconSize = 70;
        private const int DistanceToTop = 2;

        /// <summary>
        /// Colour keys for DrawImage: white pixels of the frame image and magenta pixels of the
        /// station and error images are left undrawn, so they show as transparent.
        /// </summary>
        private System.Drawing.Imaging.ImageAttributes _attrImagesWhite;
        private System.Drawing.Imaging.ImageAttributes _attrImagesMagenta;
        private System.Drawing.Font _fntTextFont;
        private bool _bRobotInside;
        /// <summary>
        /// Dirty flag. When true, OnPaint redraws the whole buffer and then clears the flag.
        /// </summary>
        private bool _bChanged;
        /// <summary>
        /// Readonly and set only by the public constructor, so a tile built through the protected
        /// constructor never draws the status frame or the robot marker.
        /// </summary>
        private readonly bool _bShowFrames;
        private int _iOffsetBGX;
        private int _iOffsetBGY;
        /// <summary>
        /// Cached text origin in buffer pixels. A value of -1 means "measure again on the next
        /// paint"; OnResize resets it after the buffer width changes.
        /// </summary>
        private float _fTextPosX = -1, _fTextPosY = -1;

        /// <summary>
        /// Off-screen image that OnPaint draws into. It is only created in OnResize, once a usable
        /// square size is known.
        /// </summary>
        private Bitmap _bmpDoubleBuffer;

        private Image _imgFrame;
        private Image _imgStation;
        private Image _imgErrorIcon;

        private Rectangle _rectFillActive;
        private Rectangle _rectImageDest;
        private Rectangle _rectErrorIconDest;
        private Rectangle _rectFrame;
        private Rectangle _rectFrameDest;

        private readonly string _strText;
        private Station _theStation;

        private int _iRow;
        private int _iColumn;
        private bool _bEnabled;
        private bool _bIsDisposed;
        /// <summary>
        /// Size seen by the last OnResize. OnResize skips its work while the control size still
        /// equals this value and the buffer exists.
        /// </summary>
        private System.Drawing.Size _szControlSize = new System.Drawing.Size(0, 0);

        #region Constructor

        // Constructor that is never called
        private TpsCtrlStationPanel()
        {
        }

        /// <summary>
        /// Chains to the protected constructor with the station's label, image and grid position,
        /// then binds the tile to the live station.
        /// </summary>
        public TpsCtrlStationPanel(Station station): this(station.Label, DRAVEVIO.Robotics.Helper.GRM.GetImage(station.Data.Image), station.Data.Column, station.Data.Row)
		{
			try
			{
				// Must be assigned before the handler call below, because the handler and
				// SetStatusFrameImage read the station's state only when this field is non-null.
				_theStation = station;
                _bShowFrames = true;
                // Initial sync: pulls Enabled and RobotInsideStation and picks the status frame.
                // Until this runs, the frame is the normal one chosen by the protected
                // constructor.
                _station_StationDataChanged(this, EventArgs.Empty);
                _theStation.StationdataChanged += _station_StationDataChanged;
                _szControlSize = this.Size;	
			}
			catch (Exception ex)
			{
                DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.ReThrowException(this, "StationPanel", ex);
                throw;
			}
        }

        /// <summary>
        /// Base setup with no station attached, so _theStation is still null here and the frame
        /// falls back to the normal image.
        /// </summary>
        protected TpsCtrlStationPanel(string text, Image image, int column, int row)
        {
            try
            {
                _strText = text;
                // A null image is replaced by a blank resource. Any other image is cloned, and
                // Dispose later disposes whatever _imgStation holds.
                if (image == null)
                {
                    _imgStation = global::TpsViewSYMERIA.Properties.Resources.station_blank;
                }
                else
                {
                    _imgStation = (Image)image.Clone();
                }
                _imgErrorIcon = global::TpsViewSYMERIA.Properties.Resources.Error_Magenta;
                _iColumn = column;
                _iRow = row;
                _bChanged = false;
                _bRobotInside = false;
                _bEnabled = true;
                SetStatusFrameImage();
                _fntTextFont = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;

                if (_attrImagesWhite == null)
                {
                    _attrImagesWhite = new System.Drawing.Imaging.ImageAttributes();
                    _attrImagesWhite.SetColorKey(Color.White, Color.White);
                }
                if (_attrImagesMagenta == null)
                {
                    _attrImagesMagenta = new System.Drawing.Imaging.ImageAttributes();
                    _attrImagesMagenta.SetColorKey(Color.Magenta, Color.Magenta);
                }

                // Written through base so the overridden setter does not mark the tile dirty
                // before any buffer exists.
                base.BackColor = Color.Transparent;

                _szControlSize = this.Size; 
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.ReThrowException(this, "StationPanel", ex);
                throw;
            }
        }
        #endregion

        #region Methods

        public void ForceUpdate()
        {
            _station_StationDataChanged(this, EventArgs.Empty);
        }


        /// <summary>
        /// Chooses the frame image. A tile with no station, or a disabled tile, always gets the
        /// normal frame. Otherwise the image follows the station status: Ready uses the cycle
        /// frame, Busy the busy frame, Error the error frame, and any other status the normal
        /// frame.
        /// </summary>
        private void SetStatusFrameImage()
        {
            try
            {
                if (_imgFrame != null)
                {
                    _imgFrame.Dispose();
                    _imgFrame = null;
                }
                if (_theStation == null || !_bEnabled)
                {
                    _imgFrame = global::TpsViewSYMERIA.Properties.Resources.frame_normal;
                    return;
                }

                switch (_theStation.Status)
                {
                    case StationStatusType.Ready:
                        _imgFrame = global::TpsViewSYMERIA.Properties.Resources.frame_cycle;
                        break;

                    case StationStatusType.Busy:
                        _imgFrame = global::TpsViewSYMERIA.Properties.Resources.frame_busy;
                        break;

                    case StationStatusType.Error:
                        _imgFrame = global::TpsViewSYMERIA.Properties.Resources.frame_error;
                        break;

                    default:
                        _imgFrame = global::TpsViewSYMERIA.Properties.Resources.frame_normal;
                        break;
                }
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.ReThrowException(this, "SetStatusFrameImage", ex);
                throw;
            }
        }
        #endregion

        #region Overrides
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Skips the work when the size has not changed and a buffer exists, so repeated resize
            // events keep the existing buffer and layout.
            if (_szControlSize == this.Size && _bmpDoubleBuffer != null)
            {
                return;
            }
            try
            {
                _fTextPosX = -1;
                _fTextPosY = -1;
                int iSquareSideSizeFrame = _imgFrame.Width;
                int iVerticalSpaceExBg = _imgFrame.Height;
                // Fits a square into the client area. Width leaves a 4 px margin, and height
                // leaves 20 px for the name strip plus 2 px. Each side is capped at the frame
                // image size.
                if (ClientSize.Width - 4 <= _imgFrame.Width)
                {
                    iSquareSideSizeFrame = ClientSize.Width - 4;
                }
                if (ClientSize.Height - 20 - 2 <= _imgFrame.Height)
                {
                    iVerticalSpaceExBg = ClientSize.Height - 20 - 2;
                }
                int iSquareSideSize;
                // Takes the width limit if it fits the height, otherwise the height limit. If both
                // are zero or negative, layout is skipped and the old rectangles stay in use.
                // Example: frame 70x70, client 60x100 → width limit 56, height limit 70 → square
                // 56.
                if (iSquareSideSizeFrame > 0 && iSquareSideSizeFrame <= iVerticalSpaceExBg)
                {
                    iSquareSideSize = iSquareSideSizeFrame;
                }
                else if (iVerticalSpaceExBg > 0)
                {
                    iSquareSideSize = iVerticalSpaceExBg;
                }
                else
                {
                    return;
                }
                // Scale from the 70 px design size to the actual square. For a square of 56 the
                // scale is 0.8.
                double dStationImageScaler = (double)iSquareSideSize / FixedIconSize;
                // Centres the square. With client 60x100 and square 56: X = (60-56)/2 = 2, Y =
                // ((100-56)-20)/2 = 12. The minimums of 1 and 2 stop the square touching the
                // edges.
                _iOffsetBGX = (ClientSize.Width - iSquareSideSize) / 2;
                _iOffsetBGY = ((ClientSize.Height - iSquareSideSize) - 20) / 2;
                if (_iOffsetBGX <= 1)
                {
                    _iOffsetBGX = 1;
                }
                if (_iOffsetBGY <= 2)
                {
                    _iOffsetBGY = 2;
                }
                // The buffer is the full client width and the square plus a 20 px text strip. It
                // is only rebuilt when that width or height changes. In the example it is 60x76.
                if (_bmpDoubleBuffer == null)
                {
                    _bmpDoubleBuffer = new Bitmap(ClientSize.Width, iSquareSideSize + 20);
                }
                else if (_bmpDoubleBuffer.Height != (iSquareSideSize + 20) || _bmpDoubleBuffer.Width != ClientSize.Width)
                {
                    _bmpDoubleBuffer.Dispose();
                    _bmpDoubleBuffer = new Bitmap(ClientSize.Width, iSquareSideSize + 20);
                }
                int iSquareSideSizeHalf = iSquareSideSize >> 2;
                _rectFrame = new Rectangle(0, 0, _imgFrame.Width, _imgFrame.Height);
                if (_imgStation == null)
                {
                    _imgStation = new Bitmap(iSquareSideSize, iSquareSideSize);
                }

                // Centres the station image inside the frame at design scale, then scales the
                // offset. A 50x50 image in a 70 px frame gives offset 10, scaled to 8, so the
                // destination is (10, 20, 40, 40).
                int iImageOffsetX = (_imgFrame.Width - _imgStation.Width) >> 1;
                int iImageOffsetY = (_imgFrame.Height - _imgStation.Height) >> 1;
                _rectImageDest = new Rectangle(
                    _iOffsetBGX + (int)(iImageOffsetX * dStationImageScaler), 
                    _iOffsetBGY + (int)(iImageOffsetY * dStationImageScaler), 
                    (int)(_imgStation.Width * dStationImageScaler), 
                    (int)(_imgStation.Height * dStationImageScaler));
                // The added and subtracted terms are equal, so the frame is drawn at (_iOffsetBGX,
                // _iOffsetBGY) with the square size.
                _rectFrameDest = new Rectangle(
                    _iOffsetBGX + (iSquareSideSize >> 2) - iSquareSideSizeHalf, 
                    _iOffsetBGY + (iSquareSideSize >> 2) - iSquareSideSizeHalf,
                    iSquareSideSize,
                    iSquareSideSize);
                // Area for the robot-inside ellipse: the frame area plus one pixel, shrunk by 8 px
                // on each side, then moved up and left by 1. In the example (2, 12, 57, 57)
                // becomes (9, 19, 41, 41).
                _rectFillActive = new Rectangle(
                    _rectFrameDest.X, 
                    _rectFrameDest.Y,
                    _rectFrameDest.Width + 1,
                    _rectFrameDest.Height + 1);
                _rectFillActive.Inflate(-8, -8);
                _rectFillActive.Offset(-1, -1);
                // Puts the error icon in the buffer's top-right corner.
                _rectErrorIconDest = new Rectangle(_bmpDoubleBuffer.Width - _imgErrorIcon.Width, 0, _imgErrorIcon.Width, _imgErrorIcon.Height);
                _bChanged = true;
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.HandleException(this, "OnResize", ex);
            }
            finally
            {
                // Recorded even if layout failed or returned early, so the same size is not
                // retried until it changes again, unless no buffer was created.
                _szControlSize = this.Size; 				
            }
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            try
            {
                // Rebuilds the buffer only when the tile is marked dirty. Layers are drawn back to
                // front: robot ellipse, station image, name, frame, red cross and error icon.
                // Later layers cover earlier ones.
                if (_bChanged)
                {
                    using (System.Drawing.Graphics g = Graphics.FromImage(_bmpDoubleBuffer))
                    {
                        g.Clear(BackColor);
                        if (_bRobotInside && _bShowFrames)
                        {
                            g.FillEllipse(DRAVEVIO.Robotics.Helper.Brushes.Lime, _rectFillActive); // green color to indicate robot at station
                        }
                        g.DrawImage(_imgStation, _rectImageDest, 0, 0, _imgStation.Width, _imgStation.Height, GraphicsUnit.Pixel, _attrImagesMagenta);
                        if (!string.IsNullOrEmpty(_strText))
                        {
                            // Measures the name only once per layout. It is centred horizontally,
                            // placed against the bottom of the buffer with 1 px extra, and moved
                            // to X = 0 if it is wider than the buffer.
                            if (_fTextPosX < 0)
                            {
                                SizeF textSize = g.MeasureString(_strText, _fntTextFont);
                                _fTextPosX = (_bmpDoubleBuffer.Width - textSize.Width) / 2f;
                                _fTextPosY = _bmpDoubleBuffer.Height - textSize.Height + 1f;
                                if (_fTextPosX < 0)
                                {
                                    _fTextPosX = 0f;
                                }
                            }
                            g.DrawString(_strText, _fntTextFont, DRAVEVIO.Robotics.Helper.Brushes.Black, _fTextPosX, _fTextPosY);
                        }

                        if (_bShowFrames && _imgFrame != null)
                        {
                            g.DrawImage(_imgFrame, _rectFrameDest, 0, 0, _rectFrame.Width, _rectFrame.Height, GraphicsUnit.Pixel, _attrImagesWhite);
                        }
                        // A disabled tile gets a thick red X. Each diagonal is made of five
                        // one-pixel lines that are shifted by a pixel from each other.
                        if (!_bEnabled)
                        {
                            g.DrawLine(DRAVEVIO.Robotics.Helper.Pens.Red, _iOffsetBGX + 2, _iOffsetBGY + 4, _iOffsetBGX + _rectFrameDest.Width - 5, _iOffsetBGY + _rectFrameDest.Height - 3);
                            g.DrawLine(DRAVEVIO.Robotics.Helper.Pens.Red, _iOffsetBGX + 3, _iOffsetBGY + 4, _iOffsetBGX + _rectFrameDest.Width - 5, _iOffsetBGY + _rectFrameDest.Height - 4);
                            g.DrawLine(DRAVEVIO.Robotics.Helper.Pens.Red, _iOffsetBGX + 3, _iOffsetBGY + 3, _iOffsetBGX + _rectFrameDest.Width - 4, _iOffsetBGY + _rectFrameDest.Height - 4);
                            g.DrawLine(DRAVEVIO.Robotics.Helper.Pens.Red, _iOffsetBGX + 4, _iOffsetBGY + 3, _iOffsetBGX + _rectFrameDest.Width - 4, _iOffsetBGY + _rectFrameDest.Height - 5);
                            g.DrawLine(DRAVEVIO.Robotics.Helper.Pens.Red, _iOffsetBGX + 4, _iOffsetBGY + 2, _iOffsetBGX + _rectFrameDest.Width - 3, _iOffsetBGY + _rectFrameDest.Height - 5);

                            g.DrawLine(DRAVEVIO.Robotics.Helper.Pens.Red, _iOffsetBGX + 2, _iOffsetBGY + _rectFrameDest.Height - 5, _iOffsetBGX + _rectFrameDest.Width - 5, _iOffsetBGY + 2);
                            g.DrawLine(DRAVEVIO.Robotics.Helper.Pens.Red, _iOffsetBGX + 3, _iOffsetBGY + _rectFrameDest.Height - 5, _iOffsetBGX + _rectFrameDest.Width - 5, _iOffsetBGY + 3);
                            g.DrawLine(DRAVEVIO.Robotics.Helper.Pens.Red, _iOffsetBGX + 3, _iOffsetBGY + _rectFrameDest.Height - 4, _iOffsetBGX + _rectFrameDest.Width - 4, _iOffsetBGY + 3);
                            g.DrawLine(DRAVEVIO.Robotics.Helper.Pens.Red, _iOffsetBGX + 4, _iOffsetBGY + _rectFrameDest.Height - 4, _iOffsetBGX + _rectFrameDest.Width - 4, _iOffsetBGY + 4);
                            g.DrawLine(DRAVEVIO.Robotics.Helper.Pens.Red, _iOffsetBGX + 4, _iOffsetBGY + _rectFrameDest.Height - 3, _iOffsetBGX + _rectFrameDest.Width - 3, _iOffsetBGY + 4);
                        }

                        if (_theStation != null && _imgErrorIcon != null && _theStation.ConfigError)
                        {
                            g.DrawImage(_imgErrorIcon, _rectErrorIconDest, 0, 0, _imgErrorIcon.Width, _imgErrorIcon.Height, GraphicsUnit.Pixel, _attrImagesMagenta);
                        }

                        _bChanged = false;
                    }
                }
                // Always copies the last buffer, so a paint without changes costs only one image
                // copy.
                if (_bmpDoubleBuffer != null)
                {
                    e.Graphics.DrawImage(_bmpDoubleBuffer, 0, 0);
                }
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.HandleException(this, "OnPaint", ex);
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void Dispose(bool disposing)
        {
            // Guarded by the flag so a second Dispose call skips the cleanup.
            if (!_bIsDisposed)
            {
                if (disposing)
                {
                    try
                    {
                        // Set first, so a station event arriving during or after cleanup returns
                        // early in the handler.
                        _bIsDisposed = true;
                        if (_theStation != null)
                        {
                            // Unsubscribing stops the station from calling back into this tile
                            // after it is disposed.
                            _theStation.StationdataChanged -= _station_StationDataChanged;
                            _theStation = null;
                        }
                        if (_bmpDoubleBuffer != null)
                        {
                            _bmpDoubleBuffer.Dispose();
                            _bmpDoubleBuffer = null;
                        }
                        if (_imgFrame != null)
                        {
                            _imgFrame.Dispose();
                            _imgFrame = null;
                        }
                        if (_imgErrorIcon != null)
                        {
                            _imgErrorIcon.Dispose();
                            _imgErrorIcon = null;
                        }
                        if (_imgStation != null)
                        {
                            _imgStation.Dispose();
                            _imgStation = null;
                        }
                        _attrImagesWhite = null;
                        _attrImagesMagenta = null;
                        _fntTextFont = null;
                    }
                    catch (Exception ex)
                    {
                        DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.HandleException(this, "Dispose", ex);
                    }
                }
            }
			_bIsDisposed = true;
			base.Dispose(disposing);            
        }
        #endregion

        #region EventHandler

        /// <summary>
        /// Called when the status of the station has changed.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _station_StationDataChanged(object sender, EventArgs e)
        {
            // May be raised on a station thread. Invoke runs the handler again synchronously on
            // the UI thread, and the rest of the code only runs there.
            try
            {
                if (_bIsDisposed)
                {
                    return;
                }
                if (this.InvokeRequired == true)
                {
                    EventHandler eventHandler = new EventHandler(_station_StationDataChanged);
                    this.Invoke(eventHandler, new object[] { sender, e });
                    return;
                }
                if (_theStation != null)
                {
                    // Copies the station's flags into fields so that OnPaint reads stable values
                    // and never reads the station itself.
                    _bEnabled = _theStation.Enabled;
                    _bRobotInside = _theStation.RobotInsideStation;
                }
                SetStatusFrameImage();
                _bChanged = true;
                this.Invalidate();
            }
            catch (ObjectDisposedException oEx)
            {
                DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.TraceHandledSystemExceptions(this, "_station_StationDataChanged", oEx);
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.HandleException(this, "_station_StationDataChanged", ex);
            }
        }
        #endregion EventHandler

        #region Properties

        /// <summary>
        /// Write-only. It swaps the station image and marks the tile dirty, but does not
        /// invalidate, so the new image shows on the next paint.
        /// </summary>
        protected Bitmap Image
        {
            set
            {
                _imgStation = value;
                _bChanged = true;
            }
        }

        public int Column
        {
            get
            {
                return _iColumn;
            }
        }

        public int Row
        {
            get
            {
                return _iRow;
            }
        }

        /// <summary>
        /// Maps a 1-based index onto a grid five columns wide. Value 7 gives row 2, column 2. Value
        /// 10 gives 10%5 = 0, which becomes column 5 of row 2. The getter reverses this: (2-1)*5+5
        /// = 10. Any negative value gives column -1, row 1, which the getter reads back as -1.
        /// </summary>
        public int PositionIndex
        {
            set
            {
                try
                {
                    if (value < 0)
                    {
                        _iColumn = -1;
                        _iRow = 1;
                    }
                    else
                    {
                        _iRow = value / 5 + 1;
                        _iColumn = value % 5;
                        if (_iColumn == 0)
                        {
                            _iColumn = 5;
                            _iRow--;
                        }
                    }
                }
                catch (Exception ex)
                {
                    DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.ReThrowException(this, "PositionIndex.set", ex);
                    throw;
                }
            }
            get
            {
                return ((_iRow - 1) * 5) + _iColumn;
            }
        }



        /// <summary>
        /// Write-only. It sets the enabled state directly, so a value of false gives the normal
        /// frame and the red cross without a station event.
        /// </summary>
        protected bool StationSelected
        {
            set
            {
                try
                {
                    _bEnabled = value;
                    _bChanged = true;
                    SetStatusFrameImage();
                    this.Invalidate();
                }
                catch (Exception ex)
                {
                    DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.ReThrowException(this, "StationSelected.set", ex);
                    throw;
                }
            }
        }

        public Station StationClass
        {
            get
            {
                return _theStation;
            }
        }

        /// <summary>
        /// The buffer is cleared with BackColor, so a colour change must mark the tile dirty and
        /// repaint it.
        /// </summary>
        public override Color BackColor
        {
            set
            {
                base.BackColor = value;
                _bChanged = true;
                this.Invalidate();
            }
        }
        #endregion Properties

        #region ITpsViewActivation Members

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public virtual void Activate()
        {
			try
			{
                if (_theStation != null)
                {
                    _theStation.StationdataChanged -= _station_StationDataChanged;
                    _theStation.StationdataChanged += _station_StationDataChanged;
                }
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.HandleException(this, "Activate", ex);
            }
        }
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public virtual void Deactivate()
        {
            try
            {
                if (_theStation != null)
                {
                    _theStation.StationdataChanged -= _station_StationDataChanged;
                }
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.HandleException(this, "Deactivate", ex);
            }
        }

        #endregion
    }
}
