// Stand-in for EightBot.BigBang's view model base classes, written from the callers.
using System;
using System.Reactive.Disposables;
using System.Threading;
using FluentValidation;
using ReactiveUI;

namespace EightBot.BigBang.ViewModel
{
    /// <summary>
    /// Base of the view models. The constructor runs Initialize (set up state) and then
    /// RegisterObservables (create the commands and subscriptions), so both have run before a
    /// derived constructor's body. IsValid is whatever the view model feeds into _isValid (false
    /// until then). Dispose cancels CancellationToken and disposes ViewModelBindings; a view that
    /// owns its view model disposes it when the view goes away.
    /// </summary>
    public abstract class ViewModelBase<TViewModel> : ReactiveObject, IDisposable
    {
        readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        bool _isLoading;

        protected ObservableAsPropertyHelper<bool> _isValid;

        protected ViewModelBase()
        {
            Initialize();
            RegisterObservables();
        }

        public abstract string Title { get; }

        public abstract AbstractValidator<TViewModel> Validator { get; }

        public bool IsValid => _isValid != null && _isValid.Value;

        public bool IsLoading
        {
            get { return _isLoading; }
            set { this.RaiseAndSetIfChanged(ref _isLoading, value); }
        }

        /// <summary>Cancelled when the view model is disposed.</summary>
        public CancellationToken CancellationToken => _cancellationTokenSource.Token;

        /// <summary>Subscriptions that live as long as the view model.</summary>
        public Lazy<CompositeDisposable> ViewModelBindings { get; } = new Lazy<CompositeDisposable>(() => new CompositeDisposable());

        protected virtual void Initialize()
        {
        }

        protected virtual void RegisterObservables()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            if (!_cancellationTokenSource.IsCancellationRequested)
                _cancellationTokenSource.Cancel();
            if (ViewModelBindings.IsValueCreated)
                ViewModelBindings.Value.Dispose();
            _isValid?.Dispose();
        }
    }

    /// <summary>A titled group of view models, for sectioned lists.</summary>
    public class GroupedViewModelBase<TViewModel> : ViewModelBase<GroupedViewModelBase<TViewModel>>
    {
        string _groupTitle;
        ReactiveList<TViewModel> _items;

        public override string Title => GroupTitle;

        public override AbstractValidator<GroupedViewModelBase<TViewModel>> Validator => null;

        public string GroupTitle
        {
            get { return _groupTitle; }
            set { this.RaiseAndSetIfChanged(ref _groupTitle, value); }
        }

        public ReactiveList<TViewModel> Items
        {
            get { return _items; }
            set { this.RaiseAndSetIfChanged(ref _items, value); }
        }

        protected override void Initialize()
        {
            Items = new ReactiveList<TViewModel>();
        }
    }
}
