/*
 * Holds one project's editable fields as a reactive view model, raising a change notification from
 * each setter so bound views refresh. RegisterObservables wires three commands that hand back this
 * instance. It also derives IsValid by running ProjectValidator whenever key fields change, and
 * derives SitesFormatted from SitesCount. The copy constructor clones the persisted fields into a
 * separate instance, so editing the copy leaves the source's values untouched.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using AutoMapper;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.Converters;
using ValroNix.MobileCore.Validators.Projects;
using ValroNix.Models;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Projects
{
    public class Project : ViewModelBase<Project>
    {
        /// <summary>
        /// Each instance has its own validator, exposed through Validator and run by the IsValid
        /// pipeline in RegisterObservables.
        /// </summary>
        private readonly ProjectValidator _validator = new ProjectValidator();

        private int _projectId;
        private int _accountId;
        private string _name;
        private string _address;
        private double? _latitude;
        private double? _longitude;
        private double _radius;
        private bool _isSelected;
        private int _sitesCount;
        private bool _hasUsers;
        private ProjectSiteRoleType _currentUserRole;

        /// <summary>
        /// Backing helper for SitesFormatted; it is assigned only in RegisterObservables, so
        /// SitesFormatted must not be read before that method has run.
        /// </summary>
        private ObservableAsPropertyHelper<string> _sitesFormatted;

        public int ProjectId
        {
            get { return _projectId; }
            set { this.RaiseAndSetIfChanged(ref _projectId, value); }
        }

        public int AccountId
        {
            get { return _accountId; }
            set { this.RaiseAndSetIfChanged(ref _accountId, value); }
        }

        public string Name
        {
            get { return _name; }
            set { this.RaiseAndSetIfChanged(ref _name, value); }
        }

        public string Address
        {
            get { return _address; }
            set { this.RaiseAndSetIfChanged(ref _address, value); }
        }

        public double? Latitude
        {
            get { return _latitude; }
            set { this.RaiseAndSetIfChanged(ref _latitude, value); }
        }

        public double? Longitude
        {
            get { return _longitude; }
            set { this.RaiseAndSetIfChanged(ref _longitude, value); }
        }

        public double Radius
        {
            get { return _radius; }
            set { this.RaiseAndSetIfChanged(ref _radius, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { this.RaiseAndSetIfChanged(ref _isSelected, value); }
        }

        public int SitesCount
        {
            get { return _sitesCount; }
            set { this.RaiseAndSetIfChanged(ref _sitesCount, value); }
        }

        public bool HasUsers
        {
            get { return _hasUsers; }
            set { this.RaiseAndSetIfChanged(ref _hasUsers, value); }
        }

        public ProjectSiteRoleType CurrentUserRole
        {
            get { return _currentUserRole; }
            set { this.RaiseAndSetIfChanged(ref _currentUserRole, value); }
        }

        public string SitesFormatted => _sitesFormatted.Value;

		public ReactiveCommand<Project> AcceptCommand { get; private set; }

        public ReactiveCommand<Project> DeleteCommand { get; private set; }

        public ReactiveCommand<Project> EditCommand { get; private set; }

        public override string Title => Name;

        public override AbstractValidator<Project> Validator => _validator;

        public Project()
        {
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Defaults applied on initialization: a fixed multi-line address and a zero radius.
            Address = "100 Sample Street / Ste 400\nSpringfield, ST 00000";
            Radius = 0D;
        }

        /// <summary>
        /// Copies identity, name, address, coordinates and radius, while IsSelected, SitesCount,
        /// HasUsers and CurrentUserRole keep their defaults. A null other throws
        /// NullReferenceException on the first read.
        /// </summary>
        public Project(Project other)
        {
            ProjectId = other.ProjectId;
            AccountId = other.AccountId;
            Name = other.Name;
            Address = other.Address;
            Latitude = other.Latitude;
            Longitude = other.Longitude;
            Radius = other.Radius;
        }

        protected override void RegisterObservables()
        {
            // Each command completes with this instance as its result, so subscribers of
            // AcceptCommand, DeleteCommand or EditCommand receive the project they act on.
            AcceptCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(this));

            DeleteCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(this));

            EditCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(this));

            // Recomputes IsValid whenever one of these seven values changes. The lambda's
            // arguments are ignored because the validator reads the whole object. While IsLoading
            // is true the result is forced to false without validating. Changes to SitesCount,
            // HasUsers, IsSelected or CurrentUserRole do not trigger revalidation.
            this.WhenAnyValue(
                vm => vm.ProjectId,
                vm => vm.Name,
                vm => vm.Radius,
                vm => vm.Address,
                vm => vm.Latitude,
                vm => vm.Longitude,
                vm => vm.IsLoading,
                (projectId, name, radius, epicenter, latitude, longitude, isLoading) =>
				{
					return !isLoading ? Validator.Validate(this).IsValid : false;
				}
            ).ToProperty(this, vm => vm.IsValid, out _isValid);

            // Turns the count into display text: a count of 3 gives "3 Sites", 1 gives "1 Sites"
            // and 0 gives "0 Sites".
            this.WhenAnyValue(x => x.SitesCount)
                .Select(count => $"{ count } Sites")
                .ToProperty(this, vm => vm.SitesFormatted, out _sitesFormatted);
        }
    }
}
