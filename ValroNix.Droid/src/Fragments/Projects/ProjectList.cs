/*
 * Shows the user's projects as an Android list fragment and wires each screen action to commands
 * on a projects view model. The view model is created in the constructor and reloaded every time
 * the fragment resumes. Rx subscriptions in BindControls connect list taps, a long-press menu and
 * modal dialogs to the view model's commands, and push its loading state, title and count back to
 * the widgets on the main thread. Every binding is added to ControlBindings.
 */
using System;
using System.Reactive.Linq;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Enums;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Views;
using EightBot.BigBang.Extensions;
using ValroNix.Droid.AdapterViews.Projects;
using ValroNix.Droid.Fragments.Sites;
using ValroNix.MobileCore.ViewModels.Projects;
using ValroNix.MobileCore.Values;
using ReactiveUI;

namespace ValroNix.Droid.Fragments.Projects
{
	public class ProjectList : SupportFragmentBase<MobileCore.ViewModels.Projects.ProjectList>
	{
		ListView projectList;
		ProgressBar loading;
		TextView emptyProjectListMessage;
		/// <summary>
		/// Kept as a field so the tap handlers can map a clicked row position back to its Project.
		/// </summary>
		ReactiveListAdapter<Project> projectListAdapter;

		public ProjectList()
		{
			ViewModel = new MobileCore.ViewModels.Projects.ProjectList();
		}

		public override void OnResume()
		{
			base.OnResume();
			Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
			HasOptionsMenu = true;
			// Runs on each resume, so returning from another screen reloads the list.
			ViewModel.LoadCommand.Execute(null);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.AddProject:
					// The same AddCommand is also observed in BindControls, which opens the name
					// dialog for a new project.
					ViewModel.AddCommand.Execute(null);
					return true;
				default:
					return base.OnOptionsItemSelected(item);
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.Projects, null);
			base.OnCreateView(inflater, container, savedInstanceState);
			return view;
		}

		protected override void SetupUserInterface(View view)
		{
			projectList = view.FindViewById<ListView>(Resource.Id.List);
			loading = view.FindViewById<ProgressBar>(Resource.Id.Progress);
			emptyProjectListMessage = view.FindViewById<TextView>(Resource.Id.EmptyLabel);
		}

		protected override void BindControls()
		{
			SetOpenDrawerToggle(true);

			//Title
			this.OneWayBind(ViewModel, vm => vm.Title, s => s.Activity.ActionBar.Title).DisposeWith(ControlBindings.Value);

			//Bind projects
			projectList
				.Bind(projectListAdapter = new ReactiveListAdapter<Project>(
					ViewModel.ActiveProjects,
					(viewModel, parent) => new ProjectView(viewModel, Activity, parent)
				))
				.DisposeWith(ControlBindings.Value);

			//Binding for loading
			this.WhenAnyValue(x => x.ViewModel.IsLoading)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(isLoading =>
				{
					loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
				})
				.DisposeWith(ControlBindings.Value);

			//Project tap
			projectList.Events()
				.ItemClick
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(args =>
				{
					// A row whose position gives no project is ignored.
					var project = projectListAdapter[args.Position];
					if (project == null)
					{
						return;
					}

					ViewModel.NavigateToDetailCommand.Execute(project);
				})
				.DisposeWith(ControlBindings.Value);

			//Project Long Tap
			projectList.Events()
				.ItemLongClick
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(async args =>
				{
					var project = projectListAdapter[args.Position];
					if (project == null)
					{
						return;
					}

					// The using block keeps the popup alive across the await and disposes it once
					// a choice is handled.
					using (var popupMenu = new PopupMenu(Activity, args.View))
					{
						popupMenu.Inflate(Resource.Menu.ListPopupMenu);

						var result = await ModalPopupMenu.ShowModalPopupMenuAsync(Activity, popupMenu);
						// A null result means the menu closed without a pick; any item id other
						// than Delete or Edit does nothing.
						if (result == null)
						{
							return;
						}

						switch (result.ItemId)
						{
							case Resource.Id.Delete:
								project.DeleteCommand.Execute(null);
								break;
							case Resource.Id.Edit:
								project.EditCommand.Execute(null);
								break;
						}
					}
				})
				.DisposeWith(ControlBindings.Value);

			// The delete flow is two-step: CheckDeleteCommand asks for confirmation, and
			// DeleteCommand runs only if the Right button is chosen.
			this.WhenAnyObservable(x => x.ViewModel.CheckDeleteCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(async _ =>
				{
					var response = await ModalAlertDialog.ShowModalAlertViewAsync(Activity, "Delete Project", "Are you sure you want to delete this project?", Strings.Common_Yes, null, Strings.Common_No);
					if (response == SelectedModalAlertViewButton.Right)
					{
						ViewModel.DeleteCommand.Execute(null);
					}
				})
				.DisposeWith(ControlBindings.Value);

			// This filter keeps this handler to new projects; edits go through AddEditCommand.
			this.WhenAnyObservable(x => x.ViewModel.AddCommand)
				.Where(_ => ViewModel.CurrentProject.ProjectId == 0)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(async _ =>
				{
					var response = await ModalInputDialog.ShowModalInputViewAsync(Activity, "New Project", "Enter the name of your project", Strings.Common_Save, Strings.Common_Cancel, Android.Text.InputTypes.ClassText);
					// Item1 is the pressed button and Item2 the entered text.
					if (response.Item1 == SelectedModalAlertViewButton.Right)
					{
						ViewModel.CurrentProject.Name = response.Item2;
						ViewModel.SaveCommand.Execute(null);
					}
				})
				.DisposeWith(ControlBindings.Value);

			// Editing opens only for a saved project, where ProjectId is positive.
			this.WhenAnyObservable(x => x.ViewModel.AddEditCommand)
				.Where(_ => ViewModel.CurrentProject.ProjectId > 0)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(async _ =>
				{
					var response = await ModalInputDialog.ShowModalInputViewAsync(Activity, "Edit Project Name", ViewModel.CurrentProject.Name, Strings.Common_Save, Strings.Common_Cancel, Android.Text.InputTypes.ClassText);
					if (response.Item1 == SelectedModalAlertViewButton.Right)
					{

						// An empty entry keeps the existing name, but the save below still runs.
						if (!String.IsNullOrEmpty(response.Item2))
						{
							ViewModel.CurrentProject.Name = response.Item2;
						}

						// Awaited, unlike the add flow, so this handler finishes only after the
						// save completes.
						await ViewModel.SaveCommand.ExecuteAsync(null);
					}
				})
				.DisposeWith(ControlBindings.Value);

			// Shows the empty-list message only at zero: a count of 0 makes it visible, while a
			// count of 3 hides it.
			this.WhenAnyValue(x => x.ViewModel.ActiveProjectCount)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(count => { emptyProjectListMessage.Visibility = count > 0 ? ViewStates.Gone : ViewStates.Visible; })
				.DisposeWith(ControlBindings.Value);

			// Each project sent through NavigateToDetailCommand opens its site list, keyed by the
			// project's id and name.
			this.WhenAnyObservable(x => x.ViewModel.NavigateToDetailCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe((p) => 
				  {
				  	var fragment = new SiteList(p.ProjectId, p.Name);
					SwitchToFragment(fragment);
				  })
				.DisposeWith(ControlBindings.Value);
		}
	}
}
