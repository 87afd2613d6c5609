using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Akavache;

namespace ValroNix.MobileCore
{
    /// <summary>
    /// Lists the repository keeps between runs, in the local machine cache.
    /// </summary>
    public static class Cache
    {
        static IBlobCache Store => BlobCache.LocalMachine;

        /// <summary>
        /// The stored value; KeyNotFoundException when there is none.
        /// </summary>
        public static IObservable<T> GetObject<T>(string key)
        {
            return Store.GetObject<T>(key);
        }

        public static IObservable<System.Reactive.Unit> InsertObject<T>(string key, T value, TimeSpan? expiration = null)
        {
            return Store.InsertObject(key, value, expiration.HasValue ? DateTimeOffset.Now + expiration.Value : (DateTimeOffset?)null);
        }

        public static IObservable<System.Reactive.Unit> Invalidate(string key)
        {
            return Store.Invalidate(key);
        }

        /// <summary>
        /// Gives the stored value, if any, and then the freshly fetched one, which is stored
        /// when cacheValidationPredicate accepts it (or when there is no predicate).
        /// </summary>
        public static IObservable<T> GetAndFetchLatest<T>(string key, Func<IObservable<T>> fetchFunc, Func<T, bool> cacheValidationPredicate = null)
        {
            var cached = Store.GetObject<T>(key).Catch<T, KeyNotFoundException>(_ => Observable.Empty<T>());
            var fetched = Observable.Defer(fetchFunc)
                .SelectMany(value => cacheValidationPredicate == null || cacheValidationPredicate(value)
                    ? Store.InsertObject(key, value).Select(_ => value)
                    : Observable.Return(value));

            return cached.Concat(fetched);
        }
    }
}
