using System;
using System.Windows.Forms;
using System.Drawing;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Dcl;

namespace DRAVEVIO.Robotics.Tps.Controls
{
	/// <summary>
	/// TpsJoggingGroupBox - Custom control.
	/// </summary>
	internal class TpsJoggingGroupBox : TpsControl
	{
		#region Member variables

		/// <summary>
		/// These offsets determine both the frame rectangle and the caption position. The caption
		/// is painted over the top border line, which sits at _offsetY.
		/// </summary>
		private int _offsetY = 10;					//From the top
		private int _textXOffset = 12;				//From the left
		private int _textYOffset = 2;				//From the top
		private Bitmap _bmpOffscreen;
		private Graphics _gxOffScreen;
		private SolidBrush _solidBrush;
		private Pen _pen;
		private Rectangle _rect;
		private Color _borderColor;
		private int _offsetX = 0;					//From the edge
		private Font _font;

		#endregion


		#region Constructor
		
		public TpsJoggingGroupBox()
		{
			try
			{
				_solidBrush = new SolidBrush( Color.Black );
				_pen = new Pen( Color.Black );

				//Init drawing
				InitDrawing();

				//Don't touch
				InitializeComponent();

				_font = TpsFont.Font10b;
				_borderColor = Color.Black;

				Resize += new EventHandler( This_Resize );
			}
			catch(Exception exc)
			{
				Robotics.Dcl.ExceptionHelp.GenerateException( this, "TpsJoggingGroupBox", exc );
			}
		}

		/// <summary>
		/// Private method - initialises variables, images and parameters etc.
		/// </summary>
		private void InitDrawing()
		{
			try
			{
				//Init
				_rect = new Rectangle( ClientRectangle.X + _offsetX, 
									   ClientRectangle.Y + _offsetY, 
									   ClientRectangle.Width - (2 * _offsetX) - 1, 
									   ClientRectangle.Height - _offsetY - 1 );

				BackColor = Color.White;

				if( _bmpOffscreen == null )
				{
					if (ClientSize.Width == 0 || ClientSize.Height == 0)
					{
						// A zero-sized bitmap cannot be created, so a fixed minimum size is used
						// until the control gets a real size.
						_bmpOffscreen = new Bitmap(213, 40);
					}
					else
					{
						_bmpOffscreen = new Bitmap(ClientSize.Width, ClientSize.Height);
					}
				}
				if( _gxOffScreen == null )
				{
					// This runs only when no Graphics exists, so a buffer replaced later must be
					// paired with a new Graphics, as This_Resize does.
					_gxOffScreen = Graphics.FromImage( _bmpOffscreen );
				}
			}
			catch(Exception exc)
			{
				Robotics.Dcl.ExceptionHelp.GenerateException( this, "InitDrawing", exc );
			}
		}

		/// <summary>
		/// Private method - This resize is handled before the Base resize and can be used to resize
		/// parameters etc.
		/// Don't call base.This_Resize, since you'll get an infinite loop
		/// </summary>
		private void This_Resize(object sender, EventArgs e)
		{
			try
			{
				_rect = new Rectangle( ClientRectangle.X + _offsetX, 
									   ClientRectangle.Y + _offsetY, 
									   ClientRectangle.Width - (2 * _offsetX) - 1, 
									   ClientRectangle.Height - _offsetY - 1 );

				if( _bmpOffscreen != null )
				{
					// The old buffer and its Graphics are disposed before replacement, since the
					// buffer must match the new client size.
					_bmpOffscreen.Dispose();
				}
				if( _gxOffScreen != null )
				{
					_gxOffScreen.Dispose();
				}
				//The offscreen buffer is only used for drawing the 
				//group box text and the border, so minimum size is ok when ClientSize = 0 
				if (ClientSize.Width == 0 || ClientSize.Height == 0)
				{
					_bmpOffscreen = new Bitmap(213, 40);
				}
				else
				{
					_bmpOffscreen = new Bitmap(ClientSize.Width, ClientSize.Height);
				}
				// The Graphics is recreated here because the old one drew to the disposed bitmap.
				_gxOffScreen = Graphics.FromImage( _bmpOffscreen );
			}
			catch(Exception exc)
			{
				Robotics.Dcl.ExceptionHelp.HandleException( this, "This_Resize", exc );
			}
		}

		#endregion


		#region Private/Protected methods

		protected override void Dispose( bool disposing )
		{
			try
			{
				// The IsDisposed check keeps a repeated Dispose call from releasing the resources
				// twice.
				if(!IsDisposed)
				{
					if(disposing)
					{
						if( _solidBrush != null )
						{
							_solidBrush.Dispose();
							_solidBrush = null;
						}
						if( _pen != null )
						{
							_pen.Dispose();
							_pen = null;
						}
						if( _bmpOffscreen != null )
						{
							_bmpOffscreen.Dispose();
							_bmpOffscreen = null;
						}
						if( _gxOffScreen != null )
						{
							_gxOffScreen.Dispose();
							_gxOffScreen = null;
						}
					}
					base.Dispose( disposing );
				}
			}
			catch(Exception exc)
			{
				Robotics.Dcl.ExceptionHelp.GenerateException( this, "Dispose", exc );
			}
		}

		private void InitializeComponent() 
		{
		}

		/// <summary>
		/// Private method - Paint the control on the offscreen. 
		/// If this control has custom drawing use this within this method.
		/// OffScreenBuffer should be drawn last.
		/// </summary>
		private void PaintGroupBoxToBuffer()
		{
			try
			{
				//Draw GroupBox
				_pen.Color = _borderColor;
				// The whole client area is cleared first, so nothing from an earlier frame stays
				// in the buffer.
				_solidBrush.Color = base.BackColor;
				_gxOffScreen.FillRectangle( _solidBrush, base.ClientRectangle );
				_gxOffScreen.DrawRectangle( _pen, _rect );

				//Draw caption text
				SizeF textSize = _gxOffScreen.MeasureString( this.Text, _font );
				_solidBrush.Color = base.BackColor;
				// The caption background is filled with 3 px of padding on each side, which cuts a
				// gap in the top border line behind the text.
				_gxOffScreen.FillRectangle( _solidBrush, new Rectangle( _textXOffset, _textYOffset, (int)textSize.Width + 6, (int)textSize.Height ) );
				_solidBrush.Color = base.ForeColor;
				_gxOffScreen.DrawString( this.Text, _font, _solidBrush, _textXOffset + 3, _textYOffset );
			}
			catch(Exception exc)
			{
				Robotics.Dcl.ExceptionHelp.GenerateException( this, "PaintGroupBoxToBuffer", exc );
			}
		}

		/// <summary>
		/// This is left empty on purpose; OnPaint covers the full area from the buffer, which
		/// avoids flicker from a separate background erase.
		/// </summary>
		protected override void OnPaintBackground( PaintEventArgs e )
		{
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			try
			{
				PaintGroupBoxToBuffer();
				// The buffer is drawn in one call so the frame and caption appear together.
				e.Graphics.DrawImage( _bmpOffscreen, 0, 0 );
			}
			catch(Exception exc)
			{
				Robotics.Dcl.ExceptionHelp.HandleException( this, "OnPaint", exc );
			}
		}

		#endregion


		#region Public methods

		#region Obsolete

		/// <summary>
		/// Obsolete as of L16.2.
		/// </summary>
		[ObsoleteAttribute("TpsJoggingGroupBox.OffScreenBuffer is obsolete as of L16.2 " +
			"It is obsolete because it is no longer needed and can be removed without consequence.", false)]
		public Image OffScreenBuffer
		{
			get
			{
				try
				{
					PaintGroupBoxToBuffer();
				}
				catch(Exception exc)
				{
					Robotics.Dcl.ExceptionHelp.GenerateException( this, "get OffScreenBuffer", exc );
				}
				return _bmpOffscreen;
			}
		}

		#endregion Obsolete

		#region Control specific

		public Color BorderColor
		{
			get
			{
				return _borderColor;
			}
			set
			{
				try
				{
					_borderColor = value;

					//It's not enough to update the off screen buffer since I don't know
					//exactly when it is drawn to canvas, so invalidate
					Invalidate();
				}
				catch(Exception exc)
				{
					Robotics.Dcl.ExceptionHelp.GenerateException( this, "set BorderColor", exc );
				}
			}
		}

		#endregion Control specific

		#endregion Public methods
	}
}
