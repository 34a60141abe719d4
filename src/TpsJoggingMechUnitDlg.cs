/*
 * Builds a dialog that lists the mechanical units from the jogging object's GetMechUnits, shows
 * each unit's type icon and activation state, and lets the user pick which unit jogging uses. The
 * constructor reads the active unit, fills the list through UpdateList, then snapshots activation
 * states through GetMechUnitStatus. Clicking or tapping and holding a row updates _currentMechUnit
 * and the label. The action button writes that unit back as the active unit while holding jogging
 * mastership on the controller. _currentMechUnit and _currentValue are the shared selection state
 * that UpdateList, ListView_Click and ActionItem_Click read and write.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using MessageBox = DRAVEVIO.Robotics.Tps.Windows.Forms.GTPUMessageBox;
using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using ColumnHeader = DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader;
using MainMenu = DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu;
using SortOrder = DRAVEVIO.Robotics.Tps.Windows.Forms.SortOrder;
using View = System.Windows.Forms.View;
using ImageList = System.Windows.Forms.ImageList;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>
    /// Creates the Activate Mechanical Unit dialog
    /// </summary>
    internal class TpsJoggingMechUnitDlg : GTPUMasterDialog_Input1
    {
        /// <summary>
        /// Rows are TpsJoggingMechUnitListItem objects whose Tag holds the MechUnitInfo they show;
        /// UpdateList and ListView_Click rely on that cast.
        /// </summary>
        private ListView         _listView;
        private ColumnHeader     _col1;
        private ColumnHeader     _col2;
        /// <summary>
        /// The order of the images matters: UpdateList uses index 0 for robots, 1 for single units
        /// and 2 for every other unit type.
        /// </summary>
        private ImageList        _imageList;
        
        private Dcl.Jogging                 _dclJogging;
        private Controller              _dclController;
        /// <summary>
        /// The unit the user has picked; it differs from the controller's active unit until the
        /// action button applies it.
        /// </summary>
        private MechUnitInfo            _currentMechUnit;
        
        private TpsResourceManager      _tpsRM = new TpsResourceManager();
        
        private string              _strActivate   = "";
        private string              _strDeactivate = "";
        /// <summary>
        /// Name of the picked unit; UpdateList matches rows against it by name to restore the
        /// selection after rebuilding the list.
        /// </summary>
        private string              _currentValue = "";
        /// <summary>
        /// One item per unit with its Active flag as read when GetMechUnitStatus ran; stays null
        /// when GetMechUnits returns null.
        /// </summary>
        private TpsJoggingMechUnitListItem[] _itemsAtStart;
		
        public TpsJoggingMechUnitDlg(Dcl.Jogging dclJogging, Controller dclController)
            : base()
        {
            try
            {
                _dclJogging     = dclJogging;
                _dclController  = dclController;
                
                _strActivate   = _tpsRM.GetString("VIEWJOG_TXT_ACTIVATED");
                _strDeactivate = _tpsRM.GetString("VIEWJOG_TXT_DEACTIVATED");
    
                // InitializeComponent must run first because UpdateList uses _listView and
                // LabelItem, and _currentValue must be set before UpdateList so the active unit's
                // row comes up selected.
                InitializeComponent();
                _currentMechUnit        = _dclJogging.ActiveMechUnit;
                _currentValue           = _currentMechUnit.Name;
                UpdateList();
                GetMechUnitStatus();
                ABBinit();
                Name = "JogMechUnit"; // For automatic test
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "TpsJoggingMechUnitDlg", exc);
            }
        }
        
        /// <summary>
        /// Takes a snapshot of the mechanical unit status when the dialog is openned
        /// </summary>
        public void GetMechUnitStatus() 
        {
            try
            {
                
                ArrayList itemList = new ArrayList();
                TpsJoggingMechUnitListItem item;
                
                MechUnitInfo[] mechUnits = _dclJogging.GetMechUnits();
                if (mechUnits != null) 
                {
                    foreach (MechUnitInfo mUnitInfo in mechUnits) 
                    {
                        item = new TpsJoggingMechUnitListItem(mUnitInfo.Name);
                        // A MechUnit is opened per unit only to read Activated, and the finally
                        // block disposes it even if that read throws.
                        MechUnit munit = new MechUnit(mUnitInfo);
                        try
                        {
                            if (munit.Activated)
                            {
                                item.Active = true;
                            }
                            else 
                            {
                                item.Active = false;
                            }
                        }
                        finally 
                        {
                            if(munit!=null)
                            munit.Dispose();
                        }
                        itemList.Add(item);
                    }
                    // Reached only when GetMechUnits returned a non-null array, which may still be
                    // empty and then gives an empty snapshot.
                    _itemsAtStart = (TpsJoggingMechUnitListItem[]) itemList.ToArray(typeof(TpsJoggingMechUnitListItem));
                }
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "GetMechUnitStatus", exc);
            }
        }
        
        ///<summary>
        /// Used to update the activation status of the mechanical units. If the mechanical unit is activated an 'Activated' icon will be shown. If it is inactive a 'Deactivated icon will be shown'.
        /// </summary>
        public void UpdateList()
        {
            try
            {
                int selectedIndex = -1;
                // A selected row takes priority over the stored value: its Tag replaces
                // _currentMechUnit before the list is cleared, so a rebuild keeps the user's pick.
                int ind = _listView.SelectedIndex;
                if(ind > -1)
                {
                    TpsJoggingMechUnitListItem item1 = (TpsJoggingMechUnitListItem) _listView.Items[ind];
                    _currentMechUnit = (MechUnitInfo) (item1.Tag);
                    _currentValue = _currentMechUnit.Name;
                    LabelItem.Text = _currentValue;
                }
                else
                {
                    LabelItem.Text = _currentValue;
                }
                // Layout is suspended while all rows are removed and rebuilt from a fresh
                // GetMechUnits call, so each refresh shows current activation states.
                _listView.SuspendLayout();
                _listView.Items.Clear();
                TpsJoggingMechUnitListItem itemView;
                // itemSel starts as a fresh item that is never added; it is replaced only when a
                // unit name equals _currentValue, so with no match the later IndexOf lookups have
                // no row to point at.
                TpsJoggingMechUnitListItem itemSel = new TpsJoggingMechUnitListItem();
                MechUnitInfo[] mechUnits = _dclJogging.GetMechUnits();
                if (mechUnits != null) 
                {
                    foreach (MechUnitInfo mUnitInfo in mechUnits) 
                    {
                        itemView = new TpsJoggingMechUnitListItem(mUnitInfo.Name);
                        if (mUnitInfo.Type == MechanicalUnitType.Robot)
                        {
                            itemView.ImageIndex = 0;
                        }
                        else if (mUnitInfo.Type == MechanicalUnitType.Single)
                        {
                            itemView.ImageIndex = 1;
                        }
                        else // MechUnitType.Trackmotion
                        {
                            itemView.ImageIndex = 2;
                        }
                        // Activation is read live for each unit, and the status text and the
                        // Active flag are set from the same read so the column and the flag agree.
                        MechUnit munit = new MechUnit(mUnitInfo);
                        try
                        {
                            if (munit.Activated)
                            {
                                itemView.SubItems.Add(_strActivate);
                                itemView.Active = true;
                            }
                            else 
                            {
                                itemView.SubItems.Add(_strDeactivate);
                                itemView.Active = false;
                            }
                        }
                        finally 
                        {
                            if(munit != null)
                            munit.Dispose();
                        }
                        itemView.Tag = mUnitInfo;
                        if (_currentValue == mUnitInfo.Name) 
                        {
                            itemView.Selected = true;
                            itemSel = itemView;
                            _listView.Items.Add(itemView);
                            selectedIndex = _listView.Items.IndexOf(itemView);
                        }
                        else 
                        {
                            _listView.Items.Add(itemView);
                        }
                    } //foreach
                    // Sorting ascending can move rows, so the selected row's index is looked up
                    // again after Sort instead of reusing the index taken when it was added.
                    _listView.Sort();
                    _listView.SelectedIndex = _listView.Items.IndexOf(itemSel);
                }
                // Read again after the sort; for example, a matching unit added third may sit
                // first once names are ordered, and EnsureVisible must scroll to that new
                // position.
                selectedIndex = _listView.Items.IndexOf(itemSel);
                _listView.ResumeLayout();
                if (selectedIndex > -1)
                {
                    _listView.EnsureVisible(selectedIndex);
                    _listView.SelectedIndex = selectedIndex;
                    _listView.Invalidate();
                }
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "UpdateList", exc);
            }
        }

        protected override void Dispose(bool disposing) 
        {
            try
            {
                // This releases the list view and its image list and drops the controller references.
                if (!IsDisposed) {
                    if (disposing) {
                        if ( _listView != null ) {
                            _listView.Dispose();
                            _listView = null;
                        }
                        if ( _imageList != null ) {
                            _imageList.Dispose();
                            _imageList = null;
                        }
                        // These two came in through the constructor, so they are only dropped
                        // here, not disposed.
                        _dclJogging = null;
                        _dclController = null;
                        base.Dispose(disposing);
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "Dispose", exc);
            }
        }

        /// <summary>
        /// initialize the dialog and construct the widgets, add tpsrm resourse.
        /// </summary>
        private void InitializeComponent() 
        {
            try 
            {
                _col1 = new ColumnHeader();
                _col1.Text = _tpsRM.GetString("VIEWJOG_TXT_MECHANICALUNIT");
                _col1.Width = 350;
                
                _col2 = new ColumnHeader();
                _col2.Text = _tpsRM.GetString("VIEWJOG_TXT_ACTIVATESTATUS");
                _col2.Width = 286;

                _imageList              = new ImageList();
                _imageList.ImageSize    = new Size(46,46); 
                _imageList.Images.Add(_tpsRM.GetImage("IRB140.png"));
                _imageList.Images.Add(_tpsRM.GetImage("Tpu-ExternalSingleAxis.png"));
                _imageList.Images.Add(_tpsRM.GetImage("Tpu-ExternalMultiAxis.png"));
                
                _listView               = new ListView();
                _listView.Location      = new Point(2, -1);
                _listView.Size          = new Size(636, 224);
                _listView.View          = View.Details;
                _listView.BackColor     = Color.White;
                _listView.SmallImageList  = _imageList; // because of magnifier
                _listView.LargeImageList  = _imageList; // because of magnifier
                _listView.Columns.Add(_col1);
                _listView.Columns.Add(_col2);
                _listView.ForeColor     = Color.Green;
                _listView.ShowNumberOfItems = true;
                _listView.ShowSelection = true;
                _listView.Sorting       = SortOrder.Ascending;
                _listView.Click        += new EventHandler(ListView_Click); 
                _listView.TapAndHold   += new EventHandler(ListView_Click);
                MainPanel.Controls.Add(_listView);
                Menu = new MainMenu();
                CancelItemEnabled = true;
                ActionItemEnabled = true;
                Text = _tpsRM.GetString("VIEWJOG_TXT_PROPMECH");
                LabelDescription.Text = "";
                LabelItemType.Text = _tpsRM.GetString("VIEWJOG_TXT_CSEL");
                LabelAction.Text = _tpsRM.GetString("VIEWJOG_TXT_SELMECH");
                Icon = _tpsRM.GetImage("tpu-Jogging32.png");
            }
            catch (Exception exc) 
            {
                ExceptionHelp.GenerateException(this, "InitializeComponent", exc);
            }
        }   
        
        /// <summary>
        /// Initializes the names of the controls used for DRAVEVIO automatic testing purposes. 
        /// </summary>
        private void ABBinit()
        {
            // Runs after InitializeComponent, since _listView must already exist to be named.
            _listView.Name   = "JogMechUnitLV";
        }   

        /// <summary>
        /// Active/Deactive action event handler.
        /// </summary>
        protected override void ActionItem_Click(object sender, EventArgs e)
        {
            bool masterRequested = false;
            try 
            {
                // Names are compared, so the active unit is written and mastership requested only
                // when the picked unit differs from the active one.
                if(_currentMechUnit.Name != _dclJogging.ActiveMechUnit.Name)
                {
                    _dclController.RequestMaster(MastershipResource.RobotStudioJogging);
                    // The flag is set only after RequestMaster returns, so the finally block
                    // releases mastership only when it was granted.
                    masterRequested = true;
                    _dclJogging.ActiveMechUnit = _currentMechUnit;
                }
    
                foreach (TpsJoggingMechUnitListItem item in _listView.Items) 
                {
                    if (item.Active == true) 
                    {
                        break;
                    }
                }
            } 

            catch (Exception exc) 
            {
                ExceptionHelp.HandleException(this, "ActionItem_Click", exc);
            }
			finally
            {
                if(masterRequested) _dclController.ReleaseMaster(MastershipResource.RobotStudioJogging);
                // The base action runs in finally, so it still runs after a failed mastership
                // request or unit change.
                base.ActionItem_Click(sender, e);
            }
        }
        /// <summary>
        /// Cancel the selection action.
        /// </summary>
        protected override void CancelItem_Click(object sender, EventArgs e) 
        {
            try 
            {
                base.CancelItem_Click(sender, e);
            } 
            catch (Exception exc) 
            {
                ExceptionHelp.HandleException(this, "CancelItem_Click", exc);
            }
        }
        
        /// <summary>
        /// Shows which item in the listview has been selected. 
        /// </summary>
        private void ListView_Click(object sender, EventArgs e)
        {
            try
            {    
                // Serves both Click and TapAndHold; it only records the picked unit and updates
                // the label, and the controller is left unchanged until the action button.
                int ind = _listView.SelectedIndex;
                TpsJoggingMechUnitListItem item = (TpsJoggingMechUnitListItem) _listView.Items[ind];
                _currentMechUnit = (MechUnitInfo) (item.Tag);
                _currentValue = _currentMechUnit.Name;
                LabelItem.Text = _currentValue;
                _listView.Invalidate();
            }
            catch(Exception exc)
            {
                ExceptionHelp.HandleException(this, "ListView_Click", exc);
            }
        }
    } //Class
} //Namespace
