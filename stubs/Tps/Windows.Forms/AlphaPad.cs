// Stand-in for the pendant SDK's text-entry pad (DRAVEVIO.Robotics.Tps.Windows.Forms): a GTPUMasterDialog with a TextBox.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// A dialog to type a text. Text is the caption, SelectedText the initial text and then the
    /// result. OK or Cancel first sets DialogResult and raises Closing (e.Cancel = true keeps the
    /// pad open), then closes it and raises Closed.
    /// </summary>
    public class AlphaPad : GTPUMasterDialog
    {
        private readonly TextBox _textBox;

        public AlphaPad()
        {
            _textBox = new TextBox();
            _textBox.Font = TpsFont.Font18b;
            _textBox.Bounds = new Rectangle(20, 40, 600, 36);
            _textBox.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            MainPanel.Controls.Add(_textBox);
            ActionItemEnabled = true;
            CancelItemEnabled = true;
        }

        /// <summary>Raised before the pad closes; DialogResult already tells which button was pressed.</summary>
        public event CancelEventHandler Closing;

        /// <summary>The text in the entry field.</summary>
        public string SelectedText
        {
            get { return _textBox.Text; }
            set { _textBox.Text = value; }
        }

        protected override void ActionItem_Click(object sender, EventArgs e)
        {
            if (MayClose(DialogResult.OK))
            {
                base.ActionItem_Click(sender, e);
            }
        }

        protected override void CancelItem_Click(object sender, EventArgs e)
        {
            if (MayClose(DialogResult.Cancel))
            {
                base.CancelItem_Click(sender, e);
            }
        }

        private bool MayClose(DialogResult result)
        {
            DialogResult = result;
            CancelEventArgs args = new CancelEventArgs();
            CancelEventHandler closing = Closing;
            if (closing != null)
            {
                closing(this, args);
            }
            if (args.Cancel)
            {
                DialogResult = DialogResult.None;
                return false;
            }
            return true;
        }
    }
}
