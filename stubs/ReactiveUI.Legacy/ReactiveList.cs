// Stand-in for ReactiveUI 6's ReactiveList<T>, IReactiveDerivedList<T> and CreateDerivedCollection,
// written from the callers on top of ReactiveUI 20 (which dropped them).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace ReactiveUI
{
    /// <summary>A list that tells of its changes: what list adapters follow.</summary>
    public interface IReadOnlyReactiveList<T> : IReadOnlyList<T>, INotifyCollectionChanged
    {
        IObservable<NotifyCollectionChangedEventArgs> Changed { get; }
    }

    /// <summary>A read-only list that follows a source collection.</summary>
    public interface IReactiveDerivedList<T> : IReadOnlyReactiveList<T>, INotifyPropertyChanged, IDisposable
    {
        IObservable<int> CountChanged { get; }
        IObservable<IReactivePropertyChangedEventArgs<T>> ItemChanged { get; }
        IObservable<bool> IsEmptyChanged { get; }
        bool IsEmpty { get; }
        bool ChangeTrackingEnabled { get; set; }
        IDisposable SuppressChangeNotifications();
    }

    /// <summary>
    /// A list that raises CollectionChanged, Changed and CountChanged on every change, one Reset
    /// at the end of a SuppressChangeNotifications block, and ItemChanged for its items' property
    /// changes while ChangeTrackingEnabled is set.
    /// </summary>
    public class ReactiveList<T> : IList<T>, IReadOnlyReactiveList<T>, INotifyPropertyChanged
    {
        readonly List<T> _items = new List<T>();
        readonly Subject<NotifyCollectionChangedEventArgs> _changed = new Subject<NotifyCollectionChangedEventArgs>();
        readonly Subject<IReactivePropertyChangedEventArgs<T>> _itemChanged = new Subject<IReactivePropertyChangedEventArgs<T>>();
        readonly List<INotifyPropertyChanged> _trackedItems = new List<INotifyPropertyChanged>();
        int _suppressCount;
        bool _changedWhileSuppressed;
        int _lastCount;
        bool _changeTrackingEnabled;

        public ReactiveList() { }

        public ReactiveList(IEnumerable<T> initialContents)
        {
            if (initialContents != null)
                _items.AddRange(initialContents);
            _lastCount = _items.Count;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        public IObservable<NotifyCollectionChangedEventArgs> Changed => _changed;
        public IObservable<int> CountChanged => _changed.Select(_ => Count).DistinctUntilChanged();
        public IObservable<bool> IsEmptyChanged => _changed.Select(_ => IsEmpty).DistinctUntilChanged();
        public IObservable<IReactivePropertyChangedEventArgs<T>> ItemChanged => _itemChanged;

        public bool IsEmpty => _items.Count == 0;
        public int Count => _items.Count;
        public bool IsReadOnly => false;

        public bool ChangeTrackingEnabled
        {
            get { return _changeTrackingEnabled; }
            set
            {
                _changeTrackingEnabled = value;
                TrackItems();
            }
        }

        public T this[int index]
        {
            get { return _items[index]; }
            set
            {
                var old = _items[index];
                _items[index] = value;
                Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, old, index));
            }
        }

        public void Add(T item) => Insert(_items.Count, item);

        public void Insert(int index, T item)
        {
            _items.Insert(index, item);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        public void AddRange(IEnumerable<T> collection)
        {
            var added = collection.ToList();
            if (added.Count == 0)
                return;
            var index = _items.Count;
            _items.AddRange(added);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added, index));
        }

        public bool Remove(T item)
        {
            var index = _items.IndexOf(item);
            if (index < 0)
                return false;
            RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            var item = _items[index];
            _items.RemoveAt(index);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        }

        public void RemoveAll(IEnumerable<T> items)
        {
            using (SuppressChangeNotifications())
            {
                foreach (var item in items.ToList())
                    Remove(item);
            }
        }

        public void Move(int oldIndex, int newIndex)
        {
            var item = _items[oldIndex];
            _items.RemoveAt(oldIndex);
            _items.Insert(newIndex, item);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, item, newIndex, oldIndex));
        }

        public void Clear()
        {
            _items.Clear();
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>Tells the subscribers that the whole list may have changed.</summary>
        public void Reset() => Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

        public int FindIndex(Predicate<T> match) => _items.FindIndex(match);
        public int IndexOf(T item) => _items.IndexOf(item);
        public bool Contains(T item) => _items.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);
        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();

        /// <summary>Holds change notifications back until disposed, then raises one Reset.</summary>
        public IDisposable SuppressChangeNotifications()
        {
            _suppressCount++;
            return Disposable.Create(() =>
            {
                if (--_suppressCount == 0 && _changedWhileSuppressed)
                {
                    _changedWhileSuppressed = false;
                    Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            });
        }

        /// <summary>Replaces the contents with one Reset notification.</summary>
        protected void ReplaceContents(IEnumerable<T> items)
        {
            _items.Clear();
            _items.AddRange(items);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        void Raise(NotifyCollectionChangedEventArgs args)
        {
            if (_suppressCount > 0)
            {
                _changedWhileSuppressed = true;
                return;
            }

            TrackItems();
            CollectionChanged?.Invoke(this, args);
            if (_lastCount != _items.Count)
            {
                _lastCount = _items.Count;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEmpty)));
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
            _changed.OnNext(args);
        }

        void TrackItems()
        {
            foreach (var item in _trackedItems)
                item.PropertyChanged -= OnItemPropertyChanged;
            _trackedItems.Clear();

            if (!_changeTrackingEnabled)
                return;

            foreach (var item in _items.OfType<INotifyPropertyChanged>().Distinct())
            {
                item.PropertyChanged += OnItemPropertyChanged;
                _trackedItems.Add(item);
            }
        }

        void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _itemChanged.OnNext(new ReactivePropertyChangedEventArgs<T>((T)sender, e.PropertyName));
        }
    }

    /// <summary>
    /// Follows its source: each source item passing the filter appears mapped by the selector, in
    /// source order or by the orderer. Source changes, item changes of a tracking ReactiveList
    /// source and signalReset all refresh it; a source Reset or signalReset maps every item anew,
    /// other changes keep the mapped values of the items that stay.
    /// </summary>
    sealed class ReactiveDerivedCollection<TSource, TValue> : ReactiveList<TValue>, IReactiveDerivedList<TValue>
    {
        readonly IEnumerable<TSource> _source;
        readonly Func<TSource, TValue> _selector;
        readonly Func<TSource, bool> _filter;
        readonly Func<TValue, TValue, int> _orderer;
        readonly CompositeDisposable _subscriptions = new CompositeDisposable();
        List<KeyValuePair<TSource, TValue>> _mapped = new List<KeyValuePair<TSource, TValue>>();

        /// <summary>
        /// Add, Insert, Remove, Clear and the indexer setter come from ReactiveList and change this
        /// derived list in this stub, and the next Refresh overwrites those changes. In ReactiveUI
        /// 6, a derived collection throws when it is changed from outside.
        /// </summary>
        public ReactiveDerivedCollection(IEnumerable<TSource> source, Func<TSource, TValue> selector, Func<TSource, bool> filter,
            Func<TValue, TValue, int> orderer, IObservable<Unit> signalReset)
        {
            _source = source;
            _selector = selector;
            _filter = filter ?? (_ => true);
            _orderer = orderer;

            Refresh(true);

            if (source is INotifyCollectionChanged notifying)
            {
                NotifyCollectionChangedEventHandler handler = (s, e) => Refresh(e.Action == NotifyCollectionChangedAction.Reset);
                notifying.CollectionChanged += handler;
                _subscriptions.Add(Disposable.Create(() => notifying.CollectionChanged -= handler));
            }
            if (source is ReactiveList<TSource> list)
                _subscriptions.Add(list.ItemChanged.Subscribe(_ => Refresh(false)));
            if (signalReset != null)
                _subscriptions.Add(signalReset.Subscribe(_ => Refresh(true)));
        }

        void Refresh(bool reset)
        {
            var previous = reset ? new List<KeyValuePair<TSource, TValue>>() : _mapped;
            var next = new List<KeyValuePair<TSource, TValue>>();
            foreach (var item in _source.ToList())
            {
                var index = previous.FindIndex(p => EqualityComparer<TSource>.Default.Equals(p.Key, item));
                TValue value;
                if (index >= 0)
                {
                    value = previous[index].Value;
                    previous.RemoveAt(index);
                }
                else
                {
                    value = _selector(item);
                }
                next.Add(new KeyValuePair<TSource, TValue>(item, value));
            }
            _mapped = next;

            IEnumerable<TValue> visible = next.Where(p => _filter(p.Key)).Select(p => p.Value);
            if (_orderer != null)
                visible = visible.OrderBy(v => v, Comparer<TValue>.Create((a, b) => _orderer(a, b)));
            var contents = visible.ToList();

            if (!reset && contents.SequenceEqual(this))
                return;
            // In this stub, every change to the visible contents reaches subscribers as one Reset
            // of the whole list. ReactiveUI 6's derived collection instead raises Add, Remove,
            // Move or Replace for just the items that changed.
            ReplaceContents(contents);
        }

        public void Dispose() => _subscriptions.Dispose();
    }

    public static class ReactiveCollectionMixins
    {
        /// <summary>
        /// Both overloads ignore the scheduler argument in this stub, whereas ReactiveUI 6 uses it
        /// for the derived list's updates.
        /// </summary>
        public static IReactiveDerivedList<TNew> CreateDerivedCollection<T, TNew, TDontCare>(this IEnumerable<T> source,
            Func<T, TNew> selector, Func<T, bool> filter = null, Func<TNew, TNew, int> orderer = null,
            IObservable<TDontCare> signalReset = null, IScheduler scheduler = null)
        {
            return new ReactiveDerivedCollection<T, TNew>(source, selector, filter, orderer, signalReset?.Select(_ => Unit.Default));
        }

        public static IReactiveDerivedList<TNew> CreateDerivedCollection<T, TNew>(this IEnumerable<T> source,
            Func<T, TNew> selector, Func<T, bool> filter = null, Func<TNew, TNew, int> orderer = null, IScheduler scheduler = null)
        {
            return new ReactiveDerivedCollection<T, TNew>(source, selector, filter, orderer, null);
        }
    }
}
