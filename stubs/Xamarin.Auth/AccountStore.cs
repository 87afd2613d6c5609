// Stand-in for Xamarin.Auth's Account and AccountStore on Android: the accounts of each service are kept
// in one file in the app's private files folder, read and rewritten on every call.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.Content;

namespace Xamarin.Auth
{
    public class Account
    {
        public Account(string username, IDictionary<string, string> properties)
        {
            Username = username;
            Properties = new Dictionary<string, string>(properties);
        }

        public string Username { get; }

        public Dictionary<string, string> Properties { get; }
    }

    public class AccountStore
    {
        readonly string _path;

        AccountStore(string path)
        {
            _path = path;
        }

        public static AccountStore Create(Context context) =>
            new AccountStore(Path.Combine(context.FilesDir.AbsolutePath, "Xamarin.Auth.Accounts.json"));

        public IEnumerable<Account> FindAccountsForService(string serviceId) =>
            Load().Where(a => a.Service == serviceId).Select(a => new Account(a.Username, a.Properties)).ToList();

        public void Save(Account account, string serviceId) =>
            Write(Load().Where(a => !(a.Service == serviceId && a.Username == account.Username))
                .Append(new Stored { Service = serviceId, Username = account.Username, Properties = account.Properties }));

        public void Delete(Account account, string serviceId) =>
            Write(Load().Where(a => !(a.Service == serviceId && a.Username == account.Username)));

        List<Stored> Load() => File.Exists(_path) ? JsonSerializer.Deserialize<List<Stored>>(File.ReadAllText(_path)) : new List<Stored>();

        /// <summary>
        /// Accounts are written as JSON text in an ordinary file; Xamarin.Auth on Android keeps
        /// them in a password-protected Java KeyStore file instead.
        /// </summary>
        void Write(IEnumerable<Stored> accounts) => File.WriteAllText(_path, JsonSerializer.Serialize(accounts.ToList()));

        class Stored
        {
            public string Service { get; set; }
            public string Username { get; set; }
            public Dictionary<string, string> Properties { get; set; }
        }
    }
}
