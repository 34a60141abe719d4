/*
 * Builds a simulated controller from Data/cell.txt, opens the Jogging view in a window through a
 * TafSite, and gives tests ways to find controls, read and tap rows of the view's state list, and
 * see open message boxes. Setup runs prepare, Install, showing the window, then Activate; teardown
 * answers open boxes before taking the view down, so no box is left waiting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Dcl.Simulation;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.WinCore.TPAppFwk.Base;
using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;

namespace DRAVEVIO.Robotics.Tps.Controls.Tests
{
    /// <summary>
    /// Opens the Jogging view as the example does: a site, Install, the view in a window,
    /// Activate; Dispose does Deactivate, Uninstall and Dispose and closes the window.
    /// </summary>
    internal sealed class JogHost : IDisposable
    {
        public readonly SimController Sim;
        public readonly TafSite Site = new TafSite();
        public readonly Form Window = new Form();
        public TpsViewJogging View;

        public JogHost(Action<SimController> prepare = null)
        {
            Sim = SimController.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "cell.txt"));
            // prepare runs before the view exists, so the view sees the changed simulation from
            // Install on.
            if (prepare != null)
            {
                prepare(Sim);
            }
            View = new TpsViewJogging();
            View.Install(Site, null);
            Window.ClientSize = new System.Drawing.Size(640, 390);
            Window.Controls.Add(View);
            Window.Show();
            View.Activate();
            Pump();
        }

        public static void Pump()
        {
            // Five DoEvents passes let queued window messages run, such as a close posted through
            // BeginInvoke; this is a fixed count, not a wait for idle.
            for (int i = 0; i < 5; i++)
            {
                Application.DoEvents();
            }
        }

        /// <summary>The first control of type T with the given name (any name when null) below root.</summary>
        public static T Find<T>(Control root, string name = null) where T : Control
        {
            // Depth-first: each child is checked before its own descendants, so the first match in
            // control order wins.
            foreach (Control child in root.Controls)
            {
                T found = child as T;
                if (found != null && (name == null || found.Name == name))
                {
                    return found;
                }
                found = Find<T>(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public ListView StateList
        {
            get { return Find<ListView>(View, "JogPrpViewStaLV"); }
        }

        public string Row(int index)
        {
            return StateList.Items[index].Text;
        }

        /// <summary>Taps a row of the properties list and returns the dialog it opened over the view.</summary>
        public T TapRow<T>(int index) where T : Control
        {
            StateList.Tap(index);
            Pump();
            // Only the view's direct children are searched; this gives null when no T was opened.
            return View.Controls.OfType<T>().FirstOrDefault();
        }

        public static List<GTPUMessageBox.Box> Boxes
        {
            get { return GTPUMessageBox.OpenBoxes.ToList(); }
        }

        public void Dispose()
        {
            // A snapshot is taken because answering may change OpenBoxes; YesNo boxes get No, all
            // others OK.
            foreach (GTPUMessageBox.Box box in GTPUMessageBox.OpenBoxes.ToList())
            {
                box.Answer(box.Buttons == MessageBoxButtons.YesNo ? DialogResult.No : DialogResult.OK);
            }
            // A view already disposed during the test is skipped.
            if (!View.IsDisposed)
            {
                View.Deactivate();
                View.Uninstall();
                View.Dispose();
            }
            Window.Close();
            Window.Dispose();
            Pump();
        }
    }
}
