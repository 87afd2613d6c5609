using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Akavache;
using Akavache.Sqlite3;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace ValroNix.Tests.Estimates.Jobs
{
    /// <summary>
    /// The estimates app's server stand-in, started in this process for the tests that need it. 003 reads the server's address
    /// once per process (Constants.Api), so the address is chosen and read when this assembly loads, before any test touches
    /// 003; the app's caches go to a temporary folder, so runs leave nothing behind for each other.
    /// </summary>
    public sealed class EstimatesServer : IDisposable
    {
        public const string Collection = "Estimates server";

        static string _url;
        static string _data;

        [ModuleInitializer]
        internal static void PointTheAppAtIt()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            _url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
            listener.Stop();
            Environment.SetEnvironmentVariable("VALRONIX_ESTIMATES_API_URL", _url + "/");
            RuntimeHelpers.RunClassConstructor(typeof(MobileCore.Constants.Api).TypeHandle);

            _data = Path.Combine(Path.GetTempPath(), "valronix-estimates-" + Guid.NewGuid().ToString("N"));
            BlobCache.LocalMachine = new SQLitePersistentBlobCache(Path.Combine(_data, "blobs.json"));
            BlobCache.UserAccount = new SQLitePersistentBlobCache(Path.Combine(_data, "userblobs.json"));
            BlobCache.Secure = new SQLitePersistentBlobCache(Path.Combine(_data, "secret.json"));
        }

        readonly WebApplication _server = EstimatesApiServer.Program.Start(_url);

        public void Dispose()
        {
            _server.StopAsync().GetAwaiter().GetResult();
            // A cache write the app left running may still add a file; the folder is then left in the temp directory.
            try
            {
                if (Directory.Exists(_data))
                    Directory.Delete(_data, true);
            }
            catch (IOException)
            {
            }
        }
    }

    [CollectionDefinition(EstimatesServer.Collection, DisableParallelization = true)]
    public class EstimatesServerCollection : ICollectionFixture<EstimatesServer>
    {
    }
}
