/*
 * Holds the state for a contact list screen: whether the search bar is shown, the current search
 * text, and a list of selected contacts. The search-bar command flips DisplaySearchBar on each
 * execution. The navigate-back and add-contact commands finish at once with Unit and do no work
 * here, so their only effect is the execution signal that subscribers observe. SelectedContacts is
 * created in Initialize, and the commands are created in RegisterObservables.
 */
namespace ValroNix.MobileCore.ViewModels.Contacts
{
    #region Using Statements
    using System.Reactive;
    using System.Threading.Tasks;
    using EightBot.BigBang.ViewModel;
    using FluentValidation;
    using ReactiveUI;
    using ValroNix.MobileCore.Values;
    #endregion

    public class ContactContainer : ViewModelBase<ContactContainer>
    {
        bool _displaySearchBar;
        string _searchBarFilter;

        #region Overrides

        /// <summary>
        /// No validator is supplied for this view model.
        /// </summary>
        public override AbstractValidator<ContactContainer> Validator { get { return null; } }

        public override string Title { get { return Strings.ContactList_Title; } }

        #endregion

        #region Properties

        public bool DisplaySearchBar
        {
            get { return _displaySearchBar; }
            set { this.RaiseAndSetIfChanged(ref _displaySearchBar, value); }
        }

        public string SearchBarFilter
        {
            get { return _searchBarFilter; }
            set { this.RaiseAndSetIfChanged(ref _searchBarFilter, value); }
        }

        /// <summary>
        /// Created empty in Initialize and only replaced from inside the class; callers change its
        /// contents, not the list itself.
        /// </summary>
        public ReactiveList<SelectableContact> SelectedContacts { get; private set; }

        #endregion

        #region Commands

        public ReactiveCommand<Unit> AddContactCommand { get; private set; }
        public ReactiveCommand<Unit> FilterEstimateContactCommand { get; private set; }

        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

        #endregion

        public ContactContainer()
        {

        }

        protected override void Initialize()
        {
            SelectedContacts = new ReactiveList<SelectableContact>();
        }

        protected override void RegisterObservables()
        {
            // Completes immediately with Unit.Default, so executing it only produces the command's
            // execution signal.
            NavigateBackCommand = ReactiveCommand.CreateAsyncTask<Unit>(async _ => await Task.FromResult(Unit.Default));

            AddContactCommand = ReactiveCommand.CreateAsyncTask<Unit>(async _ => await Task.FromResult(Unit.Default));

            FilterEstimateContactCommand = ReactiveCommand.CreateAsyncTask<Unit>(async _ => 
                        {
                            // Each execution inverts the flag: hidden becomes shown, and shown
                            // becomes hidden.
                            DisplaySearchBar = !DisplaySearchBar;
                            return await Task.FromResult(Unit.Default);
                        });
        }
    }
}
