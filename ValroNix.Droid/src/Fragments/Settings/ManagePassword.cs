/*
 * Lets the user enter and confirm a new password on a settings screen and save it through its view
 * model. The constructor creates the view model. SetupUserInterface looks up the widgets and fills
 * in their hints and texts. BindControls wires those widgets to view model properties and to the
 * save command, and every binding is disposed through ControlBindings. The save button is enabled
 * only while the view model reports IsValid, and a successful save shows a toast and pops this
 * fragment off the back stack.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Fragments;
using ModernHttpClient;
using ReactiveUI;
using ValroNix.Droid.Adapters;
using ValroNix.MobileCore.Constants;
using ValroNix.MobileCore.ViewModels.Settings;
using ValroNix.MobileCore.Values;
using EightBot.BigBang.Extensions;

namespace ValroNix.Droid.Fragments.Settings
{
    public class ManagePassword : SupportFragmentBase<MobileCore.ViewModels.Settings.ManagePassword>
	{
		ProgressBar _loading;
		EditText _password, _confirmPassword;
		TextView _passwordRequirements;
		Button _setNewPassword;

		public ManagePassword()
		{
			ViewModel = new MobileCore.ViewModels.Settings.ManagePassword();
		}

		public override void OnResume()
		{
			base.OnResume();

			Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);

			HasOptionsMenu = true;
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			switch (item.ItemId) 
			{
				// The system Up button and the brand logo both pop this fragment; any other item
				// falls through unchanged.
				case Android.Resource.Id.Home:
				case Resource.Id.ActionBrandHomeLogo:
					FragmentManager.PopBackStack ();
					break;

			}

			// The base handler runs for every item, including those that have already popped the
			// back stack.
			return base.OnOptionsItemSelected (item);
		}

		public override View OnCreateView(LayoutInflater inflater, global::Android.Views.ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.fragment_settings_new_password, null);

			// The base result is discarded; the freshly inflated password layout is what gets
			// returned.
			base.OnCreateView (inflater, container, savedInstanceState);

			return view;
		}

		protected override void SetupUserInterface(View view)
		{
			_loading = view.FindViewById<ProgressBar> (Resource.Id.LoadingView);

			_password = view.FindViewById<EditText> (Resource.Id.Password);
			_password.Hint = Strings.NewPassword_Password;

			_confirmPassword = view.FindViewById<EditText> (Resource.Id.ConfirmPassword);
			_confirmPassword.Hint = Strings.NewPassword_ConfirmPassword;

			_passwordRequirements = view.FindViewById<TextView> (Resource.Id.PasswordRequirements);
			// The requirement text is formatted with Validation.PasswordMinimumLength, so it
			// follows that constant.
			_passwordRequirements.Text = string.Format(Strings.Exception_PasswordLengthException, Validation.PasswordMinimumLength);

			_setNewPassword = view.FindViewById<Button> (Resource.Id.SetNewPassword);
			_setNewPassword.Text = Strings.NewPassword_SetNewPassword;
		}

		protected override void BindControls ()
		{
			this.OneWayBind (ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title)
				.DisposeWith (ControlBindings);

			this.BindCommand (ViewModel, vm => vm.SaveCommand, c => c._setNewPassword)
				.DisposeWith (ControlBindings);

			this.Bind (ViewModel, vm => vm.Password, c => c._password.Text)
				.DisposeWith (ControlBindings);

			this.Bind (ViewModel, vm => vm.ConfirmPassword, c => c._confirmPassword.Text)
				.DisposeWith (ControlBindings);

            this.OneWayBind(ViewModel, vm => vm.IsValid, c => c._setNewPassword.Enabled)
                        .DisposeWith(ControlBindings);

            // Merges the two flags so the progress bar shows when either is true; for example,
            // loading false and saving true gives Visible. Every emitted value also dismisses the
            // keyboard.
            this.WhenAnyValue(x => x.ViewModel.IsLoading)
				.CombineLatest (this.WhenAnyValue (x => x.ViewModel.IsSaving), (loading, saving) => loading || saving)
				.Subscribe (isLoading => {
					Utilities.DismissKeyboard(this);
					_loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
				})
				.DisposeWith (ControlBindings);

			// Each save result is a bool: true toasts success and leaves the screen, while false
			// toasts failure and keeps the user here.
			this.WhenAnyObservable (x => x.ViewModel.SaveCommand)
				.Subscribe (result => {
					if(result)
					{
						Toast.MakeText (Activity, Strings.Success_SavedSuccessfully, ToastLength.Long).Show();
						FragmentManager.PopBackStack();
					}
					else
					{
						Toast.MakeText (Activity, Strings.Exception_SaveFailed, ToastLength.Long).Show();
					}
				})
				.DisposeWith (ControlBindings);
		}
	}
}
