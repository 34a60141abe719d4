using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Dcl.Simulation;
using Xunit;
using ComboBox = DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox;

namespace DRAVEVIO.Robotics.Tps.Controls.Tests
{
    /// <summary>The position panel, the position format dialog and the joystick directions.</summary>
    public class PositionTests
    {
        [Fact]
        public void ThePositionPanelShowsThePoseFollowsItAndShowsJointsOfAnotherUnit()
        {
            using (JogHost host = new JogHost())
            {
                Control panel = Panel(host);
                WaitFor(() => Row(panel, 0) == "X: 515.00 mm");
                // The start pose shows positions with 2 decimals and the quaternion with 5, as
                // 0.86603 for q3.
                Assert.Equal(new[] { "X: 515.00 mm", "Y: 0.00 mm", "Z: 712.00 mm", "q1: 0.50000", "q2: 0.00000", "q3: 0.86603", "q4: 0.00000" }, Rows(panel));

                host.Sim.SetPose("ROB_1", Pose(600, -50, 400, 0, 0, 1, 0));
                WaitFor(() => Row(panel, 0) == "X: 600.00 mm");
                Assert.Equal("q3: 1.00000", Row(panel, 5));

                host.Sim.SetJoints("STN1", 12.5f);
                host.Sim.SetActiveUnit("STN1");
                WaitFor(() => Row(panel, 0) == "1: 12.50 deg");
                // A unit shown by joints fills only its own axis rows; the rest are empty strings.
                Assert.All(Rows(panel).Skip(1), row => Assert.Equal(string.Empty, row));

                // A seven-axis unit shown before the six-axis one in Axis 1 - 3 leaves no seventh row.
                lock (host.Sim.SyncRoot)
                {
                    host.Sim.Units.Add(new SimUnit { Name = "ROB_2", Type = MechanicalUnitType.Robot, NoOfAxes = 7, Task = "T_ROB1",
                        AxisStatus = Enumerable.Repeat(MechUnitStatus.Calibrated, 7).ToArray(), MotionMode = MotionModeType.Axis123 });
                    host.Sim.FindUnit("ROB_1").MotionMode = MotionModeType.Axis123;
                }
                host.Sim.SetActiveUnit("ROB_2");
                WaitFor(() => Row(panel, 6) == "7: 0.00 deg");
                host.Sim.SetActiveUnit("ROB_1");
                WaitFor(() => Row(panel, 4) == "5: 30.00 deg");
                // Row 6 must be cleared, not left at ROB_2's seventh axis.
                Assert.Equal(string.Empty, Row(panel, 6));
            }
        }

        /// <summary>The panel's Euler angles against the quaternion built here from EZ, EY, EX (Z, then Y, then X).</summary>
        [Theory]
        [InlineData(30, -20, 45, false)]
        [InlineData(0, 90, 25, false)]
        [InlineData(0, -90, -40, true)]
        public void EulerAnglesAreThoseOfThePose(double ez, double ey, double ex, bool radians)
        {
            using (JogHost host = new JogHost())
            {
                Control panel = Panel(host);
                TpsJoggingPositionFormat format = (TpsJoggingPositionFormat)Field(panel, "_positionFormat");
                format.OrientationProp = TpsJoggingPositionFormat.Orientation.Euler;
                format.AngleUnitProp = radians ? TpsJoggingPositionFormat.AngleUnit.Radians : TpsJoggingPositionFormat.AngleUnit.Degrees;
                // Dividing by 360 gives half the angle in radians, as the quaternion needs; EZ 30
                // gives z = 0.2618.
                double z = ez * Math.PI / 360, y = ey * Math.PI / 360, x = ex * Math.PI / 360;
                host.Sim.SetPose("ROB_1", Pose(100, 200, 300,
                    Math.Cos(z) * Math.Cos(y) * Math.Cos(x) + Math.Sin(z) * Math.Sin(y) * Math.Sin(x),
                    Math.Cos(z) * Math.Cos(y) * Math.Sin(x) - Math.Sin(z) * Math.Sin(y) * Math.Cos(x),
                    Math.Cos(z) * Math.Sin(y) * Math.Cos(x) + Math.Sin(z) * Math.Cos(y) * Math.Sin(x),
                    Math.Sin(z) * Math.Cos(y) * Math.Cos(x) - Math.Cos(z) * Math.Sin(y) * Math.Sin(x)));
                WaitFor(() => Row(panel, 0) == "X: 100.00 mm");

                // Radians show 5 decimals and degrees 2, both in invariant culture; -90 degrees
                // reads "-1.57080 rad".
                Func<double, string> angle = a => radians
                    ? (a * Math.PI / 180).ToString("0.00000", System.Globalization.CultureInfo.InvariantCulture) + " rad"
                    : a.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " deg";
                Assert.Equal(new[] { "EZ: " + angle(ez), "EY: " + angle(ey), "EX: " + angle(ex) }, Rows(panel).Skip(3).Take(3));
            }
        }

        [Fact]
        public void ThePositionFormatDialogAppliesOnOkAndCancelRestores()
        {
            using (JogHost host = new JogHost())
            {
                Control panel = Panel(host);
                WaitFor(() => Row(panel, 3) == "q1: 0.50000");

                // The orientation box, and the angle-unit box (its control name says "PosShowIn").
                TpsJoggingPositionFormatDlg dialog = OpenFormatDialog(host, panel);
                JogHost.Find<ComboBox>(dialog, "JogPosFormatOriForCbox").SelectedIndex = 1;
                JogHost.Find<ComboBox>(dialog, "JogPosFormatPosShowInCbox").SelectedIndex = 1;
                dialog.CancelItem.PerformClick();
                // 700 ms covers two 300 ms polls, so a change that Cancel failed to undo would
                // have shown.
                PumpFor(700);
                Assert.Equal("q1: 0.50000", Row(panel, 3));

                dialog = OpenFormatDialog(host, panel);
                JogHost.Find<ComboBox>(dialog, "JogPosFormatOriForCbox").SelectedIndex = 1;
                JogHost.Find<ComboBox>(dialog, "JogPosFormatPosShowInCbox").SelectedIndex = 1;
                dialog.ActionItem.PerformClick();
                JogHost.Pump();
                // Index 1 in both boxes is Euler in radians. The start quaternion 0.5, 0, 0.86603,
                // 0 is 120 degrees about Y. Since EY stays within ±90 degrees, it reads EZ π, EY
                // π/3 (1.04720) and EX π.
                Assert.Equal(new[] { "EZ: 3.14159 rad", "EY: 1.04720 rad", "EX: 3.14159 rad" }, Rows(panel).Skip(3).Take(3));
            }
        }

        [Fact]
        public void TheDirectionPanelFollowsTheMotionModeAndTheLocks()
        {
            using (JogHost host = new JogHost())
            {
                Control directions = JogHost.Find<Control>(host.View, "JogDrc");
                Assert.Equal("X:Down Y:Right Z:ClockWise", Directions(directions));

                using (Dcl.Jogging jogging = Dcl.Jogging.CreateDclJogging())
                {
                    jogging.ActiveMotionMode = MotionModeType.Axis123;
                }
                // Lock(true, false, true) locks horizontal and rotation; vertical keeps its arrow.
                Dcl.JoyStick.Lock(true, false, true);
                JogHost.Pump();
                Assert.Equal("2:Down 1:HorizontalLocked 3:RotationLocked", Directions(directions));
            }
        }

        /// <summary>
        /// After a change while open, the panel draws what a panel opened in the new state draws: leaving the
        /// arm-angle display restores the label column, and a new active unit's status picks the message.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AfterAChangeThePanelDrawsAsOneOpenedThere(bool unitChange)
        {
            // The state both hosts end in. The first host opens elsewhere and changes into it; the
            // second opens in it directly.
            Action<SimController> target = sim =>
            {
                if (unitChange)
                {
                    sim.FindUnit("ROB_1").Calibration = MechUnitStatus.UpdateRevolutionCounterMissing;
                }
            };
            int[] changed;
            using (JogHost host = new JogHost(sim =>
            {
                target(sim);
                if (unitChange)
                {
                    sim.SetActiveUnit("STN1");
                }
                else
                {
                    // Tool mode opens the panel in its arm-angle display; going back to Linear
                    // must bring back the label column.
                    sim.FindUnit("ROB_1").MotionModes.Add(MotionModeType.Tool);
                    sim.FindUnit("ROB_1").MotionMode = MotionModeType.Tool;
                }
            }))
            {
                Control panel = Panel(host);
                WaitFor(() => Row(panel, 0) == (unitChange ? "1: 0.00 deg" : "Arm angle 0.00 deg"));
                if (unitChange)
                {
                    host.Sim.SetActiveUnit("ROB_1");
                }
                else
                {
                    using (Dcl.Jogging jogging = Dcl.Jogging.CreateDclJogging())
                    {
                        jogging.ActiveMotionMode = MotionModeType.Linear;
                    }
                }
                // For the unit change, the message drawn depends on MechUnitCalibrated, so the
                // test waits on that rather than on a row.
                WaitFor(() => unitChange ? !(bool)Property(panel, "MechUnitCalibrated") : Row(panel, 0) == "X: 515.00 mm");
                changed = Image(panel);
            }
            using (JogHost host = new JogHost(target))
            {
                // 400 ms covers one 300 ms poll before the panel is drawn.
                PumpFor(400);
                Assert.True(Image(Panel(host)).SequenceEqual(changed), "The changed panel draws otherwise than one opened there.");
            }
        }

        private static Control Panel(JogHost host)
        {
            return JogHost.Find<Control>(host.View, "JogPos");
        }

        private static string[] Rows(Control panel)
        {
            // Each row joins its three cells and trims, so a row with empty cells gives "".
            string[,] cells = (string[,])Field(panel, "_textMatrix");
            return Enumerable.Range(0, cells.GetLength(0))
                .Select(i => string.Join(" ", cells[i, 0], cells[i, 1], cells[i, 2]).Trim()).ToArray();
        }

        private static string Row(Control panel, int index)
        {
            return Rows(panel)[index];
        }

        /// <summary>Label and arrow (or lock) of each direction in the order drawn: vertical, horizontal, rotation.</summary>
        private static string Directions(Control panel)
        {
            string[] letters = (string[])Field(panel, "_directionLetters");
            // Drawn order is vertical, horizontal, rotation, which is why letters[1] pairs with
            // _yDirection first.
            return letters[1] + ":" + Field(panel, "_yDirection") + " " + letters[0] + ":" + Field(panel, "_xDirection")
                + " " + letters[2] + ":" + Field(panel, "_zDirection");
        }

        private static TpsJoggingPositionFormatDlg OpenFormatDialog(JogHost host, Control panel)
        {
            Control button = JogHost.Find<Control>(panel, "JogPosPosForBtn");
            // Control.OnClick is protected, so the click is raised through reflection.
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, new object[] { EventArgs.Empty });
            JogHost.Pump();
            return host.View.Controls.OfType<TpsJoggingPositionFormatDlg>().Single();
        }

        private static RobTarget Pose(float x, float y, float z, double q1, double q2, double q3, double q4)
        {
            RobTarget pose = new RobTarget();
            pose.Trans.X = x;
            pose.Trans.Y = y;
            pose.Trans.Z = z;
            pose.Rot.Q1 = (float)q1;
            pose.Rot.Q2 = (float)q2;
            pose.Rot.Q3 = (float)q3;
            pose.Rot.Q4 = (float)q4;
            return pose;
        }

        /// <summary>The panel's own drawing (its OnPaint) as pixels.</summary>
        private static int[] Image(Control panel)
        {
            using (Bitmap bitmap = new Bitmap(panel.Width, panel.Height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    // Calling OnPaint directly captures only the panel's own drawing, without
                    // parent background or children.
                    typeof(Control).GetMethod("OnPaint", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(panel, new object[] { new PaintEventArgs(g, panel.ClientRectangle) });
                }
                // Locking as 32bpp ARGB gives exactly one int per pixel for the copy below.
                BitmapData data = bitmap.LockBits(new Rectangle(Point.Empty, bitmap.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                int[] pixels = new int[bitmap.Width * bitmap.Height];
                System.Runtime.InteropServices.Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
                bitmap.UnlockBits(data);
                return pixels;
            }
        }

        private static object Field(object target, string name)
        {
            // GetField with NonPublic does not return private fields declared on a base type, so
            // each base type is searched in turn.
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null)
                {
                    return field.GetValue(target);
                }
            }
            throw new MissingFieldException(name);
        }

        private static object Property(object target, string name)
        {
            // Only public properties are found; a missing name gives null and throws here.
            return target.GetType().GetProperty(name).GetValue(target);
        }

        /// <summary>Pumps messages until the condition holds (the panel polls every 300 ms); fails after 2 s.</summary>
        private static void WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                // The panel polls every 300 ms, so 2 s allows several polls before failing.
                Assert.True(watch.ElapsedMilliseconds < 2000, "The panel did not show it within 2 s.");
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        private static void PumpFor(int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }
    }
}
