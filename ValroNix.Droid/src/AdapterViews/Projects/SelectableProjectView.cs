/*
 * Renders one project as a selectable list cell. Name and address flow one way into text views,
 * while a check box is bound both ways to the project's selection state.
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
    public class SelectableProjectView
        : AdapterViewBase<Project>
    {
        TextView ProjectSelectableCell_Name { get; set; }
        TextView ProjectSelectableCell_Address { get; set; }

        CheckBox ProjectSelectableCell_CheckBox { get; set; }

        public SelectableProjectView(Project viewModel,
                            Context ctx, ViewGroup parent)
            : base(ctx, Resource.Layout.View_Projects_Project_Selectable_Cell, parent, false, true)
        {
            ViewModel = viewModel;

            this.OneWayBind(ViewModel, vm => vm.Name, c => c.ProjectSelectableCell_Name.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.Address, c => c.ProjectSelectableCell_Address.Text).DisposeWith(ControlBindings.Value);

            // This binding is two-way: ticking the check box writes IsSelected on the project, and
            // a change to IsSelected in the view model updates the check box.
            this.Bind(ViewModel, vm => vm.IsSelected, c => c.ProjectSelectableCell_CheckBox.Checked).DisposeWith(ControlBindings.Value);
        }
    }
}
