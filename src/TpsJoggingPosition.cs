/*
 * Shows the live position of the active mechanical unit on a jogging panel as a three-column table
 * of labels, values and units. A one-shot thread-pool timer drives the polling. Activate arms it,
 * and each TimerTick calls DclUpdate, which reads either a robtarget (linear, reorient and tool
 * modes) or joint values, sets the status flags, re-arms the timer at 300 ms or 5000 ms and
 * invalidates. The next paint runs UpdatePosition, which formats the stored readings according to
 * the current TpsJoggingPositionFormat. The format dialog, the unit-change event and
 * InSystemFailure stop, restart or rebuild this state.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Tps;
using DRAVEVIO.Robotics.Tps.Controls.Jogging;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Controls
{
	/// <summary>
	/// The base group box draws the table; this class fills its columns through AddColToMatrix and
	/// sets the layout properties the base reads.
	/// </summary>
	internal class TpsJoggingPosition : TpsJoggingPositionGroupBox
	{
		/// <summary>
		/// Re-arm delay between position reads while the unit is active and reads succeed.
		/// </summary>
		private const int _pollTime = 300; //ms
		/// <summary>
		/// Slower re-arm delay used while the unit is deactivated or after a read has failed.
		/// </summary>
		private const int _errorPolltime = 5000; //ms
		/// <summary>
		/// Row count of the table: seven rows fit three translation values plus four quaternion
		/// values, or up to seven axes.
		/// </summary>
		private const int dimension = 7;
		private const string _BASE_URL = "/CONFIG/MOC/SINGLE_TYPE/";
		private const string _SINGLE_TYPE = "/mechanics";
		private const string mm = "mm";
		
		private TpsResourceManager _tpsRM = new TpsResourceManager();
		/// <summary>
		/// The constructor allocates the 3x3 array and zeroes it; its argument is not read, and
		/// default(Rot_matrix) would leave the array null.
		/// </summary>
		internal struct Rot_matrix
		{
			public double[,] a;
			public Rot_matrix(double def)
			{
				a = new double[3,3];
				a[0,0] = 0;
				a[0,1] = 0;
				a[0,2] = 0;
				a[1,0] = 0;
				a[1,1] = 0;
				a[1,2] = 0;
				a[2,0] = 0;
				a[2,1] = 0;
				a[2,2] = 0;
			}
		}
		/// <summary>
		/// Quaternion with u0 as the scalar part, filled from Rot.Q1 to Q4 in that order.
		/// </summary>
		internal struct Quaternion
		{
			public double u0;
			public double u1;
			public double u2;
			public double u3;

		}
		/// <summary>
		/// Polling goes on only while this is set: DclUpdate and TimerTick re-arm the timer just
		/// when it is true, so clearing it ends the chain of ticks.
		/// </summary>
		bool _bPollPosActivated = false;

		private System.ComponentModel.Container components;

		/// <summary>
		/// Every arming uses an infinite period, so a further tick happens only if something
		/// re-arms the timer.
		/// </summary>
		System.Threading.Timer _timer;
		System.Threading.TimerCallback timerDelegate;

		/// <summary>
		/// Graphics of this control, used by MeasureString in the width-limited FormatNumber
		/// overload and disposed in Dispose.
		/// </summary>
		System.Drawing.Graphics gFormatNumber;

		private Rectangle _redrawRect;

		private TpsJoggingButton _btnPositionFormat;
		private Dcl.Jogging _dclJogging;
		private Dcl.Controller _dclController;
		private Dcl.Motion.MechUnit _activeMechUnit;
		private Dcl.Motion.MotionModeType _currentMotionMode;
		/// <summary>
		/// Set after each successful read and by Activate; OnPaint clears it and rebuilds the
		/// table, so formatting runs at most once per flagged reading.
		/// </summary>
		private bool _updatePosition = false;
		/// <summary>
		/// Last robtarget read in linear, reorient or tool mode; the other modes read into
		/// _jointValues instead.
		/// </summary>
		private RobTarget _rTarget;
		private JointState[] _jointStates = new JointState[dimension];
		private float[] _jointValues = new float[dimension];
		/// <summary>
		/// One status per axis of the active unit, rebuilt by UpdateAxisStatusArray; its length
		/// bounds the joint loops in UpdatePosition.
		/// </summary>
		private MechUnitStatus[] _axisStatus = null;
		private string[] _axisMode = null;

		private TpsJoggingPositionFormat _positionFormat;
		/// <summary>
		/// Values above this are written in exponent notation instead of the requested format.
		/// </summary>
		private int _largeNr = 9999999;
		/// <summary>
		/// Set when a single-type unit reports a cartesian position format; the short-axis path in
		/// UpdatePosition then shows cartesian units.
		/// </summary>
		private bool _showSingleAsCartesian = false;
		private string _strUnitDegrees;
		private string _strUnitRadians;

		private string[] Labels = new string[dimension];
		private string[] Values = new string[dimension];
		private string[] Units = new string[dimension];

		/// <summary>
		/// en-US number format, so values use '.' as the decimal separator whatever the panel
		/// culture; each constructor reassigns it.
		/// </summary>
		internal static System.Globalization.NumberFormatInfo NFI_US;

		/// <summary>
		/// Starts at 6 and changes only in UpDateTpsJoggingPosition; below 6, UpdatePosition blanks
		/// the unused rows.
		/// </summary>
		private int _numberOfAxis = 6;
		private bool _showPositionFormatBtn = true;
		public TpsViewJogging _tpsctrlJogging = null;
		public TpsJoggingProperties _tpsJoggingproperty;

		internal TpsJoggingPosition(Dcl.Jogging dclJogging, Dcl.Controller dclController)
		{
			try
			{
				_dclJogging = dclJogging;
				_dclController = dclController;

				// Must exist before InitializeComponent, which reads its coordinate system for the
				// caption.
				_positionFormat = new TpsJoggingPositionFormat();

				InitFrequentStrings();
				InitializeComponent();
                
				NFI_US = (new System.Globalization.CultureInfo("en-US", false)).NumberFormat;
				Font = TpsFont.Font12;
				gFormatNumber = CreateGraphics();
				SetProperties();
				// The rectangle is inset by both margins only when that still leaves a positive
				// size; otherwise the full size is used from the padding offset.
				if(Width > 2*PaddingLeft && Height > 2*PaddingTop)
				{
					_redrawRect = new Rectangle(PaddingLeft, PaddingTop, Width - 2*PaddingLeft, Height - 2*PaddingTop);
				}
				else
				{
					_redrawRect = new Rectangle(PaddingLeft, PaddingTop, Width, Height);
				}

				// The first joint read and the axis status fill the arrays before any paint can
				// format them.
				_activeMechUnit = new Dcl.Motion.MechUnit(_dclJogging.ActiveMechUnit);
				_activeMechUnit.GetJointValues(_jointValues, _jointStates);
				UpdateAxisStatusArray();
				_axisMode = TpsJoggingStructures.AxisMode(_axisStatus);

				_dclJogging.ActiveMechUnitChanged += new EventHandler(_dclJogging_ActiveMechUnitChanged);

				timerDelegate = new System.Threading.TimerCallback(TimerTick);
				// Created with an infinite due time, so no tick fires until Activate arms it.
				_timer        = new System.Threading.Timer(timerDelegate, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

				ABBinit();
				
			}
			catch (GeneralException Ex)
			{
				ExceptionHelp.ReThrowException(this, "TpsJoggingPosition", Ex);
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "TpsJoggingPosition", Ex);
			}
		}

		internal TpsJoggingPosition(TpsViewJogging tpsViewJogging, DRAVEVIO.Robotics.Dcl.Jogging dclJogging, Dcl.Controller dclController) : this(dclJogging, dclController)
		{
			try
			{
				_tpsctrlJogging = tpsViewJogging;
			}
			catch (GeneralException Ex)
			{
				ExceptionHelp.ReThrowException(this, "TpsJoggingPosition", Ex);
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "TpsJoggingPosition", Ex);
			}
		}

		///
		/// Dispose
		///
		protected override void Dispose (bool disposing)
		{
			try
			{
				// This guard makes a second Dispose call do nothing, including the base call.
				if (!IsDisposed)
				{
					if (disposing)
					{
						// Unsubscribing stops the jogging object from calling back into a disposed
						// control.
						_dclJogging.ActiveMechUnitChanged -= new EventHandler(_dclJogging_ActiveMechUnitChanged);

						if (components != null)
						{
							components.Dispose();
						}

						if (_timer != null)
						{
							_timer.Dispose();
						}
						if(_btnPositionFormat != null)
						{
							_btnPositionFormat.Dispose();
						}
						if(gFormatNumber != null)
						{
							gFormatNumber.Dispose();
						}

						if(_activeMechUnit != null)
						{
							_activeMechUnit.Dispose();
							// Nulled so that later code sees no unit rather than a disposed one.
							_activeMechUnit = null;
						}
					}
					base.Dispose(disposing);
				}
			}
			catch (GeneralException Ex)
			{
				ExceptionHelp.ReThrowException(this, "Dispose", Ex);
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "Dispose", Ex);
			}
		}

		/// <summary>
		/// Required method for designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			try
			{
				Text = _tpsRM.GetString("VIEWJOG_TXT_POS");
                
				_btnPositionFormat = new TpsJoggingButton();

				_btnPositionFormat.Location = new Point(10, 175);
				_btnPositionFormat.Size     = new Size(213, 40);
				_btnPositionFormat.Text     = _tpsRM.GetString("VIEWJOG_FORMAT_POS");
				_btnPositionFormat.Click   += new EventHandler(BtnPositionFormat_Click);
				Controls.Add(_btnPositionFormat);

				CurrentCoord = _tpsRM.GetString("VIEWJOG_TXT_POSCOORD") + _positionFormat.CoordinateSystemProp.ToString();
				BackColor    = Color.White;
				Size = new Size (235, 265);
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "InitializeComponent", Ex);
			}
		}

		private void ABBinit()
		{
			_btnPositionFormat.Name = "JogPosPosForBtn";
		}

		/// <summary>
		/// Rebuilds _axisStatus with one entry per axis of the current unit. Callers then derive
		/// _axisMode from it, so both must be refreshed together after the unit changes.
		/// </summary>
		public void UpdateAxisStatusArray()
		{
			try
			{
				_axisStatus = null;
				_axisStatus = new MechUnitStatus[_activeMechUnit.Axes.Count];
				for (int i = 0; i < _axisStatus.Length; i++)
				{
					_axisStatus[i] = Axis.GetAxisStatus(_activeMechUnit.Axes[i]);
				}
			}
			catch (GeneralException Ex)
			{
				ExceptionHelp.ReThrowException(this, "UpdateAxisStatusArray", Ex);
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "UpdateAxisStatusArray", Ex);
			}
		}

		// These strings don't change, so might as well do this to avoid some run-time lookups.
		private void InitFrequentStrings()
		{
			try
			{
				_strUnitDegrees = _tpsRM.GetString("VIEWJOG_TXT_DEG");
				_strUnitRadians = _tpsRM.GetString("VIEWJOG_TXT_RAD");
			}
			catch (GeneralException Ex)
			{
				ExceptionHelp.ReThrowException(this, "InitFrequentStrings", Ex);
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "InitFrequentStrings", Ex);
			}
		}

		private void SetProperties()
		{
			try
			{
				// Widths of the label, value and unit columns; Tool mode widens the first to 70
				// and OnPaint sets it back to 40.
				int[] arrWidth = new int[] {40, 125, 50};
			    
				PaddingTop      = 15;
				PaddingLeft     = 10;
				ColumnWidth     = arrWidth;
				TextColor            = Color.Black;
				CoordIndicatorColor  = Color.Blue;
				BackColor            = Color.White;
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "SetProperties", Ex);
			}
		}

		/// <summary>
		/// Reads the position for the current motion mode into _rTarget or _jointValues, then
		/// records the calibration and error flags. It re-arms the timer when polling is on and
		/// invalidates so that OnPaint formats the result. It runs on the timer thread from
		/// TimerTick and on the UI thread from UpDateTpsJoggingPosition and FormatDlg_Closed.
		/// </summary>
		private void DclUpdate()
		{
			try
			{
				bool calibrated = false;
				if (!_activeMechUnit.Activated)
				{	
					MechUnitActivated= false;
					// Polling goes on at the slower rate, so a reactivation is seen.
					if(_bPollPosActivated)
					{
						ChangeTimer(_errorPolltime);
					}
					// Repaints so the panel shows the deactivated state; _updatePosition is left
					// as it was.
					Invalidate();
					return;
				}
				MechUnitActivated = true;
				_currentMotionMode = _dclJogging.ActiveMotionMode;
				
				// Cartesian modes read a robtarget in the chosen coordinate system; every other
				// mode reads joint values.
				if( _currentMotionMode == Dcl.Motion.MotionModeType.Linear || 
					_currentMotionMode == Dcl.Motion.MotionModeType.Reorient || 
					_currentMotionMode == Dcl.Motion.MotionModeType.Tool )
				{
					calibrated = _dclJogging.GetPosition(out _rTarget, _positionFormat.CoordinateSystemProp);
					_bShowPosNoRevCounters = false;
				}
				else
				{
					int retVal = _activeMechUnit.GetJointValues (_jointValues, _jointStates);
					// Calibrated only when the return is exactly 294912. A return of 299010
					// selects the no-revolution-counter display instead, and any other value
					// leaves both false.
					calibrated = (retVal == 294912);
					_bShowPosNoRevCounters = (retVal == 299010);
				}
				MechUnitCalibrated = calibrated;
				PositionError = false;
				_updatePosition = true;
				
				if(_bPollPosActivated)
				{
					// With PositionError just cleared and the unit activated, this takes the 300
					// ms branch.
					if (!PositionError && MechUnitActivated)
					{
						ChangeTimer(_pollTime);
					}
					else
					{
						ChangeTimer(_errorPolltime);
					}
				}
				Invalidate();
			}
			catch (GeneralException Ex)
			{
				ExceptionHelp.ReThrowException(this, "DclUpdate", Ex);
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "DclUpdate", Ex);
			}
		}

		// Threaded - be careful while accessing member variables!
		private void TimerTick(object state)
		{
			// Runs on a thread-pool thread, and the exception type decides whether polling goes
			// on. A sysfail reject is only traced, a GeneralException marks a position error and
			// keeps polling at 5000 ms, and any other exception stops polling through Deactivate.
			try
			{
				DclUpdate();
				
				// Only the three-argument constructor sets this; with the two-argument one this
				// step is skipped.
				if(_tpsctrlJogging != null)
				{
					_tpsctrlJogging.UpdateLeadThroughStatus();
				}
			}	
			catch (SysfailRejectException Ex)
			{
				ExceptionHelp.TraceHandledSystemExceptions(this, "TimerTick", Ex);
			}
			catch (GeneralException Ex)
			{
				// The panel shows the position error and polling goes on at the slower rate.
				PositionError = true;
				if(_bPollPosActivated)
				{
					ChangeTimer(_errorPolltime);
				}
				Invalidate();
				ExceptionHelp.TraceHandledSystemExceptions(this, "TimerTick", Ex);
			}
			catch(Exception Ex)
			{
				Deactivate();	
				ExceptionHelp.HandleException(this, "TimerTick", Ex);
			}
		}

		public void UpDateTpsJoggingPosition()
		{
			// Refreshes the axis count and the single-unit display choice from the active unit,
			// then reads the position at once.
			try
			{
				_numberOfAxis = _dclJogging.ActiveMechUnit.NoOfAxis;
                
				if (_dclJogging.ActiveMechUnit.Type == DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnitType.Single)
				{
					// A single unit in cartesian format shows cartesian units and hides the format
					// button, since the coordinate system does not apply.
					if(_activeMechUnit.PositionFormat == Dcl.Motion.JointState.CARTESIAN)
					{
						_showSingleAsCartesian  = true;
						_showPositionFormatBtn  = false; // coordinate system is not relevant
					}
					else
					{
						_showSingleAsCartesian  = false;
						_showPositionFormatBtn  = true;
					}
				}
				else
				{
					_showSingleAsCartesian  = false;
					_showPositionFormatBtn  = true;
				}
				DclUpdate();
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "UpDateTpsJoggingPosition", Ex);
			}
		}

		///<summary>
		/// Creates the items that are to be displayed. It is a workaround to reuse
		/// a standard Jogging Position control in Single_As_Cartesian mode.
		///</summary>
		protected void UpdatePosition ()
		{
			// Called from OnPaint and FormatDlg_Closed on the UI thread, using whatever DclUpdate
			// last stored. Each call starts from blank Labels, Values and Units, so rows left over
			// from a longer layout do not show.
			try
			{
				ShowPositionText = false;

				for (int i=0; i < Values.Length; i++)
				{
					Labels[i] = Values[i] = Units[i] = string.Empty;
				}
				RobTarget rTarget = _rTarget;
				// An inactive unit leaves the table blank and hides the format button.
				if (!MechUnitActivated)
				{
					_btnPositionFormat.Visible = false;
					return;
				}
				else
				{
					_btnPositionFormat.Visible = _showPositionFormatBtn;
				}
				if( _currentMotionMode == Dcl.Motion.MotionModeType.Linear || 
					_currentMotionMode == Dcl.Motion.MotionModeType.Reorient )
				{
					ShowPositionText = true;
					Values[0] = FormatNumber(rTarget.Trans.X, "0.00");
					Values[1] = FormatNumber(rTarget.Trans.Y, "0.00");
					Values[2] = FormatNumber(rTarget.Trans.Z, "0.00");
					// Euler rows show x, y and z, then three angles in z, y, x order. Example:
					// quaternion (0.7071, 0, 0, 0.7071) gives z = 90, y = 0 and x = 0, so rows 3
					// to 5 show 90.00, 0.00, 0.00 in degrees, or 1.57080, 0.00000, 0.00000 in
					// radians.
					if(_positionFormat.OrientationProp == TpsJoggingPositionFormat.Orientation.Euler)
					{
						double[] euler = new double[3];
						
						Quaternion q   = new Quaternion ();
						q.u0 = rTarget.Rot.Q1;
						q.u1 = rTarget.Rot.Q2; 
						q.u2 = rTarget.Rot.Q3; 
						q.u3 = rTarget.Rot.Q4;
						quaternion_to_euler_zyx(q, out euler[0], out euler[1], out euler[2]);

						if(_positionFormat.AngleUnitProp == TpsJoggingPositionFormat.AngleUnit.Degrees)
						{
							for (int i=0 ; i<3 ; i++)
							{
								Values[3+i] = FormatNumber(euler[i], "0.00");
							}
							AddColToMatrix(0, TpsJoggingStructures.EulerMode());
							AddColToMatrix(1, Values);
							AddColToMatrix(2, TpsJoggingStructures.EulerUnitsDegrees());
							
						}
						else
						{
							for (int i=0 ; i<3 ; i++)
							{
								// quaternion_to_euler_zyx returns degrees, so the radian display
								// converts them back.
								Values[3+i] = FormatNumber((euler[i] * Math.PI / 180.0), "0.00000");
							}
							AddColToMatrix(0, TpsJoggingStructures.EulerMode());
							AddColToMatrix(1, Values);
							AddColToMatrix(2, TpsJoggingStructures.EulerUnitsRadians());
						}
					}
					else // cartesian mode
					{
						// Quaternion form fills all seven rows, which is why dimension is seven.
						Values[3] = FormatNumber(rTarget.Rot.Q1, "0.00000");
						Values[4] = FormatNumber(rTarget.Rot.Q2, "0.00000");
						Values[5] = FormatNumber(rTarget.Rot.Q3, "0.00000");
						Values[6] = FormatNumber(rTarget.Rot.Q4, "0.00000");
						AddColToMatrix(0, TpsJoggingStructures.CartesianMode());
						AddColToMatrix(1, Values);
						AddColToMatrix(2, TpsJoggingStructures.CartesianUnits());
					}
				}
				else if( _currentMotionMode == Dcl.Motion.MotionModeType.Tool ) // Arm angle "joint"
				{
					// Tool mode shows one row, the first external axis value labelled as arm
					// angle, with a widened column and a smaller font that OnPaint restores
					// afterwards.
					float eAxisVal = (float)rTarget.Extax.Eax_a;					
					if(_positionFormat.AngleUnitProp == TpsJoggingPositionFormat.AngleUnit.Degrees)
					{
						Values[0] = FormatNumber(eAxisVal, "0.00");
					}
					else
					{
						Values[0] = FormatNumber((eAxisVal * Math.PI / 180.0), "0.0000");
					}
					// A one-entry state array, so GetUnits writes only Units[0] with the degree or
					// radian text.
					JointState[] jointStates = { JointState.DEGREES };
					ColumnWidth[0]= 70;
					Font12 = TpsFont.Font10b;
					Labels[0] = _tpsRM.GetString("VIEWJOG_TXT_ARM_ANGLE");
					AddColToMatrix(0, Labels);
					AddColToMatrix(1, Values);
					AddColToMatrix(2, GetUnits(jointStates));
				}
				else // joint mode
				{
					if (_positionFormat.AnglesProp == TpsJoggingPositionFormat.Angles.Revolutions)
					{
						float cumDeg = 0;
						for (int i=0 ; i<_axisStatus.Length ; i++)
						{
							cumDeg = _jointValues[i] / 360;	// Cumulated Degrees
							
							bool bPosIsToBig = false;
							string f1 = FormatNumber((double) cumDeg, "######", 7, ref bPosIsToBig);
							string f2 = "0.0";
							// When the turn count had to be shortened to exponent form, the
							// remainder drops its decimal.
							if (bPosIsToBig) 
							{
								f2 = "###";
							}
							
							if(_positionFormat.AngleUnitProp == TpsJoggingPositionFormat.AngleUnit.Degrees)
							{
								Values[i] = f1 + "@" + ((_jointValues[i] % 360).ToString(f2));
							}
							else
							{
								Values[i] = f1 + "@" + (((_jointValues[i] % 360) * Math.PI / 180.0).ToString(f2));
							}
						}
					}
					else
					{
						// Values holds seven entries, so these loops stay within it only while the
						// unit has at most seven axes.
						for (int i=0 ; i<_axisStatus.Length ; i++)
						{
							Values[i] = string.Empty;
							// Axes with undefined status keep an empty value.
							if (_axisStatus[i] != MechUnitStatus.Undefined)
							{
								if(_positionFormat.AngleUnitProp == TpsJoggingPositionFormat.AngleUnit.Degrees)
								{
									Values[i] = FormatNumber(_jointValues[i], "0.00");
								}
								else
								{
									// Radian conversion applies only to axes reported in degrees;
									// other axes are shown as read, with one decimal.
									if(_jointStates[i] == JointState.DEGREES)
									{
										Values[i] = FormatNumber((_jointValues[i] * Math.PI / 180.0), "0.00000");
									}
									else
									{
										Values[i] = FormatNumber(_jointValues[i], "0.0");
									}
								}
							}
						}
					}
					// Six or more axes use the full seven-row columns. Fewer axes fill only the
					// first _numberOfAxis rows of each column and leave the rest as empty strings.
					if (_numberOfAxis >= 6)
					{
						AddColToMatrix(0, _axisMode);
						AddColToMatrix(1, Values);
						AddColToMatrix(2, GetUnits(_jointStates));
					}
					else
					{
						string[] tmp   = new string[dimension] {string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty};
						for (int i=0; i<_numberOfAxis; i++ )
						{
							tmp[i] = _axisMode[i];
						}
						AddColToMatrix(0, tmp);
						for (int i=0; i<_numberOfAxis; i++ )
						{
							tmp[i] = Values[i];
						}
						AddColToMatrix(1, tmp);
						string[] units;
						if (_showSingleAsCartesian)
						{
							units = TpsJoggingStructures.CartesianUnits();
						}
						else
						{
							units = GetUnits(_jointStates);
						}
						for (int i=0; i<_numberOfAxis; i++ )
						{
							tmp[i] = units[i];
						}
						AddColToMatrix(2, tmp);
					}
				}
			}
			catch (GeneralException Ex)
			{
				ExceptionHelp.ReThrowException(this, "UpdatePosition", Ex);
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "UpdatePosition", Ex);
			}
		}
		
		/// <summary>
		/// Maps each joint state to "mm", the degree or radian text, or an empty string, and
		/// returns the shared Units field itself. The field is replaced by a larger array only when
		/// more states are passed than it holds; entries past the given length keep their earlier
		/// contents.
		/// </summary>
		private string[] GetUnits(JointState[] jointStates)
		{
			try
			{
				string strAng;
				if(_positionFormat.AngleUnitProp == TpsJoggingPositionFormat.AngleUnit.Degrees)
				{
					strAng = _strUnitDegrees;
				}
				else
				{
					strAng = _strUnitRadians;
				}

				int size = jointStates.Length;
				if(size > Units.Length)
				{
					Units = new string[size];
				}

				for (int i=0 ; i<size ; i++)
				{
					switch(jointStates[i])
					{
						case JointState.MILLIMETERS : Units[i] = mm; break;
						case JointState.DEGREES : Units[i] = strAng; break;
						default :	Units[i] = string.Empty; break;
					}
				}
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "GetUnits", Ex);
			}
			return Units;
		}

		/// <summary>
		/// Values within 0.0001 of zero return the format string itself, so "0.00" prints as 0.00
		/// and tiny noise shows no sign. Values above _largeNr use exponent notation, and all
		/// others use the given format with en-US separators.
		/// </summary>
		private string FormatNumber(float nr, string format)
		{
			string retval = format;
			try
			{
				if (Math.Abs(nr) > 0.0001)  // To remove numbers like -0,00000232
				{
					if (nr > _largeNr) 
					{
						retval = nr.ToString("E");
					}
					else
					{
						retval = nr.ToString(format, NFI_US);
					}
				}
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "FormatNumber1", Ex);
			}
			return retval;
		}
		/// <summary>
		/// Same rules as the float overload, for double input.
		/// </summary>
		private string FormatNumber(double nr, string format)
		{
			string retval = format;
			try
			{
				if (Math.Abs(nr) > 0.0001)  // To remove numbers like -0,00000232
				{
					if (nr > _largeNr)
					{
						retval = nr.ToString("E");
					}
					else
					{
						retval = nr.ToString(format, NFI_US);
					}
				}
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "FormatNumber2", Ex);
			}
			return retval;
		}
		/// <summary>
		/// Works like the other overloads, but exponent text wider than maxwidth pixels in the bold
		/// 12 font is shortened and positionIsToBig is set. Trace for "1.234560E+020": E is at
		/// index 8, so the first five characters, "E+" and the last two digits give "1.234E+20".
		/// </summary>
		private string FormatNumber(double nr, string format, int maxwidth, ref bool positionIsToBig)
		{
			string retval = format;
			positionIsToBig = false;
			try
			{
				if (Math.Abs(nr) > 0.0001)  // To remove numbers like -0,00000232
				{
					if (nr > _largeNr)
					{
						retval = nr.ToString("E");
						if ((int)gFormatNumber.MeasureString(retval, TpsFont.Font12b).Width > maxwidth)
						{
							// "lets change 1,23456E+020 to 1,23E+20"
							int EPos;
							EPos = retval.IndexOf("E");
							// This guard keeps the substring offsets non-negative for short
							// strings.
							if ((EPos>3)&&(retval.Length>2))
							{
								retval = retval.Substring(0, EPos - 3) + retval.Substring(EPos, 2) + retval.Substring(retval.Length - 2 , 2);
							}
							positionIsToBig = true;
						}
					}
					else
					{
						retval = nr.ToString(format, NFI_US);
					}
				}
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "FormatNumber3", Ex);
			}
			return retval;
		}

		private void BtnPositionFormat_Click( object sender, EventArgs e )
		{
			// Polling stops while the format dialog is open; FormatDlg_Closed restarts it
			// whichever button closed the dialog.
			try
			{
				TpsJoggingPositionFormatDlg _formatDlg = new TpsJoggingPositionFormatDlg(_positionFormat);
				_formatDlg.Closed += new EventHandler(FormatDlg_Closed);
				_formatDlg.ShowMe(Parent.Parent);
				_bPollPosActivated = false;
				ChangeTimer(System.Threading.Timeout.Infinite);
			}
			catch (Exception Ex)
			{
				ExceptionHelp.HandleException(this, "FormatDlg_Closed", Ex);
			}
		}

		private void FormatDlg_Closed (object sender, EventArgs e) 
		{
			try
			{
				// reactivate timer
				_bPollPosActivated = true;
				ChangeTimer(_pollTime);

				// On OK, the dialog's format replaces the current one, and the position is read
				// and formatted at once instead of waiting for the next tick. The dialog is
				// disposed in either case.
				TpsJoggingPositionFormatDlg dlg = (TpsJoggingPositionFormatDlg) sender;
				if ( dlg.DialogResult == DialogResult.OK )
				{
					// Updates current selection.
					_positionFormat = dlg.Format;
					CurrentCoord = _tpsRM.GetString("VIEWJOG_TXT_POSCOORD") + _positionFormat.CoordinateSystemProp.ToString();
					
					// repaint
					DclUpdate();
					UpdatePosition();
					Invalidate();
				}
				dlg.Dispose();
			}
			catch (Exception Ex)
			{
				ExceptionHelp.HandleException(this, "FormatDlg_Closed", Ex);
			}
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			try
			{
				try
				{
					// The flag is cleared before formatting, so a failure in UpdatePosition is not
					// repeated on every paint.
					if (_updatePosition) 
					{
						_updatePosition = false;
						UpdatePosition();
					}
					base.OnPaint(e);					
				}
				catch (Exception Ex)
				{
					ExceptionHelp.HandleException(this, "OnPaint", Ex);
				}
			}
			finally
			{
				// Since Eaxis mode has a different setting. Reset it back here.
				if(_currentMotionMode == DRAVEVIO.Robotics.Dcl.Motion.MotionModeType.Tool)
				{
					ColumnWidth[0]= 40;
					Font12 = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
				}
			}
		}

		public void Activate()
		{
			// Starts polling with a first tick after 300 ms and forces a format pass on the next
			// paint, using the last stored reading.
			try
			{
				_bPollPosActivated = true;
				ChangeTimer(_pollTime);
                        
				_updatePosition = true;
				Invalidate();
			}
			catch (Exception Ex)
			{
				ExceptionHelp.HandleException(this, "Activate", Ex);
			}
		}

		public void InSystemFailure()
		{
			// Stops polling for good: the timer is disposed and nulled, so later Activate or
			// ChangeTimer calls do nothing.
			try
			{
				_btnPositionFormat.Enabled = false;

				Deactivate();
				_updatePosition = false;

				if (_timer != null)
				{
					_timer.Dispose();
					_timer = null;	
				}	
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "InSystemFailure", Ex);
			}
		}

		public void Deactivate()
		{
			// Stops polling; with the flag cleared, ticks no longer re-arm the timer.
			try
			{
				_bPollPosActivated = false;
				ChangeTimer(System.Threading.Timeout.Infinite);
			}
			catch (Exception Ex)
			{
				ExceptionHelp.HandleException(this, "Deactivate", Ex);
			}
		}

		/// <summary>
		/// Always arms a single shot: Timeout.Infinite stops the timer, any other value fires once
		/// after that many ms. Does nothing after InSystemFailure has disposed and nulled the timer.
		/// </summary>
		private void ChangeTimer(int timeout)
		{
			if (_timer != null)
			{
				_timer.Change( timeout, System.Threading.Timeout.Infinite );	
			}
		}

		private void quaternion_to_euler_zyx(Quaternion q, out double z, out	double y, out	double x)
		{
			// Converts through the rotation matrix: y = atan2(-r20, sqrt(r00² + r10²)), which lies
			// between -90 and 90 degrees. Within 0.0001 rad of ±90 degrees, z and x cannot be
			// separated, so z is fixed at 0 and x is taken from r01 and r11. Otherwise z comes
			// from the first column and x from the last row, and all three are returned in
			// degrees.
			x = 0;
			y = 0;
			z = 0;
			try
			{
				double epsilon = 0.0001;
				double sqrt;
				Rot_matrix r = quaternion_to_rot_matrix(q);

				sqrt = Math.Sqrt(r.a[0,0]*r.a[0,0] + r.a[1,0]*r.a[1,0]);
				y = Math.Atan2(-r.a[2,0], sqrt);
				if(Math.Abs(y - 90 * Math.PI / 180) <= epsilon )
				{
					z = 0;
					x = Math.Atan2(r.a[0,1], r.a[1,1]);
				}
				else if(Math.Abs(y + 90 * Math.PI / 180) <= epsilon )
				{
					z = 0;
					x = -Math.Atan2(r.a[0,1], r.a[1,1]);
				}
				else
				{
					z = Math.Atan2(r.a[1,0], r.a[0,0]);
					x = Math.Atan2(r.a[2,1], r.a[2,2]);
				}

				x = x * 180 / Math.PI; //Allt i grader
				y = y * 180 / Math.PI;
				z = z * 180 / Math.PI;
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "quaternion_to_euler_zyx", Ex);
			}
		}

		private Rot_matrix quaternion_to_rot_matrix(Quaternion q)
		{
			// Standard unit-quaternion to rotation-matrix formula, with u0 as the scalar and
			// doubled products. Example: (1, 0, 0, 0) makes every product zero and gives the
			// identity; (0.7071, 0, 0, 0.7071) gives Ke4 = u3u3 = 1, so r00 = 0, r01 = -1, r10 = 1
			// and r11 = 0, a 90 degree turn about z.
			Rot_matrix r = new Rot_matrix(0);
			
			try
			{
				double e2,e3,e4,Ke2,Ke3,Ke4,u1u1,u1u2,u1u3,u2u2,u2u3,u3u3;

				e2 = q.u1 * 2;
				e3 = q.u2 * 2;
				e4 = q.u3 * 2;
				Ke2 = q.u0 * e2;
				Ke3 = q.u0 * e3;
				Ke4 = q.u0 * e4;
				u1u1 = q.u1 * e2;
				u1u2 = q.u1 * e3;
				u1u3 = q.u1 * e4;
				u2u2 = q.u2 * e3;
            
				u2u3 = q.u2 * e4;
				u3u3 = q.u3 * e4;
  
				r.a[0,0] = 1 - (u2u2 + u3u3);
				r.a[0,1] =     (u1u2 - Ke4);
				r.a[0,2] =     (u1u3 + Ke3);

				r.a[1,0] =     (u1u2 + Ke4);
				r.a[1,1] = 1 - (u1u1 + u3u3);
				r.a[1,2] =     (u2u3 - Ke2);

				r.a[2,0] =     (u1u3 - Ke3);
				r.a[2,1] =     (u2u3 + Ke2);
				r.a[2,2] = 1 - (u1u1 + u2u2);
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "quaternion_to_rot_matrix", Ex);
			}
			return r;
		}

		private void _dclJogging_ActiveMechUnitChanged(object sender, EventArgs e)
		{
			try
			{
				// The new wrapper is assigned before the old one is disposed, so the field never
				// holds a disposed unit. Axis status and mode labels are then rebuilt for the new
				// axes.
				Dcl.Motion.MechUnit mechUnit = _activeMechUnit;
				_activeMechUnit = new Dcl.Motion.MechUnit(_dclJogging.ActiveMechUnit);
				mechUnit.Dispose();
                
				UpdateAxisStatusArray();
				_axisMode = TpsJoggingStructures.AxisMode(_axisStatus);
			}
			catch (Exception Ex)
			{
				ExceptionHelp.HandleException(this, "_dclJogging_ActiveMechUnitChanged", Ex);
			}
		}
	}
}
