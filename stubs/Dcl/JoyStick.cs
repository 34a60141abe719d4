// Stand-in for the SDK's joystick and jog-error types (DRAVEVIO.Robotics.Dcl): axis mapping and direction locks of the simulated active unit.
using System;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Dcl.Simulation;

namespace DRAVEVIO.Robotics.Dcl
{
    /// <summary>
    /// The joystick's current axis mapping and its direction locks. The locks name the joystick's own
    /// directions: X = horizontal, Y = vertical, Z = rotation.
    /// </summary>
    public static class JoyStick
    {
        /// <summary>What a joystick direction moves. (int)AxisN equals N.</summary>
        public enum AxesLabel
        {
            Unknown = 0,
            Axis1 = 1,
            Axis2 = 2,
            Axis3 = 3,
            Axis4 = 4,
            Axis5 = 5,
            Axis6 = 6,
            Axis7 = 7,
            Axis8 = 8,
            Axis9 = 9,
            Axis10 = 10,
            Axis11 = 11,
            Axis12 = 12,
            DirectionX,
            DirectionY,
            DirectionZ,
            Rotation
        }

        public enum DirectionType
        {
            Positive,
            Negative
        }

        /// <summary>
        /// One joystick direction: what it moves, whether it is locked, and its sense.
        /// </summary>
        public class AxesConfiguration
        {
            public AxesConfiguration(AxesLabel label, bool locked, DirectionType direction)
            {
                Label = label;
                Locked = locked;
                Direction = direction;
            }

            public AxesLabel Label { get; private set; }
            public bool Locked { get; private set; }
            public DirectionType Direction { get; private set; }
        }

        /// <summary>[0] X (horizontal), [1] Y (vertical), [2] Z (rotation) locked.</summary>
        public static bool[] GetLockStatus()
        {
            SimController sim = SimController.Current;
            lock (sim.SyncRoot)
            {
                return (bool[])sim.RequireActiveUnit().JoystickLock.Clone();
            }
        }

        /// <summary>Locks the directions of the active unit; a change raises ActiveMechUnitDataChanged (None).</summary>
        public static void Lock(bool x, bool y, bool z)
        {
            bool[] locks = new bool[] { x, y, z };
            SimController.Current.ChangeActiveUnit(delegate(SimUnit u)
            {
                if (u.JoystickLock[0] == x && u.JoystickLock[1] == y && u.JoystickLock[2] == z)
                {
                    return false;
                }
                u.JoystickLock = locks;
                return true;
            }, MechanicalUnitDataChangeReason.None);
        }

        /// <summary>
        /// The directions for the active unit's motion mode: [0] horizontal, [1] vertical, [2] rotation
        /// (and [3] axis 7 in the Axis4567 mode). As on a real joystick, horizontal moves Y (or axis 1, 4),
        /// vertical X (axis 2, 5) and rotation Z (axis 3, 6); entry i is locked by lock i.
        /// </summary>
        public static AxesConfiguration[] GetConfiguration()
        {
            SimController sim = SimController.Current;
            MotionModeType mode;
            bool[] locks;
            lock (sim.SyncRoot)
            {
                SimUnit unit = sim.RequireActiveUnit();
                mode = unit.MotionMode;
                locks = (bool[])unit.JoystickLock.Clone();
            }

            AxesLabel[] labels;
            switch (mode)
            {
                case MotionModeType.Linear:
                case MotionModeType.Reorient:
                    labels = new AxesLabel[] { AxesLabel.DirectionY, AxesLabel.DirectionX, AxesLabel.DirectionZ };
                    break;
                case MotionModeType.Axis123:
                    labels = new AxesLabel[] { AxesLabel.Axis1, AxesLabel.Axis2, AxesLabel.Axis3 };
                    break;
                case MotionModeType.Axis456:
                    labels = new AxesLabel[] { AxesLabel.Axis4, AxesLabel.Axis5, AxesLabel.Axis6 };
                    break;
                case MotionModeType.Axis4567:
                    labels = new AxesLabel[] { AxesLabel.Axis4, AxesLabel.Axis5, AxesLabel.Axis6, AxesLabel.Axis7 };
                    break;
                case MotionModeType.Tool:
                    // The arm angle is turned with the rotation.
                    labels = new AxesLabel[] { AxesLabel.Unknown, AxesLabel.Unknown, AxesLabel.Rotation };
                    break;
                default:
                    labels = new AxesLabel[] { AxesLabel.Unknown, AxesLabel.Unknown, AxesLabel.Unknown };
                    break;
            }

            AxesConfiguration[] result = new AxesConfiguration[labels.Length];
            for (int i = 0; i < labels.Length; i++)
            {
                result[i] = new AxesConfiguration(labels[i], i < locks.Length && locks[i], DirectionType.Positive);
            }
            return result;
        }
    }

    /// <summary>
    /// Kinds of jog errors.
    /// </summary>
    public enum JogErrorState
    {
        DeviationError,
        JointOutOfRange
    }

    /// <summary>
    /// The arguments of Jogging.JogError.
    /// </summary>
    public class JogErrorArgs : EventArgs
    {
        public JogErrorArgs(JogErrorState state)
        {
            State = state;
        }

        public JogErrorState State { get; private set; }
    }
}
