/*
 * Stand-in for the pendant's launch services, handed to the view at Install. A named view is
 * loaded from its assembly in the program's folder, installed, activated and shown in a window of
 * its own. The pendant's standard views (program editor, data editor, backup) belong to the
 * pendant and are not rebuilt: each opens as an empty window with its name.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Tps.Taf;

namespace PendantHost
{
    internal sealed class LaunchServices : ITpsViewLaunchServices
    {
        /// <summary>
        /// Opens a standard view; the cookie is its window.
        /// </summary>
        public bool LaunchView(FpStandardView view, object initData, bool forceNew, out object cookie)
        {
            cookie = Open(null, view.ToString());
            return true;
        }

        /// <summary>
        /// Opens the view class of the named assembly; the cookie is its window. Returns false
        /// when the assembly or the class cannot be loaded.
        /// </summary>
        public bool LaunchView(string assemblyName, string typeName, object initData, bool forceNew, out object cookie)
        {
            cookie = null;
            Control view;
            try
            {
                Assembly assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assemblyName));
                view = (Control)Activator.CreateInstance(assembly.GetType(typeName, true), true);
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Diagnostics.Trace.WriteLine("LaunchView " + assemblyName + ": " + ex.Message);
                return false;
            }
            Form window = Open(view, typeName);
            (view as ITpsViewSetup)?.Install(this, initData);
            (view as ITpsViewActivation)?.Activate();
            window.FormClosed += delegate
            {
                (view as ITpsViewActivation)?.Deactivate();
                (view as ITpsViewSetup)?.Uninstall();
            };
            cookie = window;
            return true;
        }

        private static Form Open(Control view, string title)
        {
            Form window = new Form { Text = title, ClientSize = new Size(640, 480) };
            if (view != null)
            {
                view.Dock = DockStyle.Fill;
                window.Controls.Add(view);
            }
            window.Show();
            return window;
        }
    }
}
