/*
 * A view model for adding, marking up, saving and removing one estimate photo, along with its
 * notes and a related-damage flag. The constructors fill in the PhotoInformation that Initialize
 * creates, and RegisterObservables builds the commands and the subscriptions that tie the UI state
 * together. EditingMode drives four mutually exclusive tool flags, CapturingPhoto parks and
 * restores that mode, and PhotoType with the photo details drives Title. UpsertCommand runs a
 * fixed chain: save the photo if it is new, copy back its id, set related damage, save the queued
 * notes, then signal NavigateBackCommand. Each repository write that reports success is followed
 * by InvalidateEstimate for the same estimate.
 */
#region using

using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;

using ValroNix.API.Client.Exceptions;
using ValroNix.MobileCore.Enums;
using ValroNix.MobileCore.Extensions;
using ValroNix.MobileCore.ViewModels;
using ValroNix.MobileCore.Values;

#endregion

namespace ValroNix.MobileCore.ViewModels.Photos
{
    public class AddEditPhoto : ViewModelBase<AddEditPhoto>
    {
        /// <summary>
        /// Holds the editing mode that was active when CapturingPhoto became true, so it can be put
        /// back once capture ends.
        /// </summary>
        PhotoEditMode currentEditMode;

        public float AlphaDimming { get { return 0.4f; } }

        private PhotoInformation _photoInformation;
        public PhotoInformation PhotoInformation
        {
            get { return _photoInformation; }
            private set { this.RaiseAndSetIfChanged(ref _photoInformation, value); }
        }

        private PhotoType _photoType;
        public PhotoType PhotoType
        {
            get { return _photoType; }
            set { this.RaiseAndSetIfChanged(ref _photoType, value); }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set { this.RaiseAndSetIfChanged(ref _name, value); }
        }

        private string _panelName;
        public string PanelName
        {
            get { return _panelName; }
            set { this.RaiseAndSetIfChanged(ref _panelName, value); }
        }

        private bool _edited;
        public bool Edited
        {
            get { return _edited; }
            private set { this.RaiseAndSetIfChanged(ref _edited, value); }
        }

        private bool _capturingPhoto;
        public bool CapturingPhoto
        {
            get { return _capturingPhoto; }
            set { this.RaiseAndSetIfChanged(ref _capturingPhoto, value); }
        }

        private PhotoEditMode _editingMode;
        public PhotoEditMode EditingMode
        {
            get { return _editingMode; }
            private set { this.RaiseAndSetIfChanged(ref _editingMode, value); }
        }

        private bool _stylusEnabled;
        public bool StylusEnabled
        {
            get { return _stylusEnabled; }
            private set { this.RaiseAndSetIfChanged(ref _stylusEnabled, value); }
        }

        private bool _dentEnabled;
        public bool DentEnabled
        {
            get { return _dentEnabled; }
            private set { this.RaiseAndSetIfChanged(ref _dentEnabled, value); }
        }

        private bool _hailEnabled;
        public bool HailEnabled
        {
            get { return _hailEnabled; }
            private set { this.RaiseAndSetIfChanged(ref _hailEnabled, value); }
        }

        private bool _scratchEnabled;
        public bool ScratchEnabled
        {
            get { return _scratchEnabled; }
            private set { this.RaiseAndSetIfChanged(ref _scratchEnabled, value); }
        }

        private bool? _relatedDamage;
        public bool? RelatedDamage
        {
            get { return _relatedDamage; }
            set { this.RaiseAndSetIfChanged(ref _relatedDamage, value); }
        }

        private bool _isSaving;
        public bool IsSaving
        {
            get { return _isSaving; }
            private set { this.RaiseAndSetIfChanged(ref _isSaving, value); }
        }

        private bool _loadComplete;
        public bool LoadComplete
        {
            get { return _loadComplete; }
            set { this.RaiseAndSetIfChanged(ref _loadComplete, value); }
        }

        private ReactiveList<Note> _newNotes;
        public ReactiveList<Note> NewNotes
        {
            get { return _newNotes; }
            private set { this.RaiseAndSetIfChanged(ref _newNotes, value); }
        }

        private ReactiveList<RelatedDamageType> _relatedDamageTypes;
        public ReactiveList<RelatedDamageType> RelatedDamageTypes
        {
            get { return _relatedDamageTypes; }
            private set { this.RaiseAndSetIfChanged(ref _relatedDamageTypes, value); }
        }

        /// <summary>
        /// When photoInformation is given, its data is remapped onto this view model's own
        /// PhotoInformation and estimateId is not used. Otherwise only EstimateId is set. Either
        /// way, PhotoInformation must already exist when this runs, which is why Initialize creates
        /// it.
        /// </summary>
        public AddEditPhoto(int estimateId, PhotoType photoType, PhotoInformation photoInformation = null, string panelName = null)
        {
            if (photoInformation != null)
            {
                PhotoInformation.Remap(photoInformation);
            }
            else
            {
                PhotoInformation.EstimateId = estimateId;
            }

            PhotoType = photoType;
            PanelName = panelName;
        }

        /// <summary>
        /// Builds a panel photo: PhotoType is forced to Panel and the panel id is stored on
        /// PhotoInformation, so Title can fall back to panelName.
        /// </summary>
        public AddEditPhoto(int estimateId, int vehiclePanelId, string panelName = null)
        {
            PhotoInformation.EstimateId = estimateId;
            PhotoInformation.VehiclePanelId = vehiclePanelId;
            PhotoType = PhotoType.Panel;
            PanelName = panelName;
        }

        /// <summary>
        /// Unlike the first constructor, there is no estimate-id fallback here, so a null
        /// photoInformation is rejected at once.
        /// </summary>
        public AddEditPhoto(PhotoType photoType, PhotoInformation photoInformation)
        {
            if (photoInformation == null)
            {
                throw new ArgumentNullException("photoInformation");
            }

            PhotoInformation.Remap(photoInformation);
            PhotoType = photoType;
        }

        protected ObservableAsPropertyHelper<string> _title;
        public override string Title { get { return _title.Value; } }

        /// <summary>
        /// Returns null, so no validation rules are supplied for this view model.
        /// </summary>
        public override AbstractValidator<AddEditPhoto> Validator { get { return null; } }

        public ReactiveCommand<Unit> CapturePictureCommand { get; private set; }

        public ReactiveCommand<Unit> ResetPictureCommand { get; private set; }

        public ReactiveCommand<PhotoEditMode> DoDentCommand { get; private set; }
        public ReactiveCommand<PhotoEditMode> DoHailCommand { get; private set; }
        public ReactiveCommand<PhotoEditMode> DoScratchCommand { get; private set; }
        public ReactiveCommand<PhotoEditMode> DoStylusCommand { get; private set; }

        public ReactiveCommand<Unit> AddNotesCommand { get; private set; }

        public ReactiveCommand<Unit> NavigateToNotesCommand { get; private set; }

        public ReactiveCommand<Unit> LoadCommand { get; private set; }

        public ReactiveCommand<Unit> UpsertCommand { get; private set; }

        public ReactiveCommand<Unit> RemoveCommand { get; private set; }

        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

        protected override void Initialize()
        {
            PhotoInformation = new PhotoInformation();
            NewNotes = new ReactiveList<Note>();

            // Each option maps to the three RelatedDamage states: null for no damage, false for
            // unrelated, true for related. These are the same values LoadCommand assigns for
            // Standard, UnrelatedDamage and RelatedDamage.
            RelatedDamageTypes = new ReactiveList<RelatedDamageType>
            {
                new RelatedDamageType { Name = Strings.RelatedDamageType_NoDamage, RawValue = (bool?)null },
                new RelatedDamageType { Name = Strings.RelatedDamageType_UnrelatedDamage, RawValue = false },
                new RelatedDamageType { Name = Strings.RelatedDamageType_RelatedDamange, RawValue = true }
            };
        }

        protected override void RegisterObservables()
        {
            // NewNotes CountChanged
            this.WhenAnyObservable(x => x.NewNotes.CountChanged)
                .Subscribe(count =>
                {
                    if (count > 0)
                    {
                        // Aggregate without a seed throws on an empty list, so the count check
                        // above is required.
                        PhotoInformation.Notes = NewNotes.Aggregate((i1, i2) => i1.TakenDate > i2.TakenDate ? i1 : i2).Value;
                    }
                });

            #region LoadCommand

            LoadCommand = ReactiveCommand
                .CreateAsyncTask(
                    async _ =>
                    {
                        // Cleared first, so LoadComplete stays false if anything below throws and
                        // only turns true after the type-based RelatedDamage has been applied.
                        LoadComplete = false;

                        try
                        {
                            IsLoading = true;
                            PhotoInformation.RetrievePhotoInformationCommand.Execute(null);

                            // Panel and any other type fall through this switch, which leaves
                            // RelatedDamage at whatever the retrieved information holds.
                            switch (PhotoType)
                            {
                                case PhotoType.Standard:
                                    PhotoInformation.RelatedDamage = null;
                                    break;
                                case PhotoType.RelatedDamage:
                                    PhotoInformation.RelatedDamage = true;
                                    break;
                                case PhotoType.UnrelatedDamage:
                                    PhotoInformation.RelatedDamage = false;
                                    break;
                            }

                            LoadComplete = true;
                        }
                        finally
                        {
                            IsLoading = false;
                        }

                        // Nothing here is awaited except an already completed task, so the body
                        // runs synchronously on the calling thread.
                        return await Task.FromResult(Unit.Default);
                    });

            // Registers handling for AuthenticationException from this command, using the
            // authentication failure title and message strings; Upsert, Remove and AddNotes get
            // the same registration.
            LoadCommand
                .CatchAndThrowUserError<Unit, AuthenticationException>(Strings.Exception_AuthenticationFailureTitle, Strings.Exception_AuthenticationFailure);

            #endregion

            UpsertCommand = ReactiveCommand
                .CreateAsyncTask(
                    async _ =>
                    {
                        try
                        {
                            IsLoading = true;

                            PhotoInformation info;
                            // An existing photo with a real, non-zero id is not saved again; only
                            // its related damage and notes are written. Any other photo goes
                            // through SavePhotoAsync first.
                            if (PhotoInformation.IsExistingPhoto && PhotoInformation.PhotoId.HasValue && PhotoInformation.PhotoId != 0)
                            {
                                info = PhotoInformation;
                            }
                            else
                            {
                                info = await UpsertPhotoAsync();
                            }
                            // A null result from the save ends the command quietly: no
                            // related-damage call, no notes, no navigation and no error.
                            if (info != null)
                            {
                                // Copies the server id back only when the local one is missing or
                                // 0. The later calls read PhotoId.Value, so they depend on this
                                // step.
                                if (!PhotoInformation.PhotoId.HasValue || PhotoInformation.PhotoId == 0)
                                {
                                    PhotoInformation.PhotoId = info.PhotoId;
                                }

                                await SetPhotoRelatedDamageAsync();

                                // Navigation only happens after every queued note is saved.
                                // Otherwise a user error is raised, and the unsaved notes stay in
                                // NewNotes for the next attempt.
                                if (await SaveNewNotes())
                                {
                                    // NavigateBackCommand is created later in this method;
                                    // referencing it inside the lambda is fine because the lambda
                                    // only runs after registration has finished.
                                    NavigateBackCommand.Execute(null);
                                }
                                else
                                {
                                    await UserError.Throw(Strings.EstimateNotes_AddError);
                                }
                            }
                        }
                        finally
                        {
                            IsLoading = false;
                        }
                    });

            UpsertCommand
                .CatchAndThrowUserError<Unit, AuthenticationException>(Strings.Exception_AuthenticationFailureTitle, Strings.Exception_AuthenticationFailure);

            RemoveCommand = ReactiveCommand
                .CreateAsyncTask(
                    async _ =>
                    {
                        // A photo that was never saved has nothing to delete on the server, so the
                        // command just signals back navigation.
                        if (!PhotoInformation.IsExistingPhoto)
                        {
                            NavigateBackCommand.Execute(null);
                            return;
                        }

                        try
                        {
                            IsLoading = true;

                            CancellationTokenSource cts = new CancellationTokenSource();

                            bool photoRemoved = false;
                            // Standard photos are cleared by estimate, id and name rather than
                            // deleted; every other type is deleted by photo id alone.
                            switch (PhotoType)
                            {
                                case PhotoType.Standard:
                                    photoRemoved = await ValroNixRepository.Current.ClearPhotoInformation(PhotoInformation.EstimateId, PhotoInformation.PhotoId.Value, PhotoInformation.Name, cts.Token);
                                    break;
                                default:
                                    photoRemoved = await ValroNixRepository.Current.DeletePhotoInformation(PhotoInformation.PhotoId.Value, cts.Token);
                                    break;
                            }

                            // On a false result the view stays open and nothing is invalidated.
                            if (photoRemoved)
                            {
                                await ValroNixRepository.Current.InvalidateEstimate(PhotoInformation.EstimateId);

                                NavigateBackCommand.Execute(null);
                            }
                        }
                        finally
                        {
                            IsLoading = false;
                        }
                    });

            RemoveCommand
                .CatchAndThrowUserError<Unit, AuthenticationException>(Strings.Exception_AuthenticationFailureTitle, Strings.Exception_AuthenticationFailure);

            #region DoDentCommand

            DoDentCommand = ReactiveCommand
                .CreateAsyncTask(async _ =>
                {
                    // The assignment expression yields the assigned mode, so the command both
                    // switches the tool and emits the new mode to its subscribers; the three
                    // commands below follow the same pattern.
                    return await Task.FromResult(EditingMode = PhotoEditMode.Dent);
                });

            #endregion

            #region DoHailCommand

            DoHailCommand = ReactiveCommand
                .CreateAsyncTask(async _ =>
                {
                    return await Task.FromResult(EditingMode = PhotoEditMode.Hail);
                });

            #endregion

            #region DoScratchCommand

            DoScratchCommand = ReactiveCommand
                .CreateAsyncTask(async _ =>
                {
                    return await Task.FromResult(EditingMode = PhotoEditMode.Scratch);
                });

            #endregion

            #region DoStylusCommand

            DoStylusCommand = ReactiveCommand
                .CreateAsyncTask(async _ =>
                {
                    return await Task.FromResult(EditingMode = PhotoEditMode.Stylus);
                });

            #endregion

            // Enabled only while the photo has no image, and ResetPictureCommand is enabled only
            // while it has one, so at most one of the two is available at a time.
            CapturePictureCommand = ReactiveCommand.CreateAsyncTask(
                this.WhenAnyValue(vm => vm.PhotoInformation.HasPhoto,
                                  hp => !hp),
                async _ =>
                {
                    try
                    {
                        // The mode is set to None while GenerateName runs, and the finally block
                        // switches to Stylus even if that call throws, so a capture always leaves
                        // the stylus active.
                        EditingMode = PhotoEditMode.None;

                        PhotoInformation.GenerateName();
                    }
                    finally
                    {
                        EditingMode = PhotoEditMode.Stylus;
                    }

                    return await Task.FromResult(Unit.Default);
                });

            // Only a photo that has not been saved yet can be reset. For an existing photo the
            // command completes without changing anything.
            ResetPictureCommand = ReactiveCommand.CreateAsyncTask(this.WhenAnyValue(vm => vm.PhotoInformation.HasPhoto),
                async _ =>
                {
                    if (!PhotoInformation.IsExistingPhoto)
                    {
                        EditingMode = PhotoEditMode.None;

                        // Clearing the URL and both images lets HasPhoto turn false again
                        // (assuming it depends on them), which would re-enable
                        // CapturePictureCommand.
                        PhotoInformation.Url = string.Empty;
                        PhotoInformation.OriginalPhoto = null;
                        PhotoInformation.MarkedUpPhoto = null;
                    }

                    return await Task.FromResult(Unit.Default);
                });

            #region AddNotesCommand

            AddNotesCommand = ReactiveCommand
                .CreateAsyncTask(async _ =>
                {
                    // NavigateToNotesCommand is assigned further down; it is read only when this
                    // body runs, after registration.
                    NavigateToNotesCommand.Execute(null);

                    return await Task.FromResult(Unit.Default);
                });

            AddNotesCommand
                .CatchAndThrowUserError<Unit, AuthenticationException>(Strings.Exception_AuthenticationFailureTitle, Strings.Exception_AuthenticationFailure);

            #endregion

            #region NavigateToNotesCommand

            // The body only completes with Unit, so executing it acts as a signal for whatever
            // observes the command; NavigateBackCommand below works the same way.
            NavigateToNotesCommand = ReactiveCommand
                .CreateAsyncTask(async _ =>
                {
                    return await Task.FromResult(Unit.Default);
                });

            #endregion

            NavigateBackCommand = ReactiveCommand
                .CreateAsyncTask(async _ =>
                {
                    return await Task.FromResult(Unit.Default);
                });

            // CapturingPhoto
            this.WhenAnyValue(vm => vm.CapturingPhoto)
                .Subscribe(capturingPhoto =>
                {
                    if (capturingPhoto)
                    {
                        // The mode is saved before it is cleared; reversing the order would store
                        // None and restore it afterwards.
                        currentEditMode = EditingMode;

                        EditingMode = PhotoEditMode.None;
                    }
                    else
                    {
                        EditingMode = currentEditMode;
                    }
                });

            // For the four tool modes, exactly one of the four flags is true; None clears all of
            // them. Any other mode value leaves the flags unchanged.
            this.WhenAnyValue(vm => vm.EditingMode)
                .Subscribe(editingMode =>
                {
                    switch (editingMode)
                    {
                        case PhotoEditMode.None:
                            DentEnabled = false;
                            HailEnabled = false;
                            ScratchEnabled = false;
                            StylusEnabled = false;
                            break;
                        case PhotoEditMode.Dent:
                            DentEnabled = true;
                            HailEnabled = false;
                            ScratchEnabled = false;
                            StylusEnabled = false;
                            break;
                        case PhotoEditMode.Hail:
                            DentEnabled = false;
                            HailEnabled = true;
                            ScratchEnabled = false;
                            StylusEnabled = false;
                            break;
                        case PhotoEditMode.Scratch:
                            DentEnabled = false;
                            HailEnabled = false;
                            ScratchEnabled = true;
                            StylusEnabled = false;
                            break;
                        case PhotoEditMode.Stylus:
                            DentEnabled = false;
                            HailEnabled = false;
                            ScratchEnabled = false;
                            StylusEnabled = true;
                            break;
                    }
                });

            // Recomputes Title whenever the type, the PhotoInformation instance or the panel name
            // changes. Title reads string.Empty until the first value arrives.
            this
                .WhenAnyValue(vm => vm.PhotoType,
                              vm => vm.PhotoInformation,
                              vm => vm.PanelName,
                              (PhotoType, PhotoInformation, PanelName) => new { PhotoType, PhotoInformation, PanelName })
                .Select(x =>
                {
                    switch (x.PhotoType)
                    {
                        case PhotoType.Panel:
                            // A panel shows its photo name unless that name is blank or just a
                            // filename, in which case it falls back to the panel name, then to the
                            // generic panel label. For example, NameIsFilename true with PanelName
                            // null gives Strings.PhotoType_Panel.
                            return x.PhotoInformation.NameIsFilename || string.IsNullOrWhiteSpace(x.PhotoInformation.Name) ? x.PanelName ?? Strings.PhotoType_Panel : x.PhotoInformation.Name;
                        case PhotoType.RelatedDamage:
                            return Strings.PhotoType_RelatedDamage;
                        case PhotoType.Standard:
                            return x.PhotoInformation.Name;
                        case PhotoType.UnrelatedDamage:
                            return Strings.PhotoType_UnrelatedDamage;
                    }

                    // Reached only for PhotoType values the switch does not list.
                    return Strings.PhotoType_Default;
                })
                .ToProperty(this, vm => vm.Title, out _title, string.Empty);
        }

        /// <summary>
        /// Sends the current RelatedDamage for the saved photo and invalidates the estimate when
        /// the call returns a result. It reads PhotoId.Value, so it needs an id to have been set
        /// before it runs.
        /// </summary>
        private async Task<PhotoInformation> SetPhotoRelatedDamageAsync()
        {
            CancellationTokenSource cts = new CancellationTokenSource();

            var result = await ValroNixRepository.Current.SetPhotoRelatedDamage(PhotoInformation.EstimateId,
                                                                                 PhotoInformation.PhotoId.Value,
                                                                                 PhotoInformation.RelatedDamage,
                                                                                 cts.Token);

            if (result != null)
            {
                await ValroNixRepository.Current.InvalidateEstimate(PhotoInformation.EstimateId);
            }

            return result;
        }

        /// <summary>
        /// Sends the whole PhotoInformation to SavePhotoAsync and raises IsSaving alongside
        /// IsLoading for the length of the call. Both flags are reset in finally, whether or not
        /// the save throws.
        /// </summary>
        private async Task<PhotoInformation> UpsertPhotoAsync()
        {
            try
            {
                IsLoading = true;
                IsSaving = true;

                CancellationTokenSource cts = new CancellationTokenSource();

                var result = await ValroNixRepository.Current.SavePhotoAsync(PhotoInformation, cts.Token);

                if (result != null)
                {
                    await ValroNixRepository.Current.InvalidateEstimate(PhotoInformation.EstimateId);
                }

                return result;
            }
            finally
            {
                IsSaving = false;
                IsLoading = false;
            }
        }

        /// <summary>
        /// Returns true only when every queued note was saved; an empty queue returns true without
        /// any calls.
        /// </summary>
        private async Task<bool> SaveNewNotes()
        {
            try
            {
                IsLoading = true;

                bool savedAllNotes = true;

                CancellationToken cancellationToken = new CancellationTokenSource().Token;
                // Iterates over a copy because saved notes are removed from NewNotes inside the
                // loop, and changing the list under a live enumerator would throw. Each removal
                // also fires CountChanged, which re-picks Notes from the notes that remain.
                foreach (var note in NewNotes.ToList())
                {
                    // Each note is tied to the photo id that UpsertCommand just filled in.
                    note.EntityId = PhotoInformation.PhotoId.Value;

                    var result = await ValroNixRepository.Current.SaveEstimatePhotoNoteAsync(PhotoInformation.EstimateId, note, cancellationToken);
                    if (result != null)
                    {
                        NewNotes.Remove(note);
                        await ValroNixRepository.Current.InvalidateEstimate(PhotoInformation.EstimateId);
                    }

                    // A failure is not retried and does not stop the loop, so later notes are
                    // still attempted. For example, three notes where the second fails returns
                    // false and leaves only that note queued.
                    savedAllNotes = savedAllNotes && result != null;
                }

                return savedAllNotes;
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
