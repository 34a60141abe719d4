// Stand-in for the robot controller (DRAVEVIO.Robotics.Dcl.Simulation.SimController): all state of a plain simulated controller in memory, its events and the actions a person takes on the cell.
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl.Motion;

namespace DRAVEVIO.Robotics.Dcl.Simulation
{
    /// <summary>
    /// The simulated controller. <see cref="Current"/> is the one the stand-ins use; it is read from
    /// controller.txt beside this assembly, or from another file by <see cref="Load"/>. State is guarded by
    /// <see cref="SyncRoot"/>; events are raised on the caller's thread after the lock is released.
    /// </summary>
    public partial class SimController
    {
        private static readonly object CurrentLock = new object();
        private static SimController _current;

        private readonly List<MastershipResource> _heldMastership = new List<MastershipResource>();

        public SimController()
        {
            SyncRoot = new object();
            ControllerUrl = "/ctrl";
            OperatingMode = Controller.OperatingModeType.ManualReducedSpeed;
            State = Controller.StateType.MotorsOn;
            Rights = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            Units = new List<SimUnit>();
            Tasks = new List<string>();
            Modules = new List<SimModule>();
            Data = new List<SimData>();
        }

        /// <summary>The controller the stand-ins use; read from controller.txt beside this assembly on first use.</summary>
        public static SimController Current
        {
            get
            {
                lock (CurrentLock)
                {
                    if (_current == null)
                    {
                        _current = ReadFile(DefaultFile);
                    }
                    return _current;
                }
            }
        }

        /// <summary>controller.txt beside this assembly (its original place, also when a test runner shadow-copies it).</summary>
        public static string DefaultFile
        {
            get
            {
                string assembly = new Uri(typeof(SimController).Assembly.CodeBase).LocalPath;
                return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(assembly), "controller.txt");
            }
        }

        /// <summary>Replaces <see cref="Current"/> with a new controller read from <paramref name="path"/>.</summary>
        public static SimController Load(string path)
        {
            SimController sim = ReadFile(path);
            lock (CurrentLock)
            {
                _current = sim;
            }
            return sim;
        }

        public object SyncRoot { get; private set; }

        /// <summary>No trailing slash, one segment (e.g. "/ctrl").</summary>
        public string ControllerUrl { get; set; }
        public Controller.OperatingModeType OperatingMode { get; private set; }
        public Controller.StateType State { get; private set; }
        public bool SoftSafety { get; set; }
        /// <summary>When true, RequestMaster throws GeneralException 0xC004841A.</summary>
        public bool MastershipRefused { get; set; }
        /// <summary>Granted user right names.</summary>
        public HashSet<string> Rights { get; private set; }
        public List<SimUnit> Units { get; private set; }
        /// <summary>The active unit's name, or null.</summary>
        public string ActiveUnitName { get; private set; }
        public List<string> Tasks { get; private set; }
        public List<SimModule> Modules { get; private set; }
        public List<SimData> Data { get; private set; }
        /// <summary>True between StartGoToPosition and StopGoToPosition.</summary>
        public bool GoToRunning { get; private set; }
        /// <summary>True between StartAlign and StopAlign.</summary>
        public bool AlignRunning { get; private set; }
        public CoordinateSystemType AlignFrame { get; private set; }

        public event EventHandler ActiveMechUnitChanged;
        public event EventHandler IncrementalModeTypeChanged;
        public event EventHandler MechUnitsActivationChange;
        /// <summary>Raised with <see cref="JogErrorArgs"/>.</summary>
        public event EventHandler JogError;
        public event EventHandler<MechUnitDataEventArgs> ActiveMechUnitDataChanged;
        public event EventHandler<Controller.StateTypeArgs> StateChange;
        public event EventHandler<Controller.OperatingModeTypeArgs> OperatingModeChange;

        /// <summary>The active unit, or null.</summary>
        public SimUnit ActiveUnit
        {
            get { lock (SyncRoot) { return FindUnit(ActiveUnitName); } }
        }

        public SimUnit FindUnit(string name)
        {
            lock (SyncRoot)
            {
                return Units.Find(u => string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>The resources now held, one entry per request not yet released.</summary>
        public MastershipResource[] GetHeldMastership()
        {
            lock (SyncRoot)
            {
                return _heldMastership.ToArray();
            }
        }

        // ---- What a person does on the cell (tests and the example) ----

        /// <summary>Turns the mode key; raises OperatingModeChange.</summary>
        public void SetOperatingMode(Controller.OperatingModeType mode)
        {
            lock (SyncRoot)
            {
                OperatingMode = mode;
            }
            EventHandler<Controller.OperatingModeTypeArgs> handler = OperatingModeChange;
            if (handler != null)
            {
                handler(this, new Controller.OperatingModeTypeArgs(mode));
            }
        }

        /// <summary>Changes the controller state (e.g. SystemFailure); raises StateChange.</summary>
        public void SetState(Controller.StateType state)
        {
            lock (SyncRoot)
            {
                State = state;
            }
            EventHandler<Controller.StateTypeArgs> handler = StateChange;
            if (handler != null)
            {
                handler(this, new Controller.StateTypeArgs(state));
            }
        }

        /// <summary>Raises JogError (e.g. a deviation error while jogging).</summary>
        public void RaiseJogError(JogErrorState state)
        {
            Raise(JogError, new JogErrorArgs(state));
        }

        /// <summary>Makes <paramref name="name"/> (or none, for null) the active unit; a change raises ActiveMechUnitChanged.</summary>
        public void SetActiveUnit(string name)
        {
            lock (SyncRoot)
            {
                if (name != null)
                {
                    name = RequireUnit(name).Name;
                }
                if (name == ActiveUnitName)
                {
                    return;
                }
                ActiveUnitName = name;
            }
            Raise(ActiveMechUnitChanged, EventArgs.Empty);
        }

        /// <summary>
        /// Activates or deactivates a unit; a change raises MechUnitsActivationChange. Deactivating a unit whose
        /// deactivation is forbidden throws GeneralException.
        /// </summary>
        public void SetUnitActivated(string name, bool activated)
        {
            lock (SyncRoot)
            {
                SimUnit unit = RequireUnit(name);
                if (unit.Activated == activated)
                {
                    return;
                }
                if (!activated && unit.DeactivationForbidden)
                {
                    throw new GeneralException("Deactivation of " + unit.Name + " is forbidden.", GeneralException.Failed);
                }
                unit.Activated = activated;
            }
            Raise(MechUnitsActivationChange, EventArgs.Empty);
        }

        /// <summary>Moves a unit's TCP to <paramref name="pose"/> (Extax.Eax_a = arm angle).</summary>
        public void SetPose(string unitName, RobTarget pose)
        {
            lock (SyncRoot)
            {
                RequireUnit(unitName).Pose = pose;
            }
        }

        /// <summary>Sets a unit's joint values (degrees or mm).</summary>
        public void SetJoints(string unitName, params float[] values)
        {
            lock (SyncRoot)
            {
                SimUnit unit = RequireUnit(unitName);
                Array.Copy(values, unit.Joints, Math.Min(values.Length, unit.Joints.Length));
            }
        }

        // ---- Used by the Dcl stand-ins ----

        /// <summary>The active unit; throws GeneralException 0xC004A804 when none is active. Call under SyncRoot.</summary>
        internal SimUnit RequireActiveUnit()
        {
            SimUnit unit = FindUnit(ActiveUnitName);
            if (unit == null)
            {
                throw new GeneralException("No mechanical unit is active.", GeneralException.NoActiveMechUnit);
            }
            return unit;
        }

        internal SimUnit RequireUnit(string name)
        {
            SimUnit unit = FindUnit(name);
            if (unit == null)
            {
                throw new GeneralException("Unknown mechanical unit " + name + ".", GeneralException.Failed);
            }
            return unit;
        }

        /// <summary>Runs <paramref name="change"/> on the active unit; when it returns true, raises ActiveMechUnitDataChanged with <paramref name="reason"/>.</summary>
        internal void ChangeActiveUnit(Func<SimUnit, bool> change, MechanicalUnitDataChangeReason reason)
        {
            bool changed;
            lock (SyncRoot)
            {
                changed = change(RequireActiveUnit());
            }
            if (changed)
            {
                RaiseDataChanged(reason);
            }
        }

        internal void RaiseDataChanged(MechanicalUnitDataChangeReason reason)
        {
            EventHandler<MechUnitDataEventArgs> handler = ActiveMechUnitDataChanged;
            if (handler != null)
            {
                handler(this, new MechUnitDataEventArgs(reason));
            }
        }

        internal void SetIncrement(IncrementalModeType increment)
        {
            lock (SyncRoot)
            {
                SimUnit unit = RequireActiveUnit();
                if (unit.Increment == increment)
                {
                    return;
                }
                unit.Increment = increment;
            }
            Raise(IncrementalModeTypeChanged, EventArgs.Empty);
        }

        internal void RequestMaster(MastershipResource resource)
        {
            lock (SyncRoot)
            {
                if (MastershipRefused)
                {
                    throw new GeneralException("Mastership of " + resource + " is refused.", GeneralException.MastershipRefused);
                }
                _heldMastership.Add(resource);
            }
        }

        internal void ReleaseMaster(MastershipResource resource)
        {
            lock (SyncRoot)
            {
                _heldMastership.Remove(resource);
            }
        }

        internal void StartGoToPosition(string robTargetValue)
        {
            RobTarget target;
            try
            {
                target = RapidValue.ParseRobTarget(robTargetValue);
            }
            catch (FormatException)
            {
                throw new ArgumentException("Not a robtarget value: " + robTargetValue);
            }
            lock (SyncRoot)
            {
                SimUnit unit = RequireActiveUnit();
                // 9E9 marks an unused external axis: the arm angle then stays.
                if (target.Extax.Eax_a >= 9E8f)
                {
                    target.Extax.Eax_a = unit.Pose.Extax.Eax_a;
                }
                unit.Pose = target;
                GoToRunning = true;
            }
        }

        internal void StartAlign(CoordinateSystemType coord)
        {
            lock (SyncRoot)
            {
                RequireActiveUnit();
                AlignFrame = coord;
                AlignRunning = true;
            }
        }

        internal void StopMotion()
        {
            lock (SyncRoot)
            {
                GoToRunning = false;
                AlignRunning = false;
            }
        }

        internal bool SetLeadThrough(string unitName, bool active, out string error)
        {
            error = string.Empty;
            lock (SyncRoot)
            {
                SimUnit unit = FindUnit(unitName);
                if (!SoftSafety)
                {
                    error = "Lead-through needs a controller with soft safety.";
                }
                else if (unit == null)
                {
                    error = "Unknown mechanical unit " + unitName + ".";
                }
                else if (!unit.LeadThroughCapable)
                {
                    error = "Mechanical unit " + unit.Name + " does not support lead-through.";
                }
                else
                {
                    unit.LeadThroughState = active ? 2 : 1;
                    return true;
                }
                return false;
            }
        }

        internal string LeadThroughStatus(string unitName)
        {
            lock (SyncRoot)
            {
                SimUnit unit = FindUnit(unitName);
                if (!SoftSafety)
                {
                    return "Lead-through needs a controller with soft safety.";
                }
                if (unit == null)
                {
                    return "Unknown mechanical unit " + unitName + ".";
                }
                return "-state " + (unit.LeadThroughCapable ? unit.LeadThroughState : 0);
            }
        }

        /// <summary>"&lt;ControllerUrl&gt;/CONFIG/MOC/MECHANICAL_UNIT/&lt;unit&gt;/deactivation_forbidden" gives "True" or "False".</summary>
        internal string ReadConfig(string url)
        {
            string path = StripControllerUrl(url);
            string[] parts = path.Split('/');
            if (parts.Length == 5 && parts[0] == "CONFIG" && parts[1] == "MOC" && parts[2] == "MECHANICAL_UNIT"
                && parts[4] == "deactivation_forbidden")
            {
                lock (SyncRoot)
                {
                    return RequireUnit(parts[3]).DeactivationForbidden.ToString();
                }
            }
            throw new GeneralException("Unknown configuration " + url + ".", GeneralException.Failed);
        }

        /// <summary>The URL without the controller URL and the outer slashes.</summary>
        internal string StripControllerUrl(string url)
        {
            string u = url ?? string.Empty;
            if (u.StartsWith(ControllerUrl + "/", StringComparison.OrdinalIgnoreCase))
            {
                u = u.Substring(ControllerUrl.Length);
            }
            return u.Trim('/');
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
