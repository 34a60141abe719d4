// Stand-in for the host's "delete RAPID data" dialog (DRAVEVIO.Robotics.Tps.Windows.Forms): asks, then deletes the data in the simulated controller.
using System;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Dcl.Simulation;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// ShowMe asks "Delete name?" in a GTPUMessageBox (Yes/No). Yes deletes the data and gives
    /// DialogResult OK; No, or a refused delete, gives Cancel. Closed follows the answer.
    /// </summary>
    public class TpsCtrlRapidDataDelete : IDisposable
    {
        private readonly RapidDataInfo _info;
        private DialogResult _dialogResult = DialogResult.None;
        private Control _parent;

        public TpsCtrlRapidDataDelete(RapidDataInfo info)
        {
            _info = info;
        }

        public event EventHandler Closed;

        /// <summary>OK once the data has been deleted.</summary>
        public DialogResult DialogResult
        {
            get { return _dialogResult; }
        }

        public void ShowMe(Control parent)
        {
            _parent = parent;
            GTPUMessageBox.Show(parent, new MessageBoxEventHandler(Answered), "Delete " + _info.Name + "?", "Delete data", MessageBoxIcon.Question, MessageBoxButtons.YesNo);
        }

        public void Dispose()
        {
        }

        private void Answered(object sender, MessageBoxEventArgs e)
        {
            _dialogResult = DialogResult.Cancel;
            if (e.DialogResult == DialogResult.Yes)
            {
                try
                {
                    SimController.Current.DeleteData(_info.Url);
                    _dialogResult = DialogResult.OK;
                }
                catch (GeneralException ex)
                {
                    ExceptionHelp.HandleException(this, "Answered", ex);
                    GTPUMessageBox.Show(_parent, null, ex.Message, "Delete data", MessageBoxIcon.Hand, MessageBoxButtons.OK);
                }
            }
            EventHandler closed = Closed;
            if (closed != null)
            {
                closed(this, EventArgs.Empty);
            }
        }
    }
}
