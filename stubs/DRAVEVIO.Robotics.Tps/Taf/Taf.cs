/*
 * Stand-in for the pendant framework's view interfaces (DRAVEVIO.Robotics.Tps.Taf): the pendant
 * installs a view through ITpsViewSetup, switches it through ITpsViewActivation and offers
 * ITpsViewLaunchServices to open other views; the host program implements the launch services.
 * Also TafAssembly (DRAVEVIO.Robotics.Taf.Base), which loads an assembly from the program's folder.
 */
using System;
using System.IO;
using System.Reflection;

namespace DRAVEVIO.Robotics.Tps.Taf
{
    /// <summary>
    /// The pendant's own views that a plug-in can open.
    /// </summary>
    public enum FpStandardView
    {
        RapidEditor,
        RapidData,
        BackupRestore,
    }

    /// <summary>
    /// Installing and removing a view.
    /// </summary>
    public interface ITpsViewSetup
    {
        /// <summary>
        /// Called once before the view is shown; sender is the pendant's launch services.
        /// Returns whether the view could be installed.
        /// </summary>
        bool Install(object sender, object data);

        /// <summary>Called once when the view is removed.</summary>
        void Uninstall();
    }

    /// <summary>
    /// Switching a view on and off.
    /// </summary>
    public interface ITpsViewActivation
    {
        /// <summary>Called when the view becomes the active one.</summary>
        void Activate();

        /// <summary>Called when the view stops being the active one.</summary>
        void Deactivate();
    }

    /// <summary>
    /// Opening other views from a view.
    /// </summary>
    public interface ITpsViewLaunchServices
    {
        /// <summary>Opens one of the pendant's own views; cookie identifies the opened view.</summary>
        bool LaunchView(FpStandardView view, object initData, bool forceNew, out object cookie);

        /// <summary>Opens the view class typeName of the assembly file; cookie identifies the opened view.</summary>
        bool LaunchView(string assemblyName, string typeName, object initData, bool forceNew, out object cookie);
    }
}

namespace DRAVEVIO.Robotics.Taf.Base
{
    /// <summary>
    /// Loads assemblies from the program's folder.
    /// </summary>
    public static class TafAssembly
    {
        /// <summary>
        /// Loads the assembly file of this name from the program's folder (or, when it is not
        /// there, from the folder of the caller's assembly).
        /// </summary>
        public static Assembly Load(string fileName)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            if (!File.Exists(path))
            {
                string callerFolder = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
                if (!string.IsNullOrEmpty(callerFolder) && File.Exists(Path.Combine(callerFolder, fileName)))
                {
                    path = Path.Combine(callerFolder, fileName);
                }
            }
            return Assembly.LoadFrom(path);
        }
    }
}
