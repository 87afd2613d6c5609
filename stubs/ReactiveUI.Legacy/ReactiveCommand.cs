// Stand-in for ReactiveUI 6's ReactiveCommand<T> and its CreateAsyncTask/Create factories, written
// from the callers on top of ReactiveUI 20 (which dropped them). The factories are C# 14 static
// extension members, so `ReactiveCommand.CreateAsyncTask(...)` binds to ReactiveUI 20's static class.
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ReactiveUI
{
    /// <summary>A command whose results are an observable sequence.</summary>
    public interface IReactiveCommand<out T> : IReactiveCommand, IObservable<T>, ICommand
    {
        IObservable<bool> CanExecuteObservable { get; }

        IObservable<T> ExecuteAsync(object parameter = null);
    }

    /// <summary>
    /// Runs its task on Execute, pushes each result to its subscribers on the scheduler (the main
    /// thread by default), reports IsExecuting and ThrownExceptions, and can execute only while its
    /// canExecute observable says true and it is not already running. The canExecute observable is
    /// subscribed on first use, so it may refer to the command's own property.
    /// </summary>
    public class ReactiveCommand<T> : IReactiveCommand<T>
    {
        readonly Func<object, IObservable<T>> _executeAsync;
        readonly IScheduler _scheduler;
        readonly Subject<bool> _isExecuting = new Subject<bool>();
        readonly ScheduledSubject<T> _results;
        readonly ScheduledSubject<Exception> _exceptions;
        readonly IConnectableObservable<bool> _canExecute;
        IDisposable _canExecuteConnection;
        bool _canExecuteLatest;
        bool _connecting;
        int _inflightCount;

        public ReactiveCommand(IObservable<bool> canExecute, Func<object, IObservable<T>> executeAsync, IScheduler scheduler = null)
        {
            _executeAsync = executeAsync ?? throw new ArgumentNullException(nameof(executeAsync));
            _scheduler = scheduler ?? RxApp.MainThreadScheduler;
            _results = new ScheduledSubject<T>(_scheduler);
            _exceptions = new ScheduledSubject<Exception>(CurrentThreadScheduler.Instance, RxApp.DefaultExceptionHandler);

            _canExecute = (canExecute ?? Observable.Return(true))
                .CombineLatest(_isExecuting.StartWith(false), (ce, ie) => ce && !ie)
                .Catch<bool, Exception>(ex =>
                {
                    _exceptions.OnNext(ex);
                    return Observable.Return(false);
                })
                .Do(x =>
                {
                    var changed = _canExecuteLatest != x;
                    _canExecuteLatest = x;
                    if (changed && !_connecting)
                        CanExecuteChanged?.Invoke(this, EventArgs.Empty);
                })
                .Publish();
        }

        public event EventHandler CanExecuteChanged;

        public IObservable<bool> CanExecuteObservable
        {
            get
            {
                var ret = _canExecute.StartWith(_canExecuteLatest).DistinctUntilChanged();
                return Observable.Create<bool>(observer =>
                {
                    var subscription = ret.Subscribe(observer);
                    ConnectCanExecute();
                    return subscription;
                });
            }
        }

        IObservable<bool> IReactiveCommand.CanExecute => CanExecuteObservable;

        public IObservable<bool> IsExecuting => _isExecuting.StartWith(_inflightCount > 0);

        public IObservable<Exception> ThrownExceptions => _exceptions;

        public bool CanExecute(object parameter)
        {
            ConnectCanExecute();
            return _canExecuteLatest;
        }

        /// <summary>Runs the command; its failure goes to ThrownExceptions.</summary>
        public void Execute(object parameter = null)
        {
            ExecuteAsync(parameter).Catch(Observable.Empty<T>()).Subscribe();
        }

        public IObservable<T> ExecuteAsync(object parameter = null)
        {
            var ret = Observable.Create<T>(observer =>
            {
                if (Interlocked.Increment(ref _inflightCount) == 1)
                    _isExecuting.OnNext(true);

                var decrement = new SerialDisposable
                {
                    Disposable = Disposable.Create(() =>
                    {
                        if (Interlocked.Decrement(ref _inflightCount) == 0)
                            _isExecuting.OnNext(false);
                    })
                };

                var subscription = Observable.Defer(() => _executeAsync(parameter))
                    .ObserveOn(_scheduler)
                    .Finally(() => decrement.Disposable = Disposable.Empty)
                    .Do(_results.OnNext, _exceptions.OnNext)
                    .Subscribe(observer);

                return new CompositeDisposable(subscription, decrement);
            });

            return ret.Publish().RefCount();
        }

        public Task<T> ExecuteAsyncTask(object parameter = null, CancellationToken cancellationToken = default)
        {
            return ExecuteAsync(parameter).ToTask(cancellationToken);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return _results.Subscribe(observer);
        }

        public void Dispose()
        {
            Interlocked.Exchange(ref _canExecuteConnection, Disposable.Empty)?.Dispose();
            _isExecuting.OnCompleted();
            _results.OnCompleted();
        }

        void ConnectCanExecute()
        {
            if (_canExecuteConnection != null)
                return;
            // The first value is what CanExecute answers, not a change anyone saw: raising the
            // event then would make RxUI 20's InvokeCommand drop the value it is invoking with.
            _connecting = true;
            try
            {
                _canExecuteConnection = _canExecute.Connect();
            }
            finally
            {
                _connecting = false;
            }
        }
    }

    /// <summary>ReactiveUI 6's factories, added to ReactiveUI 20's static ReactiveCommand.</summary>
    public static class LegacyReactiveCommandFactories
    {
        extension(ReactiveCommand)
        {
            /// <summary>A command whose result is its parameter.</summary>
            public static ReactiveCommand<object> Create(IObservable<bool> canExecute = null, IScheduler scheduler = null)
            {
                return new ReactiveCommand<object>(canExecute, x => Observable.Return(x), scheduler);
            }

            public static ReactiveCommand<T> CreateAsyncTask<T>(Func<object, Task<T>> execute, IScheduler scheduler = null)
            {
                return new ReactiveCommand<T>(null, x => execute(x).ToObservable(), scheduler);
            }

            public static ReactiveCommand<T> CreateAsyncTask<T>(IObservable<bool> canExecute, Func<object, Task<T>> execute, IScheduler scheduler = null)
            {
                return new ReactiveCommand<T>(canExecute, x => execute(x).ToObservable(), scheduler);
            }

            public static ReactiveCommand<Unit> CreateAsyncTask(Func<object, Task> execute, IScheduler scheduler = null)
            {
                return new ReactiveCommand<Unit>(null, x => execute(x).ToObservable(), scheduler);
            }

            public static ReactiveCommand<Unit> CreateAsyncTask(IObservable<bool> canExecute, Func<object, Task> execute, IScheduler scheduler = null)
            {
                return new ReactiveCommand<Unit>(canExecute, x => execute(x).ToObservable(), scheduler);
            }
        }
    }
}
