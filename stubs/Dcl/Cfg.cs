// Stand-in for the SDK's configuration access (DRAVEVIO.Robotics.Dcl.Cfg): reads mechanical-unit settings of the simulated controller.
using System;
using DRAVEVIO.Robotics.Dcl.Simulation;

namespace DRAVEVIO.Robotics.Dcl.Cfg
{
    /// <summary>
    /// Configuration reads. Known URL: "&lt;ControllerUrl&gt;/CONFIG/MOC/MECHANICAL_UNIT/&lt;unit&gt;/deactivation_forbidden".
    /// </summary>
    public class Cfg : IDisposable
    {
        public void ReadData(string url, out string value)
        {
            value = SimController.Current.ReadConfig(url);
        }

        public void Dispose()
        {
        }
    }
}
