// Stand-in for the host's "change declaration" dialog (DRAVEVIO.Robotics.Tps.Windows.Forms): edits a data instance's declaration text in the simulated controller.
using DRAVEVIO.Robotics.Dcl.Rapid;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// Shows the declaration text, e.g. "PERS tooldata tool1 := [...];"; OK writes it back, so the
    /// storage, scope, type, name and value can change.
    /// </summary>
    public class TpsCtrlRapidDataEditDeclaration : TpsCtrlRapidDataDialog
    {
        public TpsCtrlRapidDataEditDeclaration()
        {
            Text = "Change declaration";
            AddValueField("Declaration:", 8);
            LabelAction.Text = "Edit the declaration, then tap OK.";
        }

        public void Init(RapidDataInfo info)
        {
            ShowData(info, RapidData.ValueType.Declaration);
        }

        protected override void Apply()
        {
            WriteShownData();
        }
    }
}
