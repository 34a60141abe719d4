// Stand-in for the pendant SDK's control base (DRAVEVIO.Robotics.Tps.Windows.Forms): a plain WinForms UserControl.
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// Base of the pendant's owner-drawn controls.
    /// </summary>
    public class TpsControl : UserControl
    {
        public TpsControl()
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
        }
    }
}
