/*
 * Shows a dialog where the user picks the jog increment from the list that the Dcl.Jogging object
 * offers. The constructor builds one browser item per offered increment, marks the active one as
 * pressed and disabled, and wires each item to a press handler. A press updates the label and the
 * pending choice in _currentIncrement and re-enables every other item, so only the pressed item
 * stays disabled. Within this file, the choice reaches the jogging object only when the action
 * button is clicked, through ActionItem_Click.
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
    /// Dialog built on GTPUMasterDialog_Input1; MainPanel, the labels, Menu and the cancel and
    /// action items used here all come from that base class.
    /// </summary>
    internal class TpsJoggingIncrDlg
        : GTPUMasterDialog_Input1
    {
        /// <summary>
        /// Holds the increment items; it is created in InitializeComponent, so every use depends on
        /// that call having run first.
        /// </summary>
        private TpsJoggingPropertyBrowser _jpBrowser;
        private Dcl.Jogging _dclJogging = null;
        /// <summary>
        /// Increment chosen in the dialog but not yet written back; it starts as the jogging
        /// object's active increment and changes with each item press.
        /// </summary>
        private IncrementalModeType _currentIncrement;
        /// <summary>
        /// Source of every label string and item image; a field initialiser runs before the
        /// constructor body, so InitializeComponent can already use it.
        /// </summary>
        private TpsResourceManager _tpsRM = new TpsResourceManager();
        /// <summary>
        /// Expects a non-null jogging object, because GetIncrements and ActiveIncrement are read
        /// from it at once; a failure anywhere here goes to ExceptionHelp.GenerateException, and
        /// any items added before the throw stay in the browser.
        /// </summary>
        public TpsJoggingIncrDlg(Dcl.Jogging dclJogging)
        {
            try
            {
                this._dclJogging = dclJogging;
                // Must come before the loop, which adds items to the _jpBrowser this call creates.
                InitializeComponent();
                TpsJoggingPropertyBrowserItem jpItem;
                IncrementalModeType[] incrs = this._dclJogging.GetIncrements();
                this._currentIncrement = this._dclJogging.ActiveIncrement;
                
                // Items are added in the order GetIncrements returns them; an empty array leaves
                // the browser empty and LabelItem unchanged.
                foreach (IncrementalModeType incr in incrs)
                {
                    jpItem = new TpsJoggingPropertyBrowserItem();
                    //if active increment make state pressed disable
                    if (this._currentIncrement == incr)
                    {
                        //update label
                        switch (incr)
                        {
                            case IncrementalModeType.None:
                                this.LabelItem.Text = this._tpsRM.GetString("VIEWJOG_TXT_INCNONE");
                                break;
                            case IncrementalModeType.Small:
                                this.LabelItem.Text = this._tpsRM.GetString("VIEWJOG_TXT_INCSMALL");
                                break;
                            case IncrementalModeType.Medium:
                                this.LabelItem.Text = this._tpsRM.GetString("VIEWJOG_TXT_INCMEDIUM");
                                break;
                            case IncrementalModeType.Large:
                                this.LabelItem.Text = this._tpsRM.GetString("VIEWJOG_TXT_INCLARGE");
                                break;
                            case IncrementalModeType.User:
                                this.LabelItem.Text = this._tpsRM.GetString("VIEWJOG_TXT_INCUSER");
                                break;
                        }
                        // The active item starts disabled, Selected and Pressed, which is the same
                        // state UnPressAllButtons(sender) leaves on an item the user presses
                        // later.
                        jpItem.Enabled = false;
                        jpItem.Selected = true;
                        jpItem.Pressed = true;
                    }
                    // Sets the look, text and handler for each known increment; Tag stores the
                    // enum value that the handlers cast back. A value that matches no case is
                    // still added, with no image, text, tag or handler.
                    switch (incr)
                    {
                        case IncrementalModeType.None:
                            // The normal and selected images use the same picture, each held in
                            // its own Bitmap copy.
                            jpItem.image = new Bitmap(this._tpsRM.GetImage("TpsQuickSetIncrNo.png"));
                            jpItem.imageSelected = new Bitmap(this._tpsRM.GetImage("TpsQuickSetIncrNo.png"));
                            jpItem.TpsJoggingPropertyBrowserItemPressed += new TpsJoggingPropertyBrowserEventHandler(_jp_JoggingPropertyBrowserItemPressed);
                            jpItem.Tag = IncrementalModeType.None;
                            jpItem.ItemText = this._tpsRM.GetString("VIEWJOG_TXT_INCNONE");
                            break;
                        case IncrementalModeType.Small:
                            jpItem.image = new Bitmap(this._tpsRM.GetImage("TpsQuickSetIncrSmallUp.png"));
                            jpItem.imageSelected = new Bitmap(this._tpsRM.GetImage("TpsQuickSetIncrSmallUp.png"));
                            jpItem.TpsJoggingPropertyBrowserItemPressed += new TpsJoggingPropertyBrowserEventHandler(_jp_JoggingPropertyBrowserItemPressed);
                            jpItem.Tag = IncrementalModeType.Small;
                            jpItem.ItemText = this._tpsRM.GetString("VIEWJOG_TXT_INCSMALL");
                            break;
                        case IncrementalModeType.Medium:
                            jpItem.image = new Bitmap(this._tpsRM.GetImage("TpsQuickSetIncrMediumUp.png"));
                            jpItem.imageSelected = new Bitmap(this._tpsRM.GetImage("TpsQuickSetIncrMediumUp.png"));
                            jpItem.TpsJoggingPropertyBrowserItemPressed += new TpsJoggingPropertyBrowserEventHandler(_jp_JoggingPropertyBrowserItemPressed);
                            jpItem.Tag = IncrementalModeType.Medium;
                            jpItem.ItemText = this._tpsRM.GetString("VIEWJOG_TXT_INCMEDIUM");
                            break;
                        case IncrementalModeType.Large:
                            jpItem.image = new Bitmap(this._tpsRM.GetImage("TpsQuicksetIncrLargeUp.png"));
                            jpItem.imageSelected = new Bitmap(this._tpsRM.GetImage("TpsQuicksetIncrLargeUp.png"));
                            jpItem.TpsJoggingPropertyBrowserItemPressed += new TpsJoggingPropertyBrowserEventHandler(_jp_JoggingPropertyBrowserItemPressed);
                            jpItem.Tag = IncrementalModeType.Large;
                            jpItem.ItemText = this._tpsRM.GetString("VIEWJOG_TXT_INCLARGE");
                            break;
                        case IncrementalModeType.User:
                            jpItem.image = new Bitmap(this._tpsRM.GetImage("TpsQuickSetIncrUserUp.png"));
                            jpItem.imageSelected = new Bitmap(this._tpsRM.GetImage("TpsQuickSetIncrUserUp.png"));
                            // Only the User item is wired to the user-defined handler; every other
                            // item shares _jp_JoggingPropertyBrowserItemPressed.
                            jpItem.TpsJoggingPropertyBrowserItemPressed += new TpsJoggingPropertyBrowserEventHandler(_jp_UserDefined_JoggingPropertyBrowserItemPressed);
                            jpItem.Tag = IncrementalModeType.User;
                            jpItem.ItemText = this._tpsRM.GetString("VIEWJOG_TXT_INCUSER");
                            break;
                    }
                    this._jpBrowser.TpsJoggingPropertyBrowserItems.Add(jpItem);
                }
                ABBinit();
                this.Name = "JogIncr";
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "TpsJoggingIncrDlg", exc);
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Cleanup runs only for an explicit Dispose on a dialog not yet disposed: the browser
            // is disposed, the jogging reference is dropped, and then the base class releases the
            // rest. Any exception goes to GenerateException rather than leaving the method.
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
                this._jpBrowser.DisabledColor = System.Drawing.Color.White;
                this._jpBrowser.ItemPaddingX = 50;
                this._jpBrowser.Location = new System.Drawing.Point(2, -1);
                this._jpBrowser.OffsetX = 50;
                this._jpBrowser.OffsetY = 0;
                this._jpBrowser.SelectionVisible = true;
                this._jpBrowser.Size = new System.Drawing.Size(636, 224);

                this.MainPanel.Controls.Add(this._jpBrowser);

                this.Text = this._tpsRM.GetString("VIEWJOG_TXT_PROPINC");
                this.LabelDescription.Text = "";
                this.LabelItemType.Text = this._tpsRM.GetString("VIEWJOG_TXT_CSEL");
                this.LabelAction.Text = this._tpsRM.GetString("VIEWJOG_TXT_SELINC");
                this.Menu = new DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu();
                this.CancelItemEnabled = true;
                this.ActionItemEnabled = true;
                this.Icon = this._tpsRM.GetImage("tpu-Jogging32.png");

            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "InitializeComponent", exc);
            }
        }

        /// <summary>
        /// Names the browser control, so it needs the _jpBrowser from InitializeComponent.
        /// </summary>
        private void ABBinit()
        {
            this._jpBrowser.Name = "JogIncrBrw";
        }

        #region eventhandlers
        /// <summary>
        /// Handles presses on every increment item except User. It disables the pressed item and
        /// resets the others, shows the pressed item's text, and records its Tag as the pending
        /// increment. sender must be an item whose Tag holds an IncrementalModeType, as the
        /// constructor sets it; otherwise the cast throws and the error goes to HandleException.
        /// </summary>
        private void _jp_JoggingPropertyBrowserItemPressed(object sender, TpsJoggingPropertyBrowserEventArgs e)
        {
            try
            {
                UnPressAllButtons(sender);
                this.LabelItem.Text = ((TpsJoggingPropertyBrowserItem)sender).ItemText;
                this._currentIncrement = (IncrementalModeType)((TpsJoggingPropertyBrowserItem)sender).Tag;
            }
            catch (Exception exc)
            {
                ExceptionHelp.HandleException(this, "_jp_JoggingPropertyBrowserItemPressed", exc);
            }
        }

        /// <summary>
        /// Handler for the User item; it runs the same steps as the general handler, so a User
        /// choice is recorded the same way.
        /// </summary>
        private void _jp_UserDefined_JoggingPropertyBrowserItemPressed(object sender, TpsJoggingPropertyBrowserEventArgs e)
        {
            try
            {
                UnPressAllButtons(sender);
                this.LabelItem.Text = ((TpsJoggingPropertyBrowserItem)sender).ItemText;
                this._currentIncrement = (IncrementalModeType)((TpsJoggingPropertyBrowserItem)sender).Tag;
            }
            catch (Exception exc)
            {
                ExceptionHelp.HandleException(this, "_jp_UserDefined_JoggingPropertyBrowserItemPressed", exc);
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Clears Selected and Pressed on every item but leaves Enabled as it is, unlike the
        /// overload that takes sender.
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
        /// Makes the pressed item the only disabled one. Every other item is enabled and cleared,
        /// while sender keeps its Selected and Pressed state and is disabled; each item is matched
        /// to sender through Equals.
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
                        jpItem.Enabled = true;
                        jpItem.Selected = false;
                        jpItem.Pressed = false;
                    }
                    else
                    {
                        jpItem.Enabled = false;
                    }
                    this._jpBrowser.TpsJoggingPropertyBrowserItems[i] = jpItem;
                }
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "UnPressAllButtons", exc);
            }
        }
        #endregion

        #region dialog buttons
        /// <summary>
        /// Writes the pending increment to the jogging object before the base action runs; if the
        /// setter throws, the base action is skipped and the error goes to HandleException.
        /// </summary>
        protected override void ActionItem_Click(object sender, System.EventArgs e)
        {
            try
            {
                this._dclJogging.ActiveIncrement = this._currentIncrement;
                base.ActionItem_Click(sender, e);
            }
            catch (Exception exc)
            {
                ExceptionHelp.HandleException(this, "ActionItem_Click", exc);
            }
        }

        private void UserDef_CmdBarItemPressed(object sender, System.EventArgs e)
        {
            
        }
        #endregion
    }
}
