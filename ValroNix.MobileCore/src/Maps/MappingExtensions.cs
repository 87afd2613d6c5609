namespace ValroNix.MobileCore.Maps
{
    /// <summary>
    /// Lets a mapper be called fluently from the source or target instance.
    /// </summary>
    public static class MappingExtensions
    {
        /// <summary>
        /// Maps an object onto this existing instance instead of creating a new one.
        /// </summary>
        /// <typeparam name="TSource">Type of the object instance the method extends.</typeparam>
        /// <typeparam name="TTarget">Type of the target instance.</typeparam>
        /// <param name="target">Target instance.</param>
        /// <param name="source">Source instance.</param>
        /// <param name="mapper">Mapper instance.</param>
        public static void MapTo<TSource, TTarget>(this TTarget target, TSource source, IMapToExisting<TSource, TTarget> mapper)
        {
            // The mapper writes into the given target, so values not set by the mapper keep their
            // current state.
            mapper.Map(source, target);
        }

        /// <summary>
        /// Maps an object instance to a new instance.
        /// </summary>
        /// <typeparam name="TSource">Type of the object instance the method extends.</typeparam>
        /// <typeparam name="TTarget">Type of the target instance returned from the method.</typeparam>
        /// <param name="source">Source instance.</param>
        /// <param name="mapper">Mapper instance.</param>
        /// <returns>Target instance.</returns>
        public static TTarget MapTo<TSource, TTarget>(this TSource source, IMapToNew<TSource, TTarget> mapper)
        {
            return mapper.Map(source);
        }
    }
}
