/*
 * Shows controller signals in two side-by-side lists, inputs on the left and outputs on the right,
 * with a text line below for the selected signal. The constructor builds the fixed layout, places
 * a list view in each panel and sets localized headers. AddSignal creates one row per signal name
 * and files it by direction. Only one row across both lists stays selected, and its label is shown
 * below. Setting, resetting, the access-mode state and its change event all come from the output
 * list, and Activate, Deactivate and Dispose pass on to both lists.
 */
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using System;
using Forms=System.Windows.Forms;

namespace TpsViewSYMERIA
{
    internal sealed class SignalPanel : TpsControl, ITpsViewActivation
    {
        private SignalListView lsvInputs;
        private SignalListView lsvOutputs;
        private TpsLabel lblSignalText;
        private Forms.Panel panOutputs;
        private Forms.Panel panInputs;
        private PictureBox picInfoInputs;

        /// <summary>
        /// Raised when the output list reports a change of signal access mode, always on the
        /// panel's UI thread.
        /// </summary>
        public event EventHandler SignalAccessModeChanged;

        public SignalPanel()
        {
            try
            {
                // InitializeComponent must run first: InitializeListView sizes each list from
                // panInputs and panOutputs and adds it to them, which would fail on null panels.
                InitializeComponent();
                InitializeListView();
                // Runs last so the localized headers replace the placeholder headers set in
                // InitializeListView.
                InitializeText();
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "SignalPanel", ex);
                throw;
            }
        }

        private void InitializeText()
        {
            lsvInputs.Header = GRM.GetString("TXT_SIGNAL_HEADER_INPUT");
            lsvOutputs.Header = GRM.GetString("TXT_SIGNAL_HEADER_OUTPUT");
        }

        private void InitializeListView()
        {
            lsvInputs = new SignalListView();
            lsvOutputs = new SignalListView();
            SuspendLayout();
            // 
            // lsvInputs
            // 
            lsvInputs.Header = "Input";
            lsvInputs.Location = new System.Drawing.Point(0, 0);
            // Each list fills its 317 by 259 panel from the panel's origin.
            lsvInputs.Size = panInputs.Size;
            lsvInputs.TabIndex = 0;
            lsvInputs.SelectedIndexChanged += lsvInputs_SelectedIndexChanged;
            // 
            // lsvOutputs
            // 
            lsvOutputs.Header = "Output";
            lsvOutputs.Location = new System.Drawing.Point(0, 0);
            lsvOutputs.Size = panOutputs.Size;
            lsvOutputs.TabIndex = 1;
            // Only the output list forwards access-mode changes; the input list reports only
            // selection.
            lsvOutputs.SignalAccessModeChanged += lsvOutputs_SignalAccessModeChanged;
            lsvOutputs.SelectedIndexChanged += lsvOutputs_SelectedIndexChanged;
            
            panInputs.Controls.Add(lsvInputs);
            panOutputs.Controls.Add(lsvOutputs);
           
            // Repeats the position and the 638 by 280 size set in InitializeComponent.
            Location = new System.Drawing.Point(1,1);
            Size = new System.Drawing.Size(638, 280);
            lblSignalText.Text = String.Empty;;
            

            ResumeLayout(false);

        }

        /// <summary>
        /// Layout: two 317-pixel-wide panels at x 0 and 319, both 259 high, then an info icon at
        /// (0,259) and the 615-pixel text line at (20,263) beneath them.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignalPanel));
            lblSignalText = new TpsLabel();
            panOutputs = new Forms.Panel();
            panInputs = new Forms.Panel();
            picInfoInputs = new PictureBox();
            SuspendLayout();
            // 
            // lblSignalText
            // 
            lblSignalText.BorderStyle = Forms.BorderStyle.None;
            lblSignalText.Font = TpsFont.Font9b;
            lblSignalText.Location = new System.Drawing.Point(20, 263);
            lblSignalText.Multiline = true;
            lblSignalText.Size = new System.Drawing.Size(615, 15);
            lblSignalText.TabIndex = 2;
            lblSignalText.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
            lblSignalText.Title = "text";
            // 
            // panOutputs
            // 
            panOutputs.Location = new System.Drawing.Point(319, 0);
            panOutputs.Name = "panOutputs";
            panOutputs.Size = new System.Drawing.Size(317, 259);
            // 
            // panInputs
            // 
            panInputs.Location = new System.Drawing.Point(0, 0);
            panInputs.Name = "panInputs";
            panInputs.Size = new System.Drawing.Size(317, 259);
            // 
            // picInfoInputs
            // 
            picInfoInputs.BorderStyle = Forms.BorderStyle.None;
            picInfoInputs.Font = TpsFont.Font12b;
            picInfoInputs.Image = (System.Drawing.Image)resources.GetObject("picInfoInputs.Image");
            picInfoInputs.Location = new System.Drawing.Point(0, 259);
            picInfoInputs.Size = new System.Drawing.Size(20, 20);
            picInfoInputs.SizeMode = Forms.PictureBoxSizeMode.CenterImage;
            picInfoInputs.TabIndex = 5;
            // 
            // SignalPanel
            // 
            AutoScaleMode = Forms.AutoScaleMode.Inherit;
            Controls.Add(picInfoInputs);
            Controls.Add(panInputs);
            Controls.Add(panOutputs);
            Controls.Add(lblSignalText);
            Location = new System.Drawing.Point(1, 1);
            Size = new System.Drawing.Size(638, 280);
            ResumeLayout(false);
        }

        /// <summary>
        /// Adds the signal with an empty description.
        /// </summary>
        public void AddSignal( string signalName)
        {
            try
            {
                AddSignal( signalName,string.Empty);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "AddSignal", ex);
                throw;
            }
        }

        public void AddSignal( string signalName,string description)
        {
            try
            {
                // The row itself determines whether the signal is an output; its second argument
                // is always empty here.
                SignalListViewItem sig = new SignalListViewItem( signalName,String.Empty ,description);

                if (sig.SignalIsOutput)
                {
                    lsvOutputs.Items.Add(sig);
                } 
                else
                {
                    lsvInputs.Items.Add(sig);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "AddSignal", ex);
                throw;
            }
        }
        public void DeleteAllSignals()
        {
            try
            {
                // foreach casts every item to SignalListViewItem, so the lists must hold only that
                // type; each row is disposed before the list is cleared.
                foreach (SignalListViewItem sig in lsvInputs.Items)
                {
                    if (sig != null) sig.Dispose();
                }
                lsvInputs.Items.Clear();
                foreach (SignalListViewItem sig in lsvOutputs.Items)
                {
                    if (sig != null) sig.Dispose();
                }
                lsvOutputs.Items.Clear();
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "DeleteAllSignals", ex);
                throw;
            }
        }
        public void SetOutputSignal()
        {
            try
            {
                // Delegates to the output list; input signals cannot be set from this panel.
                lsvOutputs.SetSignal();
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "SetOutputSignal", ex);
                throw;
            }
        }
        public void ResetOutputSignal()
        {
            try
            {
                lsvOutputs.ResetSignal();
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "ResetOutputSignal", ex);
                throw;
            }
        }
        /// <summary>
        /// Access mode, editor need and auto-mode permission all come from the output list.
        /// </summary>
        public bool SignalChangeable { get { return lsvOutputs.SignalAccessMode; } }
        public bool SignalEditorRequired { get { return lsvOutputs.SignalEditorRequired; } }
        public bool SignalChangingInAutoModeAllowed
        { 
            get { return lsvOutputs.SignalChangeInAutoAllowed; }
            set { lsvOutputs.SignalChangeInAutoAllowed = value; }
        }
        #region events handling
        private void lsvOutputs_SignalAccessModeChanged(object sender, EventArgs e)
        {
            try
            {
                // With no subscriber nothing is marshalled. Otherwise a call from another thread
                // is re-invoked on the UI thread and then returns, so subscribers run once and
                // only there.
                if (SignalAccessModeChanged!=null)
                {
                    if(InvokeRequired)
                    {
                        Invoke(new EventHandler(lsvOutputs_SignalAccessModeChanged), new object [] { sender, e});
                        return;
                    }
                    SignalAccessModeChanged(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "lsvOutputs_SignalAccessModeChanged", ex);
            }
        }

        private void lsvOutputs_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (lsvOutputs.SelectedIndex > -1)
                {
                     // Shows the selected output's label; the text is kept when the selection is
                     // removed.
                     lblSignalText.Text = lsvOutputs.SignalLabel; 
                     lblSignalText.BringToFront();
                }
                // Keeps one selection across both lists. Deselecting the input list raises its
                // handler, which finds index -1 and does nothing, so the two handlers do not loop.
                if ((lsvInputs.SelectedIndex > -1) && (lsvOutputs.SelectedIndex > -1))
                {
                    lsvInputs.SelectedIndex = -1;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "lsvOutputs_SelectedIndexChanged", ex);
            }
        }

        private void lsvInputs_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (lsvInputs.SelectedIndex > -1)
                {
                    lblSignalText.Text = lsvInputs.SignalLabel; 
                    lblSignalText.BringToFront();
                }
                // Mirror of the output handler: selecting an input clears the output selection.
                if ((lsvInputs.SelectedIndex > -1) && (lsvOutputs.SelectedIndex > -1))
                {
                    lsvOutputs.SelectedIndex = -1;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "lsvInputs_SelectedIndexChanged", ex);
            }
        }
        #endregion
        #region Dispose
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    try
                    {
                        // Rows are disposed first, while both lists still exist.
                        DeleteAllSignals();
                        if (lsvInputs != null)
                        {
                            lsvInputs.SelectedIndexChanged -= lsvInputs_SelectedIndexChanged;
                            lsvInputs.Dispose();
                            lsvInputs = null;
                        }
                        if (lsvOutputs != null)
                        {
                            lsvOutputs.SignalAccessModeChanged -= lsvOutputs_SignalAccessModeChanged;
                            lsvOutputs.SelectedIndexChanged -= lsvOutputs_SelectedIndexChanged;
                            lsvOutputs.Dispose();
                            lsvOutputs = null;
                        }
                        if (lblSignalText != null)
                        {
                            lblSignalText.Dispose();
                            lblSignalText = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception here skips the remaining disposal steps but is handled, so
                        // base.Dispose in finally always runs.
                        ExceptionHandler.HandleException(this, "Dispose", ex);
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);   
            }
        }
        #endregion
        #region ITpsViewActivation Members
        public void Activate()
        {
            try
            {
                // The null checks make these calls do nothing once Dispose has cleared the lists.
                if (lsvInputs != null) lsvInputs.Activate();
                if (lsvOutputs != null) lsvOutputs.Activate();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "Activate", ex);
            }
        }

        public void Deactivate()
        {
            try
            {
                if (lsvInputs != null) lsvInputs.Deactivate();
                if (lsvOutputs != null) lsvOutputs.Deactivate();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, "Deactivate", ex);
            }
        }
        #endregion
    }
}
