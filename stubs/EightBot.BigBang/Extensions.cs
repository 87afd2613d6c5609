// Stand-in for EightBot.BigBang's extension methods, written from the callers.
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using FluentValidation;
using ReactiveUI;

namespace EightBot.BigBang.Extensions
{
    /// <summary>The shape of the framework's TryParse methods, e.g. double.TryParse.</summary>
    public delegate bool TryParse<T>(string value, out T result);

    public static class StringExtensions
    {
        /// <summary>The parsed value, or null when the text does not parse.</summary>
        public static T? ParseNullable<T>(this string value, TryParse<T> tryParse) where T : struct
        {
            T? result;
            return value.TryParseNullable(out result, tryParse) ? result : null;
        }

        /// <summary>ParseNullable for double.TryParse, whose type argument cannot be inferred.</summary>
        public static double? ParseNullable(this string value, TryParse<double> tryParse)
        {
            return value.ParseNullable<double>(tryParse);
        }

        /// <summary>True when the text parses; result is the value, or null when it does not.</summary>
        public static bool TryParseNullable<T>(this string value, out T? result, TryParse<T> tryParse) where T : struct
        {
            T parsed;
            if (tryParse(value, out parsed))
            {
                result = parsed;
                return true;
            }

            result = null;
            return false;
        }
    }

    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }
    }

    public static class DisposableExtensions
    {
        /// <summary>Adds the item to the lazily created bindings and returns it.</summary>
        public static T DisposeWith<T>(this T item, Lazy<CompositeDisposable> bindings) where T : IDisposable
        {
            bindings.Value.Add(item);
            return item;
        }

        /// <summary>
        /// Adds the item to the disposables and returns it. Where ReactiveUI's
        /// DisposeWith(CompositeDisposable) is in scope too, that one is chosen.
        /// </summary>
        public static T DisposeWith<T>(this T item, ICollection<IDisposable> disposables) where T : IDisposable
        {
            disposables.Add(item);
            return item;
        }
    }

    public static class TaskExtensions
    {
        /// <summary>Lets the task run unawaited; its failure is observed so it is not rethrown later.</summary>
        public static void FireAndForget(this Task task)
        {
            task.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);
        }
    }

    public static class CommandExtensions
    {
        /// <summary>Executes the command when it can execute.</summary>
        public static void ExecuteIfCan(this ICommand command, object parameter = null)
        {
            if (command.CanExecute(parameter))
                command.Execute(parameter);
        }

        /// <summary>Turns the command's exceptions of type TException into a UserError(title, message).</summary>
        public static IDisposable CatchAndThrowUserError<TResult, TException>(this ReactiveCommand<TResult> command, string title, string message)
            where TException : Exception
        {
            return command.CatchAndThrowUserError<TException>(title, message);
        }

        public static IDisposable CatchAndThrowUserError<TException>(this IReactiveCommand command, string title, string message)
            where TException : Exception
        {
            return command.ThrownExceptions
                .OfType<TException>()
                .Subscribe(ex => UserError.Throw(new UserError(title, message, ex)));
        }

        public static IDisposable CatchAndThrowUserError(this IReactiveCommand command, string title, string message)
        {
            return command.CatchAndThrowUserError<Exception>(title, message);
        }
    }

    public static class ObservableExtensions
    {
        public static IObservable<bool> ValueIsFalse(this IObservable<bool> source)
        {
            return source.Select(x => !x);
        }

        public static IObservable<T> IsNotNull<T>(this IObservable<T> source)
        {
            return source.Where(x => x != null);
        }

        /// <summary>Each value with the one before it (default for the first): (previous, current).</summary>
        public static IObservable<Tuple<T, T>> PairWithPrevious<T>(this IObservable<T> source)
        {
            return source.Scan(Tuple.Create(default(T), default(T)), (pair, current) => Tuple.Create(pair.Item2, current));
        }
    }

    public static class ValidationExtensions
    {
        /// <summary>The text holds only digits.</summary>
        public static IRuleBuilderOptions<T, string> Numeric<T>(this IRuleBuilder<T, string> ruleBuilder)
        {
            return ruleBuilder.Matches("^[0-9]*$");
        }
    }
}
