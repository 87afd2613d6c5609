using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ValroNix.Tests.Device
{
    /// <summary>
    /// The device (stubs/Device) in a load context of its own: each start gets fresh statics (the
    /// app's, Forms' and Android's), as a new process would, and talks to the test in strings only.
    /// </summary>
    sealed class IsolatedPhone : IDisposable
    {
        readonly IDisposable _phone;
        readonly Func<string, string> _send;
        readonly string _home;

        IsolatedPhone(object phone, string home)
        {
            _phone = (IDisposable)phone;
            _home = home;
            _send = (Func<string, string>)Delegate.CreateDelegate(typeof(Func<string, string>), phone, "Send");
        }

        public static IsolatedPhone Start(string app, string dataDir)
        {
            var home = Environment.GetEnvironmentVariable("HOME");
            var device = new BinFolderContext().LoadFromAssemblyName(new AssemblyName("Device"));
            var start = device.GetType("ValroNix.Device.Phone").GetMethod("Start");
            return new IsolatedPhone(start.Invoke(null, new object[] { app, dataDir }), home);
        }

        public string Send(string command) => _send(command);

        /// <summary>Runs the commands and gives back the screen after the last one; a command the screen cannot take fails.</summary>
        public string Run(params string[] commands) => commands.Aggregate("", (screen, command) =>
        {
            screen = Send(command);
            Assert.False(Regex.IsMatch(screen, "^(nothing named|cannot|no dialog|the dialog has no button)"), command + ": " + screen);
            return screen;
        });

        /// <summary>Stops the phone and gives the test process its HOME back (the phone's Android set it).</summary>
        public void Dispose()
        {
            _phone.Dispose();
            Environment.SetEnvironmentVariable("HOME", _home);
        }

        sealed class BinFolderContext : AssemblyLoadContext
        {
            protected override Assembly Load(AssemblyName name)
            {
                var path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
                return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
            }
        }
    }
}
