// Stand-in for the host's "change declaration" dialog (DRAVEVIO.Robotics.Tps.Windows.Forms): edits a data instance's declaration text in the simulated controller.
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Dcl.Simulation;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// Shows the declaration text, e.g. "PERS tooldata tool1 := [...];"; OK writes it back, so the
    /// storage, scope, type, name and value can change.
    /// </summary>
    public class TpsCtrlRapidDataEditDeclaration : TpsCtrlRapidDataDialog
    {
        private RapidDataInfo _info;

        public TpsCtrlRapidDataEditDeclaration()
        {
            Text = "Change declaration";
            AddValueField("Declaration:", 8);
            LabelAction.Text = "Edit the declaration, then tap OK.";
        }

        public void Init(RapidDataInfo info)
        {
            _info = info;
            ShowData(info, RapidData.ValueType.Declaration);
        }

        protected override void Apply()
        {
            using (RapidData data = new RapidData(_info))
            {
                SimController.Current.WriteData(data, ValueText, RapidData.ValueType.Declaration);
            }
        }
    }
}
