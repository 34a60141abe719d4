/*
 * Work object selection dialog, built the same way as the tool dialog. The constructor passes a
 * localized title and caption to the base Init with the work object dialog type.
 */
using System;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Dcl;

using DRAVEVIO.Robotics.Tps.Resources;

namespace DRAVEVIO.Robotics.Tps.Controls
{
	/// <summary>
	/// Summary description for TpsJoggingWobjDlg.
	/// </summary>
	internal class TpsJoggingWobjDlg : TpsJoggingDialog
	{

		public TpsJoggingWobjDlg(Dcl.Jogging dclJogging, Controller dclController)
		{
            try
            {
                TpsResourceManager resourceManager = new TpsResourceManager();
                String tableTitle = resourceManager.GetString("VIEWJOG_TXT_WOBJHEAD1");
                // An empty description is passed to Init, the same as in the tool dialog.
                String description = "";
                String caption = resourceManager.GetString("VIEWJOG_TXT_PROPWOBJ");
                Init(dclJogging, dclController,
                    TpsJoggingDialogType.WorkObjectDialog, tableTitle, description, caption);
                // Set only when Init returns without throwing.
                this.Name = "JogWob";
            }
            catch (Exception _ex)
            {
                Dcl.ExceptionHelp.GenerateException(this, "TpsJoggingWobjDlg", _ex);
            }
		}
    }
}
