using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl.Motion;
using Xunit;

namespace DRAVEVIO.Robotics.Tps.Controls.Tests
{
    public class OpenViewTests
    {
        [Fact]
        public void TheOpenedViewListsTheActiveUnitsJoggingProperties()
        {
            using (JogHost host = new JogHost(sim =>
            {
                var unit = sim.FindUnit("ROB_1");
                unit.MotionMode = MotionModeType.Reorient;
                unit.Coord = CoordinateSystemType.World;
                unit.Tool = "tool1";
                unit.WorkObject = "wobj1";
                unit.PayLoad = "load1";
                unit.JoystickLock = new[] { true, false, true };
                unit.Increment = IncrementalModeType.Medium;
                unit.AbsoluteAccuracy = AbsAccActive.ON;
            }))
            {
                // A row ending in "..." opens a dialog; the absolute-accuracy row has none.
                Assert.Equal("ROB_1...", host.Row(0));
                Assert.Equal("ON", host.Row(1));
                Assert.Equal("Reorient...", host.Row(2));
                Assert.Equal("World...", host.Row(3));
                Assert.Equal("tool1...", host.Row(4));
                Assert.Equal("wobj1...", host.Row(5));
                Assert.Equal("load1...", host.Row(6));
                // Locks true, false, true show as the locked directions X and Z.
                Assert.Equal("X, Z...", host.Row(7));
                Assert.Equal("Medium...", host.Row(8));
            }
        }
    }
}
