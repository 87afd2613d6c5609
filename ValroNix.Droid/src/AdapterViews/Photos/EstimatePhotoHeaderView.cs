/*
 * Renders a photo group's header row by inflating the header layout and keeping its title text in
 * step with the group's GroupTitle.
 */
using System.Reactive.Linq;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using EightBot.BigBang.Droid.AdapterViews;
using ValroNix.MobileCore.ViewModels.Photos;
using ReactiveUI;
using EightBot.BigBang.Extensions;
using Android.Views;

namespace ValroNix.Droid.AdapterViews.Photos
{
    public class EstimatePhotoHeaderView : AdapterViewBase<GroupedEstimatePhoto>
    {
        public EstimatePhotoHeaderView(GroupedEstimatePhoto viewModel, Context ctx, ViewGroup parent) : base(ctx, Resource.Layout.listItem_photoHeader, parent)
        {
            this.ViewModel = viewModel;

            // One-way binding: GroupTitle changes update the TextView, and nothing flows back; the
            // subscription ends when DisposeWithBinding is disposed.
            this.OneWayBind(this.ViewModel,
                    vm => vm.GroupTitle,
                    c => c.estimate_photoTitle.Text)
                .DisposeWith(DisposeWithBinding);
        }

        TextView estimate_photoTitle { get; set; }
    }
}
