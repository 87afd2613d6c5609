// Stand-in for ReactiveUI 6's BindCommand overload that takes the command parameter as a function, on top
// of ReactiveUI 20 (which takes an observable of it): the function's value is the parameter.
using System;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Windows.Input;

namespace ReactiveUI
{
    public static class CommandBinderLegacy
    {
        public static IReactiveBinding<TView, TProp> BindCommand<TView, TViewModel, TProp, TControl, TParam>(
            this TView view, TViewModel viewModel, Expression<Func<TViewModel, TProp>> propertyName, Expression<Func<TView, TControl>> controlName,
            Func<TParam> withParameter, string toEvent = null)
            where TView : class, IViewFor<TViewModel>
            where TViewModel : class
            where TProp : ICommand =>
            view.BindCommand(viewModel, propertyName, controlName, Observable.Defer(() => Observable.Return(withParameter())), toEvent);
    }
}
