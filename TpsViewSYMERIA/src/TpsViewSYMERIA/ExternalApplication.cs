/*
 * Describes one add-on pendant application and decides whether it can be opened; it is built
 * either from a controller configuration instance or from a five-field RAPID record. Both
 * constructors read the menu name, image, library name, namespace and class, and split an optional
 * "Class:MainClass" pair. They then run ValidateParameter, which normalizes the library name, logs
 * each missing setting, checks that the library file exists and leaves the result in IsValid.
 * ShowMe then either loads the library and hosts its form inside the caller's control, or opens a
 * separate or standard view through the launch services stored once by the static LaunchService.
 * When the hosted form or its sub-screen closes, the form is torn down and ApplicationClosed is
 * raised.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Globalization;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.ScreenMaker.Windows.Forms;

//------------------------------------------------
/// <summary>
/// Namespace to contain classes of the external application.
/// </summary>
namespace TpsViewSYMERIA
{
  /// <summary>
  /// Holds at most one hosted form at a time in _frmTpsForm; every path that creates a new form
  /// first disposes the old one, and Dispose releases it.
  /// </summary>
  public class ExternalApplication: IDisposable, ITpsViewActivation
  {
    /// <summary>
    /// An application has to be closed.
    /// </summary>
    public event EventHandler<EventArgs> ApplicationClosed;

    /// <summary>
    /// Shared by all instances and set only through LaunchService; while it is null, external and
    /// standard views are never launched.
    /// </summary>
    private static ITpsViewLaunchServices _iTpsSite                       = null;
    private readonly string _strMenuName                                  = null;
    private string _strImage                                              = null;
    private string _strDllName                                            = null;
    private bool _bEmbedded                                               = false;
    private string _strNameSpace                                          = null;
    private string _strClass                                              = null;
    /// <summary>
    /// Optional part after the colon in the class setting; when present it names the host form, and
    /// _strClass becomes the sub-screen shown inside it.
    /// </summary>
    private readonly string _strMainClass                                 = null;
    /// <summary>
    /// Filled by the out parameter of each LaunchView call.
    /// </summary>
    private object _launchCookie                                          = null;
    /// <summary>
    /// Configuration instance name or caller-supplied label; used in log texts and as AppInfo when
    /// no menu name exists.
    /// </summary>
    private readonly string _strApplication                               = null;
    /// <summary>
    /// Any failing check clears this flag, and ShowMe does nothing while it is false.
    /// </summary>
    private bool _bIsValid                                                = false;
    private DravevioController _dravevioCtrl                                        = null;
    private Image _image                                                  = null;
    private TpsForm _frmTpsForm                                           = null;
    /// <summary>
    /// True only for the RAPID editor, RAPID data and backup/restore keywords, which open pendant
    /// standard views instead of a library.
    /// </summary>
    private bool _bIsRobotWareApp                                         = false;

    //--------------------------------------------
    /// <summary>
    /// An application has to be closed.
    /// </summary>
    /// <param name="e">Argument of type <see cref="EventArgs"/>.</param>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    public void OnApplicationClosed(EventArgs e)
    {
      try
      {
        // Copies the delegate first, so an unsubscribe between the null check and the call cannot
        // leave a null handler; exceptions from subscribers are logged, not passed on.
        EventHandler<EventArgs> handler = this.ApplicationClosed;
        if (handler != null)
        {
          handler(this, e);
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "OnApplicationClosed", ex);
      }
    }

    //--------------------------------------------
    /// <summary>
    /// Sets the reference to View Services.
    /// </summary>
    /// <param name="value">Value for View Services.</param>
    public static void LaunchService(object value)
    {
      try
      {
        // Any object that is not a launch services instance, including null, is ignored, and the
        // earlier value is kept.
        ITpsViewLaunchServices tpsSite = value as ITpsViewLaunchServices;
        if (tpsSite != null)
        {
          _iTpsSite = tpsSite;
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException("ExternalApplication", "LaunchService.set", ex);
        throw;
      }
    }

    //--------------------------------------------
    public bool IsValid 
    {
      get
      {
        return _bIsValid;
      }

      private set 
      {
        _bIsValid = value;
      }
    }

    //--------------------------------------------
    public string MenuName 
    {
      get
      {
        // Never returns null, so callers can use the result directly as text.
        if (!string.IsNullOrEmpty(_strMenuName))
        {
          return _strMenuName;
        }
        return string.Empty;
      }
    }

    //--------------------------------------------
    public string AppInfo 
    {
      get
      {
        try
        {
          // With no menu name the application key is shown; otherwise the library and menu, e.g.
          // "MyApp.gtpu.dll [Tools]".
          if (string.IsNullOrEmpty(_strMenuName))
          {
            return _strApplication;
          }
          return string.Format(CultureInfo.InvariantCulture, "{0} [{1}]", _strDllName, _strMenuName);
        }
        catch (Exception ex)
        {
          ExceptionHandler.ReThrowException(this, "AppInfo.get", ex);
          throw;
        }
      }
    }

    //--------------------------------------------
    public Image Image
    {
      get
      {
        try
        {
          // Loaded once and cached; a named image that cannot be found falls back to one of two
          // built-in menu images, chosen by the embedded flag.
          if (_image == null)
          {
            if (!string.IsNullOrEmpty(_strImage))
            {
              _image = GRM.GetImage(_strImage);
            }

            if (_image == null)
            {
              _image = _bEmbedded ? Properties.Resources.mnuExtApp1 : Properties.Resources.mnuExtApp2;
            }
          }
        }
        catch (Exception ex)
        {
          ExceptionHandler.ReThrowException(this, "Image.get", ex);
          throw;
        }
        return _image;
      }
    }

    //--------------------------------------------
    public bool Embedded
    {
      get
      {
        return _bEmbedded;
      }
    }

    //--------------------------------------------
    public ExternalApplication(string app, DRAVEVIO.Robotics.Controllers.RapidDomain.UserDefined value)
    {
      try
      {
        _dravevioCtrl = DravevioController.GetInstance();

        _strApplication = app;
        _bIsValid = false;
        // Record-based entries are always treated as embedded and never as standard views, so a
        // non-empty library name keeps or gets a plain .dll ending.
        _bEmbedded = true;
        _bIsRobotWareApp = false;

        // Components are read by position: 0 menu name, 1 image, 2 library, 3 namespace, 4 class;
        // surrounding double quotes are stripped from each text.
        _strMenuName  = value.Components[0].ToString().Trim(new char[] { '"' });
        _strImage     = value.Components[1].ToString().Trim(new char[] { '"' });
        _strDllName   = value.Components[2].ToString().Trim(new char[] { '"' });
        _strNameSpace = value.Components[3].ToString().Trim(new char[] { '"' });
        string s      = value.Components[4].ToString().Trim(new char[] { '"' });
        // Splits at the first colon, e.g. "SubScreen : MainScreen" gives _strClass "SubScreen" and
        // _strMainClass "MainScreen"; without a colon the whole text is the class and the main
        // class is empty.
        int index = s.IndexOf(':');
        if (index > -1)
        {
          _strClass = s.Substring(0, index).Trim();
          _strMainClass = s.Substring(index+1).Trim();
        }
        else
        {
          _strClass = s.Trim();
          _strMainClass = string.Empty;
        }

        // An entirely blank record yields an invalid entry without logging anything; validation
        // runs only if at least one of these is set.
        if (string.IsNullOrEmpty(_strMenuName) &&
            string.IsNullOrEmpty(_strDllName) &&
            string.IsNullOrEmpty(_strNameSpace) &&
            string.IsNullOrEmpty(_strClass))
        {
          _bIsValid = false;
          return;
        }

        // The menu name is not required for record entries.
        ValidateParameter(false);
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "ExternalApplication", ex);
        throw;
      }
    }

    //--------------------------------------------
    public ExternalApplication(string app)
    {
      try
      {
        _strApplication = app;
        _bIsValid = false;
        _dravevioCtrl = DravevioController.GetInstance();
        // Without a menu name the constructor stops here and the entry stays invalid, with nothing
        // else read or logged.
        _strMenuName = _dravevioCtrl.ReadParameter("PROC", "MT_APPLICATIONS", app, "MenuName").Trim();

        if (string.IsNullOrEmpty(_strMenuName))
        {
          return;
        }

        _strImage = _dravevioCtrl.ReadParameter("PROC", "MT_APPLICATIONS", app, "Image").Trim();
        _strDllName = _dravevioCtrl.ReadParameter("PROC", "MT_APPLICATIONS", app, "Dllname").Trim();
        try
        {
          // Text that is not a boolean value makes the entry non-embedded.
          _bEmbedded = Convert.ToBoolean(_dravevioCtrl.ReadParameter("PROC", "MT_APPLICATIONS", app, "Embedded"), CultureInfo.InvariantCulture);
        }
        catch (FormatException)
        {
          _bEmbedded = false;
        }
        _strNameSpace = _dravevioCtrl.ReadParameter("PROC", "MT_APPLICATIONS", app, "Namespace").Trim();
        // Same colon split as in the record constructor.
        string s = _dravevioCtrl.ReadParameter("PROC", "MT_APPLICATIONS", app, "Class").Trim();
        int index = s.IndexOf(':');
        if (index > -1)
        {
          _strClass = s.Substring(0, index).Trim();
          _strMainClass = s.Substring(index + 1).Trim();
        }
        else
        {
          _strClass = s.Trim();
          _strMainClass = string.Empty;
        }

        // Must run before validation: it may replace the library, namespace, class, image and
        // embedded flag, and its result decides which checks ValidateParameter performs.
        _bIsRobotWareApp = IsRobotWareApplication();
        ValidateParameter(true);
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "ExternalApplication", ex);
        throw;
      }
    }

    //--------------------------------------------
    public void ValidateMenuName(bool logError)
    {
      try
      {
        // Can only clear the valid flag, never set it; logging is optional so callers can recheck
        // quietly.
        if (string.IsNullOrEmpty(_strMenuName))
        {
          if (logError)
          {
            ErrLog.WriteToLog(ErrorCategory.Error, "ExternalApplication.ValidateMenuName", 
              string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_EXTAPP_MENUNAME_MISSED"), _strApplication));
          }
          _bIsValid = false;
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "ValidateMenuName", ex);
        throw;
      }
    }

    //--------------------------------------------
    private void ValidateParameter(bool checkMenuName)
    {
      try
      {
        // Starts valid and lets each failing check clear the flag, so all missing settings are
        // logged in one pass rather than stopping at the first; only a missing menu name returns
        // early.
        _bIsValid = true;

        if (checkMenuName)
        {
          if (string.IsNullOrEmpty(_strMenuName))
          {
            _bIsValid = false;
            return;
          }
        }

        if (string.IsNullOrEmpty(_strDllName))
        {
          // A missing name becomes empty text rather than null for the string checks that follow.
          _strDllName = string.Empty;
          ErrLog.WriteToLog(ErrorCategory.Error, "ExternalApplication.ValidateParameter",
            string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_EXTAPP_DLLNAME_MISSED"), _strApplication));
          _bIsValid = false;
        }

        // Standard-view entries skip the rest, since they open no library; only a missing library
        // name can make them invalid.
        if (!_bIsRobotWareApp)
        {
          // Adds or replaces an extension, e.g. "MyApp" becomes "MyApp.dll".
          if (_strDllName != null && !_strDllName.EndsWith(".DLL", StringComparison.OrdinalIgnoreCase))
          {
            _strDllName = Path.ChangeExtension(_strDllName, ".dll");
          }

          // Namespaces under DRAVEVIO.Robotics.Tps keep the plain .dll name. Otherwise a separately
          // launched view needs the .gtpu.dll form, e.g. "MyApp.dll" becomes "MyApp.gtpu.dll". An
          // embedded one has that ending removed: "MyApp.gtpu.dll" gives the file name
          // "MyApp.gtpu", which then becomes "MyApp.dll".
          if (string.IsNullOrEmpty(_strNameSpace) ||
              !_strNameSpace.StartsWith("DRAVEVIO.ROBOTICS.TPS", StringComparison.OrdinalIgnoreCase))
          {
            if (_strDllName != null && !_bEmbedded && !_strDllName.EndsWith(".GTPU.DLL", StringComparison.OrdinalIgnoreCase))
            {
              _strDllName = Path.ChangeExtension(_strDllName, ".gtpu.dll");
            }
            if (_strDllName != null && _bEmbedded && _strDllName.EndsWith(".GTPU.DLL", StringComparison.OrdinalIgnoreCase))
            {
              _strDllName = Path.ChangeExtension(Path.GetFileNameWithoutExtension(_strDllName), ".dll");
            }
          }

          if (string.IsNullOrEmpty(_strClass))
          {
            ErrLog.WriteToLog(ErrorCategory.Error, "ExternalApplication.ValidateParameter", 
              string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_EXTAPP_CLASSNAME_MISSED"), _strApplication));
            _bIsValid = false;
          }

          // Only embedded forms need a namespace here; a launched view without one gets a default
          // namespace in LaunchExternalApp.
          if (_bEmbedded && string.IsNullOrEmpty(_strNameSpace))
          {
            ErrLog.WriteToLog(ErrorCategory.Error, "ExternalApplication.ValidateParameter", 
              string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_EXTAPP_NAMESPACE_MISSED"), _strApplication));
            _bIsValid = false;
          }

          // Runs after the name rewriting, so the file check uses the final library name.
          CheckDllExists();
        }

      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "ValidateParameter", ex);
        throw;
      }
    }

    //--------------------------------------------
    private bool IsRobotWareApplication()
    {
      // Matches the library setting case-insensitively against fixed keywords. PRODUCTION is
      // rewritten to a concrete launched view and returns false, so it follows the normal path:
      // its namespace starts with DRAVEVIO.Robotics.Tps, so the library keeps its .dll name and no file
      // check is done. The other three return true, keep the keyword as the library name for
      // LaunchExternalApp, and get a default image only when none is configured.
      switch(_strDllName.ToUpper(CultureInfo.InvariantCulture))
      {
        case "PRODUCTION":
          _strDllName = "TpsViewProductionWnd.dll";
          _strNameSpace = "DRAVEVIO.Robotics.Tps.Production";
          _strClass = "TpsViewProductionWnd";
          if (string.IsNullOrEmpty(_strImage))
          {
            _strImage = "tpu-Production32.gif";
          }
          _bEmbedded = false;
          return false;
        case "RAPIDEDITOR":
          if (string.IsNullOrEmpty(_strImage))
          {
            _strImage = "tpu-rapidEditor32.gif";
          }
          _bEmbedded = false;
          return true;
        case "RAPIDDATA":
          if (string.IsNullOrEmpty(_strImage))
          {
            _strImage = "tpu-rapidData32.gif";
          }
          _bEmbedded = false;
          return true;
        case "BACKUPRESTORE":
          if (string.IsNullOrEmpty(_strImage))
          {
            _strImage = "backup32x32.gif";
          }
          _bEmbedded = false;
          return true;
      }
      return false;
    }

    //--------------------------------------------
    private bool CheckDllExists()
    {
      try
      {
        // Libraries in DRAVEVIO.Robotics.Tps namespaces are taken as present without a file check.
        if (!string.IsNullOrEmpty(_strNameSpace) &&
            _strNameSpace.StartsWith("DRAVEVIO.ROBOTICS.TPS", StringComparison.OrdinalIgnoreCase))
        {
          return true;
        }

        // On the pendant device the library must be in the \windows folder, e.g.
        // "\windows\MyApp.dll"; elsewhere it may be in the controller's Home or System path.
        if (Environment.OSVersion.Platform == PlatformID.WinCE)
        {
          if (!File.Exists(string.Format(CultureInfo.InvariantCulture, "\\windows\\{0}", _strDllName)))
          {
            _bIsValid = false;
            ErrLog.WriteToLog(ErrorCategory.Error, "ExternalApplication.CheckDllExists",
              string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_EXTAPP_DLL_NOT_FOUND"), _strDllName, _strApplication));
            return false;
          }
        }
        else
        {
          string pcPath = string.Format(CultureInfo.InvariantCulture, "{0}/{1}",
            _dravevioCtrl.GetEnvironmentPath(EnvironmentPath.Home), _strDllName);
          string pcPath1 = string.Format(CultureInfo.InvariantCulture, "{0}/{1}",
            _dravevioCtrl.GetEnvironmentPath(EnvironmentPath.System), _strDllName);
          // Fails only if neither location has the file; a failure clears the valid flag and logs
          // both the application and the library name.
          if (!File.Exists(pcPath) && !File.Exists(pcPath1))
          {
            _bIsValid = false;
            ErrLog.WriteToLog(ErrorCategory.Error, "ExternalApplication.CheckDllExists",
              string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_EXTAPP_VC_DLL_NOT_FOUND"), _strApplication, _strDllName));
            return false;
          }
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "CheckDllExists", ex);
        throw;
      }
      return true;
    }

    //--------------------------------------------
    public void ShowMe(Control owner)
    {
      try
      {
        // A null owner or an invalid entry does nothing; only embedded entries that are not
        // standard views are hosted in the owner, and everything else is launched as its own view.
        if (owner != null)
        {
          if (!_bIsValid)
          {
            return;
          }
          else if (_bEmbedded && !_bIsRobotWareApp)
          {
            ShowEmbeddedApp(owner);
          }
          else
          {
            LaunchExternalApp();
          }
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "ShowMe", ex);
        throw;
      }
    }

    //--------------------------------------------
    private void LaunchExternalApp()
    {
      bool b = false;
      try
      {
        // Requires LaunchService to have been called first; without launch services the call
        // returns silently.
        if (_iTpsSite == null)
        {
          return;
        }

        if (_bIsRobotWareApp)
        {
          // Uses the keyword kept by IsRobotWareApplication to choose the standard view.
          switch(_strDllName.ToUpper(CultureInfo.InvariantCulture))
          {
            case "RAPIDEDITOR":
              b = _iTpsSite.LaunchView(FpStandardView.RapidEditor, null, false, out _launchCookie);
              break;

            case "RAPIDDATA":
              b = _iTpsSite.LaunchView(FpStandardView.RapidData, null, false, out _launchCookie);
              break;

            case "BACKUPRESTORE":
              b = _iTpsSite.LaunchView(FpStandardView.BackupRestore, null, false, out _launchCookie);
              break;
          }
        }
        else
        {
          if (string.IsNullOrEmpty(_strNameSpace))
          {
            // E.g. class "MyView" without a namespace is launched as
            // "DRAVEVIO.Robotics.SDK.Views.MyView".
            _strNameSpace = "DRAVEVIO.Robotics.SDK.Views";
          }
          b = _iTpsSite.LaunchView(_strDllName, string.Format(CultureInfo.InvariantCulture, "{0}.{1}", _strNameSpace, _strClass), null, false, out _launchCookie);
        }

        // A refused launch makes the entry invalid, so later ShowMe calls do nothing.
        if (!b)
        {
          _bIsValid = false;
          throw new GeneralException(string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_EXTAPP_LAUNCH_NOK"), _strApplication),
                       "LaunchExternalApp", "ExternalApplication", "");
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "LaunchExternalApp", ex);
        throw;
      }
    }

    //--------------------------------------------
    [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId="System.Reflection.Assembly.LoadFrom")]
    private void ShowEmbeddedApp(Control owner)
    {
      try
      {
        // Tears down a previously hosted form first, so only one form is ever held.
        if (_frmTpsForm != null)
        {
          DisposeForm();
        }

        Assembly asm;
        if (Environment.OSVersion.Platform == PlatformID.WinCE)
        {
          asm = Assembly.LoadFrom(string.Format(CultureInfo.InvariantCulture,
            "\\windows\\{0}", _strDllName));
        }
        else
        {
          string pcPath1 = string.Format(CultureInfo.InvariantCulture, "{0}/{1}",
            _dravevioCtrl.GetEnvironmentPath(EnvironmentPath.Home), _strDllName);
          string pcPath2 = string.Format(CultureInfo.InvariantCulture, "{0}/{1}",
            _dravevioCtrl.GetEnvironmentPath(EnvironmentPath.System), _strDllName);
          // Checks the Home path first, then System, in the same order as CheckDllExists.
          if (_dravevioCtrl.RemoteFileExists(pcPath1))
          {
            asm = Assembly.LoadFrom(pcPath1);
          }
          else if (_dravevioCtrl.RemoteFileExists(pcPath2))
          {
            asm = Assembly.LoadFrom(pcPath2);
          }
          else
          {
            _bIsValid = false;
            throw new DllNotFoundException(string.Format(CultureInfo.InvariantCulture,
              GRM.GetString("TXT_EXTAPP_VC_DLL_NOT_FOUND"), _strDllName, _strApplication));
          }
        }

        if (asm == null)
        {
          throw new GeneralException(string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_EXTAPP_CREATE_FORM_NOK"), _strApplication),
              "ShowEmbeddedApp", "ExternalApplication", "");
        }

        // With a main class, the host form is Namespace.MainClass and the configured class is
        // shown inside it as a sub-screen; otherwise Namespace.Class is the form itself.
        // CreateInstance gives null for an unknown type name, which is turned into an error, and a
        // type that is not a TpsForm fails the cast.
        if (!string.IsNullOrEmpty(_strMainClass))
        {
          _frmTpsForm = (TpsForm)asm.CreateInstance(string.Format(CultureInfo.InvariantCulture,
             "{0}.{1}", _strNameSpace, _strMainClass));
          if (_frmTpsForm != null)
          {
            ShowEmbeddedForm(owner);
            ShowScreenMakerSubScreen();
          }
          else
          {
            throw new GeneralException(string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_EXTAPP_CREATE_MAINFORM_NOK"), _strMainClass, _strApplication),
              "ShowEmbeddedApp", "ExternalApplication", "");
          }
        }
        else
        {
          _frmTpsForm = (TpsForm)asm.CreateInstance(string.Format(CultureInfo.InvariantCulture,
            "{0}.{1}", _strNameSpace, _strClass));
          if (_frmTpsForm != null)
          {
            ShowEmbeddedForm(owner);
          }
          else
          {
            throw new GeneralException(string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_EXTAPP_CREATE_FORM_NOK"), _strClass, _strApplication),
              "ShowEmbeddedApp", "ExternalApplication", "");
          }
        }
      }
      catch (Exception ex)
      {
        // Releases any partly created form, so a failed start leaves nothing hosted.
        DisposeForm();
        ExceptionHandler.ReThrowException(this, "ShowEmbeddedApp", ex);
        throw;
      }
    }

    //--------------------------------------------
    private void ShowEmbeddedForm(Control owner)
    {
      try
      {
        // Installs with this object as parent and the shared launch services, then activates;
        // DisposeForm undoes these steps in reverse order.
        if (_frmTpsForm is ITpsViewSetup)
        {
          (_frmTpsForm as ITpsViewSetup).Install(this, _iTpsSite);
        }

        if (_frmTpsForm is ITpsViewActivation)
        {
          (_frmTpsForm as ITpsViewActivation).Activate();
        }

        // The close handler is attached before the form is shown, so every close tears the form
        // down and raises ApplicationClosed.
        _frmTpsForm.Closed += new EventHandler(FrmTpsFormClosed);
        _frmTpsForm.ShowMe(owner);
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "ShowEmbeddedForm", ex);
        throw;
      }
    }

    //--------------------------------------------
    private void ShowScreenMakerSubScreen()
    {
      try
      {
        // Works only with ScreenMaker host forms; a host of another type fails this cast and the
        // error is rethrown.
        ScreenForm frm = (ScreenForm)_frmTpsForm;
        if (frm != null)
        {
          // Show sub screen.
          Type frmT = frm.GetType();
          // Calls the host's non-public ShowScreen(Type) through reflection, passing the
          // sub-screen type looked up in the host's own assembly.
          MethodInfo methodInfo = frmT.GetMethod("ShowScreen",
               BindingFlags.NonPublic | BindingFlags.Instance, null,
                        new Type[] { typeof(Type) }, null);

          Type type = frm.GetType();
          Assembly asm = type.Assembly;
          Type typeScreen = asm.GetType(string.Format(CultureInfo.InvariantCulture,
              "{0}.{1}", _strNameSpace, _strClass));
          methodInfo.Invoke(frm, new object[]{typeScreen});

          // Install TpsViewClosedHandler
          PropertyInfo propertyInfo = type.GetProperty("ScreenServices",
              BindingFlags.Instance | BindingFlags.NonPublic);
          // Reaches the non-public screen services and their _persScreens dictionary, keyed by
          // screen type, to find the sub-screen instance just shown.
          object screenServices = propertyInfo.GetValue(frm, null);
          FieldInfo fieldInfo = screenServices.GetType().GetField("_persScreens",
              BindingFlags.Instance | BindingFlags.NonPublic);
          // If the field is absent, the sub-screen is still shown but its closing is not observed.
          if (fieldInfo != null)
          {
            Dictionary<Type, ScreenForm> dict = (Dictionary<Type, ScreenForm>)fieldInfo.GetValue(screenServices);
            if (dict.ContainsKey(typeScreen))
            {
              TpsForm frmSub = dict[typeScreen] as TpsForm;
              // Closing the sub-screen now also closes the whole application through
              // FrmTpsFormClosed.
              frmSub.Closed += new EventHandler(FrmTpsFormClosed);
            }
          }
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.ReThrowException(this, "ShowScreenMakerSubScreen", ex);
        throw;
      }
    }

    //--------------------------------------------
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void DisposeForm()
    {
      try
      {
        if (_frmTpsForm != null)
        {
          // Detaches the close handler first, then undoes Activate and Install in reverse order
          // before disposing.
          _frmTpsForm.Closed -= FrmTpsFormClosed;
          if (_frmTpsForm is ITpsViewActivation)
          {
            (_frmTpsForm as ITpsViewActivation).Deactivate();
          }
          if (_frmTpsForm is ITpsViewSetup)
          {
            (_frmTpsForm as ITpsViewSetup).Uninstall();
          }
          _frmTpsForm.Dispose();
          _frmTpsForm = null;
        }
      }
      catch (ObjectDisposedException)
      {
        // The field is cleared on every failure path as well, so a broken form is never reused;
        // errors are logged, not rethrown.
        _frmTpsForm = null;
      }
      catch (Exception ex)
      {
        _frmTpsForm = null;
        ExceptionHandler.HandleException(this, "DisposeForm._frmTpsForm", ex);
      }
    }

    //--------------------------------------------
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void FrmTpsFormClosed(object sender, EventArgs e)
    {
      try
      {
        // Close all sub views also.
        TpsForm frm = (TpsForm)sender;
        // A closing sub-screen is disposed here; the host form itself is disposed by DisposeForm
        // below.
        if (frm != null)
        {
          if (!object.ReferenceEquals(frm, _frmTpsForm))
          {
            frm.Closed -= FrmTpsFormClosed;
            frm.Dispose();
          }
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "FrmTpsFormClosed", ex);
      }

      // A separate try block, so teardown and the ApplicationClosed event still happen when
      // disposing a sub-screen fails.
      try
      {
        DisposeForm();
        OnApplicationClosed(e);
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "FrmTpsFormClosed", ex);
      }
    }

    //--------------------------------------------
    /// <summary>
    /// Performs the release and clean up of the object
    /// </summary>
    public void Dispose()
    {
      // No finalizer is declared, so all cleanup happens here with disposing set to true.
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }

    //--------------------------------------------
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    protected virtual void Dispose(bool disposing)
    {
      // Only managed cleanup exists; a call with false does nothing.
      if (disposing)
      {
        try
        {
          DisposeForm();
          _image    = null;
          _dravevioCtrl  = null;
        }
        catch (Exception ex)
        {
          ExceptionHandler.HandleException(this, "Dispose", ex);
        }
      }
    }

    //--------------------------------------------
    #region ITpsViewActivation Implementierung
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    public void Activate()
    {
      try
      {
        // Forwards pendant activation to the hosted form, if any; errors are logged rather than
        // passed on.
        if (_frmTpsForm != null && _frmTpsForm is ITpsViewActivation)
        {
          (_frmTpsForm as ITpsViewActivation).Activate();
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "Activate", ex);
      }
    }

    //--------------------------------------------
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    public void Deactivate()
    {
      try
      {
        // Forwards deactivation the same way; with no hosted form nothing happens.
        if (_frmTpsForm != null && _frmTpsForm is ITpsViewActivation)
        {
          (_frmTpsForm as ITpsViewActivation).Deactivate();
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(this, "Deactivate", ex);
      }
    }
    #endregion
  }
}
