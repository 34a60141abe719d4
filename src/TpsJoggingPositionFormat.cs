using System;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>
    /// A mutable set of four display choices for a jogging position: coordinate system, orientation
    /// form, angle form and angle unit. The properties are plain reads and writes with no checks.
    /// The object is shared by reference, so a dialog can edit it in place and callers holding the
    /// same instance see every change.
    /// </summary>
    public class TpsJoggingPositionFormat
    {
        /// <summary>
        /// Choices for showing orientation. The dialog maps Quaternions to list index 0 and Euler
        /// to index 1.
        /// </summary>
        public enum Orientation
        {
            Quaternions,
            Euler
        }
        public enum Angles
        {
            Angles,
            Revolutions
        }
        public enum AngleUnit
        {
            Degrees,
            Radians
        }

        /// <summary>
        /// Each backing field is set only by its property or by the constructor.
        /// </summary>
        private CoordinateSystemType _formatCoord;
        private Orientation _formatOrientation;
        private Angles _formatAngles;
        private AngleUnit _formatAngleUnit;

        public CoordinateSystemType CoordinateSystemProp
        {
            get
            {
                return _formatCoord;
            }
            set
            {
                _formatCoord = value;
            }
        }
        public Orientation OrientationProp
        {
            get
            {
                return _formatOrientation;
            }
            set
            {
                _formatOrientation = value;
            }
        }
        public Angles AnglesProp
        {
            get
            {
                return _formatAngles;
            }
            set
            {
                _formatAngles = value;
            }
        }
        public AngleUnit AngleUnitProp
        {
            get
            {
                return _formatAngleUnit;
            }
            set
            {
                _formatAngleUnit = value;
            }
        }

        /// <summary>
        /// The defaults are work object coordinates, quaternions, angles and degrees.
        /// </summary>
        public TpsJoggingPositionFormat()
		{
            try
            {
                _formatCoord = CoordinateSystemType.WorkObject;
                _formatOrientation = Orientation.Quaternions;
                _formatAngles = Angles.Angles;
                _formatAngleUnit = AngleUnit.Degrees;
            }
            catch (Exception generalException)
            {
                ExceptionHelp.GenerateException(this, "TpsJoggingPositionFormat", generalException);
            }
		}
    }
}
