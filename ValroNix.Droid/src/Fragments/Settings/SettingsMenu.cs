/*
 * Android fragment that shows a list of settings and opens a settings sub-screen when the view
 * model asks for one. The view model is created in the constructor, and the list view is looked up
 * in SetupUserInterface before BindControls and OnResume use it. BindControls ties the action bar
 * title and list contents to the view model. It also turns each navigation command into a fragment
 * replacement on the back stack, and passes list clicks to the clicked row's AcceptCommand.
 * OnResume asks the view model to load the settings list.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Extensions;
using ReactiveUI;
using ValroNix.MobileCore.ViewModels.Settings;
using ValroNix.Droid.AdapterViews.Settings;

namespace ValroNix.Droid.Fragments.Settings
{
    public class SettingsMenu : SupportFragmentBase<ValroNix.MobileCore.ViewModels.Settings.SettingsMenu>
    {
        /// <summary>
        /// Stays null until SetupUserInterface runs; OnResume and BindControls dereference it
        /// without checks.
        /// </summary>
        ListView List;
        /// <summary>
        /// Kept as a field so the item-click handler can map a clicked position back to its
        /// Setting.
        /// </summary>
        ReactiveListAdapter<Setting> ListAdapter;

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsMenu"/> class.
        /// </summary>
        public SettingsMenu()
        {
            // Created here so ViewModel is already set when the bindings read it.
            ViewModel = new ValroNix.MobileCore.ViewModels.Settings.SettingsMenu();
        }

        /// <summary>
        /// Raises the create view event.
        /// </summary>
        /// <param name="inflater">Inflater.</param>
        /// <param name="container">Container.</param>
        /// <param name="savedInstanceState">Saved instance state.</param>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated without attaching to a parent; the returned view is what the fragment
            // shows, and the base result is discarded.
            var ignored = inflater.Inflate(Resource.Layout.SettingsMenu, null);
            base.OnCreateView(inflater, container, savedInstanceState);
            return ignored;
        }

        /// <summary>
        /// Called when [resume].
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            HasOptionsMenu = false;
            List.ChoiceMode = ChoiceMode.Single;
            // Runs on every resume, including when a sub-screen is popped off the back stack, so
            // the list is requested again each time.
            ViewModel.GetSettingsListCommand.Execute(null);

        }

        /// <summary>
        /// Setups the user interface.
        /// </summary>
        protected override void SetupUserInterface(View view)
        {
            List = view.FindViewById<ListView>(Resource.Id.SettingsListView);
        }

        /// <summary>
        /// Binds the controls.
        /// </summary>
        protected override void BindControls()
        {
            this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title).DisposeWith(ControlBindings.Value);
            // The adapter builds one SettingsMenuItemView per entry in ViewModel.SettingsList.
            List.Bind(ListAdapter = new ReactiveListAdapter<Setting>(
                ViewModel.SettingsList, (viewModel, parent) => 
                    new SettingsMenuItemView(viewModel, this.Activity, parent)));

            // Each command subscription follows the same pattern: ObserveOn moves to the UI thread
            // so the fragment transaction runs there. AddToBackStack(null) lets Back return to
            // this menu, and DisposeWith ties the subscription's lifetime to ControlBindings.
            this.WhenAnyObservable(c => c.ViewModel.MyProfileCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    FragmentManager.BeginTransaction().Replace(Resource.Id.form_container, new ValroNix.Droid.Fragments.Settings.MyProfile()).AddToBackStack(null).Commit();
                }).DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(c => c.ViewModel.PasswordManagementCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    FragmentManager.BeginTransaction().Replace(Resource.Id.form_container, new ValroNix.Droid.Fragments.Settings.ManagePassword()).AddToBackStack(null).Commit();
                }).DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(c => c.ViewModel.RatesCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    FragmentManager.BeginTransaction().Replace(Resource.Id.form_container, new ValroNix.Droid.Fragments.Settings.SettingsRates()).AddToBackStack(null).Commit();
                }).DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(c => c.ViewModel.ConfigureEnvironmentCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    FragmentManager.BeginTransaction().Replace(Resource.Id.form_container, new ValroNix.Droid.Fragments.Settings.SettingsEnvironmentFragment()).AddToBackStack(null).Commit();
                }).DisposeWith(ControlBindings.Value);

            List.Events()
                .ItemClick
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe((args) =>
                {
                    // The click position indexes the adapter; a null entry ends the handler
                    // without doing anything.
                    var vm = ListAdapter[args.Position];

                    if (vm == null)
                    {
                        return;
                    }

                    // The click is handed to the row's own view model rather than handled by this
                    // fragment.
                    vm.AcceptCommand.Execute(null);

                }).DisposeWith(ControlBindings.Value);
        }
    }
}
