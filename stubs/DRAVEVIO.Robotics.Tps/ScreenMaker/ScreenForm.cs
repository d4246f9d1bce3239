/*
 * Stand-in for the pendant framework's screen-designer form (DRAVEVIO.Robotics.ScreenMaker.Windows
 * .Forms): a TpsForm that opens its sub-screens with ShowScreen(Type) and keeps them, one per type,
 * in its screen services' _persScreens (members the plug-in reaches through reflection).
 */
using System;
using System.Collections.Generic;

using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.ScreenMaker.Windows.Forms
{
    /// <summary>
    /// A screen of a screen-designer application.
    /// </summary>
    public class ScreenForm : TpsForm
    {
        private readonly ScreenServiceProvider _screenServices = new ScreenServiceProvider();

        /// <summary>The screens opened from this one.</summary>
        protected ScreenServiceProvider ScreenServices
        {
            get { return _screenServices; }
        }

        /// <summary>
        /// Shows the screen of this type over this one, creating it on first use.
        /// </summary>
        protected void ShowScreen(Type screenType)
        {
            ScreenForm screen;
            if (!_screenServices._persScreens.TryGetValue(screenType, out screen) || screen.IsDisposed)
            {
                screen = (ScreenForm)Activator.CreateInstance(screenType, true);
                _screenServices._persScreens[screenType] = screen;
            }
            screen.ShowMe(this);
        }

        /// <summary>Disposes the sub-screens with the screen.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (ScreenForm screen in _screenServices._persScreens.Values)
                {
                    screen.Dispose();
                }
                _screenServices._persScreens.Clear();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The screens a screen has opened, one per screen type.
        /// </summary>
        protected sealed class ScreenServiceProvider
        {
            internal readonly Dictionary<Type, ScreenForm> _persScreens = new Dictionary<Type, ScreenForm>();
        }
    }
}
