/*
 * Tests the jogging view's command-bar commands (Align, Go To, Activate and lead-through) against
 * the simulated controller that JogHost hosts. Each test builds a JogHost, in some cases with a
 * callback that sets up the simulator first. It clicks a command by its exact text through Click,
 * which pumps messages and returns the newest GTPUMasterDialog in the view. It then drives that
 * dialog's controls, found by type and sometimes by name, and checks the simulator. Press and
 * Release stand for holding a hold-to-run button. After the release, each such test checks that
 * the motion mode and frame are restored and no mastership is still held.
 */
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Dcl.Simulation;
using DRAVEVIO.Robotics.Tps.Settings;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;
using Button = DRAVEVIO.Robotics.Tps.Windows.Forms.Button;
using ComboBox = DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox;
using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;

namespace DRAVEVIO.Robotics.Tps.Controls.Tests
{
    /// <summary>The view's commands: Align, Go To, Activate units and lead-through.</summary>
    public class CommandsTests
    {
        /// <summary>
        /// Click matches these texts exactly, while the theory on offering lead-through looks for
        /// the lowercase substring "lead-through", so both texts must contain it.
        /// </summary>
        private const string ActivateLeadThrough = "Activate lead-through";
        private const string DeactivateLeadThrough = "Deactivate lead-through";

        [Fact]
        public void AlignHoldingStartAlignsInTheChosenFrameAndReleasingRestoresModeAndFrame()
        {
            using (JogHost host = new JogHost())
            {
                // Texts walks the dialog's whole control tree, so "tool0" may appear in any nested
                // control.
                GTPUMasterDialog dlg = Click(host, "Align...");
                Assert.Contains("tool0", Texts(dlg));
                ComboBox frames = JogHost.Find<ComboBox>(dlg, "JogAlignCbox");
                // Index 2 picks "Work object", which the press below is expected to turn into
                // CoordinateSystemType.WorkObject for both the align and the unit.
                Assert.Equal(new[] { "World", "Base", "Work object" }, frames.Items.Cast<string>());
                frames.SelectedIndex = 2;
                Button start = JogHost.Find<Button>(dlg, "JogAlingBtn");
                SimUnit rob = host.Sim.FindUnit("ROB_1");

                // While the button is held, the unit is in ReorientJoint mode and the WorkObject
                // frame. On release it goes back to Linear and Base, the state it had before the
                // press.
                start.Press();
                Assert.True(host.Sim.AlignRunning);
                Assert.Equal(CoordinateSystemType.WorkObject, host.Sim.AlignFrame);
                Assert.Equal(MotionModeType.ReorientJoint, rob.MotionMode);
                Assert.Equal(CoordinateSystemType.WorkObject, rob.Coord);
                start.Release();
                Assert.False(host.Sim.AlignRunning);
                Assert.Equal(MotionModeType.Linear, rob.MotionMode);
                Assert.Equal(CoordinateSystemType.Base, rob.Coord);
                Assert.Empty(host.Sim.GetHeldMastership());

                // After the dialog is closed, the position panel must still follow the controller:
                // X moved to 700 must read "700.00", with two decimals.
                dlg.CancelItem.PerformClick();
                RobTarget pose = rob.Pose;
                pose.Trans.X = 700;
                host.Sim.SetPose("ROB_1", pose);
                Assert.Equal("700.00", PanelValues(host, "700.00")[0]);
            }
        }

        [Fact]
        public void AlignStartDoesNothingWhenMastershipIsRefused()
        {
            using (JogHost host = new JogHost())
            {
                GTPUMasterDialog dlg = Click(host, "Align...");
                // Mastership is refused only after the dialog is open, so the refusal comes at the
                // press: no align starts and the unit stays Linear.
                host.Sim.MastershipRefused = true;
                JogHost.Find<Button>(dlg, "JogAlingBtn").Press();
                Assert.False(host.Sim.AlignRunning);
                Assert.Equal(MotionModeType.Linear, host.Sim.FindUnit("ROB_1").MotionMode);
            }
        }

        [Fact]
        public void AlignAnswersAnUncalibratedRobotWithItsMessage()
        {
            // With ROB_1 uncalibrated, Align shows the message instead of a dialog, so no align
            // combo exists anywhere in the view.
            using (JogHost host = new JogHost(sim => sim.FindUnit("ROB_1").Calibration = MechUnitStatus.Uncalibrated))
            {
                Click(host, "Align...");
                Assert.Equal("The mechanical unit is not calibrated. Calibrate it before using this function.", JogHost.Boxes.Last().Text);
                Assert.Null(JogHost.Find<ComboBox>(host.View, "JogAlignCbox"));
            }
        }

        [Fact]
        public void GoToFiltersTheTargetsAndHoldingGoToMovesTheRobotToTheTappedOne()
        {
            using (JogHost host = new JogHost())
            {
                GTPUMasterDialog dlg = Click(host, "Go To...");
                ListView list = JogHost.Find<ListView>(dlg);
                // The unfiltered list has all four targets. The InstalledModule scope with the
                // string "p" must leave p10, p20 and p30.
                Assert.Equal(new[] { "p10", "p20", "p30", "pService" }, list.Items.Select(i => i.Text));
                TpsCtrlFilterPanel filter = JogHost.Find<TpsCtrlFilterPanel>(dlg);
                filter.ActiveScopeFilter = ScopeFilter.InstalledModule;
                filter.FilterString = "p";
                filter.PerformFilterClick();
                Assert.Equal(new[] { "p10", "p20", "p30" }, list.Items.Select(i => i.Text));
                // The filter choice is read back from the system settings under the key
                // "GoToPosition ROB_1", with FilterScope and FilterString stored separately.
                TpsFPSystemSettings settings = new TpsFPSystemSettings(string.Empty);
                Assert.Equal("InstalledModule", settings.GetProperty("GoToPosition ROB_1", "FilterScope"));
                Assert.Equal("p", settings.GetProperty("GoToPosition ROB_1", "FilterString"));

                Button goTo = JogHost.Find<Button>(dlg);
                // Go To stays disabled until a row is tapped. Tapping index 1 picks p20, and
                // holding Go To moves the robot to Y 200.
                Assert.False(goTo.Enabled);
                list.Tap(1);
                goTo.Press();
                SimUnit rob = host.Sim.FindUnit("ROB_1");
                Assert.True(host.Sim.GoToRunning);
                Assert.Equal(MotionModeType.GoToPosition, rob.MotionMode);
                Assert.Equal(200f, rob.Pose.Trans.Y);
                goTo.Release();
                Assert.False(host.Sim.GoToRunning);
                Assert.Equal(MotionModeType.Linear, rob.MotionMode);
                Assert.Empty(host.Sim.GetHeldMastership());

                dlg.CancelItem.PerformClick();
                // Once the dialog is closed, the panel is expected to show the reached pose: X
                // 600.00, Y 200.00, Z 500.00.
                string[] values = PanelValues(host, "600.00");
                Assert.Equal(new[] { "600.00", "200.00", "500.00" }, values.Take(3));
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void GoToIsDisabledAgainWhenTheListIsRebuiltByTheFilterOrAReactivation(bool byFilter)
        {
            using (JogHost host = new JogHost())
            {
                GTPUMasterDialog dlg = Click(host, "Go To...");
                ListView list = JogHost.Find<ListView>(dlg);
                list.Tap(1);
                Button goTo = JogHost.Find<Button>(dlg);
                Assert.True(goTo.Enabled);
                if (byFilter)
                {
                    TpsCtrlFilterPanel filter = JogHost.Find<TpsCtrlFilterPanel>(dlg);
                    filter.FilterString = "p3";
                    filter.PerformFilterClick();
                }
                else
                {
                    host.View.Deactivate();
                    host.View.Activate();
                }
                Assert.Equal(-1, list.SelectedIndex);
                Assert.False(goTo.Enabled);
            }
        }

        [Fact]
        public void ActivateTogglesTheSelectedUnitAndTheListFollowsTheController()
        {
            using (JogHost host = new JogHost())
            {
                GTPUMasterDialog dlg = Click(host, "Activate...");
                ListView list = JogHost.Find<ListView>(dlg, "JogActUnitLV");
                // Each row reads name, state and note. STN1's note is empty, which leaves the
                // trailing space. No command is offered until a row is selected.
                Assert.Equal("ROB_1 Activated Deactivation forbidden", Row(list, 0));
                Assert.Equal("STN1 Activated ", Row(list, 1));
                Assert.Equal(0, dlg.Menu.MenuItems.Count);

                list.Tap(1);
                // The same MenuItem is kept and relabelled as the unit's state changes, which is
                // why this one reference is checked again after each change.
                MenuItem command = dlg.Menu.MenuItems.Single();
                Assert.Equal("Deactivate", command.Text);
                command.PerformClick();
                Assert.False(host.Sim.FindUnit("STN1").Activated);
                Assert.Equal("STN1 Deactivated ", Row(list, 1));
                Assert.Equal("Activate", command.Text);

                // A change made on the controller side must update both the row and the command's
                // text.
                host.Sim.SetUnitActivated("STN1", true);
                Assert.Equal("STN1 Activated ", Row(list, 1));
                Assert.Equal("Deactivate", command.Text);

                // The controller raises the change on its own thread: the view and the list take it on theirs.
                System.IO.StringWriter errors = new System.IO.StringWriter();
                System.IO.TextWriter stderr = System.Console.Error;
                // The thread check and stderr are saved and then restored in finally. With the
                // check on, WinForms throws when a control is used from another thread, and any
                // error text written to stderr is caught in errors for the check at the end.
                bool checkThreads = Control.CheckForIllegalCrossThreadCalls;
                Control.CheckForIllegalCrossThreadCalls = true;
                System.Console.SetError(errors);
                try
                {
                    Thread controllerThread = new Thread(() => host.Sim.SetUnitActivated("STN1", false));
                    controllerThread.Start();
                    // The UI thread pumps messages until the controller thread ends. If the view
                    // marshals the change with Invoke, the worker waits on this thread, and
                    // without the pump it would never finish.
                    while (controllerThread.IsAlive)
                    {
                        Application.DoEvents();
                    }
                }
                finally
                {
                    Control.CheckForIllegalCrossThreadCalls = checkThreads;
                    System.Console.SetError(stderr);
                }
                Assert.Equal("STN1 Deactivated ", Row(list, 1));
                Assert.Equal("Activate", command.Text);
                Assert.DoesNotContain("TpsJoggingPosition.Activate", errors.ToString());
            }
        }

        [Fact]
        public void LeadThroughItemOffersTheActionThatChangesTheStateBothWays()
        {
            // LeadThroughCell starts the unit at state 1. Activate takes it to 2 and Deactivate
            // back to 1, after which the menu again offers Activate and no message box appears.
            using (JogHost host = new JogHost(LeadThroughCell))
            {
                SimUnit rob = host.Sim.FindUnit("ROB_1");
                Assert.Equal(1, rob.LeadThroughState);
                Click(host, ActivateLeadThrough);
                Assert.Equal(2, rob.LeadThroughState);
                Click(host, DeactivateLeadThrough);
                Assert.Equal(1, rob.LeadThroughState);
                Assert.Contains(host.View.Menu.MenuItems, i => i.Text == ActivateLeadThrough);
                Assert.Empty(JogHost.Boxes);
            }
        }

        [Fact]
        public void LeadThroughShowsTheControllersErrorText()
        {
            using (JogHost host = new JogHost(LeadThroughCell))
            {
                // Soft safety is turned off only after the view is built, so the item is still
                // offered. The controller's refusal must show as a box with its caption and text,
                // and the state stays 1.
                host.Sim.SoftSafety = false;
                Click(host, ActivateLeadThrough);
                GTPUMessageBox.Box box = JogHost.Boxes.Single();
                Assert.Equal("Lead-through", box.Caption);
                Assert.Equal("Lead-through needs a controller with soft safety.", box.Text);
                Assert.Equal(1, host.Sim.FindUnit("ROB_1").LeadThroughState);
            }
        }

        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void LeadThroughIsOfferedOnlyOnASoftSafetyControllerWithACapableUnit(bool softSafety, bool capable)
        {
            using (JogHost host = new JogHost(sim =>
            {
                sim.SoftSafety = softSafety;
                sim.FindUnit("ROB_1").LeadThroughCapable = capable;
            }))
            {
                Assert.DoesNotContain(host.View.Menu.MenuItems, i => i.Text.Contains("lead-through"));
            }
        }

        private static void LeadThroughCell(SimController sim)
        {
            sim.SoftSafety = true;
            SimUnit rob = sim.FindUnit("ROB_1");
            rob.LeadThroughCapable = true;
            rob.LeadThroughState = 1;
        }

        /// <summary>Clicks the view's command with this text; returns the dialog it opened, if any.</summary>
        private static GTPUMasterDialog Click(JogHost host, string text)
        {
            // First throws when no command has this text. The pump lets the click's queued work
            // run before the dialog is looked up. Commands that open no dialog, such as
            // lead-through or Align on an uncalibrated robot, return null.
            host.View.Menu.MenuItems.First(i => i.Text == text).PerformClick();
            JogHost.Pump();
            return host.View.Controls.OfType<GTPUMasterDialog>().LastOrDefault();
        }

        private static string[] Texts(Control root)
        {
            // This is a depth-first walk: each control's text comes before the texts of its
            // children.
            return root.Controls.Cast<Control>().SelectMany(c => new[] { c.Text }.Concat(Texts(c))).ToArray();
        }

        private static string Row(ListView list, int index)
        {
            // In WinForms the first subitem is the item's own text, so the row begins with the
            // unit's name.
            return string.Join(" ", list.Items[index].SubItems.Cast<System.Windows.Forms.ListViewItem.ListViewSubItem>().Select(s => s.Text));
        }

        /// <summary>The position panel's values once its first value reads <paramref name="x"/> (it polls the controller).</summary>
        private static string[] PanelValues(JogHost host, string x)
        {
            // The panel is found by the name "JogPos" and its non-public Values array is read by
            // reflection. The loop refreshes the panel and pumps messages every 20 ms until the
            // first value matches or 3 seconds pass. On timeout the current values are returned,
            // so a mismatch fails the caller's assertion rather than throwing here.
            Control panel = JogHost.Find<Control>(host.View, "JogPos");
            FieldInfo field = panel.GetType().GetField("Values", BindingFlags.NonPublic | BindingFlags.Instance);
            Stopwatch watch = Stopwatch.StartNew();
            while (((string[])field.GetValue(panel))[0] != x && watch.ElapsedMilliseconds < 3000)
            {
                panel.Refresh();
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return (string[])field.GetValue(panel);
        }
    }
}
