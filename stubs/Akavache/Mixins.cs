// Stand-in for Akavache's object, relative-time and login extension methods, written from the
// callers. Objects are stored as Newtonsoft JSON.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Akavache
{
    public static class JsonSerializationMixin
    {
        public static IObservable<Unit> InsertObject<T>(this IBlobCache blobCache, string key, T value, DateTimeOffset? absoluteExpiration = null)
        {
            return blobCache.Insert(key, Serialize(value), absoluteExpiration);
        }

        public static IObservable<Unit> InsertObjects<T>(this IBlobCache blobCache, IDictionary<string, T> keyValuePairs, DateTimeOffset? absoluteExpiration = null)
        {
            return keyValuePairs.Select(pair => blobCache.InsertObject(pair.Key, pair.Value, absoluteExpiration)).Concat().LastOrDefaultAsync();
        }

        /// <summary>The stored object, or KeyNotFoundException when the key is missing or expired.</summary>
        public static IObservable<T> GetObject<T>(this IBlobCache blobCache, string key)
        {
            return blobCache.Get(key).Select(Deserialize<T>);
        }

        /// <summary>
        /// The stored object; when there is none, the fetched one, which is stored with the
        /// expiration. A failed fetch stores nothing.
        /// </summary>
        public static IObservable<T> GetOrFetchObject<T>(this IBlobCache blobCache, string key, Func<IObservable<T>> fetchFunc, DateTimeOffset? absoluteExpiration = null)
        {
            return blobCache.GetObject<T>(key).Catch<T, KeyNotFoundException>(_ =>
                Observable.Defer(fetchFunc).SelectMany(value => blobCache.InsertObject(key, value, absoluteExpiration).Select(__ => value)));
        }

        public static IObservable<T> GetOrFetchObject<T>(this IBlobCache blobCache, string key, Func<Task<T>> fetchFunc, DateTimeOffset? absoluteExpiration = null)
        {
            return blobCache.GetOrFetchObject(key, () => fetchFunc().ToObservable(), absoluteExpiration);
        }

        public static IObservable<Unit> InvalidateObject<T>(this IBlobCache blobCache, string key)
        {
            return blobCache.Invalidate(key);
        }

        static byte[] Serialize<T>(T value)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
        }

        static T Deserialize<T>(byte[] data)
        {
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data));
        }
    }

    /// <summary>The same calls with an expiration relative to now.</summary>
    public static class RelativeTimeMixin
    {
        public static IObservable<Unit> InsertObject<T>(this IBlobCache blobCache, string key, T value, TimeSpan expiration)
        {
            // Expiration counts from DateTimeOffset.Now in this stub, and the two overloads below
            // do the same. Akavache adds the span to the cache's Scheduler.Now, so a test
            // scheduler's virtual clock has no effect on expirations here.
            return blobCache.InsertObject(key, value, DateTimeOffset.Now.Add(expiration));
        }

        public static IObservable<T> GetOrFetchObject<T>(this IBlobCache blobCache, string key, Func<Task<T>> fetchFunc, TimeSpan expiration)
        {
            return blobCache.GetOrFetchObject(key, fetchFunc, DateTimeOffset.Now.Add(expiration));
        }

        public static IObservable<T> GetOrFetchObject<T>(this IBlobCache blobCache, string key, Func<IObservable<T>> fetchFunc, TimeSpan expiration)
        {
            return blobCache.GetOrFetchObject(key, fetchFunc, DateTimeOffset.Now.Add(expiration));
        }
    }

    public class LoginInfo
    {
        public LoginInfo(string username, string password)
        {
            UserName = username;
            Password = password;
        }

        public string UserName { get; }

        public string Password { get; }
    }

    /// <summary>One login per host, kept in the secure cache.</summary>
    public static class LoginMixin
    {
        public static IObservable<Unit> SaveLogin(this ISecureBlobCache blobCache, string user, string password, string host = "default", DateTimeOffset? absoluteExpiration = null)
        {
            return blobCache.InsertObject("login:" + host, new LoginInfo(user, password), absoluteExpiration);
        }

        /// <summary>The login, or KeyNotFoundException when none is saved for the host.</summary>
        public static IObservable<LoginInfo> GetLoginAsync(this ISecureBlobCache blobCache, string host = "default")
        {
            return blobCache.GetObject<LoginInfo>("login:" + host);
        }

        public static IObservable<Unit> EraseLogin(this ISecureBlobCache blobCache, string host = "default")
        {
            return blobCache.InvalidateObject<LoginInfo>("login:" + host);
        }
    }
}
