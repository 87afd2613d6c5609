/*
 * Loads and holds the notes of one estimate for a single note type, newest first, for a history
 * screen. LoadCommand fetches the notes through the repository, replaces the whole Logs list on
 * every run and sets IsLoading around the request. Authentication failures raised by LoadCommand
 * are paired with localized title and message strings through CatchAndThrowUserError.
 * NavigateBackCommand only completes with Unit, so any navigation comes from whatever subscribes
 * to it.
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
    public class EmailLogs : ViewModelBase<EmailLogs>
    {
        /// <summary>
        /// Backs EntityId; the setter raises a change notification only when the new value differs.
        /// </summary>
        private int _estimateId;
        public int EntityId
        {
            get { return _estimateId; }
            private set { this.RaiseAndSetIfChanged(ref _estimateId, value); }
        }

        private NoteType _noteType;
        public NoteType NoteType
        {
            get { return _noteType; }
            private set { this.RaiseAndSetIfChanged(ref _noteType, value); }
        }

        public ReactiveList<Note> Logs { get; private set; }
   
        public override string Title => Strings.EmailEstimateContainer_EmailHistoryTitle;

        public override AbstractValidator<EmailLogs> Validator => null;

        public ReactiveCommand<Unit> LoadCommand { get; private set; }

        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

        /// <summary>
        /// Both values stay fixed for the life of the view model because their setters are private.
        /// </summary>
        public EmailLogs(int entityId, NoteType noteType)
        {
            this.EntityId = entityId;
            this.NoteType = noteType;
        }

        protected override void Initialize()
        {
            Logs = new ReactiveList<Note>();
        }

        protected override void RegisterObservables()
        {
            LoadCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
               try
               {
                   IsLoading = true;
                   var logs = Enumerable.Empty<Note>();

                   // The token comes from a source created for this call alone, so nothing the
                   // view model holds can cancel this request.
                   var logEnum = await ValroNixRepository.Current.LoadEstimateNotesAsync(EntityId, this.NoteType, new CancellationTokenSource().Token);
                   logs = logEnum;

                   // Suppressing notifications lets observers see the Clear and AddRange as one
                   // reset instead of one change per note.
                   using (Logs.SuppressChangeNotifications())
                   {
                       //Clear out previous history because we DO NOT cache Email History
                       Logs.Clear();
                       // For example, notes taken on days 3, 1 and 2 are listed as 3, 2, 1.
                       Logs.AddRange(logs.OrderByDescending(x => x.TakenDate));
                   }
               }
               finally
               {
                   // Runs even when the repository call throws, such as with an
                   // AuthenticationException, so the loading flag is never left on.
                   IsLoading = false;
               }
           });

            LoadCommand.CatchAndThrowUserError<Unit, AuthenticationException>(Strings.Exception_AuthenticationFailureTitle, Strings.Exception_AuthenticationFailure);

            // Completes with Unit and does nothing else.
            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(Unit.Default);
            });
        }

        async Task LoadEstimateNotes()
        {
            await Task.FromResult(false);
        }
    }
}
