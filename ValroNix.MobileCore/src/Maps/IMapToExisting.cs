namespace ValroNix.MobileCore.Maps
{
    /// <summary>
    /// Maps a source object onto an existing target object.
    /// </summary>
    public interface IMapToExisting<TSource, TTarget>
    {
        void Map(TSource source, TTarget target);
    }
}
