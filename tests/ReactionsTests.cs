/*
 * These tests host a jogging view around a simulated controller and check how it reacts to
 * controller state. The covered states are no active unit, an uncalibrated unit, blocking
 * operating modes and controller states, jog errors, and a change of active unit. Each test sets
 * up the simulator through the JogHost constructor delegate, then changes simulator state. Where
 * the reaction is queued it pumps messages, and then it inspects menu items, open GTPUMasterDialog
 * controls, message boxes in JogHost.Boxes and row texts. Private reflection reads fields of the
 * view and of its position panel.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Dcl.Simulation;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;

namespace DRAVEVIO.Robotics.Tps.Controls.Tests
{
    /// <summary>The view's reactions to the controller's state.</summary>
    public class ReactionsTests
    {
        /// <summary>
        /// Row index the tests tap to open a dialog: in manual mode the tap opens a
        /// GTPUMasterDialog, while in a blocking state it returns null and shows a box instead.
        /// </summary>
        private const int ToolRow = 4;
        /// <summary>
        /// Expected texts are read from the same resource manager by key, so the asserts compare
        /// against whatever the view would show.
        /// </summary>
        private static readonly TpsResourceManager Texts = new TpsResourceManager();

        [Fact]
        public void WithoutAnActiveUnitTheCommandsAreOffAndOkClosesTheWindow()
        {
            // Standard error is redirected so that the final assert can prove teardown wrote
            // nothing there; the finally block restores the original writer even when an assert
            // throws.
            TextWriter stderr = Console.Error;
            StringWriter errors = new StringWriter();
            Console.SetError(errors);
            try
            {
                // The delegate runs on the simulator before the view is built, so the view starts
                // up with no active unit.
                using (JogHost host = new JogHost(sim => sim.SetActiveUnit(null)))
                {
                    bool closed = false;
                    // The handler tears the view down in the order Deactivate, Uninstall, Dispose,
                    // and records the close for the asserts below.
                    host.Window.FormClosed += delegate
                    {
                        closed = true;
                        host.View.Deactivate();
                        host.View.Uninstall();
                        host.View.Dispose();
                    };
                    Assert.All(host.View.Menu.MenuItems, item => Assert.False(item.Enabled));
                    GTPUMessageBox.Box box = Assert.Single(JogHost.Boxes);
                    Assert.Equal(Texts.GetString("COMMON_TXT_NOMECHUNIT"), box.Text);

                    box.Answer(DialogResult.OK);
                    // Closing the window is queued, so messages must be pumped before closed and
                    // IsDisposed can be true.
                    JogHost.Pump();
                    Assert.True(closed);
                    Assert.True(host.View.IsDisposed);
                }
                // Checked after the using block so that disposing the host is covered as well.
                Assert.Equal(string.Empty, errors.ToString());
            }
            finally
            {
                Console.SetError(stderr);
            }
        }

        [Fact]
        public void AnUncalibratedUnitWarnsOnceAndOkLeavesReorientForAxis123()
        {
            // The warning count is static, so it is reset or an earlier test in the same process
            // would suppress the box.
            ResetUncalibratedWarning();
            Action<SimController> uncalibrated = sim => Uncalibrated(sim, false, MotionModeType.Reorient);
            // First host: one box appears, and OK moves the unit from Reorient to Axis123, which
            // row 2 then shows as its mode text followed by "...".
            using (JogHost host = new JogHost(uncalibrated))
            {
                GTPUMessageBox.Box box = Assert.Single(JogHost.Boxes);
                Assert.Equal(Texts.GetString("VIEWJOG_TXT_NOTREVCOUNTUPDATED1"), box.Text);
                box.Answer(DialogResult.OK);
                Assert.Equal(MotionModeType.Axis123, host.Sim.ActiveUnit.MotionMode);
                Assert.Equal(Texts.GetString("QUICKSE_TXT_SELMA1") + "...", host.Row(2));
            }
            // The count is not reset between the two hosts, so the second one with the same setup
            // shows no box.
            using (JogHost host = new JogHost(uncalibrated))
            {
                Assert.Empty(JogHost.Boxes);
            }
        }

        /// <summary>
        /// With soft safety the box uses the YUMI text and Linear falls back to Axis123; without it
        /// Axis456 is kept.
        /// </summary>
        [Theory]
        [InlineData(true, MotionModeType.Linear, "VIEWJOG_TXT_NOTREVCOUNTUPDATEDYUMI", MotionModeType.Axis123)]
        [InlineData(false, MotionModeType.Axis456, "VIEWJOG_TXT_NOTREVCOUNTUPDATED1", MotionModeType.Axis456)]
        public void TheUncalibratedWarningFitsTheSafetyAndOkLeavesOnlyCartesianModes(bool softSafety, MotionModeType mode, string textKey, MotionModeType modeAfterOk)
        {
            ResetUncalibratedWarning();
            using (JogHost host = new JogHost(sim => Uncalibrated(sim, softSafety, mode)))
            {
                GTPUMessageBox.Box box = Assert.Single(JogHost.Boxes);
                Assert.Equal(Texts.GetString(textKey), box.Text);
                box.Answer(DialogResult.OK);
                Assert.Equal(modeAfterOk, host.Sim.ActiveUnit.MotionMode);
            }
        }

        [Fact]
        public void AutoClosesTheDialogsAndWarnsOnRowsUntilManualReducedSpeed()
        {
            using (JogHost host = new JogHost(sim => sim.SoftSafety = true))
            {
                // In manual mode with soft safety the tool row opens a dialog.
                Assert.NotNull(host.TapRow<GTPUMasterDialog>(ToolRow));

                host.Sim.SetOperatingMode(Controller.OperatingModeType.Auto);
                // The dialog closes only after the pump, which is why the pump precedes the empty
                // check.
                JogHost.Pump();
                Assert.Empty(host.View.Controls.OfType<GTPUMasterDialog>());
                Assert.All(host.View.Menu.MenuItems, item => Assert.False(item.Enabled));
                // Position polling keeps running in Auto.
                Assert.True(PositionPolling(host));
                Assert.Null(host.TapRow<GTPUMasterDialog>(ToolRow));
                Assert.Single(JogHost.Boxes).Answer(DialogResult.OK);
                // Row 0 still opens a dialog in Auto; it is cancelled to leave the view clean.
                host.TapRow<GTPUMasterDialog>(0).CancelItem.PerformClick();

                // No pump is needed here: the commands are enabled as soon as the mode changes
                // back.
                host.Sim.SetOperatingMode(Controller.OperatingModeType.ManualReducedSpeed);
                Assert.All(host.View.Menu.MenuItems, item => Assert.True(item.Enabled));
                Assert.NotNull(host.TapRow<GTPUMasterDialog>(ToolRow));
                Assert.Empty(JogHost.Boxes);

                // Back in manual, Align and Go To stay disabled for a unit that is no robot.
                host.Sim.SetActiveUnit("STN1");
                // The round trip through Auto makes the view re-evaluate the commands while STN1
                // is the active unit.
                host.Sim.SetOperatingMode(Controller.OperatingModeType.Auto);
                host.Sim.SetOperatingMode(Controller.OperatingModeType.ManualReducedSpeed);
                Assert.Equal(new[] { false, false, true }, host.View.Menu.MenuItems.Cast<Windows.Forms.MenuItem>().Select(item => item.Enabled));
            }
        }

        /// <summary>
        /// Each data row gives the menu item to click; polling is expected to stop only for
        /// SystemFailure.
        /// </summary>
        [Theory]
        [InlineData(Controller.OperatingModeType.Auto, Controller.StateType.MotorsOn, 1, "COMMON_TXT_INAUTO")]
        [InlineData(Controller.OperatingModeType.ManualFullSpeed, Controller.StateType.MotorsOn, 2, "COMMON_TXT_INMANAULFULLSPEED")]
        [InlineData(Controller.OperatingModeType.ManualReducedSpeed, Controller.StateType.SystemFailure, 0, "COMMON_TXT_INSYSTEMFAILURE")]
        public void EachBlockingStateClosesItsCommandDialogAndWarnsOnARowTap(Controller.OperatingModeType mode, Controller.StateType state, int command, string textKey)
        {
            using (JogHost host = new JogHost())
            {
                // Clicking the command opens its dialog, which must exist before the state change
                // closes it.
                host.View.Menu.MenuItems[command].PerformClick();
                Assert.Single(host.View.Controls.OfType<GTPUMasterDialog>());

                host.Sim.SetOperatingMode(mode);
                host.Sim.SetState(state);
                JogHost.Pump();
                Assert.Empty(host.View.Controls.OfType<GTPUMasterDialog>());
                Assert.All(host.View.Menu.MenuItems, item => Assert.False(item.Enabled));
                Assert.Equal(state != Controller.StateType.SystemFailure, PositionPolling(host));
                Assert.Null(host.TapRow<GTPUMasterDialog>(ToolRow));
                Assert.Equal(Texts.GetString(textKey), Assert.Single(JogHost.Boxes).Text);
            }
        }

        [Fact]
        public void ADeviationErrorInReorientSwitchesToAxis123UnderMastership()
        {
            using (JogHost host = new JogHost(sim => sim.FindUnit("ROB_1").MotionMode = MotionModeType.Reorient))
            {
                MastershipResource[] heldWhileSwitching = null;
                // The handler snapshots held mastership during the mode change, showing that
                // JogMenu mastership is held while switching and is released afterwards.
                host.Sim.ActiveMechUnitDataChanged += delegate { heldWhileSwitching = host.Sim.GetHeldMastership(); };
                host.Sim.RaiseJogError(JogErrorState.DeviationError);
                JogHost.Pump();
                Assert.Equal(MotionModeType.Axis123, host.Sim.ActiveUnit.MotionMode);
                Assert.Equal(new[] { MastershipResource.JogMenu }, heldWhileSwitching);
                Assert.Empty(host.Sim.GetHeldMastership());
                Assert.Equal(Texts.GetString("QUICKSE_TXT_SELMA1") + "...", host.Row(2));
            }
        }

        /// <summary>
        /// Rows: Axis456 with a deviation error, Linear with a joint range error, and Linear with a
        /// deviation error while mastership is refused; each keeps the mode and leaves no
        /// mastership held.
        /// </summary>
        [Theory]
        [InlineData(MotionModeType.Axis456, JogErrorState.DeviationError, false)]
        [InlineData(MotionModeType.Linear, JogErrorState.JointOutOfRange, false)]
        [InlineData(MotionModeType.Linear, JogErrorState.DeviationError, true)]
        public void OtherModesErrorsOrARefusedMastershipKeepTheMode(MotionModeType mode, JogErrorState error, bool mastershipRefused)
        {
            using (JogHost host = new JogHost(sim => sim.FindUnit("ROB_1").MotionMode = mode))
            {
                host.Sim.MastershipRefused = mastershipRefused;
                host.Sim.RaiseJogError(error);
                Assert.Equal(mode, host.Sim.ActiveUnit.MotionMode);
                Assert.Empty(host.Sim.GetHeldMastership());
            }
        }

        [Fact]
        public void AnotherActiveUnitClosesAlignAndGoToAndRefreshesTheCommands()
        {
            // STN1 is made lead-through capable; with STN1 active the menu then has four items,
            // against three for ROB_1.
            using (JogHost host = new JogHost(sim =>
            {
                sim.SoftSafety = true;
                sim.FindUnit("STN1").LeadThroughCapable = true;
            }))
            {
                // The same collection reference is read after each unit change, so its count and
                // Enabled flags reflect the view's updates in place.
                MenuItemCollection items = host.View.Menu.MenuItems;
                items[0].PerformClick();
                host.Sim.SetActiveUnit("STN1");
                JogHost.Pump();
                Assert.Empty(host.View.Controls.OfType<GTPUMasterDialog>());
                Assert.False(items[0].Enabled);
                Assert.False(items[1].Enabled);
                Assert.Equal(4, items.Count);

                host.Sim.SetActiveUnit("ROB_1");
                Assert.True(items[0].Enabled);
                Assert.True(items[1].Enabled);
                Assert.Equal(3, items.Count);
                // The second command's dialog also closes when the active unit changes.
                items[1].PerformClick();
                host.Sim.SetActiveUnit("STN1");
                JogHost.Pump();
                Assert.Empty(host.View.Controls.OfType<GTPUMasterDialog>());
            }
        }

        /// <summary>The view warns of an uncalibrated unit once per process (static count): let it warn again.</summary>
        private static void ResetUncalibratedWarning()
        {
            // GetField returns null if the field is renamed, and SetValue would then throw a
            // NullReferenceException; null as the target is used because the field is static.
            typeof(TpsViewJogging).GetField("uncalibratedWarningCount", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        }

        /// <summary>
        /// Marks ROB_1 as uncalibrated with the given safety flag and motion mode before the view
        /// starts.
        /// </summary>
        private static void Uncalibrated(SimController sim, bool softSafety, MotionModeType mode)
        {
            sim.SoftSafety = softSafety;
            SimUnit unit = sim.FindUnit("ROB_1");
            unit.Calibration = MechUnitStatus.Uncalibrated;
            unit.MotionMode = mode;
        }

        /// <summary>True while the position panel polls the controller.</summary>
        private static bool PositionPolling(JogHost host)
        {
            // Finds the position panel by its control name within the view.
            Control position = JogHost.Find<Control>(host.View, "JogPos");
            Func<string, object> field = name => position.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(position);
            // Polling counts as active only when the flag is set and the timer exists.
            return (bool)field("_bPollPosActivated") && field("_timer") != null;
        }
    }
}
