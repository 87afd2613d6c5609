/*
 * Runs a screen where the user captures a photo from the back camera, marks it up with stylus,
 * scratch, dent and hail tools, and saves, deletes or adds notes to it through a photo view model.
 * OnCreate builds the view model from the fragment arguments. BindControls wires the reactive
 * subscriptions: once loading completes for a photo that is neither existing nor captured, it
 * opens the camera on the preview texture. A tap on the preview writes the frame into
 * MarkedUpPhoto, and another subscription decodes those bytes into the drawing view. The menu
 * items run the save, notes and delete commands, and the command results show a toast, pop the
 * back stack or switch to the notes list. OnPause releases the camera and clears
 * _alreadyOpenCamera so the camera setup can run again.
 */
using System;
using System.Linq;
using System.Net.Mime;
using System.Reactive.Linq;
using System.Windows.Input;
using Akavache;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Extensions;
using ValroNix.Droid.Views;
using ValroNix.MobileCore.Enums;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.ViewModels.Photos;
using ReactiveUI;
using Splat;
using System.Reactive;

namespace ValroNix.Droid.Fragments.Photos
{
    public class AddEditPhoto : SupportFragmentBase<MobileCore.ViewModels.Photos.AddEditPhoto>, TextureView.ISurfaceTextureListener
    {
        public const int TAKING_PICTURE = 99;
        private const int _defaultHeight = 800;

        /// <summary>
        /// Back-facing camera opened by the live-stream setup in BindControls. OnPause stops,
        /// releases and nulls it, and the surface callbacks check it for null before use.
        /// </summary>
        private Android.Hardware.Camera _camera;
        private DrawingImageView _drawingImageView;
        private ImageView ivStylus;
        private ImageView ivScratch;
        private ImageView ivDent;
        private ImageView ivHail;
        private Button btnUndo;
        private Button btnAddMore;
        private Button btnRetake;
        private Spinner _relatedDamage;
        private AspectRatioView _cameraArea;
        private IMenuItem _menuSave;
        private IMenuItem _menuNotes;
        private IMenuItem _menuDelete;
        private Android.App.ProgressDialog progressDialog;
        /// <summary>
        /// Stops the live-stream subscription from opening a second camera while one is set up.
        /// OnPause resets it so a later trigger can set the camera up again.
        /// </summary>
        private bool _alreadyOpenCamera;
        /// <summary>
        /// True only while NavigateToPhotoNotes runs, so the MarkedUpPhoto subscription does not
        /// redraw the drawing view from bytes that were copied out of it.
        /// </summary>
        private bool _navigatingToNotes;

        public AddEditPhoto()
        {
        }

        /// <summary>
        /// Chooses the view model constructor from the arguments that NewInstance stores and from
        /// the objects passed under "currentPhoto" and "photoType".
        /// </summary>
        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            PhotoInformation photoInformation = GetPassingObject("currentPhoto", (PhotoInformation)null);
            PhotoType photoType = GetPassingObject("photoType", PhotoType.Exterior);

            // Bundle.GetInt returns 0 when the key is missing. The panel id instead defaults to
            // -1, which means no panel.
            var estimateId = Arguments.GetInt("estimateID");
            var panelId = Arguments.GetInt("panelID", -1);

            // If we have a panel Id and no photo info passed in.. we must be creating a mark up.
            if (panelId >= 0 && photoInformation == null)
            {
                ViewModel = new ValroNix.MobileCore.ViewModels.Photos.AddEditPhoto(estimateId, panelId);
            }
            else
            {
                ViewModel = new ValroNix.MobileCore.ViewModels.Photos.AddEditPhoto(estimateId, photoType, photoInformation);
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            HasOptionsMenu = true;   
            RetainInstance = true;
            MaintainBindings = false;    // retain instance and not maintaining bindings allow us to keep state across fragment replacement
        }

        /// <summary>
        /// The camera is an exclusive device, so it is stopped, released, disposed and nulled
        /// whenever the fragment pauses. Nulling it keeps the surface callbacks from touching a
        /// released camera.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();

            // Cleared before the null check, so the flag resets even when no camera was ever
            // opened.
            _alreadyOpenCamera = false;

            if (_camera == null) return;
            {
                _camera.StopPreview();
                _camera.Release();
                _camera.Dispose();
                _camera = null;
            }
        }

        /// <summary>
        /// Keeps references to the Save, Notes and Delete items so the subscriptions in
        /// BindControls can change their enabled state and visibility later. DisposeWith ties their
        /// lifetime to ControlReferences.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            Activity.MenuInflater.Inflate(Resource.Menu.add_edit_photo, menu);
            _menuSave = menu.FindItem(Resource.Id.Save).DisposeWith(base.ControlReferences.Value);
            _menuNotes = menu.FindItem(Resource.Id.PhotoNotes).DisposeWith(base.ControlReferences.Value);
            _menuDelete = menu.FindItem(Resource.Id.Delete).DisposeWith(base.ControlReferences.Value);

            base.OnCreateOptionsMenu(menu, inflater);
        }

        /// <summary>
        /// Save is disabled at once so a second tap cannot start another save. After that, the
        /// UpsertCommand IsExecuting subscription controls the item's enabled state.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.Save:
                    item.SetEnabledWithAlpha(false);
                    SaveImage();
                    return true;
                case Resource.Id.PhotoNotes:
                    NavigateToPhotoNotes();
                    return true;
                case Resource.Id.Delete:
                    DeleteImage();
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Passing null as the root inflates the layout without attaching it to the container and
        /// without parent layout parameters.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.photo_add_edit, null);
        }

        /// <summary>
        /// Caches every view reference that BindControls, Retake and the click handlers use later.
        /// </summary>
        protected override void SetupUserInterface(View view)
        {
            btnUndo = view.FindViewById<Button>(Resource.Id.btnUndo);
            btnAddMore = view.FindViewById<Button>(Resource.Id.btnAddMore);
            btnRetake = view.FindViewById<Button>(Resource.Id.btnRetake);
            ivStylus = view.FindViewById<ImageView>(Resource.Id.ivStylus);
            ivScratch = view.FindViewById<ImageView>(Resource.Id.ivScratch);
            ivDent = view.FindViewById<ImageView>(Resource.Id.ivDent);
            ivHail = view.FindViewById<ImageView>(Resource.Id.ivHail);
            _relatedDamage = view.FindViewById<Spinner>(Resource.Id.spinnerRelatedDamage);
            _drawingImageView = view.FindViewById<DrawingImageView>(Resource.Id.imgPhoto);
            _cameraArea = view.FindViewById<AspectRatioView>(Resource.Id.preview);
        }

        protected void DeleteImage()
        {
            this.ViewModel.RemoveCommand.Execute(null);
        }

        /// <summary>
        /// Copies the drawing view's original and marked-up images into the photo information,
        /// drops any cached copies of its URLs and runs UpsertCommand.
        /// </summary>
        protected void SaveImage()
        {
            try
            {
                // An empty or null name becomes a single space, so the upsert never receives an
                // empty name.
                if (String.IsNullOrEmpty(this.ViewModel.PhotoInformation.Name))
                {
                    this.ViewModel.PhotoInformation.Name = " ";
                }

                // CapturingPhoto stays true while the image bytes are assigned. The finally block
                // resets it even if an assignment, an invalidation or the command start throws.
                this.ViewModel.CapturingPhoto = true;
                this.ViewModel.PhotoInformation.OriginalPhoto = _drawingImageView.OriginalImage;
                this.ViewModel.PhotoInformation.MarkedUpPhoto = _drawingImageView.MarkedUpImage;

                // Make sure we don't have a cached version of these images before editting.
                if (!String.IsNullOrEmpty(this.ViewModel.PhotoInformation.Url))
                {
                    BlobCache.InMemory.Invalidate(this.ViewModel.PhotoInformation.Url);
                }

                if (!String.IsNullOrEmpty(this.ViewModel.PhotoInformation.ThumbnailUrl))
                {
                    BlobCache.InMemory.Invalidate(this.ViewModel.PhotoInformation.ThumbnailUrl);
                }

                this.ViewModel.UpsertCommand.Execute(null);
            }
            finally
            {
                this.ViewModel.CapturingPhoto = false;
            }
        }

        /// <summary>
        /// Starts the notes flow. For a photo not saved yet, the current drawing is copied in first
        /// so the view model holds the images when notes are added.
        /// </summary>
        void NavigateToPhotoNotes()
        {
            _navigatingToNotes = true;

            // An existing photo keeps the images it already stores; only a new photo takes the
            // drawing view's images.
            if (!this.ViewModel.PhotoInformation.IsExistingPhoto)
            {
                if (String.IsNullOrEmpty(this.ViewModel.PhotoInformation.Name))
                {
                    this.ViewModel.PhotoInformation.Name = " ";
                }

                this.ViewModel.PhotoInformation.OriginalPhoto = _drawingImageView.OriginalImage;
                this.ViewModel.PhotoInformation.MarkedUpPhoto = _drawingImageView.MarkedUpImage;
            }

            this.ViewModel.AddNotesCommand.Execute(null);
            // Cleared right after the command is started, so MarkedUpPhoto changes made later
            // redraw the view again.
            _navigatingToNotes = false;

        }

        protected override void BindControls()
        {
            // Page navbar title
            this.OneWayBind(ViewModel, vm => vm.Title, x => x.Activity.ActionBar.Title)
                .DisposeWith(this.ControlBindings);

            // Each tool icon runs its matching view model command when clicked.
            this.BindCommand(this.ViewModel, vm => vm.DoStylusCommand, c => c.ivStylus)
                .DisposeWith(this.ControlBindings);

            this.BindCommand(this.ViewModel, vm => vm.DoDentCommand, c => c.ivDent)
                .DisposeWith(this.ControlBindings);

            this.BindCommand(this.ViewModel, vm => vm.DoScratchCommand, c => c.ivScratch)
                .DisposeWith(this.ControlBindings);

            this.BindCommand(this.ViewModel, vm => vm.DoHailCommand, c => c.ivHail)
                .DisposeWith(this.ControlBindings);

            // Keeps the Save item disabled while UpsertCommand executes. The Where drops values
            // that arrive before the menu exists, and View.Post applies the change on the view's
            // message queue.
            this.WhenAnyObservable(x => x.ViewModel.UpsertCommand.IsExecuting)
                .Where(_ => _menuSave != null)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(
                    isSaving => View.Post(()=>
                    {
                        _menuSave.SetEnabledWithAlpha(!isSaving);
                    })
                )
                .DisposeWith(this.ControlBindings);

            // Passes the editing mode to the drawing view and highlights its icon. All four icon
            // backgrounds are cleared first, then only the icon matching the mode becomes fully
            // opaque; a mode outside these four leaves none highlighted.
            this.WhenAnyValue(x => x.ViewModel.EditingMode)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(editingMode =>
                {
                    _drawingImageView.DrawingStatus = editingMode;

                    ivStylus.Background.Alpha = 0;
                    ivDent.Background.Alpha = 0;
                    ivHail.Background.Alpha = 0;
                    ivScratch.Background.Alpha = 0;

                    switch (editingMode)
                    {
                        case PhotoEditMode.Stylus:
                            ivStylus.Background.Alpha = 255;
                            break;
                        case PhotoEditMode.Dent:
                            ivDent.Background.Alpha = 255;
                            break;
                        case PhotoEditMode.Hail:
                            ivHail.Background.Alpha = 255;
                            break;
                        case PhotoEditMode.Scratch:
                            ivScratch.Background.Alpha = 255;
                            break;
                    }

                }).DisposeWith(this.ControlBindings);

            // Shows a stored photo read-only and hides undo, add-more and retake. The Handle check
            // skips the update when the drawing view's Java peer is gone.
            this.WhenAnyValue(x => x.ViewModel.PhotoInformation.ExistingPhoto)
                .Where(p => p != null && _drawingImageView != null && _drawingImageView.Handle != IntPtr.Zero)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(image =>
                {
                    _drawingImageView.DisplayOnly = true;
                    _drawingImageView.SetImageDrawable(image.ToNative());

                    btnUndo.Visibility = btnAddMore.Visibility = btnRetake.Visibility = ViewStates.Gone;
                
                }).DisposeWith(this.ControlBindings);

            // Decodes new markup bytes into a bitmap and shows the edit buttons. InMutable makes
            // the decoded bitmap writable so the drawing view can draw on it.
            this.WhenAnyValue(x => x.ViewModel.PhotoInformation.MarkedUpPhoto)
                .Where(op => op != null && op.Length > 0 && _drawingImageView != null && _drawingImageView.Handle != IntPtr.Zero)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async image =>
                    {
                        // Skips the redraw during NavigateToPhotoNotes, when the bytes came from
                        // the drawing view itself.
                        if (this._navigatingToNotes)
                        {
                            return;
                        }

                        var options = new Android.Graphics.BitmapFactory.Options();
                        options.InMutable = true;
                        _drawingImageView.SetImageBitmap(await Android.Graphics.BitmapFactory.DecodeByteArrayAsync(image, 0, image.Length, options)); 

                        btnUndo.Visibility = btnAddMore.Visibility = btnRetake.Visibility = ViewStates.Visible;

                    }).DisposeWith(this.ControlBindings);


            // Camera setup runs only for a new photo that has no image yet, after loading
            // completes. Example: not existing, no photo and loaded gives true.
            // DistinctUntilChanged plus Where lets only a change to true through, so repeated true
            // values do not reopen the camera.
            this.WhenAny(x => x.ViewModel.PhotoInformation.IsExistingPhoto, x => x.ViewModel.PhotoInformation.HasPhoto, x => x.ViewModel.LoadComplete,
                (isExistingPhoto, hasPhoto, lc) => !isExistingPhoto.Value && !hasPhoto.Value && lc.Value)
                .DistinctUntilChanged()
                .Where(setupLiveStream => setupLiveStream)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(setupLiveStream =>
                {
                    // The flag blocks a second setup until OnPause clears it.
                    if (_alreadyOpenCamera) return;
                    _alreadyOpenCamera = true;

                    _drawingImageView.DisplayOnly = false;
                    // Hides the drawing view and the markup buttons while the live preview is
                    // showing.
                    _drawingImageView.Visibility = 
                        btnUndo.Visibility = 
                        btnAddMore.Visibility = 
                        btnRetake.Visibility = ViewStates.Invisible;

                    // Camera setup.
                    _cameraArea.Events().SurfaceTextureAvailable.ObserveOn(RxApp.MainThreadScheduler)
                        .Subscribe(args =>
                        {
                            try
                            {
                                // Takes the first camera that reports back facing. If none is
                                // found, the id stays -1 and setup ends with no preview.
                                int backFacingCameraId = -1;
                                var info = new Android.Hardware.Camera.CameraInfo();
                                for (var i = 0; i < Android.Hardware.Camera.NumberOfCameras; ++i)
                                {
                                    Android.Hardware.Camera.GetCameraInfo(i, info);
                                    if (info.Facing != Android.Hardware.CameraFacing.Back) continue;

                                    backFacingCameraId = i;
                                    break;
                                }

                                if (backFacingCameraId == -1) return;

                                try
                                {
                                    // If the camera cannot be opened, the fragment leaves the
                                    // screen by popping the back stack.
                                    _camera = Android.Hardware.Camera.Open(backFacingCameraId);
                                }
                                catch (Exception e)
                                {
                                    this.FragmentManager.PopBackStack();
                                    return;
                                }
                                var parameters = _camera.GetParameters();
                                // Continuous autofocus is used when the device supports it.
                                // Otherwise the current focus mode is kept.
                                parameters.FocusMode = parameters.SupportedFocusModes.Any(sfm => sfm.Equals("continuous-picture", StringComparison.OrdinalIgnoreCase))
                                                ? "continuous-picture"
                                                : parameters.FocusMode;

                                // Sorts preview sizes widest first and picks the first one no
                                // wider than the surface. Example: sizes 1920, 1280 and 640 wide
                                // on a 1080-wide surface give 640. If every size is wider than the
                                // surface, setup stops before the preview starts.
                                var supportedPreviewSizes = parameters.SupportedPreviewSizes.OrderByDescending(sps => sps.Width).ToList();

                                Android.Hardware.Camera.Size supportedPreviewSize = null;
                                for (int x = 0; x < supportedPreviewSizes.Count; x++)
                                {
                                    if (supportedPreviewSizes[x].Width > args.Width) continue;

                                    supportedPreviewSize = supportedPreviewSizes[x];
                                    break;
                                }

                                if (supportedPreviewSize == null) return;

                                parameters.SetPreviewSize(supportedPreviewSize.Width, supportedPreviewSize.Height);

                                // Stores the chosen preview size on the camera area.
                                _cameraArea.PreviewHeight = supportedPreviewSize.Height;
                                _cameraArea.PreviewWidth = supportedPreviewSize.Width;

                                // When the texture already exists, runs the same matrix update
                                // that TextureView would trigger, using the view's measured size.
                                if (_cameraArea.IsAvailable)
                                    this.OnSurfaceTextureAvailable(_cameraArea.SurfaceTexture, _cameraArea.MeasuredWidth, _cameraArea.MeasuredHeight);

                                _camera.SetPreviewTexture(args.Surface);

                                float ratio = (float)Math.Max(args.Width, args.Height) / (float)Math.Min(args.Width, args.Height);
                                float supportedRatio = (float)Math.Max(supportedPreviewSize.Width, supportedPreviewSize.Height) / (float)Math.Min(supportedPreviewSize.Width, supportedPreviewSize.Height);

                                // The preview view is rotated 90 degrees. The focus mode and
                                // preview size only take effect once SetParameters runs, which is
                                // before StartPreview.
                                _cameraArea.Rotation = 90f;
                                _camera.SetParameters(parameters);
                                _camera.StartPreview();

                                // A tap on the preview captures the photo. The current texture
                                // frame is rotated 90 degrees, the same angle applied to the
                                // preview, and cut from the origin to the drawing view's measured
                                // size. It is then stored as JPEG at quality 60, which triggers
                                // the decode subscription for MarkedUpPhoto.
                                _cameraArea.Events().Click.ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
                                {
                                    _drawingImageView.Visibility = ViewStates.Visible;
                                    _cameraArea.Visibility = ViewStates.Gone;

                                    using (var bitmap = _cameraArea.Bitmap)
                                    using (var matrix = new Matrix())
                                    {
                                        matrix.PostRotate(90);
                                        using (var bitmap1 = Android.Graphics.Bitmap.CreateBitmap(_cameraArea.Bitmap, 0, 0, _drawingImageView.MeasuredWidth, _drawingImageView.MeasuredHeight, matrix, true))
                                        {
                                            try
                                            {
                                                this.ViewModel.CapturingPhoto = true;
                                                this.ViewModel.PhotoInformation.MarkedUpPhoto = bitmap1.ToByteArray(Bitmap.CompressFormat.Jpeg, 60);
                                            }
                                            finally
                                            {
                                                this.ViewModel.CapturingPhoto = false;
                                            }
                                        }
                                        // After the capture, the stylus tool is selected so the
                                        // user can start marking up straight away.
                                        this.ViewModel.DoStylusCommand.Execute(null);
                                    }

                                }).DisposeWith(ControlBindings);
                            }
                            catch (Exception e)
                            {

                            }

                        }).DisposeWith(ControlBindings);
                }).DisposeWith(this.ControlBindings);

            // Fills the spinner from RelatedDamageTypes and shows each item's Name. Choosing an
            // item writes its RawValue to RelatedDamage, and the item whose RawValue equals the
            // current RelatedDamage is shown as selected.
            _relatedDamage.Bind(this.WhenAnyValue(x => x.ViewModel.RelatedDamageTypes),
                            x => { ViewModel.PhotoInformation.RelatedDamage = x.RawValue; },
                            x => x.RawValue.Equals(ViewModel.PhotoInformation.RelatedDamage),
                            x => x.Name
                           )
                        .DisposeWith(this.ControlBindings);

            // Relaod data on menu creation
            this.WhenAnyObservable(x => x.CreateOptionsMenuCompleted)
                .InvokeCommand(this, c => c.ViewModel.LoadCommand)
                .DisposeWith(this.ControlBindings);

            // Delete visibility depends on both the menu item and IsExistingPhoto, and either may
            // become ready first. Merging the two triggers re-checks visibility on each, and
            // Delete is shown only for an existing photo.
            var merged = this.WhenAnyObservable(x => x.CreateOptionsMenuCompleted).Merge(this.WhenAny(x => x.ViewModel.PhotoInformation.IsExistingPhoto, _ => Unit.Default));

            merged.Where(_ => _menuDelete != null && _menuDelete.Handle != IntPtr.Zero)
                            .ObserveOn(RxApp.MainThreadScheduler)
                            .Subscribe(_ =>
                {
                    _menuDelete.SetVisible(this.ViewModel.PhotoInformation.IsExistingPhoto);
                })

                .DisposeWith(this.ControlBindings);

            // Undo removes the latest markup, and add-more sets the drawing view's AddMore flag.
            btnUndo.Events().Click.ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    _drawingImageView.UndoLatest();
                })
                .DisposeWith(this.ControlBindings);

            btnAddMore.Events().Click.ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    _drawingImageView.AddMore = true;
                })
                .DisposeWith(this.ControlBindings);

            btnRetake.Events().Click.ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                { 
                    Retake();
                })
                .DisposeWith(this.ControlBindings);

            //stylus button
            ivStylus.Events().Click.ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(_ =>
            {
                RemoveEditingButtonsSelectionStyling();
                ivStylus.Background.Alpha = 255;
            })
            .DisposeWith(this.ControlBindings);

            //scratch button
            ivScratch.Events().Click.ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(_ =>
            {
                RemoveEditingButtonsSelectionStyling();
                ivScratch.Background.Alpha = 255;
            })
            .DisposeWith(this.ControlBindings);

            //dent button
            ivDent.Events().Click.ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(_ =>
            {
                RemoveEditingButtonsSelectionStyling();
                ivDent.Background.Alpha = 255;
            })
            .DisposeWith(this.ControlBindings);

            //hail button
            ivHail.Events().Click.ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(_ =>
            {
                RemoveEditingButtonsSelectionStyling();
                ivHail.Background.Alpha = 255;
            })
            .DisposeWith(this.ControlBindings);

            // Each result from UpsertCommand shows a success toast.
            this.WhenAnyObservable(x => x.ViewModel.UpsertCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    Toast.MakeText(Activity, Strings.Success_SavedSuccessfully, ToastLength.Long).Show();
                })
                .DisposeWith(this.ControlBindings);

            // Dismisses any open progress dialog before leaving, so the dialog is not left
            // attached to a screen that is gone.
            this.WhenAnyObservable(x => x.ViewModel.NavigateBackCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    if (this.progressDialog != null)
                        this.progressDialog.Dismiss();

                    this.FragmentManager.PopBackStack();
                })
                .DisposeWith(this.ControlBindings);

            // Opens the notes list for this photo and passes the estimate id, the photo id and the
            // view model's NewNotes.
            this.WhenAnyObservable(x => x.ViewModel.NavigateToNotesCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    this.SwitchToFragment(new EstimatePhotoNoteList(this.ViewModel.PhotoInformation.EstimateId, this.ViewModel.PhotoInformation.PhotoId, this.ViewModel.NewNotes));
                }).DisposeWith(this.ControlBindings);

            // While saving, a modal indeterminate dialog is shown that a touch outside it cannot
            // cancel. A new dialog is created each time IsSaving becomes true, and it is dismissed
            // when IsSaving turns false.
            this.WhenAnyValue(x => x.ViewModel.IsSaving)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isSaving =>
                {
                    if (isSaving)
                    {
                        this.progressDialog = new Android.App.ProgressDialog(Activity);
                        progressDialog.SetCanceledOnTouchOutside(false);
                        progressDialog.Indeterminate = true;
                        progressDialog.SetMessage("Saving...");
                        progressDialog.Show();
                    }
                    else
                    {
                        if (this.progressDialog != null) this.progressDialog.Dismiss();
                    }
                }).DisposeWith(this.ControlBindings);

            // Handle being able to interact with the markup when we already have a phto or have taken on.
            this.WhenAnyValue(x => x.ViewModel.PhotoInformation.IsExistingPhoto, x => x.ViewModel.PhotoInformation.HasPhoto,
                (isExisting, hasPhoto) => !isExisting && hasPhoto)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(enabled =>
                {
                    // Stylus, dent and scratch are enabled only for a new photo that already has a
                    // captured image.
                    ivStylus.Enabled = ivDent.Enabled = ivScratch.Enabled = enabled;
                }).DisposeWith(this.ControlBindings);

            this.WhenAnyValue(x => x.ViewModel.StylusEnabled)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(enabled =>
                {
                    // An enabled tool gets a dark gray background at full opacity. A disabled tool
                    // gets a light gray background and the view model's AlphaDimming.
                    ivStylus.SetBackgroundColor(enabled ? Colors.DarkGray.ToNative() : Colors.LightGray.ToNative());
                    ivStylus.Alpha = enabled ? 1.0f : this.ViewModel.AlphaDimming;
                }).DisposeWith(this.ControlBindings);

            this.WhenAnyValue(x => x.ViewModel.DentEnabled)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(enabled =>
                {
                    ivDent.SetBackgroundColor(enabled ? Colors.DarkGray.ToNative() : Colors.LightGray.ToNative());
                    ivDent.Alpha = enabled ? 1.0f : this.ViewModel.AlphaDimming;
                }).DisposeWith(this.ControlBindings);

            this.WhenAnyValue(x => x.ViewModel.ScratchEnabled)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(enabled =>
                {
                    ivScratch.SetBackgroundColor(enabled ? Colors.DarkGray.ToNative() : Colors.LightGray.ToNative());
                    ivScratch.Alpha = enabled ? 1.0f : this.ViewModel.AlphaDimming;
                }).DisposeWith(this.ControlBindings);
        }

        /// <summary>
        /// Reset photo controls to re-take photo, discard prior photo, new set of mark-ups
        /// </summary>
        private void Retake()
        {
            // Only the views are reset here; the photo information keeps its old bytes until the
            // next tap on the preview writes MarkedUpPhoto again.
            _drawingImageView.Visibility = ViewStates.Gone;
            _drawingImageView.ResetAll();
            _cameraArea.Visibility = ViewStates.Visible;
            btnUndo.Visibility = btnAddMore.Visibility = btnRetake.Visibility = ViewStates.Gone;
    
        }

        /// <summary>
        /// Stores the estimate id and panel id in the arguments Bundle that OnCreate reads. The
        /// default panel id of -1 means no panel, so OnCreate builds the markup view model only
        /// when a panel id of 0 or more is given.
        /// </summary>
        public static AddEditPhoto NewInstance(int estimateId, int panelId = -1)
        {
            var frag = new AddEditPhoto { Arguments = new Android.OS.Bundle() };
            frag.Arguments.PutInt("estimateID", estimateId);
            frag.Arguments.PutInt("panelID", panelId);

            return frag;
        }

        public void SurfaceChanged(Android.Views.ISurfaceHolder holder, Android.Graphics.Format format, int width, int height) { }

        /// <summary>
        /// Attaches the camera preview to a surface holder when a camera is open. An IOException
        /// from SetPreviewDisplay is caught and leaves the preview unattached.
        /// </summary>
        public void SurfaceCreated(Android.Views.ISurfaceHolder holder)
        {
            try
            {
                if (_camera != null)
                {
                    _camera.SetPreviewDisplay(holder);
                }
            }
            catch (Java.IO.IOException)
            {

            }
        }

        /// <summary>
        /// Disposes the holder wrapper and stops the preview; the camera itself stays open until
        /// OnPause.
        /// </summary>
        public void SurfaceDestroyed(Android.Views.ISurfaceHolder holder)
        {
            if (holder != null) holder.Dispose();
            if (_camera != null)
            {
                _camera.StopPreview();
            }
        }

        /// <summary>
        /// Recalculates the camera area's texture transform for the new size. The camera setup also
        /// calls this directly when the texture already exists.
        /// </summary>
        public void OnSurfaceTextureAvailable(Android.Graphics.SurfaceTexture surface, int width, int height)
        {
            _cameraArea.UpdateTextureMatrix(width, height, false);
        }

        /// <summary>
        /// Releases the camera when the texture goes away. Returning true tells TextureView that
        /// the SurfaceTexture may be released.
        /// </summary>
        public bool OnSurfaceTextureDestroyed(Android.Graphics.SurfaceTexture surface)
        {
            if (_camera != null)
            {
                _camera.Release();
            }
            return true;
        }

        /// <summary>
        /// A size change rebuilds the texture transform so the preview fits the new size.
        /// </summary>
        public void OnSurfaceTextureSizeChanged(Android.Graphics.SurfaceTexture surface, int width, int height) {
            _cameraArea.UpdateTextureMatrix(width, height, false);
        }

        public void OnSurfaceTextureUpdated(Android.Graphics.SurfaceTexture surface)
        {
        }

        /// <summary>
        /// Clears the highlight on all four tool icons; each click handler then sets its own icon
        /// back to 255.
        /// </summary>
        protected void RemoveEditingButtonsSelectionStyling()
        {
            ivStylus.Background.Alpha = 0;
            ivScratch.Background.Alpha = 0;
            ivDent.Background.Alpha = 0;
            ivHail.Background.Alpha = 0;
        }
    }
}
