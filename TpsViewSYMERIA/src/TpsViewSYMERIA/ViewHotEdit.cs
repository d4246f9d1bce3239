/*
 * Shows the HotEdit position groups that fit the robot task's current part data and opens a
 * position-tuning editor for the chosen group or for the task's motion pointer. Wildcards in a
 * group's module, routine and position names are replaced with the active type or program code.
 * The module and routine names become anchored regular expressions, and the position names are
 * substituted literally. A chosen group that resolves to one module and routine is written to an
 * XML selection file, which is copied to the controller before the editor opens. Controller and
 * task events keep the list and the menu buttons current. Activate must be called before
 * Deactivate to pair the event subscriptions.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Controls;

using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Taf.Base;

using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;
using PictureBox = DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox;
using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using ListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;

namespace TpsViewSYMERIA
{
	/// <summary>
	/// Summary description for ViewHotEdit.
	/// </summary>
	internal class ViewHotEdit : TpsForm, ITpsViewActivation
	{
		#region UI Variables

		private System.Windows.Forms.ImageList imlLargeIcons;
		private MenuItem mnuHotEdit;
		private MenuItem mnuRefresh;
		private MenuItem mnuCurrentPos;
		private MenuItem mnuSelectTask;
		private MenuItem mnuBack;
		/// <summary>
		/// One entry per RAPID task, built only when there is more than one task. It stays null
		/// otherwise, and the task menu then has no sub-items.
		/// </summary>
		private MenuItem[] _mnuRobotTask;
        private PictureBox picHotEdit;
        private TpsLabel lblHotEditHeader;
        private ListView lsvHotEdit;
		private TpsLabel lblHint;
		private TpsLabel lblHotEditInfo;

		#endregion UI Variables
		
		private System.ComponentModel.IContainer components = null;

		private DravevioController _dravevioCtrl;
		private RapidTask _rapTask;
		private RapidKernel _rapKernel;
		/// <summary>
		/// Read once in the constructor; when false, both editing buttons stay disabled for the
		/// life of the view.
		/// </summary>
		private readonly bool _bUAS_HotEdit;
    	/// <summary>
    	/// Index of the last activated list item, or -1 for none; used to make a second tap on the
    	/// same item clear the selection.
    	/// </summary>
    	private int _iSelectedItem = -1;

	    /// <summary>
	    /// The editor control currently shown on top of the list, or null. It is replaced on each
	    /// ShowHotEditor call and disposed when it closes or the view is disposed.
	    /// </summary>
	    private TpsCtrlHotEdit _frmHotEdit;
	    /// <summary>
	    /// Local path of the selection file; the controller copy uses only the bare file name.
	    /// </summary>
	    private readonly string _strHotEditFileName;
	    private bool _bMotionPointerisSet;
	    /// <summary>
	    /// Prefix put between "_" and the code when "_&amp;" or "_%" is substituted, read once from
	    /// the part configuration.
	    /// </summary>
	    private string _strTypePrefix;
	    /// <summary>
	    /// Module base name from the part configuration. When empty, a lone "&amp;" or "%" module
	    /// name means every module.
	    /// </summary>
	    private string _strTypeModule;

		/// <summary>
		/// Shared setup for the public constructor. It shows an info message that the public
		/// constructor's finally block hides. UpdateMenuButtons runs here before the motion pointer
		/// is known, so the current-position button starts disabled until Activate refreshes it.
		/// </summary>
		private ViewHotEdit()
		{
			try
			{
				MessageHandling.ShowInfoMsg(GRM.GetString("TXT_INFO_HOTEDIT"));

				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();

				this.InitializeText();
    	
				this.mnuHotEdit.Click += new System.EventHandler(mnuHotEdit_Click);
				this.mnuCurrentPos.Click += new System.EventHandler(mnuCurrentPos_Click);
				this.mnuRefresh.Click += new System.EventHandler(mnuRefresh_Click);
				this.mnuBack.Click += new System.EventHandler(mnuBack_Click);
				_rapKernel = RapidKernel.GetInstance();
				_strTypePrefix = _rapKernel.ConfigPartSettings.TypePrefix;
				_strTypeModule = _rapKernel.ConfigPartSettings.ModuleName;
				_dravevioCtrl = DravevioController.GetInstance();
				_bUAS_HotEdit = UserAuthorization.CheckControllerGrant(Grant.ModifyRapidPosition);

				CreateTaskSelectMenu();
				UpdateMenuButtons();
			}
			catch(Exception ex)
			{
				ExceptionHandler.ReThrowException(this,"ViewHotEdit",ex);
				throw;
			}
		}

		/// <summary>
		/// Binds the view to a task, then fills the list and the task menu. GetMotionPointerInfo
		/// must run before Activate so that the button state computed there sees the real motion
		/// pointer. Activate is called here, so the view is live as soon as it is built.
		/// </summary>
		public ViewHotEdit(RapidTask task) : this()
		{
			try
			{
				_rapTask = task;

				if (_rapTask != null)
				{
					_rapTask.PartdataChanged += new System.EventHandler(_rapTask_PartDataChanged);
					// The resource text is a format string whose single placeholder takes the
					// robot name, replacing the header set in InitializeText.
					lblHotEditHeader.Text = string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_HOTEDIT_VIEW_TITLE"), _rapTask.RobotName);
					lblHotEditInfo.Visible = false;
				}

				GetMotionPointerInfo();
				UpdateListView();
				UpdateTaskSelectMenu();
				_strHotEditFileName = string.Format(CultureInfo.InvariantCulture, @"{0}/SYMERIA_HOTEDIT.sel", _dravevioCtrl.LocalFilePath);
				Activate();
			}
			catch(Exception ex)
			{
				ExceptionHandler.ReThrowException(this,"ViewHotEdit",ex);
				throw;
			}
			finally
			{
				MessageHandling.HideMessages();
			}
		}

	    /// <summary>
	    /// Code that the wildcards stand for: the part type code when it is set (&gt; -1),
	    /// otherwise the program code. For example, TypeCode 5 gives 5, while TypeCode -1 with
	    /// ProgCode 7 gives 7, and both -1 gives -1. Without a task it is -1.
	    /// </summary>
	    private long TypeCode
	    {
		    get
		    {
			    if (_rapTask != null)
			    {
				    return _rapTask.CurrentPartData.TypeCode > -1 ? _rapTask.CurrentPartData.TypeCode : _rapTask.CurrentPartData.ProgCode;
			    }
			    return -1;
		    }
	    }

	    /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void Dispose( bool disposing )
		{
			// Guarded by IsDisposed so a second call does nothing. base.Dispose sits in finally so
			// it runs even if releasing the editor or the task subscription throws.
			if(!IsDisposed)
			{
				try
				{
					// Release managed resources
					if(disposing)
					{
						try
						{
							// Clear image lists.
							if(imlLargeIcons != null)
							{
								imlLargeIcons.Images.Clear();
								imlLargeIcons =null;
							}
					
							if(_frmHotEdit != null)
							{
								// Unsubscribing before Dispose keeps frmHotEdit_Closed from
								// running on a control that is already being torn down.
								_frmHotEdit.Closed -= new EventHandler(frmHotEdit_Closed);
								_frmHotEdit.Dispose();
								_frmHotEdit = null;
							}

							if (_rapTask != null)
							{
								_rapTask.PartdataChanged -= new System.EventHandler(_rapTask_PartDataChanged);
							}
					
							_rapTask = null;
							_dravevioCtrl = null;
							_rapKernel = null;
						}
						catch(Exception ex)
						{
							ExceptionHandler.HandleException(this, "Dispose", ex);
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

		private void CreateTaskSelectMenu()
		{
			try
			{
				// With zero or one task the menu label is blanked and no robot entries are made,
				// so _mnuRobotTask stays null.
				if (_rapKernel.RapidTaskCount <= 1)
				{
					mnuSelectTask.Text = string.Empty;
				}
				else
				{
					_mnuRobotTask = new MenuItem[_rapKernel.RapidTaskCount];
					for (int i = 0; i < _mnuRobotTask.Length; i++)
					{
						_mnuRobotTask[i] = new MenuItem();
						_mnuRobotTask[i].Checked = false;
						_mnuRobotTask[i].DockToRight = false;
						_mnuRobotTask[i].Enabled = true;
						_mnuRobotTask[i].Image = null;
						_mnuRobotTask[i].ImageSelected = null;
						// The Index equals the position in RapidTasks. mnuSelectTask_Click relies
						// on this to pick the task for the tapped entry.
						_mnuRobotTask[i].Index = i;
						_mnuRobotTask[i].Pressed = false;
						_mnuRobotTask[i].Width = 128;
						_mnuRobotTask[i].Text = _rapKernel.RapidTasks[i].RobotName;
						_mnuRobotTask[i].Click += new System.EventHandler(mnuSelectTask_Click);
						mnuSelectTask.MenuItems.Add(_mnuRobotTask[i]);
					}
				}
			}
			catch(Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "CreateTaskSelectMenu", ex);
				throw;
			}
		}

		private void UpdateTaskSelectMenu()
		{
			try
			{
				if (_rapTask != null)
				{
					// Loops over MenuItems.Count rather than the array. With one task that count
					// is 0, so the null _mnuRobotTask is never touched.
					for (int i = 0; i < mnuSelectTask.MenuItems.Count; i++)
					{
						// Only the entry for the robot already shown is disabled, matched by robot
						// name.
						_mnuRobotTask[i].Enabled = _mnuRobotTask[i].Text != _rapTask.RobotName;
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "UpdateTaskSelectMenu", ex);
				throw;
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void UpdateListView()
		{
			lsvHotEdit.SuspendLayout();
			lsvHotEdit.Items.Clear();
			// Images are cleared together with the items because each item's ImageIndex points at
			// the image added just before it.
			imlLargeIcons.Images.Clear();
			try
			{
				if (_rapTask.HotEditList.Count > 0)
				{
                    long typeCode = TypeCode;

                    ListViewItem item;

					foreach (HotEditData data in _rapTask.HotEditList)
					{
                        if (DataIsValid(data, typeCode))
                        {
                            imlLargeIcons.Images.Add(data.Icon);
                            item = new ListViewItem(data.Description);
                            // The icon was just appended, so its index is Count - 1, which keeps
                            // items and icons paired one to one.
                            item.ImageIndex = imlLargeIcons.Images.Count - 1;
                            item.Tag = data;

                            lsvHotEdit.Items.Add(item);
                        }
					}
				}
			}
			catch (Exception ex)
			{
				ErrLog.WriteToLog(ErrorCategory.Controller, "HotEditView.UpdateListView", ex);
			}
			finally
			{
				lsvHotEdit.ResumeLayout();
			}
		}

		/// <summary>
		/// An entry qualifies when its type code equals the current code or is -1, meaning any
		/// type. It is then rejected if it still needs a code that is not set: "&amp;" needs the
		/// type or program code, and "%" needs the program code. For example, with TypeCode 3 and
		/// ProgCode -1, an entry whose routine name contains "%" is rejected.
		/// </summary>
		private bool DataIsValid(HotEditData data, long typeCode)
		{
			try
			{
				if (data.TypeCode == typeCode || data.TypeCode == -1)
				{
					PartData partData = _rapTask.CurrentPartData;

					// "&" falls back to the program code through TypeCode, so it is rejected only
					// when both codes are -1.
					if (partData.TypeCode == -1 && partData.ProgCode == -1)
					{
						if (data.ModuleName.IndexOf('&') >-1 || data.RoutineName.IndexOf('&') >-1 ||data.Positions.IndexOf('&') > -1)
						{
							return false;
						}
					}
					if (partData.ProgCode == -1)
					{
						if (data.ModuleName.IndexOf('%') >-1 || data.RoutineName.IndexOf('%') >-1 ||data.Positions.IndexOf('%') > -1)
						{
							return false;
						}
					}
						
					return true;
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "DataIsValid", ex);
				throw;
			}
			
			// Reached when the entry's type code belongs to a different type.
			return false;
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void UpdateMenuButtons()
		{
			try
			{
				if (_bUAS_HotEdit)
				{
					mnuHotEdit.Enabled = true;
					mnuCurrentPos.Enabled = _dravevioCtrl.CtrlRapidExecStatus == ExecutionStatus.Stopped && _bMotionPointerisSet;
				}
				else
				{
					mnuHotEdit.Enabled = false;
					mnuCurrentPos.Enabled = false;
				}
			}
			catch (Exception ex)
			{
				mnuHotEdit.Enabled = false;
				mnuCurrentPos.Enabled = false;
				ExceptionHandler.HandleException(this, "UpdateMenuButtons", ex);
			}
		}
	
		/// <summary>
		/// With no selection the editor opens unfiltered. Otherwise the chosen group is resolved
		/// against the task's persistent data. No match shows a message and stops. Several modules
		/// give a message and an editor filtered by routine only, without a selection file. Exactly
		/// one match writes the selection file, when the group lists positions, and opens the
		/// editor on it.
		/// </summary>
		private void ExecuteHotEdit()
		{
			try
			{
				if (lsvHotEdit.SelectedItem == null || lsvHotEdit.SelectedItem.Tag == null)
				{
					ShowHotEditor(string.Empty, string.Empty, string.Empty, string.Empty);
				}
				else
				{
					HotEditData data = (HotEditData)lsvHotEdit.SelectedItem.Tag;

					string moduleFilter = EvaluateModuleRegExFilter(data.ModuleName);
					string routineFilter = EvaluateRegExFilter(data.RoutineName);

					// The data filter doesn't work properly with regexp in module names.
					// Therefore, we need to refine the search further down in this method. 
					Collection<RapidVariablePath> paths = _dravevioCtrl.GetAllRapidData(string.IsNullOrEmpty(moduleFilter) ? RapidDataFilter.Task : RapidDataFilter.Module, _rapTask.TaskName, string.Empty, routineFilter, SymbolTypes.RapidProcedure);

					if (paths.Count == 0)
					{
						DRAVEVIO.Robotics.Tps.Windows.Forms.GTPUMessageBox.Show(null, null, string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_DLG_HOTEDIT_NO_SEL_MATCH"), data.Description), null);
						return;
					}
					else
					{
						Collection<RapidVariablePath> possiblePaths = new Collection<RapidVariablePath>();

						if (string.IsNullOrEmpty(moduleFilter))
						{
							foreach (RapidVariablePath foundPath in paths)
							{
								possiblePaths.Add(foundPath);
							}
						}
						else
						{
							// Module names are matched case-insensitively, unlike the routine and
							// position filters.
							Regex regEx = new Regex(moduleFilter, RegexOptions.IgnoreCase);
						
							for (int i = 0; i < paths.Count; i++)
							{
								if (regEx.IsMatch(paths[i].ModuleName))
								{
									possiblePaths.Add(paths[i]);
								}
							}
						}
				
						// More than one module with a matching routine cannot be written as one
						// Module element, so the editor opens filtered only by routine and no
						// selection file is written.
						if (possiblePaths.Count > 1)
						{
							DRAVEVIO.Robotics.Tps.Windows.Forms.GTPUMessageBox.Show(null, null, string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_DLG_HOTEDIT_MORE_ROUTINES_MATCH"), data.Description), null);
							ShowHotEditor(data.Description, string.Empty, routineFilter, string.Empty);
						}
						else
						{
							if (possiblePaths.Count == 0)
							{
								DRAVEVIO.Robotics.Tps.Windows.Forms.GTPUMessageBox.Show(null, null, string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_DLG_HOTEDIT_NO_POSITION_MATCH"), data.Description), null);
								return;
							}
							RapidVariablePath path = possiblePaths[0];
							string[] posNames = data.GetPositionList();

							if (posNames.Length > 0)
							{
								string[] newPosNames = new string[posNames.Length];
								for (int i = 0; i < posNames.Length; i++)
								{
									// Codes are substituted literally, not as a regex, because the
									// selection file needs real target names. For example, "pos_&"
									// with TypeCode 12 and prefix "P" becomes "pos_P12".
									newPosNames[i] = ReplaceTypeCode(posNames[i]);
								}
								CreateLocalSelectionFile(_strHotEditFileName, data.Description, path.TaskName, path.ModuleName, path.RoutineName, newPosNames);
							}

                            // When the group lists no positions, no file is written and none is
                            // passed, so the editor shows every position the routine filter
                            // allows.
                            ShowHotEditor(data.Description, path.ModuleName, routineFilter, posNames.Length > 0 ? _strHotEditFileName : string.Empty);
						}
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "ExecuteHotEdit", ex);
				throw;
			}
		}

		/// <summary>
		/// True when any of the group's position patterns, after code substitution and anchoring,
		/// matches the name. An empty pattern becomes an empty regex and matches every name.
		/// </summary>
		private bool RobtargetInList(string robtargetName, HotEditData data)
		{
			try
			{
				string[] filterNames = data.GetPositionList();

				for (int i = 0; i < filterNames.Length; i++)
				{
					Regex regEx = new Regex(EvaluateRegExFilter(filterNames[i]));
					if (regEx.IsMatch(robtargetName))
					{
						return true;
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "RobtargetInList", ex);
				throw;
			}

			return false;
		}

		/// <summary>
		/// Turns a name pattern into an anchored regex. "_&amp;" and "_%" get the prefix plus the
		/// code, bare "&amp;" and "%" get only the code. The "_" forms are replaced first so the
		/// bare replacement cannot consume them. For example, "pos_&amp;" with TypeCode 12 and
		/// prefix "P" gives "^pos_P12$", and "&amp;" alone gives "^12$". A pattern that already
		/// contains "$" is not given another.
		/// </summary>
		private string EvaluateRegExFilter(string value)
		{
			try
			{
				if (string.IsNullOrEmpty(value) ||string.IsNullOrEmpty(value.Trim()))
				{
					// An empty or blank pattern yields an empty filter. Callers use this to mean
					// no restriction, and as a regex it matches anything.
					return string.Empty;
				}

				StringBuilder filter = new StringBuilder('^' + value);

				if (TypeCode >-1)
				{
					filter.Replace("_&", string.Format(CultureInfo.InvariantCulture, "_{0}{1}", _strTypePrefix, TypeCode.ToString(CultureInfo.InvariantCulture)));
					// I.e. we only have &, no {&}, 
					filter.Replace("&", TypeCode.ToString(CultureInfo.InvariantCulture));
				}

				// ProgCode is read directly, not through TypeCode, so "%" is replaced only when a
				// program code is set. Otherwise it stays in the regex as a literal "%".
				if (_rapTask.CurrentPartData.ProgCode >-1)
				{
					filter.Replace("_%", string.Format(CultureInfo.InvariantCulture, "_{0}{1}", _strTypePrefix, _rapTask.CurrentPartData.ProgCode.ToString(CultureInfo.InvariantCulture)));
					// I.e. we only have %, no {%}.
					filter.Replace("%", _rapTask.CurrentPartData.ProgCode.ToString(CultureInfo.InvariantCulture));
				}

				if (filter.ToString().IndexOf('$') == -1)
				{
					filter.Append('$');
				}
			
				return filter.ToString();
			}
			catch (Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "EvaluateRegExFilter", ex);
				throw;
			}
		}

		/// <summary>
		/// Builds the module filter. An empty result means search every module in the task. A lone
		/// "&amp;" or "%" expands to the configured module base name. For example, module "Mod",
		/// prefix "P" and TypeCode 4 give "^Mod_P4$". Other names have only the bare codes
		/// substituted, without the prefix, then are anchored like EvaluateRegExFilter.
		/// </summary>
		private string EvaluateModuleRegExFilter(string value)
		{
			try
			{
				// If no module name is given we want to search for a routine name in every module.
				// Return string.Empty in that case.
				if (string.IsNullOrEmpty(value))
				{
					return string.Empty;
				}

				// If & or %, return string.Empty if no module type is defined.
				if (string.IsNullOrEmpty(_strTypeModule))
				{
					if (value == "&" || value == "%")
					{
						return string.Empty;
					}
				}
				else // If & or % and module type is defined.
				{
					if (value == "&")
					{
						// TypeCode may be -1 here, which produces a "_P-1"-style name that matches
						// no real module.
						return string.Format(CultureInfo.InvariantCulture, "^{0}_{1}{2}$", _strTypeModule, _strTypePrefix, TypeCode);
					}
					else if (value == "%")
					{
						return string.Format(CultureInfo.InvariantCulture, "^{0}_{1}{2}$", _strTypeModule, _strTypePrefix, _rapTask.CurrentPartData.ProgCode);
					}
				}
				
				// Otherwise replace the codes and verify that any ending dollar sign is in place.
				StringBuilder filter = new StringBuilder('^' + value);

				if (TypeCode >-1)
				{
					// I.e. we only have &, no {&}, 
					filter.Replace("&", TypeCode.ToString(CultureInfo.InvariantCulture));
				}

				if (_rapTask.CurrentPartData.ProgCode >-1)
				{
					// I.e. we only have %, no {%}.
					filter.Replace("%", _rapTask.CurrentPartData.ProgCode.ToString(CultureInfo.InvariantCulture));
				}

				if (filter.ToString().IndexOf('$') == -1)
				{
					filter.Append('$');
				}
			
				return filter.ToString();
			}
			catch (Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "EvaluateModuleRegExFilter", ex);
				throw;
			}
		}

		/// <summary>
		/// Same substitution as EvaluateRegExFilter but without "^" and "$", because the result is
		/// written as a literal target name. Blank input gives an empty string.
		/// </summary>
		private string ReplaceTypeCode(string value)
		{
			try
			{
				if (string.IsNullOrEmpty(value) ||string.IsNullOrEmpty(value.Trim()))
				{
					return string.Empty;
				}

				StringBuilder filter = new StringBuilder(value);

				if (TypeCode >-1)
				{
					filter.Replace("_&", string.Format(CultureInfo.InvariantCulture, "_{0}{1}", _strTypePrefix, TypeCode.ToString(CultureInfo.InvariantCulture)));
					// I.e. we only have &, no {&}, 
					filter.Replace("&", TypeCode.ToString(CultureInfo.InvariantCulture));
				}

				if (_rapTask.CurrentPartData.ProgCode >-1)
				{
					filter.Replace("_%", string.Format(CultureInfo.InvariantCulture, "_{0}{1}", _strTypePrefix, _rapTask.CurrentPartData.ProgCode.ToString(CultureInfo.InvariantCulture)));
					// I.e. we only have %, no {%}.
					filter.Replace("%", _rapTask.CurrentPartData.ProgCode.ToString(CultureInfo.InvariantCulture));
				}
			
				return filter.ToString();
			}
			catch (Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "ReplaceTypeCode", ex);
				throw;
			}
		}		

		/// <summary>
		/// Edits around the task's motion pointer. It looks for the first group whose module,
		/// routine and position patterns all match the pointer's module, routine and position. If
		/// found and the pointer's position is literally one of the group's substituted names, the
		/// whole group goes into the selection file. Otherwise only the pointer's position is
		/// written, described as "MotionPointer". The routine filter is the exact pointer routine.
		/// </summary>
		private void MotionPointerHotEdit()
		{
			try
			{
				string posName;
				RapidVariablePath mpPath = _dravevioCtrl.MotionPointer(_rapTask.TaskName, out posName);

				// An empty path means the pointer is not in an editable position, so a message is
				// shown and nothing opens.
				if (mpPath.Equals(RapidVariablePath.Empty))
				{
					DRAVEVIO.Robotics.Tps.Windows.Forms.GTPUMessageBox.Show(null, null, GRM.GetString("TXT_DLG_HOTEDIT_MP_NOT_VALID"), null);
					return;
				}

				HotEditData item = HotEditData.Empty;
				Regex mpModuleReg, mpRoutineReg;

				foreach (HotEditData data in _rapTask.HotEditList)
				{
					mpModuleReg = new Regex(EvaluateModuleRegExFilter(data.ModuleName));
					mpRoutineReg = new Regex(EvaluateRegExFilter(data.RoutineName));

					// RobtargetInList matches by regex, but mpExist below compares literally. A
					// group can therefore match here and still fall back to the single-position
					// file.
					if (mpModuleReg.IsMatch(mpPath.ModuleName) && mpRoutineReg.IsMatch(mpPath.RoutineName) && RobtargetInList(posName, data))
					{
						item = data;
						break;
					}
				}

				if (item.Equals(HotEditData.Empty))
				{
					CreateLocalSelectionFile(_strHotEditFileName, "MotionPointer", mpPath.TaskName, mpPath.ModuleName, mpPath.RoutineName, new[] {posName});
					// The routine name is anchored on both ends so the editor shows only that
					// exact routine.
					ShowHotEditor(GRM.GetString("TXT_HOTEDIT_MP"), mpPath.ModuleName, string.Format(CultureInfo.InvariantCulture, "^{0}$", mpPath.RoutineName), _strHotEditFileName);
				}
				else
				{
					bool mpExist = false;
					string[] posNames = item.GetPositionList();
					string[] newPosNames = new string[posNames.Length];

					if (posNames.Length > 0)
					{
						for (int i = 0; i < posNames.Length; i++)
						{
							newPosNames[i] = ReplaceTypeCode(posNames[i]);
							if (newPosNames[i] == posName)
							{
								mpExist = true;
							}
						}
					}

					if (mpExist)
					{
						CreateLocalSelectionFile(_strHotEditFileName, item.Description, mpPath.TaskName, mpPath.ModuleName, mpPath.RoutineName, newPosNames);
						ShowHotEditor(item.Description, mpPath.ModuleName, string.Format(CultureInfo.InvariantCulture, "^{0}$", mpPath.RoutineName), _strHotEditFileName);
					}
					else
					{
						CreateLocalSelectionFile(_strHotEditFileName, "MotionPointer", mpPath.TaskName, mpPath.ModuleName, mpPath.RoutineName, new[] {posName});
						ShowHotEditor(GRM.GetString("TXT_HOTEDIT_MP"), mpPath.ModuleName, string.Format(CultureInfo.InvariantCulture, "^{0}$", mpPath.RoutineName), _strHotEditFileName);
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "MotionPointerHotEdit", ex);
				throw;
			}
		}

        /// <summary>
        /// Writes a UTF-16 XML file with Task, Module and Routine elements nested in that order and
        /// one Target element per name. The comment goes into an XML comment. An empty targetNames
        /// gives a Routine with no Target. A write failure shows an error and rethrows, so callers
        /// do not go on to open the editor.
        /// </summary>
        public void CreateLocalSelectionFile(string selectionFilePath, string comment, string taskName, string moduleName, string routineName, string[] targetNames)
        {
            try
            {
                // XmlTextWriter with a path creates the file or overwrites an existing one, so
                // each call replaces the previous selection.
                using (XmlTextWriter writer = new XmlTextWriter(selectionFilePath, Encoding.Unicode))
                {
                    writer.Formatting = Formatting.Indented;
                    writer.WriteStartDocument();
                    writer.WriteComment("HotEdit selection file.");
                    writer.WriteComment("Description:");
                    writer.WriteComment(comment);

					writer.WriteStartElement("Task");
					writer.WriteAttributeString("Name", taskName);

                    writer.WriteStartElement("Module");
					writer.WriteAttributeString("Name", moduleName);
                    writer.WriteStartElement("Routine");
					writer.WriteAttributeString("Name", routineName);

					foreach (string targetName in targetNames)
					{
						writer.WriteStartElement("Target");
						writer.WriteAttributeString("Name", targetName);
						writer.WriteEndElement();
					}

                    // The three end calls close Routine, Module and Task; their count must match
                    // the three start elements above.
                    writer.WriteEndElement();
                    writer.WriteEndElement();
					writer.WriteEndElement();

                    writer.Flush();
                    writer.Close();
                }
            }
            catch (Exception ex)
            {
                ErrLog.ShowErrorMessage(this, ErrorCategory.Controller, "HotEditView.CreateLocalSelectionFile", GRM.GetString("TXT_ERR_HOTEDIT_SEL_FILE_CREATE"), ex);
                ExceptionHandler.ReThrowException(this, "CreateLocalSelectionFile", ex);
                throw;
            }
        }

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void ShowHotEditor(string info, string moduleName, string regEx, string fileName)
		{
			lblHotEditInfo.Visible = true;
			lblHint.Visible = false;

			lblHotEditInfo.Text = !string.IsNullOrEmpty(moduleName) ? string.Format(CultureInfo.InvariantCulture, "{0} [{1}]", info, moduleName) : info;

			if (!string.IsNullOrEmpty(fileName))
			{
				try
				{
					_dravevioCtrl.CopyFileToController("SYMERIA_HOTEDIT.sel", string.Empty, string.Empty);
				}
				catch(Exception ex)
				{
					ErrLog.WriteToLog(ErrorCategory.Controller, "HotEditView.ShowHotEditor", GRM.GetString("TXT_ERR_HOTEDIT_SEL_FILE_COPY"), ex);
				}

				_frmHotEdit = new DRAVEVIO.Robotics.Tps.Controls.TpsCtrlHotEdit(_dravevioCtrl.Ctrl, _rapTask.TaskName, true, regEx, fileName);
                
			}
			else
			{
                _frmHotEdit = new DRAVEVIO.Robotics.Tps.Controls.TpsCtrlHotEdit(_dravevioCtrl.Ctrl, _rapTask.TaskName, true, regEx);
			}

			this.Controls.Add(_frmHotEdit);
			_frmHotEdit.Location = new Point(0, 40);

			// Closed is what restores the hint label and disposes this control. Without it every
			// opened editor would stay in Controls.
			_frmHotEdit.Closed += new EventHandler(frmHotEdit_Closed);

			_frmHotEdit.Show();
			_frmHotEdit.BringToFront();
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void frmHotEdit_Closed(object sender, EventArgs e)
		{
			try
			{
				lblHotEditInfo.Visible = false;
				lblHint.Visible = true;
				_frmHotEdit.SendToBack();
				
				if(_frmHotEdit != null)
				{
					_frmHotEdit.Closed -= new EventHandler(frmHotEdit_Closed);
					_frmHotEdit.Dispose();
					_frmHotEdit = null;
				}
			}
			catch(Exception ex)
			{	
				ExceptionHandler.HandleException(this, "frmHotEdit_Closed", ex);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void GetMotionPointerInfo()
		{
			try
			{
				if (_dravevioCtrl != null)
				{
					_bMotionPointerisSet = !string.IsNullOrEmpty(_dravevioCtrl.MotionPointer(_rapTask.TaskName).Module);
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(this, "GetMotionPointerInfo", ex);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void lsvHotEdit_ItemActivate(object sender, EventArgs e)
		{
			try
			{
				if (lsvHotEdit.SelectedItem != null && lsvHotEdit.SelectedIndex == _iSelectedItem)
				{
					lsvHotEdit.SelectedIndex = -1;
				}
				_iSelectedItem = lsvHotEdit.SelectedIndex;
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(this, "lsvHotEdit_ItemActivate", ex);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void mnuHotEdit_Click(object sender, EventArgs e)
		{
			try
			{
				ExecuteHotEdit();
			}
			catch(Exception ex)
			{
				ErrLog.ShowErrorMessage(this, ErrorCategory.General, "HotEditView.mnuHotEdit_Click", ex);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void mnuCurrentPos_Click(object sender, EventArgs e)
		{
			try
			{
				if (_dravevioCtrl.CtrlRapidExecStatus == ExecutionStatus.Stopped)
				{
					MotionPointerHotEdit();
				}
			}
			catch(Exception ex)
			{
				ErrLog.ShowErrorMessage(this, ErrorCategory.General, "HotEditView.mnuCurrentPos_Click", ex);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void mnuRefresh_Click(object sender, EventArgs e)
		{
			try
			{
				// The button is disabled while reloading and always re-enabled in finally,
				// together with the cursor and the info message.
				Cursor.Current = Cursors.WaitCursor;
				mnuRefresh.Enabled = false;
				MessageHandling.ShowInfoMsg(GRM.GetString("TXT_INFO_HOTEDIT"));

				lsvHotEdit.Items.Clear();
				imlLargeIcons.Images.Clear();

				// The task refreshes its list before UpdateListView rebuilds the items from it.
				_rapTask.UpdateHotEditList();
				UpdateListView();
			}
			catch(Exception ex)
			{
				ErrLog.ShowErrorMessage(this, ErrorCategory.General, "ViewHotEdit.mnuRefresh_Click", GRM.GetString("TXT_ERR_UPDATE_DATA"), ex);
			}
			finally
			{
				mnuRefresh.Enabled = true;
				Cursor.Current = Cursors.Default;
				MessageHandling.HideMessages();
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void mnuSelectTask_Click(object sender, EventArgs e)
		{
			string taskName = string.Empty;
			try
			{
				MenuItem item = sender as MenuItem;

				if (item != null)
				{
					if (_rapTask != null)
					{
						_rapTask.PartdataChanged -= new System.EventHandler(_rapTask_PartDataChanged);
						_rapTask.RobotTask.MotionPointerChanged -= new PPChangedEventHandler(RobotTask_MotionPointerChanged);
					}

					// item.Index was set to the task's position in RapidTasks by
					// CreateTaskSelectMenu.
					int taskIndex = item.Index;
					taskName = item.Text;

					if (_rapTask == null || !_rapTask.Equals(_rapKernel.RapidTasks[taskIndex]))
					{
						_rapTask = _rapKernel.RapidTasks[taskIndex];
						_rapTask.PartdataChanged += new System.EventHandler(_rapTask_PartDataChanged);
						_rapTask.RobotTask.MotionPointerChanged += new PPChangedEventHandler(RobotTask_MotionPointerChanged);
						GetMotionPointerInfo();
						lblHotEditHeader.Text = string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_HOTEDIT_VIEW_TITLE"), _rapTask.RobotName);
						lblHotEditInfo.Visible = false;
						UpdateListView();
						UpdateTaskSelectMenu();
					}
				}
			}
			catch(Exception ex)
			{
				ErrLog.ShowErrorMessage(this, ErrorCategory.General, "HotEditView.mnuSelectTask_Click", string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ERR_TASK_CHANGING"), taskName), ex);
				// After a failed switch _rapTask is null; the Activate, Deactivate and Dispose
				// paths check for null before using it.
				_rapTask = null;
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void mnuBack_Click(object sender, EventArgs e)
		{
			try
			{
				Deactivate();
				CloseMe();
				MessageHandling.ShowMessages();
			}
			catch(Exception ex)
			{
				ExceptionHandler.HandleException(this, "mnuBack_Click", ex);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void _dravevioCtrl_RapidExecStatusChanged(object sender, ExecutionStatusChangedEventArgs e)
		{
			try
			{
				// Controller events may come from another thread; Invoke runs this handler again
				// on the UI thread, and the call on the original thread returns.
				if (this.InvokeRequired)
				{
					this.Invoke(new ExecutionStatusChangedEventHandler(_dravevioCtrl_RapidExecStatusChanged), new[] {sender, e});
					return;
				}

				UpdateMenuButtons();
			}
			catch(Exception ex)
			{
				ExceptionHandler.HandleException(this, "_dravevioCtrl_RapidExecStatusChanged", ex);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void _rapTask_PartDataChanged(object sender, EventArgs e)
		{
			try
			{
				if (this.InvokeRequired)
				{
					this.Invoke(new EventHandler(_rapTask_PartDataChanged), new[] {sender, e});
					return;
				}

				// A new part type or program changes which groups pass DataIsValid, so the list is
				// rebuilt.
				UpdateListView();
				UpdateMenuButtons();
			}
			catch(Exception ex)
			{
				ExceptionHandler.HandleException(this, "_rapTask_PartDataChanged", ex);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void RobotTask_MotionPointerChanged(object sender, PPChangedEventArgs e)
		{
			try
			{
				if (this.InvokeRequired)
				{
					this.Invoke(new PPChangedEventHandler(RobotTask_MotionPointerChanged), new[] {sender, e});
					return;
				}

				// Unlike GetMotionPointerInfo, both module and routine must be non-empty here for
				// the pointer to count as set.
				_bMotionPointerisSet = !string.IsNullOrEmpty(e.ProgramPointer.Module) && !string.IsNullOrEmpty(e.ProgramPointer.Routine);
				UpdateMenuButtons();
			}
			catch(Exception ex)
			{
				ExceptionHandler.HandleException(this, "RobotTask_MotionPointerChanged", ex);
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewHotEdit));
			this.mnuHotEdit = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
			this.mnuCurrentPos = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
			this.mnuSelectTask = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
			this.lsvHotEdit = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListView();
			this.imlLargeIcons = new System.Windows.Forms.ImageList();
			this.lblHotEditInfo = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
			this.lblHotEditHeader = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
			this.lblHint = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
			this.picHotEdit = new DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox();
			this.mnuRefresh = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
			this.mnuBack = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// mnuHotEdit
			// 
			this.mnuHotEdit.Checked = false;
			this.mnuHotEdit.DockToRight = false;
			this.mnuHotEdit.Enabled = true;
			this.mnuHotEdit.Image = null;
			this.mnuHotEdit.ImageSelected = null;
			this.mnuHotEdit.Index = 0;
			this.mnuHotEdit.Pressed = false;
			this.mnuHotEdit.Text = "Hot Edit";
			this.mnuHotEdit.Width = 128;
			// 
			// mnuCurrentPos
			// 
			this.mnuCurrentPos.Checked = false;
			this.mnuCurrentPos.DockToRight = false;
			this.mnuCurrentPos.Enabled = true;
			this.mnuCurrentPos.Image = null;
			this.mnuCurrentPos.ImageSelected = null;
			this.mnuCurrentPos.Index = 1;
			this.mnuCurrentPos.Pressed = false;
			this.mnuCurrentPos.Text = "Aktuelle Position";
			this.mnuCurrentPos.Width = 128;
			// 
			// mnuSelectTask
			// 
			this.mnuSelectTask.Checked = false;
			this.mnuSelectTask.DockToRight = true;
			this.mnuSelectTask.Enabled = true;
			this.mnuSelectTask.Image = null;
			this.mnuSelectTask.ImageSelected = null;
			this.mnuSelectTask.Index = 3;
			this.mnuSelectTask.Pressed = false;
			this.mnuSelectTask.Text = "Task";
			this.mnuSelectTask.Width = 128;
			// 
			// lsvHotEdit
			// 
			this.lsvHotEdit.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lsvHotEdit.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
			this.lsvHotEdit.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
			this.lsvHotEdit.LargeImageList = this.imlLargeIcons;
			this.lsvHotEdit.ListViewItemFont = 12F;
			this.lsvHotEdit.Location = new System.Drawing.Point(3, 71);
			this.lsvHotEdit.ScrollButtonSize = DRAVEVIO.Robotics.Tps.Windows.Forms.ScrollImageSize.Large;
			this.lsvHotEdit.SelectionEnabledOverScrollbuttons = true;
			this.lsvHotEdit.ShowNumberOfItems = true;
			this.lsvHotEdit.ShowSelection = true;
			this.lsvHotEdit.Size = new System.Drawing.Size(634, 270);
			this.lsvHotEdit.Sorting = DRAVEVIO.Robotics.Tps.Windows.Forms.SortOrder.Ascending;
			this.lsvHotEdit.TabIndex = 2;
			this.lsvHotEdit.TopItemIndex = 0;
			this.lsvHotEdit.View = System.Windows.Forms.View.LargeIcon;
			this.lsvHotEdit.ItemActivate += new System.EventHandler(this.lsvHotEdit_ItemActivate);
			// 
			// imlLargeIcons
			// 
			this.imlLargeIcons.ImageSize = new System.Drawing.Size(32, 32);
			// 
			// lblHotEditInfo
			// 
			this.lblHotEditInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lblHotEditInfo.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
			this.lblHotEditInfo.ForeColor = System.Drawing.Color.Blue;
			this.lblHotEditInfo.Location = new System.Drawing.Point(294, 8);
			this.lblHotEditInfo.Multiline = true;
			this.lblHotEditInfo.Size = new System.Drawing.Size(342, 18);
			this.lblHotEditInfo.TabIndex = 3;
			this.lblHotEditInfo.TextAlignment = System.Drawing.ContentAlignment.TopRight;
			this.lblHotEditInfo.Title = "Info";
			this.lblHotEditInfo.Visible = false;
			// 
			// lblHotEditHeader
			// 
			this.lblHotEditHeader.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lblHotEditHeader.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
			this.lblHotEditHeader.Location = new System.Drawing.Point(41, 10);
			this.lblHotEditHeader.Multiline = true;
			this.lblHotEditHeader.Size = new System.Drawing.Size(247, 20);
			this.lblHotEditHeader.TabIndex = 0;
			this.lblHotEditHeader.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
			this.lblHotEditHeader.Title = "HotEdit";
			// 
			// lblHint
			// 
			this.lblHint.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lblHint.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
			this.lblHint.Location = new System.Drawing.Point(3, 47);
			this.lblHint.Multiline = true;
			this.lblHint.Size = new System.Drawing.Size(633, 20);
			this.lblHint.TabIndex = 2;
			this.lblHint.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
			this.lblHint.Title = "Select a position description in the list to open HotEdit";
			// 
			// picHotEdit
			// 
			this.picHotEdit.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.picHotEdit.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
			this.picHotEdit.Image = ((System.Drawing.Image)(resources.GetObject("picHotEdit.Image")));
			this.picHotEdit.Location = new System.Drawing.Point(3, 3);
			this.picHotEdit.Size = new System.Drawing.Size(32, 32);
			this.picHotEdit.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picHotEdit.TabIndex = 1;
			// 
			// mnuRefresh
			// 
			this.mnuRefresh.Checked = false;
			this.mnuRefresh.DockToRight = false;
			this.mnuRefresh.Enabled = true;
			this.mnuRefresh.Image = ((System.Drawing.Image)(resources.GetObject("mnuRefresh.Image")));
			this.mnuRefresh.ImageSelected = null;
			this.mnuRefresh.Index = 2;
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
			// ViewHotEdit
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.lblHint);
			this.Controls.Add(this.lsvHotEdit);
			this.Controls.Add(this.lblHotEditInfo);
			this.Controls.Add(this.picHotEdit);
			this.Controls.Add(this.lblHotEditHeader);
			this.MainMenu.MenuItems.Add(this.mnuHotEdit);
			this.MainMenu.MenuItems.Add(this.mnuCurrentPos);
			this.MainMenu.MenuItems.Add(this.mnuRefresh);
			this.MainMenu.MenuItems.Add(this.mnuSelectTask);
			this.MainMenu.MenuItems.Add(this.mnuBack);
			this.Size = new System.Drawing.Size(640, 390);
			this.Text = "Hot Edit";
			this.TitleBarVisible = false;
			this.Controls.SetChildIndex(this.lblHotEditHeader, 0);
			this.Controls.SetChildIndex(this.picHotEdit, 0);
			this.Controls.SetChildIndex(this.lblHotEditInfo, 0);
			this.Controls.SetChildIndex(this.lsvHotEdit, 0);
			this.Controls.SetChildIndex(this.lblHint, 0);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Replaces the designer's fixed texts with resource strings. The header placeholder set
		/// here is overwritten in the public constructor when a task is given.
		/// </summary>
		private void InitializeText()
		{
			this.mnuHotEdit.Text = GRM.GetString("TXT_MENU_RUN_HOTEDIT");
			this.mnuCurrentPos.Text = GRM.GetString("TXT_MENU_HOTEDIT_CUR_POS");
			this.mnuSelectTask.Text = GRM.GetString("TXT_MENU_TASK");
			this.lblHotEditHeader.Text = string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_HOTEDIT_VIEW_TITLE"), "T_ROB1");
			this.lblHint.Title = GRM.GetString("TXT_HOTEDIT_INFO_SELECTION");
			
		}
		#endregion

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public void Activate()
		{
			try
			{
				if (_dravevioCtrl != null)
				{
					_dravevioCtrl.RapidExecStatusChanged += new System.EventHandler<ExecutionStatusChangedEventArgs>(_dravevioCtrl_RapidExecStatusChanged);
				}

				if (_rapTask != null)
				{
					_rapTask.RobotTask.MotionPointerChanged += new PPChangedEventHandler(RobotTask_MotionPointerChanged);
					UpdateMenuButtons();
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(this, "Activate", ex);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public void Deactivate()
		{
			try
			{
				if (_dravevioCtrl != null)
				{
					_dravevioCtrl.RapidExecStatusChanged -= new System.EventHandler<ExecutionStatusChangedEventArgs>(_dravevioCtrl_RapidExecStatusChanged);
				}

				if (_rapTask != null)
				{
					_rapTask.RobotTask.MotionPointerChanged -= new PPChangedEventHandler(RobotTask_MotionPointerChanged);
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(this, "Deactivate", ex);
			}
		}
	}
}
