// Stand-in for Android.Widget's adapter views (ListView, GridView, Spinner) and their adapters: an adapter
// view asks its adapter for a view of each row after the adapter changes (a layout pass on the main
// looper, as Android lays out on its next frame), keeps the rows as its children between its header and
// footer views, and raises its item events when the device's user picks, holds or scrolls. The phone's
// screen shows VisibleRows rows of a list at a time.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        event EventHandler DataSetChanged;
    }

    public interface IListAdapter : IAdapter
    {
        bool AreAllItemsEnabled();
        bool IsEnabled(int position);
    }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public enum ChoiceMode
    {
        None = 0,
        Single = 1,
        Multiple = 2
    }

    public abstract partial class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;

        readonly Dictionary<int, View> _rows = new Dictionary<int, View>();
        IAdapter _adapter;
        View _emptyView;
        bool _layoutPending;

        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public event EventHandler<NothingSelectedEventArgs> NothingSelected;

        /// <summary>Shown in place of the list while the adapter has no rows.</summary>
        public View EmptyView
        {
            get => _emptyView;
            set
            {
                _emptyView = value;
                UpdateEmptyView();
            }
        }

        /// <summary>Rows before the adapter's (a list's header views).</summary>
        internal virtual IReadOnlyList<View> Headers => Array.Empty<View>();

        /// <summary>Rows after the adapter's (a list's footer views).</summary>
        internal virtual IReadOnlyList<View> Footers => Array.Empty<View>();

        /// <summary>Every row: header views, the adapter's rows, footer views, as laid out last.</summary>
        public int RowCount => Headers.Count + (_adapter?.Count ?? 0) + Footers.Count;

        protected IAdapter RawAdapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null)
                {
                    _adapter.DataSetChanged -= OnDataSetChanged;
                }
                _adapter = value;
                _rows.Clear();
                if (_adapter != null)
                {
                    _adapter.DataSetChanged += OnDataSetChanged;
                }
                RaisePropertyChanged("Adapter");
                RequestLayoutPass();
            }
        }

        void OnDataSetChanged(object sender, EventArgs e) => RequestLayoutPass();

        /// <summary>As Android does on its next frame: the rows are asked for once the current work is done.</summary>
        protected void RequestLayoutPass()
        {
            if (_layoutPending || Looper.MainLooper == null)
            {
                return;
            }
            _layoutPending = true;
            new Handler(Looper.MainLooper).Post(() =>
            {
                _layoutPending = false;
                LayoutChildren();
            });
        }

        /// <summary>Asks the adapter for each row's view (giving back the view it gave for that row before) and shows them.</summary>
        internal virtual void LayoutChildren()
        {
            RemoveAllViews();
            foreach (var header in Headers)
            {
                base.AddView(header, -1, header.LayoutParameters);
            }
            var count = _adapter?.Count ?? 0;
            foreach (var stale in _rows.Keys.Where(p => p >= count).ToList())
            {
                _rows.Remove(stale);
            }
            // Every adapter row is asked for and added as a child, and each row gets back only its
            // own earlier view as convertView; Android builds views just for the rows on screen
            // and passes any recycled view of the same type.
            for (var position = 0; position < count; position++)
            {
                _rows.TryGetValue(position, out var convertView);
                var row = _adapter.GetView(position, convertView, this);
                if (row == null)
                {
                    continue;
                }
                _rows[position] = row;
                if (row.Parent is ViewGroup parent && parent != this)
                {
                    parent.RemoveView(row);
                }
                if (row.Parent == null)
                {
                    base.AddView(row, -1, row.LayoutParameters);
                }
            }
            foreach (var footer in Footers)
            {
                base.AddView(footer, -1, footer.LayoutParameters);
            }
            UpdateEmptyView();
            OnLayoutDone();
        }

        protected virtual void OnLayoutDone()
        {
        }

        void UpdateEmptyView()
        {
            if (_emptyView == null)
            {
                return;
            }
            var empty = (_adapter?.Count ?? 0) == 0;
            _emptyView.Visibility = empty ? ViewStates.Visible : ViewStates.Gone;
            Visibility = empty ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>The view shown for a row position (headers first), once laid out.</summary>
        public View GetRowView(int position)
        {
            var headers = Headers.Count;
            if (position < headers)
            {
                return Headers[position];
            }
            var count = _adapter?.Count ?? 0;
            if (position < headers + count)
            {
                return _rows.TryGetValue(position - headers, out var row) ? row : null;
            }
            var footer = position - headers - count;
            return footer < Footers.Count ? Footers[footer] : null;
        }

        public long GetItemIdAtPosition(int position)
        {
            var index = position - Headers.Count;
            // With no adapter, or a position outside the adapter's rows, this gives -1; Android
            // gives -1 for a header or footer but Long.MinValue when there is no adapter or the
            // position is negative.
            return _adapter != null && index >= 0 && index < _adapter.Count ? _adapter.GetItemId(index) : InvalidPosition;
        }

        public Java.Lang.Object GetItemAtPosition(int position)
        {
            var index = position - Headers.Count;
            return _adapter != null && index >= 0 && index < _adapter.Count ? _adapter.GetItem(index) : null;
        }

        protected virtual bool IsRowEnabled(int position) => true;

        /// <summary>The user taps a row (headers count as rows, as on Android).</summary>
        public virtual bool PerformItemClick(View view, int position, long id)
        {
            // A disabled row makes this return false without calling the listener. Android's
            // performItemClick does not check whether the row is enabled, and its list also
            // updates checked rows for ChoiceMode, which this stub ignores.
            if (ItemClick == null || !IsRowEnabled(position))
            {
                return false;
            }
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        /// <summary>The user holds a finger on a row.</summary>
        public bool PerformItemLongClick(int position)
        {
            var args = new ItemLongClickEventArgs(true, this, GetRowView(position), position, GetItemIdAtPosition(position));
            ItemLongClick?.Invoke(this, args);
            return ItemLongClick != null && args.Handled;
        }

        protected void RaiseItemSelected(int position)
        {
            if (position == InvalidPosition)
            {
                NothingSelected?.Invoke(this, new NothingSelectedEventArgs(this));
            }
            else
            {
                ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, GetRowView(position), position, GetItemIdAtPosition(position)));
            }
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }

        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id)
            {
                Handled = handled;
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public bool Handled { get; set; }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }

        public class NothingSelectedEventArgs : EventArgs
        {
            public NothingSelectedEventArgs(AdapterView parent)
            {
                Parent = parent;
            }

            public AdapterView Parent { get; }
        }
    }

    public abstract class AbsListView : AdapterView
    {
        /// <summary>How many rows the phone's screen shows of a list.</summary>
        public const int VisibleRows = 8;

        int _first;

        protected AbsListView(Context context) : base(context)
        {
        }

        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AbsListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AbsListView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected AbsListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public event EventHandler<ScrollEventArgs> Scroll;

        public bool FastScrollEnabled { get; set; }

        public ChoiceMode ChoiceMode { get; set; }

        public int FirstVisiblePosition => _first;

        /// <summary>
        /// The window is always VisibleRows (eight) rows from _first, whatever the view's height.
        /// Android counts the rows that fit. With 20 rows and _first 15, the window is 12 to 19,
        /// because ScrollToPosition clamps _first to 12.
        /// </summary>
        public int LastVisiblePosition => Math.Min(RowCount, _first + VisibleRows) - 1;

        public IListAdapter Adapter
        {
            get => (IListAdapter)RawAdapter;
            set => RawAdapter = value;
        }

        protected override bool IsRowEnabled(int position)
        {
            var index = position - Headers.Count;
            return Adapter == null || index < 0 || index >= Adapter.Count || Adapter.AreAllItemsEnabled() || Adapter.IsEnabled(index);
        }

        public void SetSelection(int position) => ScrollToPosition(position);

        /// <summary>The user scrolls the list down by a screen (or up, with a negative page count).</summary>
        public void ScrollByPages(int pages) => ScrollToPosition(_first + pages * VisibleRows);

        void ScrollToPosition(int position)
        {
            _first = Math.Max(0, Math.Min(position, RowCount - VisibleRows));
            RaiseScroll();
        }

        /// <summary>As on Android, the scroll listener hears the visible rows after every layout.</summary>
        protected override void OnLayoutDone()
        {
            _first = Math.Max(0, Math.Min(_first, RowCount - VisibleRows));
            RaiseScroll();
        }

        void RaiseScroll() => Scroll?.Invoke(this, new ScrollEventArgs(this, _first, Math.Max(0, LastVisiblePosition - _first + 1), RowCount));

        public class ScrollEventArgs : EventArgs
        {
            public ScrollEventArgs(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
            {
                View = view;
                FirstVisibleItem = firstVisibleItem;
                VisibleItemCount = visibleItemCount;
                TotalItemCount = totalItemCount;
            }

            public AbsListView View { get; }

            public int FirstVisibleItem { get; }

            public int VisibleItemCount { get; }

            public int TotalItemCount { get; }
        }
    }

    public partial class ListView : AbsListView
    {
        readonly List<View> _headers = new List<View>();
        readonly List<View> _footers = new List<View>();
        readonly HashSet<View> _unselectable = new HashSet<View>();

        public ListView(Context context) : base(context)
        {
        }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public ListView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected ListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int DividerHeight { get; set; } = 1;

        public int HeaderViewsCount => _headers.Count;

        public int FooterViewsCount => _footers.Count;

        internal override IReadOnlyList<View> Headers => _headers;

        internal override IReadOnlyList<View> Footers => _footers;

        public void AddHeaderView(View v) => AddHeaderView(v, null, true);

        public void AddHeaderView(View v, Java.Lang.Object data, bool isSelectable) => AddRow(_headers, v, isSelectable);

        public void AddFooterView(View v) => AddFooterView(v, null, true);

        public void AddFooterView(View v, Java.Lang.Object data, bool isSelectable) => AddRow(_footers, v, isSelectable);

        public bool RemoveHeaderView(View v) => RemoveRow(_headers, v);

        public bool RemoveFooterView(View v) => RemoveRow(_footers, v);

        void AddRow(List<View> rows, View v, bool isSelectable)
        {
            rows.Add(v);
            if (!isSelectable)
            {
                _unselectable.Add(v);
            }
            RequestLayoutPass();
        }

        bool RemoveRow(List<View> rows, View v)
        {
            if (!rows.Remove(v))
            {
                return false;
            }
            _unselectable.Remove(v);
            RequestLayoutPass();
            return true;
        }

        protected override bool IsRowEnabled(int position) =>
            !_unselectable.Contains(GetRowView(position)) && base.IsRowEnabled(position);
    }

    public class GridView : AbsListView
    {
        public GridView(Context context) : base(context)
        {
        }

        public GridView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// NumColumns is stored but never used: rows are laid out and counted one per row. Android
        /// places NumColumns items in each grid row.
        /// </summary>
        public int NumColumns { get; set; } = 1;
    }

    /// <summary>A drop-down list: shows its selected row; ItemSelected is heard after a layout pass, as on Android.</summary>
    public class Spinner : AdapterView
    {
        int _selected = InvalidPosition;
        int _notified = InvalidPosition;

        public Spinner(Context context) : base(context)
        {
        }

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ISpinnerAdapter Adapter
        {
            get => (ISpinnerAdapter)RawAdapter;
            set => RawAdapter = value;
        }

        public int SelectedItemPosition => _selected;

        public Java.Lang.Object SelectedItem => _selected == InvalidPosition ? null : GetItemAtPosition(_selected);

        public View SelectedView => _selected == InvalidPosition ? null : GetRowView(_selected);

        public void SetSelection(int position) => SetSelection(position, false);

        public void SetSelection(int position, bool animate)
        {
            _selected = position;
            RequestLayoutPass();
        }

        protected override void OnLayoutDone()
        {
            var count = Adapter?.Count ?? 0;
            if (_selected >= count || (_selected == InvalidPosition && count > 0))
            {
                _selected = count > 0 ? 0 : InvalidPosition;
            }
            if (_selected != _notified)
            {
                _notified = _selected;
                RaiseItemSelected(_selected);
            }
        }
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        public event EventHandler DataSetChanged;

        public abstract int Count { get; }

        /// <summary>
        /// An adapter that does not override this gives null items. Xamarin's BaseAdapter declares
        /// GetItem abstract, so every subclass must supply it.
        /// </summary>
        public virtual Java.Lang.Object GetItem(int position) => null;

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);

        public virtual bool AreAllItemsEnabled() => true;

        public virtual bool IsEnabled(int position) => true;

        public virtual bool IsEmpty => Count == 0;

        public void NotifyDataSetChanged() => DataSetChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Invalidation is reported as an ordinary change, and the rows are asked for again. On
        /// Android, observers hear onInvalidated instead of onChanged.
        /// </summary>
        public void NotifyDataSetInvalidated() => NotifyDataSetChanged();
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position) => this[position] as Java.Lang.Object;
    }
}
