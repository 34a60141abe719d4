/*
 * Tool selection dialog. The constructor reads a localized table title and caption and passes them
 * to the base class Init together with the tool dialog type. All content and behavior come from
 * the base class.
 */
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
                // The description above the list stays empty.
                String description = "";
                String caption = resourceManager.GetString("VIEWJOG_TXT_PROPTOOL");
                // If a resource lookup throws before this call, Init never runs, and the exception
                // only reaches the exception helper.
                Init(dclJogging, dclController,
                    TpsJoggingDialogType.ToolDialog, tableTitle, description, caption);
                // The name is assigned only after Init has returned without throwing.
                this.Name = "JogTol";
            }
            catch (Exception _ex)
            {
                Dcl.ExceptionHelp.GenerateException(this, "TpsJoggingToolDlg", _ex);
            }
		}

    }
}
