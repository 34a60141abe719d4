/*
 * Shows the jogging settings of the active mechanical unit as two side-by-side lists, fixed labels
 * on the left and current values on the right, and opens a settings dialog when a row is picked.
 * The rows are built once in a fixed order, and every update method reaches a row by its index, so
 * the two lists and those indexes must stay in step. Controller events from the jogging object are
 * marshalled to the control's thread with Invoke and then refresh either the whole list or one
 * row. Most refreshes raise TpsJoggingPropertiesUpdated and ask the owning jogging view to
 * reposition itself. A private state, set through InAuto, InManaulFullSpeed, InSystemFailure and
 * InNormal, decides whether a click opens a dialog or shows a warning. Activate and Deactivate add
 * and remove the event subscriptions behind a flag, so repeated calls never subscribe twice.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using System.Runtime.CompilerServices;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Tps.Controls.Jogging;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using ListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;

namespace DRAVEVIO.Robotics.Tps.Controls
{
  /// <summary>
  /// Control placed in a jogging view. It keeps each dialog it opens in a field so it can close all
  /// of them on a state change and can tell them apart in Dlg_close.
  /// </summary>
  internal class TpsJoggingProperties : TpsControl
  {
    #region constructors

    /// <summary>
    /// Construction order matters: the controls must exist before fonts and rows are set, and rows
    /// must exist before anything writes to them. The flag is still false here, so Activate runs.
    /// Because Activate always calls UpdateListView, the list is refreshed twice during
    /// construction.
    /// </summary>
    public TpsJoggingProperties(TpsViewJogging tpsCtrlJogging, DRAVEVIO.Robotics.Dcl.Jogging dclJogging, Controller dclController)
    {
      try
      {
        _dclJogging = dclJogging;
        _dclController = dclController;
        _tpsCtrlJogging = tpsCtrlJogging;
        // Owned by this control and disposed in Dispose.
        _motion = new Motion();

        // Must run before SetFonts, which assigns a font to _group, and before AddListViewItems,
        // which fills the lists created here.
        InitializeComponent();
        SetFonts();
        AddListViewItems(JoggingModes.Linear); // This has to be called before event subscriptions for changes are done (otherwise we will get unwanted events that mess things up)
        DisplayAbsAccStatus(); // This has to be called before event subscriptions for changes are done (otherwise we will get unwanted events that mess things up)	
        // Writes to state rows 0 to 8, so it relies on the nine rows added above.
        UpdateListView();
        if (!_subscribtionsAreActivated)
        {
          Activate();
        }

        ABBinit();
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.GenerateException(this, "TpsJoggingProperties", exc);
      }
    }

    #endregion

    #region public functions

    /// <summary>
    /// Closes every open dialog and records Auto. After this, clicks show a warning instead of
    /// opening a dialog, except the mechanical-unit row under soft safety. Event subscriptions stay
    /// active, so the rows keep updating.
    /// </summary>
    public void InAuto()
    {
      try
      {
        disposeAllPossibleDialogs();
        _internalState = TpsJoggingProperties.InternalState.Auto;
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.GenerateException(this, "InAuto", exc);
      }
    }

    /// <summary>
    /// Same as InAuto, but records the manual full speed state, which selects its own warning text
    /// in ListView_Click.
    /// </summary>
    public void InManaulFullSpeed()
    {
      try
      {
        disposeAllPossibleDialogs();
        _internalState = TpsJoggingProperties.InternalState.ManaulFullSpeed;
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.GenerateException(this, "InAuto", exc);
      }
    }

    /// <summary>
    /// Unsubscribes from the controller events first, so no further refreshes are marshalled in,
    /// then closes the dialogs. Once SystemFailure is recorded, UpdateListView returns without
    /// touching the rows.
    /// </summary>
    public void InSystemFailure()
    {
      try
      {
        Deactivate();
        disposeAllPossibleDialogs();
        _internalState = TpsJoggingProperties.InternalState.SystemFailure;
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.GenerateException(this, "InSystemFailure", exc);
      }
    }
    
    /// <summary>
    /// Only leaves Auto or ManaulFullSpeed. SystemFailure stays, because nothing in this class
    /// clears it, and the subscriptions dropped by InSystemFailure are not restored here.
    /// </summary>
    public void InNormal()
    {
      try
      {
        if (_internalState != TpsJoggingProperties.InternalState.SystemFailure)
        {
          _internalState = TpsJoggingProperties.InternalState.Normal;
        }
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.GenerateException(this, "InNormal", exc);
      }
    }

    #endregion

    #region dispose

    /// <summary>
    /// Unsubscribes before _dclJogging is cleared, because Deactivate dereferences _dclJogging.
    /// Reversing that order would make unsubscribing fail. The IsDisposed check keeps a second call
    /// from repeating the work.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      try
      {
        if (IsDisposed == false)
        {
          if (disposing)
          {
            if (_subscribtionsAreActivated)
            {
              Deactivate();
            }

            _dclJogging = null;
            _dclController = null;
            if (_listViewLabel != null) _listViewLabel.Dispose();
            _listViewLabel = null;
            if (_listViewState != null) _listViewState.Dispose();
            _listViewState = null;
            if (_motion != null) _motion.Dispose();
            _motion = null;
          }

          base.Dispose(disposing);
        }
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.GenerateException(this, "Dispose", exc);
      }
    }

    /// <summary>
    /// Disposes each open dialog and nulls its field, so later checks such as the one in
    /// UpdateMotionModeListViewItem see no dialog. It ends with the same repositioning call that
    /// follows every dialog close.
    /// </summary>
    private void disposeAllPossibleDialogs()
    {
      try
      {
        if (_tpsJoggingAbsAcc != null) _tpsJoggingAbsAcc.Dispose();
        _tpsJoggingAbsAcc = null;
        if (_tpsJoggingMechUnitDlg != null) _tpsJoggingMechUnitDlg.Dispose();
        _tpsJoggingMechUnitDlg = null;
        if (_tpsJoggingMotionModeDlg != null) _tpsJoggingMotionModeDlg.Dispose();
        _tpsJoggingMotionModeDlg = null;
        if (_tpsJoggingCoordDlg != null) _tpsJoggingCoordDlg.Dispose();
        _tpsJoggingCoordDlg = null;
        if (_tpsJoggingToolDlg != null) _tpsJoggingToolDlg.Dispose();
        _tpsJoggingToolDlg = null;
        if (_tpsJoggingWobjDlg != null) _tpsJoggingWobjDlg.Dispose();
        _tpsJoggingWobjDlg = null;
        if (_tpsJoggingPayloadDlg != null) _tpsJoggingPayloadDlg.Dispose();
        _tpsJoggingPayloadDlg = null;
        if (_tpsJoggingJoystickLockDlg != null) _tpsJoggingJoystickLockDlg.Dispose();
        _tpsJoggingJoystickLockDlg = null;
        if (_tpsJoggingIncrDlg != null) _tpsJoggingIncrDlg.Dispose();
        _tpsJoggingIncrDlg = null;
        _tpsCtrlJogging.SetTpsJoggingPosition(true);
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.GenerateException(this, "disposeAllPossibleDialogs", exc);
      }
    }

    #endregion

    #region InitializeComponent

    /// <summary>
    /// Each list sits at (-2, -2) inside a panel 4 pixels smaller, so the panel clips two pixels on
    /// every edge. For example, the label list is 180x295 and its panel is 176x291. Both lists send
    /// ItemActivate to ListView_Click, which uses the sender's selected index, so picking a row in
    /// either column opens the same dialog.
    /// </summary>
    private void InitializeComponent()
    {
      try
      {
        _group = new TpsJoggingGroupBox();
        _listViewLabel = new ListView();
        _listViewState = new ListView();
        _pnlListLabel = new Panel();
        _pnlListState = new Panel();

        //
        // _group
        //
        _group.Controls.Add(_pnlListLabel);
        _group.Controls.Add(_pnlListState);
        _group.Size = new Size(404, 317);
        _group.Text = _tpsRM.GetString("VIEWJOG_TXT_HEADERTAP");

        //
        // _listViewLabel
        // 
        _listViewLabel.View = View.List;
        _listViewLabel.SelectionEnabledOverScrollbuttons = true;
        _listViewLabel.Location = new System.Drawing.Point(-2, -2);
        _listViewLabel.Size = new System.Drawing.Size(180, 295);
        _listViewLabel.ForeColor = Color.Black;
        _listViewLabel.ItemActivate += new System.EventHandler(this.ListView_Click);
        //
        // _pnlListLabel
        //
        _pnlListLabel.Location = new System.Drawing.Point(8, 20);
        _pnlListLabel.Size = new System.Drawing.Size((_listViewLabel.Width - 4), (_listViewLabel.Height - 4));
        _pnlListLabel.Controls.Add(_listViewLabel);

        //
        // _listViewState
        // 
        _listViewState.View = View.List;
        _listViewState.SelectionEnabledOverScrollbuttons = true;
        _listViewState.Location = new System.Drawing.Point(-2, -2);
        _listViewState.Size = new System.Drawing.Size(210, 295);
        _listViewState.ForeColor = Color.Black;
        _listViewState.ItemActivate += new System.EventHandler(this.ListView_Click);
        //
        // _pnlListState
        //
        _pnlListState.Location = new System.Drawing.Point(188, 20);
        _pnlListState.Size = new System.Drawing.Size((_listViewState.Width - 4), (_listViewState.Height - 4));
        _pnlListState.Controls.Add(_listViewState);

        this.BackColor = Color.White;
        this.Controls.Add(_group);
        this.Size = new System.Drawing.Size(404, 317);

      }
      catch (System.Exception exc)
      {
        ExceptionHelp.GenerateException(this, "InitializeComponent", exc);
      }

    }

    /// <summary>
    /// Gives the two lists fixed control names. It runs last in the constructor, after the lists
    /// exist.
    /// </summary>
    private void ABBinit()
    {

      _listViewLabel.Name = "JogPrpLblLV";
      _listViewState.Name = "JogPrpViewStaLV";
    }

    #endregion

    #region private methods

    /// <summary>
    /// Reads the shared fonts from TpsFont. Only _font10 is applied here, to the group box.
    /// </summary>
    private void SetFonts()
    {
      try
      {
        _font10 = TpsFont.Font10;
        _font12 = TpsFont.Font12b;
        _font16 = TpsFont.Font16b;
        _group.Font = _font10;
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.GenerateException(this, "SetFonts", exc);
      }

    }

    /// <summary>
    /// Adds the label item and the state item of each row as a pair, so index i means the same
    /// setting in both lists. The Update methods and ListView_Click depend on that pairing.
    /// </summary>
    private void AddListViewItems(JoggingModes joggingMode)
    {
      try
      {
        LVItem[] lvi = AddItems();
        for (int i = 0; i < lvi.Length; i++)
        {
          _listViewLabel.Items.Add(lvi[i].labelItem);
          _listViewState.Items.Add(lvi[i].stateItem);
        }

      }
      catch (System.Exception exc)
      {
        ExceptionHelp.GenerateException(this, "AddListViewItems", exc);
      }


    }

    /// <summary>
    /// Builds the nine rows: mechanical unit, absolute accuracy, motion mode, coordinate system,
    /// tool, work object, payload, joystick lock and increment. LVItem is a struct, so each array
    /// slot exists at once and only its two fields are assigned. Both items of the absolute
    /// accuracy row start disabled.
    /// </summary>
    private TpsJoggingProperties.LVItem[] AddItems()
    {
      LVItem[] lvi = new TpsJoggingProperties.LVItem[9];

      try
      {

        lvi[0].labelItem = new ListViewItem();
        lvi[0].labelItem.Text = _tpsRM.GetString("VIEWJOG_TXT_HMECH");
        lvi[0].stateItem = new ListViewItem("");

        lvi[1].labelItem = new ListViewItem();
        lvi[1].labelItem.Text = _tpsRM.GetString("VIEWJOG_TXT_ABSACC");
        lvi[1].labelItem.Enabled = false;
        lvi[1].stateItem = new ListViewItem("");
        lvi[1].stateItem.Enabled = false;

        lvi[2].labelItem = new ListViewItem();
        lvi[2].labelItem.Text = _tpsRM.GetString("VIEWJOG_TXT_HMOT");
        lvi[2].stateItem = new ListViewItem("");

        lvi[3].labelItem = new ListViewItem();
        lvi[3].labelItem.Text = _tpsRM.GetString("VIEWJOG_TXT_HCOORD");
        lvi[3].stateItem = new ListViewItem("");

        lvi[4].labelItem = new ListViewItem();
        lvi[4].labelItem.Text = _tpsRM.GetString("VIEWJOG_TXT_HTOOL");
        lvi[4].stateItem = new ListViewItem("");

        lvi[5].labelItem = new ListViewItem();
        lvi[5].labelItem.Text = _tpsRM.GetString("VIEWJOG_TXT_HWOBJ");
        lvi[5].stateItem = new ListViewItem("");

        lvi[6].labelItem = new ListViewItem();
        lvi[6].stateItem = new ListViewItem("");

        // The payload label depends on the modal payload mode: one text when Active, another when
        // Locally and the active unit is a robot. In any other case no text is assigned to the
        // label. ActiveMechUnit is read only in the Locally case.
        if (_dclJogging.ModalPayloadMode == ModalPayloadActive.Active)
        {
          lvi[6].labelItem.Text = _tpsRM.GetString("VIEWJOG_TXT_HPAYL");
        }
        else if (_dclJogging.ModalPayloadMode == ModalPayloadActive.Locally)
        {
          if (_dclJogging.ActiveMechUnit.Type == MechanicalUnitType.Robot)
          {
            lvi[6].labelItem.Text = _tpsRM.GetString("VIEWJOG_TXT_HPAYL1");
          }
        }

        lvi[7].labelItem = new ListViewItem();
        lvi[7].labelItem.Text = _tpsRM.GetString("VIEWJOG_TXT_HLOCK");
        lvi[7].stateItem = new ListViewItem("");

        lvi[8].labelItem = new ListViewItem();
        lvi[8].labelItem.Text = _tpsRM.GetString("VIEWJOG_TXT_HINC");
        lvi[8].stateItem = new ListViewItem("");
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.GenerateException(this, "AddItems", exc);
      }
      return lvi;

    }

    //update the state list
    public void UpdateListView()
    {
      // Full refresh of the value column from _dclJogging. It skips the absolute accuracy row,
      // which DisplayAbsAccStatus handles. A GeneralException goes to ReThrowException and any
      // other exception to GenerateException, the same split used by the single-row update
      // methods.
      try
      {
        if (_internalState == TpsJoggingProperties.InternalState.SystemFailure)
        {
          return;
        }
        // Every value written by the update methods gets the "..." suffix from pointPointPoint.
        _listViewState.Items[0].Text = _dclJogging.ActiveMechUnit.Name + pointPointPoint;
        _listViewState.Items[2].Text = MotionModeTextString(_dclJogging.ActiveMotionMode).ToString() + pointPointPoint;

        // Coordinate system, tool and work object apply only to robots. For any other unit type,
        // those three rows are emptied and both of their items are disabled.
        if (_dclJogging.ActiveMechUnit.Type == MechanicalUnitType.Robot)
        {
          _listViewState.Items[3].Text = CoordinateTextString(_dclJogging.ActiveCoord).ToString() + pointPointPoint;
          _listViewState.Items[4].Text = _dclJogging.ActiveTool.ToString() + pointPointPoint;
          _listViewState.Items[5].Text = _dclJogging.ActiveWorkObject.ToString() + pointPointPoint;

          _listViewLabel.Items[3].Enabled = true;
          _listViewLabel.Items[4].Enabled = true;
          _listViewLabel.Items[5].Enabled = true;

          _listViewState.Items[3].Enabled = true;
          _listViewState.Items[4].Enabled = true;
          _listViewState.Items[5].Enabled = true;
        }
        else
        {
          _listViewState.Items[3].Text = string.Empty;
          _listViewState.Items[4].Text = string.Empty;
          _listViewState.Items[5].Text = string.Empty;

          _listViewLabel.Items[3].Enabled = false;
          _listViewLabel.Items[4].Enabled = false;
          _listViewLabel.Items[5].Enabled = false;

          _listViewState.Items[3].Enabled = false;
          _listViewState.Items[4].Enabled = false;
          _listViewState.Items[5].Enabled = false;

        }
        // Payload row: robot plus Locally shows the total payload, Active shows the active
        // payload. In every other combination the row keeps its previous text.
        if ((_dclJogging.ActiveMechUnit.Type == MechanicalUnitType.Robot) && (_dclJogging.ModalPayloadMode == ModalPayloadActive.Locally))
        {
          _listViewState.Items[6].Text = _dclJogging.TotalPayLoad.ToString() + pointPointPoint;
        }
        else if (_dclJogging.ModalPayloadMode == ModalPayloadActive.Active)
        {
          _listViewState.Items[6].Text = _dclJogging.ActivePayLoad.ToString() + pointPointPoint;
        }
        // Calling JoystickTextString also updates _currentJoystickDirectionLock as a side effect.
        _listViewState.Items[7].Text = JoystickTextString(JoyStick.GetLockStatus()).ToString() + pointPointPoint;
        _listViewState.Items[8].Text = IncrementTextString(_dclJogging.ActiveIncrement).ToString() + pointPointPoint;

        // Axis motion modes disable both coordinate items, even for a robot. In other modes only
        // the state item is re-enabled here, and the label item keeps the enabled state set by the
        // robot branch above.
        if (_dclJogging.ActiveMotionMode == MotionModeType.Axis123 ||
          _dclJogging.ActiveMotionMode == MotionModeType.Axis456 ||
            _dclJogging.ActiveMotionMode == MotionModeType.Axis4567)
        {
          _listViewState.Items[3].Enabled = false;
          _listViewLabel.Items[3].Enabled = false;
        }
        else
        {
          _listViewState.Items[3].Enabled = true;
        }


        // Reason All tells listeners that any row may have changed.
        OnTpsJoggingPropertiesUpDate(JoggingPropertiesUpDateReason.All);
        _tpsCtrlJogging.SetTpsJoggingPosition(true);

        _listViewState.Invalidate();
      }
      catch (GeneralException exc)
      {
        ExceptionHelp.ReThrowException(this, "UpdateListView", exc);
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.GenerateException(this, "UpdateListView", exc);
      }
    }

    /// <summary>
    /// The text comes from the argument, but the coordinate row's enabled state comes from
    /// _dclJogging.ActiveMotionMode. Unlike UpdateListView, this method enables or disables both
    /// coordinate items without checking the unit type. An open motion mode dialog is also told to
    /// highlight the current mode.
    /// </summary>
    public void UpdateMotionModeListViewItem(MotionModeType motionModeType)
    {
      try
      {
        _listViewState.Items[2].Text = MotionModeTextString(motionModeType) + pointPointPoint;
        _listViewState.Items[2].Enabled = true;



        if (_dclJogging.ActiveMotionMode == MotionModeType.Axis123 ||
          _dclJogging.ActiveMotionMode == MotionModeType.Axis456 ||
            _dclJogging.ActiveMotionMode == MotionModeType.Axis4567)
        {
          _listViewState.Items[3].Enabled = false;
          _listViewLabel.Items[3].Enabled = false;
        }
        else
        {
          _listViewState.Items[3].Enabled = true;
          _listViewLabel.Items[3].Enabled = true;
        }


        _listViewState.Invalidate();

        OnTpsJoggingPropertiesUpDate(JoggingPropertiesUpDateReason.MotionMode);
        _tpsCtrlJogging.SetTpsJoggingPosition(true);

        if (_tpsJoggingMotionModeDlg != null)
        {
          _tpsJoggingMotionModeDlg.SelectCurrentModeButton(_dclJogging.ActiveMotionMode);
        }


      }
      catch (GeneralException exc)
      {
        ExceptionHelp.ReThrowException(this, "UpdateMotionModeListViewItem", exc);
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.GenerateException(this, "UpdateMotionModeListViewItem", exc);
      }
    }

    /// <summary>
    /// Sets only the coordinate row and does not look at the motion mode. A later motion-mode or
    /// full refresh applies the axis-mode disable.
    /// </summary>
    public void UpdateCoordListViewItem(CoordinateSystemType coordType)
    {
      try
      {
        if (_dclJogging.ActiveMechUnit.Type == MechanicalUnitType.Robot)
        {
          _listViewState.Items[3].Text = CoordinateTextString(coordType) + pointPointPoint;
          _listViewState.Items[3].Enabled = true;
          _listViewLabel.Items[3].Enabled = true;
        }
        else
        {
          _listViewState.Items[3].Text = string.Empty;
          _listViewState.Items[3].Enabled = false;
          _listViewLabel.Items[3].Enabled = false;
        }

        _listViewState.Invalidate();

        OnTpsJoggingPropertiesUpDate(JoggingPropertiesUpDateReason.CoordinatingSystem);
        _tpsCtrlJogging.SetTpsJoggingPosition(true);
      }
      catch (GeneralException exc)
      {
        ExceptionHelp.ReThrowException(this, "UpdateCoordListViewItem", exc);
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.GenerateException(this, "UpdateCoordListViewItem", exc);
      }
    }

    /// <summary>
    /// Writes the given tool name for a robot, or empties and disables the row for any other unit
    /// type, then raises the Tool update.
    /// </summary>
    public void UpdateToolListViewItem(string toolName)
    {
      try
      {
        if (_dclJogging.ActiveMechUnit.Type == MechanicalUnitType.Robot)
        {
          _listViewState.Items[4].Text = toolName + pointPointPoint;
          _listViewState.Items[4].Enabled = true;
          _listViewLabel.Items[4].Enabled = true;
        }
        else
        {
          _listViewState.Items[4].Text = string.Empty;
          _listViewState.Items[4].Enabled = false;
          _listViewLabel.Items[4].Enabled = false;
        }

        _listViewState.Invalidate();
        OnTpsJoggingPropertiesUpDate(JoggingPropertiesUpDateReason.Tool);
        _tpsCtrlJogging.SetTpsJoggingPosition(true);
      }
      catch (GeneralException exc)
      {
        ExceptionHelp.ReThrowException(this, "UpdateToolListViewItem", exc);
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.GenerateException(this, "UpdateToolListViewItem", exc);
      }
    }

    /// <summary>
    /// Same pattern as the tool row, applied to the work object row.
    /// </summary>
    public void UpdateWobjListViewItem(string wobjName)
    {
      try
      {
        if (_dclJogging.ActiveMechUnit.Type == MechanicalUnitType.Robot)
        {
          _listViewState.Items[5].Text = wobjName + pointPointPoint;
          _listViewState.Items[5].Enabled = true;

          _listViewLabel.Items[5].Enabled = true;
        }
        else
        {
          _listViewState.Items[5].Text = string.Empty;
          _listViewState.Items[5].Enabled = false;
          _listViewLabel.Items[5].Enabled = false;
        }




        _listViewState.Invalidate();
        OnTpsJoggingPropertiesUpDate(JoggingPropertiesUpDateReason.WorkObject);
        _tpsCtrlJogging.SetTpsJoggingPosition(true);
      }
      catch (GeneralException exc)
      {
        ExceptionHelp.ReThrowException(this, "UpdateWobjListViewItem", exc);
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.GenerateException(this, "UpdateWobjListViewItem", exc);
      }
    }

    /// <summary>
    /// Only two cases change the row: Locally with a robot raises TotalPayload, and Active raises
    /// Payload. In any other case nothing is written, no event is raised and the view is not
    /// repositioned.
    /// </summary>
    public void UpdatePayloadListViewItem(string payloadName)
    {
      try
      {
        if ((_dclJogging.ModalPayloadMode == ModalPayloadActive.Locally) && (_dclJogging.ActiveMechUnit.Type == MechanicalUnitType.Robot))
        {
          _listViewState.Items[6].Text = payloadName + pointPointPoint;
          _listViewState.Invalidate();
          OnTpsJoggingPropertiesUpDate(JoggingPropertiesUpDateReason.TotalPayload);
          _tpsCtrlJogging.SetTpsJoggingPosition(true);
        }
        else if (_dclJogging.ModalPayloadMode == ModalPayloadActive.Active)
        {
          _listViewState.Items[6].Text = payloadName + pointPointPoint;
          _listViewState.Invalidate();
          OnTpsJoggingPropertiesUpDate(JoggingPropertiesUpDateReason.Payload);
          _tpsCtrlJogging.SetTpsJoggingPosition(true);
        }
      }
      catch (GeneralException exc)
      {
        ExceptionHelp.ReThrowException(this, "UpdatePayloadListViewItem", exc);
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.GenerateException(this, "UpdatePayloadListViewItem", exc);
      }
    }

    /// <summary>
    /// Takes no argument and reads the lock status fresh from JoyStick. Through JoystickTextString
    /// it also refreshes the lock value that is handed to the joystick lock dialog.
    /// </summary>
    public void UpdateJoystickLockListViewItem()
    {
      try
      {
        _listViewState.Items[7].Text = JoystickTextString(JoyStick.GetLockStatus()).ToString() + pointPointPoint;
        _listViewState.Invalidate();
        OnTpsJoggingPropertiesUpDate(JoggingPropertiesUpDateReason.JoystickLock);
        _tpsCtrlJogging.SetTpsJoggingPosition(true);
      }
      catch (GeneralException exc)
      {
        ExceptionHelp.ReThrowException(this, "UpdateJoystickLockListViewItem", exc);
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.GenerateException(this, "UpdateJoystickLockListViewItem", exc);
      }
    }

    /// <summary>
    /// Unlike the other single-row updates, a GeneralException here is not rethrown. It is either
    /// dropped or traced, and the row update is skipped if mastership could not be taken.
    /// </summary>
    public void UpdateIncrementListViewItem(IncrementalModeType incrementModeType)
    {
      bool masterIsSet = false;

      try
      {
        masterIsSet = false;
        // Changing the increment row requests motion mastership before the row is updated. The
        // finally block releases it again. masterIsSet is set only after the request, so no
        // release runs if RequestMaster throws.
        _dclController.RequestMaster(MastershipResource.Motion);
        masterIsSet = true;
        _listViewState.Items[8].Text = IncrementTextString(incrementModeType) + pointPointPoint;
        _listViewState.Invalidate();
        OnTpsJoggingPropertiesUpDate(JoggingPropertiesUpDateReason.IncrementalMode);
        _tpsCtrlJogging.SetTpsJoggingPosition(true);
      }
      catch (GeneralException exc)
      {
        // One HResult value is ignored without a trace. Any other GeneralException is traced and
        // then swallowed.
        if (exc.HResult != -1073445862)
        {
          ExceptionHelp.TraceHandledSystemExceptions(this, "UpdateIncrementListViewItem", exc);
        };
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.GenerateException(this, "UpdateIncrementListViewItem", exc);
      }
      finally
      {
        // Release master
        if (masterIsSet)
        {
          _dclController.ReleaseMaster(MastershipResource.Motion);
        }

      }
    }

    /// <summary>
    /// Shows the enum name of the absolute accuracy state, with no resource lookup and no "..."
    /// suffix, or an empty cell when it equals noAbsAcc. It runs at construction and after an
    /// active-unit change, but not inside UpdateListView.
    /// </summary>
    private void DisplayAbsAccStatus()
    {
      try
      {
        if (_dclJogging.AbsoluteAccuracy != AbsAccActive.noAbsAcc)
        {
          _listViewState.Items[1].Text = _dclJogging.AbsoluteAccuracy.ToString();
        }
        else
        {
          _listViewState.Items[1].Text = string.Empty;
        }
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.GenerateException(this, "DisplayAbsAccStatus", exc);
      }

    }

    /// <summary>
    /// Maps the increment mode to resource text. Any value not listed shows the same text as None.
    /// If an exception is handled, an empty string is returned.
    /// </summary>
    private string IncrementTextString(IncrementalModeType increment)
    {
      try
      {
        switch (increment)
        {
          case IncrementalModeType.Large:
            return _tpsRM.GetString("VIEWJOG_TXT_INCLARGE");

          case IncrementalModeType.Medium:
            return _tpsRM.GetString("VIEWJOG_TXT_INCMEDIUM");

          case IncrementalModeType.None:
            return _tpsRM.GetString("VIEWJOG_TXT_INCNONE");

          case IncrementalModeType.Small:
            return _tpsRM.GetString("VIEWJOG_TXT_INCSMALL");

          case IncrementalModeType.User:
            return _tpsRM.GetString("VIEWJOG_TXT_INCUSER");

          default:
            return _tpsRM.GetString("VIEWJOG_TXT_INCNONE");
        }
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.GenerateException(this, "IncrementTextString", exc);
      }
      return string.Empty;
    }

    /// <summary>
    /// Combines the first three lock flags into a 3-bit mask: X adds 1, Y adds 2, Z adds 4. The
    /// array must hold at least three elements. Besides returning the text, it stores the matching
    /// lock type in _currentJoystickDirectionLock.
    /// </summary>
    private string JoystickTextString(bool[] joystickAxislocked)
    {
      int lockMask;
      try
      {
        lockMask = 0;
        if (joystickAxislocked[0] == true)
        {
          lockMask += 1; // add 1 for locked X-axis
        }

        if (joystickAxislocked[1] == true)
        {
          lockMask += 2; // add 2 for locked Y-axis
        }

        if (joystickAxislocked[2] == true)
        {
          lockMask += 4; // add 4 for locked Z-axis
        }

        // For example, with X and Z locked the mask is 1 + 4 = 5, which selects the XZ case. With
        // nothing locked the mask is 0, and with all three locked it is 7.
        switch (lockMask)
        {
          case 0:
            _currentJoystickDirectionLock = TpsJoystickDirectionLockType.None;
            return _tpsRM.GetString("VIEWJOG_TXT_LOCKNONE");

          case 1:
            _currentJoystickDirectionLock = TpsJoystickDirectionLockType.XAxis;
            return _tpsRM.GetString("VIEWJOG_TXT_LOCKTX");

          case 2:
            _currentJoystickDirectionLock = TpsJoystickDirectionLockType.YAxis;
            return _tpsRM.GetString("VIEWJOG_TXT_LOCKTY");

          case 3:
            _currentJoystickDirectionLock = TpsJoystickDirectionLockType.XYAxis;
            return _tpsRM.GetString("VIEWJOG_TXT_LOCKTXY");

          case 4:
            _currentJoystickDirectionLock = TpsJoystickDirectionLockType.ZAxis;
            return _tpsRM.GetString("VIEWJOG_TXT_LOCKTZ");

          case 5:
            _currentJoystickDirectionLock = TpsJoystickDirectionLockType.XZAxis;
            return _tpsRM.GetString("VIEWJOG_TXT_LOCKTXZ");

          case 6:
            _currentJoystickDirectionLock = TpsJoystickDirectionLockType.YZAxis;
            return _tpsRM.GetString("VIEWJOG_TXT_LOCKTYZ");

          case 7:
            _currentJoystickDirectionLock = TpsJoystickDirectionLockType.XYZAxis;
            return _tpsRM.GetString("VIEWJOG_TXT_LOCKALL");

          default:
            _currentJoystickDirectionLock = TpsJoystickDirectionLockType.None;
            return _tpsRM.GetString("VIEWJOG_TXT_LOCKNONE");

        }
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.GenerateException(this, "JoystickTextString", exc);
      }
      return string.Empty;
    }

    /// <summary>
    /// Maps the coordinate system to resource text. Any other value shows the Base text.
    /// </summary>
    private string CoordinateTextString(CoordinateSystemType coord)
    {

      try
      {
        switch (coord)
        {
          case CoordinateSystemType.Base:
            return _tpsRM.GetString("QUICKSE_TXT_BASE");
          case CoordinateSystemType.Tool:
            return _tpsRM.GetString("QUICKSE_TXT_TOOL");
          case CoordinateSystemType.WorkObject:
            return _tpsRM.GetString("QUICKSE_TXT_WOBJ");
          case CoordinateSystemType.World:
            return _tpsRM.GetString("QUICKSE_TXT_WORLD");
          default:
            return _tpsRM.GetString("QUICKSE_TXT_BASE");
        }
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.GenerateException(this, "CoordinateTextString", exc);
      }

      return string.Empty;
    }

    /// <summary>
    /// Maps the motion mode to resource text. Any other value shows the same text as Axis123.
    /// </summary>
    private string MotionModeTextString(MotionModeType motionMode)
    {
      try
      {
        switch (motionMode)
        {
          case MotionModeType.Linear:
            return _tpsRM.GetString("QUICKSE_TXT_SELML");
          case MotionModeType.Axis123:
            return _tpsRM.GetString("QUICKSE_TXT_SELMA1");
          case MotionModeType.Axis456:
            return _tpsRM.GetString("QUICKSE_TXT_SELMA2");
          case MotionModeType.Axis4567:
            return _tpsRM.GetString("QUICKSE_TXT_SELMA3");
          case MotionModeType.Reorient:
            return _tpsRM.GetString("QUICKSE_TXT_SELMR");
          case MotionModeType.Tool:
            return _tpsRM.GetString("QUICKSE_TXT_SELMARM");
          default:
            return _tpsRM.GetString("QUICKSE_TXT_SELMA1");

        }
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.GenerateException(this, "MotionModeTextString", exc);
      }

      return string.Empty;
    }

    /// <summary>
    /// Shows the wait cursor while a dialog is created, and the finally block restores the default
    /// cursor on every path, including the early return. In Normal state the selected index chooses
    /// the dialog, and an index outside 0 to 8, such as no selection, does nothing. Each dialog is
    /// placed at the origin at 640x390 and shown on this control's grandparent.
    /// </summary>
    private void ListView_Click(object sender, EventArgs e)
    {
      try
      {
        ListView sel = sender as ListView;
        Cursor.Current = Cursors.WaitCursor;
        if (_internalState == InternalState.Normal)
          {

            if (sel == null) return;

            int index = sel.SelectedIndex;

            switch (index)
            {

              case 0:
                // Every row except absolute accuracy first calls SetTpsJoggingPosition(false).
                // Dlg_close later calls it with true. The dialog is kept in its field, because
                // Dlg_close identifies the closing dialog by comparing the sender with these
                // fields.
                _tpsJoggingMechUnitDlg = new TpsJoggingMechUnitDlg(_dclJogging, _dclController);
                _tpsJoggingMechUnitDlg.Location = new Point(0, 0);
                _tpsJoggingMechUnitDlg.Size = new Size(640, 390);
                _tpsCtrlJogging.SetTpsJoggingPosition(false);
                _tpsJoggingMechUnitDlg.ShowMe(this.Parent.Parent);
                _tpsJoggingMechUnitDlg.Closed += new EventHandler(Dlg_close);
                break;

              case 1:
                _tpsJoggingAbsAcc = new TpsJoggingAbsAcc(_dclJogging);
                _tpsJoggingAbsAcc.Location = new Point(0, 0);
                _tpsJoggingAbsAcc.Size = new Size(640, 390);
                _tpsJoggingAbsAcc.ShowMe(this.Parent.Parent);
                _tpsJoggingAbsAcc.Closed += new EventHandler(Dlg_close);
                break;

              case 2:
                _tpsJoggingMotionModeDlg = new TpsJoggingMotionModeDlg(_dclJogging);
                _tpsJoggingMotionModeDlg.Location = new Point(0, 0);
                _tpsJoggingMotionModeDlg.Size = new Size(640, 390);
                _tpsCtrlJogging.SetTpsJoggingPosition(false);
                _tpsJoggingMotionModeDlg.ShowMe(this.Parent.Parent);
                _tpsJoggingMotionModeDlg.Closed += new EventHandler(Dlg_close);
                break;

              case 3:
                _tpsJoggingCoordDlg = new TpsJoggingCoordDlg(_dclJogging);
                _tpsJoggingCoordDlg.Location = new Point(0, 0);
                _tpsJoggingCoordDlg.Size = new Size(640, 390);
                _tpsCtrlJogging.SetTpsJoggingPosition(false);
                _tpsJoggingCoordDlg.ShowMe(this.Parent.Parent);
                _tpsJoggingCoordDlg.Closed += new EventHandler(Dlg_close);
                break;

              case 4:
                _tpsJoggingToolDlg = new TpsJoggingToolDlg(_dclJogging, _dclController);
                _tpsJoggingToolDlg.Location = new Point(0, 0);
                _tpsJoggingToolDlg.Size = new Size(640, 390);
                _tpsCtrlJogging.SetTpsJoggingPosition(false);
                _tpsJoggingToolDlg.ShowMe(this.Parent.Parent);
                _tpsJoggingToolDlg.Closed += new EventHandler(Dlg_close);
                break;

              case 5:
                _tpsJoggingWobjDlg = new TpsJoggingWobjDlg(_dclJogging, _dclController);
                _tpsJoggingWobjDlg.Location = new Point(0, 0);
                _tpsJoggingWobjDlg.Size = new Size(640, 390);
                _tpsCtrlJogging.SetTpsJoggingPosition(false);
                _tpsJoggingWobjDlg.ShowMe(this.Parent.Parent);
                _tpsJoggingWobjDlg.Closed += new EventHandler(Dlg_close);
                break;

              case 6:
                _tpsJoggingPayloadDlg = new TpsJoggingPayloadDlg(_dclJogging, _dclController);
                _tpsJoggingPayloadDlg.Location = new Point(0, 0);
                _tpsJoggingPayloadDlg.Size = new Size(640, 390);
                _tpsCtrlJogging.SetTpsJoggingPosition(false);
                _tpsJoggingPayloadDlg.ShowMe(this.Parent.Parent);
                _tpsJoggingPayloadDlg.Closed += new EventHandler(Dlg_close);
                break;

              case 7:
                _tpsJoggingJoystickLockDlg = new TpsJoggingJoystickLockDlg(_dclJogging, _currentJoystickDirectionLock);
                _tpsJoggingJoystickLockDlg.Location = new Point(0, 0);
                _tpsJoggingJoystickLockDlg.Size = new Size(640, 390);
                _tpsCtrlJogging.SetTpsJoggingPosition(false);
                _tpsJoggingJoystickLockDlg.ShowMe(this.Parent.Parent);
                _tpsJoggingJoystickLockDlg.Closed += new EventHandler(Dlg_close);
                break;

              case 8:
                _tpsJoggingIncrDlg = new TpsJoggingIncrDlg(_dclJogging);
                _tpsJoggingIncrDlg.Location = new Point(0, 0);
                _tpsJoggingIncrDlg.Size = new Size(640, 390);
                _tpsCtrlJogging.SetTpsJoggingPosition(false);
                _tpsJoggingIncrDlg.ShowMe(this.Parent.Parent);
                _tpsJoggingIncrDlg.Closed += new EventHandler(Dlg_close);
                break;

              default:
                break;
            }
          }
          else if (Controller.IsSoftSafety && sel.SelectedIndex == 0 && _internalState != InternalState.SystemFailure)
          {
            _tpsJoggingMechUnitDlg = new TpsJoggingMechUnitDlg(_dclJogging, _dclController);
            _tpsJoggingMechUnitDlg.Location = new Point(0, 0);
            _tpsJoggingMechUnitDlg.Size = new Size(640, 390);
            _tpsCtrlJogging.SetTpsJoggingPosition(false);
            _tpsJoggingMechUnitDlg.ShowMe(this.Parent.Parent);
            _tpsJoggingMechUnitDlg.Closed += new EventHandler(Dlg_close);
          }
          else if (_internalState == TpsJoggingProperties.InternalState.Auto)
          {
            // A warning box replaces the dialog while the controller is in automatic mode.
            GTPUMessageBox.Show(null, null, _tpsRM.GetString("COMMON_TXT_INAUTO"), _tpsRM.GetString("COMMON_TXT_INAUTOTITLE"), MessageBoxIcon.Warning, MessageBoxButtons.OK);
          }
          else if (_internalState == TpsJoggingProperties.InternalState.ManaulFullSpeed)
          {
            GTPUMessageBox.Show(null, null, _tpsRM.GetString("COMMON_TXT_INMANAULFULLSPEED"), _tpsRM.GetString("COMMON_TXT_INMANAULFULLSPEEDTITLE"), MessageBoxIcon.Warning, MessageBoxButtons.OK);
          }
          else if (_internalState == TpsJoggingProperties.InternalState.SystemFailure)
          {
            GTPUMessageBox.Show(null, null, _tpsRM.GetString("COMMON_TXT_INSYSTEMFAILURE"), _tpsRM.GetString("COMMON_TXT_INSYSTEMFAILURETITLE"), MessageBoxIcon.Warning, MessageBoxButtons.OK);
          }

      }
      catch (System.Exception exc)
      {
        ExceptionHelp.HandleException(this, "ListView_Click", exc);
      }
      finally
      {
        Cursor.Current = Cursors.Default;
      }
    }

    /// <summary>
    /// Finds the closed dialog by comparing the sender with each field, then unsubscribes, disposes
    /// it and clears the field so it can be opened again. Only the tool, work object, payload and
    /// joystick lock branches refresh their row from _dclJogging; the other branches refresh no row
    /// here. The repositioning call runs even when the sender matches no field.
    /// </summary>
    private void Dlg_close(object sender, System.EventArgs e)
    {

      try
      {

        if (sender.Equals(_tpsJoggingToolDlg))
        {

          _tpsJoggingToolDlg.Closed -= new EventHandler(Dlg_close);
          _tpsJoggingToolDlg.Dispose();
          _tpsJoggingToolDlg = null;

          UpdateToolListViewItem(_dclJogging.ActiveTool);
        }
        else if (sender.Equals(_tpsJoggingWobjDlg))
        {
          _tpsJoggingWobjDlg.Closed -= new EventHandler(Dlg_close);
          _tpsJoggingWobjDlg.Dispose();
          _tpsJoggingWobjDlg = null;

          UpdateWobjListViewItem(_dclJogging.ActiveWorkObject);

        }
        else if (sender.Equals(_tpsJoggingPayloadDlg))
        {
          _tpsJoggingPayloadDlg.Closed -= new EventHandler(Dlg_close);
          _tpsJoggingPayloadDlg.Dispose();
          _tpsJoggingPayloadDlg = null;
          // Uses the same two payload conditions as UpdatePayloadListViewItem, so the row is
          // refreshed only where that method would write it.
          if (_dclJogging.ModalPayloadMode == ModalPayloadActive.Locally)
          {
            if (_dclJogging.ActiveMechUnit.Type == MechanicalUnitType.Robot)
            {
              UpdatePayloadListViewItem(_dclJogging.TotalPayLoad);
            }
          }
          if (_dclJogging.ModalPayloadMode == ModalPayloadActive.Active)
          {
            UpdatePayloadListViewItem(_dclJogging.ActivePayLoad);
          }

        }
        else if (sender.Equals(_tpsJoggingJoystickLockDlg))
        {
          _tpsJoggingJoystickLockDlg.Closed -= new EventHandler(Dlg_close);
          _tpsJoggingJoystickLockDlg.Dispose();
          _tpsJoggingJoystickLockDlg = null;

          UpdateJoystickLockListViewItem();
        }
        else if (sender.Equals(_tpsJoggingMechUnitDlg))
        {
          _tpsJoggingMechUnitDlg.Closed -= new EventHandler(Dlg_close);
          _tpsJoggingMechUnitDlg.Dispose();
          _tpsJoggingMechUnitDlg = null;
        }
        else if (sender.Equals(_tpsJoggingAbsAcc))
        {
          _tpsJoggingAbsAcc.Closed -= new EventHandler(Dlg_close);
          _tpsJoggingAbsAcc.Dispose();
          _tpsJoggingAbsAcc = null;
        }
        else if (sender.Equals(_tpsJoggingMotionModeDlg))
        {
          _tpsJoggingMotionModeDlg.Closed -= new EventHandler(Dlg_close);
          _tpsJoggingMotionModeDlg.Dispose();
          _tpsJoggingMotionModeDlg = null;
        }
        else if (sender.Equals(_tpsJoggingCoordDlg))
        {
          _tpsJoggingCoordDlg.Closed -= new EventHandler(Dlg_close);
          _tpsJoggingCoordDlg.Dispose();
          _tpsJoggingCoordDlg = null;
        }
        else if (sender.Equals(_tpsJoggingIncrDlg))
        {
          _tpsJoggingIncrDlg.Closed -= new EventHandler(Dlg_close);
          _tpsJoggingIncrDlg.Dispose();
          _tpsJoggingIncrDlg = null;
        }
        _tpsCtrlJogging.SetTpsJoggingPosition(true);
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.HandleException(this, "Dlg_close", exc);
      }

    }

    #endregion

    #region dclEventHandling

    /// <summary>
    /// Drops the event if the control is already disposed. Otherwise it marshals the work to the
    /// control's thread with Invoke, which waits until the handler has run.
    /// </summary>
    private void DclJogging_ActiveMechChange(object sender, System.EventArgs e)
    {
      try
      {
        if (this.IsDisposed)
        {
          NetTrace.Write("TpsViewJogging/TpsJoggingProperties::DclJogging_ActiveMechChange event but already disposed\n");
          return;
        }

        Invoke(new EventHandler(_DclJogging_ActiveMechChange), new object[] { sender, e });
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.HandleException(this, "DclJogging_ActiveMechChange", exc);
      }
    }

    /// <summary>
    /// A new active unit can change every row, and the absolute accuracy row as well, which
    /// UpdateListView does not cover.
    /// </summary>
    private void _DclJogging_ActiveMechChange(object sender, System.EventArgs e)
    {
      try
      {
        UpdateListView();
        DisplayAbsAccStatus();
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.GenerateException(this, "_DclJogging_ActiveMechChange", exc);
      }
    }

    /// <summary>
    /// Invoke is given an EventHandler, so the inner handler takes plain EventArgs and casts them
    /// back to MechUnitDataEventArgs.
    /// </summary>
    private void DclJogging_MechDataChange(MechUnit sender, MechUnitDataEventArgs e)
    {
      try
      {
        if (this.IsDisposed)
        {
          NetTrace.Write("TpsViewJogging/TpsJoggingProperties::DclJogging_MechDataChange event but already disposed\n");
          return;
        }

        Invoke(new EventHandler(_DclJogging_MechDataChange), new object[] { sender, e });

      }
      catch (System.Exception exc)
      {
        ExceptionHelp.HandleException(this, "DclJogging_MechDataChange", exc);
      }
    }

    /// <summary>
    /// A reason of None triggers a full refresh, and each specific reason refreshes only its own
    /// row. PayLoad is handled only in Active mode, and TotalPayLoad only in Locally mode with a
    /// robot. Any reason not listed is ignored.
    /// </summary>
    private void _DclJogging_MechDataChange(object sender, System.EventArgs e)
    {

      try
      {
        MechanicalUnitDataChangeReason reason = ((MechUnitDataEventArgs)(e)).Reason;

        switch (reason)
        {
          case MechanicalUnitDataChangeReason.None:
            UpdateListView();
            break;
          case MechanicalUnitDataChangeReason.CoordinateSystem:
            UpdateCoordListViewItem(_dclJogging.ActiveCoord);
            break;
          case MechanicalUnitDataChangeReason.MotionMode:
            UpdateMotionModeListViewItem(_dclJogging.ActiveMotionMode);
            break;
          case MechanicalUnitDataChangeReason.PayLoad:
            if (_dclJogging.ModalPayloadMode == ModalPayloadActive.Active)
            {
              UpdatePayloadListViewItem(_dclJogging.ActivePayLoad);
            }
            break;
          case MechanicalUnitDataChangeReason.Tool:
            UpdateToolListViewItem(_dclJogging.ActiveTool);
            break;
          case MechanicalUnitDataChangeReason.WorkObject:
            UpdateWobjListViewItem(_dclJogging.ActiveWorkObject);
            break;
          case MechanicalUnitDataChangeReason.TotalPayLoad:

            if (_dclJogging.ModalPayloadMode == ModalPayloadActive.Locally)
            {
              if (_dclJogging.ActiveMechUnit.Type == MechanicalUnitType.Robot)
              {
                UpdatePayloadListViewItem(_dclJogging.TotalPayLoad);
              }
            }
            break;
        }
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.GenerateException(this, "_DclJogging_MechDataChange", exc);
      }
    }

    /// <summary>
    /// Same dispose check and Invoke marshalling as the other controller handlers, for a change of
    /// incremental mode.
    /// </summary>
    private void DclJogging_IncrementalModeChange(object sender, System.EventArgs e)
    {
      try
      {
        if (this.IsDisposed)
        {
          NetTrace.Write("TpsViewJogging/TpsJoggingProperties::DclJogging_IncrementalModeChange event but already disposed\n");
          return;
        }

        Invoke(new EventHandler(_DclJogging_IncrementalModeChange), new object[] { sender, e });
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.GenerateException(this, "DclJogging_IncrementalModeChange", exc);
      }

    }

    /// <summary>
    /// Goes through UpdateIncrementListViewItem, so each increment change briefly takes and
    /// releases motion mastership.
    /// </summary>
    private void _DclJogging_IncrementalModeChange(object sender, System.EventArgs e)
    {
      try
      {
        UpdateIncrementListViewItem(_dclJogging.ActiveIncrement);
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.HandleException(this, "_DclJogging_IncrementalModeChange", exc);
      }
    }

    #endregion

    #region dcl constructon

    /// <summary>
    /// Subscribes at most once, guarded by the flag. Every call, including repeated ones, refreshes
    /// the whole list and asks any open tool, work object or payload dialog to reload its list.
    /// </summary>
    public void Activate()
    {
      try
      {
        if (!_subscribtionsAreActivated)
        {
          _dclJogging.ActiveMechUnitChanged += new EventHandler(DclJogging_ActiveMechChange);
          _dclJogging.ActiveMechUnitDataChanged += new MechUnitDataEventHandler(DclJogging_MechDataChange);
          _dclJogging.IncrementalModeTypeChanged += new EventHandler(DclJogging_IncrementalModeChange);
          _subscribtionsAreActivated = true;
        }
          UpdateListView();
          if (_tpsJoggingToolDlg != null)
          {
            _tpsJoggingToolDlg.UpdateList(true);
          }

          if (_tpsJoggingWobjDlg != null)
          {
            _tpsJoggingWobjDlg.UpdateList(true);
          }

          if (_tpsJoggingPayloadDlg != null)
          {
            _tpsJoggingPayloadDlg.UpdateList(true);
          }
      }
      catch (GeneralException exc)
      {
        ExceptionHelp.ReThrowException(this, "Activate", exc);
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.GenerateException(this, "Activate", exc);
      }
    }

    /// <summary>
    /// Removing a new delegate instance still detaches the earlier one, because delegates compare
    /// equal when they share a target and method. A GeneralException during removal is ignored, and
    /// the flag then stays true.
    /// </summary>
    public void Deactivate()
    {
      try
      {
        if (_subscribtionsAreActivated)
        {
          _dclJogging.ActiveMechUnitChanged -= new EventHandler(DclJogging_ActiveMechChange);
          _dclJogging.ActiveMechUnitDataChanged -= new MechUnitDataEventHandler(DclJogging_MechDataChange);
          _dclJogging.IncrementalModeTypeChanged -= new EventHandler(DclJogging_IncrementalModeChange);
          _subscribtionsAreActivated = false;
        }
      }
      catch (GeneralException)
      {
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.HandleException(this, "Deactivate", exc);
      }
    }

    /// <summary>
    /// Refreshes the list unless the control is disposed. A GeneralException is ignored.
    /// </summary>
    private void OnActivateTafCloseButton(object sender, EventArgs e)
    {
      try
      {
        if (!this.IsDisposed)
        {
          UpdateListView();
        }
      }
      catch (GeneralException)
      {
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.HandleException(this, "OnActivateTafCloseButton", exc);
      }
    }

    #endregion

    #region enums

    /// <summary>
    /// Normal is the zero value, so a new instance starts in Normal.
    /// </summary>
    private enum InternalState
    {
      Normal,
      Auto,
      ManaulFullSpeed,
      SystemFailure
    }

    #endregion

    #region structs
    /// <summary>
    /// Holds the label item and the state item of one row, added to the two lists together.
    /// </summary>
    private struct LVItem
    {

      public ListViewItem labelItem;
      public ListViewItem stateItem;

    }

    #endregion

    #region EventHandling
    /// <summary>
    /// The add and remove accessors are marked Synchronized, so attaching and detaching handlers
    /// lock on this instance.
    /// </summary>
    internal event TpsJoggingPropertiesUpdatedEventHandler TpsJoggingPropertiesUpdated
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        onTpsJoggingPropertiesUpDate += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        onTpsJoggingPropertiesUpDate -= value;
      }
    }

    /// <summary>
    /// Passes the reason for the update to the listeners. An exception thrown by a listener is
    /// caught here and passed to GenerateException.
    /// </summary>
    private void OnTpsJoggingPropertiesUpDate(JoggingPropertiesUpDateReason reason)
    {
      try
      {
        if (onTpsJoggingPropertiesUpDate != null)
        {
          onTpsJoggingPropertiesUpDate(this, new TpsJoggingPropertiesUpdatedEventArgs(reason));
        }
      }
      catch (System.Exception exc)
      {
        ExceptionHelp.GenerateException(this, "OnTpsJoggingPropertiesUpDate", exc);
      }
    }

    #endregion

    #region private fields

    /// <summary>
    /// Source of all displayed texts, looked up by resource key.
    /// </summary>
    private TpsResourceManager _tpsRM = new TpsResourceManager();
    /// <summary>
    /// Suffix appended to every value written by the update methods. The absolute accuracy row does
    /// not get it.
    /// </summary>
    private string pointPointPoint = "...";
    private TpsJoggingPropertiesUpdatedEventHandler onTpsJoggingPropertiesUpDate;
    /// <summary>
    /// Read by ListView_Click and UpdateListView. It starts as Normal.
    /// </summary>
    private TpsJoggingProperties.InternalState _internalState;
    private TpsJoggingGroupBox _group;
    /// <summary>
    /// Together with the dialog fields below, this is non-null only while its dialog is open.
    /// Dlg_close and disposeAllPossibleDialogs set it back to null.
    /// </summary>
    private TpsJoggingAbsAcc _tpsJoggingAbsAcc;
    private ListView _listViewLabel;
    private ListView _listViewState;
    private Panel _pnlListLabel;
    private Panel _pnlListState;
    private DRAVEVIO.Robotics.Dcl.Jogging _dclJogging;
    private Controller _dclController;
    private Font _font16;
    private Font _font12;
    private Font _font10;
    private TpsJoggingMechUnitDlg _tpsJoggingMechUnitDlg;
    private TpsJoggingMotionModeDlg _tpsJoggingMotionModeDlg;
    private TpsJoggingCoordDlg _tpsJoggingCoordDlg;
    private TpsJoggingToolDlg _tpsJoggingToolDlg;
    private TpsJoggingWobjDlg _tpsJoggingWobjDlg;
    private TpsJoggingPayloadDlg _tpsJoggingPayloadDlg;
    private TpsJoggingJoystickLockDlg _tpsJoggingJoystickLockDlg;
    private TpsJoggingIncrDlg _tpsJoggingIncrDlg;
    /// <summary>
    /// The owning jogging view. It receives a SetTpsJoggingPosition call whenever a dialog opens or
    /// closes and after most row updates.
    /// </summary>
    private TpsViewJogging _tpsCtrlJogging;
    /// <summary>
    /// Last lock state computed by JoystickTextString. It is passed to the joystick lock dialog as
    /// that dialog's starting value.
    /// </summary>
    private TpsJoystickDirectionLockType _currentJoystickDirectionLock;
    /// <summary>
    /// True while the three controller events are subscribed. Activate and Deactivate check it so
    /// they never add or remove the handlers twice.
    /// </summary>
    private bool _subscribtionsAreActivated;
    private Motion _motion;

    #endregion
  }
}
