// Stand-in for EightBot.BigBang.Droid's support fragment base, written from 002's callers. A screen is
// a support fragment that is ReactiveUI's IViewFor of its view model. Its lifecycle: OnCreateView (the
// derived screen inflates) -> OnViewCreated: SetupUserInterface(view), UserInterfaceSetup telling
// whether it already ran for that same view -> OnResume: the activity hears the home button does not open
// the drawer (screens that want it say so in BindControls), BindControls runs when the bindings are not
// alive, then Activated fires. The bindings (ControlBindings) end when the fragment pauses or its view is
// destroyed unless MaintainBindings is set, and always when it is destroyed; ControlReferences end with the view.
// CreateOptionsMenuCompleted fires at the end of OnCreateOptionsMenu. SwitchToFragment pushes a screen
// onto the back stack in the activity's main container; the activity's back key asks
// ProcessBackButtonPressed first. Objects handed between screens are kept for the whole app.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using EightBot.BigBang.Droid.Activities;
using EightBot.BigBang.Droid.Enums;
using EightBot.BigBang.Droid.Interfaces;
using EightBot.BigBang.Droid.Views;
using ReactiveUI;
using Color = Android.Graphics.Color;

namespace EightBot.BigBang.Droid.Interfaces
{
    /// <summary>A screen the activity asks before the back key (or up) leaves it.</summary>
    public interface IFragmentNavigatingBack
    {
        Task<NavigationAction> ProcessBackButtonPressed(NavigationDirection navigationDirection);
    }
}

namespace EightBot.BigBang.Droid.Fragments
{
    static class SharedPassingObjects
    {
        internal static readonly Dictionary<string, object> Objects = new Dictionary<string, object>();
    }

    public abstract class SupportFragmentBase<TViewModel> : Fragment, IViewFor<TViewModel>, INotifyPropertyChanged, IFragmentNavigatingBack
        where TViewModel : class
    {
        /// <summary>Objects one screen hands to the next: shared by every fragment of the app (a generic class's static is per view model type).</summary>
        static Dictionary<string, object> PassingObjects => SharedPassingObjects.Objects;

        readonly Subject<Unit> _activated = new Subject<Unit>();
        readonly Subject<Unit> _createOptionsMenuCompleted = new Subject<Unit>();
        TViewModel _viewModel;
        View _setUpView;
        bool _bindingsAlive;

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

        public Lazy<CompositeDisposable> ControlBindings { get; private set; } = NewDisposables();

        public Lazy<CompositeDisposable> ControlReferences { get; private set; } = NewDisposables();

        /// <summary>Keeps the bindings alive while the fragment is paused and its view destroyed, until the fragment is destroyed.</summary>
        public bool MaintainBindings { get; set; }

        /// <summary>True while SetupUserInterface runs again for the view it already set up.</summary>
        protected bool UserInterfaceSetup { get; private set; }

        /// <summary>Fires on every resume, after BindControls.</summary>
        public IObservable<Unit> Activated => _activated;

        public IObservable<Unit> CreateOptionsMenuCompleted => _createOptionsMenuCompleted;

        protected virtual void SetupUserInterface(View view)
        {
        }

        protected virtual void BindControls()
        {
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            UserInterfaceSetup = ReferenceEquals(view, _setUpView);
            SetupUserInterface(view);
            _setUpView = view;
            UserInterfaceSetup = true;
        }

        public override void OnResume()
        {
            base.OnResume();
            SetOpenDrawerToggle(false);
            if (!_bindingsAlive)
            {
                _bindingsAlive = true;
                BindControls();
            }
            _activated.OnNext(Unit.Default);
        }

        public override void OnPause()
        {
            if (!MaintainBindings)
            {
                DisposeBindings();
            }
            base.OnPause();
        }

        public override void OnDestroyView()
        {
            if (!MaintainBindings)
            {
                DisposeBindings();
            }
            if (ControlReferences.IsValueCreated)
            {
                ControlReferences.Value.Dispose();
                ControlReferences = NewDisposables();
            }
            base.OnDestroyView();
        }

        public override void OnDestroy()
        {
            DisposeBindings();
            base.OnDestroy();
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            _createOptionsMenuCompleted.OnNext(Unit.Default);
        }

        /// <summary>Asked before the back key (or up) leaves the screen; the default lets it go back.</summary>
        public virtual Task<NavigationAction> ProcessBackButtonPressed(NavigationDirection navigationDirection) =>
            Task.FromResult(NavigationAction.Default);

        /// <summary>Shows the fragment in place of the current screen, on the back stack (named after its class).</summary>
        public void SwitchToFragment(Fragment fragment) => SwitchToFragment(fragment, null);

        public void SwitchToFragment(Fragment fragment, Bundle args)
        {
            if (args != null)
            {
                fragment.Arguments = args;
            }
            Activity.SupportFragmentManager.BeginTransaction()
                .Replace(MainContainerId, fragment)
                .AddToBackStack(fragment.GetType().Name)
                .Commit();
        }

        /// <summary>Hands the objects to the next screen (SavePassingObject), then shows it.</summary>
        public void SwitchToFragment(Fragment fragment, Bundle args, params KeyValuePair<string, object>[] passingObjects)
        {
            foreach (var passing in passingObjects)
            {
                SavePassingObject(passing.Key, passing.Value);
            }
            SwitchToFragment(fragment, args);
        }

        /// <summary>Shows the fragments one over the other, each on the back stack, the last on top.</summary>
        public void SwitchToFragments(params Fragment[] fragments)
        {
            foreach (var fragment in fragments)
            {
                SwitchToFragment(fragment);
            }
        }

        /// <summary>
        /// Replaces the screens from stack depth `depth` up (the activity's root screen is depth 0, the stack's
        /// first entry) with the fragment: the back stack keeps its first `depth` entries.
        /// </summary>
        public void ReplaceFragmentStack(int depth, Fragment fragment)
        {
            var manager = Activity.SupportFragmentManager;
            var keep = Math.Max(0, depth);
            if (manager.BackStackEntryCount > keep)
            {
                manager.PopBackStack(manager.GetBackStackEntryAt(keep).Id, FragmentManager.PopBackStackInclusive);
            }
            SwitchToFragment(fragment);
        }

        public void SavePassingObject(string key, object value) => PassingObjects[key] = value;

        public T GetPassingObject<T>(string key, T defaultValue = default(T)) =>
            PassingObjects.TryGetValue(key, out var value) && value is T found ? found : defaultValue;

        public void RemovewPassingObject(string key) => PassingObjects.Remove(key);

        /// <summary>Tells the hosting activity whether the action bar's home button opens the navigation drawer.</summary>
        protected void SetOpenDrawerToggle(bool openDrawer) => (Activity as FragmentActivityBase)?.SetOpenDrawerToggle(openDrawer);

        protected Task<SelectedModalAlertViewButton> ShowModalAlertViewAsync(Context context, string title, string promptText,
            string neutralButtonText = null, string positiveButtonText = null, string negativeButtonText = null,
            Color titleColor = default(Color), Color background = default(Color)) =>
            ModalAlertDialog.ShowModalAlertViewAsync(context, title, promptText, neutralButtonText, positiveButtonText, negativeButtonText, titleColor, background);

        /// <summary>The container of the screen this fragment belongs to (a pager page navigates its whole screen).</summary>
        int MainContainerId
        {
            get
            {
                Fragment top = this;
                while (top.ParentFragment != null)
                {
                    top = top.ParentFragment;
                }
                return top.Id;
            }
        }

        void DisposeBindings()
        {
            if (ControlBindings.IsValueCreated)
            {
                ControlBindings.Value.Dispose();
                ControlBindings = NewDisposables();
            }
            _bindingsAlive = false;
        }

        static Lazy<CompositeDisposable> NewDisposables() => new Lazy<CompositeDisposable>(() => new CompositeDisposable());
    }
}
