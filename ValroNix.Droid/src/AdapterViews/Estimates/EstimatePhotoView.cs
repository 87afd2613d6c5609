/*
 * Shows one photo as a grid cell made of a square image and an optional caption. One subscription
 * watches Name and NameIsFilename to show or hide the caption. A second watches ThumbnailUrl and
 * either shows a padded placeholder or loads the image from the URL. Both subscriptions run their
 * view changes on the main thread and are disposed through ControlBindings.Value.
 */
using System;
using System.Reactive.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using EightBot.BigBang.Droid.AdapterViews;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.ViewModels;
using ValroNix.MobileCore.ViewModels.Contacts;
using ValroNix.MobileCore.ViewModels.Photos;
using ValroNix.MobileCore.Values;
using ReactiveUI;
using Splat;
using ValroNix.Droid.AdapterViews.Estimates;
using Android.Util;

namespace ValroNix.Droid.AdapterViews.Estimates
{
    public class EstimatePhotoView : AdapterViewBase<PhotoInformation>
    {
        #region Property Declarations

        EightBot.BigBang.Droid.Views.SquareImageView estimate_photoGridItem_Image { get; set; }
        Android.Widget.TextView estimate_photoGridItem_Label { get; set; }


        #endregion

        public EstimatePhotoView(PhotoInformation viewModel, Context ctx, ViewGroup parent)
            : base(ctx, Resource.Layout.AdapterView_EstimatePhoto, parent)
        {
            ViewModel = viewModel;

            // WhenAny watches both properties and packs each pair of current values into one
            // anonymous object. Because of this, the caption is checked again when either value
            // changes.
            this.WhenAny(x => x.ViewModel.Name, x => x.ViewModel.NameIsFilename, (name, isFileName) => new { Name = name.Value, NameIsFileName = isFileName.Value })
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(x =>
                {
                    // A blank name, or a name that is only the file name, hides the caption. For
                    // example, a Name of "  " gives Invisible whatever NameIsFilename holds.
                    if (string.IsNullOrWhiteSpace(x.Name) || x.NameIsFileName)
                        estimate_photoGridItem_Label.Visibility = ViewStates.Invisible;
                    else
                    {
                        estimate_photoGridItem_Label.Visibility = ViewStates.Visible;
                        estimate_photoGridItem_Label.SetBackgroundColor(Colors.Orange.ToNative());
                        estimate_photoGridItem_Label.Text = x.Name;
                    }
                }).DisposeWith(ControlBindings.Value);

            // The handler sets every image property it relies on in both branches, because an
            // earlier URL value on this same view may have left the other branch's padding or
            // image behind.
            this.WhenAnyValue(x => x.ViewModel.ThumbnailUrl)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async url =>
                {
                    // With no thumbnail URL, the cell shows the resource passed to
                    // SetImageResource on an orange background. The padding comes from
                    // Utilities.ConvertDpToPixels for 30.
                    if (string.IsNullOrEmpty(url))
                    {
                        var padding = Utilities.ConvertDpToPixels(ctx, 30);
                        estimate_photoGridItem_Image.SetPadding(padding, padding, padding, padding);
                        estimate_photoGridItem_Image.SetBackgroundColor(Colors.Orange.ToNative());
                        estimate_photoGridItem_Image.SetImageResource(2130837950);
                    }
                    else
                    {
                        // The placeholder padding is cleared, and center-crop scaling and full
                        // alpha are set, before the downloaded image is assigned.
                        estimate_photoGridItem_Image.SetPadding(0, 0, 0, 0);
                        estimate_photoGridItem_Image.SetScaleType(ImageView.ScaleType.CenterCrop);
                        estimate_photoGridItem_Image.Alpha = 1f;
                        // The image at url is loaded into the view with no default drawable. The
                        // cache time is 7 days, which is 604,800,000 milliseconds.
                        Koush.UrlImageViewHelper.SetUrlDrawable(estimate_photoGridItem_Image, url, null, (long)TimeSpan.FromDays(7).TotalMilliseconds);
                    }
                }).DisposeWith(ControlBindings.Value);
        }
    }
}
