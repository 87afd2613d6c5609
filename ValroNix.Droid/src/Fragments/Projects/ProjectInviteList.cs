/*
 * Lists project invites, opens an invite's edit screen when the view model asks for it, and shows
 * loading and empty-list states. The invites are reloaded on every resume. Each row is a
 * ProjectInviteView over one ProjectInvite, and clicking a row runs that invite's SelectCommand.
 */
using System;
using System.Reactive.Linq;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using ValroNix.MobileCore.ViewModels.Projects;
using ReactiveUI;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Extensions;
using ValroNix.Droid.AdapterViews.Projects;

namespace ValroNix.Droid.Fragments.Projects
{
	public class ProjectInviteList : EightBot.BigBang.Droid.Fragments.SupportFragmentBase<ValroNix.MobileCore.ViewModels.Projects.ProjectInviteList>
	{
		ProgressBar ProgressBar;
		ListView List;
		ReactiveListAdapter<ProjectInvite> Adapter;

		TextView EmptyListMessage;

		public ProjectInviteList()
		{
			ViewModel = new MobileCore.ViewModels.Projects.ProjectInviteList();
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.Fragment_ProjectInviteList, null);

			base.OnCreateView(inflater, container, savedInstanceState);

			return view;
		}


		public override void OnResume()
		{
            base.OnResume();
            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
			HasOptionsMenu = true;

			// Loading runs on each resume, so the list is refreshed after returning from the edit
			// screen.
			ViewModel.LoadCommand.Execute(null);
		}


		protected override void SetupUserInterface(View view)
		{
			ProgressBar = view.FindViewById<ProgressBar>(Resource.Id.LoadingIndicator);
			List = view.FindViewById<ListView>(Resource.Id.List);

			EmptyListMessage = view.FindViewById<TextView>(Resource.Id.EmptyListMessage);
		}

		protected override void BindControls() 
		{
			// The adapter wraps the view model's ProjectInvites collection and builds one
			// ProjectInviteView per item. Adapter stays null until this method runs.
			Adapter = new ReactiveListAdapter<ProjectInvite>(ViewModel.ProjectInvites, (viewModel, parent) => new ProjectInviteView(viewModel, Activity, parent));
			List.Bind(Adapter);

			List.Events().ItemClick.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(args => Adapter[args.Position].SelectCommand.Execute(null)).DisposeWith(ControlBindings.Value);

			this.WhenAnyObservable(x => x.ViewModel.NavigateToEditProjectInviteCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(projectInvite =>
				{
					var fragment = new EditProjectInvite(projectInvite);
					// The edit screen is built around the invite emitted by the navigation
					// command.
					SwitchToFragment(fragment);

				}).DisposeWith(ControlBindings.Value);

			this.WhenAnyValue(x => x.ViewModel.InviteCount).ObserveOn(RxApp.MainThreadScheduler).Subscribe(count =>
				{
					// A count of 0 shows the empty message, and a count of 3 hides it.
					EmptyListMessage.Visibility = count > 0 ? ViewStates.Gone : ViewStates.Visible;
				}).DisposeWith(ControlBindings.Value);

			this.WhenAnyValue(x => x.ViewModel.IsLoading).ObserveOn(RxApp.MainThreadScheduler).Subscribe(isLoading =>
				{
					// The progress bar is shown only while IsLoading is true and is removed from
					// layout otherwise.
					var visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;

					ProgressBar.Visibility = visibility;

				}).DisposeWith(ControlBindings.Value);
		}
	}
}
