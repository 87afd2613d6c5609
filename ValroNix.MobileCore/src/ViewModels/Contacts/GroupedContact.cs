/*
 * Holds a titled group of Contact view models, such as one section of a grouped list. The
 * constructor fills the list created in Initialize, and Title mirrors GroupTitle through an
 * observable helper.
 */
using System.Collections.Generic;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Contacts
{
    public class GroupedContact : ViewModelBase<GroupedContact>
    {
        private ReactiveList<Contact> _contact;

        private string _groupTitle;
        protected ObservableAsPropertyHelper<string> _title;

        /// <summary>
        /// Adds to the existing list rather than replacing it, so Initialize must have created it
        /// first.
        /// </summary>
        public GroupedContact(string groupTitle, IEnumerable<Contact> contacts)
        {
            GroupTitle = groupTitle;
            Contacts.AddRange(contacts);
        }

        public ReactiveList<Contact> Contacts
        {
            get { return _contact; }
            set { this.RaiseAndSetIfChanged(ref _contact, value); }
        }

        public string GroupTitle
        {
            get { return _groupTitle; }
            set { this.RaiseAndSetIfChanged(ref _groupTitle, value); }
        }

        public override string Title => _title.Value;

        protected override void Initialize()
        {
            Contacts = new ReactiveList<Contact>();
        }

        protected override void RegisterObservables()
        {
            // Title starts as null, then follows each GroupTitle change.
            this
                .WhenAnyValue(vm => vm.GroupTitle)
                .ToProperty(this, vm => vm.Title, out _title, null);
        }

        /// <summary>
        /// A group has no validator.
        /// </summary>
        public override AbstractValidator<GroupedContact> Validator => null;
    }
}
