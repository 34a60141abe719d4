/*
 * Shows the jogging motion modes the controller offers as pressable items and switches the
 * controller's active motion mode as soon as one is pressed. The constructor checks whether the
 * active mechanical unit is calibrated, then builds an item per mode except AxTrack and
 * Trackmotion. It marks the current mode pressed and disabled and, on an uncalibrated unit,
 * disables Linear, Reorient and Tool. A press goes through Jp_JoggingPropertyBrowserItemPressed to
 * _updateMotionMode, which takes jogging mastership on a short-lived Controller; if the controller
 * keeps its old mode, SelectCurrentModeButton redraws the items to match. Cancel restores the mode
 * recorded when the dialog opened.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using MessageBox = DRAVEVIO.Robotics.Tps.Windows.Forms.GTPUMessageBox;
using MainMenu = DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu;

namespace DRAVEVIO.Robotics.Tps.Controls
{

    /// <summary>
    /// Creates the Motion mode dialog.
    /// </summary>
    internal class TpsJoggingMotionModeDlg : GTPUMasterDialog_Input1
    {
        /// <summary>
        /// Items carry their MotionModeType in Tag; the press handler, NeedsCalibration and
        /// SelectCurrentModeButton all cast Tag back to that type.
        /// </summary>
        private TpsJoggingPropertyBrowser _jpBrowser;
        private Dcl.Jogging                   _dclJogging;
        /// <summary>
        /// The last mode the user pressed, which can differ from the controller's mode when a
        /// change is refused.
        /// </summary>
        private MotionModeType            _currentMotionMode;
        /// <summary>
        /// The mode when the dialog opened, which CancelItem_Click restores.
        /// </summary>
        private MotionModeType            _originalMotionMode;
        private TpsResourceManager        _tpsRM = new TpsResourceManager();
        /// <summary>
        /// Cleared only when the active unit's status is exactly Calibrated; any other status keeps
        /// Linear, Reorient and Tool disabled.
        /// </summary>
        private bool _activeMechUnitNotCalibrated = true;
        
        public TpsJoggingMotionModeDlg(Dcl.Jogging dclJogging)
            : base()
        {
            try 
            {
                _dclJogging = dclJogging;

                // Calibration must be known before the items are built, since it decides which
                // items start disabled.
                MechUnitStatus unitStatus = MechUnit.GetMechUnitStatus(_dclJogging.ActiveMechUnit);
                if(unitStatus==MechUnitStatus.Calibrated){
                    _activeMechUnitNotCalibrated = false;}
                else{
                    _activeMechUnitNotCalibrated = true;}

                InitializeComponent();
                // Both fields start as the controller's active mode; only _currentMotionMode
                // follows later presses.
                _currentMotionMode  = _dclJogging.ActiveMotionMode;
                _originalMotionMode = _dclJogging.ActiveMotionMode;

                MotionModeType[] motionModes = _dclJogging.GetMotionModes();
                TpsJoggingPropertyBrowserItem item;
                foreach (MotionModeType type in motionModes) 
                {
                    // AxTrack and Trackmotion get no item at all.
                    if(type!= MotionModeType.AxTrack && type!= MotionModeType.Trackmotion){
                     item = new TpsJoggingPropertyBrowserItem();
                     // The current mode's item starts selected, pressed and disabled, with its
                     // text in the label, so pressing it cannot resend the mode already in use.
                     if (type.Equals(_currentMotionMode)) 
                     {
                         switch (type) 
                         {
                             case MotionModeType.Linear:
                                 LabelItem.Text = _tpsRM.GetString("QUICKSE_TXT_SELML");
                                 break;
                             case MotionModeType.Axis123:
                                 LabelItem.Text = _tpsRM.GetString("QUICKSE_TXT_SELMA1");
                                 break;
                             case MotionModeType.Axis456:
                                 LabelItem.Text = _tpsRM.GetString("QUICKSE_TXT_SELMA2");
                                 break;
                             case MotionModeType.Axis4567:
                                 LabelItem.Text = _tpsRM.GetString("QUICKSE_TXT_SELMA3");
                                 break;
                             case MotionModeType.Reorient:
                                 LabelItem.Text = _tpsRM.GetString("QUICKSE_TXT_SELMR");
                                 break;
                             case MotionModeType.Tool:
                                 LabelItem.Text = _tpsRM.GetString("QUICKSE_TXT_SELMARM");
                                 break;
                         }
                         item.Selected = true;
                         item.Pressed = true;
                         item.Enabled = false;
                     }

                        // Each case uses one image for both the normal and selected state, hooks
                        // the press handler, stores the mode in Tag and sets the text; Linear,
                        // Reorient and Tool are also disabled on an uncalibrated unit.
                        switch (type)
                        {
                            case MotionModeType.Linear:
                                item.image = new Bitmap(_tpsRM.GetImage("TpsQuickSetMotionLinear.png"));
                                item.imageSelected = new Bitmap(_tpsRM.GetImage("TpsQuickSetMotionLinear.png"));
                                item.TpsJoggingPropertyBrowserItemPressed += new TpsJoggingPropertyBrowserEventHandler(Jp_JoggingPropertyBrowserItemPressed);
                                item.Tag = type;
                                item.ItemText = _tpsRM.GetString("QUICKSE_TXT_SELML");
                                if(_activeMechUnitNotCalibrated) item.Enabled = false;
                                break;
                            case MotionModeType.Axis123:
                                item.image = new Bitmap(_tpsRM.GetImage("TpsQuickSetMotionAxis13.png"));
                                item.imageSelected = new Bitmap(_tpsRM.GetImage("TpsQuickSetMotionAxis13.png"));
                                item.TpsJoggingPropertyBrowserItemPressed += new TpsJoggingPropertyBrowserEventHandler(Jp_JoggingPropertyBrowserItemPressed);
                                item.Tag = type;
                                item.ItemText = _tpsRM.GetString("QUICKSE_TXT_SELMA1");
                                break;
                            case MotionModeType.Axis456:
                                item.image = new Bitmap(_tpsRM.GetImage("TpsQuickSetMotionAxis46.png"));
                                item.imageSelected = new Bitmap(_tpsRM.GetImage("TpsQuickSetMotionAxis46.png"));
                                item.TpsJoggingPropertyBrowserItemPressed += new TpsJoggingPropertyBrowserEventHandler(Jp_JoggingPropertyBrowserItemPressed);
                                item.Tag = type;
                                item.ItemText = _tpsRM.GetString("QUICKSE_TXT_SELMA2");
                                break;
                            case MotionModeType.Axis4567:
                                item.image = new Bitmap(_tpsRM.GetImage("TpsQuickSetMotionAxis79.png"));
                                item.imageSelected = new Bitmap(_tpsRM.GetImage("TpsQuickSetMotionAxis79.png"));
                                item.TpsJoggingPropertyBrowserItemPressed += new TpsJoggingPropertyBrowserEventHandler(Jp_JoggingPropertyBrowserItemPressed);
                                item.Tag = type;
                                item.ItemText = _tpsRM.GetString("QUICKSE_TXT_SELMA3");
                                break;
                            case MotionModeType.Reorient:
                                item.image = new Bitmap(_tpsRM.GetImage("TpsQuickSetMotionReorient.png"));
                                item.imageSelected = new Bitmap(_tpsRM.GetImage("TpsQuickSetMotionReorient.png"));
                                item.TpsJoggingPropertyBrowserItemPressed += new TpsJoggingPropertyBrowserEventHandler(Jp_JoggingPropertyBrowserItemPressed);
                                item.Tag = type;
                                item.ItemText = _tpsRM.GetString("QUICKSE_TXT_SELMR");
                                if(_activeMechUnitNotCalibrated) item.Enabled = false;
                                break;
                            case MotionModeType.Tool:
                                item.image = new Bitmap(_tpsRM.GetImage("TpsQuickSetMotionArm.png"));
                                item.imageSelected = new Bitmap(_tpsRM.GetImage("TpsQuickSetMotionArm.png"));
                                item.TpsJoggingPropertyBrowserItemPressed += new TpsJoggingPropertyBrowserEventHandler(Jp_JoggingPropertyBrowserItemPressed);
                                item.Tag = type;
                                item.ItemText = _tpsRM.GetString("QUICKSE_TXT_SELMARM");
                                if(_activeMechUnitNotCalibrated) item.Enabled = false;
                                break;
                        }
                        // Axis modes go to fixed positions and the rest are appended in the order
                        // returned; for example, Linear, Axis123, Axis456, Reorient end up as
                        // Axis123, Axis456, Linear, Reorient.
                        if (type==MotionModeType.Axis123){
                         _jpBrowser.TpsJoggingPropertyBrowserItems.Insert(0, item);
                        }else if(type==MotionModeType.Axis456){
                         _jpBrowser.TpsJoggingPropertyBrowserItems.Insert(1, item);
                        }else if(type==MotionModeType.Axis4567){
                         _jpBrowser.TpsJoggingPropertyBrowserItems.Insert(2, item);
                        }else{
                         _jpBrowser.TpsJoggingPropertyBrowserItems.Add(item);
                        }
                }//if
                }
                // With six or more items the browser uses a smaller offset and padding, 35 and 40,
                // than the 50 and 50 set in InitializeComponent.
                if (_jpBrowser.TpsJoggingPropertyBrowserItems.Count > 5) 
                {
                    _jpBrowser.OffsetX = 35;
                    _jpBrowser.ItemPaddingX = 40;
                }
                // Test names are set last, once _jpBrowser exists.
                ABBinit();
                Name = "JogMtnMod"; // For automatic test
            } 
            catch (Exception exc) 
            {
                ExceptionHelp.GenerateException(this, "TpsJoggingMotionModeDlg", exc);
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (!IsDisposed) {
                    if (disposing) {
                        if(_jpBrowser != null)
                        {
                            _jpBrowser.Dispose();
                        }
                        // The jogging object came from the caller, so it is only dropped here, not
                        // disposed.
                        _dclJogging = null;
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
        /// Initialize the Motion mode dialog's widgets.
        /// </summary>
        private void InitializeComponent() 
        {
            try 
            {
                _jpBrowser                      = new TpsJoggingPropertyBrowser();
                _jpBrowser.BackColor            = Color.White;
                _jpBrowser.BorderColor          = Color.Black;
                _jpBrowser.DisabledColor        = Color.White;
                _jpBrowser.ItemPaddingX         = 50;
                _jpBrowser.Location             = new Point(2, -1);
                _jpBrowser.OffsetX              = 50;
                _jpBrowser.OffsetY              = 0;
                _jpBrowser.SelectionVisible     = true;
                _jpBrowser.Size                 = new Size(636, 224);
                MainPanel.Controls.Add(_jpBrowser);
                Menu = new MainMenu();
                CancelItemEnabled = true;
                ActionItemEnabled = true;
                Text = _tpsRM.GetString("VIEWJOG_TXT_PROPM");
                LabelDescription.Text = "";
                LabelItemType.Text = _tpsRM.GetString("VIEWJOG_TXT_CSEL");
                LabelAction.Text = _tpsRM.GetString("VIEWJOG_TXT_SELM");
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
            _jpBrowser.Name = "JogMtnModBrw";
        }
        
        /// <summary>
        /// Sets the selected item depressed and all the others unpressed. 
        /// </summary>
        private void Jp_JoggingPropertyBrowserItemPressed(object sender, TpsJoggingPropertyBrowserEventArgs e)
        {
            try 
            {
                // Every other item is released and re-enabled (on an uncalibrated unit, not
                // Linear, Reorient or Tool), and the pressed one stays disabled.
                UnPressAllButtons(sender);
                // The label takes the pressed item's text straight away; if the controller refuses
                // the change, SelectCurrentModeButton resets it to the mode actually in use.
                LabelItem.Text = ((TpsJoggingPropertyBrowserItem)sender).ItemText; 
                _currentMotionMode = (MotionModeType)(((TpsJoggingPropertyBrowserItem)sender).Tag);
                
                // Active motion mode must be different from the current motion mode. 
                if (_currentMotionMode != _dclJogging.ActiveMotionMode) 
                {
                    // Pressing the mode that is already active sends nothing; otherwise the change
                    // is tried and the controller's mode is read back afterwards to see whether it
                    // took.
                    _updateMotionMode(_currentMotionMode);
                    // A refused change leaves the controller's mode, and the items show it again.
                    if (_currentMotionMode != _dclJogging.ActiveMotionMode)
                    {
                        SelectCurrentModeButton(_dclJogging.ActiveMotionMode);
                    }
                }
            } 
            catch (Exception exc) 
            {
                ExceptionHelp.HandleException(this, "Jp_JoggingPropertyBrowserItemPressed", exc);
            }
        }
        
        /// <summary>
        /// Sets all items to be unselected and unpressed
        /// </summary>
        private void UnPressAllButtons() 
        {
            
            try 
            {
                // Only Selected and Pressed are cleared; Enabled is left for the caller to set per
                // item.
                for (int i = 0; i < _jpBrowser.TpsJoggingPropertyBrowserItems.Count; i++) 
                {
                    TpsJoggingPropertyBrowserItem item = _jpBrowser.TpsJoggingPropertyBrowserItems[i];
                    item.Selected = false;
                    item.Pressed = false;
                }
            } 
            catch (Exception exc) 
            {
                ExceptionHelp.GenerateException(this, "UnPressAllButtons", exc);
            }
        }
        
        /// <summary>
        /// Sets all items to be unselected and enabled, except the passed sender_ButtonObj and, on an
        /// uncalibrated unit, the modes that need calibration
        /// </summary>
        private void UnPressAllButtons(object sender)
            
        {
            try 
            {
                for (int i = 0; i < _jpBrowser.TpsJoggingPropertyBrowserItems.Count; i++) 
                {
                    TpsJoggingPropertyBrowserItem item = _jpBrowser.TpsJoggingPropertyBrowserItems[i];
                    // The current selection is not enabled after btnPress.
                    // The else clause executes in the case where the user clicked two or more consecutive times the current mode
                    // without touching another mode. 
                    if(!item.Equals(sender))
                    {
                        // Every other item is re-enabled, except the calibrated-only modes.
                        item.Enabled = !NeedsCalibration(item);
                        item.Selected = false;
                        item.Pressed = false;
                    }
                    else
                    {
                        item.Enabled = false;
                    }
                    // The item is written back to the same index after its flags change.
                    _jpBrowser.TpsJoggingPropertyBrowserItems[i] = item;               
                } 
            } 
            catch (Exception exc) 
            {
                ExceptionHelp.GenerateException(this, "UnPressAllButtons", exc);
            }
        }
        /// <summary>
        /// Action Button Click event handler
        /// </summary>
        protected override void ActionItem_Click(object sender, EventArgs e)
        {
            try
            {
            // Mode changes are already sent to the controller when an item is pressed, so the
            // action button only runs the base behaviour.
            base.ActionItem_Click(sender, e);
            }
            catch(Exception exc) 
            {
                ExceptionHelp.HandleException(this, "ActionItem_Click", exc);
            }
        }

        /// <summary>
        /// Update selected motion
        /// </summary>
        private void _updateMotionMode(MotionModeType newMotionMode)
        {
            try 
            {
                MotionModeType oldMotionMode = _dclJogging.ActiveMotionMode;

                // A fresh Controller is created for each change, and the using block disposes it
                // after the finally block has released mastership.
                using (Controller _dclController = new Controller())
                {
                    bool masterRequested = false;
                    try 
                    {
                        try
                        {
                            _dclController.RequestMaster(MastershipResource.RobotStudioJogging);
                            // Set only after RequestMaster returns, so mastership is released only
                            // when it was granted, including when setting the mode throws.
                            masterRequested = true;
                            _dclJogging.ActiveMotionMode = newMotionMode;
                        }
                        #region catch _updateMotionMode
                        catch (DRAVEVIO.Robotics.GeneralException exc)
                        {
                            // For this one HResult a message box built from the
                            // COMMON_TXT_NOMASTERMSG and COMMON_TXT_NOMASTERCAPTION strings is
                            // shown and the method returns normally; other GeneralExceptions are
                            // passed to ExceptionHelp.ReThrowException.
                            if (exc.HResult == -1073445862)
                            {
                                MessageBox.Show(this, null, _tpsRM.GetString("COMMON_TXT_NOMASTERMSG"), _tpsRM.GetString("COMMON_TXT_NOMASTERCAPTION"), System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxButtons.OK);
                            }
                            else
                            {
                                ExceptionHelp.ReThrowException(this, "_updateMotionMode", exc);
                            }
                        }
                        #endregion
                    }
                    finally
                    {
                       if(masterRequested)  _dclController.ReleaseMaster(MastershipResource.RobotStudioJogging);
                    }
                }
            } 
            catch (Exception exc) 
            {
                // Errors outside the inner catch, such as from creating the Controller or
                // releasing mastership, are reported through GenerateException.
                ExceptionHelp.GenerateException(this, "_updateMotionMode", exc);
            }
        }
        
        /// <summary>
        /// Sets back the selected mode to the original one before the user opened the dialog box.
        /// </summary>
        protected override void CancelItem_Click(object sender, EventArgs e)
        {
            try 
            {
                // The mode at open is restored before closing, only when it was changed.
                if (_originalMotionMode != _dclJogging.ActiveMotionMode)
                {
                    // Uses the same mastership-guarded path as a press, so a refused restore shows
                    // the same message box as a refused press.
                    _updateMotionMode(_originalMotionMode);
                }
                base.CancelItem_Click(sender, e);
            }
            catch (Exception exc) 
            {
                ExceptionHelp.HandleException(this, "CancelItem_Click", exc);
            }
        }
        
        /// <summary>
        /// True for Linear, Reorient and Tool while the active unit is not calibrated.
        /// </summary>
        private bool NeedsCalibration(TpsJoggingPropertyBrowserItem item)
        {
            // For example, on an uncalibrated unit Tool gives true and Axis123 gives false; on a
            // calibrated unit every mode gives false.
            MotionModeType mode = (MotionModeType)item.Tag;
            return _activeMechUnitNotCalibrated && (mode == MotionModeType.Linear || mode == MotionModeType.Reorient || mode == MotionModeType.Tool);
        }

        /// <summary>
        /// Selects and greys out the button that corresponds to the new motion mode after a linked action. 
        /// </summary>
        internal void SelectCurrentModeButton(MotionModeType NewMode)
        {
            try
            {
                // The parameterless overload clears Pressed and Selected first, so only the
                // matching item ends up pressed.
                UnPressAllButtons();
                foreach (TpsJoggingPropertyBrowserItem item in _jpBrowser.TpsJoggingPropertyBrowserItems)
                {
                    MotionModeType modeType = (MotionModeType) item.Tag;
                    // The matching item becomes the only pressed, selected and disabled one and
                    // sets the label; if no item matches, every item ends up unpressed.
                    if(NewMode == modeType)
                    {
                        item.Selected = true;
                        item.Pressed = true;
                        // The new current mode is disabled so it cannot be pressed again. All
                        // other items are enabled, except the calibrated-only modes.
                        item.Enabled = false;
                        LabelItem.Text = item.ItemText;
                    }
                    else 
                    {
                        item.Enabled = !NeedsCalibration(item);
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "SelectCurrentModeButton", exc);
            }
        }
     } // class
} // namespace
