// Stand-in for the robot controller's state (DRAVEVIO.Robotics.Dcl.Simulation): a mechanical unit, a RAPID module and a RAPID data instance.
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Dcl.Rapid;

namespace DRAVEVIO.Robotics.Dcl.Simulation
{
    /// <summary>
    /// A mechanical unit and its jogging settings. Change fields under <see cref="SimController.SyncRoot"/>;
    /// the SimController members raise the events.
    /// </summary>
    public class SimUnit
    {
        public string Name;
        public MechanicalUnitType Type;
        public int NoOfAxes;
        /// <summary>Per-axis status (Calibrated, Uncalibrated, Undefined, Mechanical).</summary>
        public MechUnitStatus[] AxisStatus;
        /// <summary>Calibrated, Uncalibrated or UpdateRevolutionCounterMissing.</summary>
        public MechUnitStatus Calibration = MechUnitStatus.Calibrated;
        public bool Activated = true;
        public bool DeactivationForbidden;
        public string Task = string.Empty;
        public bool LeadThroughCapable;
        /// <summary>0 = not supported, 1 = deactivated, 2 = activated.</summary>
        public int LeadThroughState;
        public JointState PositionFormat = JointState.DEGREES;

        public MotionModeType MotionMode;
        public List<MotionModeType> MotionModes = new List<MotionModeType>();
        public CoordinateSystemType Coord = CoordinateSystemType.Base;
        public string Tool = "tool0";
        public string WorkObject = "wobj0";
        public string PayLoad = "load0";
        public string TotalPayLoad = "load0";
        public ModalPayloadActive PayloadMode = ModalPayloadActive.Active;
        public IncrementalModeType Increment = IncrementalModeType.None;
        public List<IncrementalModeType> Increments = new List<IncrementalModeType>();
        /// <summary>Joystick locks X, Y, Z.</summary>
        public bool[] JoystickLock = new bool[3];
        public AbsAccActive AbsoluteAccuracy = AbsAccActive.noAbsAcc;
        /// <summary>Joint values in degrees or mm, up to 7.</summary>
        public float[] Joints = new float[7];
        /// <summary>TCP pose; Extax.Eax_a is the arm angle.</summary>
        public RobTarget Pose;
    }

    /// <summary>
    /// A RAPID module of a task.
    /// </summary>
    public class SimModule
    {
        public string Name;
        public string Task;
        public bool System;
        public bool ReadOnly;
        public bool ViewOnly;
    }

    /// <summary>
    /// A RAPID data instance. Storage is "VAR", "PERS" or "CONST"; Scope is "global", "local" or "task".
    /// </summary>
    public class SimData
    {
        public const string GlobalScope = "global";
        public const string LocalScope = "local";
        public const string TaskScope = "task";

        public string Name;
        public string Type;
        public string Task;
        public string Module;
        public string Scope = GlobalScope;
        public string Storage = "PERS";
        public bool BuiltIn;
        public int[] Dimensions = new int[0];
        public string Value = string.Empty;

        /// <summary>"RAPID/task/module".</summary>
        public string ModuleUrl
        {
            get { return "RAPID/" + Task + "/" + Module; }
        }

        /// <summary>"RAPID/task/module/name".</summary>
        public string Url
        {
            get { return ModuleUrl + "/" + Name; }
        }

        /// <summary>CONST data is Constant; VAR and PERS data hold a changeable value and are Variable.</summary>
        public SymbolType SymbolType
        {
            get { return Storage == "CONST" ? SymbolType.Constant : SymbolType.Variable; }
        }

        /// <summary>The declaration text, e.g. "LOCAL PERS tooldata tool1 := [...];".</summary>
        public string Declaration
        {
            get
            {
                string prefix = Scope == LocalScope ? "LOCAL " : Scope == TaskScope ? "TASK " : string.Empty;
                string dims = Dimensions.Length > 0 ? "{" + string.Join(",", Dimensions) + "}" : string.Empty;
                return prefix + Storage + " " + Type + " " + Name + dims + " := " + Value + ";";
            }
        }

        internal SimData Clone()
        {
            return (SimData)MemberwiseClone();
        }

        internal bool InModule(string task, string module)
        {
            return string.Equals(Task, task, StringComparison.OrdinalIgnoreCase)
                && string.Equals(Module, module, StringComparison.OrdinalIgnoreCase);
        }
    }
}
