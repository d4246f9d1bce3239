/*
 * Lets the operator edit one cycle record read from the robot task and write it back. The
 * constructors call FillDataView, which reads the record by array index, fills the editors and
 * builds the list of cycles it may continue with. The CheckedChanged handlers of the four type
 * buttons decide which editors are active, and every edit sets Modified, which also enables the
 * Apply menu item. Apply reads the record again, overlays the edited values, checks them and
 * writes the record back; Cancel asks for confirmation first if anything was changed.
 */
#define CODE_ANALYSIS

using System;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using DRAVEVIO.Robotics.Helper;


namespace TpsViewSYMERIA
{
	/// <summary>
	/// Summary description for ViewCycleData.
	/// </summary>
	internal class ViewCycleData : DRAVEVIO.Robotics.Tps.Windows.Forms.TpsForm
	{
		#region Member variables
		private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuApply;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem mnuCancel;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox rpCycleType;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox grpCycleEditor;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox grpFinished;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.RadioButton radContinous;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.RadioButton radPeriodical;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.RadioButton radStartCycleCount;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.RadioButton radActionCycleCount;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox cbxContinueIndex;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblInterval;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblCycleCount;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblTitle;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblCycleName;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblActionCycleType;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblStartCycleType;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.NumEditor nedInterval;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.NumEditor nedCycleCount;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// The record being edited; FillDataView sets it and Apply replaces it with a fresh read,
		/// so the radio handlers always load values from it.
		/// </summary>
		private CycleData _theCycleData;
		private RapidTask _rapTask;
		private CtrlMenuItem _menuItem;
		/// <summary>
		/// Set true only after a successful write in Apply; callers read it through
		/// CycleDataChanged once the dialog has closed.
		/// </summary>
		private bool _bCycleDataChanged;
		/// <summary>
		/// Backing field for Modified; always set through the property so the Apply item's Enabled
		/// state follows it.
		/// </summary>
		private bool _bModified;
		/// <summary>
		/// Kept in step with cbxContinueIndex: entry 0 is CycleData.Empty, paired with the go-home
		/// combo item, and each later entry matches the combo item at the same position.
		/// </summary>
		private Collection<CycleData> _liContinueCycle;

		#endregion

		#region Constructor / destructor
		/// <summary>
		/// Setup shared by both public constructors; they chain to it before reading any cycle
		/// data.
		/// </summary>
		private ViewCycleData()
		{
			try 
			{
				InitializeComponent();
				InitializeText();

				// add event handler for OK clicked
				mnuApply.Click +=new EventHandler(mnuApply_Click);

				// add event handler for cancel clicked
				mnuCancel.Click += new EventHandler(mnuCancel_Click);

				// Starts unmodified, so Apply stays disabled until the operator changes something.
				CycleDataChanged = false;
				_bModified = false;
			} 
			catch(Exception e) 
			{
				// Reports the error, then rethrows so the caller never gets a half-built dialog.
				DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.ReThrowException(this, "ViewCycleData", e);
				throw;
			}
		}

		public ViewCycleData(RapidTask task , CtrlMenuItem item) : this()
		{
			try 
			{
				MenuItem = item;
				_rapTask = task;
				// The array index comes from the CycleData stored in the menu item's Tag; any
				// other Tag type makes the cast throw.
				FillDataView(((CycleData)MenuItem.Tag).ArrayIndex);
			} 
			catch(Exception e) 
			{
				DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.ReThrowException(this, "ViewCycleData", e);
				throw;
			}
		}

		public ViewCycleData(RapidTask task , int arrayIndex) : this()
		{
			try 
			{
				// With no menu item, Apply has no Tag to update after writing.
				MenuItem = null;
				_rapTask = task;
				FillDataView(arrayIndex);
			} 
			catch(Exception e) 
			{
				DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.ReThrowException(this, "ViewCycleData", e);
				throw;
			}
		}

		/**
		 * Fills the cycledata members with data and show the view
		 * @returns void*/
		void FillDataView(int arrayIndex)
		{
			try 
			{
				// Everything shown afterwards comes from this read; the radio handlers triggered
				// below depend on _theCycleData already being set.
				_theCycleData = _rapTask.ReadCycleData(arrayIndex);

				lblCycleName.Text = _theCycleData.Name;
				nedCycleCount.Value = _theCycleData.NoOfExecCycles;
				nedInterval.Value = _theCycleData.Interval;

				// Clears all four buttons first, so the switch below always changes the chosen
				// button's state and runs its CheckedChanged handler.
				radStartCycleCount.Checked = false;
				radActionCycleCount.Checked = false;
				radPeriodical.Checked = false;
				radContinous.Checked = false;

				_liContinueCycle = new Collection<CycleData>();
				_liContinueCycle.Clear();
				// The placeholder at position 0 keeps list indexes aligned with the combo, whose
				// first item is the go-home text.
				_liContinueCycle.Add(CycleData.Empty);

				cbxContinueIndex.Items.Clear();
				cbxContinueIndex.Items.Add(DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_CBX_GOHOME"));
				cbxContinueIndex.SelectedIndex = 0;

				foreach (CycleData cycle in _rapTask.CycleDataList)
				{
					// Only Continuous and CycleCountStart cycles are offered as targets to
					// continue with.
					if (((cycle.CycleType == CycleType.Continuous) || (cycle.CycleType == CycleType.CycleCountStart))) 
					{
						// WorkItem 8857: The current cycle can not be selected as cycle to restart with. 
						if (_theCycleData.Name != cycle.Name)
						{
							_liContinueCycle.Add(cycle);
							cbxContinueIndex.Items.Add(cycle.Name);
						}
						
						// When the stored ContinueIndex equals this cycle's Index, the last combo
						// item becomes selected; if no cycle matches, the go-home item selected
						// above stays.
						if (_theCycleData.ContinueIndex == cycle.Index) 
						{
							cbxContinueIndex.SelectedIndex = cbxContinueIndex.Items.Count - 1;
						}
					}
				}

				// The type may only change within the start group (Continuous or CycleCountStart).
				// An action-count cycle stays an action-count cycle, and any other type stays
				// periodical.
				if (_theCycleData.CycleType == CycleType.Continuous || _theCycleData.CycleType == CycleType.CycleCountStart)
				{
					radContinous.Enabled = true;
					radStartCycleCount.Enabled = true;
					radPeriodical.Enabled = false;
					radActionCycleCount.Enabled = false;
				} 
				else 
				{
					radContinous.Enabled = false;
					radStartCycleCount.Enabled = false;
					if (_theCycleData.CycleType == CycleType.CycleCountAction) 
					{
						radPeriodical.Enabled = false;
						radActionCycleCount.Enabled = true;
					} 
					else 
					{
						radPeriodical.Enabled = true;
						radActionCycleCount.Enabled = false;
					}
				}

				// Any type not listed, including Continuous, falls through to the continuous
				// button.
				switch (_theCycleData.CycleType) 
				{
					case CycleType.CycleCountStart:
						radStartCycleCount.Checked = true;
						break;
					case CycleType.CycleCountAction:
						radActionCycleCount.Checked = true;
						break;
					case CycleType.Periodical:
						radPeriodical.Checked = true;
						break;
					default:
						radContinous.Checked = true;
						break;
				}
				// Checking a button above runs a handler that sets Modified true, so it is reset
				// here, after all programmatic changes.
				Modified = false;
			}
			catch (Exception e)
			{
				DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.ReThrowException(this, "FillDataView", e);
				throw;
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		protected override void Dispose( bool disposing )
		{
			// Guards against running the cleanup a second time.
			if (!base.IsDisposed)
			{
				try 
				{
					if( disposing )
					{
						try
						{
							if (_liContinueCycle != null)
							{
								_liContinueCycle.Clear();
								_liContinueCycle = null;
							}
							_rapTask = null;
							MenuItem = null;
						}
						catch (Exception e)
						{
							DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.HandleException(this, "Dispose", e);
						}

						if (components != null) 
						{
							components.Dispose();
						}
					}
				}
				finally
				{
					// Runs even if the cleanup above throws, so the base form is always disposed.
					base.Dispose( disposing );
				}
			}
		}
		#endregion
		
		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mnuApply = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
			this.radContinous = new DRAVEVIO.Robotics.Tps.Windows.Forms.RadioButton();
			this.rpCycleType = new DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox();
			this.lblStartCycleType = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
			this.lblActionCycleType = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
			this.radActionCycleCount = new DRAVEVIO.Robotics.Tps.Windows.Forms.RadioButton();
			this.radPeriodical = new DRAVEVIO.Robotics.Tps.Windows.Forms.RadioButton();
			this.radStartCycleCount = new DRAVEVIO.Robotics.Tps.Windows.Forms.RadioButton();
			this.grpCycleEditor = new DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox();
			this.nedInterval = new DRAVEVIO.Robotics.Tps.Windows.Forms.NumEditor();
			this.nedCycleCount = new DRAVEVIO.Robotics.Tps.Windows.Forms.NumEditor();
			this.lblInterval = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
			this.lblCycleCount = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
			this.grpFinished = new DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox();
			this.cbxContinueIndex = new DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox();
			this.lblTitle = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
			this.lblCycleName = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
			this.mnuCancel = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
			this.rpCycleType.SuspendLayout();
			this.grpCycleEditor.SuspendLayout();
			this.grpFinished.SuspendLayout();
			this.SuspendLayout();
			// 
			// mnuApply
			// 
			this.mnuApply.Checked = false;
			this.mnuApply.DockToRight = true;
			this.mnuApply.Enabled = true;
			this.mnuApply.Image = null;
			this.mnuApply.ImageSelected = null;
			this.mnuApply.Index = 1;
			this.mnuApply.Pressed = false;
			this.mnuApply.Text = "OK";
			this.mnuApply.Width = 128;
			// 
			// radContinous
			// 
			this.radContinous.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
			this.radContinous.Location = new System.Drawing.Point(15, 56);
			this.radContinous.Size = new System.Drawing.Size(248, 32);
			this.radContinous.TabIndex = 2;
			this.radContinous.Text = "Kontinuierlich";
			this.radContinous.CheckedChanged += new System.EventHandler(this.radContinous_CheckedChanged);
			// 
			// rpCycleType
			// 
			this.rpCycleType.Controls.Add(this.lblStartCycleType);
			this.rpCycleType.Controls.Add(this.lblActionCycleType);
			this.rpCycleType.Controls.Add(this.radActionCycleCount);
			this.rpCycleType.Controls.Add(this.radPeriodical);
			this.rpCycleType.Controls.Add(this.radStartCycleCount);
			this.rpCycleType.Controls.Add(this.radContinous);
			this.rpCycleType.HorizontalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.HorAlign.Left;
			this.rpCycleType.LineStyle = DRAVEVIO.Robotics.Tps.Windows.Forms.LineStyle.Thin;
			this.rpCycleType.Location = new System.Drawing.Point(20, 70);
			this.rpCycleType.Name = "rpCycleType";
			this.rpCycleType.Size = new System.Drawing.Size(280, 254);
			this.rpCycleType.Title = "Zyklustyp";
			this.rpCycleType.VerticalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.VerAlign.Top;
			// 
			// lblStartCycleType
			// 
			this.lblStartCycleType.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
			this.lblStartCycleType.Location = new System.Drawing.Point(15, 26);
			this.lblStartCycleType.Size = new System.Drawing.Size(153, 24);
			this.lblStartCycleType.TabIndex = 7;
			this.lblStartCycleType.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
			this.lblStartCycleType.Title = "Start-Zyklen:";
			// 
			// lblActionCycleType
			// 
			this.lblActionCycleType.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
			this.lblActionCycleType.Location = new System.Drawing.Point(15, 143);
			this.lblActionCycleType.Size = new System.Drawing.Size(153, 24);
			this.lblActionCycleType.TabIndex = 6;
			this.lblActionCycleType.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
			this.lblActionCycleType.Title = "Aktions-Zyklen:";
			// 
			// radActionCycleCount
			// 
			this.radActionCycleCount.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
			this.radActionCycleCount.Location = new System.Drawing.Point(15, 173);
			this.radActionCycleCount.Size = new System.Drawing.Size(248, 32);
			this.radActionCycleCount.TabIndex = 5;
			this.radActionCycleCount.Text = "Anzahl an Zyklen";
			this.radActionCycleCount.CheckedChanged += new System.EventHandler(this.radActionCycleCount_CheckedChanged);
			// 
			// radPeriodical
			// 
			this.radPeriodical.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
			this.radPeriodical.Location = new System.Drawing.Point(15, 211);
			this.radPeriodical.Size = new System.Drawing.Size(248, 32);
			this.radPeriodical.TabIndex = 4;
			this.radPeriodical.Text = "Periodisch";
			this.radPeriodical.CheckedChanged += new System.EventHandler(this.radPeriodical_CheckedChanged);
			// 
			// radStartCycleCount
			// 
			this.radStartCycleCount.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
			this.radStartCycleCount.Location = new System.Drawing.Point(15, 93);
			this.radStartCycleCount.Size = new System.Drawing.Size(248, 32);
			this.radStartCycleCount.TabIndex = 3;
			this.radStartCycleCount.Text = "Anzahl an Zyklen";
			this.radStartCycleCount.CheckedChanged += new System.EventHandler(this.radStartCycleCount_CheckedChanged);
			// 
			// grpCycleEditor
			// 
			this.grpCycleEditor.Controls.Add(this.nedInterval);
			this.grpCycleEditor.Controls.Add(this.nedCycleCount);
			this.grpCycleEditor.Controls.Add(this.lblInterval);
			this.grpCycleEditor.Controls.Add(this.lblCycleCount);
			this.grpCycleEditor.HorizontalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.HorAlign.Left;
			this.grpCycleEditor.LineStyle = DRAVEVIO.Robotics.Tps.Windows.Forms.LineStyle.Thin;
			this.grpCycleEditor.Location = new System.Drawing.Point(327, 70);
			this.grpCycleEditor.Name = "grpCycleEditor";
			this.grpCycleEditor.Size = new System.Drawing.Size(290, 167);
			this.grpCycleEditor.Title = "Zyklen";
			this.grpCycleEditor.VerticalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.VerAlign.Top;
			// 
			// nedInterval
			// 
			this.nedInterval.BackColor = System.Drawing.SystemColors.Window;
			this.nedInterval.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.nedInterval.CaretVisible = false;
			this.nedInterval.Enabled = false;
			this.nedInterval.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
			this.nedInterval.Location = new System.Drawing.Point(27, 121);
			this.nedInterval.Maximum = new decimal(new int[] {
																 8388608,
																 0,
																 0,
																 0});
			this.nedInterval.Minimum = new decimal(new int[] {
																 0,
																 0,
																 0,
																 0});
			this.nedInterval.Multiline = true;
			this.nedInterval.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.nedInterval.SelectionLength = 0;
			this.nedInterval.SelectionStart = 0;
			this.nedInterval.SelectionVisible = false;
			this.nedInterval.Size = new System.Drawing.Size(161, 29);
			this.nedInterval.TabIndex = 11;
			this.nedInterval.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			this.nedInterval.Value = new decimal(new int[] {
															   1,
															   0,
															   0,
															   0});
			this.nedInterval.TextChanged += new System.EventHandler(this.nedInterval_TextChanged);
			//
			// nedCycleCount
			// 
			this.nedCycleCount.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.nedCycleCount.CaretVisible = false;
			this.nedCycleCount.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
			this.nedCycleCount.Location = new System.Drawing.Point(27, 56);
			this.nedCycleCount.Maximum = new decimal(new int[] {
																   8388608,
																   0,
																   0,
																   0});
			this.nedCycleCount.Minimum = new decimal(new int[] {
																   1,
																   0,
																   0,
																   0});
			this.nedCycleCount.Multiline = true;
			this.nedCycleCount.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.nedCycleCount.SelectionLength = 0;
			this.nedCycleCount.SelectionStart = 0;
			this.nedCycleCount.SelectionVisible = false;
			this.nedCycleCount.Size = new System.Drawing.Size(161, 29);
			this.nedCycleCount.TabIndex = 10;
			this.nedCycleCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			this.nedCycleCount.Value = new decimal(new int[] {
																 1,
																 0,
																 0,
																 0});
			this.nedCycleCount.TextChanged += new System.EventHandler(this.nedCycleCount_TextChanged);
			// 
			// lblInterval
			// 
			this.lblInterval.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
			this.lblInterval.Location = new System.Drawing.Point(27, 98);
			this.lblInterval.Size = new System.Drawing.Size(246, 20);
			this.lblInterval.TabIndex = 9;
			this.lblInterval.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
			this.lblInterval.Title = "Interval:";
			// 
			// lblCycleCount
			// 
			this.lblCycleCount.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
			this.lblCycleCount.Location = new System.Drawing.Point(27, 31);
			this.lblCycleCount.Size = new System.Drawing.Size(246, 20);
			this.lblCycleCount.TabIndex = 7;
			this.lblCycleCount.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
			this.lblCycleCount.Title = "Zyklenanzahl:";
			// 
			// grpFinished
			// 
			this.grpFinished.Controls.Add(this.cbxContinueIndex);
			this.grpFinished.HorizontalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.HorAlign.Left;
			this.grpFinished.LineStyle = DRAVEVIO.Robotics.Tps.Windows.Forms.LineStyle.Thin;
			this.grpFinished.Location = new System.Drawing.Point(327, 243);
			this.grpFinished.Name = "grpFinished";
			this.grpFinished.Size = new System.Drawing.Size(290, 81);
			this.grpFinished.Title = "Nach Beendigung";
			this.grpFinished.VerticalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.VerAlign.Top;
			// 
			// cbxContinueIndex
			// 
			this.cbxContinueIndex.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
			this.cbxContinueIndex.Location = new System.Drawing.Point(21, 34);
			this.cbxContinueIndex.Size = new System.Drawing.Size(252, 30);
			this.cbxContinueIndex.TabIndex = 6;
			this.cbxContinueIndex.Text = "comboBox1";
			this.cbxContinueIndex.SelectedIndexChanged += new System.EventHandler(this.cbxContinueIndex_SelectedIndexChanged);
			// 
			// lblTitle
			// 
			this.lblTitle.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
			this.lblTitle.Location = new System.Drawing.Point(21, 31);
			this.lblTitle.Size = new System.Drawing.Size(104, 25);
			this.lblTitle.TabIndex = 5;
			this.lblTitle.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
			this.lblTitle.Title = "Zyklus:";
			// 
			// lblCycleName
			// 
			this.lblCycleName.BackColor = System.Drawing.SystemColors.Window;
			this.lblCycleName.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
			this.lblCycleName.Location = new System.Drawing.Point(119, 31);
			this.lblCycleName.Size = new System.Drawing.Size(498, 25);
			this.lblCycleName.TabIndex = 6;
			this.lblCycleName.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
			this.lblCycleName.Title = "Zyklusname";
			// 
			// mnuCancel
			// 
			this.mnuCancel.Checked = false;
			this.mnuCancel.DockToRight = true;
			this.mnuCancel.Enabled = true;
			this.mnuCancel.Image = null;
			this.mnuCancel.ImageSelected = null;
			this.mnuCancel.Index = 0;
			this.mnuCancel.Pressed = false;
			this.mnuCancel.Text = "Abbruch";
			this.mnuCancel.Width = 128;
			// 
			// ViewCycleData
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.lblCycleName);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.grpFinished);
			this.Controls.Add(this.grpCycleEditor);
			this.Controls.Add(this.rpCycleType);
			this.MainMenu.MenuItems.Add(this.mnuCancel);
			this.MainMenu.MenuItems.Add(this.mnuApply);
			this.Size = new System.Drawing.Size(640, 390);
			this.Text = "Zykluseinstellungen";
			this.Controls.SetChildIndex(this.rpCycleType, 0);
			this.Controls.SetChildIndex(this.grpCycleEditor, 0);
			this.Controls.SetChildIndex(this.grpFinished, 0);
			this.Controls.SetChildIndex(this.lblTitle, 0);
			this.Controls.SetChildIndex(this.lblCycleName, 0);
			this.rpCycleType.ResumeLayout(false);
			this.grpCycleEditor.ResumeLayout(false);
			this.grpFinished.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region TpsForm
		/**
		 * Initialize all text to new language*/
		void InitializeText()
		{
			// The OK caption stays fixed; the other texts come from the language resources.
			mnuApply.Text = "OK";

			rpCycleType.Title = DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_CYCLE_TYPE");
			lblStartCycleType.Title = DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_CYCLE_TYPE_START_LBL");
			lblActionCycleType.Title = DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_CYCLE_TYPE_ACTION_LBL");
			radContinous.Text = DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_CYCLE_TYPE_CONT"); 			
			radStartCycleCount.Text = DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_CYCLE_TYPE_COUNT");
			radActionCycleCount.Text = DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_CYCLE_TYPE_ACTION");
			radPeriodical.Text = DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_CYCLE_TYPE_PERIODICAL"); 			
			grpCycleEditor.Title = DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_CYCLES"); 
			lblInterval.Title = DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_CYCLE_INTERVAL");
			lblCycleCount.Title = DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_CYCLE_COUNT_LABEL");
			grpFinished.Title = DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_CYCLE_FINISH");			
			lblTitle.Title = DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_CYCLE_TITLE");
			// The cycle name is shown through the label's Text, set in FillDataView, so the title
			// is left empty.
			lblCycleName.Title = "";
			mnuCancel.Text = DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_MENU_CANCEL");
			this.Text = DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_CYCLE_SETTING");
		}

		/// <summary>
		/// Clicked OK
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		void mnuApply_Click(object sender, EventArgs e)
		{
			try 
			{
				// Starts from a fresh copy of the record in the task, so fields this dialog does
				// not edit keep their current values, and only the edited ones are overlaid.
				_theCycleData = _rapTask.ReadCycleData(_theCycleData.ArrayIndex);

				// The decimal editor values are converted to int by truncation.
				_theCycleData.NoOfExecCycles = (int)nedCycleCount.Value;
				_theCycleData.Interval = (int)nedInterval.Value;

				// Only one button is checked at a time; when none of the three is checked, the
				// result is Continuous.
				if (radPeriodical.Checked) 
				{
					_theCycleData.CycleType = CycleType.Periodical;
				}
				else if (radStartCycleCount.Checked)
				{
					_theCycleData.CycleType = CycleType.CycleCountStart;
				}
				else if (radActionCycleCount.Checked)
				{
					_theCycleData.CycleType = CycleType.CycleCountAction;
				}
				else
				{
					_theCycleData.CycleType = CycleType.Continuous;
				}

				if (_theCycleData.CycleType == CycleType.CycleCountStart ||
					_theCycleData.CycleType == CycleType.CycleCountAction ||
					_theCycleData.CycleType == CycleType.Periodical )
				{ //invalid count check only for types that use no of cycles
					// A count below 1 shows a warning and returns without writing, leaving the
					// dialog open for correction.
					if (_theCycleData.NoOfExecCycles < 1) 
					{
						DRAVEVIO.Robotics.Tps.Windows.Forms.GTPUMessageBox.Show(this, null, GRM.GetString("TXT_DLG_CYCLE_COUNT_ZERO"), GRM.GetString("TXT_DLG_HEADER_CYCLE_APPLY"), MessageBoxIcon.Warning, MessageBoxButtons.OK);
						return;
					}

					if (_theCycleData.CycleType == CycleType.Periodical && _theCycleData.Interval < 1)
					{
						DRAVEVIO.Robotics.Tps.Windows.Forms.GTPUMessageBox.Show(this, null, GRM.GetString("TXT_DLG_CYCLE_INTERVAL_ZERO"), GRM.GetString("TXT_DLG_HEADER_CYCLE_APPLY"), MessageBoxIcon.Warning, MessageBoxButtons.OK);
						return;
					}
				}

				// A continue target is kept only for CycleCountStart with an item other than
				// go-home selected; every other case stores 0.
				if (_theCycleData.CycleType == CycleType.CycleCountStart && cbxContinueIndex.SelectedIndex > 0) 
				{
					foreach (CycleData cycle in _liContinueCycle) 
					{
						// Finds the target by the name shown in the combo, taking the first match.
						// For example, with "C" selected, ContinueIndex becomes that cycle's
						// Index.
						if (cycle.Name == cbxContinueIndex.Text) 
						{
							_theCycleData.ContinueIndex = cycle.Index;
							break;
						}
					}
				}
				else 
				{
					_theCycleData.ContinueIndex = 0;
				}
				
				// The record is written before the flag is set and the dialog closed, so an
				// exception here leaves CycleDataChanged false and the dialog open.
				_rapTask.WriteCycleData(_theCycleData);
				CycleDataChanged = true;

				if (MenuItem != null)
				{
					// Keeps the owner's menu item holding the record that was just written.
					MenuItem.Tag = _theCycleData;
				}

				this.DialogResult = DialogResult.OK;
				this.CloseMe();
			} 
			catch (Exception exp)
			{
				// Errors are shown to the operator, and the dialog stays open.
				ErrLog.ShowErrorMessage(this, DRAVEVIO.Robotics.Helper.ErrorCategory.General, "CycleDataView.mnuApply_Click", DRAVEVIO.Robotics.Helper.GRM.GetString("TXT_DLG_CYCLE_ERR_APPLY"), exp);
			}
		}

		/// <summary>
		/// Clicked Cancel
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		void mnuCancel_Click(object sender, EventArgs e)
		{
			try 
			{
				// WorkItem 10757: when Cancel is pressed we need to confirm discard of the edited data if it has been modified. 
				if (Modified)
				{
					// The message box is not modal: closing is left to MsgBox_Cancel_Closed once
					// the operator answers.
					DRAVEVIO.Robotics.Tps.Windows.Forms.GTPUMessageBox.Show(this, new DRAVEVIO.Robotics.Tps.Windows.Forms.MessageBoxEventHandler(this.MsgBox_Cancel_Closed), GRM.GetString("TXT_DLG_CYCLE_DISCARD_DATA"), GRM.GetString("TXT_DLG_CYCLE_HEADER_DISCARD_DATA"), MessageBoxIcon.Question, MessageBoxButtons.YesNo);
				}
				else
				{
					this.DialogResult = DialogResult.Cancel;
					this.CloseMe();
				}
			} 
			catch(Exception exp)
			{
				DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.HandleException(this, "mnuCancel_Click", exp);
			}
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		void MsgBox_Cancel_Closed(object sender, DRAVEVIO.Robotics.Tps.Windows.Forms.MessageBoxEventArgs e)
		{
			try 
			{
				// Only Yes discards the edits; No leaves the dialog open with its changes.
				if (e.DialogResult == DialogResult.Yes)
				{
					this.DialogResult = DialogResult.Cancel;
					this.CloseMe();
				}
			} 
			catch(Exception exp)
			{
				DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.HandleException(this, "MsgBox_Cancel_Closed", exp);
			}
		}
	
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void nedInterval_TextChanged(object sender, System.EventArgs e)
		{
			try 
			{
				// Every edit marks the dialog modified; the hint appears only while Periodical is
				// checked and the interval is below 1.
				Modified = true;
				if (radPeriodical.Checked && nedInterval.Value < 1)
				{
					MessageHandling.ShowInfoMsg(GRM.GetString("TXT_DLG_CYCLE_INTERVAL_ZERO"));
				}
				else
				{
					MessageHandling.ClearInfoMsg();
				}
			} 
			catch(Exception exp)
			{
				DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.HandleException(this, "nedInterval_TextChanged", exp);
			}
		}
	
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void radContinous_CheckedChanged(object sender, System.EventArgs e)
		{
			try 
			{
				// Continuous uses neither count, interval nor continue target, so all three are
				// disabled and the two editors shown grey.
				nedCycleCount.Enabled = false;
				nedCycleCount.Value = 0;
				nedCycleCount.BackColor = System.Drawing.Color.Gray;
				nedCycleCount.ForeColor = System.Drawing.Color.Gray;
				nedInterval.Enabled = false;
				nedInterval.Value = 0;
				nedInterval.BackColor = System.Drawing.Color.Gray;
				nedInterval.ForeColor = System.Drawing.Color.Gray;
				cbxContinueIndex.Enabled = false;
				Modified = true;
			} 
			catch(Exception exp)
			{
				DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.HandleException(this, "radContinous_CheckedChanged", exp);
			}
		}
	
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void radStartCycleCount_CheckedChanged(object sender, System.EventArgs e)
		{
			try 
			{
				nedCycleCount.Enabled = true;
				// Reloads the stored count, not any value typed earlier, each time this button's
				// state changes.
				nedCycleCount.Value = _theCycleData.NoOfExecCycles;
				nedCycleCount.BackColor = System.Drawing.Color.White;
				nedCycleCount.ForeColor = System.Drawing.SystemColors.ControlText;
				nedInterval.Enabled = false;
				nedInterval.Value = 0;
				nedInterval.BackColor = System.Drawing.Color.Gray;
				nedInterval.ForeColor = System.Drawing.Color.Gray;
				// The continue target is enabled only here, because Apply keeps it only for
				// CycleCountStart.
				cbxContinueIndex.Enabled = true;
				Modified = true;
			}
			catch(Exception exp)
			{
				DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.HandleException(this, "radStartCycleCount_CheckedChanged", exp);
			}
		}
	
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void radActionCycleCount_CheckedChanged(object sender, System.EventArgs e)
		{
			try 
			{
				nedCycleCount.Enabled = true;
				nedCycleCount.Value = _theCycleData.NoOfExecCycles;
				nedCycleCount.BackColor = System.Drawing.Color.White;
				nedCycleCount.ForeColor = System.Drawing.SystemColors.ControlText;
				nedInterval.Enabled = false;
				nedInterval.Value = 0;
				nedInterval.BackColor = System.Drawing.Color.Gray;
				nedInterval.ForeColor = System.Drawing.Color.Gray;
				// An action-count cycle has no interval or continue target; the interval hint is
				// cleared as well.
				cbxContinueIndex.Enabled = false;
				Modified = true;
				MessageHandling.ClearInfoMsg();
			} 
			catch(Exception exp)
			{
				DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.HandleException(this, "radActionCycleCount_CheckedChanged", exp);
			}
		}
	
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void radPeriodical_CheckedChanged(object sender, System.EventArgs e)
		{
			try 
			{
				nedCycleCount.Enabled = true;
				nedCycleCount.Value = _theCycleData.NoOfExecCycles;
				nedCycleCount.BackColor = System.Drawing.Color.White;
				nedCycleCount.ForeColor = System.Drawing.SystemColors.ControlText;
				nedInterval.Enabled = true;
				// Reloads the stored interval; a stored value below 1 brings up the hint at once.
				nedInterval.Value = _theCycleData.Interval;
				nedInterval.BackColor = System.Drawing.Color.White;
				nedInterval.ForeColor = System.Drawing.SystemColors.ControlText;
				cbxContinueIndex.Enabled = false;
				Modified = true;
				if (radPeriodical.Checked && nedInterval.Value < 1)
				{
					MessageHandling.ShowInfoMsg(GRM.GetString("TXT_DLG_CYCLE_INTERVAL_ZERO"));
				}
				else
				{
					MessageHandling.ClearInfoMsg();
				}
			} 
			catch(Exception exp)
			{
				DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.HandleException(this, "radPeriodical_CheckedChanged", exp);
			}
		}

		/// <summary>
		/// Runs whenever the selected item changes, including when FillDataView sets the selection;
		/// FillDataView resets Modified at its end.
		/// </summary>
		private void cbxContinueIndex_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			Modified = true;
		}

		private void nedCycleCount_TextChanged(object sender, System.EventArgs e)
		{
			Modified = true;
		}
		#endregion
	
		/// <summary>
		/// The menu item whose Tag carries the edited record; null when the dialog was opened with
		/// an array index.
		/// </summary>
		public CtrlMenuItem MenuItem
		{
			get
			{
				return _menuItem;
			}
			set
			{
				_menuItem = value;
			}
		}

		/// <summary>
		/// Setting this also sets the Apply item's Enabled state, so Apply can be pressed only
		/// after an edit.
		/// </summary>
		private bool Modified
		{
			get
			{
				return _bModified;
			}
			set
			{
				_bModified = value;
				mnuApply.Enabled = value;
			}
		}

		/// <summary>
		/// Read-only for callers; true only after Apply has written the record.
		/// </summary>
		public bool CycleDataChanged 
		{
			private set
			{
				_bCycleDataChanged = value;
			}
			get 
			{
				return _bCycleDataChanged;
			}
		}
	}
}
