// Stand-in for the Splat 1 call ReactiveUI 6 code makes, Locator.CurrentMutable.GetService<T>(),
// written from the callers on top of Splat 15 (whose mutable resolver has no GetService).
namespace Splat
{
    public static class MutableDependencyResolverLegacyMixins
    {
        public static T GetService<T>(this IMutableDependencyResolver resolver, string contract = null)
        {
            return (resolver as IReadonlyDependencyResolver ?? Locator.Current).GetService<T>(contract);
        }
    }
}
