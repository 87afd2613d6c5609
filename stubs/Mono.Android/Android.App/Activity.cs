// Stand-in for Android.App.Activity: a screen that ActivityThread takes through its lifecycle. It holds
// its content view, its action bar and its options menu (built again after InvalidateOptionsMenu, on the
// main looper, as Android does before it next draws), and hands a picked menu item to
// OnOptionsItemSelected.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1
    }

    public partial class Activity : ContextWrapper
    {
        ActionBar _actionBar;
        Menu _optionsMenu;
        bool _menuPending;
        string _title;

        public Intent Intent { get; internal set; }

        public string Title
        {
            get => _title;
            set => _title = value;
        }

        public ActionBar ActionBar => _actionBar ?? (_actionBar = new ActionBar(this));

        public LayoutInflater LayoutInflater => LayoutInflater.From(this);

        /// <summary>
        /// A new MenuInflater is made on every read in this stub, unlike Android's Activity, which
        /// creates one on first use and returns that same inflater afterwards.
        /// </summary>
        public virtual MenuInflater MenuInflater => new MenuInflater(this);

        public Window Window { get; } = new Window();

        /// <summary>The root of the screen's views, once SetContentView has run.</summary>
        public View ContentView { get; private set; }

        public View CurrentFocus => ContentView?.FindFocus();

        public ScreenOrientation RequestedOrientation { get; set; }

        public bool IsFinishing { get; internal set; }

        public bool IsDestroyed { get; private set; }

        /// <summary>The options menu as the user sees it, built on first use.</summary>
        public IMenu OptionsMenu
        {
            get
            {
                if (_optionsMenu == null)
                {
                    BuildOptionsMenu();
                }
                return _optionsMenu;
            }
        }

        internal Result ResultCode { get; private set; } = Result.Canceled;

        internal Intent ResultData { get; private set; }

        internal Activity Caller { get; set; }

        internal int RequestCode { get; set; } = -1;

        public void SetContentView(int layoutResID) => ContentView = LayoutInflater.Inflate(layoutResID, null);

        public void SetContentView(View view) => ContentView = view;

        public View FindViewById(int id) => ContentView?.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread)
            {
                action();
            }
            else
            {
                new Handler(Looper.MainLooper).Post(action);
            }
        }

        public virtual void OnBackPressed() => Finish();

        public virtual void Finish() => ActivityThread.Finish(this);

        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public virtual void StartActivityForResult(Intent intent, int requestCode) => ActivityThread.StartActivityForResult(this, intent, requestCode);

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        internal virtual void DispatchActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        /// <summary>The menu is built again once the current work is done.</summary>
        public virtual void InvalidateOptionsMenu()
        {
            if (_menuPending)
            {
                return;
            }
            _menuPending = true;
            new Handler(Looper.MainLooper).Post(() =>
            {
                _menuPending = false;
                if (!IsFinishing)
                {
                    BuildOptionsMenu();
                }
            });
        }

        void BuildOptionsMenu()
        {
            var menu = new Menu(this);
            _optionsMenu = menu;
            if (DispatchCreateOptionsMenu(menu))
            {
                DispatchPrepareOptionsMenu(menu);
            }
        }

        internal virtual bool DispatchCreateOptionsMenu(IMenu menu) => OnCreateOptionsMenu(menu);

        internal virtual bool DispatchPrepareOptionsMenu(IMenu menu) => OnPrepareOptionsMenu(menu);

        /// <summary>For the host: the user picks a menu item (or the action bar's home button, Android.Resource.Id.Home).</summary>
        public virtual bool PerformOptionsItemSelected(IMenuItem item) => OnOptionsItemSelected(item);

        /// <summary>
        /// These lifecycle methods are empty in this stub, so an override that never calls base
        /// runs without error here, while Android throws SuperNotCalledException when an activity
        /// skips the base OnCreate, OnStart, OnResume, OnPause, OnStop or OnDestroy.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPostResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        internal void PerformCreate(Bundle state) => OnCreate(state);
        internal void PerformStart() => OnStart();
        internal void PerformResume()
        {
            OnResume();
            OnPostResume();
            InvalidateOptionsMenu();
        }
        internal void PerformPause() => OnPause();
        internal void PerformStop() => OnStop();
        internal void PerformDestroy()
        {
            OnDestroy();
            IsDestroyed = true;
        }
        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);
    }

    /// <summary>The activity's window: it keeps how the keyboard should behave.</summary>
    public class Window : Java.Lang.Object
    {
        public SoftInput SoftInputMode { get; private set; }

        public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;
    }
}

namespace Android.Views
{
    [System.Flags]
    public enum SoftInput
    {
        StateUnspecified = 0,
        StateVisible = 4,
        AdjustNothing = 48
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }
}
