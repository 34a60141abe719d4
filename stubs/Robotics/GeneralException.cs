// Stand-in for the SDK's controller errors (DRAVEVIO.Robotics): exceptions that carry the controller's HResult.
using System;

namespace DRAVEVIO.Robotics
{
    /// <summary>
    /// An error reported by the controller; <see cref="Exception.HResult"/> holds its code.
    /// </summary>
    public class GeneralException : Exception
    {
        /// <summary>0xC004A804: no mechanical unit is active.</summary>
        public const int NoActiveMechUnit = -1073436668;

        /// <summary>0xC004841A: the controller refused mastership.</summary>
        public const int MastershipRefused = -1073445862;

        /// <summary>0xC0048400: any other refused request (unknown name, forbidden change, bad text).</summary>
        public const int Failed = unchecked((int)0xC0048400);

        public GeneralException(string message, int hResult)
            : base(message)
        {
            HResult = hResult;
        }
    }

    /// <summary>
    /// A request the controller rejects because it is in system failure.
    /// </summary>
    public class SysfailRejectException : GeneralException
    {
        public SysfailRejectException(string message)
            : base(message, Failed)
        {
        }
    }
}
