/*
 * Builds a static soft-joystick panel: an inner container holds six numbered rows, each with a "-"
 * button on the left and a "+" button on the right, beneath a one-line status label. The
 * constructor runs InitializeComponent, then SetFonts, then sets the label text. No click handlers
 * are attached here. Exceptions from each step are handed to the exception helper instead of
 * propagating.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Button = System.Windows.Forms.Button;

namespace DRAVEVIO.Robotics.Tps.Controls
{
	/// <summary>
	/// This control contains the Soft Joystick panel
	/// </summary>
	public class TpsJoggingSoftJoystick : TpsControl
	{

		#region Members 	
				
		private Control _group;
		private Label _label;
	    private Label _lb1;
	    private Label _lb6;
	    private Label _lb5;
	    private Label _lb4;
	    private Label _lb3;
	    private Label _lb2;
		private Button _btnRow6Plus;
		private Button _btnRow5Plus;
		private Button _btnRow4Plus;
		private Button _btnRow3Plus;
		private Button _btnRow2Plus;
		private Button _btnRow1Plus;
		private Button _btnRow6Minus;
		private Button _btnRow5Minus;
		private Button _btnRow4Minus;
		private Button _btnRow3Minus;
		private Button _btnRow2Minus;
		private Button _btnRow1Minus;

		#endregion 
			
		#region Constructor
		
		/// <summary>
		/// Construction of the TpsJoggingSoftJoystick
		/// </summary>
		public TpsJoggingSoftJoystick()
		{
            try
            {
				// Must run first because the next two lines use fields that it creates.
				InitializeComponent();
                SetFonts();
                _label.Text = "Unit:= IRB; Motion:= Linear; Group:=1 ; Coord:= World; Tool:= tool0; Wobj:= Wobj0; Payload:= Load0; Joystick Lock:= None; Incremental:= None;";
            }
            catch (Exception _ex)
            {
                Dcl.ExceptionHelp.GenerateException(this, "TpsJoggingSoftJoystick", _ex);
            }
		}

		#endregion 
		
		#region Public and internal methods
				
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (!this.IsDisposed)
				{

				}
				base.Dispose(disposing);
			}
            catch (Exception _ex)
            {
                Dcl.ExceptionHelp.GenerateException(this, "Dispose", _ex);
            }
		}
		
		#endregion 
		
		#region Private methods 
		
		/// <summary>
		/// Construction of all the componenets
		/// </summary>
		private void InitializeComponent()
		{
            try
            {
                this._group = new Control();
                this._lb6 = new System.Windows.Forms.Label();
                this._lb5 = new System.Windows.Forms.Label();
                this._lb4 = new System.Windows.Forms.Label();
                this._lb3 = new System.Windows.Forms.Label();
                this._lb2 = new System.Windows.Forms.Label();
                this._lb1 = new System.Windows.Forms.Label();
                this._btnRow6Plus = new System.Windows.Forms.Button();
                this._btnRow5Plus = new System.Windows.Forms.Button();
                this._btnRow4Plus = new System.Windows.Forms.Button();
                this._btnRow3Plus = new System.Windows.Forms.Button();
                this._btnRow2Plus = new System.Windows.Forms.Button();
                this._btnRow1Plus = new System.Windows.Forms.Button();
                this._btnRow6Minus = new System.Windows.Forms.Button();
                this._btnRow5Minus = new System.Windows.Forms.Button();
                this._btnRow4Minus = new System.Windows.Forms.Button();
                this._btnRow3Minus = new System.Windows.Forms.Button();
                this._btnRow2Minus = new System.Windows.Forms.Button();
                this._btnRow1Minus = new System.Windows.Forms.Button();
                this._label = new System.Windows.Forms.Label();

                //_group Linear
                this._group.Controls.Add(this._lb6);
                this._group.Controls.Add(this._lb5);
                this._group.Controls.Add(this._lb4);
                this._group.Controls.Add(this._lb3);
                this._group.Controls.Add(this._lb2);
                this._group.Controls.Add(this._lb1);
                this._group.Controls.Add(this._btnRow6Plus);
                this._group.Controls.Add(this._btnRow5Plus);
                this._group.Controls.Add(this._btnRow4Plus);
                this._group.Controls.Add(this._btnRow3Plus);
                this._group.Controls.Add(this._btnRow2Plus);
                this._group.Controls.Add(this._btnRow1Plus);
                this._group.Controls.Add(this._btnRow6Minus);
                this._group.Controls.Add(this._btnRow5Minus);
                this._group.Controls.Add(this._btnRow4Minus);
                this._group.Controls.Add(this._btnRow3Minus);
                this._group.Controls.Add(this._btnRow2Minus);
                this._group.Controls.Add(this._btnRow1Minus);
                this._group.Controls.Add(this._label);
                this._group.Size = new System.Drawing.Size(405, 304);
                this._group.Text = "Soft Joystick";

                // _lb6
                this._lb6.Location = new System.Drawing.Point(160, 269);
                this._lb6.Size = new System.Drawing.Size(40, 24);
                this._lb6.Text = "6";

                // _lb5
                this._lb5.Location = new System.Drawing.Point(160, 225);
                this._lb5.Size = new System.Drawing.Size(40, 24);
                this._lb5.Text = "5";

                // _lb4
                this._lb4.Location = new System.Drawing.Point(160, 182);
                this._lb4.Size = new System.Drawing.Size(40, 24);
                this._lb4.Text = "4";

                // _lb3
                this._lb3.Location = new System.Drawing.Point(160, 138);
                this._lb3.Size = new System.Drawing.Size(40, 24);
                this._lb3.Text = "3";

                // _lb2
                this._lb2.Location = new System.Drawing.Point(160, 95);
                this._lb2.Size = new System.Drawing.Size(40, 24);
                this._lb2.Text = "2";

                // _lb1
                this._lb1.Location = new System.Drawing.Point(160, 54);
                this._lb1.Size = new System.Drawing.Size(40, 24);
                this._lb1.Text = "1";

                // _btnRow6Plus
                this._btnRow6Plus.BackColor = System.Drawing.Color.Silver;
                this._btnRow6Plus.Location = new System.Drawing.Point(248, 263);
                this._btnRow6Plus.Size = new System.Drawing.Size(88, 35);
                this._btnRow6Plus.Text = "+";

                // _btnRow5Plus
                this._btnRow5Plus.BackColor = System.Drawing.Color.Silver;
                this._btnRow5Plus.Location = new System.Drawing.Point(248, 220);
                this._btnRow5Plus.Size = new System.Drawing.Size(88, 35);
                this._btnRow5Plus.Text = "+";

                // _btnRow4Plus
                this._btnRow4Plus.BackColor = System.Drawing.Color.Silver;
                this._btnRow4Plus.Location = new System.Drawing.Point(248, 177);
                this._btnRow4Plus.Size = new System.Drawing.Size(88, 35);
                this._btnRow4Plus.Text = "+";

                // _btnRow3Plus
                this._btnRow3Plus.BackColor = System.Drawing.Color.Silver;
                this._btnRow3Plus.Location = new System.Drawing.Point(248, 134);
                this._btnRow3Plus.Size = new System.Drawing.Size(88, 35);
                this._btnRow3Plus.Text = "+";

                // _btnRow2Plus
                this._btnRow2Plus.BackColor = System.Drawing.Color.Silver;
                this._btnRow2Plus.Location = new System.Drawing.Point(248, 91);
                this._btnRow2Plus.Size = new System.Drawing.Size(88, 35);
                this._btnRow2Plus.Text = "+";

                // _btnRow1Plus
                this._btnRow1Plus.BackColor = System.Drawing.Color.Silver;
                this._btnRow1Plus.Location = new System.Drawing.Point(248, 48);
                this._btnRow1Plus.Size = new System.Drawing.Size(88, 35);
                this._btnRow1Plus.Text = "+";

                // _btnRow6Minus
                this._btnRow6Minus.BackColor = System.Drawing.Color.Silver;
                this._btnRow6Minus.Location = new System.Drawing.Point(32, 263);
                this._btnRow6Minus.Size = new System.Drawing.Size(88, 35);
                this._btnRow6Minus.Text = "-";

                // _btnRow5Minus
                this._btnRow5Minus.BackColor = System.Drawing.Color.Silver;
                this._btnRow5Minus.Location = new System.Drawing.Point(32, 220);
                this._btnRow5Minus.Size = new System.Drawing.Size(88, 35);
                this._btnRow5Minus.Text = "-";

                // _btnRow4Minus
                this._btnRow4Minus.BackColor = System.Drawing.Color.Silver;
                this._btnRow4Minus.Location = new System.Drawing.Point(32, 177);
                this._btnRow4Minus.Size = new System.Drawing.Size(88, 35);
                this._btnRow4Minus.Text = "-";

                // _btnRow3Minus
                this._btnRow3Minus.BackColor = System.Drawing.Color.Silver;
                this._btnRow3Minus.Location = new System.Drawing.Point(32, 134);
                this._btnRow3Minus.Size = new System.Drawing.Size(88, 35);
                this._btnRow3Minus.Text = "-";

                // _btnRow2Minus
                this._btnRow2Minus.BackColor = System.Drawing.Color.Silver;
                this._btnRow2Minus.Location = new System.Drawing.Point(32, 91);
                this._btnRow2Minus.Size = new System.Drawing.Size(88, 35);
                this._btnRow2Minus.Text = "-";

                // _btnRow1Minus
                this._btnRow1Minus.BackColor = System.Drawing.Color.Silver;
                this._btnRow1Minus.Location = new System.Drawing.Point(32, 48);
                this._btnRow1Minus.Size = new System.Drawing.Size(88, 35);
                this._btnRow1Minus.Text = "-";

                // _label
                this._label.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10;
                this._label.Location = new System.Drawing.Point(8, 20);
                this._label.Size = new System.Drawing.Size(392, 23);
                this._label.Text = "Unit:= IRB; Motion:= Linear; Group:=1 ; Coord:= World; Tool:= tool0; Wobj:= Wobj0; Payload:= Load0; Joystick Lock:= None; Incremental:= None;";

                this.BackColor = System.Drawing.Color.White;
                this.Controls.Add(this._group);
                this.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font16b;
                this.Size = new System.Drawing.Size(405, 304);
			}
            catch (Exception _ex)
            {
                Dcl.ExceptionHelp.GenerateException(this, "InitializeComponent", _ex);
            }
		}
	
		private void SetFonts()
		{
            try
            {
                // Overrides the Font16b that InitializeComponent set on the whole control. The
                // labels and buttons inside the container set no font of their own, so they pick
                // up Font10 from it.
                _group.Font = TpsFont.Font10;
            }
            catch (Exception _ex)
            {
                Dcl.ExceptionHelp.GenerateException(this, "SetFonts", _ex);
            }
		}
		#endregion 
		
	}
}
