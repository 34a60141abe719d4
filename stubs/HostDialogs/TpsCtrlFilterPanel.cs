// Stand-in for the host's symbol filter panel (DRAVEVIO.Robotics.Tps.Windows.Forms): a scope choice, a filter text and a Filter button.
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// Which modules a symbol search covers: No = all, SystemModule = system modules only,
    /// InstalledModule = the task's (program) modules only.
    /// </summary>
    public enum ScopeFilter
    {
        No,
        SystemModule,
        InstalledModule
    }

    /// <summary>
    /// A panel with one radio button per ScopeFilter, a filter text box and a Filter button that
    /// raises FilterButtonClick.
    /// </summary>
    public class TpsCtrlFilterPanel : Control
    {
        private readonly RadioButton[] _scopeButtons;
        private readonly TextBox _filterBox;
        private readonly System.Windows.Forms.Button _filterButton;

        public TpsCtrlFilterPanel()
        {
            Size = new Size(640, 96);
            BackColor = Color.Gainsboro;

            Label scopeLabel = new Label();
            scopeLabel.Text = "Scope:";
            scopeLabel.Font = TpsFont.Font12;
            scopeLabel.Bounds = new Rectangle(10, 10, 80, 26);
            Controls.Add(scopeLabel);

            string[] scopeTexts = { "All modules", "System modules", "Task modules" };
            _scopeButtons = new RadioButton[scopeTexts.Length];
            for (int i = 0; i < scopeTexts.Length; i++)
            {
                RadioButton button = new RadioButton();
                button.Text = scopeTexts[i];
                button.Font = TpsFont.Font12;
                button.Bounds = new Rectangle(95 + 175 * i, 8, 170, 30);
                Controls.Add(button);
                _scopeButtons[i] = button;
            }
            _scopeButtons[(int)ScopeFilter.No].Checked = true;

            Label filterLabel = new Label();
            filterLabel.Text = "Filter:";
            filterLabel.Font = TpsFont.Font12;
            filterLabel.Bounds = new Rectangle(10, 54, 80, 26);
            Controls.Add(filterLabel);

            _filterBox = new TextBox();
            _filterBox.Font = TpsFont.Font12;
            _filterBox.Bounds = new Rectangle(95, 52, 380, 30);
            Controls.Add(_filterBox);

            _filterButton = new System.Windows.Forms.Button();
            _filterButton.Text = "Filter";
            _filterButton.Font = TpsFont.Font12b;
            _filterButton.Bounds = new Rectangle(500, 46, 120, 40);
            _filterButton.Click += delegate(object sender, EventArgs e) { PerformFilterClick(); };
            Controls.Add(_filterButton);
        }

        /// <summary>Raised by the Filter button.</summary>
        public event EventHandler FilterButtonClick;

        /// <summary>The checked scope button.</summary>
        public ScopeFilter ActiveScopeFilter
        {
            get
            {
                for (int i = 0; i < _scopeButtons.Length; i++)
                {
                    if (_scopeButtons[i].Checked)
                    {
                        return (ScopeFilter)i;
                    }
                }
                return ScopeFilter.No;
            }
            set { _scopeButtons[(int)value].Checked = true; }
        }

        /// <summary>The text of the filter box.</summary>
        public string FilterString
        {
            get { return _filterBox.Text; }
            set { _filterBox.Text = value ?? string.Empty; }
        }

        /// <summary>
        /// The regular expression for the names that start with the filter text (case is ignored by
        /// the search); "" (all names) when the text is empty.
        /// </summary>
        public string CreateRegExp()
        {
            string text = FilterString.Trim();
            return text.Length == 0 ? string.Empty : "^" + Regex.Escape(text);
        }

        /// <summary>Does what the Filter button does: raises FilterButtonClick.</summary>
        public void PerformFilterClick()
        {
            EventHandler handler = FilterButtonClick;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
