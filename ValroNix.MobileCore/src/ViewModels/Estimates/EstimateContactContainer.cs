/*
 * Holds the state for one estimate's contact screen: the estimate id, the search bar's visibility
 * and text, and a list of selectable contacts that starts empty. RegisterObservables builds the
 * commands, and each returns its result at once. Back yields Unit, add yields a new
 * EstimateContact for the current EstimateId, and filter toggles DisplaySearchBar before yielding
 * Unit.
 */
using System;
using EightBot.BigBang.ViewModel;
using ReactiveUI;
using System.Reactive;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ValroNix.MobileCore.ViewModels.Contacts;
using ValroNix.Models;
using FluentValidation;
using EightBot.BigBang;
using System.Reactive.Linq;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.Values;
using ValroNix.API.Client.Exceptions;
using Strings = ValroNix.MobileCore.Values.Strings;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
    /// <summary>
    /// View model for listing, filtering and adding contacts on one estimate.
    /// </summary>
    public class EstimateContactContainer : ViewModelBase<EstimateContactContainer>
    {
        private int _estimateId;
        private bool _displaySearchBar;
        private string _searchBarFilter;

        public int EstimateId
        {
            get { return _estimateId; }
            // RaiseAndSetIfChanged notifies only when the value differs, so setting the same id
            // twice raises one change.
            set { this.RaiseAndSetIfChanged(ref _estimateId, value); }
        }

        public bool DisplaySearchBar { get { return this._displaySearchBar; } set { this.RaiseAndSetIfChanged(ref this._displaySearchBar, value); } }
        public string SearchBarFilter { get { return this._searchBarFilter; } set { this.RaiseAndSetIfChanged(ref this._searchBarFilter, value); } }

        public ReactiveList<SelectableContact> SelectedContacts { get; private set; }

        public override string Title { get { return Values.Strings.ContactList_Title; } }
        public override AbstractValidator<EstimateContactContainer> Validator { get { return null; } }

        public ReactiveCommand<EstimateContact> AddEstimateContactCommand { get; private set; }
        public ReactiveCommand<Unit> FilterEstimateContactCommand { get; private set; }
        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

        public EstimateContactContainer(int estimateId)
        {
            EstimateId = estimateId;
        }

        protected override void Initialize()
        {
            // The setter is private and this is the only assignment, so views bind to this single
            // list instance.
            SelectedContacts = new ReactiveList<SelectableContact>();
        }

        protected override void RegisterObservables()
        {
            // No work is done here. The command only yields Unit so that subscribers can act on
            // it.
            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
				return await Task.FromResult(Unit.Default);
			});

            // Produces a new contact view model bound to this estimate; subscribers receive it as
            // the command result.
            AddEstimateContactCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                // EstimateId is read when the command runs, not when it is registered. For
                // example, if the id changes from 5 to 8, the next add creates a contact for 8.
                return await Task.FromResult(new EstimateContact(EstimateId));
            });

            FilterEstimateContactCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                // Each run flips the search bar between shown and hidden.
                DisplaySearchBar = !DisplaySearchBar;

                return await Task.FromResult(Unit.Default);
            });
        }
    }
}
