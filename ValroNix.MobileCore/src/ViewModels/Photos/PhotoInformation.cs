/*
 * Models one estimate photo as a reactive view model: its ids, locations, raw and marked-up image
 * bytes, categories, notes and damage details. RegisterObservables builds three commands and
 * derives HasPhoto, IsExistingPhoto and NameIsFilename from watched properties. It also subscribes
 * to the category list so SelectedCategoriesFormatted is rewritten on every list or item change.
 * RetrievePhotoInformationCommand downloads the image at Url through the repository into
 * ExistingPhoto, raising IsLoading while it runs. ReloadPhotoCategories replaces the categories in
 * one step, and GenerateName fills an empty Name with a timestamped file name.
 */
using System;
using Splat;
using Humanizer;
using System.Linq;
using ReactiveUI;
using System.Reactive;
using System.Threading.Tasks;
using System.Reactive.Linq;
using System.Collections.Generic;
using FluentValidation;
using ValroNix.Models;
using ValroNix.Models.Enums;
using ValroNix.MobileCore.Values;
using EightBot.BigBang.ViewModel;
using EightBot.BigBang.Extensions;

namespace ValroNix.MobileCore.ViewModels.Photos
{
    public class PhotoInformation : ViewModelBase<PhotoInformation>
    {
        #region Properties
        /// <summary>
        /// A null or non-positive PhotoId makes IsExistingPhoto false.
        /// </summary>
        private int? _photoId = null;
        public int? PhotoId
        {
            get { return _photoId; }
            set { this.RaiseAndSetIfChanged(ref _photoId, value); }
        }

        private int _estimateId = 0;
        public int EstimateId
        {
            get { return _estimateId; }
            set { this.RaiseAndSetIfChanged(ref _estimateId, value); }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set { this.RaiseAndSetIfChanged(ref _name, value); }
        }

        private string _url;
        public string Url
        {
            get { return _url; }
            set { this.RaiseAndSetIfChanged(ref _url, value); }
        }

        private string _thumbnailUrl;
        public string ThumbnailUrl
        {
            get { return _thumbnailUrl; }
            set { this.RaiseAndSetIfChanged(ref _thumbnailUrl, value); }
        }

        /// <summary>
        /// The models' name for ThumbnailUrl.
        /// </summary>
        public string ThumbnailUri
        {
            // This is a pass-through, so writing ThumbnailUri raises the change notification for
            // ThumbnailUrl.
            get { return ThumbnailUrl; }
            set { ThumbnailUrl = value; }
        }

        /// <summary>
        /// The models' name for Name.
        /// </summary>
        public string PhotoName
        {
            // Writing PhotoName sets Name, so NameIsFilename is recomputed.
            get { return Name; }
            set { Name = value; }
        }

        // The stored photo's details as the service describes it; nothing here derives from them.
        public int PhotoType { get; set; }
        public int EstimatePhotoId { get; set; }
        public DateTimeOffset? DateTaken { get; set; }
        public string PhotoOriginalName { get; set; }
        public int? PhotoNumber { get; set; }
        public int? LineItemPhotoId { get; set; }
        public int? SortOrder { get; set; }
        public string LargeUri { get; set; }
        public string MediumUri { get; set; }
        public string SmallUri { get; set; }
        public byte[] PhotoBytes { get; set; }
        public byte[] ThumbnailBytes { get; set; }
        public int Devicex { get; set; }
        public int Devicey { get; set; }

        /// <summary>
        /// ToProperty in RegisterObservables assigns this helper, and HasPhoto reads its Value.
        /// </summary>
        protected ObservableAsPropertyHelper<bool> _hasPhoto;
        public bool HasPhoto
        {
            get { return _hasPhoto.Value; }
        }

        private string _selectedCategoriesFormatted;
        public string SelectedCategoriesFormatted
        {
            get { return _selectedCategoriesFormatted; }
            private set { this.RaiseAndSetIfChanged(ref _selectedCategoriesFormatted, value); }
        }

        /// <summary>
        /// Any assignment to OriginalPhoto turns this true, including null. No shown code sets it
        /// back to false.
        /// </summary>
        private bool _hasSetPhoto = false;
        public bool HasSetPhoto
        {
            get { return _hasSetPhoto; }
            private set { this.RaiseAndSetIfChanged(ref _hasSetPhoto, value); }
        }

        private byte[] _originalPhoto = null;
        public byte[] OriginalPhoto
        {
            get { return _originalPhoto; }
            set
            {
                // This is set before the compare-and-raise, so HasSetPhoto becomes true even when
                // the assigned bytes equal the current value.
                HasSetPhoto = true;
                this.RaiseAndSetIfChanged(ref _originalPhoto, value);
            }
        }

        private byte[] _markedUpPhoto = null;
        public byte[] MarkedUpPhoto
        {
            get { return _markedUpPhoto; }
            set { this.RaiseAndSetIfChanged(ref _markedUpPhoto, value); }
        }

        private IBitmap _existingPhoto = null;
        public IBitmap ExistingPhoto
        {
            get { return _existingPhoto; }
            set { this.RaiseAndSetIfChanged(ref _existingPhoto, value); }
        }

        protected ObservableAsPropertyHelper<bool> _isExistingPhoto;
        public bool IsExistingPhoto
        {
            get { return _isExistingPhoto.Value; }
        }

        protected ObservableAsPropertyHelper<bool> _nameIsFilename;
        public bool NameIsFilename
        {
            get { return _nameIsFilename.Value; }
        }

        private string _localPhotoLocation;
        public string LocalPhotoLocation
        {
            get { return _localPhotoLocation; }
            set { this.RaiseAndSetIfChanged(ref _localPhotoLocation, value); }
        }

        /// <summary>
        /// Initialize later replaces this list with another new instance.
        /// </summary>
        private ReactiveList<PhotoCategory> _photoCategories = new ReactiveList<PhotoCategory>();
        public ReactiveList<PhotoCategory> PhotoCategories
        {
            get { return _photoCategories; }
            private set { this.RaiseAndSetIfChanged(ref _photoCategories, value); }
        }

        protected string _notes;
        public string Notes
        {
            get { return _notes; }
            set { this.RaiseAndSetIfChanged(ref _notes, value); }
        }

        private bool? _relatedDamage;
        public bool? RelatedDamage
        {
            get { return _relatedDamage; }
            set { this.RaiseAndSetIfChanged(ref _relatedDamage, value); }
        }

        private int? _vehiclePanelId = null;
        public int? VehiclePanelId
        {
            get { return _vehiclePanelId; }
            set { this.RaiseAndSetIfChanged(ref _vehiclePanelId, value); }
        }

        public ReactiveCommand<Unit> RetrievePhotoInformationCommand { get; private set; }
        public ReactiveCommand<PhotoInformation> ViewPhotoCommand { get; private set; }
        public ReactiveCommand<Unit> SavePhotoInformationCommand { get; private set; }
        #endregion

        public PhotoInformation()
        {

        }

        protected override void Initialize()
        {
            PhotoCategories = new ReactiveList<PhotoCategory>();
        }

        protected override void RegisterObservables()
        {
            ViewPhotoCommand = ReactiveCommand.CreateAsyncTask(async _ =>
                {
                    return await Task.FromResult(this);
                });

            SavePhotoInformationCommand = ReactiveCommand.CreateAsyncTask(async _ =>
                {
                    return await Task.FromResult(Unit.Default);
                });

            RetrievePhotoInformationCommand = ReactiveCommand.CreateAsyncTask(async _ =>
                {
                    // An empty Url returns at once without touching IsLoading or ExistingPhoto.
                    if (string.IsNullOrEmpty(Url))
                    {
                        return Unit.Default;
                    }

                    // IsLoading is cleared in finally, so it resets even when the download throws.
                    IsLoading = true;
                    try
                    {
                        if (!string.IsNullOrEmpty(Url))
                        {
                            ExistingPhoto = await ValroNixRepository.Current.DownloadPhotoAsync(Url);
                        }
                    }
                    finally
                    {
                        IsLoading = false;
                    }

                    return Unit.Default;
                });

            // Authentication failures from the download surface as a user error carrying the
            // authentication failure title and message.
            RetrievePhotoInformationCommand
                .CatchAndThrowUserError
                <Unit, API.Client.Exceptions.AuthenticationException>
                (Strings.Exception_AuthenticationFailureTitle, Strings.Exception_AuthenticationFailure);

            // HasPhoto is true when any source exists: a well-formed URI in Url, or non-empty
            // OriginalPhoto or MarkedUpPhoto bytes. For example, a null Url, a zero-length
            // OriginalPhoto and a 10-byte MarkedUpPhoto give true. It starts as false.
            this.WhenAnyValue(vm => vm.Url, vm => vm.OriginalPhoto, vm => vm.MarkedUpPhoto,
                              (photoLocation, originalPhoto, markedUpPhoto) =>
            {
                if ((string.IsNullOrWhiteSpace(photoLocation) || !Uri.IsWellFormedUriString(photoLocation, UriKind.RelativeOrAbsolute))
                    && (originalPhoto == null || originalPhoto.Length == 0)
                    && (markedUpPhoto == null || markedUpPhoto.Length == 0))
                {
                    return false;
                }

                return true;
            }).ToProperty(this, v => v.HasPhoto, out _hasPhoto, false);

            // For example, PhotoId 5 with a non-blank Url gives true, while PhotoId 0, null or a
            // blank Url gives false.
            this.WhenAnyValue(vm => vm.PhotoId, vm => vm.Url, (pId, url) =>
            {
                return pId.HasValue
                       && pId.Value > 0
                       && !string.IsNullOrWhiteSpace(url);
            }).ToProperty(this, v => v.IsExistingPhoto, out _isExistingPhoto, false);

            // With change tracking on, ItemChanged reports property changes inside items, not only
            // additions and removals. That feeds the merged subscription below.
            PhotoCategories.ChangeTrackingEnabled = true;
            this.WhenAny(vm => vm.Name, (name) =>
            {
                // The check is case-insensitive, so "12_1.JPG" gives true and "photo.png" gives
                // false.
                return !string.IsNullOrWhiteSpace(name?.Value) && name?.Value?.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) == true;
            }).ToProperty(this, v => v.NameIsFilename, out _nameIsFilename, false);

            // The join uses each PhotoCategory's ToString. The assignment inside Select only runs
            // because of Subscribe. These subscriptions attach to the list instance
            // PhotoCategories holds at this moment.
            Observable.Merge(PhotoCategories.Changed.Select(_ => Unit.Default),
                             PhotoCategories.ItemChanged.Select(_ => Unit.Default))
                      .Select((_) =>
                              {
                                  return SelectedCategoriesFormatted = string.Join(", ", PhotoCategories.ToList());
                              }).Subscribe();
        }

        public override string Title
        {
            // This view model has no title of its own and reports an empty string.
            get { return string.Empty; }
        }

        public override AbstractValidator<PhotoInformation> Validator
        {
            get { return null; }
        }

        public void ReloadPhotoCategories(IEnumerable<PhotoCategory> photoCategories)
        {
            // Suppressing notifications keeps Clear and AddRange from firing Changed each time.
            // SelectedCategoriesFormatted is therefore set explicitly inside the block.
            using (PhotoCategories.SuppressChangeNotifications())
            {
                PhotoCategories.Clear();
                PhotoCategories.AddRange(photoCategories);

                // With an empty input the list is cleared and SelectedCategoriesFormatted is
                // emptied.
                if (photoCategories.Any())
                {
                    // Any() enumerates the input sequence a second time after AddRange has already
                    // read it.
                    SelectedCategoriesFormatted = string.Join(", ", PhotoCategories.ToList());
                }
                else
                {
                    SelectedCategoriesFormatted = string.Empty;
                }
            }
        }

        public void GenerateName()
        {
            if (string.IsNullOrEmpty(Name))
            {
                Name = $"{EstimateId}_{DateTime.UtcNow.ToFileTimeUtc()}.jpg";
            }
        }
    }
}
