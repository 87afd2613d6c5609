/*
 * Drives the add and edit contact screen around a wrapped Contact: it loads the picker lists,
 * converts the discount text, and saves. The constructor chosen sets the return path. The site
 * constructor stores a project and site, the quote constructor sets NavigateBackToQuote, and
 * NavigateBack later runs the matching command. When a site id is set and the contact is new,
 * saving keeps the contact in ContactsHelper.Instance.NewContactsToAdd under a negative temporary
 * id instead of calling the repository, and contacts with negative ids are later edited in that
 * list. All other contacts are saved through the repository, and the result is remapped onto
 * Contact.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.Extensions;
using ValroNix.MobileCore.Validators.Contacts;
using ValroNix.MobileCore.Values;
using ReactiveUI;
using ValroNix.MobileCore.ViewModels.Sites;

namespace ValroNix.MobileCore.ViewModels.Contacts
{
    public class EditContact : ViewModelBase<EditContact>
    {
        /// <summary>
        /// Validates this editing view model as a whole; the wrapped Contact keeps its own
        /// validator.
        /// </summary>
        private readonly EditContactValidator _editContactValidator = new EditContactValidator();

        private int? _projectId;
        private int?    _siteId;
        /// <summary>
        /// Set only by the site constructor. NavigateBack checks it before NavigateBackToQuote.
        /// </summary>
        private bool _navigateBackToSite;

        private Contact _contact;
        public Contact Contact
        {
            get { return _contact; }
            set { this.RaiseAndSetIfChanged(ref _contact, value); }
        }

        /// <summary>
        /// Percent text typed by the user. RegisterObservables keeps it and Contact.Discount in
        /// step in both directions.
        /// </summary>
        private string _discountField;
        public string DiscountField
        {
            get { return _discountField; }
            set { this.RaiseAndSetIfChanged(ref _discountField, value); }
        }

        private bool _navigateBackToQuote;
        public bool NavigateBackToQuote
        {
            get { return _navigateBackToQuote; }
            set { this.RaiseAndSetIfChanged(ref _navigateBackToQuote, value); }
        }

        /// <summary>
        /// Counts nested saves. Setting true adds one, and setting false subtracts one but never
        /// goes below zero. Two true sets followed by one false leave 1, so IsSaving stays true.
        /// </summary>
        private int _isSaving;
        public bool IsSaving
        {
            get { return _isSaving > 0; }
            set { this.RaiseAndSetIfChanged(ref _isSaving, _isSaving + (value ? 1 : _isSaving > 0 ? -1 : 0)); }
        }

        #region observable component lists

        public ReactiveList<UserClassification> UserClassificationsForDisplay { get; private set; }

        public ReactiveList<ContactTypeViewModel> ContactTypesForDisplay { get; private set; }
        
        #endregion

        public override AbstractValidator<EditContact> Validator
        {
            get { return _editContactValidator; }
        }

        /// <summary>
        /// Computed on each read from Contact.IsNew rather than through a helper, so it raises no
        /// change notification when the id changes.
        /// </summary>
        public override string Title => this.Contact.IsNew ? Strings.EditContact_Title_Add : Strings.EditContact_Title_Edit;
        
        #region commands

        public ReactiveCommand<System.Reactive.Unit> LoadCommand { get; private set; }

        public ReactiveCommand<bool> SaveContactCommand { get; private set; }
        public ReactiveCommand<bool> NavigateBackCommand { get; private set; }

        public ReactiveCommand<bool> NavigateBackToQuoteCommand { get; private set; }

        public ReactiveCommand<bool> NavigateBackToSiteCommand { get; private set; }

        #endregion

        #region initialization

        /// <summary>
        /// Remaps the passed contact onto the Contact created in Initialize, so Initialize must
        /// already have run. A null contact leaves the blank one in place.
        /// </summary>
        public EditContact(Contact contact = null)
        {
            if (contact != null)
            {
                this.Contact.Remap(contact);
            }
        }

        /// <summary>
        /// Project and site ids are written onto Contact even when no contact is passed. The stored
        /// _siteId later routes saves into the staged new-site list.
        /// </summary>
        public EditContact(int projectId, int siteId, bool navigateBackToSite, Contact contact = null)
        {
            _projectId = projectId;
            _siteId = siteId;
            _navigateBackToSite = navigateBackToSite;

            if (contact != null)
            {
                this.Contact.Remap(contact);
            }
            this.Contact.ProjectId = projectId;
            this.Contact.SiteId = siteId;
        }

        public EditContact(bool navigateBackToQuote, Contact contact = null)
        {
            if (contact != null)
            {
                // This constructor shares the passed instance instead of remapping it, so edits
                // show on the caller's object at once.
                this.Contact = contact;
            }
            this.NavigateBackToQuote = navigateBackToQuote;
        }

        protected override void Initialize()
        {
            // Starts with a blank contact with no type selected; its ContactId of zero makes it
            // new.
            this.Contact = new Contact() { ContactTypeId = null };
            UserClassificationsForDisplay = new ReactiveList<UserClassification>();
            ContactTypesForDisplay = new ReactiveList<ContactTypeViewModel>();
        }

        #endregion

        protected override void RegisterObservables()
        {
            // Refreshes when the contact's validity or IsLoading changes, but runs
            // EditContactValidator against this view model. It is false while loading.
            _isValid = this.WhenAnyValue(vm => vm.Contact.IsValid, b => b.IsLoading, (contactIsValid, isLoading) => !isLoading ? Validator.Validate(this).IsValid : false)
                .ToProperty(this, vc => vc.IsValid, false);

            this.WhenAnyValue(vm => vm.DiscountField)
                .Subscribe(discountText =>
                {
                    // Blank or unparsable text clears the discount. Parsed text is divided by 100
                    // and rounded to four places, so "12.5" gives 0.125.
                    if (String.IsNullOrWhiteSpace(discountText))
                    {
                        Contact.Discount = null;
                    }
                    else
                    {
                        double discount;
                        if (double.TryParse(discountText, out discount))
                        {
                            Contact.Discount = Math.Round(discount / 100, 4);
                        }
                        else
                        {
                            Contact.Discount = null;
                        }
                    }
                });

            this.WhenAnyValue(vm => vm.Contact.Discount)
                .Subscribe(discount =>
                {
                    // A null discount leaves the field text alone. Otherwise the absolute percent,
                    // rounded to two places, is written back, so 0.125 shows "12.5" and -0.1 shows
                    // "10". Typing "15.0" stores 0.15 and then rewrites the field as "15".
                    // RaiseAndSetIfChanged stops the two subscriptions from looping once the
                    // values match.
                    if (discount != null)
                    {
                        var discountPercent = Math.Abs(Math.Round((double) discount*100, 2));
                        DiscountField = discountPercent.ToString();
                    }
                });


            LoadCommand = ReactiveCommand.CreateAsyncTask(async obj =>
            {
                try
                {
                    this.IsLoading = true;

                    // Both lists load concurrently, and the await on both finishes before .Result
                    // is read below, so those reads do not block.
                    Task<System.Collections.Generic.IEnumerable<UserClassification>> userClassificationsTask = ValroNixRepository.Current.LoadUserClassificationsAsync(this.CancellationToken, reload: false);
                    Task<System.Collections.Generic.IList<ContactTypeViewModel>> contactTypesTask = ValroNixRepository.Current.LoadContactTypes(this.CancellationToken);

                    await Task.WhenAll(contactTypesTask, userClassificationsTask);

                    // Only an existing contact outside the site flow is reloaded. New contacts and
                    // staged negative ids are skipped.
                    if (this.Contact != null && this.Contact.ContactId > 0 && !_siteId.HasValue)
                    {
                        var contact = await ValroNixRepository.Current.LoadContactAsync(this.Contact.ContactId, this.CancellationToken, reload: false);

                        if (contact != null)
                        {
                            if (this.Contact != null)
                            {
                                this.Contact.Remap(contact);
                            }
                            else
                            {
                                this.Contact = contact;
                            }
                        }
                    }

                    // Change notifications are suppressed while each list is cleared and refilled,
                    // so bound views get one update per list rather than one per item.
                    using (this.ContactTypesForDisplay.SuppressChangeNotifications())
                    using (this.UserClassificationsForDisplay.SuppressChangeNotifications())
                    {
                        this.ContactTypesForDisplay.Clear();
                        this.ContactTypesForDisplay.AddRange(contactTypesTask.Result);

                        this.UserClassificationsForDisplay.Clear();
                        this.UserClassificationsForDisplay.AddRange(userClassificationsTask.Result);
                    }
                }
                finally
                {
                    this.IsLoading = false;
                }
            });

            SaveContactCommand = ReactiveCommand.CreateAsyncTask(async obj =>
            {
                try
                {
                    if (IsSaving) return false;

                    IsSaving = true;
                    // Values from the constructor win; without them the contact keeps whatever ids
                    // it already had.
                    Contact.ProjectId = _projectId ?? Contact.ProjectId;
                    Contact.SiteId = _siteId ?? Contact.SiteId;

                    // Add this contact to the SiteEdit's ContactHelper, this will be used to manage the contacts added for a new site

                    if (_siteId.HasValue && Contact.ContactId == 0)
                    {
                        // New ids count down from the smallest staged id: an empty list gives -1,
                        // then -2, -3 and so on. They therefore never clash with saved positive
                        // ids or with each other.
                        if (ContactsHelper.Instance.NewContactsToAdd.Any())
                        {
                            Contact.ContactId = ContactsHelper.Instance.NewContactsToAdd.Min(o => o.ContactId) - 1;
                        }
                        else
                        {
                            Contact.ContactId = -1;
                        }

                        ContactsHelper.Instance.NewContactsToAdd.Add(Contact);
                        NavigateBack();
                        return true;
                    }

                    // Edit the newly added contacts
                    if (Contact.ContactId < 0)
                    {
                        // First throws if no staged contact has this id.
                        ContactsHelper.Instance.NewContactsToAdd.First(o => o.ContactId == Contact.ContactId).Remap(Contact);
                        NavigateBack();
                        return true;
                    }

                    // A null result counts as failure: Contact is left unchanged, no navigation
                    // happens, and the command returns false.
                    var savedContact = await ValroNixRepository.Current.SaveContactAsync(Contact, CancellationToken);

                    if (savedContact != null)
                    {
                        this.Contact.Remap(savedContact);
                        NavigateBack();
                    }

                    return savedContact != null;
                }
                finally
                {
                    IsSaving = false;
                }
            });

            // The three navigation commands only complete with true; their subscribers perform the
            // actual navigation.
            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ 
                => await Task.FromResult(true));

            NavigateBackToQuoteCommand = ReactiveCommand.CreateAsyncTask(async _
                => await Task.FromResult(true));

            NavigateBackToSiteCommand = ReactiveCommand.CreateAsyncTask(async _ 
                => await Task.FromResult(true));
        }

        /// <summary>
        /// Returning to the site takes priority over returning to the quote, and the plain back
        /// command runs only when neither flag is set.
        /// </summary>
        void NavigateBack()
        {
            if (_navigateBackToSite)
            {
                NavigateBackToSiteCommand.Execute(null);
                return;
            }
            else if (NavigateBackToQuote)
            {
                NavigateBackToQuoteCommand.Execute(null);
                return;
            }

            NavigateBackCommand.Execute(null);
        }
    }
}
