/*
 * Shows and adds notes attached to one entity of an estimate, the entity given by NoteType and
 * EntityId. LoadCommand and AddNoteCommand both fill EstimateNotes through LoadNotes. When a save
 * returns a note, AddNoteCommand invalidates the cached estimate before reloading, then leaves the
 * page through NavigateBackCommand. IsSaving works as a counter, so overlapping saves keep it true
 * until the last one ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.API.Client.Exceptions;
using ValroNix.Models;
using ValroNix.MobileCore.Values;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
    public class Notes : ViewModelBase<Notes>
    {
        private int _estimateId;
        private NoteType _noteType;
        private int _entityId;
        private string _newNote;
        private bool _edited;
        private bool _internal;
        /// <summary>
        /// Counts saves still in progress; IsSaving maps it to a bool.
        /// </summary>
        private int _isSaving;

       
        public int EstimateId { get { return _estimateId; } set { this.RaiseAndSetIfChanged(ref _estimateId, value); } }
        public NoteType NoteType { get { return _noteType; } set { this.RaiseAndSetIfChanged(ref _noteType, value); } }
        public int EntityId { get { return _entityId; } set { this.RaiseAndSetIfChanged(ref _entityId, value); } }
        public string NewNote { get { return _newNote; } set { this.RaiseAndSetIfChanged(ref _newNote, value); } }
        public bool Edited { get { return _edited; } private set { this.RaiseAndSetIfChanged(ref _edited, value); } }
        public bool Internal { get { return _internal; } set { this.RaiseAndSetIfChanged(ref _internal, value); } }
        /// <summary>
        /// True adds one and false takes one away but never drops below zero, e.g. true, true gives
        /// 2, false gives 1 (still saving), false gives 0, and another false stays at 0.
        /// </summary>
        public bool IsSaving { get { return _isSaving > 0; } set { this.RaiseAndSetIfChanged(ref _isSaving, _isSaving + (value ? 1 : _isSaving > 0 ? -1 : 0)); } }

        public ReactiveList<Note> EstimateNotes { get; private set; }
        public ReactiveCommand<Unit> LoadCommand { get; private set; }
        public ReactiveCommand<Unit> AddNoteCommand { get; private set; }
        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

        /// <summary>
        /// This overload makes the estimate itself the noted entity, so EntityId equals estimateId
        /// and NoteType is Estimate.
        /// </summary>
        public Notes(int estimateId, bool defaultInternalNoteSwitchOn = false)
        {
            EstimateId = estimateId;
            NoteType = NoteType.Estimate;
            EntityId = estimateId;
            Internal = defaultInternalNoteSwitchOn;
        }

        public Notes(int estimateId, NoteType noteType, int entityId, bool isInternalNote = false)
        {
            EstimateId = estimateId;
            NoteType = noteType;
            EntityId = entityId;
            Internal = isInternalNote;
        }

        protected override void Initialize()
        {
            EstimateNotes = new ReactiveList<Note>();
        }

        protected override void RegisterObservables()
        {
            LoadCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                try
                {
                    IsLoading = true;
                    await LoadNotes();
                }
                finally
                {
                    IsLoading = false;
                }
            });
            LoadCommand.CatchAndThrowUserError<Unit, AuthenticationException>(Strings.Exception_AuthenticationFailureTitle, Strings.Exception_AuthenticationFailure);

            AddNoteCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                try
                {
                    // Set before the empty check so the finally block's decrement always has a
                    // matching increment, including on the early return.
                    IsSaving = true;

                    // If the note was empty, warn the user, and leave
                    if (string.IsNullOrWhiteSpace(NewNote))
                    {
                        UserError.Throw(Strings.Notes_NoNoteWarning);
                        return;
                    }

                    var note = new Note
                    {
                        NoteType = NoteType,
                        EntityId = EntityId,
                        Internal = Internal,
                        Value = NewNote
                    };
                    
                    // A null result means the save failed; a returned note triggers the refresh
                    // below.
                    var createdNote = await ValroNixRepository.Current.SaveNoteAsync(EstimateId, note, CancellationToken);
                    if (createdNote != null)
                    {
                        // invalidate estimate to make sure we get the list of notes created on the server side.
                        await ValroNixRepository.Current.InvalidateEstimate(EstimateId);
                        await LoadNotes();
                    }
                    else
                    {
                        UserError.Throw(Strings.EstimateNotes_AddError);
                    }

                    // Runs after the save attempt and any reload, so the page leaves once the
                    // outcome is known.
                    NavigateBackCommand.Execute(null);

                }
                finally
                {
                    IsSaving = false;
                }
            });

            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async x =>
            {
                return await Task.FromResult(Unit.Default);
            });
        }

        #region ViewModelBase implementation

        public override string Title { get { return Strings.EstimateNotes_Title; } }

        public override AbstractValidator<Notes> Validator
        {
            get { return null; }
        }

        #endregion

        private async Task LoadNotes()
        {
            // The query uses all three of EstimateId, NoteType and EntityId, so two Notes
            // instances with different entity ids under one estimate load different lists.
            var notes = await ValroNixRepository.Current.LoadNotesAsync(EstimateId, NoteType, EntityId, CancellationToken);

            // Suppressing notifications makes the clear and refill reach the bound list as one
            // change rather than a reset followed by one event per note.
            using (EstimateNotes.SuppressChangeNotifications())
            {
                EstimateNotes.Clear();
                // Newest TakenDate first.
                EstimateNotes.AddRange(notes.OrderByDescending(x => x.TakenDate));
            }
        }
    }
}
