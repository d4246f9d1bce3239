/*
 * Hit-tests presses on the selected row of a details-mode list to find which column was pressed,
 * then hands the row index, column index and cell rectangle to the overridable ClickOnColumn hook.
 * Derived classes implement that hook to pick an editor and call a ShowEditableControl overload.
 * That overload positions the editor with CompensateLocation, fills it from the cell and brings it
 * to the front. HideAllEditableControls runs before every hit test, so editors from an earlier
 * press are hidden first.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;

namespace TpsViewSYMERIA
{
	/// <summary>
	/// This ListView will work with editable controls.
	/// </summary>
	internal class EditableListView : DRAVEVIO.Robotics.Tps.Windows.Forms.ListView
	{

		#region Constructors
		/// <summary>
		/// Component designer required constructor.
		/// </summary>
		public EditableListView() :
			base()
		{
			try
			{
				this.Font = TpsFont.Font12;
				this.HeaderStyle = ColumnHeaderStyle.Nonclickable;
				// A single selection means SelectedItem and SelectedIndex name exactly the row
				// that OnMouseDown tests against.
				this.MultiSelect = false;
				this.ShowSelection = true;
				this.ShowNumberOfItems = true;
				this.SelectionEnabledOverScrollbuttons = true;
				// Details view provides the columns and subitems whose widths and texts the
				// editing code reads.
				this.View = View.Details;
			}
			catch (Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "EditableListView", ex);
				// The bare throw rethrows the caught exception with its original stack trace after
				// the handler has seen it.
				throw;
			}
		}
		#endregion

		#region Methods
		#region Protected

		/// <summary>
		/// This method is called when user click twice on a selected cell.
		/// </summary>
		/// <param name="selIndex"></param>
		/// <param name="colIndex"></param>
		/// <param name="rect"></param>
		protected virtual void ClickOnColumn(int selIndex, int colIndex, Rectangle rect) { }

		/// <summary>
		/// Compensates the location regarding borders and scroll bar.
		/// </summary>
		/// <param name="ctrl"></param>
		/// <param name="colIndex"></param>
		/// <param name="rect"></param>
		protected void CompensateLocation(Control ctrl, int colIndex, Rectangle rect)
		{
			try
			{
				// Adjustments to display in the right position.
				ctrl.Bounds = rect;
				// A one-column list takes this first branch, so the last-column adjustment never
				// applies to it.
				if (colIndex == 0)
				{
					// Don't show hidden parent line
					ctrl.Width = ctrl.Width + 8;
				}
				else if (colIndex == this.Columns.Count - 1)
				{
					// The last column
					ctrl.Left = ctrl.Left + 8;
					// Example: a last column at X 160, width 40 becomes Left 168, Width 28.
					ctrl.Width = ctrl.Width - 12;
				}
				else
				{
					// Example: a middle column at X 100, width 60 becomes Left 107, Width 68.
					ctrl.Left = ctrl.Left + 7;
					ctrl.Width = ctrl.Width + 8;
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "CompensateLocation", ex);
				throw;
			}
		}

		/// <summary>
		/// Makes all editable controls inivisible.
		/// </summary>
		protected virtual void HideAllEditableControls() { }

		/// <summary>
		/// OnMouseDown will set focus on the child control used for editing.
		/// </summary>
		/// <param name="e"></param>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		protected override void OnMouseDown(MouseEventArgs e)
		{
			try
			{
				base.OnMouseDown (e);

				// Only try to edit if item is selected
				if (this.SelectedItem != null)
				{
					// Make all editable cells inivisible
					HideAllEditableControls();

					// The running sum of widths gives each column's right edge, counted from x 0.
					// Example: with widths 80 and 60, column 1 spans 80 to 140, so a press at X
					// 100 selects i = 1.
					int posCell = 0;
					// Are we clicking on a selected item
					if (this.SelectedItem.Bounds.Contains(e.X, e.Y))
					{
						// Find out which cell we're editing
						for (int i = 0; i < this.Columns.Count; i++)
						{
							DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader header = this.Columns[i];
							posCell += header.Width;
							Rectangle rect = new Rectangle(posCell - header.Width, this.SelectedItem.Bounds.Top, header.Width, this.SelectedItem.Bounds.Height);
							if (rect.Contains(e.X, e.Y))
							{
								// Only the first matching column is used. A press right of the
								// last column matches none, so no editor is shown after the hide
								// above.
								ClickOnColumn(this.SelectedIndex, i, rect);
								break;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Failures here are handled, not rethrown, so an error raised from ClickOnColumn
				// does not propagate out of the mouse event.
				ExceptionHandler.HandleException(this, "OnMouseDown", ex);
			}
		}

		/// <summary>
		/// Show the editable control given by colIndex and rect.
		/// </summary>
		/// <param name="ctrl"></param>
		/// <param name="colIndex"></param>
		/// <param name="rect"></param>
		protected void ShowEditableControl(Control ctrl, int colIndex, Rectangle rect)
		{
			try
			{
				// The editor is positioned before it is filled. Surrounding double quotes are
				// trimmed from the cell text, so a text value shows without them.
				CompensateLocation(ctrl, colIndex, rect);

				// Update and display.
				ctrl.Text = this.SelectedItem.SubItems[colIndex].Text.Trim('"');
				ctrl.Refresh();
				ctrl.Visible = true;
				ctrl.BringToFront();
			}
			catch (Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "ShowEditableControl", ex);
				throw;
			}
		}

		/// <summary>
		/// Show the editable control given by colIndex and rect.
		/// </summary>
		/// <param name="ctrl"></param>
		/// <param name="colIndex"></param>
		/// <param name="rect"></param>
		protected void ShowEditableControl(NumEditor ctrl, int colIndex, Rectangle rect)
		{
			try
			{
				// Parsing uses the invariant culture, so "1.5" reads as 1.5 on any locale. Empty
				// or non-numeric text makes Convert.ToDecimal throw, and the exception is rethrown
				// to the caller.
				CompensateLocation(ctrl, colIndex, rect);

				// Update and display.
				ctrl.Value = Convert.ToDecimal( this.SelectedItem.SubItems[colIndex].Text,
					System.Globalization.CultureInfo.InvariantCulture);
				ctrl.Refresh();
				ctrl.Visible = true;
				ctrl.BringToFront();
			}
			catch (Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "ShowEditableControl", ex);
				throw;
			}
		}
		#endregion
		#endregion

		#region Additional Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// EditableListView
			// 
			this.AutoScaleMode =  System.Windows.Forms.AutoScaleMode.Inherit;
			this.Size = new System.Drawing.Size(200, 200);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
