// Stand-in for the pendant app framework's container context (DRAVEVIO.Robotics.Taf.Base): names the view a site request is about.
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Taf.Base
{
    /// <summary>Handed out by ITafSite.GetContainerContext; refers to the view.</summary>
    public class TacContainerContext
    {
        public TacContainerContext(Control view)
        {
            View = view;
        }

        public Control View { get; private set; }
    }
}
