// Stand-in for the SDK's I/O system (DRAVEVIO.Robotics.Dcl.IOSystem): switches the simulated controller's motors on.
using DRAVEVIO.Robotics.Dcl.Simulation;

namespace DRAVEVIO.Robotics.Dcl.IOSystem
{
    public class IOSystem
    {
        /// <summary>Switches the motors on (state MotorsOff becomes MotorsOn); <paramref name="auto"/> is true in Auto.</summary>
        public void YuMiMotorOn(bool auto)
        {
            SimController sim = SimController.Current;
            if (sim.State == Controller.StateType.MotorsOff)
            {
                sim.SetState(Controller.StateType.MotorsOn);
            }
        }
    }
}
