// Stand-in for the SDK's controller handle (DRAVEVIO.Robotics.Dcl.Controller): state, operating mode, mastership and user rights of the simulated controller.
using System;
using DRAVEVIO.Robotics.Dcl.Simulation;

namespace DRAVEVIO.Robotics.Dcl
{
    /// <summary>
    /// The resources mastership is requested for.
    /// </summary>
    public enum MastershipResource
    {
        Jogging,
        JogMenu,
        RobotStudioJogging,
        Motion,
        Configuration
    }

    /// <summary>
    /// A handle on the controller. It follows <see cref="SimController.Current"/> from construction until Dispose.
    /// </summary>
    public class Controller : IDisposable
    {
        public enum OperatingModeType
        {
            Auto,
            ManualReducedSpeed,
            ManualFullSpeed
        }

        public enum StateType
        {
            Initialize,
            MotorsOff,
            MotorsOn,
            SystemFailure
        }

        public class StateTypeArgs : EventArgs
        {
            public StateTypeArgs(StateType state)
            {
                State = state;
            }

            public StateType State { get; private set; }
        }

        public class OperatingModeTypeArgs : EventArgs
        {
            public OperatingModeTypeArgs(OperatingModeType mode)
            {
                OperatingMode = mode;
            }

            public OperatingModeType OperatingMode { get; private set; }
        }

        /// <summary>
        /// A granted user right.
        /// </summary>
        public class Grant
        {
            public Grant(string right)
            {
                Right = right;
            }

            public string Right { get; private set; }
        }

        private readonly SimController _sim;
        private bool _disposed;

        public event EventHandler<StateTypeArgs> StateChange;
        public event EventHandler<OperatingModeTypeArgs> OperatingModeChange;

        public Controller()
        {
            _sim = SimController.Current;
            _sim.StateChange += Sim_StateChange;
            _sim.OperatingModeChange += Sim_OperatingModeChange;
        }

        /// <summary>True when the controller has soft safety (lead-through).</summary>
        public static bool IsSoftSafety
        {
            get { return SimController.Current.SoftSafety; }
        }

        public OperatingModeType OperatingMode
        {
            get { return _sim.OperatingMode; }
        }

        public StateType State
        {
            get { return _sim.State; }
        }

        /// <summary>Takes mastership; throws GeneralException 0xC004841A when the controller refuses it.</summary>
        public void RequestMaster(MastershipResource resource)
        {
            _sim.RequestMaster(resource);
        }

        public void ReleaseMaster(MastershipResource resource)
        {
            _sim.ReleaseMaster(resource);
        }

        /// <summary>The grant for <paramref name="right"/>, or null when the user does not hold it.</summary>
        public Grant CheckUASRights(string right)
        {
            lock (_sim.SyncRoot)
            {
                return _sim.Rights.Contains(right) ? new Grant(right) : null;
            }
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                _sim.StateChange -= Sim_StateChange;
                _sim.OperatingModeChange -= Sim_OperatingModeChange;
            }
        }

        private void Sim_StateChange(object sender, StateTypeArgs e)
        {
            EventHandler<StateTypeArgs> handler = StateChange;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void Sim_OperatingModeChange(object sender, OperatingModeTypeArgs e)
        {
            EventHandler<OperatingModeTypeArgs> handler = OperatingModeChange;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
