/*
 * Renders one project invite as a list cell by inflating the invite layout and pushing the
 * invite's project and site display text one way from the view model into two text views.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.AdapterViews;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.ViewModels.Projects;
using ReactiveUI;

namespace ValroNix.Droid.AdapterViews.Projects
{
    public class ProjectInviteView
        : AdapterViewBase<ProjectInvite>
    {
        TextView ProjectInvite_Cell_Project { get; set; }

        TextView ProjectInvite_Cell_Site { get; set; }

        public ProjectInviteView(ProjectInvite viewModel,
                    Context ctx, ViewGroup parent)
            : base(ctx, Resource.Layout.View_Projects_ProjectInvite, parent, false, true)
        {
            ViewModel = viewModel;

            // Each binding is added to ControlBindings, so it is disposed together with the view's
            // other control bindings.
            this.OneWayBind(ViewModel, vm => vm.DisplayProject, vc => vc.ProjectInvite_Cell_Project.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.DisplaySites, vc => vc.ProjectInvite_Cell_Site.Text).DisposeWith(ControlBindings.Value);

        }
    }
}
