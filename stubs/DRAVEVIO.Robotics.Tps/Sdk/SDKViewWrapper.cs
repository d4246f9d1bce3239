/*
 * Stand-in for the pendant framework's SDK view wrapper (DRAVEVIO.Robotics.Tps.SDK.Base): it loads
 * the named assembly from the program's folder, creates the named (possibly internal) view class,
 * shows that view inside itself and passes Install, Uninstall, Activate and Deactivate on to the
 * view's ITpsViewSetup and ITpsViewActivation, and InitNewContext to the view's method of that name.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.SDK.Base
{
    /// <summary>
    /// Hosts a view class from another assembly.
    /// </summary>
    public class SDKViewWrapper : UserControl, ITpsViewSetup, ITpsViewActivation
    {
        private readonly Control _view;

        /// <summary>
        /// Loads the assembly file from the program's folder and creates the view class typeName.
        /// </summary>
        public SDKViewWrapper(string assemblyFile, string typeName)
        {
            Assembly assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assemblyFile));
            _view = (Control)Activator.CreateInstance(assembly.GetType(typeName, true), true);
            Place();
        }

        /// <summary>The hosted view.</summary>
        public Control View
        {
            get { return _view; }
        }

        /// <summary>Installs the view; true when it has no setup.</summary>
        public bool Install(object sender, object data)
        {
            ITpsViewSetup setup = _view as ITpsViewSetup;
            return setup == null || setup.Install(sender, data);
        }

        /// <summary>Uninstalls the view.</summary>
        public void Uninstall()
        {
            ITpsViewSetup setup = _view as ITpsViewSetup;
            if (setup != null)
            {
                setup.Uninstall();
            }
        }

        /// <summary>Activates the view.</summary>
        public void Activate()
        {
            ITpsViewActivation activation = _view as ITpsViewActivation;
            if (activation != null)
            {
                activation.Activate();
            }
        }

        /// <summary>Deactivates the view.</summary>
        public void Deactivate()
        {
            ITpsViewActivation activation = _view as ITpsViewActivation;
            if (activation != null)
            {
                activation.Deactivate();
            }
        }

        /// <summary>Passes a new context to the view's InitNewContext(object), when it has one.</summary>
        public void InitNewContext(object context)
        {
            MethodInfo method = _view.GetType().GetMethod("InitNewContext", new[] { typeof(object) });
            if (method != null)
            {
                method.Invoke(_view, new[] { context });
            }
        }

        /// <summary>Keeps the view over the whole wrapper.</summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Place();
        }

        private void Place()
        {
            if (_view == null)
            {
                return;
            }
            TpsForm form = _view as TpsForm;
            if (form != null)
            {
                form.LayInto(this);
            }
            else
            {
                _view.Dock = DockStyle.Fill;
                Controls.Add(_view);
            }
        }
    }
}
