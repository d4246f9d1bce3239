/*
 * Shows one RAPID task on a single screen. A top strip shows the current and next cycle and the
 * current part's name, program code and type code. Beside it sit an info panel, a station view and
 * an operation menu, all built on the same task and parent view control. The constructor
 * subscribes to the task's part-data and cycle-index events, builds the subpanels, fills the
 * labels once, then hides the menu so the info panel is in front. Change events are moved onto the
 * UI thread before any label is touched. Resize, activation and disposal are passed to the
 * subpanels, and disposal also unsubscribes from the task.
 */
#define CODE_ANALYSIS

using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Drawing;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Tps.Resources;

namespace TpsViewSYMERIA
{
	/// <summary>
	/// This class opens a view for controlling and observing the robot.
	/// </summary>
	internal class TpsCtrlTaskViewPanel : TpsControl, ITpsViewActivation
	{
		private System.Windows.Forms.Panel panCycleData;
		private TpsLabel lblActCycleText;
		private TpsLabel lblActCycle;
		private TpsLabel lblProgCodeText;
		private TpsLabel lblPartNameText;
		private TpsLabel lblProgCode;
		private TpsLabel lblPartName;

		private TpsLabel lblNextCycleText;
		private TpsLabel lblNextCycle;
		private TpsLabel lblTypeCodeText;
		private RapidTask _rapTask;
		private TpsCtrlStationView _panTpsCtrlStationView;
		private InfoViewPanel _panInfoView;
		/// <summary>
		/// Width of the cycle strip; the station view below it gets the same width in OnResize.
		/// </summary>
		private const int _panCycleDataWidth = 419;
		/// <summary>
		/// Width of the left info panel; the station view starts at this x offset, as does the
		/// cycle strip at its designer location of 220.
		/// </summary>
		private const int _panInfoViewWidth = 220;
		/// <summary>
		/// Height of the cycle strip; panels below it start one pixel lower, at y 41, and are given
		/// the client height minus 41.
		/// </summary>
		private const int _cyclePanelHeight = 40;
		/// <summary>
		/// Stays empty until the operation menu first raises MenuTextChanged.
		/// </summary>
		private string _strMainMenuText = "";


		private CtrlOperationMenu _panStartMenu;
		private const int _panStartMenuWidth = 210;

		/// <summary>
		/// Set only in the public constructor and handed to every subpanel.
		/// </summary>
		private readonly Control _viewControl;

		///<summary>
		/// Raised when the main menu text has been changed.
		///</summary>
		public event EventHandler<MenuTextChangedEventArgs> MenuTextChanged;

		///<summary>
		/// Raises the MenuTextChanged event.
		///</summary>
		public void OnMenuTextChanged(MenuTextChangedEventArgs e)
		{
			// Copying the delegate to a local keeps the null check and the call on the same
			// handler list, even if a handler is removed in between.
			EventHandler<MenuTextChangedEventArgs> handler = MenuTextChanged;
			if (handler != null) 
				handler(this, e);
		}

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Constructor used by the designer.
		/// </summary>
		private TpsCtrlTaskViewPanel()
		{
			// The public constructor chains here, so all designer labels exist and carry localized
			// titles before any task data is loaded into them.
			try
			{
				InitializeComponent();
				InitializeText();
			}
			catch (Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "TpsCtrlTaskViewPanel", ex);
				// The bare throw passes the original exception and stack trace on to the caller.
				throw;
			}
		}
		/// <summary>
		/// Constructor for the TaskViewPanel that contains all view components.
		/// </summary>
		/// <param name="task">Task for the view, should not be null.</param>
		public TpsCtrlTaskViewPanel(RapidTask task,  Control viewControl)
			: this()
		{
			try
			{
				_viewControl = viewControl;
				_rapTask = task;
				// Both subscriptions are removed in Dispose. The handlers only touch labels made
				// by the designer constructor, so they work even before InitView has run.
				_rapTask.PartdataChanged += _rapTask_PartDataChanged;
				_rapTask.CycleIndexChanged += _rapTask_CycleIndexChanged;
				// Called before UpDateCycleData, which reads the task's NextCycleData.
				_rapTask.UpdateNextCycleData();
				// Must run before the ShowStartMenu assignment below, because its setter uses
				// _panStartMenu and _panInfoView.
				InitView();
				
				UpDateCycleData(); //load cycle data for rapid task to real values
				UpdatePartData(); // load part data for rapid task to real values

				// Hide start menu since component cannot rely upon the other 
				// panels to be present.Each method needs to handle the fact
				// that other referenced panels may or may not be visible yet.
				// For example the _panStartMenu may be called to update the icon
				// bar before other panels are visible.
				ShowStartMenu = false;
			}
			catch(Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "TaskViewPanel", ex);
				throw;
			}
		}




		/// <summary>
		/// Initializes the different view parts and adds the contrls to the view.
		/// </summary>
		private void InitView()
		{
			try
			{
				// Layout is suspended on this panel and on each subpanel while they are placed and
				// added, then resumed together at the end.
				this.SuspendLayout();

				_panInfoView = new InfoViewPanel(_viewControl, _rapTask);
				_panInfoView.SuspendLayout();
				_panInfoView.BackColor = Color.WhiteSmoke;
				_panInfoView.Name = "_panInfoView";
				_panInfoView.Location = new Point(0, 0);

				_panTpsCtrlStationView = new TpsCtrlStationView(_viewControl, _rapTask);
				_panTpsCtrlStationView.SuspendLayout();
				_panTpsCtrlStationView.Name = "_panTpsCtrlStationView";
				// Places the station view right of the info panel and just under the cycle strip,
				// at x 220 and y 41.
				_panTpsCtrlStationView.Location = new Point(_panInfoViewWidth, _cyclePanelHeight + 1);

				
				// Puts the menu at x 5, y 41. Its height is the client height minus 41, so a
				// client height of 300 gives 259.
				_panStartMenu = new CtrlOperationMenu(_viewControl, _rapTask, 5, _cyclePanelHeight + 1,
					new System.Drawing.Size(_panStartMenuWidth, this.ClientSize.Height - (_cyclePanelHeight + 1)));
				_panStartMenu.SuspendLayout();
				// Hidden from the start; the info panel is the default front panel.
				_panStartMenu.Hide();
				_panStartMenu.MenuTextChanged += _panStartMenu_MenuTextChanged;

				this.Controls.Add(_panInfoView);
				this.Controls.Add(_panTpsCtrlStationView);
				this.Controls.Add(_panStartMenu);

				_panInfoView.ResumeLayout();
				_panTpsCtrlStationView.ResumeLayout();
				_panStartMenu.ResumeLayout();
				this.ResumeLayout();
			}
			catch(Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "InitView", ex);
				throw;
			}
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panCycleData = new System.Windows.Forms.Panel();
			this.lblTypeCodeText = new TpsLabel();
			this.lblNextCycleText = new TpsLabel();
			this.lblNextCycle = new TpsLabel();
			this.lblActCycleText = new TpsLabel();
			this.lblActCycle = new TpsLabel();
			this.lblProgCodeText = new TpsLabel();
			this.lblPartNameText = new TpsLabel();
			this.lblProgCode = new TpsLabel();
			this.lblPartName = new TpsLabel();
			this.panCycleData.SuspendLayout();
			this.SuspendLayout();
			// 
			// panCycleData
			// 
			this.panCycleData.BackColor = System.Drawing.Color.White;
			this.panCycleData.Controls.Add(this.lblTypeCodeText);
			this.panCycleData.Controls.Add(this.lblNextCycleText);
			this.panCycleData.Controls.Add(this.lblNextCycle);
			this.panCycleData.Controls.Add(this.lblActCycleText);
			this.panCycleData.Controls.Add(this.lblActCycle);
			this.panCycleData.Controls.Add(this.lblProgCodeText);
			this.panCycleData.Controls.Add(this.lblPartNameText);
			this.panCycleData.Controls.Add(this.lblProgCode);
			this.panCycleData.Controls.Add(this.lblPartName);
			this.panCycleData.Location = new System.Drawing.Point(220, 0);
			this.panCycleData.Name = "panCycleData";
			this.panCycleData.Size = new Size(_panCycleDataWidth, _cyclePanelHeight);
			this.panCycleData.Paint += new System.Windows.Forms.PaintEventHandler(this.panCycleData_Paint);
			// 
			// lblTypeCodeText
			// 
			this.lblTypeCodeText.BackColor = System.Drawing.Color.LightGray;
			this.lblTypeCodeText.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lblTypeCodeText.Font = TpsFont.Font9;
			this.lblTypeCodeText.Location = new System.Drawing.Point(150, 21);
			this.lblTypeCodeText.Multiline = true;
			this.lblTypeCodeText.Size = new System.Drawing.Size(65, 16);
			this.lblTypeCodeText.TabIndex = 10;
			this.lblTypeCodeText.TextAlignment = System.Drawing.ContentAlignment.TopCenter;
			this.lblTypeCodeText.Title = "12345678";
			this.lblTypeCodeText.WordWrap = true;
			// 
			// lblNextCycleText
			// 
			this.lblNextCycleText.BackColor = System.Drawing.Color.LightGray;
			this.lblNextCycleText.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lblNextCycleText.Font = TpsFont.Font9;
			this.lblNextCycleText.Location = new System.Drawing.Point(305, 21);
			this.lblNextCycleText.Multiline = true;
			this.lblNextCycleText.Size = new System.Drawing.Size(111, 16);
			this.lblNextCycleText.TabIndex = 0;
			this.lblNextCycleText.TextAlignment = System.Drawing.ContentAlignment.TopCenter;
			this.lblNextCycleText.Title = "n/a";
			// 
			// lblNextCycle
			// 
			this.lblNextCycle.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lblNextCycle.Font = TpsFont.Font9b;
			this.lblNextCycle.Location = new System.Drawing.Point(219, 21);
			this.lblNextCycle.Multiline = true;
			this.lblNextCycle.Size = new System.Drawing.Size(94, 16);
			this.lblNextCycle.TabIndex = 1;
			this.lblNextCycle.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
			this.lblNextCycle.Title = "Nächst. Zykl:";
			// 
			// lblActCycleText
			// 
			this.lblActCycleText.BackColor = System.Drawing.Color.LightGray;
			this.lblActCycleText.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lblActCycleText.Font = TpsFont.Font9;
			this.lblActCycleText.Location = new System.Drawing.Point(305, 2);
			this.lblActCycleText.Multiline = true;
			this.lblActCycleText.Size = new System.Drawing.Size(111, 16);
			this.lblActCycleText.TabIndex = 3;
			this.lblActCycleText.TextAlignment = System.Drawing.ContentAlignment.TopCenter;
			this.lblActCycleText.Title = "(1) Warm up";
			// 
			// lblActCycle
			// 
			this.lblActCycle.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lblActCycle.Font = TpsFont.Font9b;
			this.lblActCycle.Location = new System.Drawing.Point(219, 2);
			this.lblActCycle.Multiline = true;
			this.lblActCycle.Size = new System.Drawing.Size(94, 16);
			this.lblActCycle.TabIndex = 5;
			this.lblActCycle.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
			this.lblActCycle.Title = "Cur. Cycle";
			// 
			// lblProgCodeText
			// 
			this.lblProgCodeText.BackColor = System.Drawing.Color.LightGray;
			this.lblProgCodeText.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lblProgCodeText.Font = TpsFont.Font9;
			this.lblProgCodeText.Location = new System.Drawing.Point(80, 21);
			this.lblProgCodeText.Multiline = true;
			this.lblProgCodeText.Size = new System.Drawing.Size(65, 16);
			this.lblProgCodeText.TabIndex = 6;
			this.lblProgCodeText.TextAlignment = System.Drawing.ContentAlignment.TopCenter;
			this.lblProgCodeText.Title = "12345678";
			this.lblProgCodeText.WordWrap = true;
			// 
			// lblPartNameText
			// 
			this.lblPartNameText.BackColor = System.Drawing.Color.LightGray;
			this.lblPartNameText.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lblPartNameText.Font = TpsFont.Font9;
			this.lblPartNameText.Location = new System.Drawing.Point(80, 2);
			this.lblPartNameText.Multiline = true;
			this.lblPartNameText.Size = new System.Drawing.Size(135, 16);
			this.lblPartNameText.TabIndex = 7;
			this.lblPartNameText.TextAlignment = System.Drawing.ContentAlignment.TopCenter;
			this.lblPartNameText.Title = "Part name";
			// 
			// lblProgCode
			// 
			this.lblProgCode.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lblProgCode.Font = TpsFont.Font9b;
			this.lblProgCode.Location = new System.Drawing.Point(3, 21);
			this.lblProgCode.Multiline = true;
			this.lblProgCode.Size = new System.Drawing.Size(90, 16);
			this.lblProgCode.TabIndex = 8;
			this.lblProgCode.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
			this.lblProgCode.Title = "Prog./Type:";
			// 
			// lblPartName
			// 
			this.lblPartName.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lblPartName.Font = TpsFont.Font9b;
			this.lblPartName.Location = new System.Drawing.Point(3, 2);
			this.lblPartName.Multiline = true;
			this.lblPartName.Size = new System.Drawing.Size(90, 16);
			this.lblPartName.TabIndex = 9;
			this.lblPartName.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
			this.lblPartName.Title = "Part:";
			// 
			// TpsCtrlTaskViewPanel
			// 
			this.AutoScaleMode = AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Controls.Add(this.panCycleData);
			this.Size = new System.Drawing.Size(640, 300);
			this.panCycleData.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		///<summary>
		/// Initialize RW5 specific texts.
		///</summary>
		private void InitializeText()
		{
			// Replaces the designer placeholder titles with localized strings looked up by
			// resource key. The value labels keep their placeholders until UpDateCycleData and
			// UpdatePartData run.
			lblNextCycle.Title = DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_TVP_NEXT_CYCLE");
			lblActCycle.Title = DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_TVP_CUR_CYCLE");
			lblProgCode.Title = DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_TVP_PROG_CODE");
			lblPartName.Title = DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_TVP_PART_NAME");
		}

		/// <summary>
		/// Method to update the cycle panel text with the index and name
		/// of the current and the next cycle.
		/// </summary>
		private void UpDateCycleData()
		{
			try
			{ 
				//get actual cycle
				CycleData actualCycle = this._rapTask.CurrentCycleData;
                // An empty cycle shows the not-available text. Otherwise an index of 3 and the
                // name Warm up give "3 - Warm up", formatted with the invariant culture.
                if (actualCycle.Equals(CycleData.Empty))
                {
                    this.lblActCycleText.Text = DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_NOT_AVAILABLE");
                }
                else
                {
				    this.lblActCycleText.Text = String.Format(CultureInfo.InvariantCulture, "{0} - {1}", actualCycle.Index, actualCycle.Name);
                }
				//get next cycle
				CycleData nextCycle = this._rapTask.NextCycleData;
                // The next cycle is checked the same way, independently of the current one.
                if (nextCycle.Equals(CycleData.Empty))
                {
                    this.lblNextCycleText.Text = DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_NOT_AVAILABLE");
                }
                else
                {
				    this.lblNextCycleText.Text = String.Format(CultureInfo.InvariantCulture, "{0} - {1}", nextCycle.Index, nextCycle.Name);
                }
			}
			catch(Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "UpDateCycleData", ex);
				throw;
			}
		}
		
		/// <summary>
		/// Method to update the current part data
		/// </summary>
		private void UpdatePartData()
		{
			try
			{ 
				PartData pData = _rapTask.CurrentPartData;
                // With empty part data, all three value labels show not-available.
                if (pData.Equals(PartData.Empty))
                {
                    this.lblPartNameText.Text = DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_NOT_AVAILABLE");
                    this.lblProgCodeText.Text = DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_NOT_AVAILABLE");
                    this.lblTypeCodeText.Text = DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_NOT_AVAILABLE");
                }
                else
                {
                    // A null or empty description falls back to not-available, while the program
                    // code is shown as a number whenever part data is present.
                    this.lblPartNameText.Text = String.IsNullOrEmpty(pData.Description) ? DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_NOT_AVAILABLE") : pData.Description;
                    this.lblProgCodeText.Text = pData.ProgCode.ToString(CultureInfo.InvariantCulture);
                    this.lblTypeCodeText.Text = DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_NOT_AVAILABLE");
                    // A type code of -1 or below counts as unset: 7 shows "7", and -1 shows
                    // not-available.
                    this.lblTypeCodeText.Text = pData.TypeCode > -1 ? pData.TypeCode.ToString(CultureInfo.InvariantCulture) : DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_NOT_AVAILABLE");
                }
			}
			catch(Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "UpdatePartData", ex);
				throw;
			}
		}

		///<summary>
		/// Gets the main menu text of the task panel.
		///</summary>
		public string MainMenuText
		{
			get
			{
				return _strMainMenuText;
			}
		}

		///<summary>
		/// Top level control calls this property to know what is to be
		/// shown when the View menu is clicked. 
		///</summary>
		public bool ShowStartMenu
		{
			get
			{
				return _panStartMenu.Visible;
			}

			set
			{
				try
				{
					// Showing the menu brings it in front of the info panel. Hiding it re-shows
					// the info panel and brings that to the front, so the overlapping left area
					// always has one of the two on top.
					if (value)
					{
						_panStartMenu.Show();
						_panStartMenu.BringToFront();
					}

					else
					{
						_panStartMenu.Hide();
						_panInfoView.Show();
						_panInfoView.BringToFront();
					}
				}
				catch (Exception ex)
				{
					ExceptionHandler.ReThrowException(this, "ShowStartMenu.set", ex);
					throw;
				}
			}
		}

		/// <summary>
		/// Stores the new main menu text and passes the event on.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void _panStartMenu_MenuTextChanged(object sender, MenuTextChangedEventArgs e)
		{
			try
			{
				// The text is cached before the event is re-raised, so subscribers reading
				// MainMenuText inside their handler see the new value.
				_strMainMenuText = e.MenuText;
				OnMenuTextChanged(e);
			}
			catch (Exception ex)
			{
				// Handled rather than rethrown, so a failing subscriber does not throw back into
				// the operation menu.
				ExceptionHandler.HandleException(this, "_panStartMenu_MenuTextChanged", ex);
			}
		}

		/// <summary>
		/// UpDateCycleData
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void _rapTask_CycleIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// When raised on a thread other than the control's own, the handler calls itself
				// through Invoke, which blocks until the UI thread has run it. On that second pass
				// InvokeRequired is false and the labels update.
				if (this.InvokeRequired)
				{
					EventHandler ev = new EventHandler(this._rapTask_CycleIndexChanged);
					this.Invoke(ev, new object[] { sender, e });
					return;
				}
				UpDateCycleData();
			}
			catch(Exception ex)
			{
				ExceptionHandler.ReThrowException(this,"_rapTask_CycleIndexChanged",ex);
				throw;
			}
		}
		/// <summary>
		/// Method to update the part data in to cycle panel
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void _rapTask_PartDataChanged(object sender, EventArgs e)
		{
			try
			{
				// Part-data changes are moved onto the UI thread the same way before the labels
				// change.
				if (this.InvokeRequired)
				{
					EventHandler ev = new EventHandler(this._rapTask_PartDataChanged);
					this.Invoke(ev, new object[] { sender, e });
					return;
				}
				UpdatePartData(); // operation to be done in the dispatcher thread
			}
			catch(Exception ex)
			{
				ExceptionHandler.ReThrowException(this,"_rapTask_PartDataChanged",ex);
				throw;
			}
		}
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void panCycleData_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			try
			{
				Panel panel = sender as Panel;
				if(panel != null)
				{
					// Draws a one-pixel black frame. Width and height are reduced by one so the
					// right and bottom edges stay inside the panel; a 419 by 40 panel gets its
					// frame from 0,0 to 418,39.
					using (Pen pen = new Pen(System.Drawing.Color.Black))
					{
						Rectangle rec = new Rectangle(0, 0, panel.Size.Width-1,panel.Size.Height-1);
						e.Graphics.DrawRectangle(pen, rec);
					}
				}
			}
			catch(Exception ex)
			{
				// Handled rather than rethrown, so a drawing error stays inside the paint event.
				ExceptionHandler.HandleException(this,"panCycleData_Paint", ex);
			}
		}

		/// <summary>
		/// Event Handler for OnResize
		/// </summary>
		/// <param name="e"></param>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		protected override void OnResize(EventArgs e)
		{
			try
			{
				base.OnResize(e);
				// The null checks matter because the designer constructor's Size assignment can
				// trigger a resize before InitView creates the subpanels, and Dispose clears them
				// later.
				if (_panInfoView != null)
				{
					// The info panel takes the full height, while the menu and station view lose
					// 41 pixels to the strip. For a client height of 300, that gives an info panel
					// of 220 by 300, a station view of 419 by 259 and a menu maximum of 210 by
					// 259.
					_panInfoView.Size = new Size(_panInfoViewWidth, this.ClientSize.Height);
				}
				if (_panStartMenu != null)
				{
					_panStartMenu.MaxSize(new System.Drawing.Size(_panStartMenuWidth, this.ClientSize.Height - (_cyclePanelHeight + 1)));
				}
				if (_panTpsCtrlStationView != null)
				{
					_panTpsCtrlStationView.Size = new Size(_panCycleDataWidth, this.ClientSize.Height - (_cyclePanelHeight + 1));
				}
			}
			catch(Exception ex)
			{
				ExceptionHandler.HandleException(this,"OnResize", ex);
			}
		}
		/// <summary>
		/// This function cleans operations and dispose components.
		/// </summary>
		/// <param name="disposing"></param>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		protected override void Dispose(bool disposing)
		{
			// Each subpanel is disposed and set to null, so later Activate, Deactivate or OnResize
			// calls skip it through their null checks.
			if (disposing)
			{
				try
				{ // Clean up
                    if (_panInfoView != null)
                    {
                        _panInfoView.Dispose();
                        _panInfoView = null;
                    }
					if (_panTpsCtrlStationView != null)
					{
						_panTpsCtrlStationView.Dispose();
						_panTpsCtrlStationView = null;
					}
					if (_panStartMenu != null)
					{
						_panStartMenu.Dispose();
						_panStartMenu = null;
					}
					if (_rapTask != null)
					{
						// Removing the handlers stops the task from calling into this control
						// after disposal.
						_rapTask.PartdataChanged -= _rapTask_PartDataChanged;
						_rapTask.CycleIndexChanged -= _rapTask_CycleIndexChanged;
						_rapTask = null;
					}
				}
				catch (Exception ex)
				{
					// Handled here so that components and the base class are still disposed after
					// a cleanup error.
					ExceptionHandler.HandleException(this,"Dispose", ex);
				}
				if(components != null) 
					components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Method used to activate a TpsView.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public void Activate()
		{
			try
			{
				// Activation goes to the station view, then the info panel, then the menu; an
				// exception stops the remaining ones but is handled, not rethrown.
				if(_panTpsCtrlStationView != null)
				{
					_panTpsCtrlStationView.Activate();
				}
				if (_panInfoView != null)
				{
					_panInfoView.Activate();
				}
				if (_panStartMenu != null)
				{
					_panStartMenu.Activate();
				}
			}
			catch(Exception ex)
			{
				ExceptionHandler.HandleException(this,"Activate", ex);
			}
		}

		/// <summary>
		/// Method used to deactivate a TpsView.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public void Deactivate()
		{
			try
			{
				// Deactivation follows the same order and the same null checks as Activate.
				if(_panTpsCtrlStationView != null)
				{
					_panTpsCtrlStationView.Deactivate();
				}
				if (_panInfoView != null)
				{
					_panInfoView.Deactivate();
				}
				if (_panStartMenu != null)
				{
					_panStartMenu.Deactivate();
				}
			}
			catch(Exception ex)
			{
				ExceptionHandler.HandleException(this,"Deactivate", ex);
			}
		}
	}

	// End class TpsCtrlTaskViewPanel
}
