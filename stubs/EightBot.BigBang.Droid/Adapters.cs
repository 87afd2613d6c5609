// Stand-in for EightBot.BigBang.Droid's adapters, written from 002's callers. AdapterBase inflates one
// layout per row and lets the derived adapter fill it (SetupCellInterface). GroupedReactiveListAdapter
// shows a list of groups as a header row per group followed by the group's item rows, follows every
// change of the group list and of each group's items, and gives the item at a row (null for a header).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using ReactiveUI;

namespace EightBot.BigBang.Droid.Adapters
{
    public abstract class AdapterBase<T> : BaseAdapter<T>
    {
        protected readonly Activity _context;
        protected IList<T> _list;
        readonly int _layoutId;

        protected AdapterBase(Activity context, IList<T> list, int layoutId)
        {
            _context = context;
            _list = list;
            _layoutId = layoutId;
        }

        public override T this[int position] => _list[position];

        public override int Count => _list.Count;

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent) =>
            SetupCellInterface(_list[position], convertView ?? _context.LayoutInflater.Inflate(_layoutId, parent, false));

        public virtual View SetupCellInterface(T item, View view) => view;
    }

    public class GroupedReactiveListAdapter<TGroup, TGroupViewModel, TItem> : BaseAdapter<TItem>
        where TGroupViewModel : class
        where TItem : class
    {
        readonly IEnumerable<TGroup> _groups;
        readonly Func<TGroup, TGroupViewModel> _groupSelector;
        readonly Func<TGroupViewModel, IEnumerable<TItem>> _itemsSelector;
        readonly Func<TGroupViewModel, ViewGroup, View> _createHeaderView;
        readonly Func<TItem, ViewGroup, View> _createItemView;
        readonly Action<TItem> _itemSelected;
        readonly Action<TGroupViewModel> _headerSelected;
        readonly Func<TGroupViewModel, string> _groupTitle;
        readonly Dictionary<object, View> _views = new Dictionary<object, View>(ReferenceEqualityComparer.Instance);
        readonly SerialDisposable _itemChanges = new SerialDisposable();
        readonly IDisposable _groupChanges;
        List<(TGroupViewModel Group, TItem Item)> _rows = new List<(TGroupViewModel, TItem)>();
        AdapterView _clickSource;

        public GroupedReactiveListAdapter(IEnumerable<TGroup> groups, Func<TGroup, TGroupViewModel> groupSelector,
            Func<TGroupViewModel, IEnumerable<TItem>> itemsSelector, Func<TGroupViewModel, ViewGroup, View> createHeaderView,
            Func<TItem, ViewGroup, View> createItemView, Action<TItem> itemSelected = null, Action<TGroupViewModel> headerSelected = null,
            Func<TGroupViewModel, string> headerField = null)
        {
            _groups = groups;
            _groupSelector = groupSelector;
            _itemsSelector = itemsSelector;
            _createHeaderView = createHeaderView;
            _createItemView = createItemView;
            _itemSelected = itemSelected;
            _headerSelected = headerSelected;
            _groupTitle = headerField;
            _groupChanges = Changes(groups).Subscribe(_ => Refresh());
            Refresh();
        }

        public GroupedReactiveListAdapter(IEnumerable<TGroup> groups, Func<TGroup, TGroupViewModel> groupSelector,
            Func<TGroupViewModel, IEnumerable<TItem>> itemsSelector, Func<TGroupViewModel, ViewGroup, View> createHeaderView,
            Func<TItem, ViewGroup, View> createItemView, Func<TGroupViewModel, string> getGroupTitle)
            : this(groups, groupSelector, itemsSelector, createHeaderView, createItemView, null, null, getGroupTitle)
        {
        }

        /// <summary>The item at the row, or null for a group's header row.</summary>
        public override TItem this[int position] => position >= 0 && position < _rows.Count ? _rows[position].Item : null;

        public override int Count => _rows.Count;

        public override long GetItemId(int position) => position;

        /// <summary>A header row gives its group's title.</summary>
        public override Java.Lang.Object GetItem(int position) =>
            position >= 0 && position < _rows.Count && _rows[position].Item == null && _groupTitle != null
                ? new Java.Lang.String(_groupTitle(_rows[position].Group))
                : base.GetItem(position);

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (parent is AdapterView list && list != _clickSource && (_itemSelected != null || _headerSelected != null))
            {
                _clickSource = list;
                list.ItemClick += OnItemClick;
            }
            var (group, item) = _rows[position];
            var key = (object)item ?? group;
            if (!_views.TryGetValue(key, out var view))
            {
                view = item == null ? _createHeaderView(group, parent) : _createItemView(item, parent);
                _views[key] = view;
            }
            return view;
        }

        void OnItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var index = e.Position - ((sender as ListView)?.HeaderViewsCount ?? 0);
            if (index < 0 || index >= _rows.Count)
            {
                return;
            }
            var (group, item) = _rows[index];
            if (item == null)
            {
                _headerSelected?.Invoke(group);
            }
            else
            {
                _itemSelected?.Invoke(item);
            }
        }

        /// <summary>Lays the groups out again, follows each group's items, and drops the views of what left.</summary>
        void Refresh()
        {
            var rows = new List<(TGroupViewModel Group, TItem Item)>();
            var itemChanges = new List<IObservable<Unit>>();
            foreach (var group in _groups.Select(_groupSelector).ToList())
            {
                rows.Add((group, null));
                var items = _itemsSelector(group);
                itemChanges.Add(Changes(items));
                rows.AddRange(items.Select(item => (group, item)));
            }
            _rows = rows;
            _itemChanges.Disposable = itemChanges.Merge().Subscribe(_ => Refresh());
            foreach (var gone in _views.Keys.Where(key => !rows.Any(r => ReferenceEquals(r.Item, key) || (r.Item == null && ReferenceEquals(r.Group, key)))).ToList())
            {
                _views[gone].Dispose();
                _views.Remove(gone);
            }
            NotifyDataSetChanged();
        }

        static IObservable<Unit> Changes(object list) => list is INotifyCollectionChanged changing
            ? Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                h => changing.CollectionChanged += h, h => changing.CollectionChanged -= h)
                .Select(_ => Unit.Default).ObserveOn(RxApp.MainThreadScheduler)
            : Observable.Never<Unit>();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _groupChanges.Dispose();
                _itemChanges.Dispose();
                if (_clickSource != null)
                {
                    _clickSource.ItemClick -= OnItemClick;
                }
                foreach (var view in _views.Values)
                {
                    view.Dispose();
                }
                _views.Clear();
            }
            base.Dispose(disposing);
        }
    }
}
