// Stand-in for the SDK's motion enums (DRAVEVIO.Robotics.Controllers.MotionDomain).
namespace DRAVEVIO.Robotics.Controllers.MotionDomain
{
    /// <summary>
    /// The kind of a mechanical unit.
    /// </summary>
    public enum MechanicalUnitType
    {
        Robot,
        Single,
        Track
    }

    /// <summary>
    /// The jog increment size.
    /// </summary>
    public enum IncrementalModeType
    {
        None,
        Small,
        Medium,
        Large,
        User
    }

    /// <summary>
    /// Which jogging setting of the active unit changed.
    /// </summary>
    public enum MechanicalUnitDataChangeReason
    {
        None,
        CoordinateSystem,
        MotionMode,
        PayLoad,
        Tool,
        WorkObject,
        TotalPayLoad
    }
}
