/*
 * Dialog that shows World, Base, Tool and work-object frames as items in a property browser and
 * makes the chosen one the active jogging frame when the action item is clicked. The constructor
 * builds the four items, tags each with its CoordinateSystemType, and marks the currently active
 * frame as pressed and disabled. Pressing an item only records its frame in _currentCoord and
 * updates the label and item states; nothing reaches the controller until ActionItem_Click. That
 * method writes the frame under motion mastership and closes through the base action only when
 * mastership was obtained.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Cfg;
using DRAVEVIO.Robotics.Controllers.RapidDomain;

namespace DRAVEVIO.Robotics.Tps.Controls
{
	/// <summary>
	/// Summary description for TpsJoggingCoordDlg.
	/// </summary>
	public class TpsJoggingCoordDlg : DRAVEVIO.Robotics.Tps.Windows.Forms.GTPUMasterDialog_Input1
	{
		#region Fields

		// HResult returned when mastership could not be obtained
		private const int E_NO_MASTER = -1073445862;

		// TPU
		private TpsJoggingPropertyBrowser _jpBrowser = null;
		
		// DCL
		private DRAVEVIO.Robotics.Dcl.Jogging _dclJogging = null;
		/// <summary>
		/// Frame chosen in the dialog, starting as the active frame; committed to the controller
		/// only in ActionItem_Click.
		/// </summary>
		private CoordinateSystemType _currentCoord;
		/// <summary>
		/// Scratch reference reused for each of the four items while the constructor builds them.
		/// </summary>
		private TpsJoggingPropertyBrowserItem _jp = null;
		private Tps.Resources.TpsResourceManager    _tpsRM = new Tps.Resources.TpsResourceManager(); 
				
		#endregion

		#region Constructors


		internal TpsJoggingCoordDlg(DRAVEVIO.Robotics.Dcl.Jogging dclJogging)
		{
			try
			{
				this._dclJogging = dclJogging;
		        InitializeComponent();

				// Read after InitializeComponent so the browser exists; used to preselect the
				// matching item below.
				this._currentCoord = this._dclJogging.ActiveCoord;

				_jp = new TpsJoggingPropertyBrowserItem();
				_jp.ItemText = _tpsRM.GetString("QUICKSE_TXT_WORLD");
				_jp.image = new Bitmap(_tpsRM.GetImage("TpsQuickSetCoordWorld.png"));
				_jp.imageSelected = new Bitmap(_tpsRM.GetImage("TpsQuickSetCoordWorld.png"));	
				_jp.TpsJoggingPropertyBrowserItemPressed += new TpsJoggingPropertyBrowserEventHandler(this.Jp_JoggingPropertyBrowserItemPressed);
				_jp.Tag = CoordinateSystemType.World;
				// Tag holds a boxed CoordinateSystemType, so Equals compares frame values; the
				// matching item is named in LabelItem, disabled so it cannot be pressed again, and
				// marked selected and pressed. If the active frame is none of the four, no item is
				// preselected.
				if (_currentCoord.Equals(_jp.Tag))
				{ 
					LabelItem.Text = _tpsRM.GetString("QUICKSE_TXT_WORLD");
					_jp.Enabled = false;
					_jp.Selected = true;
					_jp.Pressed = true;
				}
				_jpBrowser.TpsJoggingPropertyBrowserItems.Add(_jp);
		
				_jp = new TpsJoggingPropertyBrowserItem();
				_jp.ItemText = _tpsRM.GetString("QUICKSE_TXT_BASE");
				_jp.image = new Bitmap(_tpsRM.GetImage("TpsQuickSetCoordBase.png"));
				_jp.imageSelected = new Bitmap(_tpsRM.GetImage("TpsQuickSetCoordBase.png"));;
				_jp.TpsJoggingPropertyBrowserItemPressed += new TpsJoggingPropertyBrowserEventHandler(this.Jp_JoggingPropertyBrowserItemPressed);
				_jp.Tag = CoordinateSystemType.Base;
				if (_currentCoord.Equals(_jp.Tag))
				{ 
					LabelItem.Text = _tpsRM.GetString("QUICKSE_TXT_BASE");
					_jp.Enabled = false;
					_jp.Selected = true;
					_jp.Pressed = true;
				}
				_jpBrowser.TpsJoggingPropertyBrowserItems.Add(_jp);
		
				_jp = new TpsJoggingPropertyBrowserItem();
				_jp.ItemText = _tpsRM.GetString("QUICKSE_TXT_TOOL");
				_jp.image = new Bitmap(_tpsRM.GetImage("TpsQuickSetCoordTool.png"));
				_jp.imageSelected = new Bitmap(_tpsRM.GetImage("TpsQuickSetCoordTool.png"));;
				_jp.TpsJoggingPropertyBrowserItemPressed += new TpsJoggingPropertyBrowserEventHandler(this.Jp_JoggingPropertyBrowserItemPressed);
				_jp.Tag = CoordinateSystemType.Tool;
				if (_currentCoord.Equals(_jp.Tag))
				{ 
					LabelItem.Text = _tpsRM.GetString("QUICKSE_TXT_TOOL");
					_jp.Enabled = false;
					_jp.Selected = true;
					_jp.Pressed = true;
				}					
				_jpBrowser.TpsJoggingPropertyBrowserItems.Add(_jp);
		
				_jp = new TpsJoggingPropertyBrowserItem();
				_jp.ItemText = _tpsRM.GetString("QUICKSE_TXT_WOBJ");
				_jp.image = new Bitmap(_tpsRM.GetImage("TpsQuickSetCoordWobj.png"));
				_jp.imageSelected = new Bitmap(_tpsRM.GetImage("TpsQuickSetCoordWobj.png"));;
				_jp.TpsJoggingPropertyBrowserItemPressed += new TpsJoggingPropertyBrowserEventHandler(this.Jp_JoggingPropertyBrowserItemPressed);
				_jp.Tag = CoordinateSystemType.WorkObject;
				if (_currentCoord.Equals(_jp.Tag))
				{ 
					LabelItem.Text = _tpsRM.GetString("QUICKSE_TXT_WOBJ");
					_jp.Enabled = false;
					_jp.Selected = true;
					_jp.Pressed = true;
				}
				_jpBrowser.TpsJoggingPropertyBrowserItems.Add(_jp);

				ABBinit();
				this.Name = "JogCrdSys";
			}
			catch (System.Exception error)
			{
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this,"TpsJoggingCoordDlg",error);
			}
		}
		#endregion
		#region Disposing Resources

		protected override void Dispose(bool disposing)
		{
			try
			{
				// Cleanup runs only on the first call with disposing true; the browser is disposed
				// and the jogging reference dropped before the base class is disposed.
				if(!this.IsDisposed)
				{
					if (disposing) 
					{				
						if(_jpBrowser != null)
						{
							_jpBrowser.Dispose();
						}

						this._dclJogging =  null;

						base.Dispose(disposing);
					}
				}
			}
			catch(Exception exception)
			{
				ExceptionHelp.GenerateException(this,"Dispose",exception);
			}
		}


		#endregion
		#region Component Designer generated code
		
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			try
			{
				//TpuJoggingPropertyBrowser
				this._jpBrowser = new TpsJoggingPropertyBrowser();					
				this._jpBrowser.BackColor = Color.White;
				this._jpBrowser.BorderColor = Color.Black;
				this._jpBrowser.DisabledColor = Color.White;
				this._jpBrowser.ItemPaddingX = 50;
				this._jpBrowser.Location = new Point(2, -1);
				this._jpBrowser.OffsetX = 50;
				this._jpBrowser.OffsetY = 0;
				this._jpBrowser.SelectionVisible = true;
				this._jpBrowser.Size = new Size(636, 224);

				this.MainPanel.Controls.Add(this._jpBrowser);
		
				this.Menu = new DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu();
				this.CancelItemEnabled = true;
				this.ActionItemEnabled = true;

				this.Text = _tpsRM.GetString("VIEWJOG_TXT_PROPC");
				
				LabelDescription.Text = "";
				LabelItemType.Text = _tpsRM.GetString("VIEWJOG_TXT_CSEL");
				LabelAction.Text = _tpsRM.GetString("VIEWJOG_TXT_SELC"); 
				Icon = _tpsRM.GetImage("tpu-Jogging32.png");
			}
			catch(Exception exception)
			{
				ExceptionHelp.GenerateException(this,"InitializeComponent",exception);
			}
		}
		#endregion

		#region Methods
		private void ABBinit()
		{
			this._jpBrowser.Name = "JogCrdSysBrw";			
		}

		#endregion

		#region Events

		private void Jp_JoggingPropertyBrowserItemPressed(object sender, TpsJoggingPropertyBrowserEventArgs e)
		{
			try
			{
				// The pressed item is disabled and every other item re-enabled and cleared,
				// matching the preselection done in the constructor.
				this.UnPressAllButtons(sender); //UnPressing all except for the one pressed
				LabelItem.Text = ((TpsJoggingPropertyBrowserItem)sender).ItemText;
				// Tag was set to a CoordinateSystemType when the item was created; only the
				// pending choice changes here.
				this._currentCoord = (CoordinateSystemType)((TpsJoggingPropertyBrowserItem)sender).Tag;
			}
			catch (System.Exception error)
			{
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.HandleException(this,"Jp_JoggingPropertyBrowserItemPressed",error);
			}
		}
				
		/// <summary>
		/// Clears Selected and Pressed on all items but, unlike the overload taking a sender,
		/// leaves Enabled as it is.
		/// </summary>
		private void UnPressAllButtons()
		{
			try
			{
				for (int i = 0; i < this._jpBrowser.TpsJoggingPropertyBrowserItems.Count; i++)
				{
					TpsJoggingPropertyBrowserItem jpBrItem = this._jpBrowser.TpsJoggingPropertyBrowserItems[i];

					jpBrItem.Selected = false;
					jpBrItem.Pressed = false;
				}
			}
			catch(Exception exception)
			{
				ExceptionHelp.GenerateException(this,"UnPressAllButtons",exception);
			}
		}

		private void UnPressAllButtons(object sender)
		{
			try
			{
				for (int i = 0; i < this._jpBrowser.TpsJoggingPropertyBrowserItems.Count; i++)
				{
					TpsJoggingPropertyBrowserItem jpBrItem = this._jpBrowser.TpsJoggingPropertyBrowserItems[i];

					// Equals compares against the item that raised the press event; that item
					// keeps its Selected and Pressed state and is only disabled.
					if(!jpBrItem.Equals(sender))
					{
						jpBrItem.Enabled = true;
						jpBrItem.Selected = false;
						jpBrItem.Pressed = false;
					}
					else
					{
						jpBrItem.Enabled = false;
					}

					// Writes the item back to the same index of the collection.
					this._jpBrowser.TpsJoggingPropertyBrowserItems[i] = jpBrItem;
				}
			}
			catch(Exception exception)
			{
				ExceptionHelp.GenerateException(this,"UnPressAllButtons",exception);
			}
		}

		protected override void ActionItem_Click(object sender, System.EventArgs e)
		{
			// Stays true unless mastership is refused, in which case the dialog stays open instead
			// of closing through the base action.
			bool ok = true;
		
			try 
			{
				//Get current coordinate system, then activate the selected system.
				CoordinateSystemType curcoord = this._dclJogging.ActiveCoord;
				// A Controller is created just for this change and disposed by the using block.
				using (DRAVEVIO.Robotics.Dcl.Controller controller = new DRAVEVIO.Robotics.Dcl.Controller())
				{
					bool DoRelease = false;
					try
					{
						controller.RequestMaster(MastershipResource.Motion);
						// Set only after RequestMaster succeeds, so release happens only for
						// mastership actually held, even when setting ActiveCoord throws.
						DoRelease = true;
						this._dclJogging.ActiveCoord  = this._currentCoord;
					}
					catch(DRAVEVIO.Robotics.GeneralException exc)
					{ 
						// Only the no-mastership HResult becomes a message to the operator; any
						// other GeneralException goes to ReThrowException and, if it propagates,
						// to the outer handler.
						switch(exc.HResult)
						{
							case E_NO_MASTER :
								string strMsg = _tpsRM.GetString("COMMON_TXT_NOMASTERMSG");
								string caption = _tpsRM.GetString("COMMON_TXT_NOMASTERCAPTION");

								ok = false;
								DRAVEVIO.Robotics.Tps.Windows.Forms.GTPUMessageBox.Show( this, null, strMsg, caption, System.Windows.Forms.MessageBoxIcon.Hand, System.Windows.Forms.MessageBoxButtons.OK );
							break;
							default :
								DRAVEVIO.Robotics.Dcl.ExceptionHelp.ReThrowException(this,"ActionItem_Click",exc);
							break;
						}
					}
					finally
					{
						if (DoRelease)
						{
							controller.ReleaseMaster(MastershipResource.Motion);
						}
					}
				}

	        	// Skipped when mastership was refused, leaving the dialog open with the pending
	        	// selection intact.
	        	if (ok) base.ActionItem_Click(sender, e); 

			}catch(System.Exception error){
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.HandleException(this, "ActionItem_Click",error);
			}
		}

		#endregion
	}
}
