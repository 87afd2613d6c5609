using System;
using System.Reactive.Linq;

using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;

using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Extensions;
using ReactiveUI;

using ValroNix.MobileCore.ViewModels.About;


namespace ValroNix.Droid.Fragments.About
{
	public class About : SupportFragmentBase<MobileCore.ViewModels.About.About>
	{
		private ISpanned TermsOfUseSpanned;
		private ISpanned PrivacyPolicySpanned;
		private ISpanned ThirdPartyStatementSpanned;

		private TextView Version;
		private TextView Copyright;
		private TextView TermsOfUse;
		private TextView PrivacyPolicy;
		private TextView ThirdPartyStatement;

		public About()
		{
			// The view model is created here so that it already exists when OnCreate runs its load
			// command.
			ViewModel = new MobileCore.ViewModels.About.About(false);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// The layout is inflated with no parent, so the container's layout parameters are not
			// applied, and the base call's return value is discarded.
			View view = Activity.LayoutInflater.Inflate(Resource.Layout.frg_about, null);
			base.OnCreateView(inflater, container, savedInstanceState);
			return view;
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
			HasOptionsMenu = false;

			// The values this command loads reach the screen only through the subscriptions set up
			// in BindControls.
			ViewModel.LoadCommand.Execute(null);
		}

		protected override void SetupUserInterface(View view)
		{
			Version = view.FindViewById<TextView>(Resource.Id.AppVersion);
			Copyright = view.FindViewById<TextView>(Resource.Id.Copyright);
			TermsOfUse = view.FindViewById<TextView>(Resource.Id.TermsOfUse);
			// LinkMovementMethod lets taps on the anchors produced by Html.FromHtml open their
			// links; without it they show as plain styled text.
			TermsOfUse.MovementMethod = LinkMovementMethod.Instance;
			PrivacyPolicy = view.FindViewById<TextView>(Resource.Id.PrivacyPolicy);
			PrivacyPolicy.MovementMethod = LinkMovementMethod.Instance;
			ThirdPartyStatement = view.FindViewById<TextView>(Resource.Id.ThirdPartyStatement);
			ThirdPartyStatement.MovementMethod = LinkMovementMethod.Instance;
		}

		protected override void BindControls()
		{
			// Each binding is added to ControlBindings.Value so it is disposed together with the
			// others.
			this.OneWayBind(ViewModel, vm => vm.Title, vc => vc.Activity.ActionBar.Title)
				.DisposeWith(ControlBindings.Value);

			this.OneWayBind(ViewModel, vm => vm.Version, vc => vc.Version.Text)
				.DisposeWith(ControlBindings.Value);

			this.OneWayBind(ViewModel, vm => vm.Copyright, vc => vc.Copyright.Text)
				.DisposeWith(ControlBindings.Value);

			// Updates are moved to the main thread because a TextView may only be changed from the
			// UI thread.
			this.WhenAnyValue(vc => vc.ViewModel.TermsOfUseLink)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(link =>
				{
					TermsOfUseSpanned = Html.FromHtml(link);
					TermsOfUse.TextFormatted = TermsOfUseSpanned;
				})
				.DisposeWith(ControlBindings.Value);

			this.WhenAnyValue(vc => vc.ViewModel.PrivacyPolicyLink)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(link =>
				{
					PrivacyPolicySpanned = Html.FromHtml(link);
					PrivacyPolicy.TextFormatted = PrivacyPolicySpanned;
				})
				.DisposeWith(ControlBindings.Value);

			this.WhenAnyValue(vc => vc.ViewModel.ThirdPartyLicensingStatement)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(link =>
				{
					ThirdPartyStatementSpanned = Html.FromHtml(link);
					ThirdPartyStatement.TextFormatted = ThirdPartyStatementSpanned;
				})
				.DisposeWith(ControlBindings.Value);
		}
	}
}
