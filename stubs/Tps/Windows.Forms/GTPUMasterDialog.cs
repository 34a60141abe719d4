// Stand-in for the pendant SDK's full-area view/dialog (DRAVEVIO.Robotics.Tps.Windows.Forms): title strip, main panel and command bar on a WinForms Control.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// A 640x390 view or dialog: a title strip (Icon and Text) at the top, the MainPanel in the
    /// middle and a command bar at the bottom that shows the Menu's items followed by the OK and
    /// Cancel items. ShowMe lays it over a parent control; OK and Cancel take it off again and
    /// raise Closed.
    /// </summary>
    public class GTPUMasterDialog : Control
    {
        private const int TitleHeight = 33;
        private const int BarHeight = 40;

        /// <summary>Dialogs currently laid over a parent by ShowMe, oldest first.</summary>
        private static readonly List<GTPUMasterDialog> _shownDialogs = new List<GTPUMasterDialog>();

        private readonly Panel _titlePanel;
        private readonly PictureBox _titleIcon;
        private readonly Label _titleText;
        private readonly Panel _mainPanel;
        private readonly Panel _commandBar;
        private readonly MenuItem _actionItem;
        private readonly MenuItem _cancelItem;
        private readonly Dictionary<MenuItem, System.Windows.Forms.Button> _barButtons = new Dictionary<MenuItem, System.Windows.Forms.Button>();
        private ContextMenuStrip _popUpMenu;
        private Control _header;
        private int _headerHeight;
        private MainMenu _menu;
        private bool _actionItemEnabled;
        private bool _cancelItemEnabled;
        private Image _icon;
        private DialogResult _dialogResult = DialogResult.None;

        public GTPUMasterDialog()
        {
            BackColor = Color.White;

            _titleIcon = new PictureBox();
            _titleIcon.SizeMode = PictureBoxSizeMode.Zoom;
            _titleIcon.Bounds = new Rectangle(3, 2, 28, 28);
            _titleText = new Label();
            _titleText.Font = TpsFont.Font12b;
            _titleText.TextAlign = ContentAlignment.MiddleLeft;
            _titleText.Bounds = new Rectangle(36, 0, 600, TitleHeight);
            _titleText.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            _titlePanel = new Panel();
            _titlePanel.BackColor = Color.Gainsboro;
            _titlePanel.Controls.Add(_titleIcon);
            _titlePanel.Controls.Add(_titleText);

            _mainPanel = new Panel();
            _mainPanel.BackColor = Color.White;

            _commandBar = new Panel();
            _commandBar.BackColor = Color.DimGray;

            _actionItem = new MenuItem();
            _actionItem.Text = "OK";
            _actionItem.Click += delegate(object sender, EventArgs e) { ActionItem_Click(sender, e); };
            _cancelItem = new MenuItem();
            _cancelItem.Text = "Cancel";
            _cancelItem.Click += delegate(object sender, EventArgs e) { CancelItem_Click(sender, e); };

            Controls.Add(_titlePanel);
            Controls.Add(_mainPanel);
            Controls.Add(_commandBar);

            Size = new Size(640, 390);
            LayoutParts();
            // The handle exists from here on, so Invoke works in the constructors of derived views.
            CreateHandle();
        }

        /// <summary>Raised when OK or Cancel has closed the dialog.</summary>
        public event EventHandler Closed;

        /// <summary>The image in the title strip.</summary>
        public Image Icon
        {
            get { return _icon; }
            set { _icon = value; _titleIcon.Image = value; }
        }

        /// <summary>The items of the command bar (left part). Setting it rebuilds the bar.</summary>
        public MainMenu Menu
        {
            get { return _menu; }
            set
            {
                if (_menu != null)
                {
                    _menu.MenuItems.Changed -= MenuItems_Changed;
                }
                _menu = value;
                if (_menu != null)
                {
                    _menu.MenuItems.Changed += MenuItems_Changed;
                }
                RebuildCommandBar();
            }
        }

        /// <summary>OK once closed through the OK item, Cancel through the Cancel item.</summary>
        public DialogResult DialogResult
        {
            get { return _dialogResult; }
            protected set { _dialogResult = value; }
        }

        /// <summary>The OK item; shown at the right of the command bar while ActionItemEnabled.</summary>
        public MenuItem ActionItem
        {
            get { return _actionItem; }
        }

        /// <summary>The Cancel item; shown at the right of the command bar while CancelItemEnabled.</summary>
        public MenuItem CancelItem
        {
            get { return _cancelItem; }
        }

        protected bool ActionItemEnabled
        {
            get { return _actionItemEnabled; }
            set { _actionItemEnabled = value; RebuildCommandBar(); }
        }

        protected bool CancelItemEnabled
        {
            get { return _cancelItemEnabled; }
            set { _cancelItemEnabled = value; RebuildCommandBar(); }
        }

        /// <summary>The area between the title (and header) and the command bar.</summary>
        protected Panel MainPanel
        {
            get { return _mainPanel; }
        }

        /// <summary>The newest dialog that is still laid over a parent, or null.</summary>
        internal static GTPUMasterDialog LastShown
        {
            get
            {
                for (int i = _shownDialogs.Count - 1; i >= 0; i--)
                {
                    GTPUMasterDialog dialog = _shownDialogs[i];
                    if (!dialog.IsDisposed && dialog.Parent != null)
                    {
                        return dialog;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Lays the dialog over the parent (whole client area, in front) and returns at once.
        /// </summary>
        public void ShowMe(Control parent)
        {
            _dialogResult = DialogResult.None;
            Location = Point.Empty;
            Size = parent.ClientSize;
            parent.Controls.Add(this);
            Visible = true;
            BringToFront();
            _shownDialogs.Remove(this);
            _shownDialogs.Add(this);
        }

        /// <summary>Sets DialogResult to OK, takes the dialog off its parent and raises Closed.</summary>
        protected virtual void ActionItem_Click(object sender, EventArgs e)
        {
            CloseWith(DialogResult.OK);
        }

        /// <summary>Sets DialogResult to Cancel, takes the dialog off its parent and raises Closed.</summary>
        protected virtual void CancelItem_Click(object sender, EventArgs e)
        {
            CloseWith(DialogResult.Cancel);
        }

        /// <summary>Puts a header control (used by GTPUMasterDialog_Input1) between title and main panel.</summary>
        internal void SetHeader(Control header, int height)
        {
            _header = header;
            _headerHeight = height;
            Controls.Add(header);
            LayoutParts();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (_titleText != null)
            {
                _titleText.Text = Text;
            }
            base.OnTextChanged(e);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            LayoutParts();
            base.OnLayout(levent);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _shownDialogs.Remove(this);
                if (_menu != null)
                {
                    _menu.MenuItems.Changed -= MenuItems_Changed;
                }
                foreach (KeyValuePair<MenuItem, System.Windows.Forms.Button> pair in _barButtons)
                {
                    pair.Key.Changed -= MenuItem_Changed;
                    pair.Value.Dispose();
                }
                _barButtons.Clear();
                if (_popUpMenu != null)
                {
                    _popUpMenu.Dispose();
                    _popUpMenu = null;
                }
            }
            base.Dispose(disposing);
        }

        private void CloseWith(DialogResult result)
        {
            _dialogResult = result;
            if (Parent != null)
            {
                Parent.Controls.Remove(this);
            }
            _shownDialogs.Remove(this);
            EventHandler closed = Closed;
            if (closed != null)
            {
                closed(this, EventArgs.Empty);
            }
        }

        private void LayoutParts()
        {
            if (_titlePanel == null || _commandBar == null)
            {
                return;
            }
            int width = ClientSize.Width;
            int height = ClientSize.Height;
            _titlePanel.Bounds = new Rectangle(0, 0, width, TitleHeight);
            int top = TitleHeight;
            if (_header != null)
            {
                _header.Bounds = new Rectangle(0, top, width, _headerHeight);
                top += _headerHeight;
            }
            _commandBar.Bounds = new Rectangle(0, height - BarHeight, width, BarHeight);
            _mainPanel.Bounds = new Rectangle(0, top, width, Math.Max(0, height - BarHeight - top));
            ArrangeCommandBar();
        }

        private void MenuItems_Changed(object sender, EventArgs e)
        {
            RebuildCommandBar();
        }

        private void MenuItem_Changed(object sender, EventArgs e)
        {
            MenuItem item = (MenuItem)sender;
            System.Windows.Forms.Button button;
            if (_barButtons.TryGetValue(item, out button))
            {
                UpdateButton(item, button);
            }
            RebuildCommandBar();
        }

        /// <summary>Shows the Menu's items from the left, then OK and Cancel at the right end.</summary>
        private void RebuildCommandBar()
        {
            if (IsDisposed || _commandBar == null)
            {
                return;
            }
            _commandBar.SuspendLayout();
            _commandBar.Controls.Clear();
            if (_menu != null)
            {
                foreach (MenuItem item in _menu.MenuItems)
                {
                    if (item.Text != "-")
                    {
                        _commandBar.Controls.Add(ButtonFor(item));
                    }
                }
            }
            if (_actionItemEnabled)
            {
                _commandBar.Controls.Add(ButtonFor(_actionItem));
            }
            if (_cancelItemEnabled)
            {
                _commandBar.Controls.Add(ButtonFor(_cancelItem));
            }
            ArrangeCommandBar();
            _commandBar.ResumeLayout();
        }

        private void ArrangeCommandBar()
        {
            int x = 0;
            if (_menu != null)
            {
                foreach (MenuItem item in _menu.MenuItems)
                {
                    if (item.Text == "-")
                    {
                        x += 8;
                        continue;
                    }
                    System.Windows.Forms.Button button;
                    if (_barButtons.TryGetValue(item, out button))
                    {
                        button.Bounds = new Rectangle(x, 0, item.Width, BarHeight);
                        x += item.Width;
                    }
                }
            }
            int right = _commandBar.Width;
            if (_cancelItemEnabled && _barButtons.ContainsKey(_cancelItem))
            {
                right -= _cancelItem.Width;
                _barButtons[_cancelItem].Bounds = new Rectangle(right, 0, _cancelItem.Width, BarHeight);
            }
            if (_actionItemEnabled && _barButtons.ContainsKey(_actionItem))
            {
                right -= _actionItem.Width;
                _barButtons[_actionItem].Bounds = new Rectangle(right, 0, _actionItem.Width, BarHeight);
            }
        }

        private System.Windows.Forms.Button ButtonFor(MenuItem item)
        {
            System.Windows.Forms.Button button;
            if (!_barButtons.TryGetValue(item, out button))
            {
                button = new System.Windows.Forms.Button();
                button.FlatStyle = FlatStyle.Flat;
                button.Font = TpsFont.Font10b;
                button.Click += delegate(object sender, EventArgs e) { BarButton_Click(item, button); };
                item.Changed += MenuItem_Changed;
                _barButtons.Add(item, button);
                UpdateButton(item, button);
            }
            return button;
        }

        private static void UpdateButton(MenuItem item, System.Windows.Forms.Button button)
        {
            button.Text = item.Text;
            button.Enabled = item.Enabled;
            Image image = item.Pressed && item.ImageSelected != null ? item.ImageSelected : item.Image;
            button.Image = image;
            button.ImageAlign = item.Text.Length > 0 ? ContentAlignment.MiddleLeft : ContentAlignment.MiddleCenter;
            button.BackColor = item.Toggle && item.Pressed ? Color.LightSteelBlue : Color.WhiteSmoke;
        }

        private void BarButton_Click(MenuItem item, System.Windows.Forms.Button button)
        {
            item.PerformClick();
            if (item.Enabled && item.MenuItems.Count > 0 && !IsDisposed && !button.IsDisposed)
            {
                ShowPopUp(item, button);
            }
        }

        /// <summary>Opens the sub-items of an item as a pop-up menu above its button.</summary>
        private void ShowPopUp(MenuItem item, System.Windows.Forms.Button button)
        {
            if (_popUpMenu == null)
            {
                _popUpMenu = new ContextMenuStrip();
            }
            _popUpMenu.Items.Clear();
            foreach (MenuItem sub in item.MenuItems)
            {
                if (sub.Text == "-")
                {
                    _popUpMenu.Items.Add(new ToolStripSeparator());
                    continue;
                }
                MenuItem subItem = sub;
                ToolStripMenuItem entry = new ToolStripMenuItem(sub.Text);
                entry.Enabled = sub.Enabled;
                entry.Click += delegate(object sender, EventArgs e) { subItem.PerformClick(); };
                _popUpMenu.Items.Add(entry);
            }
            _popUpMenu.Show(button, new Point(0, 0), ToolStripDropDownDirection.AboveRight);
        }
    }
}
