/*
 * Holds an estimate id, a contact list created empty in Initialize, and a load command and a send
 * command. Both commands raise IsLoading for the duration of their work and clear it in finally
 * blocks, and LoadCommand awaits LoadContacts for its work.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
    public class SendEmail : ViewModelBase<SendEmail>
    {
        private int _estimateId;
        private ReactiveList<int> _selectedContactIds;

        /// <summary>
        /// Only the constructor sets it, so the id is fixed for the life of the instance.
        /// </summary>
        public int EstimateId { get { return _estimateId; } private set { this.RaiseAndSetIfChanged(ref _estimateId, value); } }
        public ReactiveList<int> SelectedContactIds { get { return _selectedContactIds; } private set { this.RaiseAndSetIfChanged(ref _selectedContactIds, value); } }

        public ReactiveList<ValroNix.MobileCore.ViewModels.Contacts.Contact> Contacts { get; private set; }

        public ReactiveCommand<Unit> LoadCommand { get; private set; }
        public ReactiveCommand<Unit> SendEmailCommand { get; private set; }

        public SendEmail(int estimateId)
        {
            EstimateId = estimateId;
        }

        protected override void Initialize()
        {
            // Created in Initialize so that Contacts is never null when the view binds to it.
            Contacts = new ReactiveList<ValroNix.MobileCore.ViewModels.Contacts.Contact>();
        }

        protected override void RegisterObservables()
        {
            // IsLoading is cleared in finally, so a failing LoadContacts doesn't leave the loading
            // indicator on.
            LoadCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                try
                {
                    IsLoading = true;

                    await LoadContacts();
                }
                finally
                {
                    IsLoading = false;
                }
            });

            SendEmailCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                try
                {
                    IsLoading = true;
                }
                finally
                {
                    IsLoading = false;
                }
                return await Task.FromResult(Unit.Default);
            });
        }

        #region ViewModelBase implementation

        public override string Title { get { return Values.Strings.EstimateNotes_Title; } }
        public override FluentValidation.AbstractValidator<SendEmail> Validator { get { return null; } }

        #endregion

        private async Task LoadContacts()
        {
            await Task.FromResult(false);

        }
    }
}
