/*
 * An Android screen for editing the contact attached to an estimate. A constructor or OnCreate
 * builds the view model and starts its load. SetupUserInterface then finds the form's views, and
 * BindControls wires them to the view model; BindControls reads the fields SetupUserInterface
 * assigns, so it must run after it. Most text fields bind two-way to the nested contact, and the
 * spinner writes the chosen contact type straight onto it. The toolbar Save item runs the save
 * command, which stays enabled only while the model is valid and not saving. Save results show as
 * toasts, and the navigate-back command pops the fragment off the back stack.
 */
using System;
using System.Reactive.Linq;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Extensions;
using EightBot.Droid.FloatLabeledEditText;
using ValroNix.Droid.Themes;
using ValroNix.MobileCore.Values;
using ReactiveUI;
using ValroNix.MobileCore.ViewModels.Estimates;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid;
using ValroNix.MobileCore.ViewModels.Contacts;
using Splat;

namespace ValroNix.Droid.Fragments.Estimate
{
    /// <summary>
    /// The base class's generic argument is the view model type, which has the same simple name as
    /// this fragment, so view model types are written fully qualified throughout.
    /// </summary>
    public class EditEstimateContact : SupportFragmentBase<ValroNix.MobileCore.ViewModels.Estimates.EditEstimateContact>
    {
        /// <summary>
        /// These fields are declared as EditText, but SetupUserInterface fills each text field with
        /// a FloatLabeledEditText found in the layout.
        /// </summary>
        EditText Estimate_Contact_FirstName;
        EditText Estimate_Contact_LastName;
        EditText Estimate_Contact_Company;
        EditText Estimate_EmailAddress;
        EditText Estimate_PhonePrimary;
        EditText Estimate_PhoneOther;
        EditText Estimate_StreetAddress1;
        EditText Estimate_StreetAddress2;
        EditText Estimate_City;
        EditText Estimate_State;
        EditText Estimate_Zip;
        EditText EstimateContact_Discount;
        Spinner ContactType;

        /// <summary>
        /// Stores the estimate ID and flag in Arguments so that a re-created instance can rebuild
        /// an equivalent view model in OnCreate. It starts loading at once, before any view exists,
        /// and OnResume asks for a load again.
        /// </summary>
        public EditEstimateContact(int estimateID, bool isOnlyContact = false)
        {
            var estimateContact = new ValroNix.MobileCore.ViewModels.Estimates.EstimateContact(estimateID);
            this.ViewModel = new ValroNix.MobileCore.ViewModels.Estimates.EditEstimateContact(estimateContact, isOnlyContact);
            var args = new Bundle();
            args.PutInt("estimateId", estimateID);
            args.PutBoolean("isOnlyContact", isOnlyContact);
            this.Arguments = args;
            
            this.ViewModel.LoadCommand.ExecuteIfCan();
        }

        /// <summary>
        /// The contact being edited lives only in memory, so the instance is retained when the
        /// activity is re-created.
        /// </summary>
        public EditEstimateContact(ValroNix.MobileCore.ViewModels.Estimates.EstimateContact estimate, bool isOnlyContact = false)
        {
            this.ViewModel = new ValroNix.MobileCore.ViewModels.Estimates.EditEstimateContact(estimate, isOnlyContact);
            this.RetainInstance = true;

            this.ViewModel.LoadCommand.ExecuteIfCan();
        }

        /// <summary>
        /// Parameterless constructor for the platform to re-create the fragment; OnCreate rebuilds
        /// the view model of a new contact from the arguments.
        /// </summary>
        public EditEstimateContact() { }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // ViewModel is still null only after the parameterless constructor runs. For example,
            // Arguments holding estimateId 42 and isOnlyContact true rebuild a new contact for
            // estimate 42. An absent isOnlyContact key reads as false from the Bundle.
            if (this.ViewModel == null && this.Arguments != null && this.Arguments.ContainsKey("estimateId"))
            {
                var estimateContact = new ValroNix.MobileCore.ViewModels.Estimates.EstimateContact(this.Arguments.GetInt("estimateId"));
                this.ViewModel = new ValroNix.MobileCore.ViewModels.Estimates.EditEstimateContact(estimateContact, this.Arguments.GetBoolean("isOnlyContact"));
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            // Runs on every resume, including a return from another screen, so the load is
            // requested again each time the fragment comes back into view.
            this.ViewModel.LoadCommand?.ExecuteIfCan();
            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            // Without HasOptionsMenu, the platform would not call OnCreateOptionsMenu, and the
            // Save item would never appear.
            HasOptionsMenu = true;

        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Inflates through the activity's MenuInflater rather than the inflater passed in.
            Activity.MenuInflater.Inflate(Resource.Menu.Toolbar_Save, menu);

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            var messageStatusItem = menu.FindItem(Resource.Id.Toolbar_Save);
            // Runs after each InvalidateOptionsMenu call that BindControls triggers. With IsSaving
            // false and IsValid true, the item is enabled; if either condition fails, it is
            // disabled, and the extension also changes its alpha.
            messageStatusItem?.SetEnabledWithAlpha(!this.ViewModel.IsSaving && this.ViewModel.IsValid);

            base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.Toolbar_Save:
                {
                    this.DismissKeyboard();
                    // The result of the save is not read here; the SaveContactCommand subscription
                    // in BindControls shows the outcome.
                    this.ViewModel.SaveContactCommand.Execute(null);
                    return true;
                }
            }
            return base.OnOptionsItemSelected(item);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflates without a parent; the view returned is the one shown, and the value from
            // the base call is discarded.
            var view = inflater.Inflate(Resource.Layout.Estimate_EditContact, null);
            base.OnCreateView(inflater, container, savedInstanceState);
            return view;
        }

		#region ISupportFragmentView Members

        protected override void SetupUserInterface(View view)
        {
            // Only the first and last name get a hint and required-field styling; the other text
            // fields keep whatever the layout defines.
            Estimate_Contact_FirstName = view.FindViewById<FloatLabeledEditText>(Resource.Id.Edit_Estimate_Contact_FirstName);
            Estimate_Contact_FirstName.Hint = Strings.EditContact_FirstName;
			Estimate_Contact_FirstName.StylizeRequiredField();

            Estimate_Contact_LastName = view.FindViewById<FloatLabeledEditText>(Resource.Id.Edit_Estimate_Contact_LastName);
            Estimate_Contact_LastName.Hint = Strings.EditContact_LastName;
			Estimate_Contact_LastName.StylizeRequiredField();

            Estimate_Contact_Company = view.FindViewById<FloatLabeledEditText>(Resource.Id.Edit_Estimate_Contact_Company);
            Estimate_EmailAddress = view.FindViewById<FloatLabeledEditText>(Resource.Id.Edit_Estimate_EmailAddress);
            Estimate_PhonePrimary = view.FindViewById<FloatLabeledEditText>(Resource.Id.Edit_Estimate_Contact_PhonePrimary);
            Estimate_PhoneOther = view.FindViewById<FloatLabeledEditText>(Resource.Id.Edit_Estimate_Contact_PhoneOther);
            Estimate_StreetAddress1 = view.FindViewById<FloatLabeledEditText>(Resource.Id.Edit_Estimate_Contact_StreetAddress1);
            Estimate_StreetAddress2 = view.FindViewById<FloatLabeledEditText>(Resource.Id.Edit_Estimate_Contact_StreetAddress2);
            Estimate_City = view.FindViewById<FloatLabeledEditText>(Resource.Id.Edit_Estimate_Contact_City);
            Estimate_State = view.FindViewById<FloatLabeledEditText>(Resource.Id.Edit_Estimate_Contact_State);
            Estimate_Zip = view.FindViewById<FloatLabeledEditText>(Resource.Id.Edit_Estimate_Contact_Zip);
            EstimateContact_Discount = view.FindViewById<FloatLabeledEditText>(Resource.Id.Edit_Estimate_Contact_Discount);
            // Only the spinner is registered with ControlReferences for disposal; the text fields
            // are not.
            ContactType = view.FindViewById<Spinner>(Resource.Id.Edit_Contact_ContactTypes).DisposeWith(ControlReferences.Value);
        }

        protected override void BindControls()
        {
            // One-way only: the view model's Title drives the action bar title, and nothing flows
            // back.
            this.OneWayBind(
                ViewModel,
                vm => vm.Title,
                c => c.Activity.ActionBar.Title)
                .DisposeWith(ControlBindings.Value);

            // Two-way bindings through the path EstimateContact.Contact, so each edit in a field
            // is written to the contact, and changes on the contact show in the field.
            this.Bind(
                ViewModel,
                vm => vm.EstimateContact.Contact.FirstName,
                c => c.Estimate_Contact_FirstName.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(
                ViewModel,
                vm => vm.EstimateContact.Contact.LastName,
                c => c.Estimate_Contact_LastName.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(
                ViewModel,
                vm => vm.EstimateContact.Contact.CompanyName,
                c => c.Estimate_Contact_Company.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(
                  ViewModel,
                  vm => vm.EstimateContact.Contact.EmailAddress,
                  c => c.Estimate_EmailAddress.Text)
                  .DisposeWith(ControlBindings.Value);

            this.Bind(
                  ViewModel,
                  vm => vm.EstimateContact.Contact.CellPhone,
                  c => c.Estimate_PhonePrimary.Text)
                  .DisposeWith(ControlBindings.Value);

            this.Bind(
                   ViewModel,
                   vm => vm.EstimateContact.Contact.OtherPhone,
                   c => c.Estimate_PhoneOther.Text)
                   .DisposeWith(ControlBindings.Value);

            this.Bind(
                   ViewModel,
                   vm => vm.EstimateContact.Contact.BillingAddress1,
                   vc => vc.Estimate_StreetAddress1.Text)
                   .DisposeWith(ControlBindings.Value);

            this.Bind(
                ViewModel,
                vm => vm.EstimateContact.Contact.BillingAddress2,
                vc => vc.Estimate_StreetAddress2.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(
                ViewModel,
                vm => vm.EstimateContact.Contact.BillingAddressCity,
                vc => vc.Estimate_City.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(
                   ViewModel,
                   vm => vm.EstimateContact.Contact.BillingAddressState,
                   vc => vc.Estimate_State.Text)
                   .DisposeWith(ControlBindings.Value);

            this.Bind(
                   ViewModel,
                   vm => vm.EstimateContact.Contact.BillingAddressZip,
                   vc => vc.Estimate_Zip.Text)
                   .DisposeWith(ControlBindings.Value);

            // Discount binds to the view model's DiscountField rather than to a contact property.
            this.Bind(
                   ViewModel,
                   vm => vm.DiscountField,
                   vc => vc.EstimateContact_Discount.Text)
                   .DisposeWith(ControlBindings.Value);                

            // A change to either property invalidates the menu, which makes the platform call
            // OnPrepareOptionsMenu again and re-evaluate the Save item's enabled state.
            this.WhenAnyValue(x => x.ViewModel.IsSaving, x => x.ViewModel.IsValid).ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => Activity.InvalidateOptionsMenu())
                .DisposeWith(ControlBindings.Value);

            // Each result of SaveContactCommand arrives here as a bool on the main thread.
            this.WhenAnyObservable(x => x.ViewModel.SaveContactCommand).ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(result =>
                {
                    if (result)
                    {
                        Toast.MakeText(Activity, Strings.Success_SavedSuccessfully, ToastLength.Long).Show();
                    }
                    else
                    {
                        // A false result is split by cause. If EstimateContact.IsValid is false,
                        // the toast asks for the required fields; otherwise the save counts as a
                        // failure.
                        if (!ViewModel.EstimateContact.IsValid)
                        {
                            Toast.MakeText(Activity, "Please fill in all required fields", ToastLength.Long).Show();
                        }
                        else
                        {
                            Toast.MakeText(Activity, Strings.Exception_SaveFailed, ToastLength.Long).Show();
                        }
                    }
                })
                .DisposeWith(ControlBindings.Value);

            // Any value from NavigateBackCommand closes the screen: the keyboard is dismissed,
            // then the back stack is popped.
            this.WhenAnyObservable(x => x.ViewModel.NavigateBackCommand).ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(result =>
                {
                    this.DismissKeyboard();
                    FragmentManager.PopBackStack();
                })
                .DisposeWith(ControlBindings.Value);

            // The spinner lists ContactTypesForDisplay. It writes the chosen type's Id and
            // NameToDisplay onto the contact, or 0 and an empty name when the selection is null.
            // It finds the selected row by matching each item's Id to the contact's ContactTypeId,
            // so a contact with ContactTypeId 3 selects the item whose Id is 3, and a null item
            // never matches. The observable of ContactTypeId lets later changes to the ID
            // re-select the matching row.
            ContactType.Bind(
                    this.ViewModel.ContactTypesForDisplay,
                    x =>
                    {
                        if (x == null)
                        {
                            ViewModel.EstimateContact.Contact.ContactTypeId = 0;
                            ViewModel.EstimateContact.Contact.ContactTypeName = string.Empty;
                        }
                        else
                        {
                            ViewModel.EstimateContact.Contact.ContactTypeId = x.Id;
                            ViewModel.EstimateContact.Contact.ContactTypeName = x.NameToDisplay;
                        }
                    },
                    x => x == null ? false : x.Id.Equals(ViewModel.EstimateContact.Contact.ContactTypeId),
                    x => x.NameToDisplay,
                    this.WhenAnyValue(x => x.ViewModel.EstimateContact.Contact.ContactTypeId),
                    "Contact Type",
                    false,
                    Colors.Orange.ToNative()
                ).DisposeWith(ControlBindings.Value);
        }

        #endregion
    }
}
