// Stand-in for EightBot.BigBang.Droid's fragment activity base, written from 002's callers. OnCreate
// runs SetupUserInterface (the derived activity sets its content view and finds its controls, then sets
// its ViewModel); BindControls runs once, on the first resume; ControlBindings end in OnDestroy. The
// back key first asks the screen on show (its ProcessBackButtonPressed) whether to go back. Screens tell
// the activity whether the action bar's home button opens the navigation drawer (SetOpenDrawerToggle);
// a drawer activity overrides that. While the activity is on show it shows the app's user errors
// (ReactiveUI's UserError) as alerts.
using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.OS;
using Android.Support.V4.App;
using EightBot.BigBang.Droid.Enums;
using EightBot.BigBang.Droid.Interfaces;
using ReactiveUI;

namespace EightBot.BigBang.Droid.Activities
{
    public abstract class FragmentActivityBase : FragmentActivity
    {
        /// <summary>Whether the screen on show wants the home button to open the navigation drawer.</summary>
        public bool OpenDrawerToggle { get; private set; }

        public virtual void SetOpenDrawerToggle(bool openDrawer) => OpenDrawerToggle = openDrawer;

        IDisposable _userErrors;

        protected override void OnResume()
        {
            base.OnResume();
            _userErrors = UserError.RegisterHandler(error => Observable.FromAsync(() =>
                Views.ModalAlertDialog.ShowModalAlertViewAsync(this, error.ErrorMessage, error.ErrorCauseOrResolution, "OK"))
                .Select(_ => RecoveryOptionResult.CancelOperation));
        }

        protected override void OnPause()
        {
            _userErrors?.Dispose();
            _userErrors = null;
            base.OnPause();
        }

        public override async void OnBackPressed()
        {
            if (await ProcessBackNavigation(NavigationDirection.Back))
            {
                base.OnBackPressed();
            }
        }

        /// <summary>
        /// Asks the screen on show (the last added fragment that is resumed) whether to leave it: true for
        /// Default, Proceed and Continue; false for Cancel, NoAction and PreviousInstanceReused.
        /// </summary>
        protected async Task<bool> ProcessBackNavigation(NavigationDirection direction)
        {
            var screen = SupportFragmentManager.Fragments.LastOrDefault(f => f.IsResumed && f is IFragmentNavigatingBack) as IFragmentNavigatingBack;
            var action = screen == null ? NavigationAction.Default : await screen.ProcessBackButtonPressed(direction);
            return action == NavigationAction.Default || action == NavigationAction.Proceed || action == NavigationAction.Continue;
        }
    }

    public abstract class FragmentActivityBase<TViewModel> : FragmentActivityBase, IViewFor<TViewModel>, INotifyPropertyChanged
        where TViewModel : class
    {
        TViewModel _viewModel;
        bool _bound;

        public event PropertyChangedEventHandler PropertyChanged;

        public TViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                if (!ReferenceEquals(_viewModel, value))
                {
                    _viewModel = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ViewModel)));
                }
            }
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (TViewModel)value;
        }

        public Lazy<CompositeDisposable> ControlBindings { get; } = new Lazy<CompositeDisposable>(() => new CompositeDisposable());

        protected virtual void SetupUserInterface(Bundle savedInstanceState)
        {
        }

        protected virtual void BindControls()
        {
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetupUserInterface(savedInstanceState);
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (!_bound)
            {
                _bound = true;
                BindControls();
            }
        }

        protected override void OnDestroy()
        {
            if (ControlBindings.IsValueCreated)
            {
                ControlBindings.Value.Dispose();
            }
            base.OnDestroy();
        }
    }
}
