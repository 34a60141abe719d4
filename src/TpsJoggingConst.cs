using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Tps.Controls.Jogging;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>
    /// 限制操纵杆方向类型枚举
    /// </summary>
    public enum TpsJoystickDirectionLockType
    {
        /// <summary>
        /// 不限制操纵杆方向
        /// </summary>
        None,
        /// <summary>
        /// X轴
        /// </summary>
        XAxis, 
        /// <summary>
        /// Y轴
        /// </summary>
        YAxis, 
        /// <summary>
        /// XY平面
        /// </summary>
        XYAxis, 
        /// <summary>
        /// Z轴
        /// </summary>
        ZAxis, 
        /// <summary>
        /// XZ平面
        /// </summary>
        XZAxis, 
        /// <summary>
        /// YZ平面
        /// </summary>
        YZAxis, 
        /// <summary>
        /// XYZ三轴
        /// </summary>
        XYZAxis
    }
    /// <summary>
    /// 操纵杆方向类型枚举
    /// </summary>
    public enum TpsJoystickDirectionType
    {
        /// <summary>
        /// 左
        /// </summary>
        Left,
        /// <summary>
        /// 右
        /// </summary>
        Right,
        /// <summary>
        /// 上
        /// </summary>
        Up,
        /// <summary>
        /// 下
        /// </summary>
        Down,
        /// <summary>
        /// 顺时针
        /// </summary>
        ClockWise,
        /// <summary>
        /// 逆时针
        /// </summary>
        CounterClockWise,
        /// <summary>
        /// 锁定不发生运动
        /// </summary>
        Locked,
        /// <summary>
        /// 水平方向锁定
        /// </summary>
        HorizontalLocked,
        /// <summary>
        /// 垂直方向锁定
        /// </summary>
        VerticalLocked,
        /// <summary>
        /// 旋转锁定
        /// </summary>
        RotationLocked,
        /// <summary>
        /// 未点击操纵杆
        /// </summary>
        None
    }
}

namespace DRAVEVIO.Robotics.Tps.Controls.Jogging
{
    /// <summary>
    /// Jogging modes
    /// </summary>
    public enum JoggingModes
    {
        /// <summary>
        /// mode for linear movments
        /// </summary>
        Linear,
        /// <summary>
        /// mode for axis movments
        /// </summary>
        Axis,
        /// <summary>
        /// mode for reorient movements
        /// </summary>
        Reorient
    }
    /// <summary>
    /// Jogging value display modes
    /// </summary>
    public enum JoggingValueModes
    {
        /// <summary>
        /// R&H mode which is setable in RAPID program 
        /// </summary>
        Cartesian,
        /// <summary>
        /// axis mode
        /// </summary>
        Axis,
        /// <summary>
        /// euler mode 
        /// </summary>
        Euler
    }
}
