/*
 * Hosts the jogging view. It builds a properties panel, a position panel and a direction panel
 * over one shared jogging object and one controller object, and adds a command bar with align,
 * go-to and activate items, plus a lead-through item on soft-safety controllers. Controller state
 * and operating-mode events run their handlers on the UI thread through Invoke. Those handlers
 * close any open child dialog and enable or disable the command items. Each child dialog is
 * created on a click and deactivates the position panel while it is open; its Closed handler
 * disposes it, clears its field and reactivates the panel. If the constructor finds no active
 * mechanical unit, the panels are never built and the view only shows a message whose callback
 * closes it through the site stored by Install.
 */
namespace DRAVEVIO.Robotics.Tps.Controls
{
  using System;
  using System.Drawing;
  using System.Resources;
  using System.Security.Permissions;
  using System.Windows.Forms;
  using DRAVEVIO.Robotics.Controllers.MotionDomain;
  using DRAVEVIO.Robotics;
  using DRAVEVIO.Robotics.Controllers;
  using DRAVEVIO.Robotics.Dcl;
  using DRAVEVIO.Robotics.Dcl.Motion;
  using DRAVEVIO.Robotics.Tps;
  using DRAVEVIO.Robotics.Tps.Windows.Forms;
  using DRAVEVIO.Robotics.Tps.Resources;
  using DRAVEVIO.Robotics.Taf.Base;
  using DRAVEVIO.Robotics.WinCore.TPAppFwk.Base;
  using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;

  ///<summary>
  ///Represents the TPS Menu Jogging.
  ///</summary>
  [TacStartPanelInfo("VIEWJOG_TXT_ABBMENU", "TpsViewJogging.dll", "DRAVEVIO.Robotics.Tps.Controls.TpsViewJogging",
     ImagePath = "tpu-Jogging32.png", ItemTag = TacStartPanelItemTag.Normal)]
  [Tac(TacContainerType.Dockable, "VIEWJOG_TXT_TASKBAR", "tpu-Jogging32.png")]
  public class TpsViewJogging : GTPUMasterDialog, ITacSetup,ITacActivation
  {

#region Member variables

    /// <summary>
    /// Supplies every display text and the icon. It is created at the start of the constructor's
    /// second try block, so code in the first block cannot use it.
    /// </summary>
    private DRAVEVIO.Robotics.Tps.Resources.TpsResourceManager _tpsRM;

    /// <summary>
    /// Created by InitializeComponent only when an active unit exists; it stays null otherwise,
    /// which is why InAuto, InManualFullSpeed and Activate test it before use.
    /// </summary>
    private TpsJoggingProperties _tpsJoggingProperties;

    /// <summary>
    /// Null when no unit was active at construction. SetTpsJoggingPosition activates or deactivates
    /// it according to which child dialogs are open.
    /// </summary>
    private TpsJoggingPosition _tpsJoggingPosition;

    /// <summary>
    /// Built in the same branch as the other two panels and refreshed through
    /// TpsJoggingPropertiesUpdated.
    /// </summary>
    private TpsJoggingDirection _tpsJoggingDirection;

    /// <summary>
    /// Shared with every panel and dialog. Dispose detaches this view's handlers before disposing
    /// it, so late events cannot reach a torn-down view.
    /// </summary>
    private Dcl.Jogging _dclJogging;

    /// <summary>
    /// Its StateChange and OperatingModeChange events are routed to InSystemFailure, InAuto,
    /// InManualFullSpeed and InNormal.
    /// </summary>
    private Controller _dclController;

    /// <summary>
    /// Enabled only while the active unit is a robot and the mode is neither Auto nor manual full
    /// speed.
    /// </summary>
    private MenuItem _cmdBarItemAlign;

    /// <summary>
    /// Non-null exactly while the align dialog is open; SetTpsJoggingPosition reads it to keep the
    /// position panel inactive during alignment.
    /// </summary>
    private TpsJoggingAlign _alignDlg;

    /// <summary>
    /// Disabled in Auto, manual full speed, system failure and when no unit exists; InNormal turns
    /// it back on.
    /// </summary>
    private MenuItem _cmdBarItemActivate;

    /// <summary>
    /// Added to or removed from the menu by InitLeadThroughAction. Its Text doubles as the state
    /// key that the click handler compares against.
    /// </summary>
    private MenuItem _cmdBarLeadThroughActivate;

    /// <summary>
    /// Non-null while the activate-unit dialog is open; CloseWindows uses that to decide whether to
    /// close it.
    /// </summary>
    private TpsJoggingActivateUnitDlg _tpsJoggingActivateDlg;

    /// <summary>
    /// Enabled under the same rules as the align item.
    /// </summary>
    private MenuItem _cmdBarItemGoTo;

    /// <summary>
    /// Non-null while the go-to dialog is open; Activate and Deactivate forward to it in that
    /// state.
    /// </summary>
    private TpsJoggingGoToDlg _goToDlg;

    /// <summary>
    /// TAF Interface
    /// </summary>
    private ITafSite _iTafSite;

    /// <summary>
    /// Set to false when the jogging object reports no active unit. That decides whether
    /// InitializeComponent builds the panels and whether the constructor shows the closing message.
    /// </summary>
    private bool _activeMechUnitExists = true;

    /// <summary>
    /// Wraps the unit that was active at construction. The lead-through calls on it pass the
    /// current active unit's name explicitly.
    /// </summary>
    private MechUnit _mechUnit;

    /// <summary>
    /// Only ever compared with zero and incremented, so it acts as a shown-once flag across all
    /// instances.
    /// </summary>
    private static int uncalibratedWarningCount;

    /// <summary>
    /// Assigned in _dclmessage inside a using block, so the dialog it holds has already been
    /// disposed when that block ends.
    /// </summary>
    private TpsJoggingMotionModeDlg _tpsJoggingMotionModeDlg;

    /// <summary>
    /// Active button text for lead through
    /// </summary>
    private string _activeLeadThroughText = string.Empty;

    /// <summary>
    /// Deactive button text for lead through
    /// </summary>
    private string _deActiveLeadThroughText = string.Empty;

#endregion Attributes

#region constructor
    /// <summary>
    /// Constructor
    /// </summary>
    public TpsViewJogging()
    {
      // If any step here fails with the no-active-unit code, the handlers are not attached and
      // _mechUnit stays null. The rest of the constructor must tolerate that.
      try
      {
        // Must be saved as a variable. If not the .net GC will finalize this object and crash the system.
        _dclJogging = Dcl.Jogging.CreateDclJogging();
        // The count itself is not kept; reading ActiveMechUnit here is where an absent unit is
        // reported.
        int noOfAxis = _dclJogging.ActiveMechUnit.NoOfAxis;

        _dclJogging.ActiveMechUnitChanged += ActiveMechUnitChanged;
        _dclJogging.JogError += _dclJogging_JogError;
        _mechUnit = new MechUnit(_dclJogging.ActiveMechUnit);
      }
      catch (DRAVEVIO.Robotics.GeneralException eX)
      {
        // HResult DR_NO_ACTIVE_MECHUNIT (0xC004A804)
        if (eX.HResult == -1073436668)
        {
          // Only sets the flag. The second try block still runs and takes the no-unit path.
          _activeMechUnitExists = false;
        }
        else
        {
          // Any other GeneralException code is passed on through the helper rather than swallowed.
          ExceptionHelp.ReThrowException(this, "TpsViewJogging", eX);
        }
      }

      try
      {
        // Must exist before InitializeComponent, which reads every menu and panel text from it.
        _tpsRM = new DRAVEVIO.Robotics.Tps.Resources.TpsResourceManager();
        _dclController = new Controller();
        // Creates the menu items, which the mode handlers invoked just below then enable or
        // disable.
        InitializeComponent();
        // Loads the two lead-through strings before InitLeadThroughAction, whose
        // UpdateLeadThroughStatus call assigns one of them as the item text.
        InitLeadThroughActionsTexts();
        InitLeadThroughAction();

        // Check operation mode and system failure since we might be loaded after start
        if (_dclController.OperatingMode == Controller.OperatingModeType.Auto)
        {
          // Events report only changes, so the mode that is current at construction is applied
          // here once. Invoke runs the handler on the UI thread and waits; sender and args are
          // null because the handlers ignore them.
          Invoke(new System.EventHandler(this.InAuto), new object[]{null, null});
        }
        if (_dclController.OperatingMode == Controller.OperatingModeType.ManualFullSpeed)
        {
          Invoke(new System.EventHandler(this.InManualFullSpeed), new object[]{null, null});
        }
        // Checked separately from the mode, so a controller in Auto with a system failure gets
        // both handlers in turn.
        if (_dclController.State == Controller.StateType.SystemFailure)
        {
          Invoke(new System.EventHandler(this.InSystemFailure), new object[]{null, null});
        }

        // Subscribed only after the initial state has been applied by hand.
        _dclController.StateChange += StateChange;
        _dclController.OperatingModeChange += OperatingModeChange;

        this.Name = "Jog";

        if (_activeMechUnitExists)
        {
          // Panel names can only be set here because the panels exist only in this branch.
          ABBinit();

          // Disable align and GoTo dialog boxes for non-robot type mechanical units
          if (_dclJogging.ActiveMechUnit.Type != MechanicalUnitType.Robot)
          {
            _cmdBarItemAlign.Enabled = false;
            _cmdBarItemGoTo.Enabled = false;
          }
        }
        else
        {
          // no mechunit loaded. Close this jogging window
          _cmdBarItemActivate.Enabled = false;
          _cmdBarItemAlign.Enabled = false;
          _cmdBarItemGoTo.Enabled = false;
          // The OK callback _closeJogging closes the view. The return below skips the calibration
          // check, since _mechUnit was never created.
          GTPUMessageBox.Show(this, new DRAVEVIO.Robotics.Tps.Windows.Forms.MessageBoxEventHandler(_closeJogging),
              _tpsRM.GetString("COMMON_TXT_NOMECHUNIT"),
              _tpsRM.GetString("COMMON_TXT_NOMECHUNITTITLE"),
              MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
          return;
        }
        // uncalibratedWarningCount is static, so the uncalibrated warning appears once per process, not
        // once per view instance.
        if (_mechUnit.Status == MechUnitStatus.Uncalibrated && uncalibratedWarningCount == 0)
        {
          // Soft-safety controllers get their own warning text. Both variants hand the answer to
          // _dclmessage, which may switch the unit to Axis123.
          if (Controller.IsSoftSafety)
          {
            GTPUMessageBox.Show(this, new DRAVEVIO.Robotics.Tps.Windows.Forms.MessageBoxEventHandler(_dclmessage),
              _tpsRM.GetString("VIEWJOG_TXT_NOTREVCOUNTUPDATEDYUMI"),
              _tpsRM.GetString("COMMON_TXT_WARNING"),
              MessageBoxIcon.Warning, MessageBoxButtons.OK);
          }
          else
          {
            GTPUMessageBox.Show(this, new DRAVEVIO.Robotics.Tps.Windows.Forms.MessageBoxEventHandler(_dclmessage),
               _tpsRM.GetString("VIEWJOG_TXT_NOTREVCOUNTUPDATED1"),
               _tpsRM.GetString("COMMON_TXT_WARNING"),
               MessageBoxIcon.Warning, MessageBoxButtons.OK);
          }
          // Counted once shown, so any later view skips the whole warning block.
          uncalibratedWarningCount++;
        }
      }
      catch (DRAVEVIO.Robotics.GeneralException eX)
      {
        // GeneralException is rethrown through the helper; any other exception is wrapped by
        // GenerateException below.
        ExceptionHelp.ReThrowException(this, "TpsViewJogging", eX);
      }
      catch (Exception e)
      {
        DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "TpsViewJogging", e);
      }
    }

#endregion constructor

    /// <summary>
    /// Event handler for Jogging.JogError event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void _dclJogging_JogError(object sender, EventArgs e)
    {
      // Records whether mastership was actually obtained, so the finally block releases only what
      // was taken. For example, a deviation error in Axis123 mode requests nothing and releases
      // nothing.
      bool requestedMaster = false;

      try
      {
        // With the as-cast, an argument of another type yields null here.
        Dcl.JogErrorArgs args = e as DRAVEVIO.Robotics.Dcl.JogErrorArgs;

        // request and switch to Axis123 jogging
        // to relax errors at the unsynchronized axis
        if (args.State == Dcl.JogErrorState.DeviationError)
        {
          // The switch is made only from the two Cartesian modes, Linear and Reorient. Other modes keep their setting after
          // a deviation error.
          if (     (_dclJogging.ActiveMotionMode == Dcl.Motion.MotionModeType.Linear
                 || _dclJogging.ActiveMotionMode == Dcl.Motion.MotionModeType.Reorient))
          {

            // Jog-menu mastership is taken before ActiveMotionMode is changed.
            _dclController.RequestMaster(MastershipResource.JogMenu);
            // Set only after RequestMaster returns, so a failed request is never followed by a
            // release.
            requestedMaster = true;

            // If this assignment throws, the finally block still releases the mastership taken
            // above.
            _dclJogging.ActiveMotionMode = DRAVEVIO.Robotics.Dcl.Motion.MotionModeType.Axis123;

          }
        }

      }
      catch (DRAVEVIO.Robotics.GeneralException eX)
      {
        ExceptionHelp.HandleException(this, "_dclJogging_JogError", eX);
      }
      catch (Exception e2)
      {
        ExceptionHelp.HandleException(this, "_dclJogging_JogError", e2);
      }
      finally
      {
        if (requestedMaster)
        {
          // Runs after both the normal path and the handled-exception paths.
          _dclController.ReleaseMaster(MastershipResource.JogMenu);
        }
      }
    }

#region event_handling

#region State change

    /// <summary>
    /// Event handler for Controller event StateChange.
    /// </summary>
		/// <param name="sender">Object that raised the event.</param>
    /// <param name="state">Event argument, containing the new state</param>
    private void StateChange(object sender, Controller.StateTypeArgs state)
    {

      try
      {
        // Only SystemFailure is acted on; every other state leaves the view unchanged.
        if (state.State == Controller.StateType.SystemFailure)
        {
          // Invoke runs InSystemFailure on the control's UI thread and blocks until it finishes.
          Invoke(new System.EventHandler(this.InSystemFailure), new object[]{null, null});
        }
      }
      catch (DRAVEVIO.Robotics.GeneralException eX)
      {
        ExceptionHelp.ReThrowException(this, "StateChange", eX);
      }
      catch (Exception e)
      {
        DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "StateChange", e);
      }
    }

#endregion State change

#region Operating mode change

    /// <summary>
    /// Event handler for Controller event OperatingModeChange.
    /// </summary>
    /// <param name="sender">Object that raised the event.</param>
    /// <param name="mode">Event argument, containing the new operating mode.</param>
    private void OperatingModeChange(object sender, Controller.OperatingModeTypeArgs mode)
    {
      try
      {
        // Each mode maps to exactly one handler. Auto and manual full speed both close the dialogs
        // and disable all three command items.
        if (mode.OperatingMode == Controller.OperatingModeType.Auto)
        {
          Invoke(new System.EventHandler(this.InAuto), new object[] { null, null });
        }
        else if(mode.OperatingMode == Controller.OperatingModeType.ManualFullSpeed)
        {
          // The handler name string used in its error reports is "InManaulFullSpeed", spelled as
          // it stands.
          Invoke(new System.EventHandler(this.InManualFullSpeed), new object[] { null, null });
        }
        else
        {
          // Any mode other than Auto or full speed re-enables activate, and align and go-to for
          // a robot.
          Invoke(new System.EventHandler(this.InNormal), new object[] { null, null });
        }

      }
      catch (DRAVEVIO.Robotics.GeneralException eX)
      {
        ExceptionHelp.ReThrowException(this, "OperatingModeChange", eX);
      }
      catch (Exception e)
      {
        DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "OperatingModeChange", e);
      }

    }

#endregion Operating mode change

#region Active mechUnit change

    /// <summary>
    /// MechUnitChanged event handler
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ActiveMechUnitChanged(object sender, EventArgs e)
    {
      // Traced on entry, before the disposed check, so the trace also records events that arrive
      // after disposal.
      NetTrace.Write("DEBUG TpsViewJogging/TpsViewJogging::ActiveMechUnitChanged");
      try
      {
        // See if we are disposed or not
        if (this.IsDisposed)
        {
          NetTrace.Write("TpsViewJogging/TpsViewJogging::ActiveMechUnitChanged but we are disposed\n");
          return;
        }
        // Forwards the original sender and args to the UI-thread handler.
        Invoke(new System.EventHandler(this._ActiveMechUnitChanged), new object[] { sender, e });

      }
      catch (Exception eX)
      {
        ExceptionHelp.HandleException(this, "ActiveMechUnitChanged", eX);
      }

    }

    /// <summary>
    /// MechUnitChanged event handler
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void _ActiveMechUnitChanged(object sender, EventArgs e)
    {
      try
      {
        // Going through the Closed handlers disposes each dialog, clears its field, reactivates
        // the position panel and refreshes the list. The activate-unit dialog is not closed here.
        if (_alignDlg != null)
          AlignDlg_Closed(this, EventArgs.Empty);
        if (_goToDlg != null)
          GoToDlg_Closed(this, EventArgs.Empty);

        // Disable align and GoTo dialog boxes for non-robot type mechanical units
        if (_dclJogging.ActiveMechUnit.Type != MechanicalUnitType.Robot)
        {
          _cmdBarItemAlign.Enabled = false;
          _cmdBarItemGoTo.Enabled = false;
        }
        else
        {
          // Both items are re-enabled whenever the new unit is a robot.
          _cmdBarItemAlign.Enabled = true;
          _cmdBarItemGoTo.Enabled = true;
        }

        // Re-evaluates lead-through capability for the new unit, adding or removing the menu item.
        InitLeadThroughAction();

      }
      catch (Exception eX)
      {
        DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "_ActiveMechUnitChanged", eX);
      }

    }

    /// <summary>
    /// Attached only between Activate and Deactivate. If called off the UI thread, it re-invokes
    /// itself there and returns, so the body always runs on the UI thread.
    /// </summary>
    private void MechUnitsActivationChanged(object sender, EventArgs e)
    {
      try
      {
        if (InvokeRequired)
        {
          Invoke(new System.EventHandler(this.MechUnitsActivationChanged), new object[] { sender, e });
          return;
        }
        // A temporary wrapper, disposed when the using block ends, so the activation flag is read
        // fresh for the current unit.
        using (MechUnit mechUnit = new Dcl.Motion.MechUnit(_dclJogging.ActiveMechUnit))
        {
          if (mechUnit.Activated)
          {
            // Goes through SetTpsJoggingPosition, which leaves the panel inactive while the align
            // dialog is open.
            SetTpsJoggingPosition(true);
          }
          else if (!mechUnit.Activated)
          {
            // Deactivation is passed straight to the panel as a flag rather than through
            // Deactivate.
            _tpsJoggingPosition.MechUnitActivated = mechUnit.Activated;
          }
        }
      }
      catch (Exception eX)
      {
        ExceptionHelp.HandleException(this, "MechUnitsActivationChanged", eX);
      }
    }

#endregion Active mechUnit change

#region Operating Mode

    /// <summary>
    /// Operating mode Auto
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void InAuto(object sender, EventArgs e)
    {
      try
      {
        // Dialogs are closed first; their Closed handlers reactivate the position panel before the
        // items are disabled.
        CloseWindows();
        _cmdBarItemAlign.Enabled = false;
        _cmdBarItemGoTo.Enabled = false;
        _cmdBarItemActivate.Enabled = false;

        // Null when no unit was active at construction.
        if (_tpsJoggingProperties != null)
          _tpsJoggingProperties.InAuto();
      }
      catch (DRAVEVIO.Robotics.GeneralException eX)
      {
        ExceptionHelp.ReThrowException(this, "InAuto", eX);
      }
      catch (Exception eX)
      {
        DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "InAuto", eX);
      }
    }

    /// <summary>
    /// Operating mode ManualFullSpeed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void InManualFullSpeed(object sender, EventArgs e)
    {
      try
      {
        CloseWindows();
        _cmdBarItemAlign.Enabled = false;
        _cmdBarItemGoTo.Enabled = false;
        _cmdBarItemActivate.Enabled = false;

        if (_tpsJoggingProperties != null)
          _tpsJoggingProperties.InManaulFullSpeed();
      }
      catch (DRAVEVIO.Robotics.GeneralException eX)
      {
        ExceptionHelp.ReThrowException(this, "InManaulFullSpeed", eX);
      }
      catch (Exception eX)
      {
        DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "InManaulFullSpeed", eX);
      }
    }

    /// <summary>
    /// Operating SystemFailure
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void InSystemFailure(object sender, EventArgs e)
    {
      // Unlike InAuto, the panels are told first and then the dialogs are closed.
      try
      {
        _tpsJoggingProperties.InSystemFailure();
        _tpsJoggingPosition.InSystemFailure();
        CloseWindows();
        _cmdBarItemAlign.Enabled = false;
        _cmdBarItemGoTo.Enabled = false;
        _cmdBarItemActivate.Enabled = false;
      }
      catch (DRAVEVIO.Robotics.GeneralException eX)
      {
        ExceptionHelp.ReThrowException(this, "InSystemFailure", eX);
      }
      catch (Exception eX)
      {
        DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "InSystemFailure", eX);
      }
    }

    /// <summary>
    /// Closes all the child windows opened
    /// </summary>
    private void CloseWindows()
    {
      // Each Closed handler disposes its dialog and sets the field to null, so calling this twice
      // closes nothing the second time.
      if (_alignDlg != null)
        AlignDlg_Closed(this, EventArgs.Empty);
      if (_goToDlg != null)
        GoToDlg_Closed(this, EventArgs.Empty);
      if (_tpsJoggingActivateDlg != null)
        ActivateDlg_Closed(this, EventArgs.Empty);
    }

    /// <summary>
    /// Operating mode Normal
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void InNormal(object sender, EventArgs e)
    {
      try
      {
        // Align and GoTo share one enabled value, taken from the unit type; Activate is enabled
        // unconditionally.
        _tpsJoggingProperties.InNormal();
        // Align and GoTo only for a robot, as _ActiveMechUnitChanged sets them
        _cmdBarItemAlign.Enabled = _dclJogging.ActiveMechUnit.Type == MechanicalUnitType.Robot;
        _cmdBarItemGoTo.Enabled = _cmdBarItemAlign.Enabled;
        _cmdBarItemActivate.Enabled = true;
      }
      catch (DRAVEVIO.Robotics.GeneralException eX)
      {
        ExceptionHelp.ReThrowException(this, "InNormal", eX);
      }
      catch (Exception eX)
      {
        DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "InNormal", eX);
      }
    }

#endregion Operating Mode

#endregion event_handling

#region Initialization

    /// <summary>
    /// Clean up any resources being used
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      try
      {
        // A second Dispose call on an already disposed control does nothing.
        if(!this.IsDisposed)
        {
          // All cleanup, including base.Dispose, happens only when disposing is true.
          if (disposing)
          {
            if (_tpsJoggingPosition != null)
            {
              _tpsJoggingPosition.Dispose();
              _tpsJoggingPosition = null;
            }
            if (_tpsJoggingProperties != null)
            {
              _tpsJoggingProperties.Dispose();
              _tpsJoggingProperties = null;
            }
            if (_tpsJoggingDirection != null)
            {
              _tpsJoggingDirection.Dispose();
              _tpsJoggingDirection = null;
            }
            if (_dclJogging != null)
            {
              // Both handlers are detached before disposal so the jogging object holds no
              // reference back to this view.
              _dclJogging.ActiveMechUnitChanged -= ActiveMechUnitChanged;
              _dclJogging.JogError -= _dclJogging_JogError;
              _dclJogging.Dispose();
              _dclJogging = null;
            }
            if (_alignDlg != null)
            {
              _alignDlg.Dispose();
              _alignDlg = null;
            }
            if (_goToDlg != null)
            {
              _goToDlg.Dispose();
              _goToDlg = null;
            }
            if (_tpsJoggingActivateDlg != null)
            {
              _tpsJoggingActivateDlg.Dispose();
              _tpsJoggingActivateDlg = null;
            }
            if (_dclController != null)
            {
              // Same order for the controller: detach the handlers, then dispose.
              _dclController.StateChange -= StateChange;
              _dclController.OperatingModeChange -= OperatingModeChange;
              _dclController.Dispose();
              _dclController = null;
            }
            if (_tpsJoggingMotionModeDlg != null)
            {
              _tpsJoggingMotionModeDlg.Dispose();
              _tpsJoggingMotionModeDlg = null;
            }
            if (_mechUnit != null)
            {
              _mechUnit.Dispose();
              _mechUnit = null;
            }
            // This item may have been removed from the menu, so it is disposed here directly.
            if (_cmdBarLeadThroughActivate != null)
            {
              _cmdBarLeadThroughActivate.Dispose();
              _cmdBarLeadThroughActivate = null;
            }
            base.Dispose(disposing);
          }
        }
      }
      catch (DRAVEVIO.Robotics.GeneralException eX)
      {
        ExceptionHelp.ReThrowException(this, "Dispose", eX);
      }
      catch (Exception eX)
      {
        DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "Dispose", eX);
      }
    }

    /// <summary>
    /// The Initializing function for all graphic objects.
    /// </summary>
    private void InitializeComponent()
    {
      try
      {
        if (_activeMechUnitExists)
        {
          _tpsJoggingPosition = new TpsJoggingPosition(this, _dclJogging, _dclController);
          _tpsJoggingProperties = new TpsJoggingProperties(this, _dclJogging, _dclController);

          _tpsJoggingDirection = new TpsJoggingDirection(_dclJogging);

          _tpsJoggingProperties.Location = new System.Drawing.Point(2, 0);
          _tpsJoggingProperties.Size = new System.Drawing.Size(404, 317);
          _tpsJoggingProperties.TpsJoggingPropertiesUpdated += new TpsJoggingPropertiesUpdatedEventHandler(TpsJoggingPropertiesUpdated);

          _tpsJoggingPosition.Location = new System.Drawing.Point(408, 0);
          _tpsJoggingPosition.Size = new System.Drawing.Size(228, 227);

          _tpsJoggingDirection.Location = new System.Drawing.Point(408, 227);
          _tpsJoggingDirection.Size = new System.Drawing.Size(228, 90);
          _tpsJoggingDirection.Text = _tpsRM.GetString("VIEWJOG_TXT_DIR");

          MainPanel.Controls.Add(_tpsJoggingProperties);
          MainPanel.Controls.Add(_tpsJoggingPosition);
          MainPanel.Controls.Add(_tpsJoggingDirection);
        }
        _cmdBarItemAlign = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
        _cmdBarItemGoTo = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
        _cmdBarItemActivate = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
        _cmdBarLeadThroughActivate = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();

        _cmdBarItemAlign.Enabled = true;
        _cmdBarItemAlign.Text = _tpsRM.GetString("VIEWJOG_TXT_ALIGN");
        _cmdBarItemAlign.Width = 128;
        _cmdBarItemAlign.Click += new EventHandler(CmdBarItemAlign_CmdBarItemPressed);

        _cmdBarItemGoTo.Enabled = true;
        _cmdBarItemGoTo.Text = _tpsRM.GetString("VIEWJOG_TXT_GOTODOTTED");
        _cmdBarItemGoTo.Width = 128;
        _cmdBarItemGoTo.Click += new EventHandler(_cmdBarItemGoTo_Click);

        _cmdBarItemActivate.Enabled = true;
        _cmdBarItemActivate.Text = _tpsRM.GetString("VIEWJOG_TXT_ACTIVATEDOTTED");
        _cmdBarItemActivate.Width = 128;
        _cmdBarItemActivate.Click += new EventHandler(_cmdBarItemActivate_Click);

        _cmdBarLeadThroughActivate.Enabled = true;
        _cmdBarLeadThroughActivate.Width = 220;
        _cmdBarLeadThroughActivate.Click += new EventHandler(_cmdBarLeadThroughActivate_Click);

        Menu = new DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu();
        Menu.MenuItems.Add(_cmdBarItemAlign);
        Menu.MenuItems.Add(_cmdBarItemGoTo);
        Menu.MenuItems.Add(_cmdBarItemActivate);

        Size = new System.Drawing.Size(640, 390);
        this.BackColor = System.Drawing.Color.White;
        this.Text = _tpsRM.GetString("VIEWJOG_TXT_ABBMENU");
        this.Icon = _tpsRM.GetImage("tpu-Jogging32.png");

      }
      catch (Exception e)
      {
        DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "InitializeComponent", e);
      }
    }

    /// <summary>
    /// Names some sub objects.
    /// </summary>
    private void ABBinit()
    {
      // Called by the constructor only when the panels exist; these names would fail on the null
      // panels otherwise.
      _tpsJoggingProperties.Name = "JogPrp";
      _tpsJoggingPosition.Name = "JogPos";
      _tpsJoggingDirection.Name = "JogDrc";
    }

    /// <summary>
    /// Close this jogging window
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="me"></param>
    private void _closeJogging(Object sender, DRAVEVIO.Robotics.Tps.Windows.Forms.MessageBoxEventArgs me)
    {
      // Uses the site stored by Install to find this control's container and ask it to close the
      // control.
      TacContainerContext tcc;
      _iTafSite.GetContainerContext(this, out tcc);
      _iTafSite.CloseTPAppControl(ref tcc);
    }

#endregion Initialization

#region public_functions

    /// <summary>
    /// Moves focus from TpsPosition to TpsProperties etc...
    /// </summary>
    /// <param name="active"></param>
    public void SetTpsJoggingPosition(bool active)
    {
      // true activates the position panel unless the align dialog is open; false always
      // deactivates it. Each dialog open and close calls this.
      try
      {
        if (active)
        {
          // Keeps the position panel inactive during alignment, even when a unit-activation event
          // asks to activate it.
          if (_alignDlg == null)
          {
            _tpsJoggingPosition.Activate();
          }
        }
        else
        {
          _tpsJoggingPosition.Deactivate();
        }
      }
      catch (DRAVEVIO.Robotics.GeneralException eX)
      {
        ExceptionHelp.ReThrowException(this, "SetTpsJoggingPosition", eX);
      }
      catch (Exception e)
      {
        DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "SetTpsJoggingPosition", e);
      }
    }

#endregion public_functions

#region protected_functions

    /// <summary>
    /// Event handler for TpsDialogObject paint
    /// </summary>
    /// <param name="e">PaintEventArgs</param>
    protected override void OnPaint(PaintEventArgs e)
    {
    }

#endregion protected_functions

#region internal_functions

    /// <summary>
    /// Raised by the properties panel. Refreshing both panels keeps the joystick directions and
    /// shown position in step with the new settings.
    /// </summary>
    internal void TpsJoggingPropertiesUpdated(object sender, TpsJoggingPropertiesUpdatedEventArgs args)
    {
      try
      {
        _tpsJoggingDirection.UpDateJoystickDirections();
        _tpsJoggingPosition.UpDateTpsJoggingPosition();
      }
      catch (DRAVEVIO.Robotics.GeneralException eX)
      {
        ExceptionHelp.ReThrowException(this, "TpsJoggingPropertiesUpdated", eX);
      }
      catch (Exception e)
      {
        DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "TpsJoggingPropertiesUpdated", e);
      }

    }

#endregion internal_functions

#region private_functions

    private void CmdBarItemAlign_CmdBarItemPressed(object sender, EventArgs e)
    {
      try
      {
        // Writes the unit type to the console before any check.
        DRAVEVIO.Robotics.Dcl.DclConsole.WriteLine("MechanicalUnitType: {0}", _dclJogging.ActiveMechUnit.Type);

        // Verify that the manipulator type is supported. Divert if not.
        if (_dclJogging.ActiveMechUnit.Type == MechanicalUnitType.Robot)
        {

          // A temporary wrapper, disposed after the calibration status is read.
          using (MechUnit mechUnit = new MechUnit(_dclJogging.ActiveMechUnit))
          {
            // Check if we are allowed to calibrate
            if (mechUnit.Status == DRAVEVIO.Robotics.Dcl.Motion.MechUnitStatus.Calibrated)
            {
                // The field is set before ShowMe so that SetTpsJoggingPosition below and
                // AlignDlg_Closed both see the open dialog.
                _alignDlg = new TpsJoggingAlign(_dclJogging, _dclController, _iTafSite);
                _alignDlg.Closed += AlignDlg_Closed;
                _alignDlg.ShowMe(this);
                SetTpsJoggingPosition(false);
            }
            else
            {
              // An uncalibrated robot gets a warning with no callback, and no dialog is opened.
              GTPUMessageBox.Show(this, null,
                _tpsRM.GetString("COMMON_TXT_USERERRORUNCALIBRATED"),
                _tpsRM.GetString("VIEWJOG_TXT_ALIGN_NOTALLOWED_CAPTION"),
                MessageBoxIcon.Warning, MessageBoxButtons.OK);
            }
          }
        }
        else
        {
          // User tried to open Alignment for a robot type we don't support, Add a messagebox
          string message = _tpsRM.GetString("VIEWJOG_TXT_ALIGN_NOTALLOWED");
          string caption = _tpsRM.GetString("VIEWJOG_TXT_ALIGN_NOTALLOWED_CAPTION");
          // Non-robot units get a separate not-allowed message.
          GTPUMessageBox.Show(this, null, message, caption, MessageBoxIcon.Warning, MessageBoxButtons.OK);
        }
      }
      catch (Exception eX)
      {
        // Re-activates the position panel, which may have been deactivated before the failure.
        SetTpsJoggingPosition(true);
        ExceptionHelp.HandleException(this, "CmdBarItemAlign_CmdBarItemPressed", eX);
      }
    }


    private void _cmdBarItemGoTo_Click(object sender, EventArgs e)
    {
      try
      {
        if (_dclJogging.ActiveMechUnit.Type == MechanicalUnitType.Robot)
        {
          // The go-to dialog also receives the properties panel. For a non-robot unit the click
          // does nothing.
          _goToDlg = new TpsJoggingGoToDlg(_dclJogging, _dclController, _tpsJoggingProperties);
          _goToDlg.Closed += GoToDlg_Closed;
          _goToDlg.ShowMe(this);
          SetTpsJoggingPosition(false);
        }
      }
      catch (Exception eX)
      {
        SetTpsJoggingPosition(true);
        ExceptionHelp.HandleException(this, "_cmdBarItemGoTo_Click", eX);
      }
    }

    private void _cmdBarItemActivate_Click(object sender, EventArgs e)
    {
      try
      {
        // Opened for any unit type; only the operating-mode handlers disable this item.
        _tpsJoggingActivateDlg = new TpsJoggingActivateUnitDlg(_dclJogging, _dclController);
        _tpsJoggingActivateDlg.Closed += ActivateDlg_Closed;
        _tpsJoggingActivateDlg.ShowMe(this);
        SetTpsJoggingPosition(false);
      }
      catch (Exception eX)
      {
        SetTpsJoggingPosition(true);
        ExceptionHelp.HandleException(this, "_cmdBarItemActivate_Click", eX);
      }
    }

    private void _dclmessage(Object sender, DRAVEVIO.Robotics.Tps.Windows.Forms.MessageBoxEventArgs e)
    {
      // On OK from Linear or Reorient, the list is first set to Axis123 and then the unit is
      // switched to it. On any other answer the list is reset to the current mode.
      if (e.DialogResult == DialogResult.OK)
      {
        if (  (_dclJogging.ActiveMotionMode == DRAVEVIO.Robotics.Dcl.Motion.MotionModeType.Linear
            || _dclJogging.ActiveMotionMode == DRAVEVIO.Robotics.Dcl.Motion.MotionModeType.Reorient)
            )
        {

        // The list view is updated before the motion mode changes.
        _tpsJoggingProperties.UpdateMotionModeListViewItem(DRAVEVIO.Robotics.Dcl.Motion.MotionModeType.Axis123);

          // The using block disposes the motion-mode dialog as soon as the mode has been set.
          using (_tpsJoggingMotionModeDlg = new TpsJoggingMotionModeDlg(_dclJogging))
          {
            _dclJogging.ActiveMotionMode = Dcl.Motion.MotionModeType.Axis123;
          }
        }
      }

      //Restore old value if user aborted or pressed no
      else
      {
        _tpsJoggingProperties.UpdateMotionModeListViewItem(_dclJogging.ActiveMotionMode);
      }
    }

    /// <summary>
    /// Called when the align dialog window is closed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void AlignDlg_Closed(object sender, EventArgs e)
    {
      try
      {
        // The field is cleared before SetTpsJoggingPosition(true); that method skips activation
        // while _alignDlg is non-null.
        _alignDlg.Dispose();
        _alignDlg = null;
        SetTpsJoggingPosition(true);
        _tpsJoggingProperties.UpdateListView();
      }
      catch (Exception eX)
      {
        ExceptionHelp.HandleException(this, "AlignDlg_Closed", eX);
      }
    }

    /// <summary>
    /// Called when the activate unit dialog window is closed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ActivateDlg_Closed(object sender, EventArgs e)
    {
      try
      {
        // The null test lets this run when the field is already cleared; the other two Closed
        // handlers have no such test.
        if(_tpsJoggingActivateDlg != null)
        _tpsJoggingActivateDlg.Dispose();
        _tpsJoggingActivateDlg = null;
        SetTpsJoggingPosition(true);
        _tpsJoggingProperties.UpdateListView();
      }
      catch (Exception eX)
      {
        ExceptionHelp.HandleException(this, "ActivateDlg_Closed", eX);
      }
    }

    private void GoToDlg_Closed(object sender, EventArgs e)
    {
      try
      {
        // Same order as the align handler: dispose, clear, reactivate, refresh.
        _goToDlg.Dispose();
        _goToDlg = null;
        SetTpsJoggingPosition(true);
        _tpsJoggingProperties.UpdateListView();
      }
      catch (Exception eX)
      {
        ExceptionHelp.HandleException(this, "GoToDlg_Closed", eX);
      }
    }

    /// <summary>
    /// Uninstalls the view
    /// </summary>
    public void Uninstall()
    {
      try
      {
        // Only closes open child dialogs; panels and controller objects are released in Dispose.
        CloseWindows();
      }
      catch (DRAVEVIO.Robotics.GeneralException eX)
      {
        ExceptionHelp.ReThrowException(this, "Uninstall", eX);
      }
      catch (Exception e)
      {
        DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "Uninstall", e);
      }
    }

    /// <summary>
    /// Installs the Taf interface
    /// </summary>
    /// <param name="tafSite">ITafSite Interface</param>
    /// <param name="initData">Initial argument set</param>
    /// <returns>Boolean result of Install</returns>
    public bool Install(object tafSite, object initData)
    {
      try
      {
        // Stores the site used later by _closeJogging. If the cast fails and GenerateException
        // returns, Install still reports true.
        _iTafSite = (ITafSite)tafSite;
      }
      catch (Exception e)
      {
        ExceptionHelp.GenerateException(this, "Install", e);
      }
      return true;
    }

    /// <summary>
    /// Activates the Jogging UI
    /// </summary>
    /// <returns>void</returns>
    public void Activate()
    {
      try
      {
        // Each step is guarded because the panels are null when no unit was active and the go-to
        // dialog is null when closed.
        if (_tpsJoggingPosition != null)
          _tpsJoggingPosition.Activate();
        if (_tpsJoggingProperties != null)
          _tpsJoggingProperties.Activate();
        if (_goToDlg != null)
          _goToDlg.Activate();

        // Each Activate adds one subscription and each Deactivate removes one, so the two calls
        // must alternate to avoid duplicate handler runs.
        _dclJogging.MechUnitsActivationChange += MechUnitsActivationChanged;
      }
      catch (DRAVEVIO.Robotics.GeneralException eX)
      {
        ExceptionHelp.ReThrowException(this, "Activate", eX);
      }
      catch (Exception e)
      {
        ExceptionHelp.GenerateException(this, "Activate", e);
      }
    }

    /// <summary>
    /// Deactivates the Jogging UI
    /// </summary>
    /// <returns>void</returns>
    public void Deactivate()
    {
      try
      {
        if (_tpsJoggingPosition != null)
          _tpsJoggingPosition.Deactivate();
        if (_tpsJoggingProperties != null)
          _tpsJoggingProperties.Deactivate();
        if (_goToDlg != null)
          _goToDlg.Deactivate();

        // Removing the handler stops unit-activation events from touching the panels while the
        // view is inactive.
        _dclJogging.MechUnitsActivationChange -= MechUnitsActivationChanged;
      }
      catch (DRAVEVIO.Robotics.GeneralException eX)
      {
        ExceptionHelp.ReThrowException(this, "Deactivate", eX);
      }
      catch (Exception e)
      {
        ExceptionHelp.GenerateException(this, "Deactivate", e);
      }
    }

    /// <summary>
    /// Activate/Deactivate lead through function.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void _cmdBarLeadThroughActivate_Click(object sender, System.EventArgs e)
    {
      // The item's current text chooses the action. Text equal to neither lead-through string
      // falls through both branches and does nothing.
      MenuItem menuItem = sender as MenuItem;
      string errorMessage = string.Empty;

      try
      {
        if (menuItem.Text.Equals(_activeLeadThroughText))
        {
          // Request mechanism controller before updating motors state
          // FirstEnable - Only update status bit for the mechanism
          if (_dclController.State != Controller.StateType.Initialize)
          {
            // Outside the Initialize state, the motor call is made before the lead-through
            // request.
            Dcl.IOSystem.IOSystem oIOsys = new Dcl.IOSystem.IOSystem();
            bool bEnable;
            // The flag passed to the motor call is true only in Auto and false in every other
            // mode.
            if (_dclController.OperatingMode == Controller.OperatingModeType.Auto)
            {
              bEnable = true;
            }
            else
            {
              bEnable = false;
            }
            oIOsys.YuMiMotorOn(bEnable);
            // Blocks the calling thread for 500 ms between the motor call and the lead-through
            // request.
            System.Threading.Thread.Sleep(500);
            // On success the item text is refreshed and any status error replaces the message. On
            // failure the message comes from the out parameter.
            if (_mechUnit.ActivateLeadThrough(_dclJogging.ActiveMechUnit.Name, out errorMessage))
            {
              errorMessage = UpdateLeadThroughStatus();
            }
          }
          else
          {
            // In the Initialize state, lead-through is requested without the motor call.
            if (_mechUnit.ActivateLeadThrough(_dclJogging.ActiveMechUnit.Name, out errorMessage))
            {
              errorMessage = UpdateLeadThroughStatus();
            }
          }
        }
        else if (menuItem.Text.Equals(_deActiveLeadThroughText))
        {
          if (_mechUnit.DeactivateLeadThrough(_dclJogging.ActiveMechUnit.Name, out errorMessage))
          {
            errorMessage = UpdateLeadThroughStatus();
          }
        }

        // One message box shows whichever error was last assigned, from the request or from the
        // status refresh.
        if (!string.IsNullOrEmpty(errorMessage))
        {
          GTPUMessageBox.Show(this, null, errorMessage, _tpsRM.GetString("VIEWJOG_TXT_LEADTHROUGH"),
          MessageBoxIcon.Error, MessageBoxButtons.OK);
        }
      }
      catch (Exception eX)
      {
        ExceptionHelp.HandleException(this, "_cmdBarLeadThroughActivate_Click", eX);
      }
    }

    /// <summary>
    /// Initialize the Lead through interface safety controller string
    /// </summary>
    private void InitLeadThroughActionsTexts()
    {
      try
      {
        // These strings are both the item texts and the keys the click handler compares, so they
        // must be set before any status update.
        _activeLeadThroughText = _tpsRM.GetString("VIEWJOG_TXT_ACTIVATELEADTHROUGH");
        _deActiveLeadThroughText = _tpsRM.GetString("VIEWJOG_TXT_DEACTIVATELEADTHROUGH");
      }
      catch (Exception eX)
      {
        ExceptionHelp.HandleException(this, "InitLeadThroughActionsTexts", eX);
      }
    }

    /// <summary>
    /// Initialize the Lead through interface safety controller
    /// </summary>
    private void InitLeadThroughAction()
    {
      string errorMessage = string.Empty;
      try
      {
        // On other controllers nothing happens and the error message stays empty.
        if (Controller.IsSoftSafety)
        {
          if (_mechUnit.EnableLeadThroughMenuItem(_dclJogging.ActiveMechUnit.Name, out errorMessage))
          {
            // Remove before Add keeps exactly one copy when the active unit changes from one
            // capable unit to another.
            Menu.MenuItems.Remove(_cmdBarLeadThroughActivate); // remove if previous mech unit has capability
            Menu.MenuItems.Add(_cmdBarLeadThroughActivate);
            errorMessage = UpdateLeadThroughStatus();
          }
          else
          {
            Menu.MenuItems.Remove(_cmdBarLeadThroughActivate);
          }
        }
        if (!string.IsNullOrEmpty(errorMessage))
        {
          GTPUMessageBox.Show(this, null, errorMessage, _tpsRM.GetString("VIEWJOG_TXT_LEADTHROUGH"),
          MessageBoxIcon.Error, MessageBoxButtons.OK);
        }
      }
      catch (Exception eX)
      {
        ExceptionHelp.HandleException(this, "InitLeadThroughAction", eX);
      }
    }

    /// <summary>
    /// Update the Lead through safety controller for Active mechUnit.
    /// </summary>
    public string UpdateLeadThroughStatus()
    {
      // On other controllers the item is left untouched and no error is returned.
      if (!Controller.IsSoftSafety)
      {
        return string.Empty;
      }

      string errorMessage = string.Empty;

      try
      {
        // The status string is matched literally against the three known values.
        string state = _mechUnit.LeadThroughStatus(_dclJogging.ActiveMechUnit.Name);
        if (state == "-state 1") // Deactivated: the item offers activation
        {
          _cmdBarLeadThroughActivate.Text = _activeLeadThroughText;
        }
        else if (state == "-state 2") // Activated: the item offers deactivation
        {
          _cmdBarLeadThroughActivate.Text = _deActiveLeadThroughText;
        }
        else if (state == "-state 0") // Not Supported
        {
          // "-state 0" shows the same text as the activated case, and so does an unknown reply;
          // only an unknown reply is returned as an error.
          _cmdBarLeadThroughActivate.Text = _deActiveLeadThroughText;
        }
        else
        {
          errorMessage = state; // Some error occurred
          _cmdBarLeadThroughActivate.Text = _deActiveLeadThroughText;
        }
      }
      catch (Exception eX)
      {
        ExceptionHelp.HandleException(this, "UpdateLeadThroughStatus", eX);
        // The exception text is returned so the caller can also show it in its own message box.
        errorMessage = eX.Message;
      }
      return errorMessage;
    }

#endregion private_functions

  } // public class TpsViewJogging

}
