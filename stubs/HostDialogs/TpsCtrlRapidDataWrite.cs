// Stand-in for the host's "write RAPID data" dialog (DRAVEVIO.Robotics.Tps.Windows.Forms): writes a text into new data in the simulated controller.
using System;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Dcl.Simulation;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// ShowMe writes the text at once (the caller disposes this when Closed is raised): new data is
    /// created under the data's Name, ParentUrl, Local, Shared and SymbolType. Closed is raised
    /// before ShowMe returns, with DialogResult OK, or Cancel when the controller refused.
    /// </summary>
    public class TpsCtrlRapidDataWrite : IDisposable
    {
        private readonly RapidData _data;
        private readonly string _value;
        private readonly RapidData.ValueType _type;
        private DialogResult _dialogResult = DialogResult.None;

        public TpsCtrlRapidDataWrite(RapidData data, string value, RapidData.ValueType type)
        {
            _data = data;
            _value = value;
            _type = type;
        }

        public event EventHandler Closed;

        /// <summary>OK once written.</summary>
        public DialogResult DialogResult
        {
            get { return _dialogResult; }
        }

        public void ShowMe(Control parent)
        {
            try
            {
                SimController.Current.WriteData(_data, _value, _type);
                _dialogResult = DialogResult.OK;
            }
            catch (GeneralException ex)
            {
                _dialogResult = DialogResult.Cancel;
                ExceptionHelp.HandleException(this, "ShowMe", ex);
                GTPUMessageBox.Show(parent, null, ex.Message, "Write data", MessageBoxIcon.Hand, MessageBoxButtons.OK);
            }
            EventHandler closed = Closed;
            if (closed != null)
            {
                closed(this, EventArgs.Empty);
            }
        }

        public void Dispose()
        {
        }
    }
}
