using System;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Dcl;

using DRAVEVIO.Robotics.Tps.Resources;

namespace DRAVEVIO.Robotics.Tps.Controls
{
	/// <summary>
	/// Summary description for TpsJoggingToolDlg.
	/// </summary>
	internal class TpsJoggingToolDlg : TpsJoggingDialog
	{

        /// <summary>
        /// Constructor of Jogging Tooldialog
        /// </summary>
        /// <param name="dclJogging"></param>
        /// <param name="dclController"></param>
        public TpsJoggingToolDlg(Dcl.Jogging dclJogging, Controller dclController)
		{
            try
            {
                TpsResourceManager resourceManager = new TpsResourceManager();
                String tableTitle = resourceManager.GetString("VIEWJOG_TXT_TOOLHEAD1");
                // The object name starts out empty and is filled in later by the dialog.
                String objName = "";
                String objProperties = resourceManager.GetString("VIEWJOG_TXT_PROPTOOL");
                // The dialog type decides which kind of object the shared dialog lists.
                Init(dclJogging, dclController,
                    TpsJoggingDialogType.ToolDialog, tableTitle, objName, objProperties);
                this.Name = "JogTol";
            }
            catch (Exception _ex)
            {
                // Errors are reported rather than thrown, so the dialog may be left partly set up.
                Dcl.ExceptionHelp.GenerateException(this, "TpsJoggingToolDlg", _ex);
            }
		}

    }
}
