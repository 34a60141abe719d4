/*
 * Shows a dialog for locking joystick directions, built from four toggle items: None, X, Y and Z.
 * The starting lock given to the constructor decides which items start pressed, so a combined lock
 * such as XYAxis shows both the X and Y items pressed. Each press changes _currentJoystickLock by
 * adding or subtracting the pressed item's axis value, keeps the None item in step, and refreshes
 * the label through DisplayJoystickLock. Clicking the action button turns the pending lock into
 * three per-axis flags for JoyStick.Lock.
 */
namespace DRAVEVIO.Robotics.Tps.Controls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using DRAVEVIO.Robotics.Dcl;
    using DRAVEVIO.Robotics.Controllers.MotionDomain;
    using DRAVEVIO.Robotics.Tps.Resources;
    using DRAVEVIO.Robotics.Tps.Windows.Forms;

    /// <summary>
    /// Unlike the increment dialog, this dialog never disables an item, so each axis item can be
    /// toggled on and off again.
    /// </summary>
    internal class TpsJoggingJoystickLockDlg
        : GTPUMasterDialog_Input1
    {
        private TpsJoggingPropertyBrowser _jpBrowser;
        private Dcl.Jogging _dclJogging = null;
        /// <summary>
        /// Pending lock, built up from single-axis members by integer addition and subtraction; it
        /// is passed to the joystick only in ActionItem_Click.
        /// </summary>
        private TpsJoystickDirectionLockType _currentJoystickLock;
        /// <summary>
        /// Text of the None item, used to recognise that item by its ItemText in the press handler.
        /// It comes from the same resource key as the item's own text, and the match depends on
        /// both staying on that key.
        /// </summary>
        private string _noneStr;
        private TpsResourceManager _tpsRM = new TpsResourceManager();
        /// <summary>
        /// _currentJoystickLock must be set before the buttons are made, because CreateLockButton
        /// reads it to decide which items start pressed; _noneStr is loaded before any press can
        /// reach the handler.
        /// </summary>
        public TpsJoggingJoystickLockDlg(Dcl.Jogging dclJogging, TpsJoystickDirectionLockType joystickLock)
        {
            try
            {
                this._dclJogging = dclJogging;
                this._currentJoystickLock = joystickLock;
                InitializeComponent();
                this._noneStr = this._tpsRM.GetString("VIEWJOG_TXT_LOCKNONE");
                DisplayJoystickLock(this._currentJoystickLock);
                // Items appear in the order None, X, Y, Z; combined locks have no item of their
                // own and show as several pressed axis items.
                CreateLockButton(TpsJoystickDirectionLockType.None);
                CreateLockButton(TpsJoystickDirectionLockType.XAxis);
                CreateLockButton(TpsJoystickDirectionLockType.YAxis);
                CreateLockButton(TpsJoystickDirectionLockType.ZAxis);
                ABBinit();
                this.Name = "JogJoyLoc";
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "TpsJoggingJoystickLockDlg", exc);
            }
        }
        #region private method
        /// <summary>
        /// Builds one item for a single lock type. The None item gets no JoyStickLock value and
        /// keeps the enum's default, and the handler finds it by text. An axis item starts pressed
        /// when the current lock includes that axis: for example, a current lock of XZAxis presses
        /// the X and Z items and leaves Y unpressed.
        /// </summary>
        private void CreateLockButton(TpsJoystickDirectionLockType locktype)
        {
            try
            {
                TpsJoggingJoystickLockItem jpItem = new TpsJoggingJoystickLockItem();
                switch (locktype)
                {
                    case TpsJoystickDirectionLockType.None:
                        jpItem.image = new Bitmap(this._tpsRM.GetImage("TpsJoystickLockUnlocked.png"));
                        jpItem.imageSelected = new Bitmap(this._tpsRM.GetImage("TpsJoystickLockUnlocked.png"));
                        jpItem.TpsJoggingPropertyBrowserItemPressed += new TpsJoggingPropertyBrowserEventHandler(Jp_JoggingPropertyBrowserItemPressed);
                        if (this._currentJoystickLock == TpsJoystickDirectionLockType.None)
                        {
                            jpItem.Selected = true;
                            jpItem.Pressed = true;
                        }
                        jpItem.ItemText = this._tpsRM.GetString("VIEWJOG_TXT_LOCKNONE");
                        break;
                    case TpsJoystickDirectionLockType.XAxis:
                        jpItem.image = new Bitmap(this._tpsRM.GetImage("TpsJoystickLockXaxis.png"));
                        jpItem.imageSelected = new Bitmap(this._tpsRM.GetImage("TpsJoystickLockXaxis.png"));
                        jpItem.TpsJoggingPropertyBrowserItemPressed += new TpsJoggingPropertyBrowserEventHandler(Jp_JoggingPropertyBrowserItemPressed);
                        jpItem.JoyStickLock = TpsJoystickDirectionLockType.XAxis;
                        if (this._currentJoystickLock == TpsJoystickDirectionLockType.XAxis ||
                             this._currentJoystickLock == TpsJoystickDirectionLockType.XYAxis ||
                             this._currentJoystickLock == TpsJoystickDirectionLockType.XZAxis ||
                             this._currentJoystickLock == TpsJoystickDirectionLockType.XYZAxis)
                        {
                            jpItem.Selected = true;
                            jpItem.Pressed = true;
                        }
                        jpItem.ItemText = this._tpsRM.GetString("VIEWJOG_TXT_LOCKX");
                        break;
                    case TpsJoystickDirectionLockType.YAxis:
                        jpItem.image = new Bitmap(this._tpsRM.GetImage("TpsJoystickLockYaxis.png"));
                        jpItem.imageSelected = new Bitmap(this._tpsRM.GetImage("TpsJoystickLockYaxis.png"));
                        jpItem.TpsJoggingPropertyBrowserItemPressed += new TpsJoggingPropertyBrowserEventHandler(Jp_JoggingPropertyBrowserItemPressed);
                        jpItem.JoyStickLock = TpsJoystickDirectionLockType.YAxis;
                        if (this._currentJoystickLock == TpsJoystickDirectionLockType.YAxis ||
                             this._currentJoystickLock == TpsJoystickDirectionLockType.XYAxis ||
                             this._currentJoystickLock == TpsJoystickDirectionLockType.YZAxis ||
                             this._currentJoystickLock == TpsJoystickDirectionLockType.XYZAxis)
                        {
                            jpItem.Selected = true;
                            jpItem.Pressed = true;
                        }
                        jpItem.ItemText = this._tpsRM.GetString("VIEWJOG_TXT_LOCKY");
                        break; 
                    case TpsJoystickDirectionLockType.ZAxis:
                        jpItem.image = new Bitmap(this._tpsRM.GetImage("TpsJoystickLockZaxis.png"));
                        jpItem.imageSelected = new Bitmap(this._tpsRM.GetImage("TpsJoystickLockZaxis.png"));
                        jpItem.TpsJoggingPropertyBrowserItemPressed += new TpsJoggingPropertyBrowserEventHandler(Jp_JoggingPropertyBrowserItemPressed);
                        jpItem.JoyStickLock = TpsJoystickDirectionLockType.ZAxis;
                        if (this._currentJoystickLock == TpsJoystickDirectionLockType.ZAxis ||
                             this._currentJoystickLock == TpsJoystickDirectionLockType.XZAxis ||
                             this._currentJoystickLock == TpsJoystickDirectionLockType.YZAxis ||
                             this._currentJoystickLock == TpsJoystickDirectionLockType.XYZAxis)
                        {
                            jpItem.Selected = true;
                            jpItem.Pressed = true;
                        }
                        jpItem.ItemText = this._tpsRM.GetString("VIEWJOG_TXT_LOCKZ");
                        break;
                }
                // A locktype outside the four cases still adds an item, with no image, text or
                // handler.
                this._jpBrowser.TpsJoggingPropertyBrowserItems.Add(jpItem);
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "CreateLockButton", exc);
            }
        }
        #endregion
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Cleanup runs only for an explicit Dispose on a dialog not yet disposed: the browser
            // is disposed, the jogging reference is dropped, and the base class releases the rest;
            // errors go to GenerateException.
            try
            {
                if (!IsDisposed)
                {
                    if (disposing)
                    {
                        if (this._jpBrowser != null)
                        {
                            this._jpBrowser.Dispose();
                        }
                        this._dclJogging = null;
                        // Call Dispose method in base class to dispose all remaining resources.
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
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            try
            {
                this._jpBrowser = new TpsJoggingPropertyBrowser();

                this._jpBrowser.BackColor = System.Drawing.Color.White;
                this._jpBrowser.BorderColor = System.Drawing.Color.Black;
                this._jpBrowser.DisabledColor = System.Drawing.Color.Gray;
                this._jpBrowser.ItemPaddingX = 50;
                this._jpBrowser.Location = new System.Drawing.Point(2, -1);
                this._jpBrowser.OffsetX = 50;
                this._jpBrowser.OffsetY = 0;
                this._jpBrowser.SelectionVisible = true;
                this._jpBrowser.Size = new System.Drawing.Size(636, 224);
                this.LabelItem.Width = 300;
                this.MainPanel.Controls.Add(this._jpBrowser);
                this.Menu = new DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu();
                this.CancelItemEnabled = true;
                this.ActionItemEnabled = true;
                this.Text = this._tpsRM.GetString("VIEWJOG_TXT_LOCKTITLE");
                this.LabelDescription.Text = "";
                this.LabelItemType.Text = this._tpsRM.GetString("VIEWJOG_TXT_CSEL");
                this.LabelAction.Text = this._tpsRM.GetString("VIEWJOG_TXT_SELLOCK");
                this.Icon = this._tpsRM.GetImage("tpu-Jogging32.png");
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "InitializeComponent", exc);
            }
        }

        /// <summary>
        /// Names the browser control, so it needs the _jpBrowser created in InitializeComponent.
        /// </summary>
        private void ABBinit()
        {
            this._jpBrowser.Name = "JogJoyLocBrw";
        }

        #region eventhandlers
        /// <summary>
        /// Toggles one axis in the pending lock or resets the lock to None. Pressing None clears
        /// every other item and sets the lock to None. Pressing an axis item adds its value when
        /// the item now reads Selected and subtracts it when it does not. For example, with XAxis
        /// current, selecting Y gives XAxis + YAxis, which the code expects to equal XYAxis, and
        /// deselecting X after that leaves YAxis.
        /// </summary>
        private void Jp_JoggingPropertyBrowserItemPressed(Object sender, TpsJoggingPropertyBrowserEventArgs e)
        {
            try
            {
                int currentint = 0;
                int newint = 0;
                TpsJoggingJoystickLockItem noneItem = null;
                if (((TpsJoggingJoystickLockItem)sender).ItemText == this._noneStr)
                {
                    UnPressAllButtons(sender);
                    this.LabelItem.Text = ((TpsJoggingJoystickLockItem)sender).ItemText;
                    ((TpsJoggingJoystickLockItem)sender).Selected = true;
                    ((TpsJoggingJoystickLockItem)sender).Pressed = true;
                    this._currentJoystickLock = TpsJoystickDirectionLockType.None;
                }
                else
                {
                    // The arithmetic depends on each combined enum member being the sum of its
                    // single-axis members, the same relation CreateLockButton's conditions assume.
                    currentint = (int)this._currentJoystickLock;
                    newint = (int)((TpsJoggingJoystickLockItem)sender).JoyStickLock;
                    if (((TpsJoggingJoystickLockItem)sender).Selected)
                        this._currentJoystickLock = (TpsJoystickDirectionLockType)(currentint + newint);
                    else
                        this._currentJoystickLock = (TpsJoystickDirectionLockType)(currentint - newint);
                    // Finds the None item by its text; if several items match, the last one wins.
                    for (int i = 0; i < this._jpBrowser.TpsJoggingPropertyBrowserItems.Count; i++)
                    {
                        if (((TpsJoggingJoystickLockItem)this._jpBrowser.TpsJoggingPropertyBrowserItems[i]).ItemText == _noneStr)
                            noneItem = (TpsJoggingJoystickLockItem)this._jpBrowser.TpsJoggingPropertyBrowserItems[i];
                    }
                    // When the new sum is above zero, None is released; otherwise, for example
                    // after the only locked axis is deselected, None is shown pressed again.
                    if ((int)this._currentJoystickLock > 0 && noneItem != null)
                    {
                        noneItem.Selected = false;
                        noneItem.Pressed = false;
                    }
                    else
                    {
                        noneItem.Selected = true;
                        noneItem.Pressed = true;
                    }
                }
                // Runs after both branches; a value that matches none of the eight cases leaves
                // the label unchanged.
                DisplayJoystickLock(this._currentJoystickLock);
            }
            catch (Exception exc)
            {
                ExceptionHelp.HandleException(this, "Jp_JoggingPropertyBrowserItemPressed", exc);
            }
             
        }

        #endregion

        #region private methods
        /// <summary>
        /// Clears Selected and Pressed on every item, including sender, and leaves Enabled
        /// untouched.
        /// </summary>
        private void UnPressAllButtons()
        {
            try
            {
                TpsJoggingPropertyBrowserItem jpItem;
                for (int i = 0; i < this._jpBrowser.TpsJoggingPropertyBrowserItems.Count; i++)
                {
                    jpItem = this._jpBrowser.TpsJoggingPropertyBrowserItems[i];

                    jpItem.Selected = false;
                    jpItem.Pressed = false;
                }
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "UnPressAllButtons", exc);
            }
        }

        /// <summary>
        /// Clears every item except sender, which keeps its state. Enabled is never changed here,
        /// unlike the increment dialog's overload.
        /// </summary>
        private void UnPressAllButtons(object sender)
        {
            try
            {
                TpsJoggingPropertyBrowserItem jpItem;
                for (int i = 0; i < this._jpBrowser.TpsJoggingPropertyBrowserItems.Count; i++)
                {
                    jpItem = this._jpBrowser.TpsJoggingPropertyBrowserItems[i];
                    if (!jpItem.Equals(sender))
                    {
                        jpItem.Selected = false;
                        jpItem.Pressed = false;
                    }
                    this._jpBrowser.TpsJoggingPropertyBrowserItems[i] = jpItem;
                }
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "UnPressAllButtons", exc);
            }
        }

        /// <summary>
        /// Maps each of the eight lock members to a label string; combined members have their own
        /// strings, separate from the single-axis texts shown on the buttons.
        /// </summary>
        private void DisplayJoystickLock(TpsJoystickDirectionLockType lockType)
        {
            try
            {
                switch (lockType)
                {
                    case TpsJoystickDirectionLockType.None:
                        this.LabelItem.Text = this._tpsRM.GetString("VIEWJOG_TXT_LOCKNONE");
                        break;
                    case TpsJoystickDirectionLockType.XAxis:
                        this.LabelItem.Text = this._tpsRM.GetString("VIEWJOG_TXT_LOCKTX");
                        break;
                    case TpsJoystickDirectionLockType.YAxis:
                        this.LabelItem.Text = this._tpsRM.GetString("VIEWJOG_TXT_LOCKTY");
                        break;
                    case TpsJoystickDirectionLockType.XYAxis:
                        this.LabelItem.Text = this._tpsRM.GetString("VIEWJOG_TXT_LOCKTXY");
                        break;
                    case TpsJoystickDirectionLockType.ZAxis:
                        this.LabelItem.Text = this._tpsRM.GetString("VIEWJOG_TXT_LOCKTZ");
                        break;
                    case TpsJoystickDirectionLockType.XZAxis:
                        this.LabelItem.Text = this._tpsRM.GetString("VIEWJOG_TXT_LOCKTXZ");
                        break;
                    case TpsJoystickDirectionLockType.YZAxis:
                        this.LabelItem.Text = this._tpsRM.GetString("VIEWJOG_TXT_LOCKTYZ");
                        break;
                    case TpsJoystickDirectionLockType.XYZAxis:
                        this.LabelItem.Text = this._tpsRM.GetString("VIEWJOG_TXT_LOCKALL");
                        break;
                }
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "DisplayJoystickLock", exc);
            }
        }
        #endregion

        #region dialog buttons

        /// <summary>
        /// Turns the pending lock into three flags for JoyStick.Lock, in X, Y, Z order as the cases
        /// show, and then runs the base action. A value that matches no case skips the lock call
        /// but still runs the base action.
        /// </summary>
        protected override void ActionItem_Click(object sender, System.EventArgs e)
        {
            try
            {
                switch (this._currentJoystickLock)
                {
                    case TpsJoystickDirectionLockType.None:
                        JoyStick.Lock(false, false, false);
                        break;
                    case TpsJoystickDirectionLockType.XAxis:
                        JoyStick.Lock(true, false, false);
                        break;
                    case TpsJoystickDirectionLockType.YAxis:
                        JoyStick.Lock(false, true, false);
                        break;
                    case TpsJoystickDirectionLockType.XYAxis:
                        JoyStick.Lock(true, true, false);
                        break;
                    case TpsJoystickDirectionLockType.ZAxis:
                        JoyStick.Lock(false, false, true);
                        break;
                    case TpsJoystickDirectionLockType.XZAxis:
                        JoyStick.Lock(true, false, true);
                        break;
                    case TpsJoystickDirectionLockType.YZAxis:
                        JoyStick.Lock(false, true, true);
                        break;
                    case TpsJoystickDirectionLockType.XYZAxis:
                        JoyStick.Lock(true, true, true);
                        break;
                }
                base.ActionItem_Click(sender, e);
            }
            catch (Exception exc)
            {
                ExceptionHelp.HandleException(this, "ActionItem_Click", exc);
            }
        }
        #endregion
    }
}
