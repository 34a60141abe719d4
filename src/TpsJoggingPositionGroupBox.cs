/*
 * Paints a panel for the active jogging mechanical unit. It shows either a three-column grid of
 * position text taken from a 7-by-3 string matrix, or a single status message when the unit is
 * uncalibrated, deactivated or in position error. The constructor creates the jogging object and
 * sets fonts and layout rectangles, and Resize recomputes those rectangles. Callers fill the
 * matrix column by column through AddColToMatrix and set the state flags. OnPaint renders into a
 * temporary bitmap through DrawPositionLine, which picks DrawPositions or a message, then copies
 * the bitmap to the screen.
 */
using System;

using System.Drawing;
using System.Windows.Forms;


using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Controls
{
	internal class TpsJoggingPositionGroupBox : TpsJoggingGroupBox
	{				
		#region Fields

        private int _paddingTop = 15;
        private int _paddingLeft = 10;
        private int _paddingSpace = 5;
        private int _rowHeight = 20;

        private SolidBrush _solidBrush;
        private Color _textColor = Color.Black;
		private Color _textColorNoRevCounters = Color.Red;
        private Color _coordColor = Color.Blue;
        private Font _font12;
        private Font _font10;
        /// <summary>
        /// Pixel widths of the drawn columns, left to right. Column 1 is right-aligned inside its
        /// width. The array length is also the divisor that turns the 21 matrix cells into 7 rows
        /// per column.
        /// </summary>
        private int[] _colWidth =  {30, 70, 30};

        private bool _mechUnitCalibrated;
        private bool _positionError;
        private bool _mechUnitActivated = true;
        
        private Rectangle _rectBitmap;
        private Rectangle _rectCoord;
        private TpsResourceManager _tpsRM;
        private string _currentCoord;
        /// <summary>
        /// Indexed [row, column]. Cells never written by AddColToMatrix stay null.
        /// </summary>
        private string[,] _textMatrix = new string[7, 3];
        private bool _showPositionText;

		private DRAVEVIO.Robotics.Dcl.Motion.MechUnit _mechUnit;
		private DRAVEVIO.Robotics.Dcl.Jogging		_dclJogging;

		/// <summary>
		/// When set, an active, uncalibrated unit without position error still gets its positions
		/// drawn, in red, instead of a message. Nothing in this class assigns it.
		/// </summary>
		protected bool _bShowPosNoRevCounters;

		#endregion

		#region Properties

        /// <summary>
        /// When false, the coordinate line is not drawn, but the grid still starts below its
        /// 15-pixel band.
        /// </summary>
        public bool ShowPositionText
        {
            get
            { 
                return _showPositionText; 
            }

            set
            {
                _showPositionText = value; 
            }
        }
        
        public string CurrentCoord
        {
            get
            {
                return _currentCoord; 
            }

            set
            {
                _currentCoord = value;
            }
        }

        /// <summary>
        /// Checked before calibration: an active unit with an error shows the error message whether
        /// calibrated or not.
        /// </summary>
        public bool PositionError
        {
            get
            {
                return _positionError;       
            }

            set
            {
                _positionError = value;
            }
        }
        
        public bool MechUnitCalibrated
        {
            get{ return _mechUnitCalibrated;}
            set{ _mechUnitCalibrated = value;}
        }


        /// <summary>
        /// Starts true. When false, the deactivated message replaces everything else regardless of
        /// the other flags.
        /// </summary>
        public bool MechUnitActivated
        {
            get{ return _mechUnitActivated;}
            set{ _mechUnitActivated = value;}
        }


        /// <summary>
        /// The padding setters only store values. The layout rectangles pick them up on the next
        /// Resize, not immediately.
        /// </summary>
        public int PaddingTop
        {
            get {return _paddingTop;}
            set{ _paddingTop = value;}
        }

        public int PaddingLeft
        {
            get {return _paddingLeft;}
            set{ _paddingLeft = value;}
        }

		public int PaddingSpace
		{
			get{ return _paddingSpace; }
			set{ _paddingSpace = value; }
		}

        public int RowHeight
        {
            get{ return _rowHeight;}
            set{ _rowHeight = value;}
        }

        public Color CoordIndicatorColor
        {
            get{ return _coordColor; }
            set{ _coordColor = value; }
        }

        public Color TextColor
        {
            get{ return _textColor; }
            set{ _textColor = value; }
        }

        /// <summary>
        /// Used for both the grid text and the status messages. InitDrawing overwrites any earlier
        /// value during construction.
        /// </summary>
        public Font Font12
        {
            get { return _font12;}
            set { _font12 = value; }
        }


		/// <summary>
		/// Changing the length changes both the number of columns drawn and the rows per column,
		/// which are computed as 21 divided by the length.
		/// </summary>
		public int[] ColumnWidth
		{
			get{ return _colWidth; }
			set{ _colWidth = value; }
		}
		

		#endregion
		
		#region Methods

        public TpsJoggingPositionGroupBox()
        {			
		    try
		    {
			    // The jogging object supplies the active unit. The status of the unit active when
			    // the panel is drawn picks between the two not-calibrated messages.
			    _dclJogging = DRAVEVIO.Robotics.Dcl.Jogging.CreateDclJogging();
				_mechUnit = new DRAVEVIO.Robotics.Dcl.Motion.MechUnit( _dclJogging.ActiveMechUnit );

                this._solidBrush = new SolidBrush(Color.Black);
                // ClientRectangle at this point may not be the final size. This_Resize recomputes
                // the same rectangles whenever the size changes.
                InitDrawing();
				BackColor = Color.White;

				// Hook up events
            this.Resize +=new EventHandler(This_Resize);
			
		    }
		    catch(Exception ex)
		    {
			    // Any failure while building the jogging objects or drawing resources ends up
			    // here, leaving the later fields unset.
			    DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException( this, "TpsJoggingPositionGroupBox", ex );
		    }
        }
			
		protected override void Dispose( bool disposing ) 
		{
			try
			{
				// The IsDisposed guard makes a second Dispose call do nothing, so the owned
				// objects and the brush are released once.
				if (!IsDisposed)
				{
					if( disposing )
					{
						if( _mechUnit != null)
							_mechUnit.Dispose();

						if( _dclJogging != null)
							_dclJogging.Dispose();
						
						if (_solidBrush != null)
							_solidBrush.Dispose();
					}
					base.Dispose( disposing );
				}
			}
			catch(Exception ex)
			{
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException( this, "Dispose", ex );
			}

		}

        private void InitDrawing()
        {
            try
            {
                BackColor = Color.White;
                _font12 = TpsFont.Font12b;
                _font10 = TpsFont.Font10;
                _tpsRM = new TpsResourceManager();
                // Example: a 228 by 227 client area with the default padding gives a bitmap
                // rectangle of 10,15 sized 208 by 197 and a coordinate band of 10,15 sized 218 by
                // 15.
                _rectBitmap = new Rectangle(_paddingLeft, _paddingTop,
                    ClientRectangle.Width - 2 * _paddingLeft, ClientRectangle.Height - 2 * _paddingTop);
                _rectCoord = new Rectangle(_paddingLeft, _paddingTop, ClientRectangle.Width - _paddingLeft, 15);
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException( this, "InitDrawing", ex);
            }
        }

        private void This_Resize(object sender, EventArgs e)
        {
            try
            {
                _rectBitmap = new Rectangle(_paddingLeft, _paddingTop,
                    ClientRectangle.Width - 2 * _paddingLeft, ClientRectangle.Height - 2 * _paddingTop);
                _rectCoord = new Rectangle(_paddingLeft, _paddingTop, ClientRectangle.Width - _paddingLeft, 15);
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.HandleException(this, "This_Resize", ex );
            }
        }

        private void DrawPositions(Graphics gxOffScreen, PaintEventArgs e, Color posColor)
        {
            try
            {
                int padding = _paddingLeft;
                int rowpos = _paddingTop;
								
                // The single shared brush is recoloured before each use, first for the coordinate
                // text and then for every cell.
                _solidBrush.Color = _coordColor;
                if (_showPositionText)
                {
                    gxOffScreen.DrawString(_currentCoord, _font10, _solidBrush, _rectCoord);
                }
                for (int j=0; j<_colWidth.Length; j++)
                {
					// Each column restarts just below the coordinate band. With defaults, rows
					// land at y = 30, 50, …, 150.
					rowpos = _rectCoord.Y + _rectCoord.Height ;
					for (int k = 0; k < _textMatrix.Length / _colWidth.Length; k++)
					{
						Rectangle rect = new Rectangle(padding, rowpos, _colWidth[j], _rowHeight);
						if (j==1)
						{
							// Right align the position column
							SizeF size = e.Graphics.MeasureString(_textMatrix[k, j], _font12);
							// Example: column 1 starts at 10 + 30 = 40 and is 70 wide. Text
							// measuring 40 pixels gets X = 40 + 70 - 40 - 5 = 65, ending 5 pixels
							// before the column edge at 110. The measurement uses the screen
							// Graphics from the paint event.
							rect.X = padding + _colWidth[j] - (int)size.Width - _paddingSpace;
						}
						_solidBrush.Color = posColor;
						gxOffScreen.DrawString(_textMatrix[k, j], _font12, _solidBrush, rect.X, rect.Y);
						rowpos += _rowHeight;
                    }
                    padding += _colWidth[j];
                }
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException( this, "DrawPositions", ex);
            }
        }

        private void DrawPositionLine(Graphics gxOffScreen, PaintEventArgs e)
        {
            try
            {
                int padding = 0;
                int rowpos = 0;
                
				padding = _paddingLeft;
                rowpos = _paddingTop;
                _solidBrush.Color = BackColor;
				
				// The inherited OffScreenBuffer image is laid down at the origin first, so text is
				// drawn over it rather than over the empty new bitmap.
				gxOffScreen.DrawImage(OffScreenBuffer, 0, 0);

				// Exactly one branch runs. Calibrated with no error shows the grid; uncalibrated
				// with no error shows red grid or message; error shows the error text; not
				// activated shows the deactivated text.
				if( _mechUnitCalibrated && _mechUnitActivated && !_positionError  )
                {
                    // Draw coord and the values in the matrix
                    DrawPositions(gxOffScreen, e, _textColor);
                }
				else if(!_mechUnitCalibrated && _mechUnitActivated && !_positionError ) 
				{
					if( _bShowPosNoRevCounters )
					{
						DrawPositions(gxOffScreen, e, _textColorNoRevCounters);
					}
					else
					{
						string s;
						// "The Update revolution counter must be performed on this mechunit" 
						if(DRAVEVIO.Robotics.Dcl.Motion.MechUnit.GetMechUnitStatus(_dclJogging.ActiveMechUnit) == DRAVEVIO.Robotics.Dcl.Motion.MechUnitStatus.UpdateRevolutionCounterMissing )
						{
                    		s = _tpsRM.GetString("VIEWJOG_TXT_NOTREVCOUNTUPDATED");
						}
						else
						{
							//The uncalibrated mechanical unit {0} can not be activated for jogging
                    		s = _tpsRM.GetString("VIEWJOG_TXT_MECHUNITNOTCALIBRATED");
						}
						
                        Rectangle rect;
                    
                        // Only the rectangle's position is used. The message is drawn unclipped
                        // starting at the top-left padding.
                        rect = new Rectangle(padding, rowpos, 0, 0);
                        _solidBrush.Color = _textColor;
                        gxOffScreen.DrawString(s, _font12, _solidBrush, rect.X, rect.Y);
					}
				}
				else if(_mechUnitActivated && _positionError)
				{
                    // "Error in position data: the cooordinate system cannot be displayed \n";
                    string s = _tpsRM.GetString("VIEWJOG_TXT_POSERROR");
                    Rectangle rect;
                    
                    rect = new Rectangle(padding, rowpos, 0, 0);
                    _solidBrush.Color = _textColor;
                    gxOffScreen.DrawString(s, _font12, _solidBrush, rect.X, rect.Y);
				}
				else if(!_mechUnitActivated)
				{
					string s = _tpsRM.GetString( "VIEWJOG_TXT_DEACTIVATED" );
					Rectangle rect;
                    
					rect = new Rectangle(padding, rowpos, 0, 0);
					_solidBrush.Color = _textColor;
					gxOffScreen.DrawString(s, _font12, _solidBrush, rect.X, rect.Y);
				}
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException( this, "DrawPositionLine", ex);
            }
        }
		
		/// <summary>
		/// Any dialog result other than Yes switches the jogging motion mode to base coordinates.
		/// </summary>
		private void _dclmessage( object sender, DRAVEVIO.Robotics.Tps.Windows.Forms.MessageBoxEventArgs e)
		{
			if (e.DialogResult == DialogResult.Yes)
				return;
           
            _dclJogging.ActiveMotionMode = DRAVEVIO.Robotics.Dcl.Motion.MotionModeType.BaseCoordinate;
		}

        /// <summary>
        /// Left empty so the background is not erased before OnPaint copies a full-size bitmap over
        /// the control.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

		protected override void OnPaint(PaintEventArgs e)
		{
			Bitmap OffScreenBitmap = null;
            Graphics OffScreenGraphics = null;
			//Create off-screen bitmap and graphics
            try
            {
                // A Bitmap cannot have zero width or height, so a zero-sized control falls back to
                // a fixed 228 by 227 bitmap instead of throwing.
                if( Width == 0 || Height == 0)
					OffScreenBitmap = new Bitmap( 228, 227 );
				else
					OffScreenBitmap = new Bitmap( Width, Height );

				OffScreenGraphics = Graphics.FromImage(OffScreenBitmap);
				DrawPositionLine(OffScreenGraphics, e);  // Call own drawing method, passing off-screen graphics
				// Only this one copy touches the screen, after all drawing into the bitmap is
				// finished.
				e.Graphics.DrawImage(OffScreenBitmap, 0, 0);   // Copy off-screen bitmap to screen
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.HandleException(this, "OnPaint", ex);
            }
            finally
            {
				// Dispose of the off-screen bitmap and graphics
				if( OffScreenBitmap != null)
				{
					OffScreenBitmap.Dispose();
					OffScreenBitmap = null;
				}

				if( OffScreenGraphics != null)
				{
					OffScreenGraphics.Dispose();
					OffScreenGraphics = null;
				}
            }
		}

        /// <summary>
        /// Writes col[i] into row i of column colIndex. More than 7 entries, or a colIndex outside
        /// 0–2, throws part-way, after earlier entries are already stored. Nothing is repainted
        /// here; the text appears on the next paint.
        /// </summary>
        public void AddColToMatrix(int colIndex, string[] col)
        {
            try
            {
                for (int i = 0; i < col.Length; i++)
                {
                    _textMatrix[i, colIndex] = col[i];
                }
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException( this, "AddColToMatrix", ex);
            }
        }
        #endregion

    }
}
