/*
 * Stand-in for the pendant host program: it does the pendant's part and no more. It points the
 * simulated controller at a system folder (the first argument, or else a scratch copy of the demo
 * cell so that runs leave the tracked files alone), creates the wrapper view the pendant is
 * configured with, installs it with launch services, activates it and shows it in a 640x480 area of
 * its window. Beside that area sits the pendant's hardware start key: a button that starts program
 * execution on the simulated controller as the key does, or shows the controller's refusal (motors
 * off, no program pointer). Closing the window deactivates, uninstalls and disposes the view.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;

namespace PendantHost
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Simulation.SystemFolder = args.Length > 0 ? Path.GetFullPath(args[0]) : CopyDemoCell();
            Application.EnableVisualStyles();

            using (Form window = new Form())
            {
                window.Text = "Pendant";
                // The pendant's screen is the 640x480 area; the start key sits in the padding beside it.
                window.ClientSize = new Size(720, 480);
                window.Padding = new Padding(0, 0, 80, 0);
                window.FormBorderStyle = FormBorderStyle.FixedSingle;

                DRAVEVIO.Robotics.SDK.Views.ViewMainPage view = new DRAVEVIO.Robotics.SDK.Views.ViewMainPage();
                view.Dock = DockStyle.Fill;
                window.Controls.Add(view);

                Button startKey = new Button();
                startKey.Text = "Start key";
                startKey.Bounds = new Rectangle(648, 408, 64, 64);
                startKey.TabStop = false;
                startKey.Click += delegate { PressStartKey(); };
                window.Controls.Add(startKey);

                // The pendant installs the view once it is on screen, so that the view can invoke
                // on its own window while it starts up.
                window.Load += delegate
                {
                    view.Install(new LaunchServices(), null);
                    view.Activate();
                };
                window.FormClosed += delegate
                {
                    view.Deactivate();
                    view.Uninstall();
                    view.Dispose();
                };
                Application.Run(window);
            }
        }

        /// <summary>
        /// The pendant's start key: starts program execution, or shows why the controller refuses.
        /// </summary>
        private static void PressStartKey()
        {
            try
            {
                using (Controller controller = new Controller())
                {
                    controller.Rapid.Start();
                }
            }
            catch (GeneralException ex)
            {
                MessageBox.Show(ex.Message, "Start");
            }
        }

        /// <summary>
        /// Copies the demo cell beside the program into a new scratch folder and returns it.
        /// </summary>
        private static string CopyDemoCell()
        {
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DemoCell");
            string target = Path.Combine(Path.GetTempPath(), "PendantHost-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(target, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            return target;
        }
    }
}
