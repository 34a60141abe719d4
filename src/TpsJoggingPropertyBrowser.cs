/*
 * Draws a custom-painted row of items, laid out left to right from (OffsetX, OffsetY), and turns a
 * mouse press into a call to the item under the pointer. Each item is as wide as its image (64 if
 * it has none), neighbours are ItemPaddingX apart, and a 40-pixel text band sits under each image.
 * Positions are not cached: GetItemBounds recomputes them for both hit testing and painting, so
 * the two always agree. The private ItemCollection subscribes the browser to each item's Changed
 * event, so a change to an item's text or state repaints the control. On dispose, the browser
 * disposes the images of the items still in its collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>
    /// Shows its items in one row, each as an image with its text under it, and passes a press on
    /// an item to that item.
    /// </summary>
    public class TpsJoggingPropertyBrowser : Control
    {
        /// <summary>
        /// Height of the text band under each image; it is also the whole height of an item that
        /// has no image.
        /// </summary>
        private const int TextHeight = 40;

        private ItemCollection _items;

        private Color _borderColor = Color.Black;

        private Color _disabledColor = Color.White;

        private int _itemPaddingX;

        private int _offsetX;

        private int _offsetY;

        private bool _selectionVisible;

        public TpsJoggingPropertyBrowser()
        {
            _items = new ItemCollection(this);
            // With UserPaint, all drawing happens in OnPaint, and double buffering keeps the
            // frequent repaints caused by item changes from flickering.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
        }

        public Collection<TpsJoggingPropertyBrowserItem> TpsJoggingPropertyBrowserItems
        {
            get { return _items; }
        }

        /// <summary>
        /// The appearance properties are write-only, and each setter invalidates so the next paint
        /// uses the new value.
        /// </summary>
        public Color BorderColor
        {
            set { _borderColor = value; Invalidate(); }
        }

        public Color DisabledColor
        {
            set { _disabledColor = value; Invalidate(); }
        }

        public int ItemPaddingX
        {
            set { _itemPaddingX = value; Invalidate(); }
        }

        public int OffsetX
        {
            set { _offsetX = value; Invalidate(); }
        }

        public int OffsetY
        {
            set { _offsetY = value; Invalidate(); }
        }

        public bool SelectionVisible
        {
            set { _selectionVisible = value; Invalidate(); }
        }

        /// <summary>
        /// The area of the item at the given index: its image with the text under it.
        /// </summary>
        private Rectangle GetItemBounds(int index)
        {
            // The x position is summed from the start on every call, e.g. OffsetX 10, padding 20
            // and 48-pixel images give x = 10, 78, 146 for items 0, 1, 2.
            int x = _offsetX;
            for (int i = 0; i < index; i++)
            {
                x += ItemWidth(_items[i]) + _itemPaddingX;
            }
            TpsJoggingPropertyBrowserItem item = _items[index];
            // The bounds include the text band, so an item with no image is 64 wide and 40 tall,
            // and a press on an item's text also hits that item.
            int imageHeight = item.image != null ? item.image.Height : 0;
            return new Rectangle(x, _offsetY, ItemWidth(item), imageHeight + TextHeight);
        }

        private static int ItemWidth(TpsJoggingPropertyBrowserItem item)
        {
            return item.image != null ? item.image.Width : 64;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // The first item whose bounds contain the point is pressed; a press in the padding, or
            // below the text band, reaches no item.
            for (int i = 0; i < _items.Count; i++)
            {
                if (GetItemBounds(i).Contains(e.Location))
                {
                    // Press does nothing for a disabled item, and otherwise toggles it; the
                    // repaint comes through the item's Changed event.
                    _items[i].Press();
                    return;
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            for (int i = 0; i < _items.Count; i++)
            {
                TpsJoggingPropertyBrowserItem item = _items[i];
                Rectangle bounds = GetItemBounds(i);
                // The selected image is used only when the item is selected and has one; otherwise
                // the normal image is drawn.
                Image image = item.Selected && item.imageSelected != null ? item.imageSelected : item.image;
                // A disabled item first gets its whole bounds, image and text band, filled with
                // DisabledColor.
                if (!item.Enabled)
                {
                    using (SolidBrush brush = new SolidBrush(_disabledColor))
                    {
                        g.FillRectangle(brush, bounds);
                    }
                }
                if (image != null)
                {
                    if (item.Enabled)
                    {
                        // The image is drawn at its natural size at the top-left of the item's
                        // bounds.
                        g.DrawImage(image, bounds.X, bounds.Y, image.Width, image.Height);
                    }
                    else
                    {
                        // ControlPaint.DrawImageDisabled draws a greyed version of the image
                        // against the given background colour.
                        ControlPaint.DrawImageDisabled(g, image, bounds.X, bounds.Y, _disabledColor);
                    }
                }
                // The text band spreads half the padding to each side, so neighbouring bands touch
                // without overlapping, e.g. x 10, width 48 and padding 20 give a band from 0 to
                // 68, and the next item's band starts at 68.
                Rectangle textBounds = new Rectangle(bounds.X - _itemPaddingX / 2, bounds.Bottom - TextHeight, bounds.Width + _itemPaddingX, TextHeight);
                TextRenderer.DrawText(g, item.ItemText, Font, textBounds, item.Enabled ? ForeColor : SystemColors.GrayText,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.Top | TextFormatFlags.WordBreak);
                // The frame is drawn 4 px outside the item on each side and inset 1 px from its
                // top and bottom, with a 2-pixel pen.
                if (_selectionVisible && item.Selected)
                {
                    using (Pen pen = new Pen(_borderColor, 2))
                    {
                        g.DrawRectangle(pen, bounds.X - 4, bounds.Y + 1, bounds.Width + 8, bounds.Height - 2);
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only items still in the collection have their images disposed here; items
                // removed earlier keep theirs.
                foreach (TpsJoggingPropertyBrowserItem item in _items)
                {
                    if (item.image != null)
                    {
                        item.image.Dispose();
                    }
                    if (item.imageSelected != null)
                    {
                        item.imageSelected.Dispose();
                    }
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Shared handler for every item in the collection; any change repaints the whole control.
        /// </summary>
        private void Item_Changed(object sender, EventArgs e)
        {
            Invalidate();
        }

        /// <summary>
        /// The browser's items; a change repaints the browser. An insert past the end appends.
        /// </summary>
        private class ItemCollection : Collection<TpsJoggingPropertyBrowserItem>
        {
            private TpsJoggingPropertyBrowser _owner;

            internal ItemCollection(TpsJoggingPropertyBrowser owner)
            {
                _owner = owner;
            }

            protected override void InsertItem(int index, TpsJoggingPropertyBrowserItem item)
            {
                base.InsertItem(Math.Min(index, Count), item);
                // Subscribing ties this item's later changes to a repaint of the browser.
                item.Changed += _owner.Item_Changed;
                _owner.Invalidate();
            }

            protected override void SetItem(int index, TpsJoggingPropertyBrowserItem item)
            {
                // The old item is unsubscribed before it is replaced, so it no longer repaints
                // this browser.
                this[index].Changed -= _owner.Item_Changed;
                base.SetItem(index, item);
                item.Changed += _owner.Item_Changed;
                _owner.Invalidate();
            }

            protected override void RemoveItem(int index)
            {
                // The handler is detached before removal, while the item can still be read at this
                // index.
                this[index].Changed -= _owner.Item_Changed;
                base.RemoveItem(index);
                _owner.Invalidate();
            }

            protected override void ClearItems()
            {
                // Every item is unsubscribed first, because base.ClearItems gives no per-item
                // callback.
                foreach (TpsJoggingPropertyBrowserItem item in this)
                {
                    item.Changed -= _owner.Item_Changed;
                }
                base.ClearItems();
                _owner.Invalidate();
            }
        }
    }
}
