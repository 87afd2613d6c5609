using System;
using System.IO;
using System.Linq;
using ValroNix.Tests.Device;

namespace ValroNix.Tests.DrugJobs.Account
{
    /// <summary>The drug app on a phone of its own, started on its launch screen, and the account forms it fills in.</summary>
    public abstract class AccountPhone : IDisposable
    {
        internal const string Demo = "demo@druginfo.example";

        internal string Data { get; } = Path.Combine(Path.GetTempPath(), "valronix-account-" + Guid.NewGuid().ToString("N"));

        public void Dispose() => Directory.Delete(Data, true);

        internal IsolatedPhone Start() => IsolatedPhone.Start("drugs", Data);

        /// <summary>Runs the commands and gives back the screen after the last one.</summary>
        internal static string Run(IsolatedPhone phone, params string[] commands) => commands.Aggregate("", (screen, command) => phone.Send(command));

        internal static string SignIn(IsolatedPhone phone, string email, string password) =>
            Run(phone, "tap Sign In", "type email " + email, "type password " + password, "tap Sign In");

        /// <summary>Signs the seeded user in and opens Settings > Account Information.</summary>
        internal static string OpenAccountInformation(IsolatedPhone phone)
        {
            SignIn(phone, Demo, "demo1234");
            return Run(phone, "tap Get Started", "menu settings", "tap Account Information");
        }

        /// <summary>Fills in the create-account form (the first profession, its second specialty) and taps Create Account.</summary>
        internal static string CreateAccount(IsolatedPhone phone, string email, string zip = "54321", string confirm = "abcdefgh") =>
            Run(phone, "tap Create an Account", "type fname Ann", "type lname Lee", "tap Select Profession", "pick lstProfessions 1",
                "tap Select Specialty", "pick lstSpecialties 2", "type zip " + zip, "type email " + email, "type password abcdefgh",
                "type confirmPassword " + confirm, "tap Create Account");
    }
}
