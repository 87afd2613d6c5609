/*
 * Loads an estimate's photos for one photo type and groups them by category for display.
 * RetrievePhotos fetches from the repository and builds the groups. Photos with no category go
 * into a single ungrouped group, and photos with several categories appear in each of them. It
 * then sorts the groups by title and replaces GroupedEstimatePhotos in one batch.
 * InitialLoadComplete gates the fetch: a load sets it, and picking a photo clears it so the next
 * RetrievePhotos fetches again. A photo's ViewPhotoCommand leads through NavigateToPhoto into
 * AddEditPhotoCommand, whose result is the chosen photo.
 */
using ValroNix.API.Client.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ValroNix.MobileCore.Enums;
using ValroNix.MobileCore.Values;
using System.Reactive.Disposables;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Photos
{
    public class PhotoList : ViewModelBase<PhotoList>
    {
        private int _estimateId;
        private PhotoType _photoType;
        private int? _vehiclePanelId;
        private string _panelTitle;
        /// <summary>
        /// When true, RetrievePhotos does nothing. AddEditPhotoCommand and NavigateToPhoto set it
        /// back to false so the list reloads.
        /// </summary>
        private bool _initialLoadComplete;
        private ObservableAsPropertyHelper<bool> _showHeader;
        private ObservableAsPropertyHelper<bool> _showPhotoName;

        public override AbstractValidator<PhotoList> Validator => null;

        public int EstimateId
        {
            get { return _estimateId; }
            set { this.RaiseAndSetIfChanged(ref _estimateId, value); }
        }

        public PhotoType PhotoType
        {
            get { return _photoType; }
            set { this.RaiseAndSetIfChanged(ref _photoType, value); }
        }

        public int? VehiclePanelId
        {
            get { return _vehiclePanelId; }
            set { this.RaiseAndSetIfChanged(ref _vehiclePanelId, value); }
        }

        public string PanelTitle
        {
            get { return _panelTitle; }
            set { this.RaiseAndSetIfChanged(ref _panelTitle, value); }
        }

        public bool InitialLoadComplete
        {
            get { return _initialLoadComplete; }
            set { this.RaiseAndSetIfChanged(ref _initialLoadComplete, value); }
        }

        /// <summary>
        /// Both ShowHeader and ShowPhotoName are true only when PhotoType is Standard, as wired in
        /// RegisterObservables.
        /// </summary>
        public bool ShowHeader => _showHeader.Value;

        public bool ShowPhotoName => _showPhotoName.Value;

        public ReactiveList<GroupedEstimatePhoto> GroupedEstimatePhotos { get; private set; }

        /// <summary>
        /// Title is computed on each read and not raised on change, so a PhotoType change after
        /// binding does not refresh it through notifications. Any type not listed falls back to the
        /// generic photos label.
        /// </summary>
        public override string Title
        {
            get
            {
                switch (PhotoType)
                {
                    case PhotoType.Standard:
                        return Strings.PhotoType_Standard;
                    case PhotoType.RelatedDamage:
                        return Strings.PhotoType_RelatedDamage;
                    case PhotoType.UnrelatedDamage:
                        return Strings.PhotoType_UnrelatedDamage;
                    case PhotoType.Panel:
                        return Strings.PhotoType_Panel;
                    default:
                        return Strings.EstimatesMenu_Photos;
                }
            }
        }

        #region Commands

        public ReactiveCommand<PhotoInformation> AddEditPhotoCommand
        {
            get;
            private set;
        }

        public ReactiveCommand<bool> NavigateBackCommand
        {
            get;
            private set;
        }

        public ReactiveCommand<System.Reactive.Unit> RetrievePhotos
        {
            get;
            private set;
        }

        #endregion

        public PhotoList(int estimateId, PhotoType photoType, int? vehiclePanelId, string panelTitle)
        {
            EstimateId = estimateId;
            PhotoType = photoType;
            VehiclePanelId = vehiclePanelId;
            PanelTitle = panelTitle;
        }

        protected override void Initialize()
        {
            GroupedEstimatePhotos = new ReactiveList<GroupedEstimatePhoto>();
            InitialLoadComplete = false;
        }

        protected override void RegisterObservables()
        {
            this.WhenAnyValue(x => x.PhotoType, photoType =>
                    photoType == PhotoType.Standard)
                .ToProperty(this, vm => vm.ShowHeader, out _showHeader);

            this.WhenAnyValue(x => x.PhotoType, photoType =>
                photoType == PhotoType.Standard)
                .ToProperty(this, vm => vm.ShowPhotoName, out _showPhotoName);

            // The command does no work besides clearing the load flag. It returns the photo as its
            // result so subscribers can act on it. The parameter is cast with "as", so a parameter
            // that is not a PhotoInformation yields null.
            AddEditPhotoCommand = ReactiveUI.ReactiveCommand.CreateAsyncTask(async photoInformation =>
            {
                InitialLoadComplete = false;

                return await System.Threading.Tasks.Task.FromResult(photoInformation as PhotoInformation);
            });
                

            RetrievePhotos = ReactiveUI.ReactiveCommand.CreateAsyncTask(async _ =>
            {
                // Skips the whole fetch once a load has finished. Repeated executions without an
                // intervening photo selection leave the list unchanged.
                if (!InitialLoadComplete)
                {
                    try
                    {
                        IsLoading = true;

                        CancellationTokenSource cts = new System.Threading.CancellationTokenSource();
                        
                        var estimatePhotos = await ValroNixRepository.Current.LoadEstimatePhotosAsync(EstimateId, PhotoType, cts.Token);

                        // Groups are built in a temporary list, so the bound collection only
                        // changes in the final Clear and AddRange.
                        using (GroupedEstimatePhotos.SuppressChangeNotifications())
                        {
                            ReactiveList<GroupedEstimatePhoto> tempGroupedEstimatePhotos = new ReactiveList<GroupedEstimatePhoto>();

                            foreach (var estimatePhoto in estimatePhotos)
                            {
                                // For example, a photo with categories "Front" and "Rear" is added
                                // to both groups, while a photo with no categories goes to the
                                // ungrouped group.
                                if (!estimatePhoto.PhotoCategories.Any())
                                {
                                    if (!tempGroupedEstimatePhotos.Any(kvp => kvp.GroupTitle.Equals(Strings.PhotoList_Ungrouped, StringComparison.OrdinalIgnoreCase)))
                                    {
                                        tempGroupedEstimatePhotos.Add(new GroupedEstimatePhoto(Strings.PhotoList_Ungrouped, Enumerable.Empty<PhotoInformation>()));
                                    }

                                    tempGroupedEstimatePhotos.First(kvp => kvp.GroupTitle.Equals(Strings.PhotoList_Ungrouped, StringComparison.OrdinalIgnoreCase)).PhotoInformation.Add(estimatePhoto);
                                }
                                else
                                {
                                    foreach (var estimatePhotoCategory in estimatePhoto.PhotoCategories)
                                    {
                                        // Matching is case-insensitive, so "front" and "Front"
                                        // share one group titled with whichever spelling came
                                        // first.
                                        if (!tempGroupedEstimatePhotos.Any(kvp => kvp.GroupTitle.Equals(estimatePhotoCategory.Name, StringComparison.OrdinalIgnoreCase)))
                                        {
                                            tempGroupedEstimatePhotos.Add(new GroupedEstimatePhoto(estimatePhotoCategory.Name, Enumerable.Empty<PhotoInformation>()));
                                        }

                                        tempGroupedEstimatePhotos.First(kvp => kvp.GroupTitle.Equals(estimatePhotoCategory.Name, StringComparison.OrdinalIgnoreCase)).PhotoInformation.Add(estimatePhoto);
                                    }
                                }

                                // Routes the photo's view command to NavigateToPhoto. It passes
                                // the photo itself and ignores the emitted value.
                                estimatePhoto.ViewPhotoCommand.Subscribe(photoId => NavigateToPhoto(estimatePhoto));
                            }

                            GroupedEstimatePhotos.Clear();
                            // Groups are sorted by title with the default string comparer, so the
                            // ungrouped group sits wherever its localized title falls
                            // alphabetically.
                            GroupedEstimatePhotos.AddRange(tempGroupedEstimatePhotos.OrderBy(gep => gep.GroupTitle));
                        }
                    }
                    finally
                    {
                        // The flag is set even when the load throws, so a failed load is not
                        // retried until something clears the flag.
                        InitialLoadComplete = true;
                        IsLoading = false;
                    }
                }
            });

            // Applies the shared authentication-error handling to this command, using the
            // localized authentication failure title and message.
            RetrievePhotos.CatchAndThrowUserError<System.Reactive.Unit, AuthenticationException>(Strings.Exception_AuthenticationFailureTitle, Strings.Exception_AuthenticationFailure);

            // Produces true and does nothing else; subscribers observing it perform the actual
            // navigation.
            NavigateBackCommand = ReactiveUI.ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await System.Threading.Tasks.Task.FromResult(true);
            });
        }

        void NavigateToPhoto(PhotoInformation photoInformation)
        {
            // Cleared before executing the command so the list fetches again when it is shown
            // next.
            InitialLoadComplete = false;
            AddEditPhotoCommand.Execute(photoInformation);
        }
    }
}
