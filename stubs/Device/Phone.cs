// The phone, in this process: a main thread that runs Android's main looper, the app's server stand-in
// on 127.0.0.1, and the app installed from the APK (ValroNix.Droid) and started from its launcher.
// Send runs one command on the main thread, lets the app run until it is idle and gives back the screen.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Microsoft.AspNetCore.Builder;
using Plugin.DeviceInfo;
using ReactiveUI;
using System.Reactive.Concurrency;
using Xamarin.Forms.Platform.Android;

namespace ValroNix.Device
{
    public sealed class Phone : IDisposable
    {
        public static readonly string[] Apps = { "drugs", "estimates" };

        static readonly TimeSpan Soon = TimeSpan.FromSeconds(1);

        readonly Thread _main;
        WebApplication _server;
        ProgressDialog _loading;

        Phone(string dataDir)
        {
            DataDir = Path.GetFullPath(dataDir);
            using (var ready = new ManualResetEventSlim())
            {
                _main = new Thread(() =>
                {
                    // The phone's locale (two decimals by default, as on the phone); the app's work started from its main thread carries it.
                    var locale = new System.Globalization.CultureInfo("en-US") { NumberFormat = { NumberDecimalDigits = 2 } };
                    Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = locale;
                    Looper.PrepareMainLooper();
                    ready.Set();
                    Looper.Loop();
                }) { IsBackground = true, Name = "main" };
                _main.Start();
                ready.Wait();
            }
        }

        public string DataDir { get; }

        /// <summary>
        /// Starts the app's server stand-in, points the app's URL settings at it, boots the APK with its
        /// data under dataDir (a folder in the temp directory when null) and starts the app's launcher.
        /// </summary>
        public static Phone Start(string app, string dataDir = null)
        {
            var phone = new Phone(dataDir ?? Path.Combine(Path.GetTempPath(), "valronix-device", app));
            var launcher = typeof(ValroNix.Droid.DrugsActivity);
            if (app == "estimates")
            {
                phone._server = EstimatesApiServer.Program.Start("http://127.0.0.1:0");
                Environment.SetEnvironmentVariable("VALRONIX_ESTIMATES_API_URL", phone._server.Urls.First() + "/");
                Environment.SetEnvironmentVariable("VALRONIX_ESTIMATES_SECONDARY_API_URL", phone._server.Urls.First() + "/");
                Environment.SetEnvironmentVariable("VALRONIX_EXTERNAL_PARTS_API_URL", phone._server.Urls.First() + "/");
                launcher = typeof(ValroNix.Droid.Activities.SplashScreen);
            }
            else
            {
                phone._server = DrugApiServer.Program.Start("http://127.0.0.1:0");
                var url = phone._server.Urls.First();
                Environment.SetEnvironmentVariable("VALRONIX_MOBILE_API_URL", url);
                Environment.SetEnvironmentVariable("VALRONIX_TRACKING_API_URL", url);
            }
            phone.OnMain(() =>
            {
                // ReactiveUI's Android platform runs main-thread work on the main looper: at once when already there.
                RxApp.MainThreadScheduler = new SynchronizationContextScheduler(SynchronizationContext.Current, false);
                UserDialogs.Handler = phone.ShowDialog;
                Xamarin.Essentials.Launcher.Handler = uri => Application.Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.ToString())));
                HostDevice.HostScreenHeight = 1920;
                var application = ActivityThread.Boot(launcher.Assembly, phone.DataDir);
                HostDevice.HostAppVersion = ActivityThread.VersionName;
                application.StartActivity(new Intent(application, launcher));
                return 0;
            });
            phone.WaitIdle(TimeSpan.FromMilliseconds(250), TimeSpan.FromSeconds(30));
            return phone;
        }

        /// <summary>Runs one command and gives back the screen after it.</summary>
        public string Send(string command)
        {
            var words = command.Trim().Split(' ', 2);
            var verb = words[0].ToLowerInvariant();
            var error = verb == "wait" || verb == "show" ? null : OnMain(() => Execute(verb, words.Length > 1 ? words[1].Trim() : ""));
            if (verb == "wait")
            {
                WaitIdle(TimeSpan.FromMilliseconds(1500), TimeSpan.FromSeconds(120));
            }
            else
            {
                WaitIdle(TimeSpan.FromMilliseconds(250), TimeSpan.FromSeconds(30));
            }
            var screen = OnMain(Screen);
            return error == null ? screen : error + "\n" + screen;
        }

        /// <summary>The user leaves the app (it goes to the background, as before a phone ends it), then the phone stops.</summary>
        public void Dispose()
        {
            OnMain(() =>
            {
                ActivityThread.Home();
                return 0;
            });
            WaitIdle(TimeSpan.FromMilliseconds(250), TimeSpan.FromSeconds(30));
            Looper.MainLooper.Quit();
            _main.Join();
            _server?.StopAsync().GetAwaiter().GetResult();
        }

        /// <summary>The phone's clipboard: `copy TEXT` puts on it what the user selected and copied.</summary>
        static ClipboardManager Clipboard => (ClipboardManager)Application.Context.GetSystemService(Context.ClipboardService);

        static string Execute(string verb, string rest)
        {
            switch (verb)
            {
                case "back":
                    ActivityThread.Back();
                    return null;
                case "copy":
                    Clipboard.Text = rest;
                    return null;
                case "answer":
                    var dialog = ActivityThread.Dialogs.OfType<AlertDialog>().LastOrDefault(d => !(d is ProgressDialog));
                    if (dialog == null)
                    {
                        return "no dialog is open";
                    }
                    return dialog.Answer(rest) ? null : "the dialog has no button " + rest;
                case "choose":
                    // The outside app that took the waiting intent (a file chooser) gives back a file of the phone's data folder.
                    var sent = ActivityThread.WaitingForResult.LastOrDefault();
                    var file = Path.Combine(ActivityThread.DataDir, rest);
                    if (sent == null || !File.Exists(file))
                    {
                        return sent == null ? "no app waits for a file" : "no file " + rest + " on the phone";
                    }
                    ActivityThread.DeliverResult(sent, Result.Ok, new Intent((string)null, Android.Net.Uri.Parse("file://" + file)));
                    return null;
                case "type":
                case "tap":
                case "pick":
                case "hold":
                case "drag":
                case "menu":
                case "enter":
                case "scroll":
                case "draw":
                    // A dialog over a Forms page takes the touches as an Android one does.
                    return ActivityThread.TopActivity is FormsAppCompatActivity && !ActivityThread.Dialogs.OfType<AlertDialog>().Any()
                        ? FormsScreen.Act(verb, rest)
                        : ActivityThread.TopActivity != null ? AndroidScreen.Act(verb, rest, ActivityThread.TopActivity) : "nothing on screen to " + verb;
                default:
                    return "commands: show, type NAME TEXT, tap NAME, pick NAME N, hold NAME N, drag NAME FROM TO, menu NAME, enter NAME, scroll NAME, draw NAME X,Y X,Y ..., answer BUTTON, copy TEXT, choose PATH, back, wait, quit";
            }
        }

        static string Screen()
        {
            var screen = new StringBuilder();
            var activity = ActivityThread.TopActivity;
            if (activity == null)
            {
                screen.AppendLine("(the app is closed)");
            }
            else
            {
                screen.Append('[').Append(activity.Title ?? activity.GetType().Name).Append("] ");
                if (activity is FormsAppCompatActivity)
                {
                    FormsScreen.Print(screen);
                }
                else
                {
                    AndroidScreen.Print(screen, activity);
                }
            }
            foreach (var dialog in ActivityThread.Dialogs.OfType<AlertDialog>())
            {
                screen.AppendLine(dialog is ProgressDialog
                    ? "loading: " + dialog.Message
                    : "dialog: " + string.Join(" ", new[] { dialog.Title, dialog.Message }.Where(s => !string.IsNullOrEmpty(s))
                        .Concat(dialog.Buttons.Select(b => "[" + b + "]"))));
            }
            Drain(ActivityThread.Toasts, screen, "toast: ", t => t);
            // What was printed: the PDF file each print job wrote.
            Drain(ActivityThread.Printed, screen, "printed: ", p => p);
            Drain(ActivityThread.SentIntents, screen, "sent: ", i => i.ToString());
            Drain(ActivityThread.Crashes, screen, "crash: ", e => Environment.GetEnvironmentVariable("VALRONIX_DEVICE_TRACE") != null ? e.ToString() : e.GetType().Name + ": " + e.Message);
            if (!string.IsNullOrEmpty(Clipboard.Text))
            {
                screen.AppendLine("clipboard: " + Clipboard.Text);
            }
            return screen.ToString().TrimEnd();
        }

        static void Drain<T>(System.Collections.Generic.List<T> list, StringBuilder screen, string label, Func<T, string> text)
        {
            foreach (var item in list)
            {
                screen.Append(label).AppendLine(text(item));
            }
            list.Clear();
        }

        /// <summary>Acr.UserDialogs on this phone: alerts and confirms as Android dialogs, loading, toasts.</summary>
        Task<bool> ShowDialog(DialogRequest request)
        {
            var done = new TaskCompletionSource<bool>();
            void Show()
            {
                var context = (Context)ActivityThread.TopActivity ?? Application.Context;
                switch (request.Kind)
                {
                    case DialogKind.Alert:
                    case DialogKind.Confirm:
                        var builder = new AlertDialog.Builder(context).SetTitle(request.Title).SetMessage(request.Message)
                            .SetPositiveButton(request.OkText, (sender, e) => done.TrySetResult(true));
                        if (request.Kind == DialogKind.Confirm)
                        {
                            builder.SetNegativeButton(request.CancelText, (sender, e) => done.TrySetResult(false));
                        }
                        var dialog = builder.Create();
                        dialog.CancelEvent += (sender, e) => done.TrySetResult(false);
                        dialog.Show();
                        return;
                    case DialogKind.Loading:
                        _loading?.Dismiss();
                        _loading = new ProgressDialog(context);
                        _loading.SetMessage(request.Title);
                        _loading.SetCancelable(false);
                        _loading.Show();
                        break;
                    case DialogKind.HideLoading:
                        _loading?.Dismiss();
                        _loading = null;
                        break;
                    case DialogKind.Toast:
                        Toast.MakeText(context, request.Message, ToastLength.Short).Show();
                        break;
                }
                done.TrySetResult(true);
            }
            if (Looper.MainLooper.IsCurrentThread)
            {
                Show();
            }
            else
            {
                new Handler(Looper.MainLooper).Post(Show);
            }
            return done.Task;
        }

        /// <summary>
        /// Lets the app run until it has been idle for the quiet time: nothing queued or due soon, and no
        /// async call still awaiting, unless it awaits the user's answer to a dialog or to the barcode scan screen.
        /// </summary>
        void WaitIdle(TimeSpan quiet, TimeSpan limit)
        {
            var since = DateTime.UtcNow;
            var end = DateTime.UtcNow + limit;
            while (DateTime.UtcNow < end)
            {
                var idle = OnMain(() => Looper.MainLooper.IsIdle(Soon, ActivityThread.Dialogs.OfType<AlertDialog>().Any(d => !(d is ProgressDialog)) ||
                    ActivityThread.TopActivity is ZXing.Mobile.ScanActivity));
                if (!idle)
                {
                    since = DateTime.UtcNow;
                }
                else if (DateTime.UtcNow - since >= quiet)
                {
                    return;
                }
                Thread.Sleep(25);
            }
        }

        T OnMain<T>(Func<T> work)
        {
            var result = new TaskCompletionSource<T>();
            new Handler(Looper.MainLooper).Post(() =>
            {
                try
                {
                    result.SetResult(work());
                }
                catch (Exception e)
                {
                    result.SetException(e);
                }
            });
            return result.Task.GetAwaiter().GetResult();
        }
    }
}
