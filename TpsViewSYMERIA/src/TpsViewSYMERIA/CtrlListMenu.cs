/*
 * Builds a two-part list menu inside its parent panel: one list of fixed commands and one list of
 * changeable cycle items. Each item can carry an info button, which is hosted on this control
 * rather than in the list and is repositioned over its row. Callers add items with AddMenuItem or
 * AddDynamicMenuItem and then call SetMenuSize, which sizes both lists and moves and resizes the
 * parent so its bottom edge stays fixed. SetMenuSize then calls UpdateListButtons, which the
 * scroll handler also calls to keep the buttons aligned with the visible dynamic rows. Item taps
 * and info-button taps are forwarded as MenuItemClick and MenuButtonClick.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Helper;

using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;

namespace TpsViewSYMERIA
   {
 	/// <summary>
	/// Class for creating a list of menues.
	/// </summary>
	internal class CtrlListMenu : TpsControl
		{
		/// <summary>
		/// Holds the changeable items; it sits at the top and gets whatever height the fixed list
		/// leaves over.
		/// </summary>
		private ListView _lsvDynamicMenu;
		/// <summary>
		/// Holds the fixed command items; it is placed below the dynamic list and is always sized
		/// to show all its rows.
		/// </summary>
		private ListView _lsvFixedMenu;
        private readonly Color _colBackGround = Color.White;
        private readonly Color _colBtnBackground = Color.Snow;
        private readonly Color _colForeGround = Color.Black;        

		/// <summary>
		/// Extra height added to every list beyond its rows, and the spacing used when placing info
		/// buttons.
		/// </summary>
		private const int ListViewHeadDistance = 2;
		private const int ButtonGapDistance = 2;

        /// <summary>
        /// The derived sizes below are computed from _sizeMaxControl and _iMaxItemNo in the
        /// constructor and again in MaxControlSize.
        /// </summary>
        int _iBtnHeight;
        readonly int _iButtonWidth;
        int _iBtnLeft;
        int _iImageHeight;
        int _iImageWidth;
        int _iItemRowHeight;
        int _iItemRowWidth;
		/// <summary>
		/// Number of rows that fit in the full height; the row height is derived from it, so it
		/// must be above zero.
		/// </summary>
		readonly int _iMaxItemNo;
		/// <summary>
		/// The largest size the menu may take; the parent is shrunk from this size when there are
		/// fewer items.
		/// </summary>
		Size _sizeMaxControl;
		/// <summary>
		/// Parent position at full size. SetMenuSize keeps the bottom edge at _locationParent.Y
		/// plus the full height, so the menu grows upward.
		/// </summary>
		Point _locationParent;
   
        #region Constructors

		/// <summary>
		/// Leaves every field unset, so the derived sizes stay zero.
		/// </summary>
		CtrlListMenu ()
			{}

		/// <summary>
		/// Derives all row, image and button sizes from the full size. For example, height 405 and
		/// maxItems 8 give a row of (405-5)/8 = 50, and an image and button height of
		/// (int)(0.875*50) = 43. A maxItems of zero throws DivideByZeroException.
		/// </summary>
		public CtrlListMenu (Point locationParent, Size ctrlSize, int maxItems, int buttonWidth)
			{
			try
				{
				_locationParent = locationParent;
				_sizeMaxControl = ctrlSize;		
				_iMaxItemNo = maxItems;
				_iButtonWidth = buttonWidth;
				
				// The control always fills its parent from (0,0); SetMenuSize moves the parent,
				// not this control.
				Location = new Point (0, 0);
				Size = ctrlSize;

                _iItemRowWidth = _sizeMaxControl.Width;
				_iItemRowHeight = (_sizeMaxControl.Height - 5) / maxItems;
				_iImageHeight = (int) (0.875 * _iItemRowHeight);
				_iImageWidth = _iImageHeight;
				_iBtnHeight = _iImageHeight;            
				// Right-aligns the info buttons; width 640 and buttonWidth 60 give 640-2-60 = 578.
				_iBtnLeft = _iItemRowWidth - ListViewHeadDistance - _iButtonWidth;                
				InitComponents ();
				}
			catch (Exception ex)
				{
				ExceptionHandler.ReThrowException(this, "CtrlListMenu", ex);
				throw;
				}			
			}

		#endregion //Constructors

		#region Event definitions

		/// <summary>
		/// Occurs when a Button included in the control is clicked.
		/// </summary>
		public event EventHandler MenuButtonClick;

		/// <summary>
		/// Occurs when an item of the control is clicked.
		/// </summary>
		public event EventHandler MenuItemClick;

		#endregion // Event definitions

		#region Component Designer generated code

		/// <summary>
		/// Creates both lists with only header height. They stay at that height until SetMenuSize
		/// grows them.
		/// </summary>
		void InitComponents ()
			{
			try
				{
					BackColor = _colBackGround;
					ForeColor = _colForeGround;
					Text = "";

					#region Create and Init DynamicMenu
					
					_lsvDynamicMenu = new ListView ();
					Controls.Add (_lsvDynamicMenu);

					_lsvDynamicMenu.Location = new Point (0, 0);
                    _lsvDynamicMenu.Size = new Size(_iItemRowWidth, ListViewHeadDistance);
                    // Stays hidden until AddMenuItem puts the first dynamic item in it.
                    _lsvDynamicMenu.Visible = false;
		            _lsvDynamicMenu.ItemHeigth = _iItemRowHeight;
					_lsvDynamicMenu.BackColor = _colBackGround;

                    // create the image list...
                    if (_lsvDynamicMenu.LargeImageList == null)
                    {
                    	// Index 0 is cycle_empty, and indices 1 and 2 are cycle_continue and its
                    	// disabled form. The AddDynamicMenuItem overloads use 1 and 2 as their
                    	// default icons, and later images are appended after them.
                    	_lsvDynamicMenu.LargeImageList = new ImageList();
                        _lsvDynamicMenu.LargeImageList.ImageSize = new Size(_iImageWidth, _iImageHeight);
                        _lsvDynamicMenu.View = View.LargeIcon;
                        _lsvDynamicMenu.LargeImageList.Images.Add(Properties.Resources.cycle_empty);
                        _lsvDynamicMenu.LargeImageList.Images.Add(Properties.Resources.cycle_continue);
                        _lsvDynamicMenu.LargeImageList.Images.Add(Properties.Resources.cycle_continue_disabled);
					}
					
					#region Item Event Handler

					// Both lists share one activation handler, which reads the tapped item from
					// the sender.
					_lsvDynamicMenu.ItemActivate += new EventHandler (_MenuList_ItemClick);

					#endregion //Event Handler

					#region Scrollbar Event Handler

					// Scrolling the dynamic list changes which rows are visible, so the info
					// buttons must be placed again.
					_lsvDynamicMenu.ScopeChange += new EventHandler (_lsvDynamicMenu_ScopeChange);

					#endregion //Scrollbar Event Handler

					_lsvDynamicMenu.SelectionEnabledOverScrollbuttons = true;
					
					#endregion //Create and Init DynamicMenu
					
					#region Create and Init FixedMenu
					
					// The fixed list is created after the dynamic one. Both start at (0,0) until
					// SetMenuSize places this list below the dynamic list.
					_lsvFixedMenu = new ListView ();
					Controls.Add (_lsvFixedMenu);

					_lsvFixedMenu.Location = new Point (0, 0);
                    _lsvFixedMenu.Size = new Size(_iItemRowWidth, ListViewHeadDistance);
                    _lsvFixedMenu.Visible = true;
					_lsvFixedMenu.ItemHeigth = _iItemRowHeight; 
					_lsvFixedMenu.BackColor = _colBackGround;
		            // create the image list...
                    if (_lsvFixedMenu.LargeImageList == null)
                    {
                    	// The fixed list has its own image list, and its indices are separate from
                    	// the dynamic list's. Callers must use the index order of the images added
                    	// below for fixed items.
                    	_lsvFixedMenu.LargeImageList = new ImageList();
                        _lsvFixedMenu.LargeImageList.ImageSize = new Size(_iImageWidth, _iImageHeight);
                        _lsvFixedMenu.View = View.LargeIcon;                        
                        _lsvFixedMenu.LargeImageList.Images.Add(Properties.Resources.cycle_empty);
                        _lsvFixedMenu.LargeImageList.Images.Add(Properties.Resources.cycle_opmode_disabled);
                        _lsvFixedMenu.LargeImageList.Images.Add(Properties.Resources.cycle_opmode_service);
                        _lsvFixedMenu.LargeImageList.Images.Add(Properties.Resources.cycle_opmode_production);
                        _lsvFixedMenu.LargeImageList.Images.Add(Properties.Resources.cycle_test_run);
                        _lsvFixedMenu.LargeImageList.Images.Add(Properties.Resources.cycle_test_run_disabled);
                        _lsvFixedMenu.LargeImageList.Images.Add(Properties.Resources.cycle_home_run);
                        _lsvFixedMenu.LargeImageList.Images.Add(Properties.Resources.cycle_home_run_disabled);
                        _lsvFixedMenu.LargeImageList.Images.Add(Properties.Resources.cycle_instant_stop);
                        _lsvFixedMenu.LargeImageList.Images.Add(Properties.Resources.cycle_instant_stop_disabled);
                        _lsvFixedMenu.LargeImageList.Images.Add(Properties.Resources.cycle_stop_after_finished);
                        _lsvFixedMenu.LargeImageList.Images.Add(Properties.Resources.cycle_stop_after_finished_disabled);
                        _lsvFixedMenu.LargeImageList.Images.Add(Properties.Resources.cycle_continue);
                        _lsvFixedMenu.LargeImageList.Images.Add(Properties.Resources.cycle_continue_disabled);
					}

					_lsvFixedMenu.ItemActivate += new EventHandler (_MenuList_ItemClick);
					_lsvFixedMenu.SelectionEnabledOverScrollbuttons = true;

					#endregion //Create and Init FixedMenu					
				}
			catch (Exception ex)
				{
				ExceptionHandler.ReThrowException(this, "InitComponents", ex);
				throw;
				}			
			}
		#endregion //Component Designer generated code
					
		/// <summary>
		/// Releases the resources used by the control.
		/// </summary>
		/// <param name="disposing"> if true the resources should be disposed. </param>
        [SuppressMessage("Microsoft.Design", 
            "CA1031:DoNotCatchGeneralExceptionTypes")]
		protected override void Dispose (bool disposing)
			{
			// The lists are disposed only on an explicit dispose. Any exception is logged rather
			// than rethrown, so base.Dispose still runs.
			if (disposing)
				{
				// Make sure this is done!!!
				try
					{
					if(_lsvDynamicMenu != null)
						{
						_lsvDynamicMenu.Dispose();
						_lsvDynamicMenu = null;
						}
					if(_lsvFixedMenu != null)
						{
						_lsvFixedMenu.Dispose();
						_lsvFixedMenu = null;
						}						
					}
				catch (Exception ex)
					{
					ExceptionHandler.HandleException(this, "Dispose", ex);
					}
				}
			base.Dispose (disposing);			
			}

		/// <summary>
		/// Method to be called when the control is to be refreshed.
		/// </summary>
		public void RefreshAll ()
			{
			try
				{
				// Invalidate followed by Refresh forces both lists to repaint at once instead of
				// waiting for the next paint cycle.
				_lsvDynamicMenu.Invalidate (_lsvDynamicMenu.Bounds);
				_lsvFixedMenu.Invalidate (_lsvFixedMenu.Bounds);
				_lsvDynamicMenu.Refresh();
				_lsvFixedMenu.Refresh();
				}
			catch (Exception ex)
				{
				ExceptionHandler.ReThrowException(this, "RefreshAll", ex);
				throw;
				}
			}

		#region Set location and size of control
		/// <summary>
		/// Needs Parent to be set and fits the lists and the parent to the current item counts in
		/// three cases: no dynamic items, no fixed items, or both. It finishes by placing the info
		/// buttons, so call it after any add, remove or clear.
		/// </summary>
		public void SetMenuSize ()
			{
			try
				{
				//=================================================================================
				if (_lsvDynamicMenu.Items.Count == 0)
					{
					// Only fixed items remain, so the fixed list takes exactly its rows: 3 items
					// at row height 50 give 3*50+2 = 152.
					_lsvDynamicMenu.Visible = false;
					_lsvFixedMenu.Location = new Point (0,0);
					_lsvFixedMenu.Width = _sizeMaxControl.Width;
					_lsvFixedMenu.Height = (_lsvFixedMenu.Items.Count * _iItemRowHeight) + ListViewHeadDistance;

		        	Parent.Width = _sizeMaxControl.Width;
					Parent.Height = _lsvFixedMenu.Height + 1;
					// With full height 405 and a list of 152, the parent Y becomes Y+252 and its
					// height 153, so its bottom stays at Y+405.
					Parent.Location = new Point (_locationParent.X, _locationParent.Y +(_sizeMaxControl.Height - _lsvFixedMenu.Height) - 1);
					}
				//=================================================================================
				else
					{
					// Covers only dynamic items; the fixed list is collapsed to zero height so it
					// adds nothing to the total height below.
					if (_lsvFixedMenu.Items.Count == 0)
						{
						_lsvFixedMenu.Visible = false;
						_lsvFixedMenu.Height = 0;
						_lsvDynamicMenu.Location = new Point (0,0);
						// When maxItems is 8, 7 or more items take the full height. Fewer items
						// get exact rows, so 6 items give 6*50+2 = 302.
						if (_lsvDynamicMenu.Items.Count >= _iMaxItemNo - 1)
							{
							_lsvDynamicMenu.Width = _sizeMaxControl.Width;
							_lsvDynamicMenu.Height = _sizeMaxControl.Height; // there does not appear to be a strict numnber of rows that are displayed
							}
						else
							{
							_lsvDynamicMenu.Width = _sizeMaxControl.Width;
							_lsvDynamicMenu.Height = (_lsvDynamicMenu.Items.Count * _iItemRowHeight) + ListViewHeadDistance;
							}
						}
					//=================================================================================
					else  // both list should be visible
						{			
						// the fixed menu will get all the height it needs ...
						_lsvFixedMenu.Size = new Size (_sizeMaxControl.Width, _lsvFixedMenu.Items.Count * _iItemRowHeight + ListViewHeadDistance);
						// and the dynamic menu gets all the rest of the space...
						_lsvDynamicMenu.Size = new Size (_sizeMaxControl.Width, _sizeMaxControl.Height  - _lsvFixedMenu.Height - 1);					
						// The fixed list goes directly under the dynamic list. For example, a
						// fixed height of 152 with full height 405 gives a dynamic height of 252
						// and a fixed top of 253.
						_lsvFixedMenu.Top = _lsvDynamicMenu.Top + _lsvDynamicMenu.Height + 1;
						}

					// Compares the count of both lists against maxItems minus one, so with 8 rows,
					// 7 items already use the full size at the original location.
					if(_lsvFixedMenu.Items.Count + _lsvDynamicMenu.Items.Count >= _iMaxItemNo - 1)
						{
						Parent.Size = _sizeMaxControl;
						Parent.Location = _locationParent;
						}
					else
						{
						// Otherwise the parent height is the sum of both lists, and the parent is
						// moved down by the unused height.
						Parent.Size = new Size (_sizeMaxControl.Width, _lsvFixedMenu.Height + _lsvDynamicMenu.Height);
						// make the menu grow upwards from the bottom - row row up then the bottom of the control remains the same
						Parent.Location = new Point (_locationParent.X, _locationParent.Y + (_sizeMaxControl.Height - Parent.Height));
						}
					}
				// Keeps this control the same size as the resized parent.
				Size = Parent.Size;

				#region Update Heights of Buttons

				// Gives a first placement for every dynamic info button. UpdateListButtons later
				// moves the visible ones again, measured from the scroll position.
				int iItemTopPos = _lsvDynamicMenu.Top;                 
				for (int i = 0; i < _lsvDynamicMenu.Items.Count; i++)
					{
					// Steps a row plus the header gap per item. With row 50 and button 43, item 0
					// gets 52-(93/2)-2 = 4.
					iItemTopPos += _iItemRowHeight + ListViewHeadDistance;

					CtrlMenuItem tempItem = (CtrlMenuItem) _lsvDynamicMenu.Items[i];					
					if (tempItem.HasButton)
						{
                        ((CtrlMenuItem)_lsvDynamicMenu.Items[i]).InfoButton.Top = iItemTopPos - ((_iItemRowHeight + _iBtnHeight) / 2) - ListViewHeadDistance;
						}
					}

				// Fixed rows start one header gap below the list top and step one row per item.
				// With top 253, the first button top is 305-46-2 = 257.
				iItemTopPos = _lsvFixedMenu.Top + ListViewHeadDistance;
                foreach(CtrlMenuItem tempItem in _lsvFixedMenu.Items)
					{
					iItemTopPos += _iItemRowHeight;
					if (tempItem.HasButton)
						{
                        tempItem.InfoButton.Top = iItemTopPos - ( ( _iItemRowHeight + _iBtnHeight ) / 2 ) - ListViewHeadDistance;
						}
					}

				// Runs last so the visible dynamic buttons end up matching the current scroll
				// position.
				UpdateListButtons ();
				#endregion // Update Heights of Buttons
				}
			catch (Exception ex)
				{
				ExceptionHandler.ReThrowException(this, "SetMenuSize", ex);
				throw;
				} 
			}
		#endregion // Set location and size of control

		#region Update Buttons in Menu
		/// <summary>
		/// Shows the info buttons only for dynamic rows currently on screen and hides those
		/// scrolled above or below. Fixed-list buttons are not touched here.
		/// </summary>
		private void UpdateListButtons ()
			{
			try
				{
                // With no dynamic items there are no buttons to place, and TopItem is not read.
                if (_lsvDynamicMenu.Items.Count == 0)
                    {
                    return;
                    }
				// Get the numbers of items above the visible part of the dynamic list and make sure that there are no visible buttons
                int i, iHiddenItems = ( _lsvDynamicMenu.TopItemIndex < _lsvDynamicMenu.Items.Count ) ? _lsvDynamicMenu.TopItemIndex : _lsvDynamicMenu.Items.Count;                
                // Items above TopItemIndex are scrolled out of view, and the index is capped at
                // the item count.
                for (i = 0; i < iHiddenItems; i++)
					{                    
                    ( (CtrlMenuItem)_lsvDynamicMenu.Items[i]).InfoButton.Visible = false;
					}

				// Calculate the number of visible items 
				int iVisibleRows = _lsvDynamicMenu.Size.Height / _iItemRowHeight;
                                      
				// The visible row count is the list height divided by the row height, capped at
				// the items remaining from the top row. For example, 252/50 = 5 rows, but only 3
				// if 3 items remain.
				int iItemsLeftToDisplay = _lsvDynamicMenu.Items.Count - (_lsvDynamicMenu.TopItem.Index);
                                
				iVisibleRows = iVisibleRows < iItemsLeftToDisplay ? iVisibleRows : iItemsLeftToDisplay;
				
				// Centres each button in its row; rows of 50 with buttons of 43 give an offset of
				// (50-43)/2 = 3.
				int iNewTop = _lsvDynamicMenu.Location.Y + ((_iItemRowHeight - _iBtnHeight) / 2);
				
				// Position the buttons
				for (i = 0; i < iVisibleRows; i++)
					{
					// Visible rows are counted from the top visible item, not from index 0.
					CtrlMenuItem item = (CtrlMenuItem) _lsvDynamicMenu.Items[_lsvDynamicMenu.TopItem.Index + i];
					// Items without a button are still stepped over, so the buttons after them
					// stay aligned with their rows.
					if (item.InfoButton != null)
						{
						item.InfoButton.Location = new Point (item.InfoButton.Location.X, iNewTop);
						if (item.InfoButton.Size.Width != _iButtonWidth || item.InfoButton.Size.Height != _iBtnHeight)
							{
							item.InfoButton.Size = new Size (_iButtonWidth, _iBtnHeight);
							}
						}

					iNewTop += _iItemRowHeight;			
					if (item.HasButton && item.InfoButton != null)
						{
						item.InfoButton.Visible = true;
						}
					}

				// Hide any hidden buttons
				for (i = _lsvDynamicMenu.TopItem.Index + iVisibleRows; i < _lsvDynamicMenu.Items.Count; i++)
					{
					// Every item after the last visible row is hidden so that no button floats
					// over a different row.
					if (((CtrlMenuItem) _lsvDynamicMenu.Items[i]).InfoButton != null)
						{
						((CtrlMenuItem) _lsvDynamicMenu.Items[i]).InfoButton.Visible = false;
						}
					}
				}
			catch (Exception ex)
				{
				ExceptionHandler.ReThrowException(this, "UpdateListButtons", ex);
				throw;
				}
			}
		#endregion // Update Buttons in Menu

        #region Menu Handling
        /// <summary>
        /// Method to remove an item from the menu.
        /// </summary>
        /// <param name="item"> name of the item that should be removed from the menu </param>
        public void RemoveMenuItem(CtrlMenuItem item)
            {
            // Removes the item from its list, chosen by IsFixMenu, and detaches its info button.
            // The menu size is left as it is until SetMenuSize runs.
            try
                {
                if (item.IsFixMenu)
                    {
                    _lsvFixedMenu.Items.Remove(item);
                    }
                else
                    {
                    _lsvDynamicMenu.Items.Remove(item);
                    }
                DetachInfoButton(item);
                }
            catch (Exception ex)
                {
                ExceptionHandler.ReThrowException(this, "RemoveMenuItem", ex);
                throw;
                }
            }

        /// <summary>
        /// Hides an item's info button, takes it off this control and unsubscribes the handler
        /// added in AddMenuItem, so that the item no longer calls into this control.
        /// </summary>
        private void DetachInfoButton(CtrlMenuItem item)
            {
            if (item.HasButton)
                {
                item.InfoButton.Visible = false;
                item.MenuButtonClick -= new EventHandler(item_MenuButtonClick);
                Controls.Remove(item.InfoButton);
                }
            }

		/// <summary>
		/// Method that adds an item to the control.
		/// </summary>
		/// <param name="item"> a reference to the item that should be added </param>
		public void AddMenuItem (CtrlMenuItem item)
			{
			try
				{
				// Appends the item at the end of its list.
				AddMenuItem(item, false);
				}
			catch (Exception ex)
				{
				ExceptionHandler.ReThrowException(this, "AddMenuItem", ex);
				throw;
				}			
			}
   
		/// <summary>
		/// Method that adds an item to the Menu.
		/// </summary>
		/// <param name="item"> a reference to the item that should be added </param>
		/// <param name="atop"> Cause the item to be added at the top of the List</param>
		public void AddMenuItem (CtrlMenuItem item, bool atop)
			{
			// Routes the item to the fixed or dynamic list by IsFixMenu and selects its icon from
			// its Enabled state at this moment. It wires the info button only on the first add,
			// and it does not resize; call SetMenuSize afterwards.
			try
				{
				if (!item.IsFixMenu)
					{
					// A duplicate add returns here, before the info button's handler is subscribed
					// a second time.
					if(_lsvDynamicMenu.Items.Contains(item))
						{
						return;
						}
					_lsvDynamicMenu.Visible = true;
					// atop inserts at index 0 only when the list already holds items; otherwise it
					// is a plain append.
					if ((_lsvDynamicMenu.Items.Count == 0) || (atop == false))
						{
						_lsvDynamicMenu.Items.Add (item);
						}
					else
						{
						_lsvDynamicMenu.Items.Insert(0, item);
						}
          			}
				else
					{
					if(_lsvFixedMenu.Items.Contains(item))
						{
						return;
						}
					_lsvFixedMenu.Visible = true;
					if ((_lsvFixedMenu.Items.Count == 0) || (atop == false))
						{
						_lsvFixedMenu.Items.Add (item);
                        }
					else
						{
						_lsvFixedMenu.Items.Insert(0, item);						
						}
					}

				// The index refers to the image list of the list the item was added to.
				item.ImageIndex = item.Enabled ? item.EnableImageIndex : item.DisableImageIndex;
				
				// Initialise any "disclose button" items
				if (item.HasButton)
					{
                    item.InfoButton.Size = new Size(_iButtonWidth, _iBtnHeight);
                    item.InfoButton.Font = TpsFont.Font8;
                    item.InfoButton.BackColor = _colBtnBackground;
					// Only the X position is final here; the Y position is set by SetMenuSize and
					// UpdateListButtons.
					item.InfoButton.Location = new Point (_iBtnLeft, 0);

					// Taps on the item's button reach item_MenuButtonClick, which raises this
					// control's MenuButtonClick.
					item.MenuButtonClick +=(new EventHandler (item_MenuButtonClick));
					// The button belongs to this control, not the list view, and BringToFront
					// draws it over the list rows.
					Controls.Add (item.InfoButton);
					item.InfoButton.BringToFront();
					}
				}
			catch (Exception ex)
				{
				ExceptionHandler.ReThrowException(this, "AddMenuItem", ex);
				throw;
				}
			}

        /// <summary>
        /// Method to add a dynamic menu of given type.
        /// </summary>
        /// <param name="name"> name of the menu item </param>
        /// <param name="imageEnable"> picture indicating enabled item </param>
        /// <param name="imageDisable"> picture indicating disabled item </param>
        /// <param name="info"> text associated with the menu item </param>
        /// <param name="hasButton"> indicating that the menu item has a button associated with it </param>        /// <param name="tag"> default "tag" associated with the item </param>
        /// <param name="enableItem"> Flag to indicate if the item should be enabled or disable upon creation </param>
        /// <returns></returns>
        public CtrlMenuItem AddDynamicMenuItem(string name, 
            int imageEnable, 
            int imageDisable, 
            string info, 
            bool hasButton,
            object tag,
            bool enableItem)
            {
            try
                {
                // false is passed as the fourth constructor argument, and AddMenuItem then routes
                // the item by IsFixMenu. The integer indices must refer to the dynamic list's
                // image list.
                CtrlMenuItem item = new CtrlMenuItem(name, info, hasButton, false, tag);
                item.EnableImageIndex = imageEnable;
                item.DisableImageIndex = imageDisable; 
                AddMenuItem(item);
				// Enabled is set after the add, so AddMenuItem picks the icon from the item's
				// Enabled state as constructed.
				item.Enabled = enableItem;
                return item;
                }
            catch (Exception ex)
                {
                ExceptionHandler.ReThrowException(this, "AddDynamicMenuItem", ex);
                throw;
                }
            }

        /// <summary>
        /// Method to add a dynamic menu of given type.
        /// </summary>
        /// <param name="name"> name of the menu item </param>
        /// <param name="imageEnable"> image to be used for an enabled button </param>
        /// <param name="imageDisable"> image to be used for a disabled button </param>
        /// <param name="info"> text associated with the menu item </param>
        /// <param name="hasButton"> indicating that the menu item has a button associated with it </param>        
        /// <param name="tag"> default "tag" associated with the item </param>
        /// <param name="enableItem"> Flag to indicate if the item should be enabled or disable upon creation </param>
        /// <returns></returns>
        public CtrlMenuItem AddDynamicMenuItem(string name, 
            Image imageEnable, 
            Image imageDisable, 
            string info, 
            bool hasButton,
            object tag,
            bool enableItem)
            {
            // Each non-null image is appended to the dynamic image list, and its new index is the
            // list count minus one. RemoveMenuItem does not remove these images, so indices
            // already held by other items stay valid; ClearDynamicMenu drops them.
            try
                {
                CtrlMenuItem item = new CtrlMenuItem(name, info, hasButton, false, tag);
                if (imageEnable == null)
                    {
                    // Index 1 is cycle_continue, added in InitComponents.
                    item.EnableImageIndex = 1;
                    }
                else
                    {
                    _lsvDynamicMenu.LargeImageList.Images.Add(imageEnable);
                    item.EnableImageIndex = _lsvDynamicMenu.LargeImageList.Images.Count - 1;
                    }

                if (imageDisable == null)
                    {
                    // Index 2 is cycle_continue_disabled, added in InitComponents.
                    item.DisableImageIndex = 2;
                    }
                else
                    {
                    _lsvDynamicMenu.LargeImageList.Images.Add(imageDisable);
                    item.DisableImageIndex = _lsvDynamicMenu.LargeImageList.Images.Count - 1;
                    }

                AddMenuItem(item);
                item.Enabled = enableItem;
                return item;
                }
            catch (Exception ex)
                {
                ExceptionHandler.ReThrowException(this, "AddDynamicMenuItem", ex);
                throw;
                }
            }

        /// <summary>
        /// Method to add a dynamic menu of given type.
        /// </summary>
		/// <param name="name"> name of the menu item </param>
		/// <param name="imageFile"> indicating which image should be used - picture file name (must be in the assembly)</param>
        /// <param name="info"> text associated with the menu item </param>
        /// <param name="hasButton"> indicating that the menu item has a button associated with it </param>        
        /// <param name="tag"> default "tag" associated with the item </param>
        /// <param name="enableItem"> Flag to indicate if the item should be enabled or disable upon creation </param>
        /// <returns></returns>
        public CtrlMenuItem AddDynamicMenuItem(string name,
            string imageFile,
            string info,
            bool hasButton,
            object tag,
            bool enableItem)
            {
            try
                {                
                
                // Maps the text to an icon pair: a number picks a bundled pair, and any other text
                // is looked up as an image name.
                int iImageIndex = -1;
                try
                    {
                    // A null string converts to 0 and falls to the default icons. Text too large
                    // for a short, such as "40000", throws OverflowException, which the inner
                    // catch does not handle, so the outer handler rethrows it.
                    iImageIndex = Convert.ToInt16(imageFile, CultureInfo.InvariantCulture);
                    }
                catch (System.FormatException)
                    {
                    // If it does not convert to an number then load in the image from a file
                    Image imageEnable = DRAVEVIO.Robotics.Helper.GRM.GetImage(imageFile);
                    // An unknown image name falls back to the continue icons at indices 1 and 2.
                    if (imageEnable == null)
                        {
                        return AddDynamicMenuItem(name, 1, 2, info, hasButton, tag, enableItem);
                        }
                    // The disabled icon is a grayscale copy of the enabled one, so only one image
                    // name is needed.
                    Image imageDisable = GRM.BitMapGrayScaling(imageEnable);
                    return AddDynamicMenuItem(name, imageEnable, imageDisable, info, hasButton, tag, enableItem);
                    }
                // use the number to select one of the cycle images...
                switch (iImageIndex)
                    {
                    // Numbers 1 to 5 each select a bundled enabled and disabled pair; for example,
                    // "3" selects the throw-away-parts pair.
                    case 1: return AddDynamicMenuItem(name,
                        Properties.Resources.cycle_warm_up_robot,
						Properties.Resources.cycle_warm_up_robot_disabled,
                        info, hasButton, tag, enableItem);
                    case 2: return AddDynamicMenuItem(name,
                        Properties.Resources.cycle_check_quality,
                        Properties.Resources.cycle_check_quality_disabled,
                        info, hasButton, tag, enableItem);
                    case 3: return AddDynamicMenuItem(name,
                        Properties.Resources.cycle_throw_away_parts,
                        Properties.Resources.cycle_throw_away_parts_disabled,
                        info, hasButton, tag, enableItem);
                    case 4: return AddDynamicMenuItem(name,
                        Properties.Resources.cycle_user,
                        Properties.Resources.cycle_user_disabled,
                        info, hasButton, tag, enableItem);
                    case 5: return AddDynamicMenuItem(name,
                        Properties.Resources.cycle_test_run,
                        Properties.Resources.cycle_test_run_disabled,
                        info, hasButton, tag, enableItem);

                    // Zero, negative numbers and numbers above 5 all use the default continue
                    // icons.
                    default:
                        return AddDynamicMenuItem(name, 1, 2, info, hasButton, tag, enableItem);
                        }
                }
            catch (Exception ex)
                {
                ExceptionHandler.ReThrowException(this, "AddDynamicMenuItem", ex);
                throw;
                }
            }

		/// <summary>
		/// Method that removes all items in the DynamicMenu.
		/// </summary>
		public void ClearDynamicMenu ()
			{
			// Detaches and disposes every dynamic item together with its button, then shrinks the
			// menu to the fixed items and repaints.
			try
				{
				foreach (CtrlMenuItem item in _lsvDynamicMenu.Items)
					{
					DetachInfoButton(item);
					item.Dispose();
					}
				// The list is emptied only after the loop, because clearing it during the foreach
				// would change the collection being enumerated.
				_lsvDynamicMenu.Items.Clear ();
				// Drops the images appended after the three default icons from InitComponents.
				while (_lsvDynamicMenu.LargeImageList.Images.Count > 3)
					{
					_lsvDynamicMenu.LargeImageList.Images.RemoveAt (3);
					}
				// With the dynamic list now empty, SetMenuSize takes the fixed-only branch and
				// hides the dynamic list.
				SetMenuSize();
				RefreshAll();
				}
			catch (Exception ex)
				{
				ExceptionHandler.ReThrowException(this, "ClearDynamicMenu", ex);
				throw;
				}
			}
		#endregion // Menu Handling

		#region Eventhandlers
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void _MenuList_ItemClick (object sender, EventArgs e)
			{
			try
				{
				// The sender is whichever of the two lists was tapped.
				ListView sn = (ListView)sender;

                if (sn.SelectedItem != null)
                    {
                    CtrlMenuItem item = (CtrlMenuItem)sn.SelectedItem;
                    // The item's own click runs first, and then subscribers receive the item as
                    // the sender.
                    item.OnClick(e);

                    if (MenuItemClick != null)
                        {
                        MenuItemClick(sn.SelectedItem, e);
                        }
                    }
				}
			catch (Exception ex)
				{
				// Errors are logged here and not rethrown, because this runs as a UI event
				// handler.
				ExceptionHandler.HandleException(this, "_MenuList_ItemClick", ex);
				}
			}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void item_MenuButtonClick (object sender, EventArgs e)
			{
			try
				{
				// The sender is passed on as the item supplied it.
				if (MenuButtonClick != null) 
					{
					MenuButtonClick(sender, e);
					}				
				}
			catch (Exception ex)
				{
				ExceptionHandler.HandleException(this, "item_MenuButtonClick", ex);
				}
			}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		void _lsvDynamicMenu_ScopeChange (object sender, EventArgs e)
			{			
			// Runs on every scroll of the dynamic list so the buttons follow their rows.
			try
				{
				UpdateListButtons();
				}
			catch (Exception ex)
				{
				ExceptionHandler.HandleException(this, "_lsvDynamicMenu_ScopeChange", ex);
				}			
			}
		#endregion // Eventhandlers

		#region Properties
		/// <summary>
		/// Sets the max size of control including menu items.
		/// </summary>
		/// <param name="value"> the new max size of the control </param>
		public void MaxControlSize (Size value)
			{
			// Sets a new full size and recomputes the row, image and button sizes from it, then
			// relayouts.
			try
				{
				// An unchanged size skips the recalculation and only lays the menu out again.
				if (_sizeMaxControl == value)
					{
					SetMenuSize();
					return;
					}

				_sizeMaxControl = value;
			
	            // Uses the same formula as the constructor: height 485 with 8 items gives rows of
	            // (485-5)/8 = 60.
	            _iItemRowHeight = (_sizeMaxControl.Height - 5) / _iMaxItemNo;
	            _iImageHeight = (int) (0.875 * _iItemRowHeight);
	            _iImageWidth = _iImageHeight;
	            _iBtnHeight = _iImageHeight;            
	            _iBtnLeft = _iItemRowWidth - ListViewHeadDistance - _iButtonWidth;			

                // The row width is taken from this control's current width, not from the new
                // maximum width.
                _iItemRowWidth = this.Width; // set the width...

				if (_lsvDynamicMenu != null)
					{
					// Both lists are shrunk to header height and grown back by SetMenuSize, and
					// the image sizes follow the new row height.
					_lsvDynamicMenu.Size = new Size (_iItemRowWidth, ListViewHeadDistance);
					_lsvDynamicMenu.ItemHeigth = _iItemRowHeight;
					_lsvDynamicMenu.LargeImageList.ImageSize = new Size (_iImageWidth, _iImageHeight);
					} 
				if (_lsvFixedMenu != null)
					{
					_lsvFixedMenu.Size = new Size (_iItemRowWidth, ListViewHeadDistance);
					_lsvFixedMenu.ItemHeigth = _iItemRowHeight;
					_lsvFixedMenu.BackColor = _colBackGround;
					_lsvFixedMenu.LargeImageList.ImageSize = new Size (_iImageWidth, _iImageHeight);
					} 

				// Relayout needs both lists, since SetMenuSize reads both.
				if (_lsvDynamicMenu != null && _lsvFixedMenu != null)
					{
					SetMenuSize();
					}
				}
			catch (Exception ex)
				{
				ExceptionHandler.ReThrowException(this, "MaxControlHeight.set", ex);
				throw;
				}
			}

		/// <summary>
		/// Returns a reference to the dynamic menu list object.
		/// </summary>
		public ListView DynamicMenuList
			{
			get
				{
				// Callers can reach the dynamic list directly; changes made through it bypass
				// SetMenuSize.
				return _lsvDynamicMenu;
				}
			}

		/// <summary>
		/// Set the font used for the Text in both the ListView and the fixed the text part of the Menu.
		/// </summary>
		public new Font Font
			{
			// Write-only. It sets the font of both lists but not this control's own font; info
			// buttons keep TpsFont.Font8.
			set
				{
				_lsvDynamicMenu.Font = value;
				_lsvFixedMenu.Font = value;
				}
			}

		/// <summary>
		/// Method to indicate whether the dynamic menu should be enabled or disabled
		/// </summary>
		public bool DynamicMenuEnabled
			{
			set
				{
				// Write-only. It applies the value to the list and to every item currently in it;
				// items added later keep their own Enabled value.
				_lsvDynamicMenu.Enabled = value;
				foreach (CtrlMenuItem item in _lsvDynamicMenu.Items)
					{
					item.Enabled = value;
					}
				_lsvDynamicMenu.Invalidate();
				}
			}

		#endregion // Properties

	}
}
