// Stand-in for the SDK's motion types (DRAVEVIO.Robotics.Dcl.Motion): mechanical units of the simulated controller and the motion enums.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Dcl.Simulation;

namespace DRAVEVIO.Robotics.Dcl.Motion
{
    public enum MotionModeType
    {
        Linear,
        Reorient,
        Axis123,
        Axis456,
        Axis4567,
        /// <summary>Arm-angle jogging.</summary>
        Tool,
        AxTrack,
        Trackmotion,
        GoToPosition,
        ReorientJoint,
        BaseCoordinate
    }

    public enum MechUnitStatus
    {
        Calibrated,
        Uncalibrated,
        Undefined,
        Mechanical,
        UpdateRevolutionCounterMissing
    }

    /// <summary>
    /// The unit of a joint value (CARTESIAN, the default, marks unused slots).
    /// </summary>
    public enum JointState
    {
        CARTESIAN,
        DEGREES,
        MILLIMETERS
    }

    /// <summary>
    /// Payload mode: Active uses the active payload, Locally the robot's total payload.
    /// </summary>
    public enum ModalPayloadActive
    {
        Active,
        Locally
    }

    /// <summary>
    /// Absolute accuracy of a unit; ON and OFF have the values of <see cref="AbsAccActivated"/>.
    /// </summary>
    public enum AbsAccActive
    {
        noAbsAcc = 0,
        ON = 1,
        OFF = 2
    }

    public enum AbsAccActivated
    {
        ABSOLUTE_ACCURACY_ACTIVATED = 1,
        ABSOLUTE_ACCURACY_INACTIVE = 2
    }

    public delegate void MechUnitDataEventHandler(MechUnit sender, MechUnitDataEventArgs e);

    public class MechUnitDataEventArgs : EventArgs
    {
        public MechUnitDataEventArgs(MechanicalUnitDataChangeReason reason)
        {
            Reason = reason;
        }

        public MechanicalUnitDataChangeReason Reason { get; private set; }
    }

    /// <summary>
    /// Name, axis count and kind of a mechanical unit.
    /// </summary>
    public class MechUnitInfo
    {
        internal MechUnitInfo(SimUnit unit)
        {
            Name = unit.Name;
            NoOfAxis = unit.NoOfAxes;
            Type = unit.Type;
        }

        public string Name { get; private set; }
        public int NoOfAxis { get; private set; }
        public MechanicalUnitType Type { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// A unit's activation state, as listed by Jogging.GetMechUnitsActivationModeList.
    /// </summary>
    public class ActiveMode
    {
        internal ActiveMode(string name, bool activated)
        {
            MechUnitName = name;
            Activated = activated;
        }

        public string MechUnitName { get; private set; }
        public bool Activated { get; private set; }
    }

    /// <summary>
    /// One axis of a mechanical unit.
    /// </summary>
    public class Axis
    {
        private readonly SimController _sim;
        private readonly string _unit;

        internal Axis(SimController sim, string unit, int index)
        {
            _sim = sim;
            _unit = unit;
            Index = index;
        }

        /// <summary>0-based axis index.</summary>
        public int Index { get; private set; }

        public static MechUnitStatus GetAxisStatus(Axis axis)
        {
            lock (axis._sim.SyncRoot)
            {
                return axis._sim.RequireUnit(axis._unit).AxisStatus[axis.Index];
            }
        }
    }

    /// <summary>
    /// Motion handle; nothing is read from it.
    /// </summary>
    public class Motion : IDisposable
    {
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A handle on one mechanical unit of the simulated controller.
    /// </summary>
    public class MechUnit : IDisposable
    {
        /// <summary>GetJointValues: the values are calibrated.</summary>
        public const int JointValuesCalibrated = 294912;

        /// <summary>GetJointValues: the revolution counters are not updated.</summary>
        public const int JointValuesRevCounterMissing = 299010;

        /// <summary>GetJointValues: the unit is not calibrated.</summary>
        public const int JointValuesUncalibrated = 299011;

        private readonly SimController _sim;
        private readonly string _name;

        public MechUnit(MechUnitInfo info)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            _sim = SimController.Current;
            _name = info.Name;
        }

        public static MechUnitStatus GetMechUnitStatus(MechUnitInfo info)
        {
            using (MechUnit unit = new MechUnit(info))
            {
                return unit.Status;
            }
        }

        public MechUnitStatus Status
        {
            get { lock (_sim.SyncRoot) { return Unit.Calibration; } }
        }

        /// <summary>Setting it activates or deactivates the unit.</summary>
        public bool Activated
        {
            get { lock (_sim.SyncRoot) { return Unit.Activated; } }
            set { _sim.SetUnitActivated(_name, value); }
        }

        /// <summary>The unit's RAPID task name.</summary>
        public string Task
        {
            get { lock (_sim.SyncRoot) { return Unit.Task; } }
        }

        public JointState PositionFormat
        {
            get { lock (_sim.SyncRoot) { return Unit.PositionFormat; } }
        }

        public ReadOnlyCollection<Axis> Axes
        {
            get
            {
                List<Axis> axes = new List<Axis>();
                lock (_sim.SyncRoot)
                {
                    for (int i = 0; i < Unit.NoOfAxes; i++)
                    {
                        axes.Add(new Axis(_sim, _name, i));
                    }
                }
                return axes.AsReadOnly();
            }
        }

        /// <summary>
        /// Fills the caller's arrays with the stored joint values and their units; returns
        /// <see cref="JointValuesCalibrated"/>, <see cref="JointValuesRevCounterMissing"/> or <see cref="JointValuesUncalibrated"/>.
        /// </summary>
        public int GetJointValues(float[] values, JointState[] states)
        {
            lock (_sim.SyncRoot)
            {
                SimUnit unit = Unit;
                JointState state = unit.PositionFormat == JointState.DEGREES ? JointState.DEGREES : JointState.MILLIMETERS;
                // Every slot is written: past the unit's axes 0 and the state of a fresh slot,
                // so nothing of a unit read earlier stays in the caller's arrays.
                for (int i = 0; i < values.Length || i < states.Length; i++)
                {
                    bool own = i < unit.NoOfAxes && i < unit.Joints.Length;
                    if (i < values.Length)
                    {
                        values[i] = own ? unit.Joints[i] : 0f;
                    }
                    if (i < states.Length)
                    {
                        states[i] = own ? state : default(JointState);
                    }
                }
                switch (unit.Calibration)
                {
                    case MechUnitStatus.Calibrated:
                        return JointValuesCalibrated;
                    case MechUnitStatus.UpdateRevolutionCounterMissing:
                        return JointValuesRevCounterMissing;
                    default:
                        return JointValuesUncalibrated;
                }
            }
        }

        public bool ActivateLeadThrough(string unitName, out string error)
        {
            return _sim.SetLeadThrough(unitName, true, out error);
        }

        public bool DeactivateLeadThrough(string unitName, out string error)
        {
            return _sim.SetLeadThrough(unitName, false, out error);
        }

        /// <summary>True when the unit can be led through (soft safety and a capable unit).</summary>
        public bool EnableLeadThroughMenuItem(string unitName, out string error)
        {
            error = string.Empty;
            lock (_sim.SyncRoot)
            {
                SimUnit unit = _sim.FindUnit(unitName);
                if (unit == null)
                {
                    error = string.Format("Unknown mechanical unit {0}.", unitName);
                    return false;
                }
                return _sim.SoftSafety && unit.LeadThroughCapable;
            }
        }

        /// <summary>"-state 0" (not supported), "-state 1" (deactivated), "-state 2" (activated), or an error text.</summary>
        public string LeadThroughStatus(string unitName)
        {
            return _sim.LeadThroughStatus(unitName);
        }

        public void Dispose()
        {
        }

        private SimUnit Unit
        {
            get { return _sim.RequireUnit(_name); }
        }
    }
}
