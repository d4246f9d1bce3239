/*
 * Builds a touch panel that lists the task's setup or service menu entries, filters them by
 * operator level and category, and sets four command flags for the host view: start info, program
 * pointer to main, run and cancel. Every controller, task and run-data change ends in UpdateView.
 * UpdateView picks one of three state evaluators by the panel's menu type and the selected entry's
 * type, recomputes the flags and raises MenuButtonChanged. A start either writes the selected
 * entry into the run-menu variable or sets a routine name and moves the program pointer, and the
 * task's execution-state events then set RoutineHasStarted. Task events are wired in the
 * constructor and released in Dispose, while controller and run-data events are live only between
 * Activate and Deactivate.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Taf;
using ComboBox = DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox;
using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using ListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;
using PictureBox = DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox;
using SortOrder = DRAVEVIO.Robotics.Tps.Windows.Forms.SortOrder;

namespace TpsViewSYMERIA
{
  /// <summary>
  /// The host reads the Menu* flags and TaskStateImageIndex after MenuButtonChanged or
  /// TaskStateChanged fire, and must pair Activate with Deactivate, since Deactivate removes
  /// exactly the handlers Activate adds.
  /// </summary>
  internal class TpsCtrlMenuDataPanel : TpsControl, ITpsViewActivation
  {
    #region events

    /// <summary>
    /// Status message information for the menu run has been changed
    /// </summary>
    public event EventHandler MenuButtonChanged;

    /// <summary>
    /// Status of the menu rapid task has been changed
    /// </summary>
    public event EventHandler TaskStateChanged;

    /// <summary>
    /// Selected menu category has been changed
    /// </summary>
    public event EventHandler SelectedMenuChanged;

    #endregion

    //=========================================================================
    #region fields

    private const byte InHome = 0x01;
    /// <summary>
    /// Bit flags combined in MenuData.ValidPosition, each bit naming one position from which the
    /// entry may start; for example 0x05 is InHome | InService1 and allows home or service position
    /// 1.
    /// </summary>
    private const byte InSafe = 0x02;
    private const byte InService1 = 0x04;
    private const byte InService2 = 0x08;
    private const byte InService3 = 0x10;
    /// <summary>
    /// All bits set: ValidPosition returns true on this exact value without reading any position
    /// signal, and GetPositionInfo then reports nothing missing.
    /// </summary>
    private const byte AnyPosition = 0xFF;

    private ComboBox _cbxCategory;
    private TpsLabel _lblCategory;
    private ListView _lsvMenuData;
    private PictureBox _picMenuType;
    private ImageList _imlLargeIcons;
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Master list of every item the operator level allows, in source order; the list view only
    /// shows a category-filtered subset of these same objects, and each item's Tag holds its
    /// MenuData.
    /// </summary>
    private Collection<ListViewItem> _liMenuDataListView;

    /// <summary>
    /// Controller wrapper obtained in the constructor and nulled in Dispose; supplies operating
    /// mode, motor state, program start and stop.
    /// </summary>
    private DravevioController _dravevioCtrl;
    /// <summary>
    /// Set when a setup or service-2 routine has been launched through this panel; while true, the
    /// next Running execution state sets RoutineHasStarted. Cleared on cancel, on pointer reset and
    /// at the start of each RunServiceRoutine.
    /// </summary>
    bool _bRunServiceRoutine;
    /// <summary>
    /// Task whose menu lists, cycle status, execution state and position signals drive every
    /// decision in the panel.
    /// </summary>
    private RapidTask _rapTask;
    /// <summary>
    /// Owner passed to the cycle-start confirmation dialog.
    /// </summary>
    private Control _viewControl;
    /// <summary>
    /// Fixed at construction; selects which menu list SetupListView loads and, for Setup, which
    /// evaluator UpdateView uses.
    /// </summary>
    private readonly MenuDataType _theMenuType;
    private readonly bool _bUasMenuUserLevel;
    /// <summary>
    /// Menu level granted to the operator; entries with a higher MinUserLevel are never listed. It
    /// is zero when the grant is absent or its text is not a number.
    /// </summary>
    private readonly int _iUasMenuUserLevel;
    /// <summary>
    /// Created by the first auto-mode start that needs confirmation and then reused; released by
    /// HideStartDialog.
    /// </summary>
    private CycleStartMessageBox _frmCycleStartMessageBox;
    /// <summary>
    /// Live binding to the task's run-menu variable, made only for Service1 panels; null otherwise
    /// or when binding failed.
    /// </summary>
    private RapidData _rpdRunMenuData;

    #endregion


    #region properties

    /// <summary>
    /// Returns true if instructions for run status view should be shown
    /// </summary>
    public bool MenuStartInfo { get; private set; }

    /// <summary>
    /// Returns true if button PP to Main are to be show
    /// </summary>
    public bool MenuPPtoMain { get; private set; }

    /// <summary>
    /// Returns true if button RunRoutine are to be show
    /// </summary>
    public bool MenuRunRoutine { get; private set; }

    /// <summary>
    /// Returns true if button CancelRoutine are to be show
    /// </summary>
    public bool MenuCancelRoutine { get; private set; }

    /// <summary>
    /// Index into the host's task-state images set by UpdateTaskState: -1 none, 0 stopped, 1
    /// running, 2 blocked, 3 paused.
    /// </summary>
    public int TaskStateImageIndex { get; private set; }

    /// <summary>
    /// Set true by the execution-state handler when the task starts running after this panel
    /// launched a routine; reset to false at each new launch.
    /// </summary>
    public bool RoutineHasStarted { get; set; }

    /// <summary>
    /// Returns MenuData.Empty rather than null when nothing is selected, so callers can compare
    /// with Equals.
    /// </summary>
    public MenuData SelectedMenuData
    {
      get
      {
        if ( _lsvMenuData.SelectedItem == null )
          return MenuData.Empty;

        return (MenuData)_lsvMenuData.SelectedItem.Tag;
      }
    }

    /// <summary>
    /// Entry currently held in the task's run-menu variable; anything other than MenuData.Empty
    /// means an entry is already set for this task.
    /// </summary>
    MenuData RunMenuData
    {
      get
      {
        try
        {
          // Without a binding, because the panel is not Service1 or the lookup failed, the getter
          // reports nothing set instead of throwing.
          if ( _rpdRunMenuData == null )
            return MenuData.Empty;

          return new MenuData( (UserDefined)_rpdRunMenuData.Value, _rapTask.RunMenuDataVariablePath );
        }
        catch ( Exception ex )
        {
          ErrLog.WriteToLog( ErrorCategory.Controller, "MenuDataPanel.RunMenuData", GRM.GetString( "TXT_ERR_SERV_READ_RUNMENUDATA" ), ex );
          throw;
        }
      }

      // Writes through the controller by the value's string form and the task's variable path, not
      // through _rpdRunMenuData, so it also works when no binding was made; failures are logged
      // and rethrown.
      set
      {
        try
        {
          _dravevioCtrl.WriteRapidUserDefValue( value.ToString(), _rapTask.RunMenuDataVariablePath );
        }
        catch( Exception ex )
        {
          ErrLog.WriteToLog( ErrorCategory.Controller, "MenuDataPanel.RunMenuData", 
            string.Format( CultureInfo.InvariantCulture, GRM.GetString( "TXT_ERR_SERV_WRITE_RUNMENUDATA" ), value ), ex );
          throw;
        }
      }
    }

    public string TaskName { get { return _rapTask.TaskName; } }

    public RapidTask Task { get { return _rapTask; } }

    #endregion

    #region construction

    /// <summary>
    /// Shared setup for the public constructor: builds the controls, turns all command flags off,
    /// sets the task-state index to -1 and resolves the operator's menu level once, which stays
    /// fixed for the panel's lifetime because the field is readonly.
    /// </summary>
    private TpsCtrlMenuDataPanel()
    {
      try
      {
        InitializeComponent();
        InitializeText();

        MenuStartInfo = false;
        MenuPPtoMain = false;
        MenuRunRoutine = false;
        MenuCancelRoutine = false;
        TaskStateImageIndex = -1;

        try
        {
          string strMenuUserLevel;
          _bUasMenuUserLevel = UserAuthorization.CheckApplicationGrant( ApplicationGrant.MenuUserLevel, out strMenuUserLevel );
          // Convert.ToByte accepts 0 to 255; non-numeric text goes to the FormatException branch
          // and gives level 0, while out-of-range text raises OverflowException, which reaches the
          // outer handler instead.
          _iUasMenuUserLevel = _bUasMenuUserLevel ? Convert.ToByte( strMenuUserLevel, CultureInfo.InvariantCulture ) : 0;
        }
        catch( FormatException )
        {
          _iUasMenuUserLevel = 0;
        }
      }
      catch ( Exception ex )
      {
        ExceptionHandler.ReThrowException( this, "MenuDataPanel", ex );
        throw;
      }
    }

    /// <summary>
    /// Wires the task's four events for the panel's lifetime (removed in Dispose), chooses the
    /// header icon and builds the list; controller events wait for Activate.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
    public TpsCtrlMenuDataPanel( RapidTask task, MenuDataType menuType, Control viewControl )
      : this()
    {
      try
      {
        _dravevioCtrl = DravevioController.GetInstance();

        _rapTask = task;
        _theMenuType = menuType;

        _viewControl = viewControl;

        if( _rapTask != null )
        {
          _rapTask.RobotPositionChanged += _rapTask_RobotPositionChanged;
          _rapTask.ProgramPointerChanged += _rapTask_ProgramPointerChanged;
          _rapTask.DataChanged += _rapTask_DataChanged;
          _rapTask.ExecutionStateChanged += _rapTask_ExecutionStateChanged;

          // Only Service1 panels bind the run-menu variable; a missing variable is logged and the
          // panel carries on with RunMenuData reading as empty.
          if( menuType == MenuDataType.Service1 )
          {
            _picMenuType.Image = Properties.Resources.ServiceIcon32;

            try
            {
              _rpdRunMenuData = _dravevioCtrl.GetRapidData( _rapTask.RunMenuDataVariablePath );
            }
            catch( Exception ex )
            {
              ErrLog.WriteToLog( ErrorCategory.Text, "MenuDataPanel.MenuDataPanel", 
                string.Format( CultureInfo.InvariantCulture, GRM.GetString( "TXT_VAR_NOT_DEFINED" ), _rapTask.RunMenuDataVariablePath ), ex );
            }
          }
          else
          {
            _picMenuType.Image = Properties.Resources.SetupIcon32;

            // Any menu type other than Service1 takes this branch, and a Blocked cycle status
            // found at construction is reset to Undefined.
            if( _rapTask.CurrentCycleStatus == CycleState.Blocked )
            {
              _rapTask.CurrentCycleStatus = CycleState.Undefined;
            }
          }
        }

        // Runs last because SetupListView chooses the list from _theMenuType and _rapTask, and its
        // closing UpdateView reads the task.
        SetupListView();
      }
      catch ( Exception ex )
      {
        ExceptionHandler.ReThrowException( this, "MenuDataPanel", ex );
        throw;
      }
    }



    #endregion construction

    #region component specific

    /// <summary>
    /// Fixed pixel layout for a 639 by 280 panel: the type icon, category label and combo in the
    /// top row and the large-icon list below. The image list starts empty and AddListViewItem adds
    /// one image per item.
    /// </summary>
    private void InitializeComponent()
    {
      var resources = new ComponentResourceManager( typeof( TpsCtrlMenuDataPanel ) );
      _cbxCategory = new ComboBox();
      _lblCategory = new TpsLabel();
      _lsvMenuData = new ListView();
      _imlLargeIcons = new ImageList();
      _picMenuType = new PictureBox();
      SuspendLayout();
      // 
      // _cbxCategory
      // 
      _cbxCategory.Font = TpsFont.Font12b;
      _cbxCategory.Location = new Point( 426, 3 );
      _cbxCategory.Size = new Size( 210, 34 );
      _cbxCategory.TabIndex = 6;
      _cbxCategory.Text = "";
      _cbxCategory.SelectedIndexChanged += cbxCategory_SelectedIndexChanged;
      // 
      // _lblCategory
      // 
      _lblCategory.Font = TpsFont.Font10b;
      _lblCategory.Location = new Point( 327, 10 );
      _lblCategory.Size = new Size( 93, 24 );
      _lblCategory.TabIndex = 7;
      _lblCategory.TextAlignment = ContentAlignment.TopRight;
      _lblCategory.Title = "Kategorie";
      // 
      // _lsvMenuData
      // 
      _lsvMenuData.Font = TpsFont.Font12b;
      _lsvMenuData.ForeColor = Color.WhiteSmoke;
      _lsvMenuData.HeaderStyle = ColumnHeaderStyle.Clickable;
      _lsvMenuData.LargeImageList = _imlLargeIcons;
      _lsvMenuData.Location = new Point( 5, 40 );
      _lsvMenuData.SelectionEnabledOverScrollbuttons = true;
      _lsvMenuData.ShowSelection = true;
      _lsvMenuData.Size = new Size( 629, 237 );
      _lsvMenuData.Sorting = SortOrder.None;
      _lsvMenuData.TabIndex = 5;
      _lsvMenuData.TopItemIndex = 0;
      _lsvMenuData.View = View.LargeIcon;
      _lsvMenuData.SelectedIndexChanged += lsvMenuData_SelectedIndexChanged;
      // 
      // _imlLargeIcons
      // 
      _imlLargeIcons.ImageSize = new Size( 32, 32 );
      // 
      // _picMenuType
      // 
      _picMenuType.Font = TpsFont.Font12b;
      _picMenuType.Image = ((Image)( resources.GetObject( "picMenuType.Image" ) ));
      _picMenuType.Location = new Point( 8, 3 );
      _picMenuType.Size = new Size( 41, 32 );
      _picMenuType.SizeMode = PictureBoxSizeMode.Normal;
      _picMenuType.TabIndex = 8;

      AutoScaleMode = AutoScaleMode.Inherit;
      Controls.Add( _picMenuType );
      Controls.Add( _cbxCategory );
      Controls.Add( _lblCategory );
      Controls.Add( _lsvMenuData );
      Size = new Size( 639, 280 );
      ResumeLayout( false );
    }

    /// <summary>
    /// Replaces the designer caption with the localized text.
    /// </summary>
    private void InitializeText()
    {
      _lblCategory.Text = GRM.GetString( "TXT_CATEGORY" );
    }

    #endregion

    //=========================================================================
    #region private methods
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
    private void SetupListView()
    {
      // Rebuilds the master items, icons and category choices from the task's menu list for this
      // panel's type, keeping entries whose MinUserLevel is at most the operator level. Example:
      // at level 2, entries of levels 0, 1 and 2 are listed and a level-3 entry is dropped.
      try
      {
        // Clear leaves the collection null, so it is recreated here; UpdateMenuData relies on
        // this.
        if( _liMenuDataListView == null )
        {
          _liMenuDataListView = new Collection<ListViewItem>();
        }
        _liMenuDataListView.Clear();
        _imlLargeIcons.Images.Clear();
        _cbxCategory.Items.Clear();
        // The blank first choice means no filter: cbxCategory_SelectedIndexChanged trims it to an
        // empty string, and UpdateListView then shows every item.
        _cbxCategory.Items.Add( new ComboBoxItem( " " ) );

        if( _theMenuType == MenuDataType.Setup )
        {
          foreach( MenuData m in _rapTask.SetupMenuDataList )
          {
            if( _iUasMenuUserLevel >= m.MinUserLevel )
            {
              AddListViewItem( m );
              // Each non-blank category is offered once, and null or blank categories are never
              // offered, so such entries are reachable only through the blank choice.
              if( m.Category != null && !string.IsNullOrEmpty( m.Category.Trim() ) && !_cbxCategory.Items.Contains( m.Category ) )
              {
                _cbxCategory.Items.Add( m.Category );
              }
            }
          }
        }
        else
        {
          foreach( MenuData m in _rapTask.ServiceMenuDataList )
          {
            if( _iUasMenuUserLevel >= m.MinUserLevel )
            {
              AddListViewItem( m );
              if( m.Category != null && !string.IsNullOrEmpty( m.Category.Trim() ) && !_cbxCategory.Items.Contains( m.Category ) )
              {
                _cbxCategory.Items.Add( m.Category );
              }
            }
          }
        }

        // More than one item means at least one real category next to the blank choice; otherwise
        // the filter is hidden, since it could only show everything.
        if( _cbxCategory.Items.Count > 1 )
        {
          _cbxCategory.SelectedIndex = 0;
          _cbxCategory.Visible = true;
          _lblCategory.Visible = true;
        }
        else
        {
          _cbxCategory.Visible = false;
          _lblCategory.Visible = false;
        }
        // Shows the unfiltered list and recomputes the command flags, then Refresh greys items by
        // operating mode.
        UpdateListView( string.Empty );
        this.Refresh();
      }
      catch ( Exception ex )
      {
        ExceptionHandler.ReThrowException( this, "SetupListView", ex );
        throw;
      }
    }

    /// <summary>
    /// The IsDisposed guard makes repeated calls do nothing. Releases list items, the run-menu
    /// binding, icons and task subscriptions, while the controller and run-data value handlers are
    /// removed by Deactivate. Errors in the managed part are reported and swallowed, so
    /// base.Dispose always runs.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
    protected override void Dispose( bool disposing )
    {
      if ( !IsDisposed )
      {
        try
        {
          if( disposing )
          {
            #region dispose managed resources

            try
            {
              // Clear disposes each item and nulls the collection, so the null check that follows
              // normally finds nothing left.
              Clear();

              if( _liMenuDataListView != null )
              {
                _liMenuDataListView.Clear();
                _liMenuDataListView = null;
              }

              if( _rpdRunMenuData != null )
              {
                _rpdRunMenuData.Dispose();
                _rpdRunMenuData = null;
              }
              
              if( _imlLargeIcons != null )
              {
                _imlLargeIcons.Images.Clear();
                _imlLargeIcons.Dispose();
                _imlLargeIcons = null;
              }

              // Unsubscribing before the task reference is dropped stops the task from calling
              // into a disposed panel.
              if( _rapTask != null )
              {
                _rapTask.RobotPositionChanged -= _rapTask_RobotPositionChanged;
                _rapTask.ProgramPointerChanged -= _rapTask_ProgramPointerChanged;
                _rapTask.DataChanged -= _rapTask_DataChanged;
                _rapTask.ExecutionStateChanged -= _rapTask_ExecutionStateChanged;
              }

              _rapTask = null;
              _dravevioCtrl = null;
              _viewControl = null;
            }
            catch ( Exception ex )
            {
              ExceptionHandler.HandleException( this, "Dispose", ex );
            }

            if ( components != null )
            {
              components.Dispose();
            }
            #endregion

          }
        }
        finally
        {
          base.Dispose( disposing );
        }
      }
    }

    /// <summary>
    /// Enables or greys every master item, including those hidden by the category filter, by
    /// operating mode. Example: in Auto a Service1 entry with RunInAutoMode is enabled, while a
    /// Setup or Service2 entry, or a Service1 entry without that flag, is greyed. In either manual
    /// mode all are enabled, and in any other mode all are greyed.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
    public override void Refresh()
    {
      try
      {
        MenuData m;
        foreach( ListViewItem item in _liMenuDataListView )
        {
          m = (MenuData)item.Tag;

          if( _dravevioCtrl.CtrlOpMode == ControllerOperatingMode.Auto )
          {
            if( ( m.MenuType == MenuDataType.Service1 ) && m.RunInAutoMode )
            {
              item.Enabled = true;
              item.SubItems[0].ForeColor = Color.Black;
            }
            else
            {
              item.SubItems[0].ForeColor = Color.Gray;
              item.Enabled = false;
            }
          }
          else if( ( _dravevioCtrl.CtrlOpMode == ControllerOperatingMode.ManualFullSpeed ) ||
                   ( _dravevioCtrl.CtrlOpMode == ControllerOperatingMode.ManualReducedSpeed ) )
          {
            item.Enabled = true;
            item.SubItems[0].ForeColor = Color.Black;
          }
          else
          {
            item.SubItems[0].ForeColor = Color.Gray;
            item.Enabled = false;
          }
        }
        // Invalidate repaints the list with the new colours before the base refresh.
        _lsvMenuData.Invalidate();
        base.Refresh();
      }
      catch ( Exception ex )
      {
        ExceptionHandler.HandleException( this, "Refresh", ex );
      }
    }

    /// <summary>
    /// Adds a list view item with its icon for the given menu
    /// </summary>
    /// <param name="menu"></param>
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
    private void AddListViewItem( MenuData menu )
    {
      // Every item adds exactly one image, so the image list grows in step with the items and
      // Count - 1 is always the index of the image just added.
      try
      {
        // An empty description falls back to the procedure name; the caption always carries two
        // leading spaces.
        string text = ( menu.Description.Length > 0 ) ? menu.Description : menu.ProcName;
        var li = new ListViewItem( string.Format( CultureInfo.InvariantCulture, "  {0}", text ) );
        li.Tag = menu;
        
        if ( !string.IsNullOrEmpty(menu.Image) )
        {
          try
          {
            _imlLargeIcons.Images.Add( GRM.GetImage( menu.Image ) );
          }
          catch ( Exception )
          {
            // A named image that fails to load is logged with the entry's variable path and
            // replaced by its type's template icon, so the item still gets an image at the
            // expected index.
            ErrLog.WriteToLog( ErrorCategory.Controller, "MenuDataPanel.AddListViewItem", string.Format( CultureInfo.InvariantCulture, GRM.GetString( "TXT_ERR_LOAD_IMAGE" ), menu.VariablePath ) );
            #region display error icon, if image cannot be loaded
            if ( menu.MenuType == MenuDataType.Setup )
            {
              _imlLargeIcons.Images.Add( Properties.Resources.SetupIcon32Template );
            }
            else
            {
              _imlLargeIcons.Images.Add( Properties.Resources.ServiceIcon32Template );
            }
            #endregion display error icon, if image cannot be loaded
          }
          li.ImageIndex = _imlLargeIcons.Images.Count - 1;
        }
        else
        {
          // Without a named image the icon follows the entry type: Service2 has its own template,
          // and any type other than Setup or Service2 uses the service template.
          switch ( menu.MenuType )
          {
            case MenuDataType.Setup:
              {
                _imlLargeIcons.Images.Add( Properties.Resources.SetupIcon32Template );
                li.ImageIndex = _imlLargeIcons.Images.Count - 1;
                break;
              }

            case MenuDataType.Service1:
              {
                _imlLargeIcons.Images.Add( Properties.Resources.ServiceIcon32Template );
                li.ImageIndex = _imlLargeIcons.Images.Count - 1;
                break;
              }

            case MenuDataType.Service2:
              {
                _imlLargeIcons.Images.Add( Properties.Resources.ServiceIcon32Template2 );
                li.ImageIndex = _imlLargeIcons.Images.Count - 1;
                break;
              }
            default:
              {
                _imlLargeIcons.Images.Add( Properties.Resources.ServiceIcon32Template );
                li.ImageIndex = _imlLargeIcons.Images.Count - 1;
                break;
              }
          }
        }

        _liMenuDataListView.Add( li );
      }
      catch ( Exception ex )
      {
        ExceptionHandler.ReThrowException( this, "AddListViewItem", ex );
        throw;
      }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
    private void UpdateListView( string category )
    {
      try
      {
        // Refills the visible list from the master collection. A null or empty category keeps
        // every item, otherwise only items whose Category equals it exactly, case included.
        // Example: the filter "Gripper" hides an entry whose category is "gripper".
        _lsvMenuData.SuspendLayout();
        _lsvMenuData.Items.Clear();
        for( int i = 0; i < _liMenuDataListView.Count; i++ )
        {
          MenuData m = (MenuData)_liMenuDataListView[ i ].Tag;
          // These are the same objects as the master items, so enabled state and colours set by
          // Refresh carry over.
          if( string.IsNullOrEmpty( category ) || category == m.Category )
          {
            if( m.MenuType == MenuDataType.Setup )
            {
              _lsvMenuData.Items.Add( _liMenuDataListView[ i ] );
            }
            else
            {
              _lsvMenuData.Items.Add( _liMenuDataListView[ i ] );
            }
          }
        }
        // The flags are recomputed after sorting because the old selection may have gone with the
        // cleared items.
        _lsvMenuData.Sort();
        UpdateView( true );
      }
      catch ( Exception ex )
      {
        // Errors are reported, not rethrown, and the finally always resumes layout.
        ExceptionHandler.HandleException( this, "UpdateListView", ex );
      }
      finally
      {
        _lsvMenuData.ResumeLayout();
      }
    }

    /// <summary>
    /// Maps the state to the host's image index and always raises TaskStateChanged with null event
    /// args, even when the index is unchanged.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
    private void UpdateTaskState( TaskState state )
    {
      try
      {
        switch ( state )
        {
          case TaskState.None:
            TaskStateImageIndex = -1;
            break;
          case TaskState.Stopped:
            TaskStateImageIndex = 0;
            break;
          case TaskState.Running:
            TaskStateImageIndex = 1;
            break;
          case TaskState.Blocked:
            TaskStateImageIndex = 2;
            break;
          case TaskState.Pause:
            TaskStateImageIndex = 3;
            break;
          default:
            TaskStateImageIndex = -1;
            break;
        }
        if ( TaskStateChanged != null )
        {
          TaskStateChanged( this, null );
        }
      }
      catch ( Exception ex )
      {
        ExceptionHandler.HandleException( this, "UpdateTaskState", ex );
      }
    }

    /// <summary>
    /// True when the selected entry may start from the robot's current position. AnyPosition allows
    /// every position; otherwise at least one set bit must match a position signal reading 1 or -1.
    /// No selection or an empty entry gives false.
    /// </summary>
    private bool ValidPosition()
    {
      try
      {
        if( _lsvMenuData.SelectedItem == null ) return false;
        var menu = (MenuData)_lsvMenuData.SelectedItem.Tag;
        if( menu.Equals( MenuData.Empty ) ) return false;
        if( menu.ValidPosition == AnyPosition ) return true;
        // Signals are tested in the order home, safe, service 1 to 3, and the first match returns.
        // Example: mask 0x02 with RobotInSafe -1 gives true, while with RobotInSafe 0 and no other
        // matching bit the method falls through to false.
        if( _rapTask.RobotInHome == 1 || _rapTask.RobotInHome == -1 )
        {
          if( ( menu.ValidPosition & InHome ) == 0x01 ) return true;
        }
        if( _rapTask.RobotInSafe == 1 || _rapTask.RobotInSafe == -1 )
        {
          if( ( menu.ValidPosition & InSafe ) == 0x02 ) return true;
        }
        if( _rapTask.RobotInService1 == 1 || _rapTask.RobotInService1 == -1 )
        {
          if( ( menu.ValidPosition & InService1 ) == 0x04 ) return true;
        }
        if( _rapTask.RobotInService2 == 1 || _rapTask.RobotInService2 == -1 )
        {
          if( ( menu.ValidPosition & InService2 ) == 0x08 ) return true;
        }
        if( _rapTask.RobotInService3 == 1 || _rapTask.RobotInService3 == -1 )
        {
          if( ( menu.ValidPosition & InService3 ) == 0x10 ) return true;
        }
      }
      catch ( Exception ex )
      {
        ExceptionHandler.ReThrowException( this, "ValidPosition", ex );
        throw;
      }

      return false;
    }

    /// <summary>
    /// Builds the reason a start is blocked by mode or position, or returns empty when starting is
    /// allowed. For setup panels and for entries without RunInAutoMode, the Auto-mode refusal wins
    /// over any position text.
    /// </summary>
    private string GetPositionInfo()
    {
      try
      {
        var text = new StringBuilder( "" );
        if( _lsvMenuData.SelectedItem != null )
        {
          var menu = (MenuData)_lsvMenuData.SelectedItem.Tag;
          if( _theMenuType == MenuDataType.Setup || !menu.RunInAutoMode )
          {
            if( _dravevioCtrl.CtrlOpMode == ControllerOperatingMode.Auto )
            {
              return GRM.GetString( "TXT_SERVROUTINE_NOT_RUN_IN_AUTO" );
            }
          }

          // When the robot is in none of the allowed positions, collects each one whose signal
          // reads 0. Example: mask 0x02 with RobotInSafe 0 appends the safe-position text and ", ".
          if( menu.ValidPosition != AnyPosition && !ValidPosition() )
          {
            if( _rapTask.RobotInHome == 0 && ( menu.ValidPosition & InHome ) == 0x01 )
            {
              text.Append( GRM.GetString( "TXT_SERV_HOME_POS" ) );
              text.Append( ", " );
            }
            if( _rapTask.RobotInSafe == 0 && ( menu.ValidPosition & InSafe ) == 0x02 )
            {
              text.Append( GRM.GetString( "TXT_SERV_SAFE_POS" ) );
              text.Append( ", " );
            }
            if( _rapTask.RobotInService1 == 0 && ( menu.ValidPosition & InService1 ) == 0x04 )
            {
              text.Append( GRM.GetString( "TXT_SERV_SERVICE1_POS" ) );
              text.Append( ", " );
            }
            if( _rapTask.RobotInService2 == 0 && ( menu.ValidPosition & InService2 ) == 0x08 )
            {
              text.Append( GRM.GetString( "TXT_SERV_SERVICE2_POS" ) );
              text.Append( ", " );
            }
            if( _rapTask.RobotInService3 == 0 && ( menu.ValidPosition & InService3 ) == 0x10 )
            {
              text.Append( GRM.GetString( "TXT_SERV_SERVICE3_POS" ) );
              text.Append( ", " );
            }
          }
          // No missing position was named: either a signal of 1 or -1 matched, giving empty, or
          // the mask holds none of the five flags, such as 0x00, giving the no-valid-position
          // text.
          if( text.Length == 0 )
          {
            if( ValidPosition() )
            {
              return string.Empty;
            }
            return GRM.GetString( "TXT_SERV_NO_VALID_POS_DEF" );
          }
          // Drops the final ", " before the list is placed into the localized message.
          text.Remove( text.Length - 2, 2 );
          return string.Format( CultureInfo.InvariantCulture, GRM.GetString( "TXT_SERV_ROB_NOT_IN_POS" ), text );
        }
      }
      catch ( Exception ex )
      {
        ExceptionHandler.ReThrowException( this, "GetPositionInfo", ex );
        throw;
      }
      // Reached only when nothing is selected.
      return string.Empty;
    }

    /// <summary>
    /// Detaches and disposes every master item and leaves the collection null; SetupListView
    /// recreates it, which is why UpdateMenuData calls the two in that order.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
    private void Clear()
    {
      try
      {
        // Visible items are removed first so the list no longer holds items about to be disposed.
        _lsvMenuData.Items.Clear();
        if ( _liMenuDataListView != null )
        {
          for ( int i = 0; i < _liMenuDataListView.Count; i++ )
          {
            try
            {
              if( _liMenuDataListView[i] != null )
              {
                // The Tag is dropped before disposal, and a failure on one item is reported while
                // the loop goes on with the next.
                _liMenuDataListView[i].Tag = null;
                _liMenuDataListView[i].Dispose();
                _liMenuDataListView[i] = null;
              }
            }
            catch ( Exception ex )
            {
              ExceptionHandler.HandleException( this, "Clear", ex );
            }
          }
          _liMenuDataListView.Clear();
          _liMenuDataListView = null;
        }
        // Icons are cleared together with the items because their indices only hold as a pair.
        _imlLargeIcons.Images.Clear();
      }
      catch ( Exception ex )
      {
        ExceptionHandler.ReThrowException( this, "Clear", ex );
        throw;
      }
    }

    /// <summary>
    /// Closes and disposes an open confirmation dialog. Removing the Closed handler first means
    /// closing from here never runs the cancel path that clears the run-menu entry.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
    private void HideStartDialog()
    {
      try
      {
        if( _frmCycleStartMessageBox != null )
        {
          _frmCycleStartMessageBox.Closed -= _frmCycleStartDialog_Closed;
          _frmCycleStartMessageBox.CloseMe();
          _frmCycleStartMessageBox.Dispose();
          _frmCycleStartMessageBox = null;
        }
      }
      catch ( Exception ex )
      {
        ExceptionHandler.HandleException( this, "HideStartDialog", ex );
      }
    }

    /// <summary>
    /// Flags for Service1 entries, and for service panels with nothing selected, come from
    /// execution state, execution type, cycle status and the run-menu entry; all start false, so
    /// only the branch taken sets them. Example: Ready, not Forward, cycle not RunMenu, a
    /// selection, motors on, cell in service mode, no entry set and a valid position give
    /// PP-to-main and Run with task state Stopped.
    /// </summary>
    private void UpdateServiceView1()
    {
      MenuStartInfo = false;
      MenuPPtoMain = false;
      MenuRunRoutine = false;
      MenuCancelRoutine = false;

      // Empty means no entry is set; Run is allowed only then, and Cancel is offered only when one
      // is set.
      MenuData menu = RunMenuData;
      CycleState cycleState = _rapTask.CurrentCycleStatus;
      ExecutionState rapidMode = _rapTask.TaskExecutionState;

      try
      {
        // A stopped task offers only the pointer reset.
        if( rapidMode == ExecutionState.Stopped )
        {
          MenuPPtoMain = true;
          MenuStartInfo = true;
          UpdateTaskState( TaskState.Blocked );
        }
        else if( rapidMode == ExecutionState.Ready )
        {
          // The Forward execution type is treated throughout as a routine call in progress:
          // GetStartInfo reports it as running and cancel calls CancelRapidRoutine. So only Cancel
          // is offered here.
          if( _rapTask.TaskExecutionType == ExecutionType.Forward )
          {
            MenuCancelRoutine = true;
            UpdateTaskState( TaskState.Blocked );
          }
          else
          {
            // Ready with cycle status RunMenu is shown as paused inside a menu run, and Run is
            // withheld.
            if( cycleState == CycleState.RunMenu )
            {
              MenuPPtoMain = true;
              UpdateTaskState( TaskState.Pause );
            }
            else
            {
              MenuPPtoMain = true;
              if( _lsvMenuData.SelectedItem != null && _dravevioCtrl.CtrlStatus == ControllerState.MotorsOn )
              {
                // Cell operation mode must be Service unless the configuration has no cell mode.
                if( _rapTask.ConfigApiCommand.NoCellOpMode || _rapTask.CellOperationMode == CellModeType.Service )
                {
                  // Run needs both no entry already set and a permitted position; otherwise start
                  // info explains the reason.
                  if( menu.Equals( MenuData.Empty ) && ValidPosition() )
                  {
                    MenuRunRoutine = true;
                  }
                  else
                  {
                    MenuStartInfo = true;
                  }
                }
                else
                {
                  MenuStartInfo = true;
                }
              }
              else
              {
                MenuStartInfo = true;
              }
              UpdateTaskState( TaskState.Stopped );
              // Cancel is offered while an entry is still set, so CancelServiceRoutine can clear
              // it without running it.
              if( !menu.Equals( MenuData.Empty ) && cycleState != CycleState.RunMenu )
              {
                MenuCancelRoutine = true;
              }
            }
          }
        }
        else if( rapidMode == ExecutionState.Running )
        {
          // While running, only the Cycle execution type lets cycle status decide: RunMenu counts
          // as running, WaitOrder may accept a new entry, and anything else blocks.
          if( _rapTask.TaskExecutionType == ExecutionType.Cycle )
          {
            if( cycleState == CycleState.RunMenu )
            {
              UpdateTaskState( TaskState.Running );
            }
            else if( cycleState == CycleState.WaitOrder )
            {
              // In WaitOrder, Run needs no entry already set, the right cell mode and a permitted
              // position.
              UpdateTaskState( TaskState.Stopped );
              if( menu.Equals( MenuData.Empty ) )
              {
                if( _rapTask.ConfigApiCommand.NoCellOpMode || _rapTask.CellOperationMode == CellModeType.Service )
                {
                  if( ValidPosition() )
                  {
                    MenuRunRoutine = true;
                  }
                  else
                  {
                    MenuStartInfo = true;
                  }
                }
                else
                {
                  MenuStartInfo = true;
                }
              }
              else
              {
                MenuStartInfo = true;
              }
            }
            else
            {
              // Start info is shown only in production; other cycle statuses block without it.
              if( cycleState == CycleState.RunProduction )
              {
                MenuStartInfo = true;
              }
              UpdateTaskState( TaskState.Blocked );
            }
          }
          else
          {
            MenuStartInfo = true;
            UpdateTaskState( TaskState.Blocked );
          }
        }
        else
        {
          // Any other execution state is treated like Stopped.
          MenuPPtoMain = true;
          MenuStartInfo = true;
          UpdateTaskState( TaskState.Blocked );
        }
      }
      catch ( Exception ex )
      {
        ExceptionHandler.ReThrowException( this, "UpdateServiceView1", ex );
        throw;
      }
    }

    /// <summary>
    /// Service-2 routines run only in a manual mode. Outside one only start info is set and
    /// UpdateTaskState is not called, so TaskStateImageIndex keeps its last value. In manual mode
    /// the decision uses execution state and type but not cycle status, cell mode or the run-menu
    /// entry.
    /// </summary>
    private void UpdateServiceView2()
    {
      MenuStartInfo = false;
      MenuPPtoMain = false;
      MenuRunRoutine = false;
      MenuCancelRoutine = false;
      try
      {
        if( _dravevioCtrl.CtrlOpMode != ControllerOperatingMode.ManualReducedSpeed && 
            _dravevioCtrl.CtrlOpMode != ControllerOperatingMode.ManualFullSpeed )
        {
          MenuStartInfo = true;
        }
        else
        {
          ExecutionState rapidMode = _rapTask.TaskExecutionState;
          if( rapidMode == ExecutionState.Stopped )
          {
            MenuPPtoMain = true;
            MenuStartInfo = true;
            UpdateTaskState( TaskState.Blocked );
          }
          else if( rapidMode == ExecutionState.Ready )
          {
            if( _rapTask.TaskExecutionType == ExecutionType.Forward )
            {
              MenuCancelRoutine = true;
              UpdateTaskState( TaskState.Pause );
            }
            else
            {
              MenuPPtoMain = true;
              // Run needs a selection, motors on and a permitted position.
              if( _lsvMenuData.SelectedItem != null && _dravevioCtrl.CtrlStatus == ControllerState.MotorsOn && ValidPosition() )
              {
                MenuRunRoutine = true;
              }
              else
              {
                MenuStartInfo = true;
              }
              UpdateTaskState( TaskState.Stopped );
            }
          }
          else if( rapidMode == ExecutionState.Running )
          {
            if( _rapTask.TaskExecutionType == ExecutionType.Forward )
            {
              UpdateTaskState( TaskState.Running );
              // Marks the routine as started when it was launched through this panel.
              if( _bRunServiceRoutine )
              {
                RoutineHasStarted = true;
              }
            }
            else
            {
              UpdateTaskState( TaskState.Blocked );
              MenuStartInfo = true;
            }
          }
          else
          {
            MenuPPtoMain = true;
            MenuStartInfo = true;
            UpdateTaskState( TaskState.Blocked );
          }
        }
      }
      catch ( Exception ex )
      {
        ExceptionHandler.ReThrowException( this, "UpdateServiceView2", ex );
        throw;
      }
    }

    /// <summary>
    /// Flags for setup panels. When Ready, cycle status RunMenu is checked before the execution
    /// type and gives Cancel with Pause. There is no separate Stopped branch: Stopped falls to the
    /// final else with PP-to-main and start info.
    /// </summary>
    private void UpdateSetupView()
    {
      MenuStartInfo = false;
      MenuPPtoMain = false;
      MenuRunRoutine = false;
      MenuCancelRoutine = false;
      try
      {
        ExecutionState rapidMode = _rapTask.TaskExecutionState;
        if( rapidMode == ExecutionState.Ready )
        {
          if( _rapTask.CurrentCycleStatus == CycleState.RunMenu )
          {
            MenuCancelRoutine = true;
            UpdateTaskState( TaskState.Pause );
          }
          else if( _rapTask.TaskExecutionType == ExecutionType.Forward )
          {
            MenuCancelRoutine = true;
            UpdateTaskState( TaskState.Blocked );
          }
          else
          {
            // An idle, ready task allows the pointer reset, and Run needs a selection, motors on
            // and a permitted position.
            MenuPPtoMain = true;
            if( _lsvMenuData.SelectedItem != null && _dravevioCtrl.CtrlStatus == ControllerState.MotorsOn && ValidPosition() )
            {
              MenuRunRoutine = true;
            }
            else
            {
              MenuStartInfo = true;
            }
            UpdateTaskState( TaskState.Stopped );
          }
        }
        else if( rapidMode == ExecutionState.Running )
        {
          // A running setup routine is recognized by cycle status RunMenu; any other cycle status
          // blocks, and start info appears only when the execution type is not Cycle.
          if( _rapTask.TaskExecutionType == ExecutionType.Cycle )
          {
            if( _rapTask.CurrentCycleStatus == CycleState.RunMenu )
            {
              UpdateTaskState( TaskState.Running );
            }
            else
            {
              UpdateTaskState( TaskState.Blocked );
            }
          }
          else
          {
            MenuStartInfo = true;
            UpdateTaskState( TaskState.Blocked );
          }
        }
        else
        {
          MenuPPtoMain = true;
          MenuStartInfo = true;
          UpdateTaskState( TaskState.Blocked );
        }
      }
      catch ( Exception ex )
      {
        ExceptionHandler.ReThrowException( this, "UpdateSetupView", ex );
        throw;
      }
    }

    #endregion

    #region public methods

    /// <summary>
    /// Reloads the entries after the task's menu lists change. Clear leaves the master collection
    /// null, and SetupListView recreates and fills it.
    /// </summary>
    public void UpdateMenuData()
    {
      try
      {
        Clear();
        SetupListView();
      }
      catch ( Exception ex )
      {
        ExceptionHandler.ReThrowException( this, "UpdateMenuData", ex );
        throw;
      }
    }

    /// <summary>
    /// Returns why the selected entry cannot start, prefixed with the task name, or empty when
    /// nothing blocks it. Example: with the controller stopped, the task ready and motors off, the
    /// result is the task name, ": " and the motors-not-on text.
    /// </summary>
    public string GetStartInfo()
    {
      string startInfo;
      try
      {
        if( _lsvMenuData.SelectedItem == null )
        {
          startInfo = GRM.GetString( "TXT_SERV_NO_ITEM_SEL" );
        }
        else
        {
          var menu = (MenuData)_lsvMenuData.SelectedItem.Tag;
          startInfo = GetStartInfo( menu );
        }
        // MenuStartInfo is only set here, never cleared; the next UpdateView resets it.
        if( !string.IsNullOrEmpty( startInfo ) )
        {
          startInfo = string.Format( CultureInfo.InvariantCulture, "{0}: {1}", _rapTask.TaskName, startInfo );
          MenuStartInfo = true;
        }
      }
      catch ( Exception ex )
      {
        ExceptionHandler.ReThrowException( this, "GetStartInfo", ex );
        throw;
      }
      return startInfo;
    }

    /// <summary>
    /// Shared checks come before the type-specific ones. With program execution stopped, a stopped
    /// task for non-setup entries, a routine call in progress or motors off block the start, in
    /// that order. While execution runs, only a routine call in progress is checked before
    /// dispatch.
    /// </summary>
    private string GetStartInfo( MenuData menu )
    {
      try
      {
        if( _dravevioCtrl.CtrlRapidExecStatus == ExecutionStatus.Stopped )
        {
          if( _rapTask.TaskExecutionState == ExecutionState.Stopped && menu.MenuType != MenuDataType.Setup )
          {
            return GRM.GetString( "TXT_GRIP_NO_PP_SET" );
          }
          if( _rapTask.TaskExecutionType == ExecutionType.Forward )
          {
            return GRM.GetString( "TXT_SERVICEROUTINE_IS_RUNNING" );
          }
          if( _dravevioCtrl.CtrlStatus != ControllerState.MotorsOn )
          {
            return GRM.GetString( "TXT_GRIP_MOTORS_NOT_ON" );
          }
        }
        else if( _rapTask.TaskExecutionType == ExecutionType.Forward )
        {
          return GRM.GetString( "TXT_SERV_ROUTINE_IS_RUNNING" );
        }
        switch( menu.MenuType )
        {
          case MenuDataType.Service1:
            return GetStartInfoService1();

          case MenuDataType.Service2:
            return GetStartInfoService2();

          case MenuDataType.Setup:
            return GetStartInfoSetup();
          // An unknown entry type gives an empty reason, which counts as no objection.
          default:
            break;
        }
      }
      catch ( Exception ex )
      {
        ExceptionHandler.ReThrowException( this, "GetStartInfo", ex );
        throw;
      }
      return string.Empty;
    }

    /// <summary>
    /// Setup routines need a manual mode and a task that is not running; the position decides the
    /// rest.
    /// </summary>
    private string GetStartInfoSetup()
    {
      try
      {
        if( _dravevioCtrl.CtrlOpMode == ControllerOperatingMode.Auto )
        {
          return GRM.GetString( "TXT_SETUP_ONLY_IN_MANUAL_MODE" );
        }
        if( _rapTask.TaskExecutionState == ExecutionState.Running )
        {
          return GRM.GetString( "TXT_SERV_PROGR_IS_RUNNING" );
        }

        return GetPositionInfo();
      }
      catch ( Exception ex )
      {
        ExceptionHandler.ReThrowException( this, "GetStartInfoSetup", ex );
        throw;
      }
    }

    /// <summary>
    /// Service-1 starts need cell service mode unless the configuration has none, and no entry
    /// already set. GetPositionInfo adds the Auto refusal for entries without RunInAutoMode.
    /// </summary>
    private string GetStartInfoService1()
    {
      try
      {
        if( ( !_rapTask.ConfigApiCommand.NoCellOpMode ) && ( _rapTask.CellOperationMode != CellModeType.Service ) )
        {
          return GRM.GetString( "TXT_SERV_OPMODE_RUNWITHOUT_REQ" );
        }
        if( !RunMenuData.Equals( MenuData.Empty ) )
        {
          return GRM.GetString( "TXT_SERV_ROUTINE_IS_ACTIVATED" );
        }

        return GetPositionInfo();
      }
      catch ( Exception ex )
      {
        ExceptionHandler.ReThrowException( this, "GetStartInfoService1", ex );
        throw;
      }
    }

    /// <summary>
    /// Service-2 routines need a manual mode, and the position is only checked when program
    /// execution is stopped; otherwise the program-running text is returned.
    /// </summary>
    private string GetStartInfoService2()
    {
      try
      {
        if( _dravevioCtrl.CtrlOpMode == ControllerOperatingMode.Auto )
          return GRM.GetString( "TXT_SERV2_ONLY_IN_MANUAL_MODE" );

        if( _dravevioCtrl.CtrlRapidExecStatus == ExecutionStatus.Stopped )
        {
          return GetPositionInfo();
        }
      }
      catch ( Exception ex )
      {
        ExceptionHandler.ReThrowException( this, "GetStartInfoService2", ex );
        throw;
      }
      return GRM.GetString( "TXT_SERV_PROGR_IS_RUNNING" );
    }

    /// <summary>
    /// Starts an entry by type. Service1 goes through the run-menu variable. Service2 sets the
    /// routine name and calls the service shell routine, in manual modes only, so a Service2 entry
    /// in Auto does nothing. Setup sets the setup routine name and moves the pointer to main. Any
    /// failure stops the program and is wrapped with the procedure and task names, and the view is
    /// recomputed in every case.
    /// </summary>
    public void RunServiceRoutine( MenuData menu )
    {
      try
      {
        // Both flags are cleared first so RoutineHasStarted reflects only this launch.
        _bRunServiceRoutine = false;
        RoutineHasStarted = false;

        // An entry without a procedure name is refused before anything is written.
        if( string.IsNullOrEmpty( menu.ProcName.Trim() ) )
        {
          throw new SYMERIAException( string.Format( CultureInfo.InvariantCulture, GRM.GetString("TXT_SERV_NO_ROUTINE_DEF_IN_MENUDATA"), menu.VariablePath ) );
        }

        try
        {
          if( menu.MenuType == MenuDataType.Service1 )
          {
            RunServiceRoutineType1( menu );
          }
          else if( menu.MenuType == MenuDataType.Service2 && _dravevioCtrl.CtrlOpMode != ControllerOperatingMode.Auto )
          {
            _rapTask.ServiceRoutineName( menu.ProcName );
            _bRunServiceRoutine = true;
            this._dravevioCtrl.CallRapidRoutine( _rapTask.TaskName, DRAVEVIO.Robotics.Helper.Declaration.Routines.ServiceRoutineShell );
          }
          else if( menu.MenuType == MenuDataType.Setup )
          {
            // Cycle status is reset before the pointer move, and the launch flag is set so that
            // the next Running event marks the routine as started.
            _rapTask.CurrentCycleStatus = CycleState.Undefined;
            _rapTask.SetupRoutineName( menu.ProcName );
            _rapTask.PPtoMain();
            _bRunServiceRoutine = true;
          }
        }
        catch ( Exception ex )
        {
          // The program is stopped before the wrapped error is thrown, so a half-started routine
          // does not keep running.
          _dravevioCtrl.ProgramStop();
          throw new SYMERIAException( string.Format( CultureInfo.InvariantCulture, GRM.GetString( "TXT_ERR_SERV_ROUTINE" ), menu.ProcName, _rapTask.TaskName ), ex );
        }
        finally
        {
          UpdateView( true );
        }
      }
      catch ( Exception ex )
      {        
        ExceptionHandler.ReThrowException( this, "RunServiceRoutine", ex );
        throw;
      }
    }

    /// <summary>
    /// In Auto the entry is written only when a relevant task is idle; then the operator confirms
    /// the cycle start, or the program starts directly. If the task is running, the operator is
    /// asked instead. In manual modes the entry is always written, and the program starts only when
    /// the task is Ready in an early cycle status.
    /// </summary>
    private void RunServiceRoutineType1( MenuData menu )
    {
      MenuRunRoutine = false;

      if( _dravevioCtrl.CtrlOpMode == ControllerOperatingMode.Auto )
      {
        if( RunMenuTaskStopped( menu ) )
        {
          WriteRunMenuData( menu );

          // Missing dialog settings default to asking for confirmation.
          if( _rapTask.Kernel.DialogSettings == null || _rapTask.Kernel.DialogSettings.ConfDialogProgStart )
          {
            // The dialog is created once. Its Closed handler clears the entry on Cancel, and
            // HideStartDialog closes it once the task runs in Auto.
            if( _frmCycleStartMessageBox == null )
            {
              _frmCycleStartMessageBox = new CycleStartMessageBox();
              _frmCycleStartMessageBox.Closed += _frmCycleStartDialog_Closed;
            }
            _frmCycleStartMessageBox.ShowMe( _viewControl );
          }
          else
          {
            _dravevioCtrl.ProgramStart();
          }
        }
        else
        {
          // When no relevant task is idle and this task is not Running, nothing is written or
          // shown.
          if( _rapTask.TaskExecutionState == ExecutionState.Running )
          {
            // The entry travels as the dialog state, so StartDialog_Closed writes the entry chosen
            // here on Yes, even if the selection changes meanwhile.
            GTPUMessageBox.Show( null, StartDialog_Closed,
                                string.Format( CultureInfo.InvariantCulture, GRM.GetString( "TXT_DLG_SERV_EXECUTE_ROUTINE" ), SelectedMenuData.Description ),
                                GRM.GetString( "TXT_DLG_SERV_EXECUTE_ROUTINE_HEADER" ),
                                MessageBoxIcon.Question, MessageBoxButtons.YesNo, menu );
          }
        }
      }
      else
      {
        WriteRunMenuData( menu );

        // If the task is not Ready, the entry is written but nothing starts.
        if( _rapTask.TaskExecutionState == ExecutionState.Ready )
        {
          // Only Undefined, BeforeInit, AfterInit and WaitOrder start the program; any other cycle
          // status shows a message, and the written entry stays set.
          switch( _rapTask.CurrentCycleStatus )
          {
            case CycleState.Undefined:
            case CycleState.BeforeInit:
            case CycleState.AfterInit:
            case CycleState.WaitOrder:
              _dravevioCtrl.ProgramStart();
              break;
            default:
              
              GTPUMessageBox.Show( null, (MessageBoxEventHandler)null, GRM.GetString( "TXT_DLG_SERV_UNDEF_STATE" ), (object[])null );
              break;
          }
        }
      }
    }

    /// <summary>
    /// Without a task list the result is whether this task is not running. With one, it is true as
    /// soon as any listed task in the kernel is not running. Example: list A and B, with A running
    /// and B stopped, gives true. A null task gives false.
    /// </summary>
    private bool RunMenuTaskStopped( MenuData menu )
    {
      if( _rapTask != null )
      {
        if( menu.TaskListEmpty )
        {
          return ( _rapTask.TaskExecutionState != ExecutionState.Running );
        }

        foreach( RapidTask task in _rapTask.Kernel.RapidTasks )
        {
          if( task != null && menu.InTaskList( task.TaskName ) && task.TaskExecutionState != ExecutionState.Running )
            return true;
        }
      }
      return false;
    }

    /// <summary>
    /// In a MultiMove system an entry with a task list is written by each listed task itself;
    /// otherwise it goes to this task's variable through the RunMenuData setter. Listed names with
    /// no matching kernel task are skipped.
    /// </summary>
    private void WriteRunMenuData( MenuData menu )
    {
      try
      {
        if( _rapTask.Kernel.IsMultiMoveSystem && !menu.TaskListEmpty )
        {
          foreach( RapidTask task in _rapTask.Kernel.RapidTasks )
          {
            if( task != null && menu.InTaskList( task.TaskName ) )
            {
              task.WriteRunMenuData( menu );
            }
          }
        }
        else
        {
          this.RunMenuData = menu;
        }
      }
      catch ( Exception ex )
      {
        ExceptionHandler.ReThrowException( this, "SetRunMenuData", ex );
        throw;
      }
    }

    /// <summary>
    /// In MultiMove systems a new entry is built from the current entry's task-list string, so the
    /// clearing write reaches the same tasks; other systems write MenuData.Empty to this task.
    /// </summary>
    private void ClearRunMenuData()
    {
      try
      {
        if( _rapTask.Kernel.IsMultiMoveSystem )
        {
          var menu = new MenuData( RunMenuData.TaskListAsString );
          WriteRunMenuData( menu );
        }
        else
        {
          this.RunMenuData = MenuData.Empty;
        }
      }
      catch ( Exception ex )
      {
        ExceptionHandler.ReThrowException( this, "ClearRunMenuData", ex );
        throw;
      }
    }

    /// <summary>
    /// Same launch sequence as a Setup entry, but with a fixed routine name instead of one taken
    /// from an entry. The view is recomputed even on failure.
    /// </summary>
    public void RunBlockedSetupRoutine()
    {
      try
      {
        // The launch flag is set before the pointer move so the Running event that follows marks
        // RoutineHasStarted.
        _bRunServiceRoutine = true;
        RoutineHasStarted = false;
        _rapTask.CurrentCycleStatus = CycleState.Undefined;
        _rapTask.SetupRoutineName( "-BLOCK-" );
        _rapTask.PPtoMain();
      }
      catch ( Exception ex )
      {
        // The program is stopped before the error is rethrown.
        _dravevioCtrl.ProgramStop();
        ExceptionHandler.ReThrowException( this, "RunServiceRoutine", ex );
        throw;
      }
      finally
      {
        UpdateView( true );
      }
    }

    /// <summary>
    /// Cancels by panel type. A Service1 panel aborts a running routine call or clears the run-menu
    /// entry. Other panels abort any call in progress and then reset the cycle status and the
    /// program pointer. On failure the task name is logged before the rethrow.
    /// </summary>
    public void CancelServiceRoutine()
    {
      try
      {
        // These flags give an immediate answer, but the closing UpdateView recomputes all of them
        // from controller state.
        MenuCancelRoutine = false;
        MenuPPtoMain = true;
        if( _dravevioCtrl.CtrlStatus == ControllerState.MotorsOn )
        {
          MenuRunRoutine = true;
        }
        if( _theMenuType == MenuDataType.Service1 )
        {
          if( _rapTask.TaskExecutionType == ExecutionType.Forward )
          {
            _dravevioCtrl.CancelRapidRoutine( _rapTask.TaskName );
          }
          else
          {
            ClearRunMenuData();

            // In Auto the cycle status is left unchanged; only manual modes reset it to Undefined.
            if ( _dravevioCtrl.CtrlOpMode != ControllerOperatingMode.Auto )
            {
              _rapTask.CurrentCycleStatus = CycleState.Undefined;
            }
          }
        }
        else
        {
          // The pointer reset that follows also runs when no call was active, so cancel always
          // returns the task to main.
          if( _rapTask.TaskExecutionType == ExecutionType.Forward )
          {
            this._dravevioCtrl.CancelRapidRoutine( _rapTask.TaskName );
          }
          _rapTask.CurrentCycleStatus = CycleState.Undefined;
          _rapTask.PPtoMain();
        }
        _bRunServiceRoutine = false;
        UpdateView( true );
      }
      catch ( Exception ex )
      {
        ErrLog.WriteToLog( ErrorCategory.Controller, "MenuDataPanel.CancelServiceRoutine", string.Format( CultureInfo.InvariantCulture, GRM.GetString( "TXT_TASK" ), _rapTask.TaskName ), ex );
        ExceptionHandler.ReThrowException( this, "CancelServiceRoutine", ex );
        throw;
      }
    }

    /// <summary>
    /// Asks before resetting the program pointer; without an owner nothing is shown and nothing
    /// changes. The reset itself runs in PPtoMain_Dialog_Closed.
    /// </summary>
    public void SetPPtoMain( Control owner )
    {
      if( owner != null )
      {
        GTPUMessageBox.Show( owner, PPtoMain_Dialog_Closed,
                             string.Format( CultureInfo.InvariantCulture, GRM.GetString( "TXT_DLG_RESET_PP" ), _rapTask.TaskName ),
                             GRM.GetString( "TXT_DLG_RESET_PP_TITLE" ),
                             MessageBoxIcon.Question,
                             MessageBoxButtons.YesNo );
      }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
    private void PPtoMain_Dialog_Closed( object sender, MessageBoxEventArgs e )
    {
      // Accepts either Yes or a button whose text equals the task name.
      if( e.DialogResult == DialogResult.Yes || e.ButtonText == _rapTask.TaskName )
      {
        try
        {
          // Moves the pointer, then clears the launch flag and the run-menu entry; a failure is
          // shown to the operator as a warning, not rethrown.
          _bRunServiceRoutine = false;
          _rapTask.PPtoMain();
          ClearRunMenuData();
          UpdateView( true );
        }
        catch ( Exception ex )
        {
          ErrLog.ShowErrorMessage( null, ErrorCategory.Warning,
            string.Format( CultureInfo.InvariantCulture, GRM.GetString( "TXT_ERR_RESET_PP" ), _rapTask.TaskName ), ex );
        }
      }
    }

    /// <summary>
    /// The single place where command flags are recomputed. Setup panels use UpdateSetupView, and
    /// service panels use UpdateServiceView2 only when a Service2 entry is selected, otherwise
    /// UpdateServiceView1, also with no selection. With updateMenu true the host hears of it
    /// through MenuButtonChanged. Evaluator errors are reported, not rethrown.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
    public void UpdateView( bool updateMenu )
    {
      try
      {
        if( _theMenuType == MenuDataType.Setup )
        {
          UpdateSetupView();
        }
        else if( _lsvMenuData.SelectedItem == null )
        {
          UpdateServiceView1();
        }
        else
        {
          var menu = (MenuData)_lsvMenuData.SelectedItem.Tag;
          if( menu.MenuType == MenuDataType.Service2 )
          {
            UpdateServiceView2();
          }
          else
          {
            UpdateServiceView1();
          }
        }
        if( updateMenu && MenuButtonChanged != null )
        {
          MenuButtonChanged( this, null );
        }
      }
      catch ( Exception ex )
      {
        ExceptionHandler.HandleException( this, "UpdateView", ex );
      }
    }

    public void ProgramStart()
    {
      try
      {
        _dravevioCtrl.ProgramStart();
      }
      catch ( Exception ex )
      {
        ExceptionHandler.ReThrowException( this, "ProgramStart", ex );
        throw;
      }
    }

    public void ProgramStop()
    {
      try
      {
        _dravevioCtrl.ProgramStop();
      }
      catch ( Exception ex )
      {
        ExceptionHandler.ReThrowException( this, "ProgramStop", ex );
        throw;
      }
    }

    /// <summary>
    /// With programPointerToMain and a running robot task, the pointer moves only after that task's
    /// next execution-state change, through a one-time handler; otherwise the stop is followed at
    /// once by the move when requested.
    /// </summary>
    public void ProgramStop( bool programPointerToMain )
    {
      try
      {
        if( programPointerToMain && _rapTask != null && _rapTask.RobotTask != null && _rapTask.RobotTask.ExecutionState == ExecutionState.Running )
        {
          // The handler is attached before ProgramStop so the state change caused by the stop
          // cannot be missed.
          _rapTask.RobotTask.ExecutionStateChanged += RobotTaskOnExecutionStateChanged;
          _dravevioCtrl.ProgramStop();
        }
        else
        {          
          _dravevioCtrl.ProgramStop();
          if( programPointerToMain && _rapTask != null )
          {
            _rapTask.PPtoMain();
          }
        }
      }
      catch ( Exception ex )
      {
        ExceptionHandler.ReThrowException( this, "ProgramStop", ex );
        throw;
      }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
    private void RobotTaskOnExecutionStateChanged( object sender, ExecutionStateChangedEventArgs e )
    {
      try
      {
        if( _rapTask != null && _rapTask.RobotTask != null )
        {
          // Unhooks itself first, so the pointer is moved once per stop request, whatever the new
          // state is.
          _rapTask.RobotTask.ExecutionStateChanged -= RobotTaskOnExecutionStateChanged;
          _rapTask.PPtoMain();
        }
      }
      catch ( Exception ex )
      {
        ExceptionHandler.HandleException( this, "RobotTaskOnExecutionStateChanged", ex );
      }
    }

    /// <summary>
    /// Selects the first visible item whose variable name matches, ignoring case. Items hidden by
    /// the category filter cannot match, and no match leaves the selection unchanged.
    /// </summary>
    public void SelectMenuData( MenuData syncMenu )
    {
      try
      {
        for( int i = 0; i < _lsvMenuData.Items.Count; i++ )
        {
          if( ((MenuData)_lsvMenuData.Items[i].Tag).VariablePath.VariableName.Equals( syncMenu.VariablePath.VariableName, StringComparison.OrdinalIgnoreCase ) )
          {
            _lsvMenuData.SelectedIndex = i;
            break;
          }
        }
      }
      catch ( Exception ex )
      {
        ExceptionHandler.ReThrowException( this, "SelectMenuData", ex );
        throw;
      }
    }

    /// <summary>
    /// Clears the selection only when the selected entry carries a task list; entries without one
    /// stay selected.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
    public void DeselectMenuData()
    {
      try
      {
        if( _lsvMenuData.SelectedItem != null && _lsvMenuData.SelectedItem.Tag != null)
        {
          if( !((MenuData)_lsvMenuData.SelectedItem.Tag).TaskListEmpty )
          {
            _lsvMenuData.SelectedIndex = -1;
          }
        }
      }
      catch ( Exception ex )
      {
        ExceptionHandler.HandleException( this, "DeselectMenuData", ex );
      }
    }

    #endregion

    #region event handler methods

    /// <summary>
    /// Called when the user has answered the question whether the routine is to be executed.
    /// On Yes the menu data passed with the dialog is written as run menu data.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
    private void StartDialog_Closed( object sender, MessageBoxEventArgs e )
    {
      try
      {
        if( ( e.DialogResult == DialogResult.Yes ) )
        {
          // The entry comes from the dialog state set in RunServiceRoutineType1.
          this.WriteRunMenuData( ( MenuData )e.State );
        }
      }
      catch ( Exception ex )
      {
        ExceptionHandler.HandleException( this, "StartDialog_Closed", ex );
      }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
    private void _frmCycleStartDialog_Closed( object sender, EventArgs e )
    {
      try
      {
        // Only Cancel clears the entry written before the dialog opened; any other result leaves
        // it set.
        if( _frmCycleStartMessageBox.DialogResult == DialogResult.Cancel )
        {
          ClearRunMenuData();
        }
      }
      catch ( Exception ex )
      {
        ExceptionHandler.HandleException( this, "_frmCycleStartDialog_Closed", ex );
      }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
    private void cbxCategory_SelectedIndexChanged( object sender, EventArgs e )
    {
      try
      {
        // The combo text is trimmed, so the blank first choice becomes an empty filter that shows
        // all items.
        UpdateListView( _cbxCategory.Text.Trim() );
      }
      catch ( Exception ex )
      {
        ExceptionHandler.HandleException( this, "cbxCategory_SelectedIndexChanged", ex );
      }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
    private void lsvMenuData_SelectedIndexChanged( object sender, EventArgs e )
    {
      try
      {
        // Flags are recomputed before listeners hear of the new selection; a deselection updates
        // the flags but raises no SelectedMenuChanged.
        UpdateView( true );
        if( _lsvMenuData.SelectedItem != null && SelectedMenuChanged != null )
        {
          SelectedMenuChanged( this, EventArgs.Empty );
        }
      }
      catch( Exception ex )
      {
        ExceptionHandler.HandleException( this, "lsvMenuData_SelectedIndexChanged", ex );
      }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
    private void _rapTask_RobotPositionChanged( object sender, EventArgs e )
    {
      try
      {
        // Controller and task events may arrive off the UI thread, so each handler re-invokes
        // itself on the control's thread before it touches controls.
        if ( this.InvokeRequired )
        {
          this.Invoke( ( EventHandler )_rapTask_RobotPositionChanged, new object[] { sender, e } );
          return;
        }
        UpdateView( true );
      }
      catch ( Exception ex )
      {
        ExceptionHandler.HandleException( this, "_rapTask_RobotPositionChanged", ex );
      }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
    private void DRAVEVIOCtrlCtrlOpModeChanged( object sender, OperatingModeChangedEventArgs e )
    {
      try
      {
        if ( this.InvokeRequired )
        {
          this.Invoke( ( OperatingModeChangedEventHandler )DRAVEVIOCtrlCtrlOpModeChanged, new object[] { sender, e } );
          return;
        }
        // A mode change drops the selection and then re-evaluates, because which entries are
        // enabled depends on the mode; Refresh regreys the items.
        _lsvMenuData.SelectedIndex = -1;
        UpdateView( true );
        this.Refresh();
      }
      catch ( Exception ex )
      {
        ExceptionHandler.HandleException( this, "DRAVEVIOCtrlCtrlOpModeChanged", ex );
      }
    }

    /// <summary>
    /// Motor state affects Run in all three evaluators, so the flags and item states are both
    /// refreshed.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
    private void DRAVEVIOCtrlCtrlStateChanged( object sender, StateChangedEventArgs e )
    {
      try
      {
        if( this.InvokeRequired )
        {
          this.Invoke( ( StateChangedEventHandler )DRAVEVIOCtrlCtrlStateChanged, new object[] { sender, e } );
          return;
        }
        UpdateView( true );
        this.Refresh();
      }
      catch ( Exception ex )
      {
        ExceptionHandler.HandleException( this, "DRAVEVIOCtrlCtrlStateChanged", ex );
      }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
    private void _rapTask_ExecutionStateChanged( object sender, ExecutionStateChangedEventArgs e )
    {
      try
      {
        if( this.InvokeRequired )
        {
          this.Invoke( ( ExecutionStateChangedEventHandler )_rapTask_ExecutionStateChanged, new object[] { sender, e } );
          return;
        }
        // Once the task runs in Auto, the cycle-start dialog is closed without its cancel handler,
        // so the run-menu entry is kept.
        if( _dravevioCtrl.CtrlOpMode == ControllerOperatingMode.Auto && e.ExecutionState == ExecutionState.Running )
        {
          HideStartDialog();
        }
        // RoutineHasStarted is set only for launches made through this panel, marked by
        // _bRunServiceRoutine.
        if( _bRunServiceRoutine && e.ExecutionState == ExecutionState.Running )
        {
          RoutineHasStarted = true;
        }
        UpdateView( true );
      }
      catch ( Exception ex )
      {
        ExceptionHandler.HandleException( this, "_rapTask_ExecutionStateChanged", ex );
      }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
    private void _rapTask_ProgramPointerChanged( object sender, PPChangedEventArgs e )
    {
      try
      {
        if( this.InvokeRequired )
        {
          this.Invoke( ( PPChangedEventHandler )_rapTask_ProgramPointerChanged, new object[] { sender, e } );
          return;
        }
        UpdateView( true );
      }
      catch ( Exception ex )
      {
        ExceptionHandler.HandleException( this, "_rapTask_ProgramPointerChanged", ex );
      }
    }

    /// <summary>
    /// Hooked only while active; a change of the run-menu variable alters Run and Cancel for
    /// Service1 entries.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
    private void _rpdRunMenuData_ValueChanged( object sender, DataValueChangedEventArgs e )
    {
      try
      {
        if( this.InvokeRequired )
        {
          this.Invoke( ( DataValueChangedEventHandler )_rpdRunMenuData_ValueChanged, new object[] { sender, e } );
          return;
        }
        UpdateView( true );
      }
      catch ( Exception ex )
      {
        ExceptionHandler.HandleException( this, "_rpdRunMenuData_ValueChanged", ex );
      }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
    private void _rapTask_DataChanged( object sender, EventArgs e )
    {
      try
      {
        if( this.InvokeRequired )
        {
          this.Invoke( ( EventHandler )_rapTask_DataChanged, new object[] { sender, e } );
          return;
        }
        UpdateView( true );
      }
      catch ( Exception ex )
      {
        ExceptionHandler.HandleException( this, "_rapTask_DataChanged", ex );
      }
    }

    #region ITpsViewActivation Members

    /// <summary>
    /// Adds the operating-mode, controller-state and run-menu value handlers. Each call adds them
    /// again, so calls must be paired with Deactivate.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
    public void Activate()
    {
      try
      {
        if( _dravevioCtrl != null )
        {
          _dravevioCtrl.CtrlOpModeChanged += DRAVEVIOCtrlCtrlOpModeChanged;
          _dravevioCtrl.CtrlStateChanged += DRAVEVIOCtrlCtrlStateChanged;
        }
        // Only Service1 panels with a bound variable listen for value changes.
        if( _rpdRunMenuData != null )
        {
          _rpdRunMenuData.ValueChanged += _rpdRunMenuData_ValueChanged;
        }
      }
      catch ( Exception ex )
      {
        ExceptionHandler.HandleException( this, "Activate", ex );
      }
    }

    /// <summary>
    /// Removes exactly what Activate added; the task events stay until Dispose.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
    public void Deactivate()
    {
      try
      {
        if( _dravevioCtrl != null )
        {
          _dravevioCtrl.CtrlOpModeChanged -= DRAVEVIOCtrlCtrlOpModeChanged;
          _dravevioCtrl.CtrlStateChanged -= DRAVEVIOCtrlCtrlStateChanged;
        }
        if( _rpdRunMenuData != null )
        {
          _rpdRunMenuData.ValueChanged -= _rpdRunMenuData_ValueChanged;
        }
      }
      catch ( Exception ex )
      {
        ExceptionHandler.HandleException( this, "Deactivate", ex );
      }
    }

    #endregion

    #endregion

  }
}
