using System;
using System.IO;
using System.Text.RegularExpressions;
using ValroNix.Tests.Device;

namespace ValroNix.Tests.EstimatesJobs
{
    /// <summary>The estimates app on a phone of its own; the phone starts the app's server stand-in with its seeded data.</summary>
    public abstract class EstimatesPhone : IDisposable
    {
        internal const string Owner = "demo@estimates.example";
        internal const string OwnerPassword = "demo1234";
        internal const string Tech = "sam.ortega@estimates.example";
        internal const string TechPassword = "tech1234";

        internal string Data { get; } = Path.Combine(Path.GetTempPath(), "valronix-estimates-" + Guid.NewGuid().ToString("N"));

        public void Dispose() => Directory.Delete(Data, true);

        /// <summary>A new phone, once the launcher's warm-up has settled on its first screen.</summary>
        internal IsolatedPhone Start()
        {
            var phone = IsolatedPhone.Start("estimates", Data);
            phone.Send("wait");
            return phone;
        }

        internal static string SignIn(IsolatedPhone phone, string user, string password) =>
            phone.Run("type Login_username " + user, "type Login_password " + password, "tap Sign In", "wait");

        /// <summary>A new phone, signed in (the estimate list is the first screen).</summary>
        internal IsolatedPhone SignedIn(string user = Owner, string password = OwnerPassword)
        {
            var phone = Start();
            SignIn(phone, user, password);
            return phone;
        }

        /// <summary>Opens the drawer with the action bar's home button and picks the entry.</summary>
        internal static string Drawer(IsolatedPhone phone, string entry) => phone.Run("menu home", "tap " + entry, "wait");

        /// <summary>What the server mails while the action runs (it writes each mail on its console).</summary>
        internal static string Mails(Action action)
        {
            var console = Console.Out;
            var mail = new StringWriter();
            Console.SetOut(mail);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return mail.ToString();
        }

        internal static string TemporaryPassword(string mails) => Regex.Match(mails, "temporary password is (\\w+)").Groups[1].Value;
    }
}
