namespace ValroNix.MobileCore.Maps
{
    /// <summary>
    /// Maps a source object to a new target object.
    /// </summary>
    public interface IMapToNew<TSource, TTarget>
    {
        TTarget Map(TSource source);
    }
}
