// Stand-in for EightBot.BigBang.Droid's list cell base, written from 002's callers: a view that
// inflates its layout into itself (attachToRoot also adds the cell to the parent), fills the cell's
// properties named after view ids of the app with those views (loadBindings, on by default), and is
// ReactiveUI's IViewFor of its view model. Disposing the cell disposes its bindings.
using System;
using System.Reactive.Disposables;
using Android.Content;
using Android.Views;
using ReactiveUI;

namespace EightBot.BigBang.Droid.AdapterViews
{
    public abstract class AdapterViewBase<TViewModel> : LayoutViewHost, IViewFor<TViewModel> where TViewModel : class
    {
        TViewModel _viewModel;

        protected AdapterViewBase(Context context, int layoutId, ViewGroup parent, bool attachToRoot = false, bool loadBindings = true)
            : base(context, layoutId, parent, attachToRoot, loadBindings)
        {
        }

        public TViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                if (!ReferenceEquals(_viewModel, value))
                {
                    _viewModel = value;
                    RaisePropertyChanged(nameof(ViewModel));
                }
            }
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (TViewModel)value;
        }

        public Lazy<CompositeDisposable> ControlBindings { get; } = new Lazy<CompositeDisposable>(() => new CompositeDisposable());

        /// <summary>The cell's bindings, under the name some cells use.</summary>
        public Lazy<CompositeDisposable> DisposeWithBinding => ControlBindings;

        protected override void Dispose(bool disposing)
        {
            if (disposing && ControlBindings.IsValueCreated)
            {
                ControlBindings.Value.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
