// Stand-in for ReactiveUI 6's ToProperty(source, property, [out result,] initialValue), written
// from the callers on top of ReactiveUI 20, where a fourth or fifth positional argument is
// ambiguous (initialValue, getInitialValue or deferSubscription). Having no optional parameters,
// these are chosen over ReactiveUI 20's overloads for such calls; they pass initialValue on.
using System;
using System.Linq.Expressions;

namespace ReactiveUI
{
    public static class LegacyToPropertyMixin
    {
        public static ObservableAsPropertyHelper<TRet> ToProperty<TObj, TRet>(this IObservable<TRet> target, TObj source,
            Expression<Func<TObj, TRet>> property, out ObservableAsPropertyHelper<TRet> result, TRet initialValue)
            where TObj : class, IReactiveObject
        {
            return result = OAPHCreationHelperMixin.ToProperty(target, source, property, initialValue, false, null);
        }

        public static ObservableAsPropertyHelper<TRet> ToProperty<TObj, TRet>(this IObservable<TRet> target, TObj source,
            Expression<Func<TObj, TRet>> property, TRet initialValue)
            where TObj : class, IReactiveObject
        {
            return OAPHCreationHelperMixin.ToProperty(target, source, property, initialValue, false, null);
        }
    }
}
