/*
 * Shows one project site user as a list row, showing the user's name, formatted sites and role
 * from the view model. A fixed pending label takes the role's place until the user has accepted
 * the invite. Every binding and subscription is added to ControlBindings.Value, so they are
 * released together.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Linq;
using ReactiveUI;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using EightBot.BigBang.Droid.AdapterViews;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.ViewModels.ProjectSiteUsers;

namespace ValroNix.Droid.AdapterViews.ProjectSiteUsers
{
	public class ProjectSiteUserView : AdapterViewBase<ProjectSiteUser>
	{
		TextView projectSiteUserCell_name { get; set; }
		TextView projectSiteUserCell_Sites { get; set; }
		TextView projectSiteUserCell_role { get; set; }
		TextView ProjectSiteUser_Cell_Pending { get; set; }

		public ProjectSiteUserView (ProjectSiteUser viewModel, Android.Content.Context context, ViewGroup parent) : base(context, Resource.Layout.ProjectSiteUserCell, parent, false, true)
		{
			// The view model is assigned before any binding below is created, so each binding
			// starts from this row's item.
			ViewModel = viewModel;


			this.OneWayBind (ViewModel, vm => vm.Name, vc => vc.projectSiteUserCell_name.Text).DisposeWith (ControlBindings.Value);
			this.OneWayBind (ViewModel, vm => vm.SitesFormatted, vc => vc.projectSiteUserCell_Sites.Text).DisposeWith(ControlBindings.Value);
			this.OneWayBind (ViewModel, vm => vm.ProjectSiteRoleField, vc => vc.projectSiteUserCell_role.Text).DisposeWith(ControlBindings.Value);

			// The pending text is set only once here; afterwards only its visibility changes.
			ProjectSiteUser_Cell_Pending.Text = MobileCore.Values.Strings.ProjectSiteUser_StatusPending;


			this.WhenAnyValue(x => x.ViewModel.HasAcceptedInvite)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe((hasAcceptedInvite => {
					// Exactly one of role and pending is visible at a time. Invisible, rather than
					// Gone, keeps both views in the layout, so the row does not shift when the
					// invite state flips.
					projectSiteUserCell_role.Visibility = hasAcceptedInvite ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Invisible;
					ProjectSiteUser_Cell_Pending.Visibility = hasAcceptedInvite ? Android.Views.ViewStates.Invisible : Android.Views.ViewStates.Visible;
				}))
				.DisposeWith (ControlBindings.Value);
		}
	}
}
