// Stand-in for the pendant SDK's combo box (DRAVEVIO.Robotics.Tps.Windows.Forms): wraps the WinForms ComboBox.
using System;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// A drop-down list. Setting SelectedIndex or SelectedItem to another entry raises SelectedIndexChanged.
    /// </summary>
    public class ComboBox : Control
    {
        private readonly System.Windows.Forms.ComboBox _box;

        public ComboBox()
        {
            _box = new System.Windows.Forms.ComboBox();
            _box.DropDownStyle = ComboBoxStyle.DropDownList;
            _box.Dock = DockStyle.Fill;
            _box.SelectedIndexChanged += delegate(object sender, EventArgs e) { OnSelectedIndexChanged(e); };
            Controls.Add(_box);
        }

        public event EventHandler SelectedIndexChanged;

        public System.Windows.Forms.ComboBox.ObjectCollection Items
        {
            get { return _box.Items; }
        }

        public int SelectedIndex
        {
            get { return _box.SelectedIndex; }
            set { _box.SelectedIndex = value; }
        }

        public object SelectedItem
        {
            get { return _box.SelectedItem; }
            set { _box.SelectedItem = value; }
        }

        protected virtual void OnSelectedIndexChanged(EventArgs e)
        {
            EventHandler handler = SelectedIndexChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
