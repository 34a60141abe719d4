using System;
using System.Drawing;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>
    /// One choice in a TpsJoggingPropertyBrowser: an image with its text, a tag holding the value
    /// it stands for, and its selected, pressed and enabled state.
    /// </summary>
    public class TpsJoggingPropertyBrowserItem
    {
        public Image image;

        public Image imageSelected;

        private string _itemText = string.Empty;

        private bool _selected;

        private bool _pressed;

        private bool _enabled = true;

        private object _tag;

        /// <summary>
        /// Raised when the user presses the item.
        /// </summary>
        public event TpsJoggingPropertyBrowserEventHandler TpsJoggingPropertyBrowserItemPressed;

        /// <summary>
        /// Raised when the item's look changes, so that its browser repaints.
        /// </summary>
        internal event EventHandler Changed;

        public string ItemText
        {
            get { return _itemText; }
            set { _itemText = value; OnChanged(); }
        }

        public bool Selected
        {
            get { return _selected; }
            set { _selected = value; OnChanged(); }
        }

        public bool Pressed
        {
            get { return _pressed; }
            set { _pressed = value; OnChanged(); }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; OnChanged(); }
        }

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        /// <summary>
        /// A press on an enabled item toggles its Selected and Pressed state and raises its event;
        /// a disabled item ignores it.
        /// </summary>
        internal void Press()
        {
            if (!_enabled)
            {
                return;
            }
            _selected = !_selected;
            _pressed = !_pressed;
            OnChanged();
            if (TpsJoggingPropertyBrowserItemPressed != null)
            {
                TpsJoggingPropertyBrowserItemPressed(this, new TpsJoggingPropertyBrowserEventArgs());
            }
        }

        private void OnChanged()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }
    }
}
