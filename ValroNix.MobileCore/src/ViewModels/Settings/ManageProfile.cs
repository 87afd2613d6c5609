/*
 * Edits the signed-in user's profile. LoadProfileInformationCommand fetches the profile and a
 * subscription access flag for the raise-hand feature. SaveCommand writes the profile back and
 * navigates away on success. ToggleRaiseHandCommand flips the profile's Available flag. IsValid
 * combines the profile's own validity with ManageProfileValidator and is false whenever IsLoading
 * is set.
 */
using System;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive.Linq;
using FluentValidation;
using ReactiveUI;
using ValroNix.MobileCore.Extensions;
using ValroNix.MobileCore.Constants;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.Validators.Settings;
using EightBot.BigBang.ViewModel;

namespace ValroNix.MobileCore.ViewModels.Settings
{
    public class ManageProfile : ViewModelBase<ManageProfile>
    {
        private readonly ManageProfileValidator _manageProfileValidator = new ManageProfileValidator();

        private Profile _profile;
        private bool _isSaving;
        private bool _raiseHandDisabled;

        public override AbstractValidator<ManageProfile> Validator { get { return _manageProfileValidator; } }

        public Profile Profile
        {
            get { return _profile; }
            set { this.RaiseAndSetIfChanged(ref _profile, value); }
        }

        public bool IsSaving
        {
            get { return _isSaving; }
            set { this.RaiseAndSetIfChanged(ref _isSaving, value); }
        }

        public bool RaiseHandDisabled
        {
            get { return _raiseHandDisabled; }
            set { this.RaiseAndSetIfChanged(ref _raiseHandDisabled, value); }
        }

        public override string Title { get { return Strings.Settings_ManageProfile_Title; } }

        public ReactiveCommand<Unit> LoadProfileInformationCommand { get; private set; }

        public ReactiveCommand<Unit> SaveCommand { get; private set; }

        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

        public ReactiveCommand<Unit> ToggleRaiseHandCommand { get; private set; }

        protected override void Initialize()
        {
            // A Profile instance exists before any load, so bindings and the IsValid observable
            // have a non-null object from the start.
            Profile = new Profile();
        }

        protected override void RegisterObservables()
        {
            // Re-evaluates when Profile.IsValid or IsLoading changes, then runs the full validator
            // on this.
            this.WhenAnyValue(p => p.Profile.IsValid, l => l.IsLoading, (profileIsValid, isLoading) => !isLoading && _manageProfileValidator.Validate(this).IsValid).ToProperty(this, v => v.IsValid, out _isValid);

            LoadProfileInformationCommand = ReactiveCommand.CreateAsyncTask(async obj =>
            {
                try
                {
                    IsLoading = true;

                    var profile = await ValroNixRepository.Current.LoadProfileAsync();

                    var raiseHandSubscriptionAccess = await ValroNixRepository.Current.GetSubscriptionAccess(SubscriptionAccess.Settings_MyProfile_RaiseHand);
                    // Lacking subscription access to raise hand turns into RaiseHandDisabled being
                    // true.
                    RaiseHandDisabled = !raiseHandSubscriptionAccess;

                    // Loaded values are remapped into the existing Profile, not assigned to the
                    // property. A null load keeps whatever the form already holds.
                    if (profile != null)
                        Profile.Remap(profile);
                }
                finally
                {
                    IsLoading = false;
                }
            });

            SaveCommand = ReactiveCommand.CreateAsyncTask(async obj =>
            {
                try
                {
                    IsSaving = true;
                    // IsLoading is raised alongside IsSaving, which drives IsValid to false for
                    // the duration of the save.
                    IsLoading = true;

                    var cancellationTokenSource = new CancellationTokenSource();

                    var result = await ValroNixRepository.Current.SaveProfileAsync(Profile, cancellationTokenSource.Token);

                    // A false save result leaves the user on the screen with no error raised here.
                    if (result)
                        NavigateBackCommand.Execute(null);
                }
                finally
                {
                    IsLoading = false;
                    IsSaving = false;
                }
            });

            NavigateBackCommand = ReactiveCommand.CreateAsyncTask<Unit>(async _ => await Task.FromResult(Unit.Default));

            ToggleRaiseHandCommand = ReactiveCommand.CreateAsyncTask<Unit>(async _ => {
                // With a null Profile the toggle does nothing but still completes.
                if (this.Profile != null)
                    this.Profile.Available = !this.Profile.Available;
                return await Task.FromResult(Unit.Default);
            });
        }
    }
}
