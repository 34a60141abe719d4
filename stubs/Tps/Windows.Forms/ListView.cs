// Stand-in for the pendant SDK's list view (DRAVEVIO.Robotics.Tps.Windows.Forms): wraps the WinForms ListView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>Order used by ListView.Sort.</summary>
    public enum SortOrder
    {
        None,
        Ascending
    }

    /// <summary>
    /// A touch list: one selected row at most (SelectedIndex, -1 for none). A tap on an enabled
    /// row selects it and raises ItemActivate and Click; a tap on a disabled row does nothing;
    /// holding a row for a second raises TapAndHold.
    /// </summary>
    public class ListView : Control
    {
        private const int CounterHeight = 18;

        private readonly System.Windows.Forms.ListView _list;
        private readonly Label _counter;
        private readonly ListViewItemCollection _items;
        private readonly ColumnHeaderCollection _columns;
        private readonly Timer _holdTimer;
        private int _selectedIndex = -1;
        private bool _showSelection;
        private bool _showNumberOfItems;
        private SortOrder _sorting = SortOrder.None;
        private int _holdIndex = -1;
        private bool _holdRaised;

        public ListView()
        {
            _list = new System.Windows.Forms.ListView();
            _list.MultiSelect = false;
            _list.FullRowSelect = true;
            _list.HideSelection = false;
            _list.View = System.Windows.Forms.View.List;
            _list.MouseDown += List_MouseDown;
            _list.MouseUp += List_MouseUp;
            _list.DoubleClick += delegate(object sender, EventArgs e) { OnDoubleClick(e); };

            _counter = new Label();
            _counter.TextAlign = ContentAlignment.MiddleRight;
            _counter.Visible = false;

            _holdTimer = new Timer();
            _holdTimer.Interval = 1000;
            _holdTimer.Tick += HoldTimer_Tick;

            _items = new ListViewItemCollection(this);
            _columns = new ColumnHeaderCollection(_list);

            Controls.Add(_list);
            Controls.Add(_counter);
        }

        /// <summary>Raised when the user taps an enabled row (after it is selected).</summary>
        public event EventHandler ItemActivate;

        /// <summary>Raised when the user holds an enabled row (after it is selected).</summary>
        public event EventHandler TapAndHold;

        public System.Windows.Forms.View View
        {
            get { return _list.View; }
            set { _list.View = value; }
        }

        /// <summary>Kept for the caller; this list has no scroll buttons of its own.</summary>
        public bool SelectionEnabledOverScrollbuttons { get; set; }

        /// <summary>Shows "selected/count" under the list.</summary>
        public bool ShowNumberOfItems
        {
            get { return _showNumberOfItems; }
            set { _showNumberOfItems = value; _counter.Visible = value; UpdateCounter(); PerformLayout(); }
        }

        /// <summary>Highlights the selected row.</summary>
        public bool ShowSelection
        {
            get { return _showSelection; }
            set { _showSelection = value; SyncSelection(); }
        }

        public SortOrder Sorting
        {
            get { return _sorting; }
            set { _sorting = value; }
        }

        public ImageList SmallImageList
        {
            get { return _list.SmallImageList; }
            set { _list.SmallImageList = value; }
        }

        public ImageList LargeImageList
        {
            get { return _list.LargeImageList; }
            set { _list.LargeImageList = value; }
        }

        public ListViewItemCollection Items
        {
            get { return _items; }
        }

        public ColumnHeaderCollection Columns
        {
            get { return _columns; }
        }

        /// <summary>Index of the selected row, -1 for none.</summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (value < -1 || value >= _items.Count)
                {
                    throw new ArgumentOutOfRangeException("value", value, "No such item.");
                }
                _selectedIndex = value;
                SyncSelection();
            }
        }

        public ListViewItem SelectedItem
        {
            get { return _selectedIndex < 0 ? null : _items[_selectedIndex]; }
        }

        /// <summary>Sorts the rows by Text when Sorting is Ascending; the selected item stays selected.</summary>
        public void Sort()
        {
            if (_sorting == SortOrder.None)
            {
                return;
            }
            ListViewItem selected = SelectedItem;
            _items.Reorder(_items.OrderBy(item => item.Text, StringComparer.CurrentCulture).ToList());
            _selectedIndex = selected == null ? -1 : _items.IndexOf(selected);
            SyncSelection();
        }

        public void EnsureVisible(int index)
        {
            // Mono's list cannot scroll while it has no height yet.
            if (_list.ClientSize.Height > 0)
            {
                _list.EnsureVisible(index);
            }
        }

        /// <summary>
        /// Taps a row as a finger does: an enabled row becomes selected, then ItemActivate and Click
        /// are raised; a disabled row is ignored (test support).
        /// </summary>
        public void Tap(int index)
        {
            if (index < 0 || index >= _items.Count)
            {
                throw new ArgumentOutOfRangeException("index", index, "No such item.");
            }
            if (!_items[index].Enabled)
            {
                SyncSelection();
                return;
            }
            SelectedIndex = index;
            OnItemActivate(EventArgs.Empty);
            OnClick(EventArgs.Empty);
        }

        protected virtual void OnItemActivate(EventArgs e)
        {
            EventHandler handler = ItemActivate;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnTapAndHold(EventArgs e)
        {
            EventHandler handler = TapAndHold;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            int counter = _showNumberOfItems ? CounterHeight : 0;
            _list.Bounds = new Rectangle(0, 0, ClientSize.Width, Math.Max(0, ClientSize.Height - counter));
            _counter.Bounds = new Rectangle(0, ClientSize.Height - CounterHeight, ClientSize.Width, CounterHeight);
            base.OnLayout(levent);
        }

        protected override void OnForeColorChanged(EventArgs e)
        {
            _list.ForeColor = ForeColor;
            base.OnForeColorChanged(e);
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            _list.BackColor = BackColor;
            base.OnBackColorChanged(e);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            _list.Font = Font;
            base.OnFontChanged(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _holdTimer.Dispose();
            }
            base.Dispose(disposing);
        }

        internal System.Windows.Forms.ListView InnerList
        {
            get { return _list; }
        }

        /// <summary>Called by the item list after a change.</summary>
        internal void ItemsChanged(ListViewItem pendingSelection)
        {
            if (_selectedIndex >= _items.Count)
            {
                _selectedIndex = -1;
            }
            if (pendingSelection != null)
            {
                _selectedIndex = _items.IndexOf(pendingSelection);
            }
            SyncSelection();
        }

        /// <summary>Shows the selection state in the WinForms list and the counter.</summary>
        private void SyncSelection()
        {
            for (int i = 0; i < _items.Count; i++)
            {
                bool selected = _showSelection && i == _selectedIndex;
                if (_items[i].Inner.Selected != selected)
                {
                    _items[i].Inner.Selected = selected;
                }
            }
            UpdateCounter();
        }

        private void UpdateCounter()
        {
            _counter.Text = string.Format("{0}/{1}", _selectedIndex + 1, _items.Count);
        }

        private int IndexAt(Point point)
        {
            System.Windows.Forms.ListViewItem hit = _list.GetItemAt(point.X, point.Y);
            if (hit == null && _list.View == System.Windows.Forms.View.Details)
            {
                foreach (System.Windows.Forms.ListViewItem inner in _list.Items)
                {
                    Rectangle bounds = inner.Bounds;
                    if (point.Y >= bounds.Top && point.Y < bounds.Bottom)
                    {
                        hit = inner;
                        break;
                    }
                }
            }
            return hit == null ? -1 : _items.IndexOf((ListViewItem)hit.Tag);
        }

        private void List_MouseDown(object sender, MouseEventArgs e)
        {
            _holdRaised = false;
            _holdIndex = e.Button == MouseButtons.Left ? IndexAt(e.Location) : -1;
            if (_holdIndex >= 0 && _items[_holdIndex].Enabled)
            {
                _holdTimer.Start();
            }
        }

        private void List_MouseUp(object sender, MouseEventArgs e)
        {
            _holdTimer.Stop();
            if (_holdRaised || e.Button != MouseButtons.Left)
            {
                SyncSelection();
                return;
            }
            int index = IndexAt(e.Location);
            if (index >= 0)
            {
                Tap(index);
            }
            else
            {
                SyncSelection();
            }
        }

        private void HoldTimer_Tick(object sender, EventArgs e)
        {
            _holdTimer.Stop();
            if (_holdIndex >= 0 && _holdIndex < _items.Count && _items[_holdIndex].Enabled)
            {
                _holdRaised = true;
                SelectedIndex = _holdIndex;
                OnTapAndHold(EventArgs.Empty);
            }
        }

        /// <summary>The rows of a ListView, in display order.</summary>
        public class ListViewItemCollection : IEnumerable<ListViewItem>
        {
            private readonly ListView _owner;
            private readonly List<ListViewItem> _items = new List<ListViewItem>();

            internal ListViewItemCollection(ListView owner)
            {
                _owner = owner;
            }

            public int Count
            {
                get { return _items.Count; }
            }

            public ListViewItem this[int index]
            {
                get { return _items[index]; }
            }

            /// <summary>Appends the item; an item whose Selected was set before becomes the selection.</summary>
            public ListViewItem Add(ListViewItem item)
            {
                if (item.Owner != null)
                {
                    throw new ArgumentException("The item is already in a list.");
                }
                item.Owner = _owner;
                _items.Add(item);
                _owner.InnerList.Items.Add(item.Inner);
                ListViewItem pending = item.TakePendingSelection() ? item : null;
                _owner.ItemsChanged(pending);
                return item;
            }

            public void Clear()
            {
                foreach (ListViewItem item in _items)
                {
                    item.Owner = null;
                }
                _items.Clear();
                _owner.InnerList.Items.Clear();
                _owner.ItemsChanged(null);
            }

            public int IndexOf(ListViewItem item)
            {
                return _items.IndexOf(item);
            }

            public IEnumerator<ListViewItem> GetEnumerator()
            {
                return _items.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return _items.GetEnumerator();
            }

            internal void Reorder(List<ListViewItem> ordered)
            {
                _items.Clear();
                _items.AddRange(ordered);
                System.Windows.Forms.ListView inner = _owner.InnerList;
                inner.BeginUpdate();
                inner.Items.Clear();
                foreach (ListViewItem item in _items)
                {
                    inner.Items.Add(item.Inner);
                }
                inner.EndUpdate();
            }
        }

        /// <summary>The columns of a ListView in Details view.</summary>
        public class ColumnHeaderCollection
        {
            private readonly System.Windows.Forms.ListView _list;

            internal ColumnHeaderCollection(System.Windows.Forms.ListView list)
            {
                _list = list;
            }

            public int Count
            {
                get { return _list.Columns.Count; }
            }

            public ColumnHeader Add(ColumnHeader column)
            {
                _list.Columns.Add(column.Inner);
                return column;
            }

            public ColumnHeader Add(string text, int width, HorizontalAlignment textAlign)
            {
                ColumnHeader column = new ColumnHeader();
                column.Text = text;
                column.Width = width;
                column.Inner.TextAlign = textAlign;
                return Add(column);
            }
        }
    }

    /// <summary>
    /// A row of a ListView. Disabled rows are greyed and cannot be selected by a tap.
    /// </summary>
    public class ListViewItem
    {
        private readonly System.Windows.Forms.ListViewItem _inner;
        private bool _enabled = true;
        private bool _pendingSelection;

        public ListViewItem()
        {
            _inner = new System.Windows.Forms.ListViewItem();
            _inner.Tag = this;
        }

        public ListViewItem(string text) : this()
        {
            _inner.Text = text;
        }

        public string Text
        {
            get { return _inner.Text; }
            set
            {
                _inner.Text = value;
                if (Owner != null)
                {
                    // Mono's list measures its item width again only when an update ends.
                    Owner.InnerList.BeginUpdate();
                    Owner.InnerList.EndUpdate();
                }
            }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                _inner.ForeColor = value ? Color.Empty : SystemColors.GrayText;
            }
        }

        /// <summary>Setting it selects this row in its list (or once it is added to one).</summary>
        public bool Selected
        {
            get { return Owner != null ? Owner.SelectedItem == this : _pendingSelection; }
            set
            {
                if (Owner == null)
                {
                    _pendingSelection = value;
                }
                else if (value)
                {
                    Owner.SelectedIndex = Index;
                }
                else if (Owner.SelectedItem == this)
                {
                    Owner.SelectedIndex = -1;
                }
            }
        }

        public object Tag { get; set; }

        /// <summary>Position in its list, -1 when not in one.</summary>
        public int Index
        {
            get { return Owner == null ? -1 : Owner.Items.IndexOf(this); }
        }

        public int ImageIndex
        {
            get { return _inner.ImageIndex; }
            set { _inner.ImageIndex = value; }
        }

        /// <summary>The columns of the row; [0] is the row's Text, Add appends the next column.</summary>
        public System.Windows.Forms.ListViewItem.ListViewSubItemCollection SubItems
        {
            get { return _inner.SubItems; }
        }

        internal System.Windows.Forms.ListViewItem Inner
        {
            get { return _inner; }
        }

        internal ListView Owner { get; set; }

        internal bool TakePendingSelection()
        {
            bool pending = _pendingSelection;
            _pendingSelection = false;
            return pending;
        }
    }

    /// <summary>
    /// A column of a ListView in Details view.
    /// </summary>
    public class ColumnHeader
    {
        private readonly System.Windows.Forms.ColumnHeader _inner = new System.Windows.Forms.ColumnHeader();

        public ColumnHeader()
        {
        }

        public string Text
        {
            get { return _inner.Text; }
            set { _inner.Text = value; }
        }

        public int Width
        {
            get { return _inner.Width; }
            set { _inner.Width = value; }
        }

        internal System.Windows.Forms.ColumnHeader Inner
        {
            get { return _inner; }
        }
    }
}
