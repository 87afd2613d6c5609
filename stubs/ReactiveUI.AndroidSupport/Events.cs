// Stand-in for ReactiveUI.Events on Android: control.Events().X is an observable of the control's X
// event, giving each event's arguments. The Events() methods live in the controls' own namespaces
// (Android.Views, Android.Widget), so every screen that names a control sees them; the classes holding
// the observables are in ReactiveUI.Events.
using System;
using System.Reactive.Linq;
using Android.Views;
using Android.Widget;

namespace ReactiveUI.Events
{
    /// <summary>
    /// Only four of View's events are offered here. The real generated class exposes one observable
    /// for each event View declares.
    /// </summary>
    public class RxViewEvents
    {
        readonly View _view;

        public RxViewEvents(View view)
        {
            _view = view;
        }

        public IObservable<EventArgs> Click => Observable.FromEventPattern<EventHandler, EventArgs>(h => _view.Click += h, h => _view.Click -= h).Select(e => e.EventArgs);

        public IObservable<View.LongClickEventArgs> LongClick => Observable.FromEventPattern<View.LongClickEventArgs>(
            h => _view.LongClick += h, h => _view.LongClick -= h).Select(e => e.EventArgs);

        public IObservable<View.TouchEventArgs> Touch => Observable.FromEventPattern<View.TouchEventArgs>(
            h => _view.Touch += h, h => _view.Touch -= h).Select(e => e.EventArgs);

        public IObservable<View.FocusChangeEventArgs> FocusChange => Observable.FromEventPattern<View.FocusChangeEventArgs>(
            h => _view.FocusChange += h, h => _view.FocusChange -= h).Select(e => e.EventArgs);
    }

    /// <summary>
    /// Only EditorAction is added for text views. The real class also covers events such as
    /// TextChanged and AfterTextChanged.
    /// </summary>
    public class RxTextViewEvents : RxViewEvents
    {
        readonly TextView _view;

        public RxTextViewEvents(TextView view) : base(view)
        {
            _view = view;
        }

        public IObservable<TextView.EditorActionEventArgs> EditorAction => Observable.FromEventPattern<TextView.EditorActionEventArgs>(
            h => _view.EditorAction += h, h => _view.EditorAction -= h).Select(e => e.EventArgs);
    }

    public class RxCompoundButtonEvents : RxTextViewEvents
    {
        readonly CompoundButton _view;

        public RxCompoundButtonEvents(CompoundButton view) : base(view)
        {
            _view = view;
        }

        public IObservable<CompoundButton.CheckedChangeEventArgs> CheckedChange => Observable.FromEventPattern<CompoundButton.CheckedChangeEventArgs>(
            h => _view.CheckedChange += h, h => _view.CheckedChange -= h).Select(e => e.EventArgs);
    }

    public class RxTextureViewEvents : RxViewEvents
    {
        readonly TextureView _view;

        public RxTextureViewEvents(TextureView view) : base(view)
        {
            _view = view;
        }

        public IObservable<TextureView.SurfaceTextureAvailableEventArgs> SurfaceTextureAvailable => Observable.FromEventPattern<TextureView.SurfaceTextureAvailableEventArgs>(
            h => _view.SurfaceTextureAvailable += h, h => _view.SurfaceTextureAvailable -= h).Select(e => e.EventArgs);
    }

    /// <summary>
    /// Only the two item-click events are offered. The real class also covers ItemSelected and
    /// NothingSelected.
    /// </summary>
    public class RxAdapterViewEvents : RxViewEvents
    {
        readonly AdapterView _view;

        public RxAdapterViewEvents(AdapterView view) : base(view)
        {
            _view = view;
        }

        public IObservable<AdapterView.ItemClickEventArgs> ItemClick => Observable.FromEventPattern<AdapterView.ItemClickEventArgs>(
            h => _view.ItemClick += h, h => _view.ItemClick -= h).Select(e => e.EventArgs);

        public IObservable<AdapterView.ItemLongClickEventArgs> ItemLongClick => Observable.FromEventPattern<AdapterView.ItemLongClickEventArgs>(
            h => _view.ItemLongClick += h, h => _view.ItemLongClick -= h).Select(e => e.EventArgs);
    }
}

namespace Android.Views
{
    public static class EventsMixin
    {
        public static ReactiveUI.Events.RxViewEvents Events(this View view) => new ReactiveUI.Events.RxViewEvents(view);

        public static ReactiveUI.Events.RxTextureViewEvents Events(this TextureView view) => new ReactiveUI.Events.RxTextureViewEvents(view);
    }
}

namespace Android.Widget
{
    public static class EventsMixin
    {
        public static ReactiveUI.Events.RxTextViewEvents Events(this TextView view) => new ReactiveUI.Events.RxTextViewEvents(view);

        public static ReactiveUI.Events.RxCompoundButtonEvents Events(this CompoundButton view) => new ReactiveUI.Events.RxCompoundButtonEvents(view);

        public static ReactiveUI.Events.RxAdapterViewEvents Events(this AdapterView view) => new ReactiveUI.Events.RxAdapterViewEvents(view);
    }
}
