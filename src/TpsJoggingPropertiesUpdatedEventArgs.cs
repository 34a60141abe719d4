/*
 * Event data that carries one JoggingPropertiesUpDateReason. It is fixed at construction and read
 * back through Reason.
 */
using System;

namespace DRAVEVIO.Robotics.Tps.Controls
{
	internal class TpsJoggingPropertiesUpdatedEventArgs : EventArgs
	{
		private JoggingPropertiesUpDateReason _reason;

        internal TpsJoggingPropertiesUpdatedEventArgs(JoggingPropertiesUpDateReason reason)
		{
            _reason = reason;
        }

        internal JoggingPropertiesUpDateReason Reason
        {
            get
            {
                return _reason;
            }
        }
	}
}
