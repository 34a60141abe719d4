/*
 * A dialog that edits a TpsJoggingPositionFormat in place. The constructor keeps the caller's
 * instance, copies its four values into a snapshot, builds one label and combo box per value, and
 * selects the combo items that match the current values. Each combo's index-changed handler writes
 * straight into that instance, so edits take effect at once. Cancel copies the snapshot back,
 * while any other close keeps the edits. Format returns the same instance the caller passed in.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Taf.Base;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl;

namespace DRAVEVIO.Robotics.Tps.Controls
{
	public class TpsJoggingPositionFormatDlg : GTPUMasterDialog
	{
		#region Private fields
        /// <summary>
        /// The caller's instance, edited live by the combo handlers. Format returns this same
        /// reference.
        /// </summary>
        private TpsJoggingPositionFormat _format;
		/// <summary>
		/// A separate object holding the values as they were when the dialog opened. Cancel uses it
		/// to undo edits.
		/// </summary>
		private TpsJoggingPositionFormat _savedFormat;
    
        /// <summary>
        /// Layout: each label sits at the row's y and its combo sits directly below it. Rows start
        /// at 10, 80, 160 and 240, so the combos land at 40, 110, 190 and 270 with _itemHeight 30.
        /// </summary>
        private int _topPadding = 10;
        private int _leftPadding = 30;
        private int _verticalPadding = 80; 
        private int _labelWidth = 600;
        private int _comboBoxWidth = 350;        
        private int _itemHeight = 30;

        private System.Windows.Forms.Label _lbCoord;
        private System.Windows.Forms.Label _lbOrientation;
        private System.Windows.Forms.Label _lbAngle;
        private System.Windows.Forms.Label _lbUnit;        
        
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox _cbCoord;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox _cbOrientation;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox _cbAngle;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox _cbUnit;
        
        private DRAVEVIO.Robotics.Tps.Resources.TpsResourceManager _tpsRM;
		#endregion
        
        public TpsJoggingPositionFormat Format
        {
            get
            {
                return _format;
            }
        }

		/// <summary>
		/// format must be non-null. Otherwise reading its properties throws, and that exception
		/// goes to GenerateException.
		/// </summary>
		public TpsJoggingPositionFormatDlg(TpsJoggingPositionFormat format)
		{
            try
            {
                _tpsRM = new TpsResourceManager();

                _format = format;

                // The values are copied one by one into a new object. Keeping a reference instead
                // would make the snapshot change along with _format and defeat Cancel.
                _savedFormat = new TpsJoggingPositionFormat();
                _savedFormat.AnglesProp = _format.AnglesProp;
                _savedFormat.AngleUnitProp = _format.AngleUnitProp;
                _savedFormat.CoordinateSystemProp = _format.CoordinateSystemProp;
                _savedFormat.OrientationProp = _format.OrientationProp;

                // The order matters: InitializeComponent creates the combos and hooks their
                // handlers before InitComboBoxes selects items. Selecting an item raises the
                // handlers, which write back the same values.
                InitializeComponent();

                InitComboBoxes();

                this.Invalidate();

                // This must run after InitializeComponent, because it assigns names to the combos
                // created there.
                ABBinit();

                Name = "JogPosFormat";
            }
            catch (Exception generalException)
            {
                ExceptionHelp.GenerateException(this, "TpsJoggingPositionFormatDlg", generalException);
            }
        }
        
        /// <summary>
        /// The labels and combos are disposed one by one, each null-checked, before the base dialog
        /// is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
            try
            {
                if (!IsDisposed)
                {
                    if (disposing)
                    {
                        if (_lbCoord != null)
                        {
                            _lbCoord.Dispose();
                        }
                        if (_lbOrientation != null)
                        {
                            _lbOrientation.Dispose();
                        }
                        if (_lbAngle != null)
                        {
                            _lbAngle.Dispose();
                        }
                        if (_lbUnit != null)
                        {
                            _lbUnit.Dispose();
                        }
                        if (_cbCoord != null)
                        {
                            _cbCoord.Dispose();
                        }
                        if (_cbOrientation != null)
                        {
                            _cbOrientation.Dispose();
                        }
                        if (_cbAngle != null)
                        {
                            _cbAngle.Dispose();
                        }
                        if (_cbUnit != null)
                        {
                            _cbUnit.Dispose();
                        }

                        base.Dispose(disposing);
                    }
                }
            }
            catch (Exception generalException)
            {
                ExceptionHelp.GenerateException(this, "Dispose", generalException);
            }
        }

        #region Private methods
		/// <summary>
		/// Builds four label and combo pairs on MainPanel, then sets the caption, menu, cancel and
		/// action items, and icon. The order in which items are added fixes the index mapping used
		/// by InitComboBoxes and the handlers. Coordinate system is World 0, Base 1, WorkObject 2.
		/// The angle combo holds a single item.
		/// </summary>
		private void InitializeComponent()
		{
            try
            {
                // Rapid Data coordinate
                _lbCoord = new System.Windows.Forms.Label();
                _lbCoord.Bounds = new Rectangle(_leftPadding, _topPadding, _labelWidth, _itemHeight);
                _lbCoord.Font = TpsFont.Font10b;
                _lbCoord.Text = _tpsRM.GetString("VIEWJOG_FORMAT_COORD");
                
                _cbCoord = new DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox();
                _cbCoord.Bounds = new Rectangle(_leftPadding, _lbCoord.Location.Y + _lbCoord.Height, _comboBoxWidth, _itemHeight);
                _cbCoord.Font = TpsFont.Font12b;
                _cbCoord.Items.Add(_tpsRM.GetString("VIEWJOG_TXT_WORLD"));
                _cbCoord.Items.Add(_tpsRM.GetString("VIEWJOG_TXT_BASE"));
                _cbCoord.Items.Add(_tpsRM.GetString("VIEWJOG_TXT_WOBJ"));
                _cbCoord.SelectedIndexChanged += new EventHandler(CbCoord_SelectedIndexChanged);
                
                MainPanel.Controls.Add(_lbCoord);
                MainPanel.Controls.Add(_cbCoord);

                // Orientation
                _lbOrientation = new System.Windows.Forms.Label();
                _lbOrientation.Bounds = new Rectangle(_leftPadding, _verticalPadding, _labelWidth, _itemHeight);
                _lbOrientation.Font = TpsFont.Font10b;
                _lbOrientation.Text = _tpsRM.GetString("VIEWJOG_FORMAT_ORIENTATION");

                _cbOrientation = new DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox();
                _cbOrientation.Bounds = new Rectangle(_leftPadding, _lbOrientation.Location.Y + _lbOrientation.Height, _comboBoxWidth, _itemHeight);
                _cbOrientation.Font = TpsFont.Font12b;
                _cbOrientation.Items.Add(_tpsRM.GetString("VIEWJOG_TXT_QUAT"));
                _cbOrientation.Items.Add(_tpsRM.GetString("VIEWJOG_TXT_EULER"));
                _cbOrientation.SelectedIndexChanged += new EventHandler(CbOrientation_SelectedValueChanged);
                
                MainPanel.Controls.Add(_lbOrientation);
                MainPanel.Controls.Add(_cbOrientation);

                // Angle
                _lbAngle = new System.Windows.Forms.Label();
                _lbAngle.Bounds = new Rectangle(_leftPadding, 2 * _verticalPadding, _labelWidth, _itemHeight);
                _lbAngle.Font = TpsFont.Font10b;
                _lbAngle.Text = _tpsRM.GetString("VIEWJOG_FORMAT_ANGLE");
                
                _cbAngle = new DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox();
                _cbAngle.Bounds = new Rectangle(_leftPadding, _lbAngle.Location.Y + _lbAngle.Height, _comboBoxWidth, _itemHeight);
                _cbAngle.Font = TpsFont.Font12b;
                _cbAngle.Items.Add(_tpsRM.GetString("VIEWRCO_FORMAT_ANGLES")); 
                _cbAngle.SelectedIndexChanged += new EventHandler(CbAngle_SelectedValueChanged);
                
                MainPanel.Controls.Add(_lbAngle);
                MainPanel.Controls.Add(_cbAngle);

                // Angle unit
                _lbUnit = new System.Windows.Forms.Label();
                _lbUnit.Bounds = new Rectangle(_leftPadding, 3 * _verticalPadding, _labelWidth, _itemHeight);
                _lbUnit.Font = TpsFont.Font10b;
                _lbUnit.Text = _tpsRM.GetString("VIEWJOG_FORMAT_UNIT");

                _cbUnit = new DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox();
                _cbUnit.Bounds = new Rectangle(_leftPadding, _lbUnit.Location.Y + _lbUnit.Height, _comboBoxWidth, _itemHeight);
                _cbUnit.Font = TpsFont.Font12b;
                _cbUnit.Items.Add(_tpsRM.GetString("VIEWRCO_FORMAT_DEGREES"));
                _cbUnit.Items.Add(_tpsRM.GetString("VIEWJOG_FORMAT_RADIANS"));
                _cbUnit.SelectedIndexChanged += new EventHandler(CbUnit_SelectedValueChanged);
                
                MainPanel.Controls.Add(_lbUnit);
                MainPanel.Controls.Add(_cbUnit);

                this.Text = _tpsRM.GetString("VIEWJOG_FORMAT_CAPTION");

                Menu = new DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu();

                CancelItemEnabled = true;
                ActionItemEnabled = true;

                Icon = _tpsRM.GetImage("tpu-Jogging32.png");
            }
            catch (Exception generalException)
            {
                ExceptionHelp.GenerateException(this, "InitializeComponent", generalException);
            }
		}
       
        private void ABBinit()
        {           
            _cbAngle.Name = "JogPosFormatAngForCbox";
            _cbCoord.Name = "JogPosFormatAngUnitCbox";
            _cbOrientation.Name = "JogPosFormatOriForCbox";            
            _cbUnit.Name = "JogPosFormatPosShowInCbox";   
        }

		/// <summary>
		/// Writes the four saved values back into the shared instance before the base cancel
		/// handling runs, so the caller sees the values from before the dialog opened.
		/// </summary>
		protected override void CancelItem_Click(Object sender, EventArgs e)
		{
            try
            {
                _format.AnglesProp = _savedFormat.AnglesProp;
                _format.AngleUnitProp = _savedFormat.AngleUnitProp;
                _format.CoordinateSystemProp = _savedFormat.CoordinateSystemProp;
                _format.OrientationProp = _savedFormat.OrientationProp;

                base.CancelItem_Click(this, null);
            }
            catch (Exception generalException)
            {
                ExceptionHelp.HandleException(this, "CancelItem_Click", generalException);
            }
		}

		/// <summary>
		/// Turns each format value into a combo selection. SelectedItem is set by text, then
		/// SelectedIndex by position, and the index decides the final selection. A value with no
		/// matching case leaves that combo unselected. For example, Base selects index 1, and the
		/// raised handler writes Base back.
		/// </summary>
		private void InitComboBoxes()
		{
            try
            {
                switch (_format.CoordinateSystemProp)
                {
                    case CoordinateSystemType.World:
                        _cbCoord.SelectedItem = _tpsRM.GetString("VIEWJOG_TXT_WORLD");
                        _cbCoord.SelectedIndex = 0;
                        break;
                    case CoordinateSystemType.Base:
                        _cbCoord.SelectedItem = _tpsRM.GetString("VIEWJOG_TXT_BASE");
                        _cbCoord.SelectedIndex = 1;
                        break;
                    case CoordinateSystemType.WorkObject:
                        _cbCoord.SelectedItem = _tpsRM.GetString("VIEWJOG_TXT_WOBJ");
                        _cbCoord.SelectedIndex = 2;
                        break;
                }
                _cbCoord.Invalidate();

                switch (_format.OrientationProp)
                {
                    case TpsJoggingPositionFormat.Orientation.Quaternions:
                        _cbOrientation.SelectedItem = _tpsRM.GetString("VIEWJOG_TXT_QUAT");
                        _cbOrientation.SelectedIndex = 0;
                        break;
                    case TpsJoggingPositionFormat.Orientation.Euler:
                        _cbOrientation.SelectedItem = _tpsRM.GetString("VIEWJOG_TXT_EULER");
                        _cbOrientation.SelectedIndex = 1;
                        break;
                }
                _cbOrientation.Invalidate();

                // Only Angles has a case here, which matches the single item in _cbAngle.
                switch (_format.AnglesProp)
                {
                    case TpsJoggingPositionFormat.Angles.Angles:
                        _cbAngle.SelectedItem = _tpsRM.GetString("VIEWRCO_FORMAT_ANGLES");
                        _cbAngle.SelectedIndex = 0;
                        break;
                }
                _cbAngle.Invalidate();

                switch (_format.AngleUnitProp)
                {
                    case TpsJoggingPositionFormat.AngleUnit.Degrees:
                        _cbUnit.SelectedItem = _tpsRM.GetString("VIEWRCO_FORMAT_DEGREES");
                        _cbUnit.SelectedIndex = 0;
                        break;
                    case TpsJoggingPositionFormat.AngleUnit.Radians:
                        _cbUnit.SelectedItem = _tpsRM.GetString("VIEWRCO_FORMAT_RADIANS");
                        _cbUnit.SelectedIndex = 1;
                        break;
                }
                _cbUnit.Invalidate();
            }
            catch (Exception generalException)
            {
                ExceptionHelp.GenerateException(this, "InitComboBoxes", generalException);
            }
		}

        /// <summary>
        /// Maps the selected index back to an enum value. An index with no case, such as -1 when
        /// nothing is selected, leaves the format unchanged.
        /// </summary>
        private void CbCoord_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                switch (_cbCoord.SelectedIndex)
                {
                    case 0:
                        _format.CoordinateSystemProp = CoordinateSystemType.World;
                        break;
                    case 1:
                        _format.CoordinateSystemProp = CoordinateSystemType.Base;
                        break;
                    case 2:
                        _format.CoordinateSystemProp = CoordinateSystemType.WorkObject;
                        break;
                }
            }
            catch (Exception generalException)
            {
                ExceptionHelp.HandleException(this, "CbCoord_SelectedIndexChanged", generalException);
            }
        }

        private void CbOrientation_SelectedValueChanged(object sender, EventArgs e)
        {
            try
            {
                switch (_cbOrientation.SelectedIndex)
                {
                    case 0:
                        _format.OrientationProp = TpsJoggingPositionFormat.Orientation.Quaternions;
                        break;
                    case 1:
                        _format.OrientationProp = TpsJoggingPositionFormat.Orientation.Euler;
                        break;
                }
            }
            catch (Exception generalException)
            {
                ExceptionHelp.HandleException(this, "CbOrientation_SelectedValueChanged", generalException);
            }
        }

        /// <summary>
        /// Index 1 maps to Revolutions, but the angle combo holds only one item, so index 0 is the
        /// only selection it can make.
        /// </summary>
        private void CbAngle_SelectedValueChanged(object sender, EventArgs e)
        {
            try
            {
                switch (_cbAngle.SelectedIndex)
                {
                    case 0:
                        _format.AnglesProp = TpsJoggingPositionFormat.Angles.Angles;
                        break;
                    case 1:
                        _format.AnglesProp = TpsJoggingPositionFormat.Angles.Revolutions;
                        break;
                }
            }
            catch (Exception generalException)
            {
                ExceptionHelp.HandleException(this, "CbAngle_SelectedValueChanged", generalException);
            }
        }

        private void CbUnit_SelectedValueChanged(object sender, EventArgs e)
        {
            try
            {
                switch (_cbUnit.SelectedIndex)
                {
                    case 0:
                        _format.AngleUnitProp = TpsJoggingPositionFormat.AngleUnit.Degrees;
                        break;
                    case 1:
                        _format.AngleUnitProp = TpsJoggingPositionFormat.AngleUnit.Radians;
                        break;
                }
            }
            catch (Exception generalException)
            {
                ExceptionHelp.HandleException(this, "CbUnit_SelectedValueChanged", generalException);
            }
        }
		#endregion
    }
}
