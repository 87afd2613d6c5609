/*
 * Android settings screen that shows the current API environment's name and URL, with a button
 * that runs the view model's switch command. The fragment creates its own view model,
 * SetupUserInterface looks up the three widgets, and BindControls ties them to view model
 * properties. Every binding is disposed with ControlBindings.Value. The up arrow or close item
 * pops the back stack, and output from LogoutCommand starts logout on the host MainActivity.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Fragments;
using ValroNix.MobileCore.ViewModels.Settings;
using ReactiveUI;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using EightBot.BigBang.Extensions;
using ValroNix.Droid.Activities;

namespace ValroNix.Droid.Fragments.Settings
{
    public class SettingsEnvironmentFragment : SupportFragmentBase<SettingsEnvironmentViewModel>
    {
        private TextView _textViewApiUrl;
        private TextView _textViewApiName;
        private Button _buttonChange;

        public SettingsEnvironmentFragment()
        {
            ViewModel = new SettingsEnvironmentViewModel();
        }

        public override void OnResume()
        {
            base.OnResume();

            // Runs on every resume, so the up arrow is re-enabled each time the fragment returns.
            // HasOptionsMenu lets OnOptionsItemSelected receive menu events.
            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            HasOptionsMenu = true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == global::Android.Resource.Id.Home ||
                item.ItemId == Resource.Id.action_close)
            {
                // After popping, control still falls through to the base handler.
                FragmentManager.PopBackStack();
            }

            return base.OnOptionsItemSelected(item);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The layout is inflated without a parent. The inflated view is returned, not the
            // result of base.OnCreateView.
            View view = inflater.Inflate(Resource.Layout.SettingsEnvironment, null);
            base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

        protected override void SetupUserInterface(View view)
        {
            _textViewApiUrl = view.FindViewById<TextView>(Resource.Id.EnvironmentUrlTextView);
            _textViewApiName = view.FindViewById<TextView>(Resource.Id.EnvironmentNameTextView);
            _buttonChange = view.FindViewById<Button>(Resource.Id.EnvironmentChangeButton);
        }

        protected override void BindControls()
        {
            this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title).DisposeWith(ControlBindings.Value);
            this.BindCommand(ViewModel, vm => vm.SwitchEnvironmentCommand, c => c._buttonChange).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.ButtonTitle, c => c._buttonChange.Text).DisposeWith(ControlBindings.Value);
            // Two-way bindings, so text changes in these views flow back to the view model.
            this.Bind(ViewModel, vm => vm.CurrentApiUrl, c => c._textViewApiUrl.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.CurrentApiName, c => c._textViewApiName.Text).DisposeWith(ControlBindings.Value);

            // WhenAnyObservable follows whichever command ViewModel currently holds.
            this.WhenAnyObservable(x => x.ViewModel.LogoutCommand)
                .Subscribe(result => (Activity as MainActivity).StartLogout())
                .DisposeWith(ControlBindings.Value);
        }
    }
}
