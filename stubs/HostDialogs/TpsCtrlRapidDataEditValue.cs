// Stand-in for the host's "change value" dialog (DRAVEVIO.Robotics.Tps.Windows.Forms): edits a data instance's value text in the simulated controller.
using DRAVEVIO.Robotics.Dcl.Rapid;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// Shows the value text; OK writes it back.
    /// </summary>
    public class TpsCtrlRapidDataEditValue : TpsCtrlRapidDataDialog
    {
        public TpsCtrlRapidDataEditValue()
        {
            Text = "Change value";
            AddValueField("Value:", 8);
            LabelAction.Text = "Edit the value, then tap OK.";
        }

        public void Init(RapidDataInfo info)
        {
            ShowData(info, RapidData.ValueType.Value);
        }

        protected override void Apply()
        {
            WriteShownData();
        }
    }
}
