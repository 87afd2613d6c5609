/*
 * Wraps one contact for display in a site's contact list, with editable name, type, phone and
 * email fields plus derived display strings. RegisterObservables wires reactive pipelines that
 * recompute NameFormatted, PrimaryPhoneFormatted and ContactTypeFormatted whenever their source
 * properties change, which is why the setters raise change notifications. It also creates view and
 * remove commands that only hand back this item, so subscribers act on the chosen contact. Every
 * command and pipeline is attached to ViewModelBindings for disposal.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using Humanizer;
using ValroNix.MobileCore.ViewModels.Contacts;
using ValroNix.Models.Enums;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Sites
{
    public class SiteContactViewModel : ViewModelBase<SiteContactViewModel>
    {
        public override string Title => string.Empty;
        public override AbstractValidator<SiteContactViewModel> Validator => null;

        public ReactiveCommand<SiteContactViewModel> ViewContactCommand { get; private set; }
        public ReactiveCommand<SiteContactViewModel> RemoveContactCommand { get; private set; }

        //Contact
        public int ContactId { get; set; }

        public Contact Contact { get; set; }

        private string _firstName;
        
        private string _lastName;
        
        private int? _contactTypeId;
        
        private string _cellPhone;
        
        private string _emailAddress;
        
        private ObservableAsPropertyHelper<string> _primaryPhoneFormatted;
        
        private ObservableAsPropertyHelper<string> _nameFormatted;
        
        private ObservableAsPropertyHelper<string> _contactTypeFormatted;
        
        public string FirstName
        {
            get { return _firstName; }
            set { this.RaiseAndSetIfChanged(ref _firstName, value); }
        }

        public string LastName
        {
            get { return _lastName; }
            set { this.RaiseAndSetIfChanged(ref _lastName, value); }
        }

        public int? ContactTypeId
        {
            get { return _contactTypeId; }
            set
            {
                this.RaiseAndSetIfChanged(ref _contactTypeId, value);
            }
        }

        public string PrimaryPhone
        {
            get { return _cellPhone; }
            set
            {
                this.RaiseAndSetIfChanged(ref _cellPhone, value);
            }
        }

        public string PrimaryPhoneFormatted
        {
            get { return _primaryPhoneFormatted.Value; }
        }

        public string EmailAddress
        {
            get { return _emailAddress; }
            set
            {
                // Trimming happens before the comparison, so a value that differs only in outer
                // whitespace raises no change.
                this.RaiseAndSetIfChanged(ref _emailAddress, value?.Trim());
            }
        }
        
        public string NameFormatted => _nameFormatted.Value;

        /// <summary>
        /// Gives an empty string while the helper is still null, that is, before
        /// RegisterObservables has run.
        /// </summary>
        public string ContactTypeFormatted => _contactTypeFormatted?.Value ?? "";


        protected override void RegisterObservables()
        {
            // Both commands only emit this view model, so a subscriber can tell which item invoked
            // them.
            ViewContactCommand = ReactiveCommand
                .CreateAsyncTask(async _ => { var result = this; return await Task.FromResult(result);}
                )
                .DisposeWith(ViewModelBindings.Value);
            
            RemoveContactCommand = ReactiveCommand
                .CreateAsyncTask(async _ =>
                    {
                        var result = this;
                        return await Task.FromResult(result);
                    }
                )
                .DisposeWith(ViewModelBindings.Value);
            
            // Shows the email when both names are null or empty. Otherwise it builds "last,
            // first", strips the outer spaces and commas left by a missing part, and title-cases
            // the result. Example: "doe" and "jane" give "Doe, Jane"; a first name of "jane" alone
            // gives ", jane", which is trimmed to "Jane".
            this.WhenAnyValue(
                    fn => fn.FirstName,
                    ln => ln.LastName,
                    em => em.EmailAddress,
                    (fn, ln, em) => string.IsNullOrEmpty(fn + ln)
                        ? em
                        : $"{ln}, {fn}".Trim(new[] {' ', ','}).Transform(To.TitleCase)
                ).ToProperty(this, vm => vm.NameFormatted, out _nameFormatted, string.Empty)
                .DisposeWith(ViewModelBindings.Value);

            // Counts from the right: the last ten characters become "(AAA) BBB-CCCC" and anything
            // before them stays as a prefix. Example: "15551234567" gives "1 (555) 123-4567", and
            // "5551234567" gives "(555) 123-4567". Shorter strings pass through unchanged, and
            // null or empty becomes empty. Nothing is stripped first, so punctuation counts toward
            // the length.
            this.WhenAny(
                    a => a.PrimaryPhone,
                    phone => !string.IsNullOrEmpty(phone.Value)
                        ? phone.Value.Length > 10 
                            ? $"{phone.Value.Substring(0, phone.Value.Length - 10)} ({phone.Value.Substring(phone.Value.Length - 10, 3)}) {phone.Value.Substring(phone.Value.Length - 7, 3)}-{phone.Value.Substring(phone.Value.Length - 4)}" 
                            : phone.Value.Length == 10 
                                ? $"({phone.Value.Substring(phone.Value.Length - 10, 3)}) {phone.Value.Substring(phone.Value.Length - 7, 3)}-{phone.Value.Substring(phone.Value.Length - 4)}"
                                : phone.Value 
                        : string.Empty)
                .ToProperty(this, vm => vm.PrimaryPhoneFormatted, out _primaryPhoneFormatted, string.Empty)
                .DisposeWith(ViewModelBindings.Value);

            // Shows the ContactTypes member name, humanized to title case, only when the id is set
            // and matches a defined member. A null or undefined id shows "Unknown".
            this.WhenAny(
                    a => a.ContactTypeId,
                    contactTypeId => contactTypeId.Value.HasValue && Enum.IsDefined(typeof(ContactTypes), contactTypeId.Value) ? ((ContactTypes)contactTypeId.Value.Value).ToString().Humanize(LetterCasing.Title) : "Unknown")
                .ToProperty(this, vm => vm.ContactTypeFormatted, out _contactTypeFormatted, string.Empty)
                .DisposeWith(ViewModelBindings.Value);
        }
    }
}
