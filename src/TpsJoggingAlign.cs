/*
 * Dialog that lets the operator pick World, Base or work-object coordinates and run an align in
 * that frame while the Start button is held down. The combo box choice is mapped into
 * _selectedCoordSystem, which also enables the button. Pressing the button takes motion mastership
 * just long enough to switch the jogging motion mode to ReorientJoint and, if needed, the active
 * frame, then calls StartAlign. Releasing it calls StopAlign and, under mastership again, puts
 * back the motion mode and frame stored on press, so MouseDown must run before MouseUp.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Dcl.Cfg;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Taf.Base;
using DRAVEVIO.Robotics.WinCore.TPAppFwk.Base;

namespace DRAVEVIO.Robotics.Tps.Controls
{
	/// <summary>
	/// Summary description for TpsJoggingAlign.
	/// </summary>
	internal class TpsJoggingAlign : DRAVEVIO.Robotics.Tps.Windows.Forms.GTPUMasterDialog_Input1, DRAVEVIO.Robotics.Taf.Base.ITacDialog
	{
		#region Data Members
		// TPU
		private System.Windows.Forms.Label _lb1 = null;
		private System.Windows.Forms.Label _lbCoord = null;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox _comboBox = null;
		private System.Windows.Forms.Label _lb2 = null;
		private System.Windows.Forms.Label _lb3 = null;
		private DRAVEVIO.Robotics.Tps.Resources.TpsResourceManager _tpsRM = null;
		// DCL
		private DRAVEVIO.Robotics.Dcl.Jogging _dclJogging = null;
		private DRAVEVIO.Robotics.Dcl.Controller _dclController = null;
		/// <summary>
		/// Motion mode saved by _storeAndSetMotionMode so it can be put back if switching to
		/// ReorientJoint is refused.
		/// </summary>
		private MotionModeType _previousMotionMode;
		/// <summary>
		/// Frame chosen in the combo box; MouseDown passes it to StartAlign and makes it the active
		/// frame if it differs.
		/// </summary>
		private CoordinateSystemType _selectedCoordSystem;
		/// <summary>
		/// Active frame read on button press and written back on release when _restoreCoordSys is
		/// set.
		/// </summary>
		private CoordinateSystemType _storedCoordSystem;
		/// <summary>
		/// True only when the press changed the active frame, so the release restores the frame
		/// only in that case.
		/// </summary>
		private bool _restoreCoordSys;
		// TPU
		private DRAVEVIO.Robotics.Tps.Windows.Forms.Button _alignBtn = null;
		// DCL
		private MotionModeType _storedMotionMode;
		// TAF
		private ITafSite _itafSite = null;
		#endregion
		
		#region Constructors
		
		/// <summary>
		/// Creates the align dialog.
		/// </summary>
		/// <param name="dclJogging"></param>
		/// <param name="dclController"></param>
		/// <param name="tafSite"></param>
		public TpsJoggingAlign( DRAVEVIO.Robotics.Dcl.Jogging dclJogging, DRAVEVIO.Robotics.Dcl.Controller dclController, ITafSite tafSite )
		{
			// _tpsRM is created first because InitializeComponent reads all its texts from it, and
			// InitializeComponent must run before the combo box and button are touched.
			try
			{
				// resources
				_tpsRM = new TpsResourceManager();

				// dcl objects
				this._dclJogging = dclJogging;
				// The controller is kept for requesting motion mastership around each mode and
				// frame change in the align handlers.
				this._dclController = dclController;
				this._itafSite = tafSite;
	  
                InitializeComponent();    

				// Selecting the first entry makes World the default; the SelectedIndexChanged
				// handler wired in InitializeComponent maps it into _selectedCoordSystem and
				// enables the Start button.
				_comboBox.SelectedIndex = 0; 

				// properties and generic
				Text = _tpsRM.GetString("VIEWJOG_ALIGNCAPTION");
				LabelDescription.Text = "";
				LabelItemType.Text = _tpsRM.GetString("VIEWJOG_CURRENTTOOL");
				LabelItem.Text = _dclJogging.ActiveTool.ToString();
				LabelAction.Text = string.Empty;
				Icon = _tpsRM.GetImage("tpu-Jogging32.png");

				ABBinit();
				Name = "JogAlign";
			}
			catch (System.Exception error)
			{
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this,"TpsJoggingAlign",error);
			}
		}


		#endregion

		#region Disposing Resources

		protected override void Dispose(bool disposing)
		{
			try
			{
				// Work is done only on the first call and only when disposing is true; then the
				// combo box and button are disposed, the jogging reference dropped and the base
				// class disposed.
				if(!this.IsDisposed)
				{
					if (disposing) 
					{
						if(_comboBox != null)
						{
							_comboBox.Dispose();
						}

						if(_alignBtn != null)
						{
							_alignBtn.Dispose();
						}
						_alignBtn = null;

						_dclJogging = null;
	
						base.Dispose(disposing);
					}
				}
			}
			catch(Exception exception)
			{
				Dcl.ExceptionHelp.GenerateException(this,"Dispose",exception);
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
				// Row1
				this._lb1 = new System.Windows.Forms.Label();
				this._lb1.Font = TpsFont.Font12b;
				this._lb1.Location = new System.Drawing.Point(20,20);
				this._lb1.Size = new Size(600,30);
				this._lb1.Text = _tpsRM.GetString("VIEWJOG_ALIGN_1SELECT");
				
				// Row2
				this._lbCoord = new System.Windows.Forms.Label();
				this._lbCoord.Font = TpsFont.Font12b;
				this._lbCoord.Location = new System.Drawing.Point(60,55);
				this._lbCoord.Size = new Size(100,30);
				this._lbCoord.Text = _tpsRM.GetString("VIEWJOG_ALIGN_COORD");
				
				// Combobox
				this._comboBox = new DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox();
				_comboBox.Font = TpsFont.Font14b;
				this._comboBox.Location = new System.Drawing.Point(170,55);
				this._comboBox.Size = new Size(460,30);
				
				this._comboBox.Items.Add(_tpsRM.GetString("VIEWJOG_TXT_WORLD"));
				this._comboBox.Items.Add(_tpsRM.GetString("VIEWJOG_TXT_BASE"));
				this._comboBox.Items.Add(_tpsRM.GetString("VIEWJOG_TXT_WOBJ"));

				this._comboBox.SelectedIndexChanged += new EventHandler(ComboBox_SelectedValueChanged);
				
				// Row3
				this._lb2 = new System.Windows.Forms.Label();
				this._lb2.Font = TpsFont.Font12b;
				this._lb2.Location = new System.Drawing.Point(20,110);;
				this._lb2.Size = new Size(600,30);
				this._lb2.Text = _tpsRM.GetString("VIEWJOG_ALIGN_STARTALIGN");
				
				// Row4
				this._lb3 = new System.Windows.Forms.Label();
				this._lb3.Font = TpsFont.Font12b;
				this._lb3.Location = new System.Drawing.Point(20,190);
				this._lb3.Size = new Size(600,30);
				this._lb3.Text = _tpsRM.GetString("VIEWJOG_ALIGN_3WHEN");
				
				// Startbutton
				this._alignBtn = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
				this._alignBtn.Font = TpsFont.Font12b;
				this._alignBtn.Size = _comboBox.Size;
				this._alignBtn.Location = new Point(170,145);
				this._alignBtn.Text = _tpsRM.GetString("VIEWJOG_TXT_STARTBTN");
				this._alignBtn.Enabled = false;

				this._alignBtn.MouseDown += new MouseEventHandler(_alignBtn_MouseDown);
				this._alignBtn.MouseUp += new MouseEventHandler(_alignBtn_MouseUp);

				// GtpuMaster
				this.Menu = new DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu();
				this.CancelItemEnabled = true;
				this.CancelItem.Text = _tpsRM.GetString("COMMON_TXT_CLOSE");

				// Panel
				this.MainPanel.Controls.Add(this._lb1);
				this.MainPanel.Controls.Add(this._lbCoord);
				this.MainPanel.Controls.Add(this._comboBox);
				this.MainPanel.Controls.Add(this._lb2);
				this.MainPanel.Controls.Add(this._lb3);
				this.MainPanel.Controls.Add(this._alignBtn);
			}
			catch(Exception exception)
			{
				Dcl.ExceptionHelp.GenerateException(this,"InitializeComponent",exception);
			}
		}
		#endregion

		#region Methods

		private void ABBinit()
		{
			this._alignBtn.Name = "JogAlingBtn";						
			this._comboBox.Name = "JogAlignCbox";	
				
		}
		/// <summary>
		/// The motion mode used to jog is stored away and then jogmotion mode is selected.
		/// </summary>
		private void _storeAndSetMotionMode()
		{
			try
			{
				// The current mode is saved before switching so the ArgumentException handler can
				// put it back.
				this._previousMotionMode = this._dclJogging.ActiveMotionMode;
				this._dclJogging.ActiveMotionMode = MotionModeType.ReorientJoint;
			}
			catch ( System.ArgumentException argError )
			{
				// An ArgumentException from the mode change is traced, logged and shown to the
				// operator, after which the mode is restored and the dialog closed through the
				// base cancel handler.
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.TraceUnhandledSystemExceptions( this, "_storeAndSetMotionMode", argError ); 
				DRAVEVIO.Robotics.Dcl.DclConsole.WriteLine("[TpsViewJogging] TpsJoggingAlign._storeAndSetMotionMode: ArgumentException: "+argError.Message);

				string argMessage = _tpsRM.GetString("VIEWJOG_TXT_ALIGN_COULDNOTSET");
				string caption    = _tpsRM.GetString("VIEWJOG_TXT_ALIGN_NOTALLOWED_CAPTION");		
				DRAVEVIO.Robotics.Tps.Windows.Forms.GTPUMessageBox.Show( this, null, argMessage, caption, System.Windows.Forms.MessageBoxIcon.Hand, System.Windows.Forms.MessageBoxButtons.OK );
				// Restore 
				this._dclJogging.ActiveMotionMode = this._previousMotionMode; 
				// Close TpuJogAlign
				base.CancelItem_Click(this,new System.EventArgs());
			}
			catch(Exception exception)
			{
				Dcl.ExceptionHelp.GenerateException(this,"_storeAndSetMotionMode",exception);
			}
		}

		/// <summary>
		/// Updates the combobox to the current coordsystem 
		/// </summary>
		private void SelectItemInComboBox()
		{
			try
			{
				// The enum's numeric value is used directly as the index, so this only lines up
				// while the World, Base and WorkObject values match the item order 0, 1, 2.
				this._comboBox.SelectedIndex = (int)this._dclJogging.ActiveCoord;
			}
			catch(Exception exception)
			{
				Dcl.ExceptionHelp.GenerateException(this,"SelectItemInComboBox",exception);
			}
		}
		#endregion

		#region events
	
		private void ComboBox_SelectedValueChanged(object sender, EventArgs e)
		{
			try
			{
				// 0 = WorldCoordinates, 1 = BaseCoordinates, 2 = WorkObjectCoordinates
				switch (_comboBox.SelectedIndex)
				{
					// Indices outside 0 to 2, such as -1 when nothing is selected, leave
					// _selectedCoordSystem at its previous value; -1 also disables the button
					// below.
					case 0:
						_selectedCoordSystem = CoordinateSystemType.World;
						break;
					case 1:
						_selectedCoordSystem = CoordinateSystemType.Base;
						break;
					case 2:
						_selectedCoordSystem = CoordinateSystemType.WorkObject;
						break;
				}
				//when a coordsystem is chosen -> activate the button
				_alignBtn.Enabled = (_comboBox.SelectedIndex > -1);	
			}
			catch (System.Exception error)
			{
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.HandleException(this,"ComboBox_SelectedValueChanged",error);
			}
		}
	
		/// <summary>
		/// Closes the dialog.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected override void CancelItem_Click(object sender, System.EventArgs e)
		{
			try
			{
				base.CancelItem_Click (sender, e);
				
			}
			catch (System.Exception error)
			{
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.HandleException(this,"CancelItem_Click",error);
			}
		}

		#endregion

		#region ITacDialog

		/// <summary>
		/// Implementation.
		/// </summary>
		public void OpenDialog()
		{
		}


		/// <summary>
		/// Implements the method CloseDialog in the ITacDiallog interface.
		/// Method for activities to be taken when the TacDialog terminates.
		/// </summary>
		/// <param name="dialogResultObject"></param>
		public void CloseDialog(out object dialogResultObject)
		{
			// The dialog hands no result back to its host.
			dialogResultObject = null;
		}
		#endregion 

		#region MD integration with DCL -- Start/Stop align
		/// <summary>
		/// Event handler when align button is pressed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void _alignBtn_MouseDown(object sender, MouseEventArgs e)
		{
			// Set only after RequestMaster succeeds, so the finally block releases mastership only
			// if it was obtained.
			bool DoReleaseMaster = false;
			try
			{
				// Until this press changes them, the release restores the mode and frame as they are.
				this._storedMotionMode = this._dclJogging.ActiveMotionMode;
				this._restoreCoordSys = false;
				// request Master
				try
				{
					// Mastership of motion is held only while the mode and frame are changed; it
					// is released in the finally block before StartAlign is called.
					this._dclController.RequestMaster(MastershipResource.Motion);
					DoReleaseMaster = true;
				
					// Store active motion mode and active coordinate system
					this._storedMotionMode = this._dclJogging.ActiveMotionMode;
					// The mode is read again once mastership is granted, then set to ReorientJoint
					// for the duration of the align.
					this._dclJogging.ActiveMotionMode = MotionModeType.ReorientJoint;

					this._storedCoordSystem = this._dclJogging.ActiveCoord;
					// Example: active frame Base with World selected gives true, so World becomes
					// active now and Base is written back on release; if both are World nothing is
					// changed or restored.
					this._restoreCoordSys = this._storedCoordSystem != this._selectedCoordSystem;
					if (this._restoreCoordSys)
					{
						this._dclJogging.ActiveCoord = this._selectedCoordSystem;
					}
				}
				catch(DRAVEVIO.Robotics.GeneralException ge)
				{ 
					// A GeneralException from mastership or the mode and frame changes goes to
					// ReThrowException; whatever propagates from it lands in the outer handler and
					// StartAlign is not reached.
					DRAVEVIO.Robotics.Dcl.ExceptionHelp.ReThrowException(this,"_alignBtn_MouseDown",ge);
				}
				finally
				{
					if (DoReleaseMaster)
					{
						this._dclController.ReleaseMaster(MastershipResource.Motion);
					}
				}

				// Starts the align in the chosen frame; MouseUp ends it with StopAlign.
				this._dclJogging.StartAlign(this._selectedCoordSystem);
				
			}
			catch (System.Exception error)
			{
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.HandleException(this,"_alignBtn_MouseDown",error);
			}
		}

		/// <summary>
		/// Event handler when align button is released.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void _alignBtn_MouseUp(object sender, MouseEventArgs e)
		{
			bool DoReleaseMaster = false;
			try
			{
				// The align is stopped first, then mastership is taken to restore the values saved
				// on press.
				this._dclJogging.StopAlign();
				
				// request Master
				this._dclController.RequestMaster(MastershipResource.Motion);
				DoReleaseMaster = true;

				// Restore active motion mode and active coordinate system
				this._dclJogging.ActiveMotionMode = this._storedMotionMode;
				// The motion mode is always written back with the value read on press; the frame
				// only if the press changed it.
				if (this._restoreCoordSys)
				{
					this._dclJogging.ActiveCoord = this._storedCoordSystem;
				}
			}
			catch (System.Exception error)
			{
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.HandleException(this,"_alignBtn_MouseUp",error);
			}
			finally
			{
				// Mastership is released even when restoring the mode or frame throws.
				if (DoReleaseMaster)
				{
					this._dclController.ReleaseMaster(MastershipResource.Motion);
				}
			}
		}
		#endregion
	}
}
