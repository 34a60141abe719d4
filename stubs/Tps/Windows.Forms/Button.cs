// Stand-in for the pendant SDK's hold-to-run push button (DRAVEVIO.Robotics.Tps.Windows.Forms): a WinForms Button.
using System;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// A push button held down to run a motion: MouseDown starts it, MouseUp stops it.
    /// </summary>
    public class Button : System.Windows.Forms.Button
    {
        public Button()
        {
        }

        /// <summary>Presses the button as a finger does: raises MouseDown when enabled (test support).</summary>
        public void Press()
        {
            if (Enabled)
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, Width / 2, Height / 2, 0));
            }
        }

        /// <summary>Releases the button: raises MouseUp when enabled (test support).</summary>
        public void Release()
        {
            if (Enabled)
            {
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, Width / 2, Height / 2, 0));
            }
        }
    }
}
