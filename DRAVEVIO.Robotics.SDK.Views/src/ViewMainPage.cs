/*
 * Exposes a pendant screen by passing each lifecycle call unchanged to the base wrapper, and
 * returns the base's install result as it is.
 */
using System;

namespace DRAVEVIO.Robotics.SDK.Views
{
    public class ViewMainPage : DRAVEVIO.Robotics.Tps.SDK.Base.SDKViewWrapper
    {
        /// <summary>
        /// If the screen's assembly or class is renamed, these two strings must be changed to
        /// match.
        /// </summary>
        public ViewMainPage()
            : base("TpsViewSYMERIA.dll", "TpsViewSYMERIA.ViewMainPage")
        {                
        }

        public void Uninstall()
        {
            base.Uninstall();
        }

        public bool Install(Object tafSite, Object initData)
        {
            return base.Install(tafSite, initData);
        }

        public void Deactivate()
        {
            base.Deactivate();
        }

        public void Activate()
        {
            base.Activate();
        }

        public void InitNewContext(Object o)
        {
            base.InitNewContext(o);
        }
    }
}
