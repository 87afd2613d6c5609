/*
 * Shows notes for an estimate photo and collects new ones. New notes are not saved to the
 * repository here. AddNoteCommand appends a note to the ExistingNewNotes list supplied by the
 * caller, then executes NavigateBackCommand. LoadCommand merges those pending notes with notes
 * fetched for PhotoId, when one is given. It shows the result newest first in EstimateNotes.
 */
using ValroNix.API.Client.Exceptions;
using System.Collections.Generic;
using System.Linq;
using ValroNix.MobileCore.Values;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;
using System;

namespace ValroNix.MobileCore.ViewModels.Photos
{
    public class PhotoNotes : ViewModelBase<PhotoNotes>
    {
        private int _estimateId;
        private int? _photoId;
        /// <summary>
        /// NewNote starts empty rather than null, so a note added without typing has an empty
        /// Value.
        /// </summary>
        private string _newNote = string.Empty;
        private bool _edited;
        private bool _internal;

        public int EstimateId
        {
            get { return _estimateId; }
            private set { this.RaiseAndSetIfChanged(ref _estimateId, value); }
        }

        public int? PhotoId
        {
            get { return _photoId; }
            set { this.RaiseAndSetIfChanged(ref _photoId, value); }
        }

        public string NewNote
        {
            get { return _newNote; }
            set { this.RaiseAndSetIfChanged(ref _newNote, value); }
        }
        
        public bool Edited
        {
            get { return _edited; }
            private set { this.RaiseAndSetIfChanged(ref _edited, value); }
        }

        public bool Internal
        {
            get { return _internal; }
            set { this.RaiseAndSetIfChanged(ref _internal, value); }
        }

        /// <summary>
        /// This holds the list passed to the constructor itself, so notes added here are visible to
        /// the caller. A null list makes both loading and adding throw.
        /// </summary>
        public IList<Note> ExistingNewNotes { get; private set; }

        public ReactiveList<Note> EstimateNotes { get; private set; }

        public override string Title => Strings.EstimateNotes_Title;

        public override AbstractValidator<PhotoNotes> Validator => null;

        #region Commands

        public ReactiveCommand<System.Reactive.Unit> LoadCommand
        {
            get;
            private set;
        }

        public ReactiveCommand<System.Reactive.Unit> AddNoteCommand
        {
            get;
            private set;
        }

        public ReactiveCommand<System.Reactive.Unit> NavigateBackCommand
        {
            get;
            private set;
        }
        #endregion

        public PhotoNotes(int estimateId, int? photoId, IList<Note> existingNewNotes)
        {
            EstimateId = estimateId;
            PhotoId = photoId;
            ExistingNewNotes = existingNewNotes;
        }

        protected override void Initialize()
        {
            EstimateNotes = new ReactiveList<Note>();
        }

        protected override void RegisterObservables()
        {
            LoadCommand = ReactiveUI.ReactiveCommand.CreateAsyncTask(async _ =>
            {
                try
                {
                    IsLoading = true;
                    await LoadEstimateNotes();
                }
                finally
                {
                    IsLoading = false;
                }
            });

            LoadCommand.CatchAndThrowUserError<System.Reactive.Unit, AuthenticationException>(Strings.Exception_AuthenticationFailureTitle, Strings.Exception_AuthenticationFailure);

            AddNoteCommand = ReactiveUI.ReactiveCommand.CreateAsyncTask(async _ =>
            {
                try
                {
                    IsLoading = true;

                    // TakenDate is the key LoadEstimateNotes sorts on, so a note added now lists
                    // above older ones.
                    ExistingNewNotes.Add(new Note
                    {
                        Value = NewNote,
                        TakenDate = DateTime.UtcNow,
                        Internal = Internal
                    });

                    // NavigateBackCommand is created later in RegisterObservables. This works
                    // because the body runs only on execution, after registration has finished.
                    NavigateBackCommand.Execute(null);
                }
                finally
                {
                    IsLoading = false;
                }

                // The note is stored before navigation and IsLoading is reset in finally, even if
                // executing the back command throws.
                return await System.Threading.Tasks.Task.FromResult(System.Reactive.Unit.Default);
            });

            AddNoteCommand.CatchAndThrowUserError<System.Reactive.Unit, AuthenticationException>(Strings.Exception_AuthenticationFailureTitle, Strings.Exception_AuthenticationFailure);

            NavigateBackCommand = ReactiveUI.ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await System.Threading.Tasks.Task.FromResult(System.Reactive.Unit.Default);
            });
        }

        private async System.Threading.Tasks.Task LoadEstimateNotes()
        {
            // A copy is made so that fetched notes are not added to the caller's pending list.
            var estimateNotes = new List<Note>(ExistingNewNotes);

            // With no PhotoId, only the pending notes are shown and no repository call is made.
            if (PhotoId != null)
            {
                estimateNotes.AddRange(await ValroNixRepository.Current.LoadEstimatePhotoNotesAsync(EstimateId, PhotoId.Value, CancellationToken));
            }

            using (EstimateNotes.SuppressChangeNotifications())
            {
                EstimateNotes.Clear();
                // For example, a pending note taken a moment ago sorts above a fetched note dated
                // yesterday.
                EstimateNotes.AddRange(estimateNotes.OrderByDescending(x => x.TakenDate));
            }
        }
    }
}
