/*
 * Android screen for requesting a password reset: it creates its view model, inflates the layout
 * and labels its controls, then binds the email field, button state, loading indicator and reset
 * command to that view model. The reset command's result drives the outcome: a success shows a
 * toast and triggers the back command, whose emission finishes the activity, while a failure shows
 * a modal alert.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Activities;
using EightBot.BigBang.Droid.Enums;
using EightBot.BigBang.Droid.Views;
using EightBot.BigBang.Extensions;
using EightBot.Droid.FloatLabeledEditText;
using ValroNix.MobileCore.Values;
using ReactiveUI;

namespace ValroNix.Droid.Activities
{
	/// <summary>
	/// Declaring Login as the parent activity gives NavUtils the target used for Up navigation in
	/// OnOptionsItemSelected.
	/// </summary>
	[Activity(Label = "ResetPassword", Icon = "@drawable/RENTAREL_SplashLogo", Theme="@style/RENTAREL.Orange", ParentActivity = typeof(Login), ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]			
	public class ResetPassword : FragmentActivityBase<MobileCore.ViewModels.ResetPassword>
	{
		FloatLabeledEditText emailAddress;				
		Button resetPassword;
		ProgressBar loading;

		#region implemented abstract members of ActivityControllerBase

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			this.ViewModel = new MobileCore.ViewModels.ResetPassword();
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch(item.ItemId)
			{
			    // The action bar home button, enabled in SetupUserInterface, returns to the
			    // declared parent; the item is still passed to the base handler afterwards.
			    case global::Android.Resource.Id.Home:
			        NavUtils.NavigateUpFromSameTask(this);
			        break;
			}
			return base.OnOptionsItemSelected(item);
		}

		protected override void SetupUserInterface(Bundle savedInstanceState)
		{
			// Get our UI controls from the loaded layout			
			SetContentView (Resource.Layout.ResetPassword);

			this.ActionBar.SetDisplayHomeAsUpEnabled (true);
			this.ActionBar.SetHomeButtonEnabled (true);

			// Setup titles
			this.Title = Strings.ResetPassword_Title;

			loading = FindViewById<ProgressBar> (Resource.Id.Loading);
			emailAddress = FindViewById<FloatLabeledEditText>(Resource.Id.EmailAddress);
			emailAddress.Hint = Strings.ResetPassword_EmailAddress;
			resetPassword = FindViewById<Button>(Resource.Id.ResetPassword);
			resetPassword.Text = Strings.ResetPassword_ResetPassword;
		}

		protected override void BindControls()
		{
			// Bind Commands
			this.Bind (ViewModel, vm => vm.EmailAddress, c => c.emailAddress.Text).DisposeWith (ControlBindings.Value);
			// The reset button is enabled only while the view model reports valid input.
			this.OneWayBind (ViewModel, vm => vm.IsValid, c => c.resetPassword.Enabled).DisposeWith(ControlBindings.Value);

			this.WhenAnyValue (x => x.ViewModel.IsLoading)
				.ObserveOn (RxApp.MainThreadScheduler)
				.Subscribe (isLoading => 
				{
					// The keyboard is dismissed on every change of IsLoading, including when
					// loading ends; Gone removes the spinner from layout instead of leaving empty
					// space.
					Utilities.DismissKeyboard((Activity)this);
					loading.Visibility = isLoading ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
				})
				.DisposeWith (ControlBindings.Value);

			this.BindCommand (ViewModel, vm => vm.ResetPasswordCommand, c => c.resetPassword)
				.DisposeWith (ControlBindings.Value);

			// Each value the reset command emits is a success flag; the async lambda lets the
			// failure alert be awaited inside the handler.
			this.WhenAnyObservable (x => x.ViewModel.ResetPasswordCommand)
				.Subscribe (async success => 
					{
						if (success)
						{
							Toast.MakeText(this, Strings.ResetPassword_NewPasswordSent, ToastLength.Long).Show();
							ViewModel.NavigateBackCommand.Execute(null);
						}
						else
						{
							await ModalAlertDialog.ShowModalAlertViewAsync(this, null, Strings.ResetPassword_InvalidInformation, Strings.Common_Ok, null, null, default(Color));
						}

						if (success)
							ViewModel.NavigateBackCommand.Execute(null);
					})
				.DisposeWith (ControlBindings.Value);

			// Finish runs through the main thread scheduler, so it executes on the UI thread
			// whichever thread the back command emits on.
			this.WhenAnyObservable (x => x.ViewModel.NavigateBackCommand)
				.ObserveOn (RxApp.MainThreadScheduler)
				.Subscribe (_ => 
					{				
						Finish ();
					})
				.DisposeWith (ControlBindings.Value);
		}

		#endregion
	}
}
