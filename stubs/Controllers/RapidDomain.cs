// Stand-in for the SDK's RAPID value types (DRAVEVIO.Robotics.Controllers.RapidDomain): coordinate frames and robtarget.
namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    /// <summary>
    /// The jog frame and the display frame. The order is the align dialog's list order (World, Base, WorkObject).
    /// </summary>
    public enum CoordinateSystemType
    {
        World,
        Base,
        WorkObject,
        Tool
    }

    /// <summary>
    /// A position: x, y, z in mm.
    /// </summary>
    public struct Pos
    {
        public float X;
        public float Y;
        public float Z;
    }

    /// <summary>
    /// An orientation quaternion; Q1 is the scalar part.
    /// </summary>
    public struct Orient
    {
        public float Q1;
        public float Q2;
        public float Q3;
        public float Q4;
    }

    /// <summary>
    /// External axis values; Eax_a also holds the arm angle of a seven-axis robot.
    /// </summary>
    public struct ExtJoint
    {
        public float Eax_a;
        public float Eax_b;
        public float Eax_c;
        public float Eax_d;
        public float Eax_e;
        public float Eax_f;
    }

    /// <summary>
    /// A Cartesian robot position: translation, orientation and external axes.
    /// </summary>
    public struct RobTarget
    {
        public Pos Trans;
        public Orient Rot;
        public ExtJoint Extax;
    }
}
