/*
 * Renders one project as a list cell, showing its name and its formatted site count through
 * one-way bindings from the view model to two text views.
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
    public class ProjectView
        : AdapterViewBase<Project>
    {
        TextView Project_Cell_Name { get; set; }

        TextView Project_Cell_Site_Count { get; set; }

        public ProjectView(Project viewModel,
                    Context ctx, ViewGroup parent)
            : base(ctx, Resource.Layout.View_Projects_Projects, parent, false, true)
        {
            ViewModel = viewModel;

            // These bindings only flow from view model to view, so edits to the text views never
            // reach the project.
            this.OneWayBind(ViewModel, vm => vm.Name, c => c.Project_Cell_Name.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.SitesFormatted, c => c.Project_Cell_Site_Count.Text).DisposeWith(ControlBindings.Value);
        }
    }
}
