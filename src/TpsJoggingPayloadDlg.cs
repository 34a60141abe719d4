/*
 * Sets up the payload dialog in two cases: when the modal payload mode is Active, or when the
 * active unit is a robot and the mode is Locally. Both call Init with the same column title and an
 * empty description, but with different captions.
 */
using System;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Controllers.MotionDomain;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>
    /// Payload dialog.
    /// </summary>
    internal class TpsJoggingPayloadDlg : TpsJoggingDialog
    {
        #region Constructors
        /// <summary>
        /// Creates a new TpsJoggingPayloadDlg instance.
        /// </summary>
        public TpsJoggingPayloadDlg(Dcl.Jogging dclJogging, Controller dclController)
        {
            try {
                DRAVEVIO.Robotics.Tps.Resources.TpsResourceManager _tpsRM = new DRAVEVIO.Robotics.Tps.Resources.TpsResourceManager();
                // The mode is read once and decides which caption, if any, is used.
                ModalPayloadActive _payloadMode = dclJogging.ModalPayloadMode;

                // The Active payload mode allows payload selection for any active unit, with its own
                // caption.
                if (_payloadMode == ModalPayloadActive.Active) 
                {
                    string columnTitle = _tpsRM.GetString("VIEWJOG_TXT_PAYLHEAD1");
                    string description = "";
                    string caption = _tpsRM.GetString("VIEWJOG_TXT_PROPPL");
                    Init(dclJogging, dclController, TpsJoggingDialog.TpsJoggingDialogType.PayLoadDialog, columnTitle, description, caption);
                }
                else if (dclJogging.ActiveMechUnit.Type == MechanicalUnitType.Robot && _payloadMode == ModalPayloadActive.Locally) 
                {
                    string columnTitle = _tpsRM.GetString("VIEWJOG_TXT_PAYLHEAD1");
                    string description = "";
                    string caption = _tpsRM.GetString("VIEWJOG_TXT_PROPPL1");
                    Init(dclJogging, dclController, TpsJoggingDialog.TpsJoggingDialogType.PayLoadDialog, columnTitle, description, caption);
                }
                // The name is set in every case that reaches this line, whether or not Init ran.
                Name = "JogPayload";
			}// try
            catch (Exception exc) 
            {
                ExceptionHelp.GenerateException(this, "TpsJoggingPayloadDlg", exc);
            }
        }
        #endregion
    }
}
