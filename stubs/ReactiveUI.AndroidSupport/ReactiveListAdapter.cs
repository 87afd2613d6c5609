// Stand-in for ReactiveUI 6's Android list pieces. ReactiveListAdapter shows a reactive list in an
// adapter view: one view per item, made by the view factory and given its item as view model, kept
// while the item stays in the list and disposed when it leaves; the adapter tells its view of every
// change of the list. LayoutViewHost is a view that inflates a layout into itself and wires each of
// its properties named after a view id of the app to that view.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace ReactiveUI
{
    public class ReactiveListAdapter<TViewModel> : BaseAdapter<TViewModel> where TViewModel : class
    {
        readonly IReadOnlyReactiveList<TViewModel> _list;
        readonly Func<TViewModel, ViewGroup, View> _viewFactory;
        readonly Action<TViewModel, View> _viewInitializer;
        readonly Dictionary<TViewModel, View> _views = new Dictionary<TViewModel, View>(ReferenceEqualityComparer.Instance);
        readonly IDisposable _changes;

        public ReactiveListAdapter(IReadOnlyReactiveList<TViewModel> reactiveList, Func<TViewModel, ViewGroup, View> viewFactory,
            Action<TViewModel, View> viewInitializer = null)
        {
            _list = reactiveList;
            _viewFactory = viewFactory;
            _viewInitializer = viewInitializer;
            _changes = reactiveList.Changed.ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
            {
                DisposeViews(_views.Keys.Where(item => !_list.Contains(item)).ToList());
                NotifyDataSetChanged();
            });
        }

        public override TViewModel this[int position] => position >= 0 && position < _list.Count ? _list[position] : null;

        public override int Count => _list.Count;

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = _list[position];
            if (!_views.TryGetValue(item, out var view))
            {
                view = _viewFactory(item, parent);
                if (view is IViewFor<TViewModel> host && host.ViewModel != item)
                {
                    host.ViewModel = item;
                }
                _viewInitializer?.Invoke(item, view);
                _views[item] = view;
            }
            return view;
        }

        void DisposeViews(IEnumerable<TViewModel> items)
        {
            foreach (var item in items)
            {
                _views[item].Dispose();
                _views.Remove(item);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _changes.Dispose();
                DisposeViews(_views.Keys.ToList());
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>A view holding the layout it inflated (View); WireUpControls fills the properties named after its view ids.</summary>
    public class LayoutViewHost : FrameLayout
    {
        protected LayoutViewHost(Context context, int layoutId, ViewGroup parent, bool attachToRoot = false, bool performAutoWireup = true)
            : base(context)
        {
            View = LayoutInflater.From(context).Inflate(layoutId, parent, false);
            AddView(View);
            if (attachToRoot)
            {
                parent?.AddView(this);
            }
            if (performAutoWireup)
            {
                WireUpControls();
            }
        }

        /// <summary>The root of the inflated layout.</summary>
        public View View { get; }

        /// <summary>Each view-typed property declared below this class whose name is an id of the app gets the view with that id.</summary>
        public void WireUpControls()
        {
            const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = GetType(); type != typeof(LayoutViewHost); type = type.BaseType)
            {
                foreach (var property in type.GetProperties(Declared).Where(p => typeof(View).IsAssignableFrom(p.PropertyType) && p.CanWrite))
                {
                    var id = Context.Resources.GetIdentifier(property.Name, "id", Context.PackageName);
                    var view = id == 0 ? null : FindViewById(id);
                    if (property.PropertyType.IsInstanceOfType(view))
                    {
                        property.SetValue(this, view);
                    }
                }
            }
        }
    }
}
