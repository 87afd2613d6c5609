// Stand-in for ReactiveUI 6's UserError, written from the callers on top of ReactiveUI 20 (which
// dropped it).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace ReactiveUI
{
    public enum RecoveryOptionResult
    {
        CancelOperation,
        RetryOperation,
        FailOperation,
    }

    /// <summary>Raised when no registered handler answers a thrown UserError.</summary>
    public class UnhandledUserErrorException : Exception
    {
        public UnhandledUserErrorException(UserError error)
            : base(error.ErrorMessage, error.InnerException)
        {
            ReportedError = error;
        }

        public UserError ReportedError { get; }
    }

    /// <summary>
    /// An error to show the user. Throw offers it to the registered handlers, last registered
    /// first; the first that answers (a non-null observable) gives the result. With no answer the
    /// returned observable fails with UnhandledUserErrorException. The work runs at once, whether
    /// or not the caller awaits it.
    /// </summary>
    public class UserError
    {
        static readonly List<Func<UserError, IObservable<RecoveryOptionResult>>> Handlers = new List<Func<UserError, IObservable<RecoveryOptionResult>>>();

        public UserError(string errorMessage, string errorCauseOrResolution = null, Exception innerException = null)
        {
            ErrorMessage = errorMessage;
            ErrorCauseOrResolution = errorCauseOrResolution;
            InnerException = innerException;
        }

        public string ErrorMessage { get; set; }

        public string ErrorCauseOrResolution { get; set; }

        public Exception InnerException { get; set; }

        public static IObservable<RecoveryOptionResult> Throw(string errorMessage, Exception innerException = null)
        {
            return Throw(new UserError(errorMessage, innerException: innerException));
        }

        public static IObservable<RecoveryOptionResult> Throw(UserError error)
        {
            Func<UserError, IObservable<RecoveryOptionResult>>[] handlers;
            lock (Handlers)
                handlers = Handlers.AsEnumerable().Reverse().ToArray();

            var ret = handlers.ToObservable()
                .Select(handler => Observable.Defer(() => handler(error) ?? Observable.Empty<RecoveryOptionResult>()))
                .Concat()
                .Take(1)
                .Concat(Observable.Throw<RecoveryOptionResult>(new UnhandledUserErrorException(error)))
                .Take(1)
                .PublishLast();
            ret.Connect();
            return ret;
        }

        /// <summary>Adds a handler; disposing the result removes it.</summary>
        public static IDisposable RegisterHandler(Func<UserError, IObservable<RecoveryOptionResult>> handler)
        {
            lock (Handlers)
                Handlers.Add(handler);
            return System.Reactive.Disposables.Disposable.Create(() =>
            {
                lock (Handlers)
                    Handlers.Remove(handler);
            });
        }
    }
}
