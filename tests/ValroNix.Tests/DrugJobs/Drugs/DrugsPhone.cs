using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SQLite;
using ValroNix.Tests.Device;
using Xunit;

namespace ValroNix.Tests.DrugJobs.Drugs
{
    /// <summary>The drug app on a phone of its own, with the seeded user signed in on its first start.</summary>
    public abstract class DrugsPhone : IDisposable
    {
        internal string Data { get; } = Path.Combine(Path.GetTempPath(), "valronix-drugs-" + Guid.NewGuid().ToString("N"));

        public void Dispose() => Directory.Delete(Data, true);

        internal IsolatedPhone Start()
        {
            var phone = IsolatedPhone.Start("drugs", Data);
            if (phone.Send("show").Contains("LaunchView"))
            {
                Run(phone, "tap Sign In", "type email demo@druginfo.example", "type password demo1234", "tap Sign In", "tap Get Started");
            }
            return phone;
        }

        /// <summary>Signs the user in (the first full sync), then changes the phone's drug database as given.</summary>
        internal void SignedInWithDatabase(params string[] statements)
        {
            Start().Dispose();
            Database(db => statements.Sum(sql => db.Execute(sql)));
        }

        internal T Database<T>(Func<SQLiteConnection, T> use)
        {
            using (var db = new SQLiteConnection(Path.Combine(Data, "Documents", "ValroNixData.db3")))
            {
                return use(db);
            }
        }

        /// <summary>Runs the commands and gives back the screen after the last one; a command the screen cannot take fails.</summary>
        internal static string Run(IsolatedPhone phone, params string[] commands) => phone.Run(commands);

        /// <summary>Searches, opens the first result and closes the drug summary tips shown the first time.</summary>
        internal static string OpenDrug(IsolatedPhone phone, string search)
        {
            var screen = Run(phone, "tap Search", "type srchDrugSummary " + search, "wait", "pick lstResults 1");
            return screen.Contains("(DrugSummaryTipsView)") ? phone.Send("back") : screen;
        }

        /// <summary>The screen's lines that start with the given text (after the indent), in order.</summary>
        internal static IEnumerable<string> Lines(string screen, string start) =>
            screen.Replace("\r", "").Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith(start));
    }
}
