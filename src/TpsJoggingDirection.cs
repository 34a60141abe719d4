using System;
using System.Text;
using System.Drawing;

using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Tps.Resources;

namespace DRAVEVIO.Robotics.Tps.Controls
{
	/// <summary>
	/// TpsJoggingDirection - Custom control.
	/// </summary>
	internal class TpsJoggingDirection : TpsJoggingGroupBox
	{
		#region Member variables

		#region Member variables for directions

		/// <summary>
		/// This hides the base class _offsetY, so the icons start 22 px from the top and the base
		/// frame still uses 10.
		/// </summary>
		private int _offsetY = 22;			//The images are drawn from the top + this offset
		private int _offsetDirImagesToText = 3;
		private int _offsetTextToDirImage = 5;
		private int _offsetDirToDir = 10;
		private TpsJoystickDirectionType _xDirection;
		private TpsJoystickDirectionType _yDirection;
		private TpsJoystickDirectionType _zDirection;

		private TpsResourceManager _tpsRM = new TpsResourceManager();
		private Image _imgLeft;
		private Image _imgRight;
		private Image _imgUp;
		private Image _imgDown;
		private Image _imgClockWise;
		private Image _imgCounterClockWise;
		private Image _imgHorizontalLocked;
		private Image _imgVerticalLocked;
		private Image _imgRotationLocked; 

		private Dcl.Jogging _dclJogging;
		/// <summary>
		/// Index 0 is axis 1, 1 is axis 2 and 2 is axis 3. SetJoystickDirections overwrites these
		/// entries with labels derived from the configuration.
		/// </summary>
		private string[] _directionLetters = new string[3] { "X", "Y", "Z" };

		#endregion

		private System.Drawing.Imaging.ImageAttributes _imageAttribute;
		private SolidBrush _solidBrush;

		#endregion


		#region Constructor

		public TpsJoggingDirection( Dcl.Jogging dclJogging )
		{
			try
			{
				//Init
				_solidBrush = new SolidBrush( this.ForeColor );

				// This must be set before SetJoystickDirections runs below, which reads
				// ActiveMechUnit through it.
				_dclJogging = dclJogging;

				this.Font = TpsFont.Font18b;

				//Load all images
				_imgLeft = _tpsRM.GetImage( "tpu-JoyXNeg32.png" );
				_imgRight = _tpsRM.GetImage( "tpu-JoyXPos32.png" );
				_imgDown = _tpsRM.GetImage( "tpu-JoyYPos32.png" );
				_imgUp = _tpsRM.GetImage( "tpu-JoyYNeg32.png" );
				_imgClockWise = _tpsRM.GetImage( "tpu-JoyZPos32.png" );
				_imgCounterClockWise = _tpsRM.GetImage( "tpu-JoyZNeg32.png" );
				_imgHorizontalLocked = _tpsRM.GetImage( "tpu-LockX32.png" );
				_imgVerticalLocked = _tpsRM.GetImage( "tpu-LockY32.png" );
				_imgRotationLocked = _tpsRM.GetImage( "tpu-LockZ32.png" );

				//Set color attributes on images
				_imageAttribute = new System.Drawing.Imaging.ImageAttributes();
				// Magenta is the colour key, so any magenta pixel in the icons is left out when
				// drawn.
				_imageAttribute.SetColorKey( Color.Magenta, Color.Magenta );

				//Init the positions for joystick
				SetJoystickDirections( JoyStick.GetConfiguration() );
			}
			catch(Exception exc)
			{
				Robotics.Dcl.ExceptionHelp.GenerateException( this, "TpsJoggingDirection", exc );
			}
		}

		#endregion


		#region Private/Protected methods

		protected override void Dispose( bool disposing )
		{
			try
			{
				if(!IsDisposed)
				{
					if(disposing)
					{
						if( _solidBrush != null )
						{
							// The base Dispose frees its own brush, so this subclass brush is
							// disposed here.
							_solidBrush.Dispose();
						}
						if( _imageAttribute != null )
						{
							_imageAttribute.Dispose();
						}
						_dclJogging = null;
					}
					base.Dispose( disposing );
				}
			}
			catch(Exception exc)
			{
				Robotics.Dcl.ExceptionHelp.GenerateException( this, "Dispose", exc );
			}
		}

		protected override void OnPaint( System.Windows.Forms.PaintEventArgs e )
		{
			try
			{
				// The base draws the frame and caption onto the offscreen buffer and copies it
				// first, so the icons and labels drawn after it appear on top.
				base.OnPaint( e );

				//Max 2 axes and rotation mode
				//Draw direction for axis 1 and 2 in the middle and axis 3 to the right (if any)

				//Draw direciton (image and text) for axis 2
				int xStart1 = ( this.ClientRectangle.Width - _imgLeft.Width - _imgUp.Width - _imgClockWise.Width - ( _offsetDirToDir * 2 ) ) / 2;
				Point directionPoint = new Point( xStart1, _offsetY );
				DrawDirection( e, _yDirection, directionPoint, _directionLetters[1] );

				//Draw direction (image and text) for axis 1
				directionPoint.X += _offsetDirToDir + _imgLeft.Width; 
				DrawDirection( e, _xDirection, directionPoint, _directionLetters[0] );

				//Draw direction (image and text) for axis 3
				directionPoint.X += _offsetDirToDir + _imgUp.Width;
				DrawDirection( e, _zDirection, directionPoint, _directionLetters[2] );
			}
			catch(Exception exc)
			{
				Robotics.Dcl.ExceptionHelp.HandleException( this, "OnPaint", exc );
			}
		}

		/// <summary>
		/// Private method - drawing
		/// </summary>
		/// <param name="e">Paint event argument</param>
		/// <param name="dir">Direction</param>
		/// <param name="startPoint">Start point of the image MAX height 32</param>
		/// <param name="directionText">Text e.g. x+ that will be placed under the image</param>
		private void DrawDirection( System.Windows.Forms.PaintEventArgs e, TpsJoystickDirectionType dir, Point startPoint, string directionText )
		{
			try
			{
				Image image = null;
				switch( dir )
				{
					case TpsJoystickDirectionType.Left:
						image = _imgLeft;
						break;
					case TpsJoystickDirectionType.Right:
						image = _imgRight;
						break;
					case TpsJoystickDirectionType.Up:
						image = _imgUp;
						break;
					case TpsJoystickDirectionType.Down:
						image = _imgDown;
						break;
					case TpsJoystickDirectionType.ClockWise:
						image = _imgClockWise;
						break;
					case TpsJoystickDirectionType.CounterClockWise:
						image = _imgCounterClockWise;
						break;
					case TpsJoystickDirectionType.HorizontalLocked:
						image = _imgHorizontalLocked;
						break;
					case TpsJoystickDirectionType.VerticalLocked:
						image = _imgVerticalLocked;
						break;
					case TpsJoystickDirectionType.RotationLocked:
						image = _imgRotationLocked;
						break;
				}
				//If valid image, draw transparent
				if( image != null )
				{
					Rectangle destPosition = new Rectangle( startPoint.X, startPoint.Y, image.Width, image.Height );
					// Drawn through _imageAttribute so magenta pixels in the icons become
					// transparent.
					e.Graphics.DrawImage( image, destPosition, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, _imageAttribute );
				}

				//Normal text drawing
				if( directionText != String.Empty )
				{
					//Fill with new parent background
					_solidBrush.Color = this.ForeColor;
					// Labels are placed under the image using _imgLeft's height for every axis, so
					// all three labels share one baseline.
					e.Graphics.DrawString( directionText, this.Font, _solidBrush, startPoint.X + _offsetTextToDirImage, startPoint.Y + _imgLeft.Height + _offsetDirImagesToText );
				}
			}
			catch( Exception exc )
			{
				Robotics.Dcl.ExceptionHelp.GenerateException( this, "DrawDirection", exc );
			}
		}

		#endregion


		#region Public methods

		/// <summary>
		/// Update current joystick positions. (Tilts the directions)
		/// </summary>
		public void UpDateJoystickDirections()
		{
			try
			{
				SetJoystickDirections( JoyStick.GetConfiguration() );
			}
			catch(Exception exc)
			{
				Robotics.Dcl.ExceptionHelp.GenerateException( this, "UpDateJoystickDirections", exc );
			}
		}

		/// <summary>
		/// Private method - Sets the joystick directions in regard to the current axes configuration.
		/// </summary>
		private void SetJoystickDirections( JoyStick.AxesConfiguration[] axesConfig )
		{
			try
			{
				//Init
				_xDirection = TpsJoystickDirectionType.None;
				_yDirection = TpsJoystickDirectionType.None;
				_zDirection = TpsJoystickDirectionType.None;
				for( int i = 0; i < _directionLetters.Length; i++ )
				{
					_directionLetters[i] = String.Empty;
				}

				//Max three axes
				int axesCount = _dclJogging.ActiveMechUnit.NoOfAxis;

				// The axis count guards each index into axesConfig, so a unit with fewer axes
				// never reads the higher entries.
				if( axesCount > 0 && IsValidLabel( axesConfig[0].Label, axesCount ) )
				{
					//First axis
					if( !axesConfig[0].Locked )
					{
						if( axesConfig[0].Direction == JoyStick.DirectionType.Positive )
						{
							//AxesX Holds right
							_xDirection = TpsJoystickDirectionType.Right;
						}
						else
						{
							_xDirection = TpsJoystickDirectionType.Left;
						}
					}
					else
					{
						//Locked, we could also check LockedDirection if we want
						_xDirection = TpsJoystickDirectionType.HorizontalLocked;
					}
					_directionLetters[0] = GetJoystickDirectionLabels( axesConfig[0].Label );
				}

				if( axesCount > 1 && IsValidLabel( axesConfig[1].Label, axesCount ) )
				{
					//Second axis
					if( !axesConfig[1].Locked )
					{
						if( axesConfig[1].Direction == JoyStick.DirectionType.Positive )
						{
							//AxesY Holds down
							_yDirection = TpsJoystickDirectionType.Down;
						}
						else
						{
							_yDirection = TpsJoystickDirectionType.Up;
						}
					}
					else
					{
						//Locked, we could also check LockedDirection if we want
						_yDirection = TpsJoystickDirectionType.VerticalLocked;
					}
					_directionLetters[1] = GetJoystickDirectionLabels( axesConfig[1].Label );
				}

				if( axesCount > 2 && IsValidLabel( axesConfig[2].Label, axesCount ) )
				{
					//Third axis
					if( !axesConfig[2].Locked )
					{
						if( axesConfig[2].Direction == JoyStick.DirectionType.Positive )
						{
							//AxesZ Holds clockwise
							_zDirection = TpsJoystickDirectionType.ClockWise;
						}
						else
						{
							_zDirection = TpsJoystickDirectionType.CounterClockWise;
						}
					}
					else
					{
						//Locked, we could also check LockedDirection if we want
						_zDirection = TpsJoystickDirectionType.RotationLocked;
					}
					_directionLetters[2] = GetJoystickDirectionLabels( axesConfig[2].Label );
				}
				//Refresh
				Invalidate();
			}
			catch(Exception exc)
			{
				Robotics.Dcl.ExceptionHelp.GenerateException( this, "SetJoystickDirections", exc );
			}
		}

		private bool IsValidLabel( JoyStick.AxesLabel label, int count )
		{
			bool valid = true;
			if( label == JoyStick.AxesLabel.Unknown )
			{
				//Note: takes care of invalid joggings
				valid = false;
			}
			else
			{
				// A numbered axis label is valid only if it does not exceed the active unit's axis
				// count. With 4 axes, Axis5 through Axis12 are rejected, while DirectionX/Y/Z and
				// Rotation still pass.
				if( (int)label >= (int)JoyStick.AxesLabel.Axis1 &&
					(int)label <= (int)JoyStick.AxesLabel.Axis12 &&
					(int)label > count )
				{
					//Caused by joystick configuration mapping an axis to a number that is greater than the number
					//of axes of the selected mech unit.
					valid = false;
				}
			}
			return valid;
		}

		/// <summary>
		/// Private method - Returns the joystick axes label in regard to localization. Used for DirectionTypeX ( x, y, z, 4, 5 or 6 ).
		/// </summary>
		/// <returns>A string that holds a localized reference to the current axes label text. If the current axes
		/// label could not be mapped to a reference, empty string is returned.</returns>
		private string GetJoystickDirectionLabels( JoyStick.AxesLabel enumLabel )
		{
			try
			{
				TpsResourceManager tpsRM = new TpsResourceManager();
				switch( enumLabel )
				{
					case JoyStick.AxesLabel.Unknown:
						return String.Empty;
					case JoyStick.AxesLabel.Axis1:
						return "1";
					case JoyStick.AxesLabel.Axis2:
						return "2";
					case JoyStick.AxesLabel.Axis3:
						return "3";
					case JoyStick.AxesLabel.Axis4:
						return "4";
					case JoyStick.AxesLabel.Axis5:
						return "5";
					case JoyStick.AxesLabel.Axis6:
						return "6";
					case JoyStick.AxesLabel.Axis7:
						return "7";
					case JoyStick.AxesLabel.Axis8:
						return "8";
					case JoyStick.AxesLabel.Axis9:
						return "9";
					case JoyStick.AxesLabel.Axis10:
						return "10";
					case JoyStick.AxesLabel.Axis11:
						return "11";
					case JoyStick.AxesLabel.Axis12:
						return "12";
					case JoyStick.AxesLabel.DirectionX:
						return tpsRM.GetString( "VIEWJOG_TXT_DIRX" );
					case JoyStick.AxesLabel.DirectionY:
						return tpsRM.GetString( "VIEWJOG_TXT_DIRY" );
					case JoyStick.AxesLabel.DirectionZ:
						return tpsRM.GetString( "VIEWJOG_TXT_DIRZ" );
					// Rotation has no label text; only its icon shows.
					case JoyStick.AxesLabel.Rotation:
						return String.Empty;
					default:
						return String.Empty;
				}
			}
			catch( Exception exc )
			{
				Robotics.Dcl.ExceptionHelp.GenerateException( this, "GetJoystickDirectionLabels", exc );
			}
			return String.Empty;
		}

		#endregion
	}
}
