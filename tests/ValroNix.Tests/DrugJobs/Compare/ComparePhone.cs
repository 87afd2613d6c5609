using System;
using System.IO;
using System.Linq;
using SQLite;
using ValroNix.Tests.Device;

namespace ValroNix.Tests.DrugJobs.Compare
{
    /// <summary>The drug app on a phone of its own, the seeded user signed in on its first start.</summary>
    public abstract class ComparePhone : IDisposable
    {
        protected const string OpenVelanoxide = "tap Search|type srchDrugSummary zorva|wait|pick lstResults 1|tap tipsImage";

        /// <summary>Adds the first three drugs of a search for "o" (ostravine, fenoxirol, mirabazol) to the comparison.</summary>
        protected const string AddThree = "tap Compare|tap + Add Drug|type srchDrugSummary o|wait|tap compare|tap compare|tap compare|back";

        readonly string _data = Path.Combine(Path.GetTempPath(), "valronix-compare-" + Guid.NewGuid().ToString("N"));

        public void Dispose() => Directory.Delete(_data, true);

        internal IsolatedPhone Start()
        {
            var phone = IsolatedPhone.Start("drugs", _data);
            Run(phone, "tap Sign In|type email demo@druginfo.example|type password demo1234|tap Sign In|tap Get Started");
            return phone;
        }

        /// <summary>Runs the commands (separated by |) and gives back the screen after the last one.</summary>
        internal static string Run(IsolatedPhone phone, string commands) =>
            commands.Split('|').Aggregate("", (screen, command) => phone.Send(command)).Replace("\r", "");

        /// <summary>Writes rows into the signed-in user's database, as earlier use of the app would have left them.</summary>
        protected void AddToUserData(params object[] rows)
        {
            using (var db = new SQLiteConnection(Directory.GetFiles(Path.Combine(_data, "Documents"), "UserData_*.db3").Single()))
            {
                db.InsertAll(rows);
            }
        }
    }
}
