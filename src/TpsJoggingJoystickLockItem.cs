/*
 * Extends the jogging browser item with one TpsJoystickDirectionLockType value, read and written
 * through JoyStickLock, so the lock dialog can tell which axis a pressed item stands for.
 */
namespace DRAVEVIO.Robotics.Tps.Controls
{
    using DRAVEVIO.Robotics.Dcl;
    using DRAVEVIO.Robotics.Controllers.MotionDomain;
    using DRAVEVIO.Robotics.Tps.Resources;
    public class TpsJoggingJoystickLockItem : TpsJoggingPropertyBrowserItem
    {
        private TpsJoystickDirectionLockType _joyStickLockType;

        public TpsJoystickDirectionLockType JoyStickLock
        {
            get
            {
                return this._joyStickLockType;
            }
            set
            {
                this._joyStickLockType = value;
            }
        }
    }
}
