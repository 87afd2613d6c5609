// Stand-in for Xamarin.Forms.Forms on Android: Init installs the headless platform services (main-thread
// calls and timers on the main looper, Application.Properties in a file) and registers the
// [ExportRenderer] and [Dependency] attributes of the app's assemblies.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Loader;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

[assembly: Dependency(typeof(Deserializer))]
[assembly: Dependency(typeof(ResourcesProvider))]

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized)
            {
                return;
            }
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            // Always Phone here; Forms on Android picks Phone or Tablet from the screen's smallest
            // width.
            Device.SetIdiom(TargetIdiom.Phone);
            // Only [ExportRenderer] is scanned for here; Forms on Android also registers exported
            // cells, image source handlers and fonts.
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();

        readonly Handler _main = new Handler(Looper.MainLooper);

        public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light here; Forms on Android reports Dark when the system is in night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _main.Post(action);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            void Tick()
            {
                if (callback())
                {
                    _main.PostDelayed(Tick, (long)interval.TotalMilliseconds);
                }
            }
            _main.PostDelayed(Tick, (long)interval.TotalMilliseconds);
        }

        public Ticker CreateTicker() => new NoAnimationTicker();

        public Assembly[] GetAssemblies() =>
            (AssemblyLoadContext.GetLoadContext(typeof(Forms).Assembly)?.Assemblies ?? AppDomain.CurrentDomain.GetAssemblies()).ToArray();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        /// <summary>The sizes Android's Forms platform gives a Label, in sp.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await Http.GetAsync(uri, cancellationToken);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync() : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorage();

        public void OpenUriAction(Uri uri) => Forms.Context.StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri.ToString())));

        public void QuitApplication() => (Forms.Context as global::Android.App.Activity)?.Finish();

        /// <summary>Nothing is measured: this device draws nothing.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
    }

    /// <summary>Animations end at once: with the system ticker off, Forms jumps to their last frame.</summary>
    class NoAnimationTicker : Ticker
    {
        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
        }

        protected override void DisableTimer()
        {
        }
    }

    /// <summary>A 411 x 731 dp phone at 2.625 pixels per dp, held upright.</summary>
    class AndroidDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// Fixed values here; Forms on Android reads these from the display and updates them when
        /// the device turns.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 1920 / ScalingFactor);

        public override double ScalingFactor => 2.625;
    }

    /// <summary>Application.Properties, kept in PropertyStore.forms in the app's files folder.</summary>
    class Deserializer : IDeserializer
    {
        static string StorePath => Path.Combine(Forms.Context.FilesDir.AbsolutePath, "PropertyStore.forms");

        public Task<System.Collections.Generic.IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!File.Exists(StorePath))
            {
                return Task.FromResult<System.Collections.Generic.IDictionary<string, object>>(null);
            }
            using (var stream = File.OpenRead(StorePath))
            {
                var serializer = new DataContractSerializer(typeof(System.Collections.Generic.Dictionary<string, object>));
                // A damaged or empty store file throws here; the deserializer Forms installs
                // catches the error and gives null.
                return Task.FromResult((System.Collections.Generic.IDictionary<string, object>)serializer.ReadObject(stream));
            }
        }

        public Task SerializePropertiesAsync(System.Collections.Generic.IDictionary<string, object> properties)
        {
            using (var stream = File.Create(StorePath))
            {
                new DataContractSerializer(typeof(System.Collections.Generic.Dictionary<string, object>))
                    .WriteObject(stream, new System.Collections.Generic.Dictionary<string, object>(properties));
            }
            return Task.CompletedTask;
        }
    }

    /// <summary>The app's isolated store (Forms' image cache): a folder in the app's files folder.</summary>
    class IsolatedStorage : IIsolatedStorageFile
    {
        static string Full(string path) => Path.Combine(Forms.Context.FilesDir.AbsolutePath, "IsolatedStorage", path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    /// <summary>The platform's system styles; this device has none, so dynamic lookups fall back to defaults.</summary>
    class ResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
