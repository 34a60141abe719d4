// Stand-in for the pendant SDK's input dialog (DRAVEVIO.Robotics.Tps.Windows.Forms): a GTPUMasterDialog with an information header above the main panel.
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// A GTPUMasterDialog whose main panel is topped by the InfoPanel, which holds four labels:
    /// a description, the item type with the current item beside it, and the action hint.
    /// The OK and Cancel items come from the base class (ActionItem, CancelItem).
    /// </summary>
    public class GTPUMasterDialog_Input1 : GTPUMasterDialog
    {
        private const int HeaderHeight = 93;

        private readonly Panel _infoPanel;
        private readonly Label _labelDescription;
        private readonly Label _labelItemType;
        private readonly Label _labelItem;
        private readonly Label _labelAction;

        public GTPUMasterDialog_Input1()
        {
            _labelDescription = NewLabel(new Rectangle(10, 2, 620, 22), TpsFont.Font10);
            _labelItemType = NewLabel(new Rectangle(10, 26, 180, 24), TpsFont.Font10);
            _labelItem = NewLabel(new Rectangle(195, 26, 435, 24), TpsFont.Font12b);
            _labelAction = NewLabel(new Rectangle(10, 54, 620, 36), TpsFont.Font10);

            _infoPanel = new Panel();
            _infoPanel.BackColor = Color.WhiteSmoke;
            _infoPanel.Controls.Add(_labelDescription);
            _infoPanel.Controls.Add(_labelItemType);
            _infoPanel.Controls.Add(_labelItem);
            _infoPanel.Controls.Add(_labelAction);
            SetHeader(_infoPanel, HeaderHeight);
        }

        protected Label LabelDescription
        {
            get { return _labelDescription; }
        }

        protected Label LabelItemType
        {
            get { return _labelItemType; }
        }

        /// <summary>The current item, shown beside LabelItemType.</summary>
        protected Label LabelItem
        {
            get { return _labelItem; }
        }

        protected Label LabelAction
        {
            get { return _labelAction; }
        }

        /// <summary>The header area that holds the four labels.</summary>
        protected Panel InfoPanel
        {
            get { return _infoPanel; }
        }

        private static Label NewLabel(Rectangle bounds, Font font)
        {
            Label label = new Label();
            label.Bounds = bounds;
            label.Font = font;
            label.TextAlign = ContentAlignment.MiddleLeft;
            return label;
        }
    }
}
