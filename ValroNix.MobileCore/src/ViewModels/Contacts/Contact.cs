/*
 * Holds one contact's editable fields as a reactive view model, where each setter raises change
 * notifications so derived values update on their own. RegisterObservables wires the derived
 * values: IsNew comes from ContactId, NameFormatted from the name and email, Title from
 * NameFormatted, and CellPhoneFormatted from CellPhone. IsValid comes from the validator whenever
 * the name, email or loading flag changes. The same method also creates a view command that yields
 * this instance, and a delete command that asks the repository to remove the contact by its
 * ContactId. Derived properties read helper fields that are assigned only in RegisterObservables,
 * so they are usable only after it has run.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using EightBot.BigBang.ViewModel;
using EightBot.BigBang.Extensions;
using FluentValidation;
using Humanizer;
using ValroNix.MobileCore.Validators.Contacts;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Contacts
{
    public class Contact : ViewModelBase<Contact>
    {
        /// <summary>
        /// Each contact owns its own validator instance, which Validator returns and the IsValid
        /// pipeline runs against this contact.
        /// </summary>
        private readonly ContactValidator _createNewContactValidator = new ContactValidator();

        public override AbstractValidator<Contact> Validator
        {
            get { return _createNewContactValidator; }
        }

        #region String Fields

        private int _contactId;
        [DataMemberAttribute]
        public int ContactId
        {
            get { return _contactId; }
            // Any value of zero or below makes IsNew true. EditContact also gives contacts staged
            // for a new site negative ids such as -1 and -2, so those count as new too.
            set { this.RaiseAndSetIfChanged(ref _contactId, value); }
        }

        /// <summary>
        /// Read from the _isNew helper, which starts as true and then follows ContactId once
        /// RegisterObservables has wired it.
        /// </summary>
        [DataMemberAttribute]
        public bool IsNew => _isNew.Value;

        private string _region;
        [DataMemberAttribute]
        public string Region
        {
            get { return _region; }
            set { this.RaiseAndSetIfChanged(ref _region, value); }
        }

        private string _firstName;
        [DataMemberAttribute]
        public string FirstName
        {
            get { return _firstName; }
            set { this.RaiseAndSetIfChanged(ref _firstName, value); }
        }

        private string _lastName;
        [DataMemberAttribute]
        public string LastName
        {
            get { return _lastName; }
            set { this.RaiseAndSetIfChanged(ref _lastName, value); }
        }

        [DataMemberAttribute]
        public string NameFormatted => _nameFormatted.Value;

        private string _companyName;
        [DataMemberAttribute]
        public string CompanyName
        {
            get { return _companyName; }
            set { this.RaiseAndSetIfChanged(ref _companyName, value); }
        }

        private string _emailAddress;
        [DataMemberAttribute]
        public string EmailAddress
        {
            get { return _emailAddress; }
            set { this.RaiseAndSetIfChanged(ref _emailAddress, value?.Trim()); }
        }

        private string _streetAddress1;
        [DataMemberAttribute]
        public string StreetAddress1
        {
            get { return _streetAddress1; }
            set { this.RaiseAndSetIfChanged(ref _streetAddress1, value); }
        }

        private string _streetAddress2;
        [DataMemberAttribute]
        public string StreetAddress2
        {
            get { return _streetAddress2; }
            set { this.RaiseAndSetIfChanged(ref _streetAddress2, value); }
        }

        private string _city;
        [DataMemberAttribute]
        public string City
        {
            get { return _city; }
            set { this.RaiseAndSetIfChanged(ref _city, value); }
        }

        private string _state;
        [DataMemberAttribute]
        public string State
        {
            get { return _state; }
            set { this.RaiseAndSetIfChanged(ref _state, value); }
        }

        private string _zip;
        [DataMemberAttribute]
        public string Zip
        {
            get { return _zip; }
            set { this.RaiseAndSetIfChanged(ref _zip, value); }
        }

        private string _cellPhone;
        [DataMemberAttribute]
        public string CellPhone
        {
            get { return _cellPhone; }
            set { this.RaiseAndSetIfChanged(ref _cellPhone, value); }
        }

        private bool _isOneTime;
        [DataMemberAttribute]
        public bool IsOneTime
        {
            get { return _isOneTime; }
            set { this.RaiseAndSetIfChanged(ref _isOneTime, value); }
        }

        [DataMemberAttribute]
        public string CellPhoneFormatted => _cellPhoneFormatted.Value;

        private string _otherPhone;
        [DataMemberAttribute]
        public string OtherPhone
        {
            get { return _otherPhone; }
            set { this.RaiseAndSetIfChanged(ref _otherPhone, value); }
        }

        private int? _userClassificationId;
        [DataMemberAttribute]
        public int? UserClassificationId
        {
            get { return _userClassificationId; }
            set { this.RaiseAndSetIfChanged(ref _userClassificationId, value); }
        }

        private string _userClassificationField;
        [DataMemberAttribute]
        public string UserClassificationField
        {
            get { return _userClassificationField; }
            set { this.RaiseAndSetIfChanged(ref _userClassificationField, value); }
        }

        private string _billingAddress1;
        [DataMemberAttribute]
        public string BillingAddress1
        {
            get { return _billingAddress1; }
            set { this.RaiseAndSetIfChanged(ref _billingAddress1, value); }
        }

        private string _billingAddress2;
        [DataMemberAttribute]
        public string BillingAddress2
        {
            get { return _billingAddress2; }
            set { this.RaiseAndSetIfChanged(ref _billingAddress2, value); }
        }

        private string _billingAddressCity;
        [DataMemberAttribute]
        public string BillingAddressCity
        {
            get { return _billingAddressCity; }
            set { this.RaiseAndSetIfChanged(ref _billingAddressCity, value); }
        }

        private string _billingAddressState;
        [DataMemberAttribute]
        public string BillingAddressState
        {
            get { return _billingAddressState; }
            set { this.RaiseAndSetIfChanged(ref _billingAddressState, value); }
        }

        private string _billingAddressZip;
        [DataMemberAttribute]
        public string BillingAddressZip
        {
            get { return _billingAddressZip; }
            set { this.RaiseAndSetIfChanged(ref _billingAddressZip, value); }
        }

        private double? _discount;

        /// <summary>
        /// Stored as a fraction, not a percent: EditContact writes 0.15 here when the user types 15
        /// in its discount field.
        /// </summary>
        [DataMemberAttribute]
        public double? Discount
        {
            get { return _discount; }
            set { this.RaiseAndSetIfChanged(ref _discount, value); }
        }

        private string _contactTypeName;
        /// <summary>
        /// Unlike its neighbours this property carries no DataMember attribute.
        /// </summary>
        public string ContactTypeName
        {
            get { return _contactTypeName; }
            set { this.RaiseAndSetIfChanged(ref _contactTypeName, value); }
        }

        private int? _contactTypeId;

        [DataMemberAttribute]
        public int? ContactTypeId
        {
            get { return _contactTypeId; }
            set { this.RaiseAndSetIfChanged(ref _contactTypeId, value); }
        }

        /// <summary>
        /// ProjectId and SiteId are plain auto-properties, so changing them raises no notification.
        /// EditContact sets them before saving.
        /// </summary>
        public int? ProjectId { get; set; }
        public int? SiteId { get; set; }

        private double? _salesCommissionPercent;

        #endregion

        #region observable properties
        
        /// <summary>
        /// _isNew and _title are protected, so subclasses can reach these helpers. All four helpers
        /// are assigned only in RegisterObservables.
        /// </summary>
        protected ObservableAsPropertyHelper<bool> _isNew;

        private ObservableAsPropertyHelper<string> _nameFormatted;
        private ObservableAsPropertyHelper<string> _cellPhoneFormatted;

        protected ObservableAsPropertyHelper<string> _title;

        #endregion

        #region commands

        public ReactiveCommand<Contact> ViewContactCommand { get; private set; }
        public ReactiveCommand<int> DeleteContactCommand { get; private set; }

        #endregion

        /// <summary>
        /// Follows NameFormatted through the _title helper.
        /// </summary>
        public override string Title => _title.Value;

        protected override void RegisterObservables()
        {
            // Completes at once with this same instance, so subscribers receive the contact the
            // user picked. Disposing ViewModelBindings also disposes the command.
            ViewContactCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                var contact = await Task.FromResult(this);
                return contact;
            }).DisposeWith(ViewModelBindings.Value);


            // Sets IsLoading for the duration of the repository call, and the finally block clears
            // it even when the call throws, so IsValid, which is false while loading, can recover.
            // The result from DeleteContactAsync is returned unchanged.
            DeleteContactCommand = ReactiveCommand.CreateAsyncTask(async obj =>
            {
                try
                {
                    this.IsLoading = true;
                    var cancellationTokenSource = new System.Threading.CancellationTokenSource();
                    var result = await ValroNixRepository.Current.DeleteContactAsync(ContactId, cancellationTokenSource.Token);
                    return result;
                }
                finally
                {
                    this.IsLoading = false;
                }
            }).DisposeWith(ViewModelBindings.Value);
            
            // Starts as true and becomes id <= 0 on each ContactId change: 0 or -2 gives true, 57
            // gives false.
            _isNew = this.WhenAnyValue(fn => fn.ContactId, (id) => id <= 0)
                .ToProperty(this, vm => vm.IsNew, true)
                .DisposeWith(ViewModelBindings.Value);

            // If first and last name are both null or empty, the email is shown instead. Otherwise
            // the text is "Last, First" with stray spaces and commas trimmed, then title-cased.
            // LastName "smith" and FirstName "jo" give "Smith, Jo". With only FirstName "ann" the
            // text is ", ann", which trims to "Ann".
            _nameFormatted = this.WhenAnyValue(fn => fn.FirstName, ln => ln.LastName, em => em.EmailAddress,
                    (fn, ln, em) => string.IsNullOrEmpty(fn + ln) ? em : string.Format("{0}, {1}", ln, fn).Trim(' ', ',').Transform(To.TitleCase))
                .ToProperty(this, vm => vm.NameFormatted, string.Empty)
                .DisposeWith(ViewModelBindings.Value);

            // Title simply mirrors NameFormatted, starting as an empty string.
            _title = this
                .WhenAnyValue(vm => vm.NameFormatted)
                .ToProperty(this, vm => vm.Title, string.Empty)
                .DisposeWith(ViewModelBindings.Value);

            // The last ten characters are treated as a ten-digit number: "5551234567" becomes
            // "(555) 123-4567". Any longer prefix is kept in front, so "15551234567" becomes "1
            // (555) 123-4567". Values shorter than ten characters pass through unchanged, and null
            // or empty gives an empty string. No digit check is made, so any characters are sliced
            // the same way.
            _cellPhoneFormatted = this
                .WhenAny(a => a.CellPhone, cell => !string.IsNullOrEmpty(cell.Value) ? cell.Value.Length > 10 ? $"{cell.Value.Substring(0, cell.Value.Length - 10)} ({cell.Value.Substring(cell.Value.Length - 10, 3)}) {cell.Value.Substring(cell.Value.Length - 7, 3)}-{cell.Value.Substring(cell.Value.Length - 4)}" : cell.Value.Length == 10 ? $"({cell.Value.Substring(cell.Value.Length - 10, 3)}) {cell.Value.Substring(cell.Value.Length - 7, 3)}-{cell.Value.Substring(cell.Value.Length - 4)}" : cell.Value : string.Empty)
                .ToProperty(this, x => x.CellPhoneFormatted, string.Empty)
                .DisposeWith(ViewModelBindings.Value);

            // Reruns the validator on the whole contact whenever the first name, last name, email
            // or IsLoading changes, and forces false while loading. A change to any other field
            // alone does not refresh IsValid until one of these four changes.
            _isValid = this
                .WhenAnyValue(x => x.FirstName, ln => ln.LastName, e => e.EmailAddress, l => l.IsLoading,
                    (fn, ln, e, isLoading) => !isLoading ? Validator.Validate(this).IsValid : false)
                .ToProperty(this, v => v.IsValid, false)
                .DisposeWith(ViewModelBindings.Value);
        }
    }
}
