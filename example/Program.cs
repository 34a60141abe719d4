using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.WinCore.TPAppFwk.Base;

namespace DRAVEVIO.Robotics.Tps.Example
{
    /// <summary>
    /// Does the app framework's part for the Jogging view: installs it on a site, shows it in a
    /// window and activates it; when the window closes, deactivates, uninstalls and disposes it.
    /// With the single argument "softjoystick" it shows the soft joystick control alone instead.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            if (args.Length == 1 && args[0] == "softjoystick")
            {
                TpsJoggingSoftJoystick joystick = new TpsJoggingSoftJoystick();
                Form joystickWindow = new Form();
                joystickWindow.Text = "Soft joystick";
                joystickWindow.ClientSize = joystick.Size;
                joystickWindow.Controls.Add(joystick);
                Application.Run(joystickWindow);
                return;
            }
            TafSite site = new TafSite();
            TpsViewJogging view = new TpsViewJogging();
            view.Install(site, null);

            Form window = new Form();
            window.Text = "Jogging";
            window.ClientSize = new Size(640, 390);
            window.Controls.Add(view);
            window.Shown += delegate { view.Activate(); };
            window.FormClosed += delegate
            {
                view.Deactivate();
                view.Uninstall();
                view.Dispose();
            };
            Application.Run(window);
        }
    }
}
