// Stand-in for Akavache's caches, written from the callers. Every operation runs at once (awaited
// or not) and returns an observable of its result. The persistent caches keep their entries in a
// JSON file (not SQLite, and Secure is not encrypted); InMemory keeps them in memory only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Newtonsoft.Json;

namespace Akavache
{
    public interface IBlobCache : IDisposable
    {
        IObservable<Unit> Insert(string key, byte[] data, DateTimeOffset? absoluteExpiration = null);

        /// <summary>The data, or KeyNotFoundException when the key is missing or expired.</summary>
        IObservable<byte[]> Get(string key);

        IObservable<IEnumerable<string>> GetAllKeys();

        IObservable<Unit> Flush();

        IObservable<Unit> Invalidate(string key);

        IObservable<Unit> InvalidateAll();
    }

    public interface ISecureBlobCache : IBlobCache
    {
    }

    /// <summary>
    /// The app's caches. LocalMachine lives under the local application data folder, UserAccount
    /// and Secure under the application data folder, each in ApplicationName/BlobCache.
    /// </summary>
    public static class BlobCache
    {
        static IBlobCache _localMachine;
        static IBlobCache _userAccount;
        static ISecureBlobCache _secure;
        static IBlobCache _inMemory;

        public static string ApplicationName { get; set; } = string.Empty;

        public static IBlobCache LocalMachine
        {
            get { return _localMachine ??= new Sqlite3.SQLitePersistentBlobCache(CacheFile(Environment.SpecialFolder.LocalApplicationData, "blobs.json")); }
            set { _localMachine = value; }
        }

        public static IBlobCache UserAccount
        {
            get { return _userAccount ??= new Sqlite3.SQLitePersistentBlobCache(CacheFile(Environment.SpecialFolder.ApplicationData, "userblobs.json")); }
            set { _userAccount = value; }
        }

        public static ISecureBlobCache Secure
        {
            get { return _secure ??= new Sqlite3.SQLitePersistentBlobCache(CacheFile(Environment.SpecialFolder.ApplicationData, "secret.json")); }
            set { _secure = value; }
        }

        public static IBlobCache InMemory
        {
            get { return _inMemory ??= new InMemoryBlobCache(); }
            set { _inMemory = value; }
        }

        static string CacheFile(Environment.SpecialFolder folder, string name)
        {
            return Path.Combine(Environment.GetFolderPath(folder, Environment.SpecialFolderOption.Create), ApplicationName, "BlobCache", name);
        }
    }

    /// <summary>Entries kept in memory; expired ones count as missing.</summary>
    public class InMemoryBlobCache : ISecureBlobCache
    {
        protected readonly Dictionary<string, CacheEntry> Entries = new Dictionary<string, CacheEntry>();

        public IObservable<Unit> Insert(string key, byte[] data, DateTimeOffset? absoluteExpiration = null)
        {
            return Change(() => Entries[key] = new CacheEntry { Value = data, Expires = absoluteExpiration });
        }

        public IObservable<byte[]> Get(string key)
        {
            lock (Entries)
            {
                CacheEntry entry;
                if (Entries.TryGetValue(key, out entry) && !entry.IsExpired)
                    return Observable.Return(entry.Value);
            }
            return Observable.Throw<byte[]>(new KeyNotFoundException($"The given key '{key}' was not present in the cache."));
        }

        public IObservable<IEnumerable<string>> GetAllKeys()
        {
            lock (Entries)
                return Observable.Return(Entries.Where(e => !e.Value.IsExpired).Select(e => e.Key).ToList());
        }

        public IObservable<Unit> Flush()
        {
            return Change(() => { });
        }

        public IObservable<Unit> Invalidate(string key)
        {
            return Change(() => Entries.Remove(key));
        }

        public IObservable<Unit> InvalidateAll()
        {
            return Change(() => Entries.Clear());
        }

        public virtual void Dispose()
        {
        }

        IObservable<Unit> Change(Action change)
        {
            lock (Entries)
            {
                change();
                Save();
            }
            return Observable.Return(Unit.Default);
        }

        /// <summary>Called under the lock after each change.</summary>
        protected virtual void Save()
        {
        }

        protected class CacheEntry
        {
            public byte[] Value { get; set; }

            public DateTimeOffset? Expires { get; set; }

            [JsonIgnore]
            public bool IsExpired => Expires.HasValue && Expires.Value <= DateTimeOffset.Now;
        }
    }
}

namespace Akavache.Sqlite3
{
    /// <summary>A cache kept in one file, rewritten after each change and read back on creation.</summary>
    public class SQLitePersistentBlobCache : InMemoryBlobCache
    {
        readonly string _path;

        public SQLitePersistentBlobCache(string path)
        {
            _path = path;
            if (!File.Exists(path))
                return;

            var stored = JsonConvert.DeserializeObject<Dictionary<string, CacheEntry>>(File.ReadAllText(path));
            foreach (var entry in stored ?? new Dictionary<string, CacheEntry>())
                Entries[entry.Key] = entry.Value;
        }

        protected override void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, JsonConvert.SerializeObject(Entries));
        }
    }
}
