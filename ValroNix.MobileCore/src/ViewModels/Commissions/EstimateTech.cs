/*
 * Describes a technician who can be assigned to an estimate: contact details, an assignment flag,
 * a role, and an optional rate with its percent-or-flat mode. Name is derived from the first and
 * last names by a pipeline registered in RegisterObservables. RoleFormatted is computed from the
 * role on each read.
 */
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;
using System;
using ValroNix.Models;
using ValroNix.MobileCore.Extensions;
using System.Reactive;
using System.Reactive.Linq;

namespace ValroNix.MobileCore.ViewModels.Commissions
{
    public class EstimateTech : ViewModelBase<EstimateTech>
    {
        #region Fields

        private int _accountId;
        private string _firstName;
        private string _lastName;
        private string _emailAddress;
        private string _cellPhone;
        private string _otherPhone;
        private bool _isAssigned;
        /// <summary>
        /// Nullable, so a technician can have no rate at all, which is distinct from a rate of 0.
        /// </summary>
        private double? _techRate;
        private bool _isTechRatePercent;
        private ProjectSiteRoleType? _role;
        private ObservableAsPropertyHelper<string> _name;

        #endregion

        #region Properties

        public int AccountId
        {
            get { return _accountId; }
            set { this.RaiseAndSetIfChanged(ref _accountId, value, nameof(AccountId)); }
        }

        public string FirstName
        {
            get { return _firstName; }
            set { this.RaiseAndSetIfChanged(ref _firstName, value, nameof(FirstName)); }
        }

        public string LastName
        {
            get { return _lastName; }
            set { this.RaiseAndSetIfChanged(ref _lastName, value, nameof(LastName)); }
        }

        public string EmailAddress
        {
            get { return _emailAddress; }
            set { this.RaiseAndSetIfChanged(ref _emailAddress, value, nameof(EmailAddress)); }
        }

        public string CellPhone
        {
            get { return _cellPhone; }
            set { this.RaiseAndSetIfChanged(ref _cellPhone, value, nameof(CellPhone)); }
        }

        public string OtherPhone
        {
            get { return _otherPhone; }
            set { this.RaiseAndSetIfChanged(ref _otherPhone, value, nameof(OtherPhone)); }
        }

        public bool IsAssigned
        {
            get { return _isAssigned; }
            set { this.RaiseAndSetIfChanged(ref _isAssigned, value, nameof(IsAssigned)); }
        }

        public double? TechRate
        {
            get { return _techRate; }
            set { this.RaiseAndSetIfChanged(ref _techRate, value, nameof(TechRate)); }
        }

        public bool IsTechRatePercent
        {
            get { return _isTechRatePercent; }
            set { this.RaiseAndSetIfChanged(ref _isTechRatePercent, value, nameof(IsTechRatePercent)); }
        }

        public ProjectSiteRoleType? Role
        {
            get { return _role; }
            set { this.RaiseAndSetIfChanged(ref _role, value, nameof(Role)); }
        }

        /// <summary>
        /// Computed from the field on every read and never raised as changed. A view bound to it
        /// sees a new Role only when it reads the property again.
        /// </summary>
        public string RoleFormatted
        {
            get { return _role.ToReadableString(); }
        }

        public string Name
        {
            get { return _name.Value; }
        }

        #endregion

        #region ViewModelBase

        public override string Title
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Returning null means this view model supplies no FluentValidation validator.
        /// </summary>
        public override AbstractValidator<EstimateTech> Validator
        {
            get { return null; }
        }

        /// <summary>
        /// Null parts become empty and the result is trimmed. A first name alone yields that name
        /// with no trailing space, and two nulls give an empty string.
        /// </summary>
        protected override void RegisterObservables()
        {
            _name = this.WhenAnyValue(vm => vm.FirstName, vm => vm.LastName, (fname, lname) =>
              {
                  return $"{fname ?? string.Empty} {lname ?? string.Empty}".Trim();
              }).ToProperty(this, vm => vm.Name);
        }

        #endregion
    }
}
