/*
 * Captures a handwritten signature for an estimate on a landscape screen and hands it to the view
 * model as PNG bytes. OnCreateView builds the drawing surface in code. The menu's save item
 * encodes the drawn image and runs SaveSignatureCommand, and BindControls pops the fragment off
 * the back stack whenever that command emits. IsLoading blocks a second save while one is pending.
 * Orientation is forced to landscape when the view is created and set to portrait in OnStop.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Xamarin.Controls;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Fragments;
using ValroNix.MobileCore.ViewModels;
using Splat;
using ReactiveUI;

using ValroNix.MobileCore.Values;
using System.Reactive.Linq;
using EightBot.BigBang.Extensions;

using Colors = ValroNix.MobileCore.Values.Colors;
using System.Reactive;
using System.IO;

namespace ValroNix.Droid.Fragments
{
    public class SignaturePad : SupportFragmentBase<MobileCore.ViewModels.SignaturePad>
    {
        private SignaturePadView _signaturePad;

        /// <summary>
        /// The estimate id and signature type go straight to the view model, which performs the
        /// save.
        /// </summary>
        public SignaturePad(int estimateId, MobileCore.ViewModels.SignaturePad.SignatureType type)
        {
            ViewModel = new MobileCore.ViewModels.SignaturePad(estimateId, type);
        }

        public SignaturePad()
        {

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            Activity.RequestedOrientation = ScreenOrientation.Landscape;
            // The pad view itself is the fragment's root view, so SetupUserInterface has nothing
            // to look up.
            _signaturePad = new SignaturePadView(Activity)
            {
                StrokeWidth = 3,
                BackgroundColor = (Colors.White).ToNative(),
                StrokeColor = (Colors.Black).ToNative()
            };
            return _signaturePad;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            Activity.MenuInflater.Inflate(Resource.Menu.SignaturePad, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.nav_save_signature:
                    // IsLoading is set before any work and reset here only on failure. After a
                    // successful start it stays true, so further taps do nothing until the view
                    // model clears it.
                    if (!ViewModel.IsLoading)
                    {
                        ViewModel.IsLoading = true;
                        var image = _signaturePad.GetImage(true, true);
                        // A null image takes the failure path: IsLoading is reset and a toast asks
                        // the user to try again.
                        if (image != null)
                        {
                            using (var stream = new MemoryStream())
                            {
                                // PNG is lossless, so Android ignores the quality value of 80 for
                                // this format.
                                image.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 80, stream);
                                var bytes = stream.ToArray();
                                ViewModel.Signature = bytes;
                            }
                            
                            // Signature is assigned just before the command runs, so it holds this
                            // drawing's bytes.
                            ViewModel.SaveSignatureCommand.Execute(null);
                        } else
                        {
                            ViewModel.IsLoading = false;
                            Toast.MakeText(Activity, "Failed to save signature. Please try again.", ToastLength.Short).Show();
                        }
                    }
                    break;
            }

            // The base class also sees every item, including the save item handled above.
            return base.OnOptionsItemSelected(item);
        }

        public override void OnResume()
        {
            base.OnResume();
            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            // HasOptionsMenu has to be true for OnCreateOptionsMenu to be called and the save item
            // to appear.
            this.HasOptionsMenu = true;
        }

        protected override void SetupUserInterface(View view)
        {
            
        }

        protected override void BindControls()
        {
            this
                .WhenAnyObservable(x => x.ViewModel.SaveSignatureCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    // Every emission of the save command closes this screen by popping the back
                    // stack.
                    FragmentManager.PopBackStack();
                })
                .DisposeWith(ControlBindings.Value);

            this
                .WhenAnyValue(x => x.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading =>
                {
                    
                })
                .DisposeWith(ControlBindings.Value);
        }

        public override void OnStop()
        {
            // The orientation is set to portrait no matter what the activity used before this
            // screen locked it to landscape.
            Activity.RequestedOrientation = ScreenOrientation.Portrait;
            base.OnStop();
        }
    }
}
