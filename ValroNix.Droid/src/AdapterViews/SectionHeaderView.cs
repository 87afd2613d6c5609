/*
 * A list section header that inflates the SectionHeader layout and keeps its title text in step
 * with the grouped view model's GroupTitle.
 */
using Android.Content;
using Android.Views;
using Android.Widget;

using EightBot.BigBang.Droid.AdapterViews;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;


using ReactiveUI;

namespace ValroNix.Droid.AdapterViews
{
    public class SectionHeaderView<TViewModel> : AdapterViewBase<GroupedViewModelBase<TViewModel>> where TViewModel : ViewModelBase<TViewModel>
    {
        TextView SectionHeader_Title { get; set; }

        public SectionHeaderView(GroupedViewModelBase<TViewModel> viewModel, Context context, ViewGroup parent) : base(context, Resource.Layout.SectionHeader, parent, false)
        {
            ViewModel = viewModel;

            // The binding goes into ControlBindings.Value, so it is disposed along with the view's
            // other bindings.
            this.OneWayBind(ViewModel, vm => vm.GroupTitle, c => c.SectionHeader_Title.Text).DisposeWith(ControlBindings.Value);
        }
    }
}
