/*
 * An Android settings screen for editing a profile through a ManageProfile view model, covering
 * name, company, address, current address and contact fields. OnCreateView inflates the layout and
 * calls SetupUserInterface, which looks up each view and gives it its hint or heading text.
 * BindControls then two-way binds each text field to a matching property on ViewModel.Profile and
 * subscribes to view model flags that drive the loading spinner, the raise-hand menu icon and the
 * current-address section. OnResume reloads the profile each time the screen returns, and the
 * options menu toggles raise-hand, saves and closes, or closes directly.
 */
using System;
using System.Reactive.Linq;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ReactiveUI;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using EightBot.Droid.FloatLabeledEditText;
using ValroNix.MobileCore.ViewModels.Settings;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.Extensions;
using Splat;

namespace ValroNix.Droid.Fragments.Settings
{
    /// <summary>
    /// Most bindings and subscriptions made here are added to ControlBindings, so they can be
    /// released together with it.
    /// </summary>
    public class MyProfile : SupportFragmentBase<ManageProfile>
    {
        /// <summary>
        /// Editable fields, assigned in SetupUserInterface and null until it runs; each is two-way
        /// bound to the Profile property of the same name.
        /// </summary>
        FloatLabeledEditText firstName;
        FloatLabeledEditText lastName;
        FloatLabeledEditText companyName;
        FloatLabeledEditText fedId;
        FloatLabeledEditText streetAddress1;
        FloatLabeledEditText streetAddress2;
        FloatLabeledEditText city;
        FloatLabeledEditText state;
        FloatLabeledEditText zip;
        FloatLabeledEditText cellPhone;
        FloatLabeledEditText otherPhone;
        /// <summary>
        /// Current-address fields, shown or removed from the layout as a group with
        /// currentAddressHeader according to RaiseHandDisabled.
        /// </summary>
        FloatLabeledEditText currentStreetAddress1;
        FloatLabeledEditText currentStreetAddress2;
        FloatLabeledEditText currentCity;
        FloatLabeledEditText currentState;
        FloatLabeledEditText currentZip;

        /// <summary>
        /// Section headings whose text is set once in SetupUserInterface and not bound afterwards.
        /// </summary>
        TextView nameHeader;
        TextView addressHeader;
        TextView currentAddressHeader;
        TextView contactHeader;
        /// <summary>
        /// Null until OnCreateOptionsMenu finds the menu item, which may run after BindControls, so
        /// every use below checks it first.
        /// </summary>
        IMenuItem handIcon { get; set; } // a property: ReactiveUI reads a null field as an error
        /// <summary>
        /// Spinner made visible while ViewModel.IsLoading is true and removed from the layout
        /// otherwise.
        /// </summary>
        ProgressBar loading;

        public MyProfile()
        {
            // Created in the constructor so the lifecycle callbacks and bindings below can read
            // ViewModel without a null check.
            ViewModel = new ManageProfile();
        }

        public override void OnResume()
        {
            base.OnResume();
            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            // Asks the host to call OnCreateOptionsMenu and OnOptionsItemSelected for this
            // fragment.
            HasOptionsMenu = true;

            // Runs on every resume, so the fields are refilled from loaded data whenever the user
            // comes back to this screen.
            ViewModel.LoadProfileInformationCommand.Execute(null);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Inflates through the activity's inflater rather than the one passed in, then lets
            // the base add its own items.
            Activity.MenuInflater.Inflate(ValroNix.Droid.Resource.Menu.menu_manage_profile, menu);
            base.OnCreateOptionsMenu(menu, inflater);
            handIcon = menu.FindItem(Resource.Id.raiseHandIcon);
            // Sets the icon's visibility from the current flag, since the RaiseHandDisabled
            // subscription may already have emitted before this item existed.
            handIcon?.SetVisible(!ViewModel.RaiseHandDisabled);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.raiseHandIcon:
                    // Only runs the command; the icon's tint follows later through the
                    // Profile.Available subscription.
                    ViewModel.ToggleRaiseHandCommand.Execute(null);
                    break;
                case Resource.Id.saveLocation:
                    // The Where drops any result that arrives while IsSaving is still true, so the
                    // screen closes only after saving has finished; the error handler does
                    // nothing, so a failed save leaves the screen open.
                    ViewModel.SaveCommand.ExecuteAsync().Where(x => !ViewModel.IsSaving).Subscribe(result =>
                    {
                        FragmentManager.PopBackStack();
                    }, ex => { }).DisposeWith(ControlBindings);
                    break;
                // Back Button
                case Android.Resource.Id.Home:
                case Resource.Id.back:
                    // Both the action bar's Up button and the menu's back item leave by popping
                    // this fragment off the back stack.
                    FragmentManager.PopBackStack();
                    break;
            }

            // Every case, handled or not, falls through to the base result.
            return base.OnOptionsItemSelected(item);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Inflated with no parent, so the view is returned without being attached.
            var view = inflater.Inflate(Resource.Layout.manage_profile, null);

            SetupUserInterface(view);

            return view;
        }

        protected override void SetupUserInterface(View view)
        {
            // Each lookup is followed at once by a member access, so an id missing from the layout
            // fails here with a null reference.
            loading = view.FindViewById<ProgressBar>(Resource.Id.ProgressBar);

            nameHeader = view.FindViewById<TextView>(Resource.Id.name_title);
            nameHeader.Text = Strings.Settings_ManageProfile_NameHeader;

            firstName = view.FindViewById<FloatLabeledEditText>(Resource.Id.first_name);
            firstName.Hint = Strings.Settings_ManageProfile_FirstName;

            lastName = view.FindViewById<FloatLabeledEditText>(Resource.Id.last_name);
            lastName.Hint = Strings.Settings_ManageProfile_LastName;

            companyName = view.FindViewById<FloatLabeledEditText>(Resource.Id.company_name);
            companyName.Hint = Strings.Settings_ManageProfile_CompanyName;

            fedId = view.FindViewById<FloatLabeledEditText>(Resource.Id.fed_id);
            fedId.Hint = Strings.Settings_ManageProfile_FedId;

            streetAddress1 = view.FindViewById<FloatLabeledEditText>(Resource.Id.street_address_1);
            streetAddress1.Hint = Strings.Settings_ManageProfile_StreetAddress1;

            addressHeader = view.FindViewById<TextView>(Resource.Id.manage_profile_header);
            addressHeader.Text = Strings.Settings_ManageProfile_AddressHeader;

            streetAddress2 = view.FindViewById<FloatLabeledEditText>(Resource.Id.street_address_2);
            streetAddress2.Hint = Strings.Settings_ManageProfile_StreetAddress2;

            city = view.FindViewById<FloatLabeledEditText>(Resource.Id.city);
            city.Hint = Strings.Settings_ManageProfile_City;

            state = view.FindViewById<FloatLabeledEditText>(Resource.Id.state);
            state.Hint = Strings.Settings_ManageProfile_State;

            zip = view.FindViewById<FloatLabeledEditText>(Resource.Id.zip);
            zip.Hint = Strings.Settings_ManageProfile_Zip;

            currentAddressHeader = view.FindViewById<TextView>(Resource.Id.current_manage_profile_header);
            currentAddressHeader.Text = Strings.Settings_ManageProfile_CurrentAddressHeader;

            currentStreetAddress1 = view.FindViewById<FloatLabeledEditText>(Resource.Id.current_street_address_1);
            currentStreetAddress1.Hint = Strings.Settings_ManageProfile_CurrentStreetAddress1;

            currentStreetAddress2 = view.FindViewById<FloatLabeledEditText>(Resource.Id.current_street_address_2);
            currentStreetAddress2.Hint = Strings.Settings_ManageProfile_CurrentStreetAddress2;

            currentCity = view.FindViewById<FloatLabeledEditText>(Resource.Id.current_city);
            currentCity.Hint = Strings.Settings_ManageProfile_CurrentCity;

            currentState = view.FindViewById<FloatLabeledEditText>(Resource.Id.current_state);
            currentState.Hint = Strings.Settings_ManageProfile_CurrentState;

            currentZip = view.FindViewById<FloatLabeledEditText>(Resource.Id.current_zip);
            currentZip.Hint = Strings.Settings_ManageProfile_CurrentZip;

            contactHeader = view.FindViewById<TextView>(Resource.Id.contact_manage_profile_header);
            contactHeader.Text = Strings.Settings_ManageProfile_ContactInformationHeader;

            cellPhone = view.FindViewById<FloatLabeledEditText>(Resource.Id.cell_phone);
            cellPhone.Hint = Strings.Settings_ManageProfile_CellPhone;

            otherPhone = view.FindViewById<FloatLabeledEditText>(Resource.Id.other_phone);
            otherPhone.Hint = Strings.Settings_ManageProfile_OtherPhone;
        }

        protected override void BindControls()
        {
            // One-way only: the view model's Title sets the action bar title, and nothing flows
            // back.
            this
                .OneWayBind(ViewModel, vm => vm.Title, x => x.Activity.ActionBar.Title)
                .DisposeWith(ControlBindings);

            // Two-way: typing updates Profile.FirstName, and a change to it from the view model
            // rewrites the field; the same holds for each Bind that follows.
            this
                .Bind(ViewModel, vm => vm.Profile.FirstName, x => x.firstName.Text)
                .DisposeWith(ControlBindings);

            this
                .Bind(ViewModel, vm => vm.Profile.LastName, x => x.lastName.Text)
                .DisposeWith(ControlBindings);

            this
                .Bind(ViewModel, vm => vm.Profile.CompanyName, x => x.companyName.Text)
                .DisposeWith(ControlBindings);

            this
				.Bind(ViewModel, vm => vm.Profile.FedId, x => x.fedId.Text)
				.DisposeWith(ControlBindings);

            this
                .Bind(ViewModel, vm => vm.Profile.StreetAddress1, x => x.streetAddress1.Text)
                .DisposeWith(ControlBindings);
      
            this
                .Bind(ViewModel, vm => vm.Profile.StreetAddress2, x => x.streetAddress2.Text)
                .DisposeWith(ControlBindings);

            this
                .Bind(ViewModel, vm => vm.Profile.City, x => x.city.Text)
                .DisposeWith(ControlBindings);

            this
                .Bind(ViewModel, vm => vm.Profile.State, x => x.state.Text)
                .DisposeWith(ControlBindings);

            this
                .Bind(ViewModel, vm => vm.Profile.Zip, x => x.zip.Text)
                .DisposeWith(ControlBindings);

            this
				.Bind(ViewModel, vm => vm.Profile.CurrentStreetAddress1, x => x.currentStreetAddress1.Text)
				.DisposeWith(ControlBindings);

            this
                .Bind(ViewModel, vm => vm.Profile.CurrentStreetAddress2, x => x.currentStreetAddress2.Text)
                .DisposeWith(ControlBindings);

            this
                .Bind(ViewModel, vm => vm.Profile.CurrentCity, x => x.currentCity.Text)
                .DisposeWith(ControlBindings);

            this
                .Bind(ViewModel, vm => vm.Profile.CurrentState, x => x.currentState.Text)
                .DisposeWith(ControlBindings);

            this
                .Bind(ViewModel, vm => vm.Profile.CurrentZip, x => x.currentZip.Text)
                .DisposeWith(ControlBindings);

            this
                .Bind(ViewModel, vm => vm.Profile.CellPhone, x => x.cellPhone.Text)
                .DisposeWith(ControlBindings);

            this
                .Bind(ViewModel, vm => vm.Profile.OtherPhone, x => x.otherPhone.Text)
                .DisposeWith(ControlBindings);

            // Bind to UI
            this
                .WhenAnyValue(vm => vm.ViewModel.Profile.Available)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Where(_ => handIcon != null)
                .Subscribe(isAvailable =>
            {
                // SrcAtop tints only the icon's opaque pixels, turning it blue when available and
                // white otherwise; values that arrive while handIcon is still null are dropped by
                // the Where above, not replayed.
                if (isAvailable)
                    handIcon.Icon.SetColorFilter(MobileCore.Values.Colors.Blue.ToNative(), Android.Graphics.PorterDuff.Mode.SrcAtop);
                else
                    handIcon.Icon.SetColorFilter(MobileCore.Values.Colors.White.ToNative(), Android.Graphics.PorterDuff.Mode.SrcAtop);
            }).DisposeWith(ControlBindings);

                this
					.WhenAnyValue(vm => vm.ViewModel.RaiseHandDisabled)
					.ObserveOn(RxApp.MainThreadScheduler)
					.Subscribe(raiseHandDisabled =>
					{
						// Example: RaiseHandDisabled true gives shown false and ViewStates.Gone,
						// which hides the icon and removes the whole current-address section from
						// the layout.
						var shown = !ViewModel.RaiseHandDisabled;
						var visibility = shown ? ViewStates.Visible : ViewStates.Gone;

						if(handIcon != null)
						{
							handIcon.SetVisible(shown);
						}

						// Chained assignment gives the heading and all five current-address fields
						// the same visibility.
						currentAddressHeader.Visibility = currentStreetAddress1.Visibility =
							currentStreetAddress2.Visibility = currentCity.Visibility = currentState.Visibility =
								currentZip.Visibility = visibility;
					}).DisposeWith(ControlBindings);

            // Syncs the icon once a non-null handIcon is seen, covering the case where the menu is
            // built after the flag was last applied.
            this
                .WhenAnyValue(x => x.handIcon)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Where(icon => icon != null)
				.Subscribe(_ => handIcon.SetVisible(!ViewModel.RaiseHandDisabled));
            
            this
				.WhenAnyValue(vm => vm.ViewModel.IsLoading)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(isLoading =>
			{
				// Gone rather than Invisible, so the hidden spinner takes no layout space.
				loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
			}).DisposeWith(ControlBindings);
		}
	}
}
