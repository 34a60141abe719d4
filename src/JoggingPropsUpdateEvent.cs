using DRAVEVIO.Robotics.Tps.Controls;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>
    /// The definition of jogging properties updated event.
    /// </summary>
    /// <param name="e">e</param>
    internal delegate void TpsJoggingPropertiesUpdatedEventHandler(object sender,
            TpsJoggingPropertiesUpdatedEventArgs e);

    internal enum JoggingPropertiesUpDateReason
    {
        ActivationStatus,//激活不激活
        Tool,//工具坐标系
        WorkObject,//工件坐标系
        CoordinatingSystem,//协调坐标系
        MotionMode,//运动方式
        UserDefinedIncrementalStepSize,//增量步长
        Payload,//负载
        TotalPayload,//总负载
        ActiveMechUnit,//运动单元
        IncrementalMode,//增量模式
        JoystickLock,//操纵杆方向锁定
        All//所有
    }
}
