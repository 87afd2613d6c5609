/*
 * Edits a single contact through a ReactiveUI view model inside an Android support fragment.
 * OnCreate reads the objects passed to the fragment and uses them to choose a view model
 * constructor: a project id together with a site id selects the site form, otherwise a selected
 * contact or the current contact is used. SetupUserInterface stores the text fields and the
 * spinner in fields, and BindControls then binds those fields, so it depends on them already being
 * set. The bindings tie each field to the view model's contact, show toasts and pop the back stack
 * when commands fire, and show a progress dialog while saving. The save menu item runs the save
 * command and is disabled while a save is in progress.
 */
using System;
using System.Reactive.Linq;
using System.Linq.Expressions;
    using System.Reactive;

using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Support.V4.App;

using EightBot.BigBang.Droid.Extensions;
using ReactiveUI;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Views;
using EightBot.BigBang.Extensions;
using Splat;

using ValroNix.Droid.Themes;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.ViewModels.Contacts;

using Fragment = Android.App.Fragment;
using ContactViewModel = ValroNix.MobileCore.ViewModels.Contacts.EditContact;

namespace ValroNix.Droid.Fragments.Contacts
{
    /// <summary>
    /// The generic argument is the view model type aliased above as ContactViewModel, which keeps
    /// it apart from this fragment class of the same name.
    /// </summary>
    public class EditContact : SupportFragmentBase<ContactViewModel>
    {
        /// <summary>
        /// Holds the contact passed in under "currentContact". It may be null and is passed on to
        /// the site constructor or the single-contact constructor.
        /// </summary>
        private Contact currentContact;

        private EditText firstName, lastName, company, emailAddress, phonePrimary, phoneOther;
        private EditText billingAddress1, billingAddress2, billingAddressCity, billingAddressState, billingAddressZip;
        private EditText discount;

        private FrameLayout mainBackground;

        private ProgressDialog progressDialog;
        private Spinner ContactType;

        /// <summary>
        /// Set in OnCreate when both a project id and a site id were passed. SetupUserInterface
        /// reads it to hide the discount field, so OnCreate must run before the view is set up.
        /// </summary>
        private bool _fromSite;

        public EditContact()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Check passing objects, this determines which view model the fragment is created with.
            this.currentContact = this.GetPassingObject<Contact>("currentContact", null);
            // Each lookup falls back to the default given here when nothing was passed under that
            // key. The two flags default to false and the ids default to null.
            var selectedContact = this.GetPassingObject<Contact>("selectedContact", null);
            var navigateBackToQuote = this.GetPassingObject<bool>("navigateBackToQuote", false);
            var navigateToSite = this.GetPassingObject<bool>("navigateBackToSite", false);
            var projectId = this.GetPassingObject<int?>("projectId", null);
            var siteId = this.GetPassingObject<int?>("siteId", null);

            // From sites screen?
            if (projectId != null && siteId != null)
            {
                // Both ids must be present to take this branch. If only one of them is passed, the
                // fragment falls through to the contact constructors below.
                _fromSite = true;
                this.ViewModel = new ContactViewModel(
                    projectId.Value,
                    siteId.Value,
                    navigateToSite,
                    this.currentContact);
                // Returning here skips the selectedContact and currentContact choice below, so in
                // the site case a passed "selectedContact" is ignored.
                return;
            }

            // A selected contact takes priority and carries the navigate-back-to-quote flag.
            // Otherwise the view model is built from currentContact alone, which may be null.
            this.ViewModel = selectedContact != null
                                ? new ContactViewModel(navigateBackToQuote, selectedContact)
                                : new ContactViewModel(this.currentContact);
        }

        public override void OnDestroy()
        {
            // Clears all six keys that OnCreate reads, so values passed to this fragment are not
            // picked up by a later lookup of the same keys.
            this.RemovewPassingObject("currentContact");
            this.RemovewPassingObject("selectedContact");
            this.RemovewPassingObject("navigateBackToQuote");
            this.RemovewPassingObject("navigateBackToSite");
            this.RemovewPassingObject("projectId");
            this.RemovewPassingObject("siteId");
            base.OnDestroy();
        }

        public override void OnResume()
        {
            base.OnResume();

            // Runs every time the fragment resumes, not only on the first creation, so the contact
            // data is loaded again each time the user returns to this screen.
            this.ViewModel.LoadCommand.Execute(null);

            this.Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            // Without this flag the options-menu callbacks below would not be called and the save
            // item would not appear.
            this.HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Inflates with the activity's menu inflater rather than the inflater passed to this
            // method.
            this.Activity.MenuInflater.Inflate(Resource.Menu.edit_menu, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            var saveMenu = menu.FindItem(Resource.Id.menu_edit_save);
            if (saveMenu != null)
            {
                // Re-evaluated whenever the IsSaving subscription in BindControls invalidates the
                // menu, so the save item stays greyed out until the save finishes.
                saveMenu.SetEnabledWithAlpha(!this.ViewModel.IsSaving);
            }

            base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menu_edit_save:
                    // Dismisses the keyboard before saving. Returning true marks the save item as
                    // handled, and every other item goes to the base class.
                    Utilities.DismissKeyboard(this);
                    this.ViewModel.SaveContactCommand.Execute(null);
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The layout is inflated without a parent. The base OnCreateView is still called, but
            // its return value is not used.
            var view = inflater.Inflate(Resource.Layout.Contacts_Edit, null);
            base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

        protected override void SetupUserInterface(View view)
        {
            firstName = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.editContact_firstname);
            // First and last name are the only fields styled as required.
            firstName.Hint = Strings.EditContact_FirstName; firstName.StylizeRequiredField();

            lastName = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.editContact_lastname);
            lastName.Hint = Strings.EditContact_LastName; lastName.StylizeRequiredField();

            company = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.editContact_company);
            emailAddress = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.editContact_email);
            phonePrimary = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.editContact_primaryPhone);
            phoneOther = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.editContact_otherPhone);

            billingAddress1 = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.editContact_billing1);
            billingAddress2 = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.editContact_billing2);
            billingAddressCity = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.editContact_componentCity);
            billingAddressState = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.editContact_componentState);
            billingAddressZip = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.editContact_componentZip);

            discount = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.editContact_discount);
            // The discount field is hidden for contacts opened from a site and shown in every
            // other case.
            discount.Visibility = _fromSite ? ViewStates.Gone : ViewStates.Visible;

            mainBackground = view.FindViewById<FrameLayout>(Resource.Id.editContact_root);

            // The spinner is registered in ControlReferences so that it is disposed with the other
            // control references.
            ContactType = view.FindViewById<Spinner>(Resource.Id.editContact_contactType).DisposeWith(ControlReferences.Value);
        }

        protected override void BindControls()
        {
            // Bind the title
            this.OneWayBind(this.ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title)
                .DisposeWith(ControlBindings.Value);

            // First Name
            this.Bind(this.ViewModel, vm => vm.Contact.FirstName, c => c.firstName.Text)
                .DisposeWith(ControlBindings.Value);

            // Last Name
            this.Bind(this.ViewModel, vm => vm.Contact.LastName, c => c.lastName.Text)
                .DisposeWith(ControlBindings.Value);

            // Company
            this.Bind(this.ViewModel, vm => vm.Contact.CompanyName, c => c.company.Text)
                .DisposeWith(ControlBindings.Value);

            // Email
            this.Bind(this.ViewModel, vm => vm.Contact.EmailAddress, c => c.emailAddress.Text)
                .DisposeWith(ControlBindings.Value);

            // Primary phone
            this.Bind(this.ViewModel, vm => vm.Contact.CellPhone, c => c.phonePrimary.Text)
                .DisposeWith(ControlBindings.Value);

            // Other phone
            this.Bind(this.ViewModel, vm => vm.Contact.OtherPhone, c => c.phoneOther.Text)
                .DisposeWith(ControlBindings.Value);

            // Billing address 1
            this.Bind(this.ViewModel, vm => vm.Contact.BillingAddress1, c => c.billingAddress1.Text)
                .DisposeWith(ControlBindings.Value);

            // Billing address 2
            this.Bind(this.ViewModel, vm => vm.Contact.BillingAddress2, c => c.billingAddress2.Text)
                .DisposeWith(ControlBindings.Value);

            // Billing City
            this.Bind(this.ViewModel, vm => vm.Contact.BillingAddressCity, c => c.billingAddressCity.Text)
                .DisposeWith(ControlBindings.Value);

            // Billing State
            this.Bind(this.ViewModel, vm => vm.Contact.BillingAddressState, c => c.billingAddressState.Text)
                .DisposeWith(ControlBindings.Value);

            // Billing Zip
            this.Bind(this.ViewModel, vm => vm.Contact.BillingAddressZip, c => c.billingAddressZip.Text)
                .DisposeWith(ControlBindings.Value);

            // Discount binds to a property on the view model itself rather than on its Contact,
            // unlike the fields above.
            this.Bind(this.ViewModel, vm => vm.DiscountField, vc => vc.discount.Text)
                .DisposeWith(ControlBindings.Value);

            // Save Command
            this.WhenAnyObservable(x => x.ViewModel.SaveContactCommand)
                .Subscribe(result =>
                    {
                        // The save command produces a bool. True shows the success toast and false
                        // shows the save-failed toast.
                        if (result)
                        {
                            Toast.MakeText(this.Activity, Strings.Success_SavedSuccessfully, ToastLength.Long).Show();
                        }
                        else
                        {
                            Toast.MakeText(this.Activity, Strings.Exception_SaveFailed, ToastLength.Long).Show();
                        }
                    })
                .DisposeWith(ControlBindings.Value);

            // Navigate Back
            this.WhenAnyObservable(x => x.ViewModel.NavigateBackCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    Utilities.DismissKeyboard(this);
                    this.Activity.RunOnUiThread(() =>
                    {
                        this.progressDialog?.Dismiss();
                    });

                    // Pops only this fragment's own back-stack entry.
                    this.FragmentManager.PopBackStack();
                })
                .DisposeWith(ControlBindings.Value);

            // Navigate back to quote or site
            this.WhenAnyObservable(x => x.ViewModel.NavigateBackToQuoteCommand, x => x.ViewModel.NavigateBackToSiteCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(obs =>
                {
                    Utilities.DismissKeyboard(this);
                    this.Activity.RunOnUiThread(() =>
                    {
                        this.progressDialog?.Dismiss();
                    });
                    // Either of the two commands triggers this handler. The two immediate pops
                    // remove this entry and the one beneath it, which returns past the previous
                    // screen to the quote or site screen.
                    this.FragmentManager.PopBackStackImmediate();
                    this.FragmentManager.PopBackStackImmediate();
                })
                .DisposeWith(ControlBindings.Value);

            // Each change of IsSaving refreshes the options menu so OnPrepareOptionsMenu can
            // enable or disable the save item, and also shows or dismisses the dialog.
            this.WhenAnyValue(x => x.ViewModel.IsSaving)
                .Subscribe(isSaving =>
                {
                    Utilities.DismissKeyboard(this);
                    this.Activity.InvalidateOptionsMenu();

                    this.Activity.RunOnUiThread(() =>
                    {
                        if (isSaving)
                        {
                            // A new dialog is created each time saving starts and is stored so the
                            // navigation handlers and the false branch can dismiss it.
                            this.progressDialog = new ProgressDialog(this.Activity)
                            {
                                Indeterminate = true
                            };
                            this.progressDialog.SetMessage("Saving Contact...");
                            this.progressDialog.Show();
                        }
                        else
                        {
                            this.progressDialog?.Dismiss();
                        }
                    });
                })
                .DisposeWith(ControlBindings.Value);

            // Tapping the background outside the fields hides the keyboard.
            mainBackground.Events().Click
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => Utilities.DismissKeyboard(this))
                .DisposeWith(ControlBindings.Value);

            // Combines loading and saving into one flag, but the handler dismisses the keyboard on
            // every change whatever the combined value is.
            this.WhenAnyValue(x => x.ViewModel.IsLoading, x => x.ViewModel.IsSaving, (loading, saving) => loading || saving)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading => Utilities.DismissKeyboard(this))
                .DisposeWith(ControlBindings.Value);

            // Binds the spinner to the view model's display list of contact types. The first
            // callback writes the picked type back to the contact. The predicate selects the item
            // whose Id equals the contact's ContactTypeId, and the observable re-runs that match
            // when ContactTypeId changes.
            this.ContactType.Bind(
                this.ViewModel.ContactTypesForDisplay,
                x =>
                {
                    // A null selection resets the contact type to id 0 and an empty name. Because
                    // the predicate rejects null items, it then matches only an item whose Id is
                    // 0.
                    if (x == null)
                    {
                        this.ViewModel.Contact.ContactTypeId = 0;
                        this.ViewModel.Contact.ContactTypeName = string.Empty;
                        return;
                    }

                    this.ViewModel.Contact.ContactTypeId = x.Id;
                    this.ViewModel.Contact.ContactTypeName = x.NameToDisplay;
                },
                x => x != null && x.Id.Equals(this.ViewModel.Contact.ContactTypeId),
                x => x.NameToDisplay,
                this.WhenAnyValue(x => x.ViewModel.Contact.ContactTypeId),
                "Contact Type",
                false,
                Colors.Orange.ToNative()
                ).DisposeWith(ControlBindings.Value);
        }
    }
}
