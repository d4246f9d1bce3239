/*
 * Shows a dialog while a cycle start is pending, with a localized header, a message and one Cancel
 * button. The constructor builds the controls, resets DialogResult to None, and then replaces the
 * designer placeholder texts with strings looked up by key through GRM. Clicking Cancel sets
 * DialogResult to Cancel and then calls CloseMe.
 */
using System;
using System.Drawing;
using System.ComponentModel;


using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Helper;


namespace TpsViewSYMERIA
{
	/// <summary>
	/// Summary description for CycleStartMessageBox.
	/// </summary>
	internal class CycleStartMessageBox : DRAVEVIO.Robotics.Tps.Windows.Forms.TpsForm
	{
		private DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox pictureBox1;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.Button cmdCancel;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox txtMessage;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// CycleStartMessageBox
		/// </summary>
		public CycleStartMessageBox()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Starts as None; within this class only cmdCancel_Click changes it.
			this.DialogResult = System.Windows.Forms.DialogResult.None;

			// Runs after InitializeComponent so these lookups overwrite the designer texts
			// "Cancel" and "text".
			this.Text = GRM.GetString("TXT_DLG_START_HEADER");
			txtMessage.Text = GRM.GetString("TXT_DLG_START_MSG");
			cmdCancel.Text = GRM.GetString("TXT_MENU_CANCEL");

		}

		#region Windows Form Designer generated code
		/// <summary>
		/// InitializeComponent.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CycleStartMessageBox));
            this.pictureBox1 = new DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox();
            this.cmdCancel = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
            this.txtMessage = new DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.pictureBox1.Font = global::DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(18, 76);
            this.pictureBox1.Size = new System.Drawing.Size(110, 87);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
            this.pictureBox1.TabIndex = 0;
            // 
            // cmdCancel
            // 
            this.cmdCancel.BackColor = System.Drawing.SystemColors.Control;
            this.cmdCancel.BackgroundImage = null;
            this.cmdCancel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.cmdCancel.Font = global::DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            this.cmdCancel.Image = null;
            this.cmdCancel.Location = new System.Drawing.Point(177, 231);
            this.cmdCancel.Size = new System.Drawing.Size(140, 51);
            this.cmdCancel.TabIndex = 2;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.TextAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.ContentAlignmentDRAVEVIO.MiddleLeft;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // txtMessage
            // 
            this.txtMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtMessage.CaretVisible = false;
            this.txtMessage.Font = global::DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            this.txtMessage.Location = new System.Drawing.Point(134, 43);
            this.txtMessage.Multiline = true;
            this.txtMessage.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.txtMessage.SelectionLength = 0;
            this.txtMessage.SelectionStart = 0;
            this.txtMessage.SelectionVisible = false;
            this.txtMessage.Size = new System.Drawing.Size(316, 170);
            this.txtMessage.TabIndex = 8;
            this.txtMessage.Text = "text";
            this.txtMessage.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtMessage.WordWrap = true;
            // 
            // CycleStartMessageBox
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ControlBorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.txtMessage);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.cmdCancel);
            this.FormAppearance = true;
            this.Location = new System.Drawing.Point(85, 35);
            this.Size = new System.Drawing.Size(470, 300);
            this.TitleBarColor = System.Drawing.Color.Blue;
            this.Controls.SetChildIndex(this.cmdCancel, 0);
            this.Controls.SetChildIndex(this.pictureBox1, 0);
            this.Controls.SetChildIndex(this.txtMessage, 0);
            this.ResumeLayout(false);

		}
		#endregion

		// The form overrides dispose to clean up the component list.
        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			// The guard skips work on a repeat call, and the finally block still reaches
			// base.Dispose if components.Dispose throws.
			if ( !IsDisposed )
			{
				try
				{
					if (disposing)
					{
						if (components != null) 
						{
							components.Dispose();
						}
					}				
				}
				finally 
				{
					base.Dispose(disposing);
				}
			}
		}

		private void cmdCancel_Click(object sender, EventArgs e)
		{
			// Set before CloseMe so the result is already in place when the form closes.
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CloseMe();
		}
	}
}
