// Stand-in for the SDK's debug trace (DRAVEVIO.Robotics.NetTrace): writes the line to standard error.
using System;

namespace DRAVEVIO.Robotics
{
    /// <summary>
    /// Debug trace lines.
    /// </summary>
    public static class NetTrace
    {
        public static void Write(string text)
        {
            Console.Error.WriteLine(text);
        }
    }
}
