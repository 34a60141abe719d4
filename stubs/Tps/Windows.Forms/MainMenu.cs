// Stand-in for the pendant SDK's command-bar menu (DRAVEVIO.Robotics.Tps.Windows.Forms): MainMenu, MenuItem and their item list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// The menu a GTPUMasterDialog shows in its command bar.
    /// </summary>
    public class MainMenu
    {
        private readonly MenuItemCollection _menuItems = new MenuItemCollection();

        public MainMenu()
        {
        }

        /// <summary>The items shown as command-bar buttons, in order.</summary>
        public MenuItemCollection MenuItems
        {
            get { return _menuItems; }
        }
    }

    /// <summary>
    /// One command-bar button, or one entry of a pop-up menu when it belongs to another item.
    /// A Text of "-" is a separator.
    /// </summary>
    public class MenuItem : IDisposable
    {
        private readonly MenuItemCollection _menuItems = new MenuItemCollection();
        private string _text = string.Empty;
        private bool _enabled = true;
        private int _width = 106;
        private bool _toggle;
        private bool _pressed;
        private Image _image;
        private Image _imageSelected;

        public MenuItem()
        {
        }

        /// <summary>Raised when the item is pressed.</summary>
        public event EventHandler Click;

        /// <summary>Raised before the pop-up menu of the sub-items opens.</summary>
        public event EventHandler PopUp;

        /// <summary>Raised when anything the command bar shows changes.</summary>
        internal event EventHandler Changed;

        public string Text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; OnChanged(); }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; OnChanged(); }
        }

        /// <summary>Width of the command-bar button in pixels.</summary>
        public int Width
        {
            get { return _width; }
            set { _width = value; OnChanged(); }
        }

        /// <summary>A toggle item flips Pressed on every press.</summary>
        public bool Toggle
        {
            get { return _toggle; }
            set { _toggle = value; OnChanged(); }
        }

        public bool Pressed
        {
            get { return _pressed; }
        }

        public Image Image
        {
            get { return _image; }
            set { _image = value; OnChanged(); }
        }

        /// <summary>Image shown while a toggle item is pressed.</summary>
        public Image ImageSelected
        {
            get { return _imageSelected; }
            set { _imageSelected = value; OnChanged(); }
        }

        /// <summary>Sub-items, shown as a pop-up menu when the item is pressed.</summary>
        public MenuItemCollection MenuItems
        {
            get { return _menuItems; }
        }

        /// <summary>
        /// Presses the item as its button does: nothing when disabled; a toggle item flips Pressed;
        /// raises Click, then PopUp when the item has sub-items.
        /// </summary>
        public void PerformClick()
        {
            if (!_enabled)
            {
                return;
            }
            if (_toggle)
            {
                _pressed = !_pressed;
                OnChanged();
            }
            EventHandler click = Click;
            if (click != null)
            {
                click(this, EventArgs.Empty);
            }
            if (_menuItems.Count > 0)
            {
                EventHandler popUp = PopUp;
                if (popUp != null)
                {
                    popUp(this, EventArgs.Empty);
                }
            }
        }

        public void Dispose()
        {
            Click = null;
            PopUp = null;
            Changed = null;
        }

        private void OnChanged()
        {
            EventHandler changed = Changed;
            if (changed != null)
            {
                changed(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// An ordered list of menu items. Adding an item twice keeps one; removing an absent item does nothing.
    /// </summary>
    public class MenuItemCollection : IEnumerable<MenuItem>
    {
        private readonly List<MenuItem> _items = new List<MenuItem>();

        /// <summary>Raised when an item is added or removed.</summary>
        internal event EventHandler Changed;

        public int Count
        {
            get { return _items.Count; }
        }

        public MenuItem this[int index]
        {
            get { return _items[index]; }
        }

        public void Add(MenuItem item)
        {
            if (item == null || _items.Contains(item))
            {
                return;
            }
            _items.Add(item);
            OnChanged();
        }

        public void Remove(MenuItem item)
        {
            if (_items.Remove(item))
            {
                OnChanged();
            }
        }

        public bool Contains(MenuItem item)
        {
            return _items.Contains(item);
        }

        public IEnumerator<MenuItem> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        private void OnChanged()
        {
            EventHandler changed = Changed;
            if (changed != null)
            {
                changed(this, EventArgs.Empty);
            }
        }
    }
}
