/*
 * Combines the hash codes of a sequence's items into one value using XOR.
 */
namespace ValroNix.Core.Utilities
{
    using System.Collections.Generic;
    using System.Linq;

    public static class CollectionExtensions
    {
        /// <summary>
        /// Get Sequence Hash Code
        /// </summary>
        public static int GetSequenceHashCode<T>(this IEnumerable<T> sequence)
        {
            // XOR ignores order and cancels equal pairs: {1, 2, 3} gives 1^2=3, then 3^3=0, and
            // {5, 5} gives 0. An empty sequence yields -1. A null reference-type item throws when
            // its GetHashCode is called.
            int result = sequence
                .Select(item => item.GetHashCode())
                .DefaultIfEmpty(-1)
                .Aggregate((total, nextCode) => total ^ nextCode);

            return result;
        }
    }
}
