// Stand-in for the SDK's jogging settings (DRAVEVIO.Robotics.Dcl.Jogging): the active unit's jogging state in the simulated controller, with its events.
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Dcl.Simulation;

namespace DRAVEVIO.Robotics.Dcl
{
    /// <summary>
    /// The controller's jogging settings for the active mechanical unit. An instance follows
    /// <see cref="SimController.Current"/> from construction until Dispose; events arrive on the thread that made the change.
    /// </summary>
    public class Jogging : IDisposable
    {
        private readonly SimController _sim;
        private bool _disposed;

        public event EventHandler ActiveMechUnitChanged;
        public event EventHandler IncrementalModeTypeChanged;
        public event EventHandler MechUnitsActivationChange;
        /// <summary>Raised with <see cref="JogErrorArgs"/>.</summary>
        public event EventHandler JogError;
        public event MechUnitDataEventHandler ActiveMechUnitDataChanged;

        public Jogging()
        {
            _sim = SimController.Current;
            _sim.ActiveMechUnitChanged += Sim_ActiveMechUnitChanged;
            _sim.IncrementalModeTypeChanged += Sim_IncrementalModeTypeChanged;
            _sim.MechUnitsActivationChange += Sim_MechUnitsActivationChange;
            _sim.JogError += Sim_JogError;
            _sim.ActiveMechUnitDataChanged += Sim_ActiveMechUnitDataChanged;
        }

        public static Jogging CreateDclJogging()
        {
            return new Jogging();
        }

        /// <summary>The active unit; the get throws GeneralException 0xC004A804 when none is active.</summary>
        public MechUnitInfo ActiveMechUnit
        {
            get { lock (_sim.SyncRoot) { return new MechUnitInfo(_sim.RequireActiveUnit()); } }
            set { _sim.SetActiveUnit(value == null ? null : value.Name); }
        }

        /// <summary>The set throws ArgumentException for a mode the unit does not offer.</summary>
        public MotionModeType ActiveMotionMode
        {
            get { lock (_sim.SyncRoot) { return _sim.RequireActiveUnit().MotionMode; } }
            set
            {
                _sim.ChangeActiveUnit(delegate(SimUnit u)
                {
                    if (u.MotionMode == value)
                    {
                        return false;
                    }
                    if (!u.MotionModes.Contains(value) && value != MotionModeType.GoToPosition && value != MotionModeType.ReorientJoint)
                    {
                        throw new ArgumentException(string.Format("{0} does not offer the motion mode {1}.", u.Name, value));
                    }
                    u.MotionMode = value;
                    return true;
                }, MechanicalUnitDataChangeReason.MotionMode);
            }
        }

        public CoordinateSystemType ActiveCoord
        {
            get { lock (_sim.SyncRoot) { return _sim.RequireActiveUnit().Coord; } }
            set
            {
                _sim.ChangeActiveUnit(delegate(SimUnit u)
                {
                    bool changed = u.Coord != value;
                    u.Coord = value;
                    return changed;
                }, MechanicalUnitDataChangeReason.CoordinateSystem);
            }
        }

        /// <summary>A change raises IncrementalModeTypeChanged.</summary>
        public IncrementalModeType ActiveIncrement
        {
            get { lock (_sim.SyncRoot) { return _sim.RequireActiveUnit().Increment; } }
            set { _sim.SetIncrement(value); }
        }

        public string ActiveTool
        {
            get { lock (_sim.SyncRoot) { return _sim.RequireActiveUnit().Tool; } }
            set
            {
                _sim.ChangeActiveUnit(delegate(SimUnit u)
                {
                    bool changed = u.Tool != value;
                    u.Tool = value;
                    return changed;
                }, MechanicalUnitDataChangeReason.Tool);
            }
        }

        public string ActiveWorkObject
        {
            get { lock (_sim.SyncRoot) { return _sim.RequireActiveUnit().WorkObject; } }
            set
            {
                _sim.ChangeActiveUnit(delegate(SimUnit u)
                {
                    bool changed = u.WorkObject != value;
                    u.WorkObject = value;
                    return changed;
                }, MechanicalUnitDataChangeReason.WorkObject);
            }
        }

        /// <summary>The active payload (payload mode Active).</summary>
        public string ActivePayLoad
        {
            get { lock (_sim.SyncRoot) { return _sim.RequireActiveUnit().PayLoad; } }
            set
            {
                _sim.ChangeActiveUnit(delegate(SimUnit u)
                {
                    bool changed = u.PayLoad != value;
                    u.PayLoad = value;
                    return changed;
                }, MechanicalUnitDataChangeReason.PayLoad);
            }
        }

        /// <summary>The robot's total payload (payload mode Locally).</summary>
        public string TotalPayLoad
        {
            get { lock (_sim.SyncRoot) { return _sim.RequireActiveUnit().TotalPayLoad; } }
            set
            {
                _sim.ChangeActiveUnit(delegate(SimUnit u)
                {
                    bool changed = u.TotalPayLoad != value;
                    u.TotalPayLoad = value;
                    return changed;
                }, MechanicalUnitDataChangeReason.TotalPayLoad);
            }
        }

        public ModalPayloadActive ModalPayloadMode
        {
            get { lock (_sim.SyncRoot) { return _sim.RequireActiveUnit().PayloadMode; } }
        }

        public AbsAccActive AbsoluteAccuracy
        {
            get { lock (_sim.SyncRoot) { return _sim.RequireActiveUnit().AbsoluteAccuracy; } }
        }

        /// <summary>The tooldata instances of the active unit's task.</summary>
        public RapidDataInfo[] GetTools()
        {
            return _sim.GetActiveTaskData("tooldata");
        }

        /// <summary>The wobjdata instances of the active unit's task.</summary>
        public RapidDataInfo[] GetWorkObjects()
        {
            return _sim.GetActiveTaskData("wobjdata");
        }

        /// <summary>The loaddata instances of the active unit's task.</summary>
        public RapidDataInfo[] GetPayLoadObjects()
        {
            return _sim.GetActiveTaskData("loaddata");
        }

        public MechUnitInfo[] GetMechUnits()
        {
            lock (_sim.SyncRoot)
            {
                List<MechUnitInfo> units = new List<MechUnitInfo>();
                foreach (SimUnit unit in _sim.Units)
                {
                    units.Add(new MechUnitInfo(unit));
                }
                return units.ToArray();
            }
        }

        public ActiveMode[] GetMechUnitsActivationModeList()
        {
            lock (_sim.SyncRoot)
            {
                List<ActiveMode> modes = new List<ActiveMode>();
                foreach (SimUnit unit in _sim.Units)
                {
                    modes.Add(new ActiveMode(unit.Name, unit.Activated));
                }
                return modes.ToArray();
            }
        }

        /// <summary>The motion modes the active unit offers.</summary>
        public MotionModeType[] GetMotionModes()
        {
            lock (_sim.SyncRoot)
            {
                return _sim.RequireActiveUnit().MotionModes.ToArray();
            }
        }

        /// <summary>The increments the active unit offers.</summary>
        public IncrementalModeType[] GetIncrements()
        {
            lock (_sim.SyncRoot)
            {
                return _sim.RequireActiveUnit().Increments.ToArray();
            }
        }

        /// <summary>
        /// The stored TCP pose (the same pose for every frame); returns false when the unit is not calibrated.
        /// </summary>
        public bool GetPosition(out RobTarget target, CoordinateSystemType coord)
        {
            lock (_sim.SyncRoot)
            {
                SimUnit unit = _sim.RequireActiveUnit();
                target = unit.Pose;
                return unit.Calibration == MechUnitStatus.Calibrated;
            }
        }

        /// <summary>Moves the active unit's pose to the robtarget value text and records that go-to runs.</summary>
        public void StartGoToPosition(string robTargetValue)
        {
            _sim.StartGoToPosition(robTargetValue);
        }

        public void StopGoToPosition()
        {
            _sim.StopMotion();
        }

        /// <summary>Records that the tool is aligned in the frame <paramref name="coord"/>.</summary>
        public void StartAlign(CoordinateSystemType coord)
        {
            _sim.StartAlign(coord);
        }

        public void StopAlign()
        {
            _sim.StopMotion();
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                _sim.ActiveMechUnitChanged -= Sim_ActiveMechUnitChanged;
                _sim.IncrementalModeTypeChanged -= Sim_IncrementalModeTypeChanged;
                _sim.MechUnitsActivationChange -= Sim_MechUnitsActivationChange;
                _sim.JogError -= Sim_JogError;
                _sim.ActiveMechUnitDataChanged -= Sim_ActiveMechUnitDataChanged;
            }
        }

        private void Sim_ActiveMechUnitChanged(object sender, EventArgs e)
        {
            Raise(ActiveMechUnitChanged, e);
        }

        private void Sim_IncrementalModeTypeChanged(object sender, EventArgs e)
        {
            Raise(IncrementalModeTypeChanged, e);
        }

        private void Sim_MechUnitsActivationChange(object sender, EventArgs e)
        {
            Raise(MechUnitsActivationChange, e);
        }

        private void Sim_JogError(object sender, EventArgs e)
        {
            Raise(JogError, e);
        }

        private void Sim_ActiveMechUnitDataChanged(object sender, MechUnitDataEventArgs e)
        {
            MechUnitDataEventHandler handler = ActiveMechUnitDataChanged;
            if (handler != null)
            {
                handler(new MechUnit(ActiveMechUnit), e);
            }
        }

        private void Raise(EventHandler handler, EventArgs e)
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
