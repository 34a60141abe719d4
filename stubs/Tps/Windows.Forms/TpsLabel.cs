// Stand-in for the pendant SDK's label (DRAVEVIO.Robotics.Tps.Windows.Forms): a WinForms Label.
namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// A text label.
    /// </summary>
    public class TpsLabel : System.Windows.Forms.Label
    {
        public TpsLabel()
        {
        }
    }
}
