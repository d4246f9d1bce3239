/*
 * Shows station variables in child list views that the panel creates only when items are first
 * added, choosing one wide list or two half-width lists from whether both input collections have
 * entries. Once created, a view is kept and reused by later calls, and its size and position stay
 * as first set. Refresh, clear, manual-update query and activation calls all forward to whichever
 * views exist, so before the first add they do nothing or return false. Most failures are reported
 * through ExceptionHandler and rethrown, but activation and deactivation failures are handled
 * without reaching the caller.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace TpsViewSYMERIA
{
    /// <summary>
    /// VariablePanel control is type of TpsControl control.
    /// It has no menu bar. It consists of up to two variable list views which display station variables,
    /// either in one list or side by side in two lists.
    /// </summary>
    internal class VariablePanel : TpsControl, ITpsViewActivation
    {
        /// <summary>
        /// Owner control handed to every VariableListView this panel creates.
        /// </summary>
        private readonly Control _theOwner;
        /// <summary>
        /// Left view, null until the first AddVariableItems call; it holds list1 or, when list1 is
        /// empty, list2.
        /// </summary>
        private VariableListView _lsvVariablesLeft;
        /// <summary>
        /// Right view, created only when both lists passed to AddVariableItems are non-empty, and
        /// it starts with Visible set to false.
        /// </summary>
        private VariableListView _lsvVariablesRight;
        /// <summary>
        /// Initializes a new instance of the VariablePanel class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public VariablePanel(Control owner)
        {
            try
            {
                _theOwner = owner;

                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "VariablePanel", ex);
                // The bare throw rethrows the caught exception with its original stack, so a
                // failed construction still fails for the caller after being reported.
                throw;
            }
        }
        /// <summary>
        /// Creates the left list view.
        /// </summary>
        /// <param name="size">The size.</param>
        /// <param name="itemRowHeight">Height of the item row.</param>
        /// <param name="btnWidth">Width of the BTN.</param>
        /// <param name="descriptionColWidth">Width of the description col.</param>
        private void CreateLeftListView(Size size, int itemRowHeight, int btnWidth, int descriptionColWidth)
        {
            try
            {
                // Creation happens at most once, so the size from the first call is kept; later
                // calls with different sizes do not resize an existing view.
                if (_lsvVariablesLeft != null)
                {
                    return;
                }

                // Row height, button width and description column width are passed on unchanged;
                // AddVariableItems supplies either the half-width or the full-width set.
                _lsvVariablesLeft = new VariableListView(_theOwner, size, itemRowHeight, btnWidth, descriptionColWidth, true)
                {
                    Font = TpsFont.Font11b,
                    HeaderStyle = ColumnHeaderStyle.Clickable,
                    Location = new Point(0, 1),
                    Sorting = DRAVEVIO.Robotics.Tps.Windows.Forms.SortOrder.None,
                    TabIndex = 0,
                    TopItemIndex = 0,
                    View = View.Details
                };
                // Adding the view to Controls makes it a child of this panel, placed at its
                // Location inside the panel.
                Controls.Add(_lsvVariablesLeft);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "CreateLeftListView", ex);
                throw;
            }
        }
        /// <summary>
        /// Creates the right list view.
        /// </summary>
        /// <param name="size">The size.</param>
        /// <param name="itemRowHeight">Height of the item row.</param>
        /// <param name="btnWidth">Width of the BTN.</param>
        /// <param name="descriptionColWidth">Width of the description col.</param>
        private void CreateRightListView(Size size, int itemRowHeight, int btnWidth, int descriptionColWidth)
        {
            try
            {
                if (_lsvVariablesRight != null)
                {
                    return;
                }

                // X of 320 leaves a 2 px gap after the 318-wide left view, which spans 0 to 318,
                // so the two views fill the 638-wide panel exactly.
                _lsvVariablesRight = new VariableListView(_theOwner, size, itemRowHeight, btnWidth, descriptionColWidth, true)
                {
                    Font = TpsFont.Font11b,
                    HeaderStyle = ColumnHeaderStyle.Clickable,
                    Location = new Point(320, 1),
                    Sorting = DRAVEVIO.Robotics.Tps.Windows.Forms.SortOrder.None,
                    TabIndex = 1,
                    TopItemIndex = 0,
                    View = View.Details,
                    Visible = false
                };
                Controls.Add(_lsvVariablesRight);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "CreateRightListView", ex);
                throw;
            }
        }

        #region IDisposable Member
        /// <param name="disposing">true to release both managed and unmanaged resources
        /// false to release only unmanaged resources</param>
        protected override void Dispose(bool disposing)
        {
            // Guarding on IsDisposed keeps components from being disposed twice, while
            // base.Dispose still runs on every call.
            if (!IsDisposed)
            {
                if (disposing)
                {
                    if (components != null)
                        components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void AddVariableItems(Collection<StationVariable> list1, Collection<StationVariable> list2)
        {
            try
            {
                // The two-column layout is chosen only when both lists have items; one list, both
                // empty or a null list all give the single full-width view.
                if (list1 != null && list1.Count > 0 && list2 != null && list2.Count > 0)
                {
                    // Half-width sizing: each view is 318 by 278 with 40 px rows, 50 px buttons
                    // and a 170 px description column.
                    CreateLeftListView(new Size(318, 278), 40, 50, 170);
                    CreateRightListView(new Size(318, 278), 40, 50, 170);
                    // Clearing first makes a repeated call replace the shown items instead of
                    // appending to them.
                    _lsvVariablesLeft.ClearItems();
                    _lsvVariablesRight.ClearItems();
                }
                else
                {
                    // Full-width sizing: 638 by 278 with 70 px buttons and a 300 px description
                    // column, so the left view spans the whole panel.
                    CreateLeftListView(new Size(638, 278), 40, 70, 300);
                    _lsvVariablesLeft.ClearItems();
                    if (_lsvVariablesRight != null)
                    {
                        _lsvVariablesRight.ClearItems();
                    }
                }
                if (list1 != null && list1.Count > 0)
                {
                    // Each item is added in its own try block, so one variable that fails is
                    // logged as a warning and the remaining ones are still added.
                    for (Int32 index1 = 0; index1 < list1.Count; index1++)
                    {
                        try
                        {
                            _lsvVariablesLeft.AddVariableItem(list1[index1]);
                        }
                        catch (Exception ex)
                        {
                            // The warning text is built from a localized format string and the
                            // failing variable's path, formatted with the invariant culture.
                            ErrLog.WriteToLog(ErrorCategory.Warning, "VariablePanel.AddVariableItems",
                                              string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                            GRM.GetString("TXT_ERR_CREATE_STATION_VARIABLE"), list1[index1].VariablePath), ex);
                        }
                    }
                }
                else if (list2 != null && list2.Count > 0)
                {
                    // Reached only when list1 is empty and list2 is not: list2 then goes into the
                    // single left view, because the right view was not created on this path.
                    for (Int32 index1 = 0; index1 < list2.Count; index1++)
                    {
                        try
                        {
                            _lsvVariablesLeft.AddVariableItem(list2[index1]);
                        }
                        catch (Exception ex)
                        {
                            ErrLog.WriteToLog(ErrorCategory.Warning, "VariablePanel.AddVariableItems",
                                              string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                            GRM.GetString("TXT_ERR_CREATE_STATION_VARIABLE"), list2[index1].VariablePath), ex);
                        }
                    }
                    // Returning here keeps list2 from being added a second time by the right-view
                    // loop below.
                    return;
                }

                // Getting here with a non-empty list2 means list1 was non-empty too, so the
                // two-list branch above has already created the right view.
                if (list2 != null && list2.Count > 0)
                {
                    for (Int32 index1 = 0; index1 < list2.Count; index1++)
                    {
                        try
                        {
                            _lsvVariablesRight.AddVariableItem(list2[index1]);
                        }
                        catch (Exception ex)
                        {
                            ErrLog.WriteToLog(ErrorCategory.Warning, "VariablePanel.AddVariableItems",
                                              string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                            GRM.GetString("TXT_ERR_CREATE_STATION_VARIABLE"), list2[index1].VariablePath), ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "AddVariableItems", ex);
                throw;
            }
        }
        /// <summary>
        /// Updates the value.
        /// </summary>
        public void UpdateValue()
        {
            try
            {
                // Null checks make this a no-op before the first AddVariableItems call, and skip
                // the right view when only one list was shown.
                if (_lsvVariablesLeft != null)
                {
                    _lsvVariablesLeft.UpdateValue();
                }
                if (_lsvVariablesRight != null)
                {
                    _lsvVariablesRight.UpdateValue();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "UpdateValue", ex);
                throw;
            }
        }

        /// <summary>
        /// Deletes all variables.
        /// </summary>
        public void DeleteAllVariables()
        {
            try
            {
                if (_lsvVariablesLeft != null)
                {
                    // Items are cleared but the views themselves are kept, so a later
                    // AddVariableItems reuses them with their existing layout.
                    _lsvVariablesLeft.ClearItems();
                }
                if (_lsvVariablesRight != null)
                {
                    _lsvVariablesRight.ClearItems();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "DeleteAllVariables", ex);
                throw;
            }
        }

        #region ManualUpdateRequired Property
        /// <summary>
        /// Gets a value indicating whether [manual update required].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [manual update required]; otherwise, <c>false</c>.
        /// </value>
        public Boolean ManualUpdateRequired
        {
            get
            {
                try
                {
                    if (_lsvVariablesLeft != null && _lsvVariablesRight != null)
                    {
                        // True if either view needs a manual refresh; for example, left false and
                        // right true gives true.
                        return _lsvVariablesLeft.ManualUpdateRequired || _lsvVariablesRight.ManualUpdateRequired;
                    }
                    if (_lsvVariablesLeft != null)
                    {
                        return _lsvVariablesLeft.ManualUpdateRequired;
                    }
                    if (_lsvVariablesRight != null)
                    {
                        return _lsvVariablesRight.ManualUpdateRequired;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.ReThrowException(this, "ManualUpdateRequired.get", ex);
                    throw;
                }

                // With no views created yet there is nothing to refresh, so the result is false.
                return false;
            }
        }

        #endregion

        /// <summary>
        /// initiates the activation of the control and registers active status
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Activate()
        {
            try
            {
                if (_lsvVariablesLeft != null)
                {
                    _lsvVariablesLeft.Activate();
                }
                if (_lsvVariablesRight != null)
                {
                    _lsvVariablesRight.Activate();
                }
            }
            catch (Exception exception)
            {
                // The failure is handled here, not rethrown, so the caller never sees it; if the
                // left view throws, the right view is not activated on this call.
                ExceptionHandler.HandleException(this, "Activate", exception);
            }
        }
        /// <summary>
        /// initiates the deactivation of the control and removes control from active status
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Deactivate()
        {
            try
            {
                if (_lsvVariablesLeft != null)
                {
                    _lsvVariablesLeft.Deactivate();
                }
                if (_lsvVariablesRight != null)
                {
                    _lsvVariablesRight.Deactivate();
                }
            }
            catch (Exception exception)
            {
                // As in Activate, the failure is handled locally, and an exception from the left
                // view skips deactivating the right view.
                ExceptionHandler.HandleException(this, "Deactivate", exception);
            }
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Container for designer-managed components, which Dispose releases when it is not null.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// A panel of 638 by 280 holds the 278-high views placed at y = 1, so their bottom edge
        /// falls at 279.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.Size = new Size(638, 280);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
