// Stand-in for the host's RAPID data dialogs (DRAVEVIO.Robotics.Tps.Windows.Forms): the common base with labelled text fields and OK/Cancel.
using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Dcl.Simulation;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// An input dialog whose main panel holds labelled text fields. OK runs <see cref="Apply"/>;
    /// when that fails, the error is shown and the dialog stays open, otherwise it closes with OK.
    /// Cancel closes without a change.
    /// </summary>
    public abstract class TpsCtrlRapidDataDialog : GTPUMasterDialog_Input1
    {
        private TextBox _valueBox;
        private int _nextTop = 8;
        private RapidDataInfo _shownInfo;
        private RapidData.ValueType _shownType;

        protected TpsCtrlRapidDataDialog()
        {
            ActionItemEnabled = true;
            CancelItemEnabled = true;
        }

        /// <summary>The text of the value field (for the declaration dialog: the declaration text).</summary>
        public string ValueText
        {
            get { return _valueBox.Text; }
            set { _valueBox.Text = value; }
        }

        /// <summary>The value field, created by <see cref="AddValueField"/>.</summary>
        protected TextBox ValueBox
        {
            get { return _valueBox; }
        }

        /// <summary>Adds a caption and a text box below the fields added so far.</summary>
        protected TextBox AddField(string caption, int lines)
        {
            Label label = new Label();
            label.Text = caption;
            label.Font = TpsFont.Font12;
            label.Bounds = new Rectangle(10, _nextTop + 2, 110, 26);
            TextBox box = new TextBox();
            box.Font = TpsFont.Font12;
            box.Multiline = lines > 1;
            box.WordWrap = true;
            box.ScrollBars = lines > 1 ? ScrollBars.Vertical : ScrollBars.None;
            box.Bounds = new Rectangle(125, _nextTop, 500, 8 + 22 * lines);
            MainPanel.Controls.Add(label);
            MainPanel.Controls.Add(box);
            _nextTop = box.Bottom + 10;
            return box;
        }

        /// <summary>Adds the value field (see <see cref="ValueText"/>).</summary>
        protected void AddValueField(string caption, int lines)
        {
            _valueBox = AddField(caption, lines);
        }

        /// <summary>Shows the data's name in the header and its declaration or value text in the value field.</summary>
        protected void ShowData(RapidDataInfo info, RapidData.ValueType shown)
        {
            _shownInfo = info;
            _shownType = shown;
            LabelDescription.Text = info.ModuleUrl;
            LabelItemType.Text = info.DataType;
            LabelItem.Text = info.Name;
            using (RapidData data = new RapidData(info))
            {
                ValueText = data.Read(shown);
            }
        }

        /// <summary>Writes the value field back to the data shown by <see cref="ShowData"/>, as declaration or value text.</summary>
        protected void WriteShownData()
        {
            using (RapidData data = new RapidData(_shownInfo))
            {
                SimController.Current.WriteData(data, ValueText, _shownType);
            }
        }

        /// <summary>Does the dialog's work in the controller when OK is pressed; throws when it cannot.</summary>
        protected virtual void Apply()
        {
        }

        protected override void ActionItem_Click(object sender, EventArgs e)
        {
            try
            {
                Apply();
            }
            catch (Exception ex)
            {
                GTPUMessageBox.Show(this, null, ex.Message, Text, MessageBoxIcon.Hand, MessageBoxButtons.OK);
                return;
            }
            base.ActionItem_Click(sender, e);
        }
    }
}
