/*
 * Backs an insurance editing screen for one estimate. It holds an Insurance object to bind to and
 * a fixed list of loss types, and loads and saves that insurance through
 * ValroNixRepository.Current, passing EstimateId and the view model's CancellationToken.
 * LoadCommand and SaveCommand set IsLoading around each call. After a successful save, Insurance
 * is replaced by the returned entity and NavigateBackCommand is fired, so whatever listens to that
 * command can leave the screen.
 */
namespace ValroNix.MobileCore.ViewModels.Estimates
{
    using System.Threading.Tasks;
    using AutoMapper;
    using EightBot.BigBang.Extensions;
    using EightBot.BigBang.ViewModel;
    using FluentValidation;
    using ValroNix.API.Client.Exceptions;
    using ValroNix.MobileCore.Values;
    using ReactiveUI;
    using System.Reactive;

    public class EditInsurance : ViewModelBase<EditInsurance>
    {
        private int _estimateId;
        public int EstimateId
        {
            get => _estimateId;
            set => this.RaiseAndSetIfChanged(ref _estimateId, value);
        }

        private Insurance _insurance;
        public Insurance Insurance
        {
            get => _insurance;
            set => this.RaiseAndSetIfChanged(ref _insurance, value);
        }

        public ReactiveList<TypeOfLoss> DisplayTypeOfLoss { get; private set; }

        public ReactiveCommand<Unit> LoadCommand { get; private set; }

        public ReactiveCommand<Unit> SaveCommand { get; private set; }

        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

        public ReactiveCommand<Unit> RevealAdditionalFields { get; private set; }

        public EditInsurance()
        {
        }

        /// <summary>
        /// Sets the estimate whose insurance is loaded and saved; the parameterless constructor
        /// leaves it at 0.
        /// </summary>
        public EditInsurance(int estimateId)
        {
            EstimateId = estimateId;
        }

        protected override void Initialize()
        {
            // A blank Insurance gives bindings a target before any load, and stays in place when
            // no saved insurance is found.
            this.Insurance = new Insurance();
            DisplayTypeOfLoss = new ReactiveList<TypeOfLoss>();
        }

        protected override void RegisterObservables()
        {
            // Completes at once with Unit.Default; it does no work itself and only signals its
            // subscribers.
            RevealAdditionalFields = ReactiveCommand.CreateAsyncTask(async x => await Task.FromResult(Unit.Default));

            this.LoadCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                try
                {
                    // IsLoading is cleared in finally, so a failing repository call still ends the
                    // busy state.
                    IsLoading = true;

                    // Suppression lasts for the whole block, including the awaited load, so
                    // observers see one rebuild instead of one change per item; clearing first
                    // stops repeated loads from adding duplicates.
                    using (this.DisplayTypeOfLoss.SuppressChangeNotifications())
                    {
                        this.DisplayTypeOfLoss.Clear();
                        this.DisplayTypeOfLoss.AddRange(new TypeOfLoss[] {
                            new TypeOfLoss { Name = "Collision" },
                            new TypeOfLoss { Name = "Comprehensive" },
                            new TypeOfLoss { Name = "Liability" },
                            new TypeOfLoss { Name = "Other" },
                        });

                        var entity = await ValroNixRepository.Current.LoadEstimateInsurance(this.EstimateId, CancellationToken);

                        // A null result keeps the current Insurance, whether it is blank or from
                        // an earlier load.
                        if (entity != null)
                        {
                            this.Insurance = entity;
                        }
                    }
                }
                finally
                {
                    this.IsLoading = false;
                }
            });
            this.LoadCommand.CatchAndThrowUserError<Unit, AuthenticationException>(Strings.Exception_AuthenticationFailureTitle, Strings.Exception_AuthenticationFailure);

            this.SaveCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                try
                {
                    this.IsLoading = true;
                    // Stamping EstimateId ties a blank Insurance from Initialize to this estimate
                    // before it is sent.
                    this.Insurance.EstimateId = this.EstimateId;
                    var savedEntity = await ValroNixRepository.Current.SaveInsurance(this.Insurance, this.CancellationToken);

                    if (savedEntity != null)
                    {
                        this.Insurance = savedEntity;
                    }
                    // Reached only when SaveInsurance returns without throwing.
                    // NavigateBackCommand is assigned later in this method, which works because
                    // this lambda reads it only when a save runs.
                    this.NavigateBackCommand.Execute(null);
                }
                finally
                {
                    this.IsLoading = false;
                }
            });
            // Any exception from the save is reported with the save-failed title and alert
            // strings, after finally has reset IsLoading.
            this.SaveCommand.CatchAndThrowUserError<Unit, System.Exception>(Strings.Exception_SaveFailed, Strings.Alert_SaveFailed);

            this.NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async x =>
            {
                return await Task.FromResult(Unit.Default);
            });
        }

        #region ViewModelBase

        public override string Title => "Insurance";

        public override AbstractValidator<EditInsurance> Validator => null;

        #endregion
    }
}
