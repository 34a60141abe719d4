/*
 * Shows a small master dialog that reports whether absolute accuracy is on for the given jogging
 * object. The constructor first sets the title, labels and icon through InitializeComponent, then
 * reads the jogging object's AbsoluteAccuracy state once and shows the matching localized on or
 * off text.
 */
using System;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Motion;

namespace DRAVEVIO.Robotics.Tps.Controls
{
	/// <summary>
	/// Master dialog used to start/stop Absolute Accuracy. 
	/// </summary>
	internal class TpsJoggingAbsAcc: GTPUMasterDialog_Input1
	{
		private Dcl.Jogging	_dclJogging;
		private TpsResourceManager _tpsRM = new TpsResourceManager();

		public TpsJoggingAbsAcc(Dcl.Jogging dclJogging)
		{
			try
			{
				_dclJogging = dclJogging;
				InitializeComponent();

				// Cleared first, so any state other than the two handled below leaves the label
				// blank.
				LabelItem.Text = string.Empty;
				AbsAccActive aAbsAcc = _dclJogging.AbsoluteAccuracy;
				if(aAbsAcc==(AbsAccActive)AbsAccActivated.ABSOLUTE_ACCURACY_ACTIVATED)
				{
					LabelItem.Text = _tpsRM.GetString("COMMON_TXT_ON");
				}
				else if(aAbsAcc==(AbsAccActive)AbsAccActivated.ABSOLUTE_ACCURACY_INACTIVE)
				{
					LabelItem.Text = _tpsRM.GetString("COMMON_TXT_OFF");
				}

				// Used in preconditions
				Name = "JogAbsAcc";
			}
			catch(Exception exc)
			{
				ExceptionHelp.GenerateException(this, "TpsJoggingAbsAcc", exc);
			}
		}
		protected override void Dispose(bool disposing)
		{
			try
			{
				if(!IsDisposed)
				{
					if(disposing)
					{
						// Only the reference is dropped here, and the base dialog is disposed only
						// when disposing is true.
						_dclJogging=null;
						base.Dispose(disposing);
					}
				}
			}
			catch(Exception e)
			{
				ExceptionHelp.GenerateException(this, "Dispose", e);
			}
		}

		private void InitializeComponent()
		{
			try
			{
				Menu = new MainMenu();

				ActionItemEnabled=true;
				CancelItemEnabled=true;

				this.Text = _tpsRM.GetString("VIEWJOG_TXT_PROPABSACC");
				LabelDescription.Text = "";
				LabelItemType.Text = _tpsRM.GetString("VIEWJOG_TXT_ABSACCSTATUS");
				LabelAction.Text = _tpsRM.GetString("VIEWJOG_TXT_ABSACCACTION");
				Icon= _tpsRM.GetImage("tpu-Jogging32.png");
			}
			catch(Exception exc)
			{
				ExceptionHelp.GenerateException(this, "InitializeComponent", exc);
			}
		}
	}
}
