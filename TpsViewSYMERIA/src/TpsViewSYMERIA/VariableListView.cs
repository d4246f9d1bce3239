/*
 * Shows cell variables as rows of a teach-pendant list, with two shared in-place editors (one
 * numeric, one text) and per-row reset buttons and check boxes hosted as child controls of the
 * list. Rows enter through the AddVariableItem overloads, which all end in the one taking a ready
 * item; that overload attaches the item's controls and events and then lays the list out again.
 * UpdateListControls is the single layout routine: it runs after every add, on ScopeChange and
 * whenever an item raises ControlUpdateRequired, and it moves each visible row's button and check
 * box to that row's height while hiding those of rows off screen. A click on the value column
 * opens the editor for the item's DataType, and the editor's TextChanged handler writes the value
 * back to the item and hides the editor. Setup code reports and rethrows exceptions, while event
 * handlers report and swallow them so the view keeps running.
 */
namespace TpsViewSYMERIA
{
  using System;
  using System.Drawing;
  using System.Windows.Forms;

  using DRAVEVIO.Robotics.Tps.Taf;
  using DRAVEVIO.Robotics.Tps.Windows.Forms;
  using DRAVEVIO.Robotics.Tps.Resources;

  using DRAVEVIO.Robotics.Helper;



  internal sealed class VariableListView : EditableListView, DRAVEVIO.Robotics.Tps.Taf.ITpsViewActivation
  {

        #region FIELDS
        /// <summary>
        /// Pixel gap kept between the right edge of the list and the reset buttons; it is also
        /// added to the left offset of the check boxes.
        /// </summary>
        private const int _iBtnGap = 3;

        /// <summary>
        /// One editor instance serves every numeric row: ClickOnColumn reloads its range and value
        /// for the clicked item each time.
        /// </summary>
        private NumEditor _numEditor;
        /// <summary>
        /// Single text editor shared by all STRING rows, filled from the clicked item before it is
        /// shown.
        /// </summary>
        private DataEditor _txtEditor;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader _colDescription;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader _colValue;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader _colButton;
        /// <summary>
        /// Applied to every reset button when its item is added, so all buttons look alike on the
        /// list.
        /// </summary>
        private readonly Color _colBtnBackground = System.Drawing.SystemColors.Control;
        /// <summary>
        /// Computed once in the public constructor from the row height, so it must be set before
        /// any item is created with it in AddVariableItem(StationVariable).
        /// </summary>
        private readonly int _iBtnHeight;
        private readonly int _iBtnWidth;
        private readonly int _iBtnLeft;
        /// <summary>
        /// Three quarters of the row height, used for the icon size and the check box size; a 40
        /// pixel row gives 30 by 30.
        /// </summary>
        private readonly int _iImageHeight;
        private readonly int _iImageWidth;
        /// <summary>
        /// Recomputed on every add rather than in the constructor, so it follows the current width
        /// of the first column.
        /// </summary>
        private int _iCheckBoxLeft;
        private int _iEditorVisible;
        /// <summary>
        /// Control passed in as owner; it is only stored here and exposed read-only through
        /// ViewControl.
        /// </summary>
        private Control _viewControl;
        #endregion

        private System.ComponentModel.IContainer components;

 

    /// <summary>
    /// Builds the columns and both editors and hides the editors; the public constructor chains
    /// here first, so the column headers exist before it sets their widths.
    /// </summary>
    private VariableListView()
    {
      try
      {
        InitializeComponent();
        InitializeColumns();
        InitializeEditors();
        HideAllEditableControls();

      }
      catch(Exception ex)
      {
        // Reports the failure with this method's name and then rethrows, so a list that failed to
        // build is never handed back half made.
        ExceptionHandler.ReThrowException(this, "VariableListView", ex);
        throw;
      }

    }

    /// <summary>
    /// Derives all button, image and column sizes from the given list size, row height and button
    /// width, and these readonly values are used by every later add and layout pass.
    /// </summary>
    public VariableListView(Control owner, Size size, int itemRowHeight, int btnWidth,
      int descriptionColWidth, bool useIcons) : this()
    {
      try
      {
           ViewControl = owner;
        _iBtnWidth = btnWidth;
        ItemHeigth = itemRowHeight;
        // Example: a row height of 40 gives an image height of 30, the same image width, and a
        // button height of 36, leaving 2 pixels above and below each button.
        _iImageHeight = (int)(0.75 * itemRowHeight);
        _iImageWidth = _iImageHeight;
        _iBtnHeight = ItemHeigth - 4;
        // Buttons are right-aligned: with a width of 640 and buttons 100 wide the left edge is 640
        // - 3 - 100 = 537.
        _iBtnLeft = size.Width - _iBtnGap - _iBtnWidth;

        // Icons are loaded only once and only if no image list was set; the four images are added
        // in a fixed order, so their positions are the indexes items use.
        if(useIcons && SmallImageList == null)
        {
          View = System.Windows.Forms.View.LargeIcon;
          SmallImageList = new ImageList();
          SmallImageList.ImageSize = new Size(_iImageWidth, _iImageHeight);
          SmallImageList.Images.Add(global::TpsViewSYMERIA.Properties.Resources.Edit32_disabled);
          SmallImageList.Images.Add(global::TpsViewSYMERIA.Properties.Resources.Edit32);
          SmallImageList.Images.Add(global::TpsViewSYMERIA.Properties.Resources.write_actualize_disabled);
          SmallImageList.Images.Add(global::TpsViewSYMERIA.Properties.Resources.write_actualize_enabled);
        }

        if(Columns != null && Columns.Count > 0)
        {
          _colDescription.Width = descriptionColWidth;
          // Wide lists size the value column to end 25 pixels before the buttons: with desc 170
          // and button left 537 the value column is 537 - 170 - 25 = 342 wide. Narrow lists give
          // the value column all width left over after the description column.
          if(size.Width > 500)
          {
            _colValue.Width = _iBtnLeft - _colDescription.Width - 25;
            _colButton.Width = _iBtnWidth + _iBtnGap + 25;
          }
          else
          {
            _colValue.Width = size.Width - _colDescription.Width;
            _colButton.Width = 100;
          }
        }
        // Size is set after the columns are sized; the relayout code reads Size.Height to count
        // the visible rows.
        Size = size;
        // Every ScopeChange from the base list re-runs the layout so the hosted buttons and check
        // boxes follow the rows; Dispose removes this handler again.
        ScopeChange += new System.EventHandler(VariableListView_ScopeChange);
      }
      catch(Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "VariableListView", ex);
        throw;
      }
    }

    private void InitializeComponent()
    {



            this.SuspendLayout();

            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Size = new System.Drawing.Size(638, 278);

            this.ResumeLayout(false);
        }

        /// <summary>
        /// Creates the three columns in the order description, value, button; ClickOnColumn
        /// compares column indexes with VariableListViewColumnOrder, so this order must match that
        /// enum.
        /// </summary>
        private void InitializeColumns()
        {
            try
            {
                _colDescription = new DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader();
                _colValue = new DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader();
                _colButton = new DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader();
                this.SuspendLayout();
                this._colDescription.HeaderSorter = null;

                this._colDescription.Text = GRM.GetString("TXT_COL_DESCRIPTION");
                this._colDescription.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;

                // Default widths only; the public constructor overwrites them from its arguments.
                this._colDescription.Width = 170;
                this._colValue.HeaderSorter = null;

                this._colValue.Text = GRM.GetString("TXT_COL_VAR_VALUE");
                this._colValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;

                this._colValue.Width = 200;

                this._colButton.HeaderSorter = null;

                // The button column has no header text because its cells are covered by the reset
                // button controls.
                this._colButton.Text = "";
                this._colButton.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;

                this._colButton.Width = 200;

                this.Columns.Add(_colDescription);
                this.Columns.Add(_colValue);
                this.Columns.Add(_colButton);

                this.ResumeLayout(false);

            }
            catch(Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "InitializeColumns", ex);
                throw;
            }
        }

        /// <summary>
        /// Both editors start hidden and are added as child controls of the list, so
        /// ShowEditableControl can place them over a cell; each commits its value through its
        /// TextChanged handler.
        /// </summary>
        private void InitializeEditors()
        {
            try
            {
                this.SuspendLayout();
                // 
                // _txtEditor
                // 
                _txtEditor = new DataEditor();
                this._txtEditor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
                this._txtEditor.CaretVisible = false;
                this._txtEditor.Font = TpsFont.Font12b;
                this._txtEditor.Location = new System.Drawing.Point(255, 134);
                this._txtEditor.Multiline = true;
                this._txtEditor.ScrollBars = System.Windows.Forms.ScrollBars.None;
                this._txtEditor.SelectionLength = 0;
                this._txtEditor.SelectionStart = 0;
                this._txtEditor.SelectionVisible = false;
                this._txtEditor.Size = new System.Drawing.Size(160, 40);
                this._txtEditor.TabIndex = 0;
                this._txtEditor.Text = "";
                this._txtEditor.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
                this._txtEditor.Visible = false;
                this._txtEditor.TextChanged += new System.EventHandler(this._txtEditor_TextChanged);
                // 
                // _numEditor
                // 
                _numEditor = new NumEditor();
                this._numEditor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
                this._numEditor.CaretVisible = false;
                this._numEditor.Font = TpsFont.Font12b;
                this._numEditor.Location = new System.Drawing.Point(186, 73);
                // These bounds are replaced every time a NUM or DNUM cell is clicked, so they only
                // apply before the first numeric edit.
                this._numEditor.Maximum = new decimal(new int[] {
                                                              -1,
                                                              -1,
                                                              -1,
                                                              0});
                this._numEditor.Minimum = new decimal(new int[] {
                                                              -1,
                                                              -1,
                                                              -1,
                                                              -2147483648});
                this._numEditor.Multiline = true;
                this._numEditor.ScrollBars = System.Windows.Forms.ScrollBars.None;
                this._numEditor.SelectionLength = 0;
                this._numEditor.SelectionStart = 0;
                this._numEditor.SelectionVisible = false;
                this._numEditor.Size = new System.Drawing.Size(160, 40);
                this._numEditor.TabIndex = 0;
                this._numEditor.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
                this._numEditor.Visible = false;
                this._numEditor.TextChanged += new System.EventHandler(this._numEditor_TextChanged);
                 // Added before the text editor, which sets their stacking order among the list's
                 // child controls.
                 this.Controls.Add(this._numEditor);
                 this.Controls.Add(this._txtEditor);
            }
            catch(Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "InitializeEditors", ex);
                throw;
            }
        }

        /// <summary>
        /// Updates position and visibility of the list controls for the visible items
        /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    private void UpdateListControls()
    {
      // Works in three passes: hides the controls of rows scrolled above the top, places and shows
      // those of the visible rows, and hides those of rows below the visible area.
      try
      {
        // An empty list has no controls to place, and TopItem would not point to a row, so the
        // method stops here.
        if(Items == null || Items.Count == 0)
        {
          return;
        }

        int iVisibleItems;
        // TopItemIndex is the count of rows above the first visible one; if it is not below the
        // item count, every row is treated as being above the view and hidden.
        if(TopItemIndex < Items.Count)
        {
          iVisibleItems = TopItemIndex;
        }
        else
        {
          iVisibleItems = Items.Count;
        }
        for(int i = 0; i < iVisibleItems; i++)
        {
          VariableListViewItem item = (VariableListViewItem)Items[i];
          if(item.HasButton)
          {
            if(item.ResetButton != null)
            {
              item.ResetButton.Visible = false;
            }
          }
          if(item.IsBoolean)
          {
            item.CheckBoxVisible = false;
          }
        }

        // Integer division: a height of 278 with 40 pixel rows gives 6 rows, and a row height of
        // zero falls back to 1 so there is no division by zero.
        int nMaxVisibleItems;
        if(ItemHeigth > 0)
        {
          nMaxVisibleItems = Size.Height / ItemHeigth;
        }
        else
        {
          nMaxVisibleItems = 1;
        }
        int nItemsToDraw = Items.Count - TopItem.Index;
        // Capped by the rows left from the top item: with 20 items and the top at index 16 only 4
        // rows are laid out, even if 6 would fit.
        nMaxVisibleItems = (nMaxVisibleItems < nItemsToDraw) ? nMaxVisibleItems : nItemsToDraw;
        int listItemTop;
        // With a header, rows start 27 pixels lower; with 40 pixel rows and 36 pixel buttons the
        // first button lands at 27 + 2 = 29.
        if(HeaderStyle == ColumnHeaderStyle.None)
        {
          listItemTop = (ItemHeigth - _iBtnHeight) / 2;
        }
        else
        {
          listItemTop = 27 + (ItemHeigth - _iBtnHeight) / 2;
        }
        for(int j = 0; j < nMaxVisibleItems; j++)
        {
          VariableListViewItem li = (VariableListViewItem)Items[TopItem.Index + j];
          if(li.HasButton)
          {
            bool bShow = true;

            // When the list is scrolled, the first row laid out and the row at index
            // MaxVisibleItems - 1 get no button; at the top of the list every row in range shows
            // its button.
            if(TopItem.Index != 0)
            {
              if(j == 0)
              {
                //first visible item which is not first element 
                bShow = false;
              }
              else if(j == MaxVisibleItems - 1)
              {
                //last visible item which is not last element
                if(TopItem.Index + j < Items.Count - 1)
                {
                  bShow = false;
                }
              }
            }
            if(bShow)
            {
                  // Only the height changes; the left edge set in AddVariableItem is kept.
                  li.ResetButton.Location = new Point(li.ResetButton.Location.X, listItemTop);
                  li.ResetButton.Visible = true;
              
            }
            else
            {
              if(li.ResetButton != null)
              {
                li.ResetButton.Visible = false;
              }
            }
          }
          // A check box is moved to its row for every boolean item, but made visible only when the
          // item is editable.
          if(li.CheckBox != null)
          {
            if(li.IsBoolean)
            {
                   li.CheckBox.Location = new Point(li.CheckBox.Location.X, listItemTop);
              if(li.IsEditable)
              {
                li.CheckBoxVisible = true;
              }
            }
            else
            {
              li.CheckBoxVisible = false;
            }
          }
          // Moves to the next row, for example 29, 69, 109 for 40 pixel rows.
          listItemTop = listItemTop + (ItemHeigth);
        }
        // Starts right after the last row laid out, so every row below the visible area has its
        // controls hidden.
        for(int k = TopItem.Index + nMaxVisibleItems; k < Items.Count; k++)
        {
          VariableListViewItem li = (VariableListViewItem)Items[k];
          if(li.HasButton)
          {
            if(li.ResetButton != null)
            {
              li.ResetButton.Visible = false;
            }
          }
          if(li.IsBoolean)
          {
             li.CheckBoxVisible = false; ;
          }
        }
      }
      catch(Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "UpdateListControls", ex);
        throw;
      }
    }

        /// <summary>
        /// All other overloads end here; the item is added to Items first, then its controls are
        /// attached and the layout is rebuilt.
        /// </summary>
        public void AddVariableItem(VariableListViewItem item)
        {
            try
            {
                // Makes the list visible as soon as it holds an item.
                this.Visible = true;
                this.Items.Add(item);

                // The check box sits just right of the description column: with a first column 170
                // wide it starts at 3 + 2 + 170 = 175.
                _iCheckBoxLeft = _iBtnGap + 2;
                if(Columns != null && Columns.Count > 1)
                {
                    _iCheckBoxLeft += Columns[0].Width;
                }

                if(item.HasButton)
                {
                    // A row with HasButton is expected to carry a ResetButton; it is placed at the
                    // right edge at height 1 and moved to its real row by UpdateListControls.
                    item.ResetButton.Font = TpsFont.Font8;
                    item.ResetButton.BackColor = _colBtnBackground;
                    item.ResetButton.Location = new Point(_iBtnLeft, 1);
                    this.Controls.Add(item.ResetButton);
                    // The button is brought in front of the list so it draws over the row's cells.
                    item.ResetButton.BringToFront();
                }

                if(item.IsBoolean && item.CheckBox != null)
                {
                    item.CheckBox.Size = new Size(_iImageWidth, _iImageHeight);
                    item.CheckBox.BackColor = Color.White;
                    item.CheckBox.Location = new Point(_iCheckBoxLeft, 1);
                    this.Controls.Add(item.CheckBox);
                    item.CheckBox.BringToFront();
                }

                // Every item reports edit-mode changes, but only boolean or button items need
                // relayout events, since only they own hosted controls.
                item.EditModeChanged += new System.EventHandler(this.item_EditModeChanged);
                if(item.IsBoolean || item.HasButton)
                {
                    item.ControlUpdateRequired += new System.EventHandler(this.item_ControlUpdateRequired);
                }
                // Runs the full layout at once so the new item's controls appear at the right
                // height, or stay hidden if the row is off screen.
                UpdateListControls();
            }
            catch(Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "AddVariableItem", ex);
                throw;
            }
        }

        /// <summary>
        /// Wraps a station variable in an item sized with the button width and height computed in
        /// the constructor.
        /// </summary>
        public void AddVariableItem(StationVariable var)
        {
            try
            {
                VariableListViewItem item = new VariableListViewItem(var, _iBtnWidth, _iBtnHeight);
                AddVariableItem(item);
            }
            catch(Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "AddVariableItem", ex);
                throw;
            }
        }

        /// <summary>
        /// Builds an item bound to a RAPID variable path; no button sizes are passed for this kind
        /// of item.
        /// </summary>
        public void AddVariableItem(string description, RapidVariablePath rvp)
        {
            try
            {
                VariableListViewItem item = new VariableListViewItem(description, rvp);
                AddVariableItem(item);
            }
            catch(Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "AddVariableItem", ex);
                throw;
            }
        }

        /// <summary>
        /// The only overload that returns the new item, so the caller can go on setting it up after
        /// it is in the list.
        /// </summary>
        public VariableListViewItem AddVariableItem(string description)
        {
            try
            {
                VariableListViewItem item = new VariableListViewItem(description);
                AddVariableItem(item);
                return item;
            }
            catch(Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "AddVariableItem", ex);
                throw;
            }
        }


        /// <summary>
        /// Updates the values of all items
        /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    public void UpdateValue()
    {
      try
      {
        foreach(VariableListViewItem item in Items)
        {
          item.UpdateValue();
        }
      }
      catch(Exception ex)
      {
        ExceptionHandler.HandleException(this, "UpdateValue", ex);
      }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    public void ClearItems()
    {
      if(Items != null)
      {
        foreach(VariableListViewItem item in Items)
        {
          try
          {
            if(item != null)
            {
              item.EditModeChanged -= new System.EventHandler(this.item_EditModeChanged);
              item.ControlUpdateRequired -= new System.EventHandler(this.item_ControlUpdateRequired);
              item.Dispose();
            }
          }
          catch(Exception ex)
          {
            ExceptionHandler.HandleException(this, "ClearItems", ex);
          }
        }
        // Cleared after the loop because changing Items inside the foreach would break the
        // enumeration.
        Items.Clear();
      }
    }


    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    protected override void ClickOnColumn(int selIndex, int colIndex, Rectangle rect)
    {
      try
      {
        if((colIndex == (int)VariableListViewColumnOrder.VALUE) && (SelectedItem != null))
        {
          VariableListViewItem item = (VariableListViewItem)SelectedItem;
          if(item.IsEditable)
          {
            switch(item.DataType)
            {
              case "DNUM":
              case "NUM":
                // Equal limits, for example 0 and 0, are taken as no limit, and the editor gets
                // the full long range instead of a range with a single value.
                if(item.Variable.MinValue == item.Variable.MaxValue)
                {
                  _numEditor.Maximum = long.MaxValue;
                  _numEditor.Minimum = long.MinValue;
                  _numEditor.Value = item.ValueNumerical;
                }
                else
                {
                  _numEditor.Maximum = item.Variable.MaxValue;
                  _numEditor.Minimum = item.Variable.MinValue;
                  _numEditor.Value = item.ValueNumerical;
                }

                ShowEditableControl(_numEditor, colIndex, rect);
                break;
              case "STRING":
                this._txtEditor.Text = item.ValueString;
                ShowEditableControl(this._txtEditor, colIndex, rect);
                break;
              // A boolean value is changed through its check box, so the click only brings that
              // box to the front.
              case "BOOL":
                if(item.CheckBox != null)
                {
                  item.CheckBox.BringToFront();
                }
                break;
            }
          }
        }
      }
      catch(Exception ex)
      {
        ExceptionHandler.HandleException(this, "ClickOnColumn", ex);
      }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    protected override void HideAllEditableControls()
    {
      try
      {
        this._numEditor.Hide();
        this._txtEditor.Hide();
      }
      catch(Exception ex)
      {
        ExceptionHandler.HandleException(this, "HideAllEditableControls", ex);
      }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void OnLostFocus(EventArgs e)
        {
            try
            {
                base.OnLostFocus(e);
                HideAllEditableControls();

            }
            catch(Exception ex)
            {
                ExceptionHandler.HandleException(this, "OnLostFocus", ex);
            }
        }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void OnItemActivate(EventArgs e)
        {
            try
            {
                base.OnItemActivate(e);
                if(SelectedItem != null)
                {
                    ((VariableListViewItem)SelectedItem).OnClick(e);

                }
            }
            catch(Exception ex)
            {
                ExceptionHandler.HandleException(this, "OnItemActivate", ex);
            }
        }

    #region Dispose
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if(disposing)
                {
                    try
                    {
                        ScopeChange -= new System.EventHandler(this.VariableListView_ScopeChange);
                        ClearItems();
                    }
                    catch(Exception ex)
                    {
                        ExceptionHandler.HandleException(this, "Dispose", ex);
                    }
                    if(components != null)
                    {
                        components.Dispose();
                    }
                }
            }
            catch(Exception ex)
            {
                ExceptionHandler.HandleException(this, "Dispose", ex);
            }
            base.Dispose(disposing);

           }
    #endregion


    #region Public Properties

    public Control ViewControl
    {
      get { return _viewControl; }
      private set { _viewControl = value; }
    }

    /// <summary>
    /// Rows that fit in the current height, by integer division: 278 / 40 gives 6; a row height of
    /// zero returns 1.
    /// </summary>
    public int MaxVisibleItems
    {
      get
      {
        if(ItemHeigth > 0)
        {
          return Size.Height / ItemHeigth;
        }
        else
        {
          return 1;
        }
      }
    }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    public bool ManualUpdateRequired
    {

      get
      {
        try
        {
          foreach(VariableListViewItem item in Items)
          {
            if(item.IsVariable)
            {
              return true;
            }
          }
        }
        catch (Exception ex)
        {
          ExceptionHandler.HandleException(this, "ManualUpdateRequired.get", ex);
        }
        return false;
      }
    }
    #endregion

    #region Event Handlers and helpers

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void VariableListView_ScopeChange(object sender, EventArgs e)
    {
      try
      {
        // Re-runs the layout so hosted controls follow the rows after the base list changes scope.
        UpdateListControls();

      }
      catch(Exception ex)
      {
        ExceptionHandler.HandleException(this, "VariableListView_ScopeChange", ex);
      }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void _txtEditor_TextChanged(object sender, EventArgs e)
    {
      try
      {
        if((SelectedItem != null) && (this._txtEditor.Visible))
        {
          VariableListViewItem item = (VariableListViewItem)SelectedItem;
          if(this._txtEditor.Text != null)
          {
            // Stored text is cut to 80 characters: a 95 character entry keeps its first 80.
            item.ValueString = (this._txtEditor.Text.Length > 80) ? this._txtEditor.Text.Substring(0, 80) : this._txtEditor.Text;
          }
        }
        _txtEditor.Hide();
      }
      catch(Exception ex)
      {
        ExceptionHandler.HandleException(this, "_txtEditor_TextChanged", ex);
      }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void _numEditor_TextChanged(object sender, EventArgs e)
    {
      try
      {
        if((SelectedItem != null) && (this._numEditor.Visible))
        {
          VariableListViewItem item = (VariableListViewItem)SelectedItem;
          item.ValueNumerical = _numEditor.Value;
        }
        _numEditor.Hide();
      }
      catch(Exception ex)
      {
        ExceptionHandler.HandleException(this, "_numEditor_TextChanged", ex);
      }
    }


    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void _numEditor_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                if(_iEditorVisible == 1)
                {
                    _iEditorVisible = 2;
                }
                else if(_iEditorVisible == 2)
                {
                    if(sender is NumEditor)
                    {
                        _numEditor.Paint -= new PaintEventHandler(_numEditor_Paint);
                        _numEditor.Hide();
                    }
                    else
                    {
                        _txtEditor.Paint -= new PaintEventHandler(_numEditor_Paint);
                        _txtEditor.Hide();
                    }
                    _iEditorVisible = 0;
                }
            }
            catch(Exception ex)
            {
                ExceptionHandler.HandleException(this, "_numEditor_Paint", ex);
            }
        }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void item_EditModeChanged(object sender, EventArgs e)
        {
            try
            {
                if(this.InvokeRequired)
                {
                    EventHandler d = new EventHandler(item_EditModeChanged);
                    this.Invoke(d, new object[] { sender, e });
                    return;
                }
                HideAllEditableControls();
            }
            catch(Exception ex)
            {
                ExceptionHandler.HandleException(this, "item_EditModeChanged", ex);
            }
        }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void item_ControlUpdateRequired(object sender, EventArgs e)
    {
      try
      {
        if(this.InvokeRequired)
        {
          EventHandler d = new EventHandler(item_ControlUpdateRequired);
          this.Invoke(d, new object[] { sender, e });
          return;
        }
        UpdateListControls();
      }
      catch(Exception ex)
      {
        ExceptionHandler.HandleException(this, "item_ControlUpdateRequired", ex);
      }
    }









    #region ITpsViewActivation Members

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Activate()
        {
            foreach(VariableListViewItem item in Items)
            {
                try
                {
                    item.Activate();
                }catch (Exception ex)
                {
                    ExceptionHandler.HandleException(this, "Activate", ex);
                }
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Deactivate()
        {
            foreach(VariableListViewItem item in Items)
            {
                try
                {
                    item.Deactivate();
                }catch (Exception ex)
                {
                    ExceptionHandler.HandleException(this, "Deactivate", ex);
                }
            }
        }

        #endregion


        #endregion
    }
}
