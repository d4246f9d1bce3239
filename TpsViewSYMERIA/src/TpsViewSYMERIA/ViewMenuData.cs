/*************************************************************************
Module description:
Service Window Menu Driven Views.
*************************************************************************/
#define CODE_ANALYSIS

#region using directives
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Tps.Resources;
#endregion

/// <summary>
/// Taf2 - View 'MenuData'.
/// </summary>
namespace TpsViewSYMERIA
{
	/// <summary>
	/// Taf2 - View 'MenuData'
	/// </summary>
	internal class ViewMenuData : TpsForm, ITpsViewActivation
	{
		/// <summary>
		/// Lists the menu routines of each rapid task and lets the operator run them, cancel them,
		/// move the program pointer to main and reload them. The constructor looks at the rapid
		/// task count from the shared RapidKernel and builds one of two layouts. With one task it
		/// uses a fixed header panel with the task name and a state icon. With several tasks it
		/// uses a tab control with one page per task. Each task gets a TpsCtrlMenuDataPanel, and
		/// the view listens to its events to keep the state icons and the enabled menu buttons
		/// current. In a multi-move system a selection or run on the visible panel is carried over
		/// to the other panels whose task is in the selected menu's task list.
		/// </summary>
		private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuRunRoutine;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuCancelRoutine;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuPPtoMain;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuBack;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.TabControl _tabControl;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox imgSingleMoveTaskState;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuRefresh;
		private System.Windows.Forms.ImageList imlRunState;
		private System.Windows.Forms.Panel panSingleMove;
		private TpsLabel lblSingleMoveName;
		/// <summary>
		/// Holds the designer-created components and is disposed in Dispose after the menu panels.
		/// </summary>
		private IContainer components;

		/// <summary>
		/// The shared kernel instance taken in the constructor; it supplies the task list, the
		/// multi-move flag and menu reloading, and is set to null in Dispose.
		/// </summary>
		private RapidKernel _rapKernel;

		// Variables used to handle tabpages and -controls
		private DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage[] _tabPagesArray;
		/// <summary>
		/// One panel per rapid task, in the order of RapidTasks, so index i matches both
		/// RapidTasks[i] and tab page i; with a single task it has length 1 and there is no tab
		/// control.
		/// </summary>
		private	TpsCtrlMenuDataPanel[] _panMenuDataPanelArray;

		// Type of menu view; setup or service menus
		private readonly MenuDataType _theMenuType;

		/// <summary>
		/// Constructor for ViewMenuData.
		/// </summary>
		/// <remarks>
		/// ViewMenuData() is declared as private in order not to be used by others than MainView
		/// </remarks>
		private ViewMenuData()
		{
			// Runs first for the public constructor through this(), so the designer controls exist
			// before any of them are touched.
			try
			{
				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();

				//
				// Must be done after InitializeComponent()
				//
				InitializeText();
			}
			catch(Exception ex)
			{
				// ReThrowException is called for its handling, and the bare throw then rethrows
				// the original exception with its stack trace, so construction still fails.
				ExceptionHandler.ReThrowException(this, "ViewMenuData", ex);
				throw;
			}
		}

		/// <summary>
		/// Constructor for create the two ViewMenuData windows.
		/// This constructor is used by ViewMainMenu.
		/// </summary>
		/// <param name="menuType">Specifies MenuDataType.Setup, MenuDataType.Service1</param>
		/// <param name="activeTabPage"></param>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public ViewMenuData(MenuDataType menuType, int activeTabPage) : this()
		{
			try
			{
				// The suppression stays in force for the life of the view and is lifted by
				// mnuBack_Click.
				MessageHandling.SupressMessage(119017, 119018);		// handled bug in rapkernel

				// Set title according to type
				if(menuType == MenuDataType.Service1)
				{
					this.Text = GRM.GetString("TXT_MDATA_SERVICE_ROUTINES");
					// This info message covers the time taken to build the panels and is cleared
					// in the finally block at the end of the constructor.
					MessageHandling.ShowInfoMsg(GRM.GetString("TXT_INFO_MENU_SERVICE"));
				}
				else
				{
					this.Text = GRM.GetString("TXT_MDATA_SETUP_ROUTINES");
					MessageHandling.ShowInfoMsg(GRM.GetString("TXT_INFO_MENU_SETUP"));
				}
				// The type is fixed for the life of the view and decides how run, cancel and
				// refresh behave.
				_theMenuType = menuType;

				// Handlers are attached here and not by the designer because they use panels and
				// state that exist only after this constructor has run.
				mnuRunRoutine.Click += new EventHandler(mnuRunRoutine_Click);
				mnuCancelRoutine.Click += new EventHandler(mnuCancelRoutine_Click);
				mnuPPtoMain.Click += new EventHandler(mnuPPtoMain_Click);
				mnuRefresh.Click += new EventHandler(mnuRefresh_Click);
				mnuBack.Click += new EventHandler(mnuBack_Click);

				// Hidden by default; only the single-task branch shows it.
				panSingleMove.Visible = false;

				_rapKernel = RapidKernel.GetInstance();

				// Layout is suspended while the controls are added and resumed with
				// ResumeLayout(false) after the form is sized.
				SuspendLayout();
				// Single-task layout: the header panel sits at y 26 and the menu panel sits below
				// it at y 65.
				if(_rapKernel.RapidTaskCount == 1)
				{
					panSingleMove.Visible = true;
					panSingleMove.SendToBack();

					_panMenuDataPanelArray = new TpsCtrlMenuDataPanel[1];
					_panMenuDataPanelArray[0] = new TpsCtrlMenuDataPanel(_rapKernel.RapidTasks[0], menuType, this);
					_panMenuDataPanelArray[0].Name = "panMenuData1";
					_panMenuDataPanelArray[0].Location = new System.Drawing.Point(0, 65);
					_panMenuDataPanelArray[0].Size = new System.Drawing.Size(639, 280);
					_panMenuDataPanelArray[0].TaskStateChanged += new EventHandler(menupanel_TaskStateChanged);
					_panMenuDataPanelArray[0].MenuButtonChanged += new EventHandler(menupanel_MenuButtonChanged);

					// Setting child index 0 places the menu panel at the top of the z-order, above
					// the header panel that was sent to the back.
					_panMenuDataPanelArray[0].BringToFront();
					this.Controls.Add(_panMenuDataPanelArray[0]);
					this.Controls.SetChildIndex(_panMenuDataPanelArray[0], 0);

					// Both paint handlers draw the frame and separator line that the single-task
					// layout has in place of tabs.
					panSingleMove.Paint += new PaintEventHandler(panSingleMove_Paint);
					this.Paint += new PaintEventHandler(SingleMove_PaintLine);
					lblSingleMoveName.Text = _rapKernel.RapidTasks[0].ConfigGuiSettings.TabPageText;
					try
					{
						// The panel's state index selects one of the four images in imlRunState;
						// an index outside that range throws, and the catch shows no icon.
						imgSingleMoveTaskState.Image = imlRunState.Images[_panMenuDataPanelArray[0].TaskStateImageIndex];
					}
					catch
					{
						imgSingleMoveTaskState.Image = null;
					}
				}
				else
				{
					// Set up TabControl properties
					_tabControl = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabControl();
					// Multi-task layout: the tab control takes the area from y 26, 320 high, and
					// each tab page holds one menu panel.
					_tabControl.SuspendLayout();
					_tabControl.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
					// Sharing imlRunState lets each tab show its task state through
					// tabPage.ImageIndex, which menupanel_TaskStateChanged updates later.
					_tabControl.ImageList = this.imlRunState;
					_tabControl.Location = new System.Drawing.Point(0, 26);
					_tabControl.SelectedIndex = 0;
					_tabControl.Size = new System.Drawing.Size(639, 320);
					_tabControl.TabIndex = 1;

					// Add TabControl event
					_tabControl.SelectedIndexChanged += new System.EventHandler(this._tabControl_SelectedIndexChanged);

					// Add Serivice Routines tab controller to the window:
					this.Controls.Add(_tabControl);
			
					// Both arrays are sized from RapidTaskCount so they stay index-aligned with
					// RapidTasks.
					_tabPagesArray = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage[_rapKernel.RapidTaskCount];
					_panMenuDataPanelArray = new TpsCtrlMenuDataPanel[_rapKernel.RapidTaskCount];
					for(int i=0; i < _rapKernel.RapidTaskCount; i++)
					{
						//Create a new menu data paint control
						TpsCtrlMenuDataPanel myControl;
						myControl = new TpsCtrlMenuDataPanel(_rapKernel.RapidTasks[i], menuType, this);
						myControl.Name = string.Format(CultureInfo.InvariantCulture, "panMenuData{0}", (i+1));
						myControl.Location = new System.Drawing.Point(0, 0);
						myControl.Size = new System.Drawing.Size(639, 280);

						// Add menu data paint event
						TpsCtrlMenuDataPanel mdc = myControl;
						mdc.TaskStateChanged += new EventHandler(menupanel_TaskStateChanged);
						mdc.MenuButtonChanged += new EventHandler(menupanel_MenuButtonChanged);
						// Only this layout subscribes SelectedMenuChanged, because mirroring a
						// selection needs more than one panel.
						mdc.SelectedMenuChanged += new EventHandler(menupanel_SelectedMenuChanged);

						// Create a new tab page that holds the user control
						DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage tabPage;
						tabPage = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage();
						tabPage.Name = string.Format(CultureInfo.InvariantCulture, "tabMenuDataPage{0}", (i+1));
						tabPage.ImageIndex = mdc.TaskStateImageIndex;
						tabPage.Location = new System.Drawing.Point(0, 0);
						tabPage.Size = new System.Drawing.Size(639, 280);
						// The configured TabPageIndex counts from 1 and TabIndex from 0, so a
						// configured 1 becomes TabIndex 0.
						tabPage.TabIndex = _rapKernel.RapidTasks[i].ConfigGuiSettings.TabPageIndex - 1;
						tabPage.Text = _rapKernel.RapidTasks[i].ConfigGuiSettings.TabPageText;

						// Add the menu data paint user control to the tab page
						tabPage.Controls.Add(mdc);

						// Add the new tabpage and -control to the array
						_panMenuDataPanelArray[i] = mdc;
						_tabPagesArray[i] = tabPage;

						// Add the new tabpage to the tabcontrol
						this._tabControl.Controls.Add(tabPage);
						_tabControl.TabPages.Add(tabPage);
					}
					// Shows the tab the caller asked for; the index must be below RapidTaskCount.
					_tabControl.SelectedIndex = activeTabPage;
					this.Controls.SetChildIndex(_tabControl, 0);
					_tabControl.ResumeLayout();
				}
				this.Size = new System.Drawing.Size(640, 390);
				ResumeLayout(false);

				// Calls Activate on every panel now that they all exist.
				Activate();

				// Update the menu panels
				menupanel_TaskStateChanged(_panMenuDataPanelArray[0], EventArgs.Empty);
				// Computes the first enabled state of the menu buttons from the visible panel's
				// current selection.
				menupanel_MenuButtonChanged(this, null);
			}
			catch (Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "ViewMenuData", ex);
				throw;
			}
			finally
			{
				// Runs whether or not construction succeeded, so the loading info message never
				// stays on screen.
				MessageHandling.ClearInfoMsg();
			}
		}

		/// <summary>
		/// Checks if any selected menu is not allowed to start.
		/// </summary>
		/// <param name="activePanel"></param>
		/// <param name="infoText"></param>
		/// <returns>True if start info should be shown, else false</returns>
		/// <remarks>Return start info in infoText</remarks>
		private bool ShowStartInfo(TpsCtrlMenuDataPanel activePanel, out string infoText)
		{
			// Assigned before the try so the out parameter has a value on every path.
			infoText = string.Empty;
			try
			{
				// Starts from the active panel's own start info and flag.
				infoText = activePanel.GetStartInfo();
				bool showInfo = activePanel.MenuStartInfo;
				// In a multi-move system the tasks linked to the selected menu are folded in: the
				// flag becomes true if any linked panel has start info, and the text comes from
				// the first panel in array order that supplies one, unless the active panel
				// already supplied text.
				if(_rapKernel.IsMultiMoveSystem)
				{
					MenuData selectedMenu = activePanel.SelectedMenuData;
					if(!selectedMenu.TaskListEmpty)
					{
						foreach(TpsCtrlMenuDataPanel panel in _panMenuDataPanelArray)
						{
							if (panel != activePanel
								&& selectedMenu.InTaskList(panel.TaskName))
							{
								showInfo = showInfo || panel.MenuStartInfo;
								if(String.IsNullOrEmpty(infoText))
									infoText = panel.GetStartInfo();
							}
						}
					}
				}
				return showInfo;
			}
			catch(Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "ShowStartInfo", ex);
				throw;
			}
		}

		/// <summary>
		/// Finds the menu data that corresponds to the variable of the taskMenuData, which
		/// has as a parent menu the selectedMenu
		/// </summary>
		/// <param name="tsk"></param>
		/// <param name="selectedMenu"></param>
		/// <returns></returns>
		private MenuData GetTaskMenuData(RapidTask tsk, MenuData selectedMenu)
		{
			try
			{
				foreach (MenuData mnu in tsk.SetupMenuDataList)
				{
					// Matches only by variable name, ignoring case, so a task's setup menu whose
					// variable is called the same as the selected one counts as the same menu; if
					// none matches, MenuData.Empty is returned.
					if (selectedMenu.VariablePath.VariableName.Equals(mnu.VariablePath.VariableName, StringComparison.OrdinalIgnoreCase))
						return mnu;
				}
				return MenuData.Empty;
			}
			catch(Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "GetTaskMenuData", ex);
				throw;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing"></param>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		protected override void Dispose(bool disposing)
		{
			// Only the first Dispose does any work; later calls skip straight past, including
			// base.Dispose.
			if( !IsDisposed )
			{
				try
				{
					if( disposing )
					{
						try
						{
							// Each panel is disposed and its slot cleared, then the array itself
							// is set to null, which Activate and Deactivate check for.
							if(_panMenuDataPanelArray != null)
							{
								for(int i = 0; i < _panMenuDataPanelArray.Length; ++i)
								{
									_panMenuDataPanelArray[i].TaskStateChanged -= new EventHandler(menupanel_TaskStateChanged);
									_panMenuDataPanelArray[i].MenuButtonChanged -= new EventHandler(menupanel_MenuButtonChanged);
									_panMenuDataPanelArray[i].Dispose();
									_panMenuDataPanelArray[i] = null;
								}
								_panMenuDataPanelArray = null;
							}

							_rapKernel = null;
						}
						catch(Exception e)
						{
							// A failure while freeing the panels is only logged, so the components
							// and base.Dispose are still disposed.
							ExceptionHandler.HandleException(this, "Dispose", e);
						}
						if (components != null)
						{
							components.Dispose();
						}
					}
				}
				finally
				{
					base.Dispose( disposing );
				}
			}
		}

		// -----------------------------------------------------------------------
		// ---- EVENT METHODS ----------------------------------------------------
		// -----------------------------------------------------------------------

		private void ViewMenuData_Load(object sender, EventArgs e)
		{
			// Return and clear message to standard message
			MessageHandling.ClearInfoMsg();
		}

		/// <summary>
		/// Handles the SelectedMenuChanged event and if this menu is a setup routine
		/// finds out if this menu is to be handled by other tasks
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void menupanel_SelectedMenuChanged(object sender, EventArgs e)
		{
			try
			{
				// Selection mirroring is done only in multi-move systems.
				if(_rapKernel.IsMultiMoveSystem)
				{
					// The visible panel is the one on the selected tab, or the only panel in the
					// single-task layout.
					TpsCtrlMenuDataPanel activePanel = _panMenuDataPanelArray.Length > 1 ?
						_panMenuDataPanelArray[_tabControl.SelectedIndex] : _panMenuDataPanelArray[0];

					TpsCtrlMenuDataPanel panSender = sender as TpsCtrlMenuDataPanel;
					// Only a change on the visible panel is mirrored; a change reported by any
					// other panel is ignored, which also stops SelectMenuData calls below from
					// starting another round of mirroring if they raise this event.
					if (panSender != null && activePanel != panSender)
						return;

					MenuData currentSelectedMenuData = activePanel.SelectedMenuData;
					// Only a real setup or Service1 menu is mirrored; MenuData.Empty and other
					// menu types leave the other panels alone.
					if (!currentSelectedMenuData.Equals(MenuData.Empty)
						&& (currentSelectedMenuData.MenuType == MenuDataType.Setup ||
						currentSelectedMenuData.MenuType == MenuDataType.Service1))
					{
						foreach(TpsCtrlMenuDataPanel panel in _panMenuDataPanelArray)
						{
							if (panel != activePanel)
							{
								// A menu with no task list clears the selection on every other
								// panel; otherwise only the panels whose task is listed get the
								// same menu selected, and the rest keep their selection.
								if (currentSelectedMenuData.TaskListEmpty)
									panel.DeselectMenuData();
								else if (currentSelectedMenuData.InTaskList(panel.TaskName))
									panel.SelectMenuData(currentSelectedMenuData);
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				ExceptionHandler.HandleException(this, "menupanel_SelectedMenuChanged", ex);
			}
		}

		/// <summary>
		/// Used for MultiMove single rapid task systems
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void panSingleMove_Paint(object sender, PaintEventArgs e)
		{
			try
			{
				System.Windows.Forms.Panel pnl = sender as System.Windows.Forms.Panel;
				if (pnl != null)
				{
					// DrawRectangle paints the right and bottom edges at x plus width, so one is
					// subtracted to keep the frame inside; a 320 by 50 panel gets a 319 by 49
					// rectangle.
					Rectangle rect = new Rectangle(0, 0, pnl.Size.Width - 1, pnl.Size.Height - 1);
					e.Graphics.DrawRectangle(DRAVEVIO.Robotics.Helper.Pens.Black, rect);
				}
			}
			catch(Exception ex)
			{
				ExceptionHandler.HandleException(this, "panSingleMove_Paint", ex);
			}
		}

		/// <summary>
		/// Used for MultiMove single rapid task systems
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void SingleMove_PaintLine(object sender, PaintEventArgs e)
		{
			try
			{
				// The line runs from the header panel's right edge to the form's right edge, 2
				// pixels above the menu panel; with the panel at x 0, 320 wide and the menu panel
				// at y 65, it goes from (320, 63) to the form width at y 63.
				int x1 = panSingleMove.Left + panSingleMove.Width;
				int y1 = _panMenuDataPanelArray[0].Top - 2;

				int x2 = this.Width;
				int y2 = _panMenuDataPanelArray[0].Top - 2;

				e.Graphics.DrawLine(DRAVEVIO.Robotics.Helper.Pens.Black, x1, y1, x2, y2);
			}
			catch(Exception ex)
			{
				ExceptionHandler.HandleException(this, "SingleMove_PaintLine", ex);
			}
		}

		/// <summary>
		/// Handles the menuButtonChanged event of all the MenuDataPanels
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void menupanel_MenuButtonChanged(object sender, EventArgs e)
		{
			try
			{
				// Panels can raise this event from other threads, so the call is posted again on
				// the UI thread, and the original call returns without doing anything.
				if(InvokeRequired)
				{
					this.Invoke(new EventHandler(menupanel_MenuButtonChanged), new object[]{sender, e});
					return;
				}

				// Button states start from the visible panel's own flags.
				TpsCtrlMenuDataPanel activePanel = _panMenuDataPanelArray.Length > 1 ?
					_panMenuDataPanelArray[_tabControl.SelectedIndex] : _panMenuDataPanelArray[0];

				MenuData selectedMenu = activePanel.SelectedMenuData;
				bool infoShow = activePanel.MenuStartInfo;
				bool ppToMain = activePanel.MenuPPtoMain;
				bool runRoutine = activePanel.MenuRunRoutine;
				bool cancelRoutine = activePanel.MenuCancelRoutine;

				// Multi move; Check other tabpage menu buttons
				if(!selectedMenu.Equals(MenuData.Empty))
				{
					// A multi-move menu that lists other tasks combines their flags: start info,
					// program pointer to main and cancel are enabled if any linked panel allows
					// them, while run stays enabled only if every linked panel allows it; for
					// example, if the visible panel can run but one linked panel cannot, run stays
					// off.
					if(_rapKernel.IsMultiMoveSystem && !selectedMenu.TaskListEmpty) 
					{
						// Find tasks that has a link to the selected routine
						foreach(TpsCtrlMenuDataPanel panel in _panMenuDataPanelArray)
						{
							if (panel != activePanel
								&& selectedMenu.InTaskList(panel.TaskName))
							{
								infoShow = infoShow || panel.MenuStartInfo;
								ppToMain = ppToMain || panel.MenuPPtoMain;
								runRoutine = runRoutine && panel.MenuRunRoutine;
								cancelRoutine = cancelRoutine || panel.MenuCancelRoutine;
							}
						}
					}
				}
				// When the selected menu lists no tasks, the other panels are refreshed with
				// UpdateView(false), which matches the deselection done in
				// menupanel_SelectedMenuChanged.
				if(_rapKernel.IsMultiMoveSystem && selectedMenu.TaskListEmpty)
				{
					foreach(TpsCtrlMenuDataPanel panel in _panMenuDataPanelArray)
					{
						if (panel != null && panel != activePanel)
							panel.UpdateView(false);
					}
				}

				// Run routine is always enabled if info here is supported
				mnuRunRoutine.Enabled = ( infoShow ? true : runRoutine);
				// While cancel is disabled its caption is blank, so the button reads as empty and
				// not greyed out.
				mnuCancelRoutine.Enabled = cancelRoutine;
				mnuCancelRoutine.Text = mnuCancelRoutine.Enabled ? GRM.GetString("TXT_MENU_CANCEL_ROUTINE") : string.Empty;
				mnuPPtoMain.Enabled = ppToMain;
			}
			catch(Exception ex)
			{
				ExceptionHandler.HandleException(this, "menupanel_MenuButtonChanged", ex);
			}
		}
		
		/// <summary>
		/// Handles the taskStateChanged event of all the MenuDataPanels
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void menupanel_TaskStateChanged(object sender, EventArgs e)
		{
			try
			{
				// Length 1 means the single-task layout, whose icon lives in the header picture
				// box and not on a tab.
				if(_panMenuDataPanelArray.Length == 1)
				{
					try
					{
						// Indexes 0 to 3 pick the stopped, busy, blocked and paused images from
						// the project resources; any other value shows no icon.
						switch(_panMenuDataPanelArray[0].TaskStateImageIndex)
						{
							case 0:
								imgSingleMoveTaskState.Image =
									global::TpsViewSYMERIA.Properties.Resources.TaskStopped_Trans;
								break;
							case 1:
								imgSingleMoveTaskState.Image =
									global::TpsViewSYMERIA.Properties.Resources.TaskBusy_Trans;
								break;
							case 2:
								imgSingleMoveTaskState.Image =
									global::TpsViewSYMERIA.Properties.Resources.TaskBlocked_Trans;
								break;
							case 3:
								imgSingleMoveTaskState.Image =
									global::TpsViewSYMERIA.Properties.Resources.TaskPaused_Trans;
								break;
							default:
								imgSingleMoveTaskState.Image = null;
								break;
						}
					}
					catch
					{
						imgSingleMoveTaskState.Image = null;
					}
					imgSingleMoveTaskState.Invalidate();
				}
				else
				{
					// In the tab layout the sender must be one of the panels; its position in the
					// array is the tab whose icon is updated.
					TpsCtrlMenuDataPanel mdc = (TpsCtrlMenuDataPanel)sender;
					for(int i=0; i < _panMenuDataPanelArray.Length; ++i)
					{
						if (_panMenuDataPanelArray[i] == mdc)
							_tabControl.TabPages[i].ImageIndex = mdc.TaskStateImageIndex;
					}
					_tabControl.Invalidate();
				}
			}
			catch(Exception ex)
			{
				ExceptionHandler.HandleException(this, "menupanel_TaskStateChanged", ex);
			}
		}

		/// <summary>
		/// Handles Tabpage changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void _tabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// Refreshes the newly shown panel so its list and the state that drives the
				// buttons are current.
				_panMenuDataPanelArray[_tabControl.SelectedIndex].UpdateView(true);
			}
			catch(Exception ex)
			{
				ExceptionHandler.HandleException(this, "_tabControl_SelectedIndexChanged", ex);
			}
		}

		/// <summary>
		/// Run routine menu control
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void mnuRunRoutine_Click(object sender, EventArgs e)
		{
			try
			{
				// With no tab control (single-task layout) the only panel is at index 0.
				int ix = this._tabControl == null ? 0 : this._tabControl.SelectedIndex;
				TpsCtrlMenuDataPanel panel = _panMenuDataPanelArray[ix];

				string infoText;
				// The run is blocked, and a dialog explains why, only when start info is flagged
				// and some text exists; a flag with empty text lets the run go ahead.
				if (ShowStartInfo(panel, out infoText) && !string.IsNullOrEmpty(infoText))
				{
					GTPUMessageBox.Show(this, null, string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_DLG_SERV_COULD_NOT_EXECUTE"), infoText), null);
				}
				else if (_theMenuType == MenuDataType.Setup)
				{
					// Execute setup in this order:
					// Run the current rapid task ( the one showing in the TpsCtrlMenuDataPanel )
					// Run all the other rapid tasks
					// Start the program of the current rapid task
					panel.RunServiceRoutine(panel.SelectedMenuData);

					if (_rapKernel.IsMultiMoveSystem)
					{
						for (int i = 0; i < _panMenuDataPanelArray.Length; i++)
						{
							TpsCtrlMenuDataPanel trp = _panMenuDataPanelArray[i];
							if (trp != panel)
							{
								// Linked tasks run their own setup menu with the same variable
								// name, found through GetTaskMenuData; every task not in the list
								// runs its blocked setup routine instead.
								if (panel.SelectedMenuData.InTaskList(trp.TaskName))
									trp.RunServiceRoutine(GetTaskMenuData(_rapKernel.RapidTasks[i], panel.SelectedMenuData));
								else
									trp.RunBlockedSetupRoutine();
							}
						}
					}
					// The active task's program is started only after every other task has been
					// given its routine.
					panel.ProgramStart();
				}
				else
				{
					// Here we handle the menu type Service1 or Service2 except PP to main
					panel.RunServiceRoutine(panel.SelectedMenuData);
				}
			}
			catch (Exception ex)
			{
				ErrLog.ShowErrorMessage(this, ErrorCategory.Info, "ViewMenuData.mnuRunRoutine_Click", ex);
			}
		}
		
		/// <summary>
		/// Cancel routine menu control
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void mnuCancelRoutine_Click(object sender, EventArgs e)
		{
			try
			{
				int ix = this._tabControl == null ? 0 : this._tabControl.SelectedIndex;

				// A Service1 routine runs on one task only, so only the visible panel is
				// cancelled; setup routines were started on all tasks, so every panel is
				// cancelled.
				if (_theMenuType == MenuDataType.Service1)
				{
					_panMenuDataPanelArray[ix].CancelServiceRoutine();
				}
				else
				{
					foreach(TpsCtrlMenuDataPanel panel in _panMenuDataPanelArray)
					{
						panel.CancelServiceRoutine();
					}
				}
			}
			catch (Exception ex)
			{
				ErrLog.ShowErrorMessage(this, ErrorCategory.Info, GRM.GetString("TXT_ERR_CANCEL_SERV_ROUTINE"), ex);
			}
		}
		
		/// <summary>
		/// PP to Main menu control
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void mnuPPtoMain_Click(object sender, EventArgs e)
		{
			// The index is worked out outside the try so the catch can name the task in its error
			// message.
			int ix = this._tabControl == null ? 0 : this._tabControl.SelectedIndex;
			try
			{
				_panMenuDataPanelArray[ix].SetPPtoMain(this);
			}
			catch(Exception ex)
			{
				ErrLog.ShowErrorMessage(this, ErrorCategory.External, string.Format(CultureInfo.InvariantCulture,
					GRM.GetString("TXT_ERR_RESET_PP"), _panMenuDataPanelArray[ix].TaskName), ex);
			}
		}		
		
		/// <summary>
		/// Refresh menu control
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void mnuRefresh_Click(object sender, EventArgs e)
		{
			try
			{
				// The refresh button stays disabled and the wait cursor stays on until the finally
				// block, so a second refresh cannot start during the reload.
				Cursor.Current = Cursors.WaitCursor;
				mnuRefresh.Enabled = false;
				if (_theMenuType == MenuDataType.Service1)
					MessageHandling.ShowInfoMsg(GRM.GetString("TXT_INFO_MENU_SERVICE"));
				else
					MessageHandling.ShowInfoMsg(GRM.GetString("TXT_INFO_MENU_SETUP"));

				// The kernel reloads first so that each panel's UpdateMenuData reads the new
				// lists.
				_rapKernel.ReloadMenudata();
				foreach (TpsCtrlMenuDataPanel pan in _panMenuDataPanelArray)
					pan.UpdateMenuData();
			}
			catch (Exception ex)
			{
				ErrLog.ShowErrorMessage(this, ErrorCategory.General, "ViewMenuData.mnuRefresh_Click", GRM.GetString("TXT_ERR_UPDATE_DATA"), ex);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
				mnuRefresh.Enabled = true;
				MessageHandling.ClearInfoMsg();
			}
		}

		/// <summary>
		/// Back menu control
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void mnuBack_Click(object sender, EventArgs e)
		{
			// The panels are deactivated before the view closes, and the message suppression set
			// in the constructor is lifted last.
			Deactivate();
			CloseMe();
			MessageHandling.ClearSupressedMessages();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewMenuData));
            this.mnuRunRoutine = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.mnuCancelRoutine = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.mnuPPtoMain = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.imlRunState = new System.Windows.Forms.ImageList();
            this.panSingleMove = new System.Windows.Forms.Panel();
            this.lblSingleMoveName = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.imgSingleMoveTaskState = new DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox();
            this.mnuRefresh = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.mnuBack = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.panSingleMove.SuspendLayout();
            this.SuspendLayout();
            // 
            // mnuRunRoutine
            // 
            this.mnuRunRoutine.Checked = false;
            this.mnuRunRoutine.DockToRight = false;
            this.mnuRunRoutine.Enabled = true;
            this.mnuRunRoutine.Image = null;
            this.mnuRunRoutine.ImageSelected = null;
            this.mnuRunRoutine.Index = 0;
            this.mnuRunRoutine.Pressed = false;
            this.mnuRunRoutine.Text = "Execute";
            this.mnuRunRoutine.Width = 128;
            // 
            // mnuCancelRoutine
            // 
            this.mnuCancelRoutine.Checked = false;
            this.mnuCancelRoutine.DockToRight = false;
            this.mnuCancelRoutine.Enabled = true;
            this.mnuCancelRoutine.Image = null;
            this.mnuCancelRoutine.ImageSelected = null;
            this.mnuCancelRoutine.Index = 1;
            this.mnuCancelRoutine.Pressed = false;
            this.mnuCancelRoutine.Width = 128;
            // 
            // mnuPPtoMain
            // 
            this.mnuPPtoMain.Checked = false;
            this.mnuPPtoMain.DockToRight = false;
            this.mnuPPtoMain.Enabled = true;
            this.mnuPPtoMain.Image = null;
            this.mnuPPtoMain.ImageSelected = null;
            this.mnuPPtoMain.Index = 2;
            this.mnuPPtoMain.Pressed = false;
            this.mnuPPtoMain.Text = "PZ-->main";
            this.mnuPPtoMain.Width = 128;
            // 
            // imlRunState
            // 
            this.imlRunState.ImageSize = new System.Drawing.Size(32, 32);
            this.imlRunState.Images.Clear();
            this.imlRunState.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.imlRunState.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            this.imlRunState.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
            this.imlRunState.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
            // 
            // panSingleMove
            // 
            this.panSingleMove.BackColor = System.Drawing.Color.White;
            this.panSingleMove.Controls.Add(this.lblSingleMoveName);
            this.panSingleMove.Controls.Add(this.imgSingleMoveTaskState);
            this.panSingleMove.Location = new System.Drawing.Point(0, 26);
            this.panSingleMove.Name = "panSingleMove";
            this.panSingleMove.Size = new System.Drawing.Size(320, 50);
            // 
            // lblSingleMoveName
            // 
            this.lblSingleMoveName.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblSingleMoveName.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            this.lblSingleMoveName.Location = new System.Drawing.Point(48, 5);
            this.lblSingleMoveName.Multiline = true;
            this.lblSingleMoveName.Size = new System.Drawing.Size(259, 24);
            this.lblSingleMoveName.TabIndex = 1;
            this.lblSingleMoveName.TextAlignment = System.Drawing.ContentAlignment.TopCenter;
            this.lblSingleMoveName.Title = "T_ROB1";
            // 
            // imgSingleMoveTaskState
            // 
            this.imgSingleMoveTaskState.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.imgSingleMoveTaskState.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            this.imgSingleMoveTaskState.Image = ((System.Drawing.Image)(resources.GetObject("imgSingleMoveTaskState.Image")));
            this.imgSingleMoveTaskState.Location = new System.Drawing.Point(10, 3);
            this.imgSingleMoveTaskState.Size = new System.Drawing.Size(32, 32);
            this.imgSingleMoveTaskState.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
            this.imgSingleMoveTaskState.TabIndex = 0;
            // 
            // mnuRefresh
            // 
            this.mnuRefresh.Checked = false;
            this.mnuRefresh.DockToRight = false;
            this.mnuRefresh.Enabled = true;
            this.mnuRefresh.Image = ((System.Drawing.Image)(resources.GetObject("mnuRefresh.Image")));
            this.mnuRefresh.ImageSelected = null;
            this.mnuRefresh.Index = 3;
            this.mnuRefresh.Pressed = false;
            this.mnuRefresh.Width = 128;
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
            // ViewMenuData
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.panSingleMove);
            this.MainMenu.MenuItems.Add(this.mnuRunRoutine);
            this.MainMenu.MenuItems.Add(this.mnuCancelRoutine);
            this.MainMenu.MenuItems.Add(this.mnuPPtoMain);
            this.MainMenu.MenuItems.Add(this.mnuRefresh);
            this.MainMenu.MenuItems.Add(this.mnuBack);
            this.Size = new System.Drawing.Size(640, 390);
            this.Text = "Service1-Menu";
            this.Load += new System.EventHandler(this.ViewMenuData_Load);
            this.Controls.SetChildIndex(this.panSingleMove, 0);
            this.panSingleMove.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion 

		// --------------------------------------------------------------------------------
		// ---- PRIVATE HELP METHODS ------------------------------------------------------
		// --------------------------------------------------------------------------------

		private void InitializeText()
		{
			// Replaces the fixed designer captions with localized text; the cancel caption is set
			// later by menupanel_MenuButtonChanged.
			mnuRunRoutine.Text = GRM.GetString("TXT_MENU_EXECUTE");
			mnuPPtoMain.Text = GRM.GetString("TXT_MENU_PPTOMAIN");
		}

		// --------------------------------------------------------------------------------
		// --- ITpsViewActivation methods and properties ------------------------------
		// --------------------------------------------------------------------------------
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public void Activate()
		{
			try
			{
				// The null check covers calls made after Dispose has cleared the array; failures
				// are only logged, so activation never throws.
				if(_panMenuDataPanelArray != null)
				{
					foreach(TpsCtrlMenuDataPanel panel in _panMenuDataPanelArray)
						panel.Activate();

				}
			}
			catch(Exception ex)
			{
				ExceptionHandler.HandleException(this, "Activate", ex);
			}
		}

		/// <summary>
		/// Calls Deactivate on every panel, and mnuBack_Click calls it before closing; like
		/// Activate it logs failures and does not throw.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public void Deactivate()
		{
			try
			{
				if(_panMenuDataPanelArray != null)
				{
					foreach(TpsCtrlMenuDataPanel panel in _panMenuDataPanelArray)
						panel.Deactivate();
				}
			}
			catch(Exception ex)
			{
				ExceptionHandler.HandleException(this, "Deactivate", ex);
			}
		}
	}
}
