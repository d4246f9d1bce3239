/*
 * Every write goes through the selected SignalListViewItem and its SetSignalValue. SetSignal,
 * ResetSignal and SignalAccessMode share one gate: the controller's operating mode combined with
 * _bChangeSignalInAutoAllowed. Typed values use one lazily created NumEditor laid over the value
 * cell. A click is sent to that editor through reflection, and the _iNumPadVisible counter, driven
 * by its Paint and TextChanged events, decides when the value is written and the editor hidden.
 * Activate subscribes to the controller's operating-mode event, and Deactivate and Dispose remove
 * that subscription, so mode changes raise SignalAccessModeChanged only while the control is
 * activated.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using ColumnHeader = DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader;

namespace TpsViewSYMERIA
{
	/// <summary>
	/// Dispose, Activate and Deactivate cast every item to SignalListViewItem in a foreach, so an
	/// item of any other type throws InvalidCastException there.
	/// </summary>
	internal sealed class SignalListView : ListView, ITpsViewActivation
	{
		#region Events

		/// <summary>
		/// Raised with empty arguments whenever the SignalAccessMode result may have changed: on
		/// every selection change and, while activated, on every operating-mode change. Listeners
		/// must read SignalAccessMode again.
		/// </summary>
		public event EventHandler SignalAccessModeChanged;

		#endregion
		
		#region Variables

		private	const int	_iImageSize = 30;
		private	ColumnHeader	colSignal;
		private	ColumnHeader	colValue;
		/// <summary>
		/// Created on the first edit and reused for all later edits, since every row shares this
		/// one child control.
		/// </summary>
		private	NumEditor		_numSignalValueEditor = null;
		/// <summary>
		/// Editor state: 0 means idle, 1 means a click was sent to the editor, and 2 means the
		/// first Paint after that click was seen.
		/// </summary>
		private	int				_iNumPadVisible = 0;
		private	DravevioController	_dravevioCtrl = null;
		/// <summary>
		/// When false, SetSignal, ResetSignal and SignalAccessMode refuse changes while the
		/// controller is in automatic mode.
		/// </summary>
		private	bool			_bChangeSignalInAutoAllowed = false;

		#endregion
		
		#region Constructor

		public SignalListView()
		{
			try {
				// call InitializeComponent
				InitializeComponent();
				// Must run after InitializeComponent, because that method creates the columns
				// whose texts are replaced here with localized strings.
				InitializeText();
				// creat SmallImageList (not used - only for real small image list)
				if (SmallImageList == null) {
					// The images are added in order, so indices 0, 1 and 2 hold digital_0,
					// digital_1 and digital_X.
					SmallImageList = new ImageList();
					SmallImageList.ImageSize = new System.Drawing.Size(_iImageSize, _iImageSize);
					SmallImageList.Images.Add(Properties.Resources.digital_0);
					SmallImageList.Images.Add(Properties.Resources.digital_1);
					SmallImageList.Images.Add(Properties.Resources.digital_X);
				}
				// save DRAVEVIO Controller object
				_dravevioCtrl = DravevioController.GetInstance();
			}
			catch (Exception err) {
				ExceptionHandler.ReThrowException(this, "SignalListView", err);
				// The bare throw rethrows the original exception, so a failed construction is not
				// swallowed.
				throw;
			}
		}

		#endregion
		
		#region Methods

		private void InitializeComponent()
		{
			// colValue
			this.colValue = new ColumnHeader();
			this.colValue.HeaderSorter = null;
			this.colValue.Text = "Value";
			this.colValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.colValue.Width = 85;

			// colSignal
			this.colSignal = new ColumnHeader();
			this.SuspendLayout();
			this.colSignal.HeaderSorter = null;
			this.colSignal.Text = "Signal";
			this.colSignal.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			this.colSignal.Width = 200;
			
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			// add to collection
			this.Columns.Add(this.colSignal);
			this.Columns.Add(this.colValue);
			// set font
			Font = TpsFont.Font10b;
			this.ItemHeigth = 26;
			// show selection
			this.ShowSelection = true;
			this.Size = new System.Drawing.Size(280, 259);

			// View
			this.View = System.Windows.Forms.View.Details;
			this.ResumeLayout(false);
		}

		private void InitializeText()
		{
			colValue.Text = GRM.GetString("TXT_COL_SIGNAL_VALUE");
			colSignal.Text = GRM.GetString("TXT_COL_SIGNAL_NAME");
		}

		/// <summary>
		/// Does nothing in automatic mode unless changes are allowed, and does nothing when no row
		/// is selected. A row that needs the editor opens it instead of writing; any other row gets
		/// the value 1 directly.
		/// </summary>
		public void SetSignal()
		{
			try {
				if (!_bChangeSignalInAutoAllowed && _dravevioCtrl.CtrlOpMode == ControllerOperatingMode.Auto)
					return;
				
				if (SelectedItem != null) {
					// The cast goes through object, so a selection that is not a
					// SignalListViewItem throws here instead of being skipped.
					SignalListViewItem item = (SignalListViewItem)(object)SelectedItem;

					if(item.SignalEditorRequired) 
						ShowSignalValueEditor(item);
					else
						item.SetSignalValue(1);
				}
			}
			catch (Exception err) {
				ExceptionHandler.ReThrowException(this, "SetSignal", err);
				throw;
			}
		}

		/// <summary>
		/// Uses the same gate as SetSignal, but always writes 0 and never opens the editor, even
		/// for rows that need it.
		/// </summary>
		public void ResetSignal()
		{
			try {
				if (!_bChangeSignalInAutoAllowed && _dravevioCtrl.CtrlOpMode == ControllerOperatingMode.Auto)
					return;
				
				if (SelectedItem != null) {
					SignalListViewItem item = SelectedItem as SignalListViewItem;

					if(item != null)
						item.SetSignalValue(0);
				}
			}
			catch (Exception err) {
				ExceptionHandler.ReThrowException(this, "ResetSignal", err);
				throw;
			}
		}

		private void ShowSignalValueEditor(SignalListViewItem item)
		{
			try {
			    if (_numSignalValueEditor == null) {
			        _numSignalValueEditor = new NumEditor();
			        _numSignalValueEditor.Font = this.Font;
			        this.Controls.Add(_numSignalValueEditor);
			    }

		        // The range is taken from the row on every call, because the single editor serves
		        // all rows.
		        _numSignalValueEditor.Maximum = Convert.ToDecimal(item.SignalMaxValue);
		        _numSignalValueEditor.Minimum = Convert.ToDecimal(item.SignalMinValue);
		        // With column widths 200 and 85, the editor sits at x 201, is 83 wide and matches
		        // the row's top and height, which covers the value cell.
		        _numSignalValueEditor.Location = new Point(colSignal.Width + 1, item.Bounds.Top);
		        _numSignalValueEditor.Size = new Size(colValue.Width - 2, item.Bounds.Height);
			     
			    _numSignalValueEditor.Value = Convert.ToDecimal(item.SignalValue);
				_numSignalValueEditor.BringToFront();
			    _numSignalValueEditor.Show();


				// Opens the keypad and attaches the handlers that finish the edit.
				NumEditorSendClick();
			}
			catch (Exception err) {
				ExceptionHandler.ReThrowException(this, "ShowSignalValueEditor", err);
				throw;
			}
		}

		private void NumEditorSendClick()
		{
			try {
				// send mouse down event to line editor (try to open num pad)
				System.Type type = typeof(NumEditor);
			    // OnClick is not public, so it is looked up with NonPublic | Instance and invoked
			    // as if the editor had been tapped.
			    MethodInfo method = type.GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance); 
			    method.Invoke(_numSignalValueEditor, new object[] { EventArgs.Empty });
			    
			    // Set to 1 before the handlers are attached, so the first Paint they receive moves
			    // the state to 2.
			    _iNumPadVisible = 1;

				// add handlers to line editor for detect if num pad opened
				// but we dont have event that inform it!
			    _numSignalValueEditor.TextChanged += new EventHandler(_numSignalValueEditor_TextChanged);
			    _numSignalValueEditor.Paint += new PaintEventHandler(_numSignalValueEditor_Paint);
			}
			catch (Exception err) {
				ExceptionHandler.ReThrowException(this, "NumEditorSendClick", err);
				throw;
			}
		}

		/// <summary>
		/// The first Paint after the click only moves the state from 1 to 2. A later Paint in state
		/// 2 means the keypad closed without a text change, so both handlers are detached and the
		/// editor is hidden without writing. In state 0 nothing happens.
		/// </summary>
		private void _numSignalValueEditor_Paint(object sender, PaintEventArgs e)
		{
			try {
				if (_iNumPadVisible == 1)
					_iNumPadVisible = 2;
				else if (_iNumPadVisible == 2) {
					// first paint event after num pad has been closed - hide the number line editor
					_numSignalValueEditor.TextChanged -= new EventHandler(_numSignalValueEditor_TextChanged);
					_numSignalValueEditor.Paint -= new PaintEventHandler(_numSignalValueEditor_Paint);

					_numSignalValueEditor.Hide();

					_iNumPadVisible = 0;
				}
			}
			catch (Exception err) {
				ExceptionHandler.ReThrowException(this, "_numSignalValueEditor_Paint", err);
				throw;
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void _numSignalValueEditor_TextChanged(object sender, EventArgs e)
		{
			try {
				// set signal
				_iNumPadVisible = 0;
				_numSignalValueEditor.TextChanged -= new EventHandler(_numSignalValueEditor_TextChanged);
				_numSignalValueEditor.Paint -= new PaintEventHandler(_numSignalValueEditor_Paint);

				if (SelectedItem != null) {
					SignalListViewItem item = SelectedItem as SignalListViewItem;

					if(item != null)
						item.SetSignalValue((float)_numSignalValueEditor.Value);
				}
				_numSignalValueEditor.Hide();
			}
			catch (Exception err) {
				// The error is handled here instead of being rethrown, so it does not leave the
				// event handler.
				ExceptionHandler.HandleException(this, "_numSignalValueEditor_TextChanged", err);
			}
		}
		
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void DRAVEVIOCtrlCtrlOpModeChanged(object sender, OperatingModeChangedEventArgs e)
		{
			try {
				// Only forwards the change; SignalAccessMode depends on CtrlOpMode, so listeners
				// re-read it.
				if (SignalAccessModeChanged != null)
					SignalAccessModeChanged(this, EventArgs.Empty);
			}
			catch (Exception err) {
				ExceptionHandler.HandleException(this, "DRAVEVIOCtrlCtrlOpModeChanged", err);
			}
		}

		#endregion
		
		#region Properties

		/// <summary>
		/// True only when the mode gate passes, a row is selected, that row is a SignalListViewItem
		/// and it reports SignalAccessAllowed.
		/// </summary>
		public bool SignalAccessMode
		{
			get {
				if (!_bChangeSignalInAutoAllowed && _dravevioCtrl.CtrlOpMode == ControllerOperatingMode.Auto)
					return false;
				if (SelectedItem != null) {
					SignalListViewItem item = SelectedItem as SignalListViewItem;
					return item != null ? item.SignalAccessAllowed : false;
				}
				return false;
			}
		}

		public bool SignalEditorRequired
		{
			get {
				if (SelectedItem != null) {
					SignalListViewItem item = SelectedItem as SignalListViewItem;
					return item != null ? item.SignalEditorRequired : false;
				}
				return false;
			}
		}

		/// <summary>
		/// Returns String.Empty when no usable row is selected.
		/// </summary>
		public string SignalLabel
		{
			get {
				if (SelectedItem != null) {
					SignalListViewItem item = SelectedItem as SignalListViewItem;
					if(item != null)
						return item.SignalLabel;
				}
				return String.Empty;
			}
		}

		/// <summary>
		/// Setting this raises no event, so callers must read SignalAccessMode again themselves.
		/// </summary>
		public bool SignalChangeInAutoAllowed
		{
			set {
				_bChangeSignalInAutoAllowed = value;
			}
			get {
				return _bChangeSignalInAutoAllowed;
			}
		}
		
		/// <summary>
		/// Replaces the localized text that InitializeText set on the signal column.
		/// </summary>
		public string Header { set { colSignal.Text = value; } }

		#endregion
		
		#region Overrides
		
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			try {
				base.OnSelectedIndexChanged(e);
				// Raised after the base handler, so listeners that read SignalAccessMode see the
				// new selection.
				if (SignalAccessModeChanged != null)
					SignalAccessModeChanged(this, EventArgs.Empty);
			}
			catch (Exception err) {
				ExceptionHandler.HandleException(this, "OnSelectedIndexChanged", err);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		protected override void OnResize(EventArgs e)
		{
			try {
				base.OnResize(e);
				// The signal column takes all the width left after the fixed value column; a
				// client width of 280 gives 280 - 85 = 195.
				if (colSignal != null)
					colSignal.Width = ClientSize.Width - colValue.Width;
			}
			catch (Exception err) {
				ExceptionHandler.HandleException(this, "OnResize", err);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		protected override void Dispose(bool disposing)
		{
			// always called in this sequence dispose is called (public must)
			// then Dispose called (protected)
			if (disposing) {
				try {
					// Both handlers are removed even when no edit is pending, because removing a
					// delegate that is not attached has no effect.
					if (_numSignalValueEditor != null) {
						_numSignalValueEditor.TextChanged -= new EventHandler (_numSignalValueEditor_TextChanged);
						_numSignalValueEditor.Paint -= new PaintEventHandler (_numSignalValueEditor_Paint);
						_numSignalValueEditor.Dispose();
						_numSignalValueEditor = null;
					}

		            //dispose items
		            foreach (SignalListViewItem item in Items) {
		                item.Dispose();
		            }

					// dispose columns
					if (colSignal != null) {
						colSignal.Dispose();
						colSignal = null;
					}
					if (colValue != null) {
						colValue.Dispose();
						colValue = null;
					}

					if (_dravevioCtrl != null) {
						// Drops the operating-mode subscription even when Deactivate was not
						// called first.
						_dravevioCtrl.CtrlOpModeChanged -= DRAVEVIOCtrlCtrlOpModeChanged;
						_dravevioCtrl = null;
					}
				}
				catch (Exception err) {
					ExceptionHandler.HandleException(this, "Dispose", err);
				}
			}
			// call base class event
			base.Dispose(disposing);
		}

		#endregion
		
		#region ITpsViewActivation Members
		
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public void Activate()
		{
			try {
		        // subscribe for events
				if(_dravevioCtrl != null)
					_dravevioCtrl.CtrlOpModeChanged += DRAVEVIOCtrlCtrlOpModeChanged;
				
		        // Rows added after this call are not activated here.
		        foreach (SignalListViewItem item in Items) {
			        item.Activate();
			    }
			}
			catch (Exception err) {
				ExceptionHandler.HandleException(this, "Activate", err);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public void Deactivate()
		{
			try {
				// unsubscribe events
				if(_dravevioCtrl != null)
					_dravevioCtrl.CtrlOpModeChanged -= DRAVEVIOCtrlCtrlOpModeChanged;
				
		        // Mirrors Activate, so a later Activate can subscribe again without adding a
		        // second handler.
		        foreach (SignalListViewItem item in Items) {
			        item.Deactivate();
			    }
			}
			catch (Exception err) {
				ExceptionHandler.HandleException(this, "Deactivate", err);
			}
		}
		
		#endregion
	}
}
