// Stand-in for the pendant app framework's site (DRAVEVIO.Robotics.WinCore.TPAppFwk.Base): ITafSite and the plain site a host hands to Install.
using System.Windows.Forms;
using DRAVEVIO.Robotics.Taf.Base;

namespace DRAVEVIO.Robotics.WinCore.TPAppFwk.Base
{
    /// <summary>What a view may ask of its host.</summary>
    public interface ITafSite
    {
        void GetContainerContext(Control view, out TacContainerContext ctx);

        void CloseTPAppControl(ref TacContainerContext ctx);
    }

    /// <summary>
    /// The host's site: the context refers to the view, and closing it closes the view's window.
    /// </summary>
    public class TafSite : ITafSite
    {
        public void GetContainerContext(Control view, out TacContainerContext ctx)
        {
            ctx = new TacContainerContext(view);
        }

        /// <summary>Closes the form that holds the context's view (on its UI thread); nothing without one.</summary>
        public void CloseTPAppControl(ref TacContainerContext ctx)
        {
            Form form = ctx == null || ctx.View == null ? null : ctx.View.FindForm();
            if (form == null || form.IsDisposed)
            {
                return;
            }
            if (form.InvokeRequired)
            {
                form.BeginInvoke(new MethodInvoker(form.Close));
            }
            else
            {
                form.Close();
            }
        }
    }
}
