using System;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>
    /// The definition of the event raised when a property browser item is pressed. The sender is
    /// the pressed item.
    /// </summary>
    public delegate void TpsJoggingPropertyBrowserEventHandler(object sender, TpsJoggingPropertyBrowserEventArgs e);

    /// <summary>
    /// Arguments of a press on a property browser item; the pressed item is the sender.
    /// </summary>
    public class TpsJoggingPropertyBrowserEventArgs : EventArgs
    {
    }
}
