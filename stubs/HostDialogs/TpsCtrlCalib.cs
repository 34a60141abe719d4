// Stand-in for the host's tool and work-object definition dialogs (DRAVEVIO.Robotics.Tps.Calibration): show the data and close with OK or Cancel.
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Calibration
{
    /// <summary>
    /// Shows a tool's name and value; OK and Cancel close it (no calibration is simulated).
    /// </summary>
    public class TpsCtrlToolCalib : TpsCtrlRapidDataDialog
    {
        public TpsCtrlToolCalib()
        {
            AddValueField("Value:", 8);
            ValueBox.ReadOnly = true;
        }

        public void Init(RapidDataInfo info)
        {
            ShowData(info, RapidData.ValueType.Value);
        }
    }

    /// <summary>
    /// Shows a work object's name and value; OK and Cancel close it (no calibration is simulated).
    /// </summary>
    public class TpsCtrlWorkObjectCalib : TpsCtrlRapidDataDialog
    {
        public TpsCtrlWorkObjectCalib()
        {
            AddValueField("Value:", 8);
            ValueBox.ReadOnly = true;
        }

        public void Init(RapidDataInfo info)
        {
            ShowData(info, RapidData.ValueType.Value);
        }
    }
}
