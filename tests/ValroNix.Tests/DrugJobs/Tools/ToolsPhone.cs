using System;
using System.IO;
using System.Linq;
using ValroNix.Tests.Device;

namespace ValroNix.Tests.DrugJobs.Tools
{
    /// <summary>The drug app on a phone of its own, with the seeded user signed in on its first start.</summary>
    public abstract class ToolsPhone : IDisposable
    {
        readonly string _data = Path.Combine(Path.GetTempPath(), "valronix-tools-" + Guid.NewGuid().ToString("N"));

        public void Dispose() => Directory.Delete(_data, true);

        internal IsolatedPhone Start()
        {
            var phone = IsolatedPhone.Start("drugs", _data);
            if (phone.Send("show").Contains("LaunchView"))
            {
                Run(phone, "tap Sign In", "type email demo@druginfo.example", "type password demo1234", "tap Sign In", "tap Get Started");
            }
            return phone;
        }

        /// <summary>Runs the commands and gives back the screen after the last one.</summary>
        internal static string Run(IsolatedPhone phone, params string[] commands) => commands.Aggregate("", (screen, command) => phone.Send(command));
    }
}
