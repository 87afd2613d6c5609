/*
 * Shows and edits the account's stored payment card in an Android screen, with ManagePaymentInfo
 * doing the loading, validation and saving. The constructor creates the view model, and every
 * resume runs its LoadCommand. BindControls links the card type, number, expiry and security code
 * fields to the view model both ways. The save menu item runs SaveCommand and is enabled or
 * disabled by IsValid and by whether a save is running. The up arrow, the cancel item and
 * NavigateBackCommand each pop the back stack.
 */
using System;
using System.Reactive.Linq;

using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;

using EightBot.Droid.FloatLabeledEditText;

using EightBot.BigBang.ViewModel;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Extensions;

using ValroNix.MobileCore.ViewModels.AccountPaymentInfo;
using ValroNix.MobileCore.ViewModels.Settings;
using ReactiveUI;
using Android.Support.V4.App;

namespace ValroNix.Droid.Fragments.Settings
{
	public class SettingsBilling : SupportFragmentBase<ManagePaymentInfo>
	{
        private FloatLabeledEditText etCardNumber;
        private FloatLabeledEditText etExpMonth;
        private FloatLabeledEditText etExpYear;
        private FloatLabeledEditText etSecurityCode;
        private Spinner spnCardType;
        private ProgressBar loading;

        private IMenuItem btnSave;

        public SettingsBilling()
		{
            // The view model exists from construction, so the bindings set up later always have an
            // instance to attach to.
            ViewModel = new ManagePaymentInfo();
		}

        public override void OnResume()
        {
            base.OnResume();

			Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            
            // Setting this on each resume keeps the options menu callbacks below active for the
            // fragment.
            HasOptionsMenu = true;

			// Loading runs on every resume, so returning to this screen refetches the account
			// data.
			ViewModel.LoadCommand.Execute(null);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
			Activity.MenuInflater.Inflate(Resource.Menu.BillingMenu, menu);

            base.OnCreateOptionsMenu(menu, inflater);
            
            // btnSave stays null until the menu is created, which is why the save-state
            // subscriptions check it before use.
            this.btnSave = menu.FindItem(Resource.Id.mnuSave);
        }
    
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Up and cancel both leave the screen without running SaveCommand.
                case Android.Resource.Id.Home:
                case Resource.Id.mnuCancel:
                {
                    FragmentManager.PopBackStack();
                    break;
                }
                case Resource.Id.mnuSave:
                {
                    ViewModel.SaveCommand.Execute(null);
                    break;
                }
            }
            // The base result is returned for every item, handled or not.
            return base.OnOptionsItemSelected(item);
        }
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.BillingInformationFragment, null);
            
            // The base call runs after inflation, and the inflated view, not the base result, is
            // what the fragment displays.
            base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

		protected override void SetupUserInterface(View view)
		{
            this.spnCardType = view.FindViewById<Spinner>(Resource.Id.spnCardType);
            this.etCardNumber = view.FindViewById<FloatLabeledEditText>(Resource.Id.etCardNumber);
            this.etExpMonth = view.FindViewById<FloatLabeledEditText>(Resource.Id.etExpMonth);
            this.etExpYear = view.FindViewById<FloatLabeledEditText>(Resource.Id.etExpYear);
            this.etSecurityCode = view.FindViewById<FloatLabeledEditText>(Resource.Id.etSecurityCode);
            this.loading = view.FindViewById<ProgressBar>(Resource.Id.loading);
		}
		
		protected override void BindControls()
		{
			this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title)
				.DisposeWith(ControlBindings.Value);

			this.BindCommand(ViewModel, vm => vm.SaveCommand, c => c.btnSave)
				.DisposeWith(ControlBindings.Value);
			
			// Values that arrive while btnSave is still null are dropped by the filter, not
			// replayed later. Post queues the alpha change on the view's message queue.
			this.WhenAnyObservable(v => v.ViewModel.SaveCommand.IsExecuting)
				.Where(_ => btnSave != null)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(isSaving =>
				{
					this.View.Post(() => btnSave.SetEnabledWithAlpha(!isSaving));
				})
				.DisposeWith(ControlBindings.Value);

            // The arguments are the items, a callback that writes the chosen card type into
            // Account, a matcher that preselects the item equal to Account.CardType (null-guarded
            // while data is missing), and the display text.
            spnCardType.Bind(this.ViewModel.CardTypesForDisplay,
                             item => ViewModel.Account.CardType = item.CardType,
                             x => x != null && this.ViewModel != null && this.ViewModel.Account != null && x.CardType.Equals(this.ViewModel.Account.CardType),
                             x => x.CardType)
                        .DisposeWith(ControlBindings.Value);

            // Each value from NavigateBackCommand pops the back stack on the main thread.
            this.WhenAnyObservable(x => x.ViewModel.NavigateBackCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => FragmentManager.PopBackStack());

			this.Bind(this.ViewModel, vm => vm.Account.CardNumber, c => c.etCardNumber.Text)
                .DisposeWith(ControlBindings.Value);
			// Expiry month and year bind to their own view model properties rather than to fields
			// on Account.
			this.Bind(this.ViewModel, vm => vm.ExpirationMonth, c => c.etExpMonth.Text)
				.DisposeWith(ControlBindings.Value);
			this.Bind(this.ViewModel, vm => vm.ExpirationYear, c => c.etExpYear.Text)
				.DisposeWith(ControlBindings.Value);
			this.Bind(this.ViewModel, vm => vm.Account.SecurityCode, c => c.etSecurityCode.Text)
				.DisposeWith(ControlBindings.Value);

			this.WhenAnyValue(x => x.ViewModel.IsValid)
				.ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isValid => 
                {
                    if (btnSave != null)
                    {
                        btnSave.SetEnabled(isValid);
                    }
                })
                .DisposeWith(ControlBindings.Value);
			
			// Each value SaveCommand produces shows the saved-successfully toast.
			this.WhenAnyObservable(x => x.ViewModel.SaveCommand)
				.Subscribe(_ => Toast.MakeText(Activity, MobileCore.Values.Strings.SavedSuccessfully, ToastLength.Long).Show())
				.DisposeWith(ControlBindings.Value);

			this.WhenAnyValue(x => x.ViewModel.IsLoading)
				.ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading => 
				{
					// The keyboard is dismissed both when loading starts and when it ends.
					Utilities.DismissKeyboard(this);
					this.loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
				})
				.DisposeWith(ControlBindings.Value);
        }
    }
}
