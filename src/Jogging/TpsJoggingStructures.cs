/*
 * Builds the fixed seven-slot label and unit string arrays that the jogging view shows beside each
 * axis or coordinate value. Every method is static and uses no instance state. AxisUnitsDegrees
 * and AxisUnitsRadians cache their array in a static field on the first call. The other methods
 * build a new array on each call. Methods that read localized text create a resource manager on
 * each call, and if anything throws they pass the exception to the exception helper and return
 * null, so callers must handle a null result.
 */
using System;

using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Tps.Resources;

namespace DRAVEVIO.Robotics.Tps.Controls.Jogging
{
	/// <summary>
    /// Class mainly containing produced variables for jogging. Methods gets strings from opjTpsResourceManager.  
	/// </summary>
	internal abstract class TpsJoggingStructures
	{

        #region Members

        /// <summary>
        /// Nine labels indexed from zero; AxisMode only ever reads the first seven because its
        /// result has seven slots.
        /// </summary>
        private static string[] label = new string[9] { "1:", "2:", "3:", "4:", "5:", "6:", "7:", "8:", "9:"};

        private const string mm = "mm";

        /// <summary>
        /// Cached result of AxisUnitsDegrees; once filled, that same array instance is returned on
        /// every later call.
        /// </summary>
        private static string[] _degrees = null;

        /// <summary>
        /// Cached result of AxisUnitsRadians, filled and shared the same way as the degrees array.
        /// </summary>
        private static string[] _radians = null;
		#endregion

        #region Constructor

        /// <summary>
        /// Construction of TpsJoggingStructures
        /// </summary>
        public TpsJoggingStructures()
        {

        }
        #endregion

        #region Public methods

        /// <summary>
        /// Each of the seven slots gets its axis label when statusArr has an entry at that index
        /// that is not Mechanical; otherwise the slot is empty. Example: a three-entry array whose
        /// second entry is Mechanical gives {"1:", "", "3:", "", "", "", ""}. A null statusArr is
        /// not checked and throws on Length, because this method has no catch.
        /// </summary>
        public static string[] AxisMode(MechUnitStatus[] statusArr)
        {
            string[] resources = new string[7];

            for (int i = 0; i < resources.Length; i++)
            {
                // The length test stops a status array shorter than seven from being indexed out
                // of range, so the trailing slots stay empty.
                if (i < statusArr.Length && statusArr[i] != MechUnitStatus.Mechanical)
                {
                    resources[i] = label[i];
                }
                else
                {
                    resources[i] = string.Empty;
                }
            }
            return resources;
        }

        /// <summary>
        /// Returns for Type:=RobAxis and unit degrees
        /// </summary>
        /// <returns></returns>
        public static string[] AxisUnitsDegrees()
        {
            try
            {
                TpsResourceManager resourceManager = new TpsResourceManager();
                // The resource is read only while nothing is cached, so later calls skip GetString
                // even though a manager is still created.
                if (_degrees == null)
                {
                    string degrees = resourceManager.GetString("VIEWJOG_TXT_DEG");
                    // The first six slots share the degree text and the seventh stays empty.
                    _degrees = new string[7] { degrees, degrees, degrees, degrees, degrees, degrees, string.Empty };
                }
                return _degrees;
            }
            catch (Exception _ex)
            {
               // After the exception is reported, control falls through to return null.
               ExceptionHelp.GenerateException("TpsJoggingStructures.cs/TpsJoggingStrcutures", "AxisUnitsDegrees", _ex);
            }
            return null;
        }

        /// <summary>
        /// Returns for Type:=RobAxis and unit radians
        /// </summary>
        /// <returns></returns>
        public static string[] AxisUnitsRadians()
        {
            try
            {
                TpsResourceManager resourceManager = new TpsResourceManager();

                if (_radians == null)
                {
                    string rad = resourceManager.GetString("VIEWJOG_TXT_RAD");
                    // Same layout as the degree array: six unit slots followed by an empty
                    // seventh.
                    _radians = new string[7] { rad, rad, rad, rad, rad, rad, string.Empty };
                }
                return _radians;
            }
            catch (Exception _ex)
            {
                ExceptionHelp.GenerateException("TpsJoggingStructures.cs/TpsJoggingStrcutures", "AxisUnitsRadians", _ex);
            }
            return null;
        }

        /// <summary>
        /// Returns for CMode=Cartesian
        /// </summary>
        public static string[] CartesianMode()
        {
            string[] resources;

            // Three position labels followed by four labels q1 to q4, so all seven slots are
            // filled.
            resources = new string[7] { "X:", "Y:", "Z:", "q1:", "q2:", "q3:", "q4:" };
            return resources;
        }

        /// <summary>
        /// Returns for CMode=Cartesian and unit milimeter
        /// </summary>
        /// <returns></returns>
        public static string[] CartesianUnits()
        {
            string[] resources;
            // Only the three position slots carry "mm". The four q slots have no unit, matching
            // CartesianMode index for index.
            resources = new string[7] { mm, mm, mm, string.Empty, string.Empty, string.Empty, string.Empty };
            return resources;
        }
        /// <summary>
        /// Returns for EMode=Euler
        /// </summary>
        /// <returns></returns>
        public static string[] EulerMode()
        {
            string[] resources;
            // Six labels, with the seventh slot empty so the array still has seven entries.
            resources = new string[7] { "X:", "Y:", "Z:", "EZ:", "EY:", "EX:", string.Empty };
            return resources;
        }

        /// <summary>
        /// Returns for EMode=Euler and unit degrees
        /// </summary>
        /// <returns></returns>
        public static string[] EulerUnitsDegrees()
        {
            try
            {
                TpsResourceManager resourceManager = new TpsResourceManager();
                // Unlike the axis unit methods, nothing is cached: the text is read and a new
                // array is built on every call.
                string _deg = resourceManager.GetString("VIEWJOG_TXT_DEG");
                string[] resources = new string[7] { mm, mm, mm, _deg, _deg, _deg, string.Empty };
                return resources;
            }
            catch (Exception _ex)
            {
                ExceptionHelp.GenerateException("TpsJoggingStructures.cs/TpsJoggingStrcutures", "EulerUnitsDegrees", _ex);
            }
            return null;
        }

        /// <summary>
        /// Returns for EMode=Euler and unit radian
        /// </summary>
        /// <returns></returns>
        public static string[] EulerUnitsRadians()
        {
            try
            {
                TpsResourceManager resourceManager = new TpsResourceManager();
                string _rad = resourceManager.GetString("VIEWJOG_TXT_RAD");
                // Same mm-then-angle layout as EulerUnitsDegrees, using the radian text.
                string[] resources = new string[7] { mm, mm, mm, _rad, _rad, _rad, string.Empty };
                return resources;
            }
            catch (Exception _ex)
            {
                ExceptionHelp.GenerateException("TpsJoggingStructures.cs/TpsJoggingStrcutures", "EulerUnitsRadians", _ex);
            }
            return null;
        }

        #endregion
    }
}
