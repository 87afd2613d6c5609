/*
 * Android fragment that shows a tech's name, a list of vehicles and a cash or credit card choice,
 * kept in step with its view model through ReactiveUI bindings. OnResume runs LoadCommand, and the
 * save menu item runs DoneCommand. When that command emits, the fragment switches the host
 * activity's root to the estimates screen. The payment type flows both ways: view model changes
 * check a radio button, and radio changes write back to the view model.
 */
using System;
using System.Reactive.Linq;
using System.Collections.Generic;
using ValroNix.Models;
using ReactiveUI;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.ViewModels.Techs;
using Android.Views;
using Android.OS;
using EightBot.BigBang.Droid.Views;
using Android.Widget;
using ValroNix.Droid.Activities;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.MobileCore.ViewModels;
using ValroNix.MobileCore.ViewModels.Vehicles;
using ValroNix.Droid.AdapterViews.Estimates;
using Android.App;

namespace ValroNix.Droid.Fragments.Techs
{
    public class TechVerification : EightBot.BigBang.Droid.Fragments.SupportFragmentBase<ValroNix.MobileCore.ViewModels.Techs.TechVerification>
    {
        ProgressBar _progressBar;
		TextView _techName;
        ListView _listView;
        RadioGroup _paymentType;
        ReactiveListAdapter<Vehicle> _listAdapter;
        LinearLayout _paymentTypeSection;

        /// <summary>
        /// The view model is built only by this constructor. Its tech and estimates live only in
        /// memory, so the instance is retained when the activity is re-created.
        /// </summary>
        public TechVerification(Account techAccount, IEnumerable<EstimateListSummary> estimates)
        {
            ViewModel = new ValroNix.MobileCore.ViewModels.Techs.TechVerification(techAccount, estimates);
            RetainInstance = true;
        }

        /// <summary>
        /// Creates the fragment without building a view model in this class.
        /// </summary>
        public TechVerification() {}

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
			// Inflating with a null root means the container supplies no layout parameters to the
			// layout's root view.
			var view = inflater.Inflate(Resource.Layout.tech_verification, null);
            // The base call's return value is ignored; the view inflated here is what the fragment
            // shows.
            base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            HasOptionsMenu = true;
            // Runs on every resume, so the load repeats each time the fragment returns to the
            // foreground.
            ViewModel.LoadCommand.Execute(null);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            // Uses the activity's inflater rather than the one passed in to add the shortmenu
            // items.
            Activity.MenuInflater.Inflate(Resource.Menu.shortmenu, menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Save runs DoneCommand and consumes the selection; any other item goes to the
                // base handler.
                case Resource.Id.menu_save:
                    ViewModel.DoneCommand.Execute(null);
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        protected override void SetupUserInterface(View view)
        {
			_progressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);
			_techName = view.FindViewById<TextView>(Resource.Id.tech_name);
            _listView = view.FindViewById<ListView>(Resource.Id.vehicles);
            _paymentType = view.FindViewById<RadioGroup>(Resource.Id.payment_type);
            _paymentTypeSection = view.FindViewById<LinearLayout>(Resource.Id.payment_type_section);
        }

        protected override void BindControls()
        {
            // Every subscription in this method goes into ControlBindings.Value, so disposing that
            // collection tears all of them down together.
            this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title).DisposeWith(ControlBindings.Value);
			this.OneWayBind(ViewModel, vm => vm.TechName, c => c._techName.Text).DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(x => x.ViewModel.PaymentType)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(type =>
                {
                    // Only Cash and CreditCard map to a button; any other value leaves the radio
                    // group's check as it is.
                    switch (type)
                    {
                        case PaymentType.Cash:
                            // Checking a button raises CheckedChange, so the handler below sets
                            // the same payment type back on the view model.
                            _paymentType.Check(Resource.Id.payment_type_cash);
                            break;
                        case PaymentType.CreditCard:
                            _paymentType.Check(Resource.Id.payment_type_credit_card);
                            break;
                    }
                })
                .DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(x => x.ViewModel.ShowPaymentTypeSelection)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(show =>
                {
                    // Gone removes the section from the layout instead of leaving blank space.
                    _paymentTypeSection.Visibility = show ? ViewStates.Visible : ViewStates.Gone;
                })
                .DisposeWith(ControlBindings.Value);

            // Wraps the CheckedChange event as an observable; disposing the subscription detaches
            // the handler through the remove delegate.
            Observable.FromEventPattern<EventHandler<RadioGroup.CheckedChangeEventArgs>, RadioGroup.CheckedChangeEventArgs>(x => _paymentType.CheckedChange += x, x => _paymentType.CheckedChange -= x)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(args => {
                    // Ids other than the two payment buttons, such as the value for a cleared
                    // group, change nothing.
                    switch (args.EventArgs.CheckedId)
                    {
                        case Resource.Id.payment_type_cash:
                            base.ViewModel.PaymentType = PaymentType.Cash;
                            break;
                        case Resource.Id.payment_type_credit_card:
                            base.ViewModel.PaymentType = PaymentType.CreditCard;
                            break;
                    }
                })
                .DisposeWith(ControlBindings.Value);

            // The adapter draws its rows from the view model's Vehicles, building a VehicleView
            // for each item and passing the activity and parent.
            _listView
                .Bind(_listAdapter = new ReactiveListAdapter<Vehicle>(
                               base.ViewModel.Vehicles,
                               (viewModel, parent) => new VehicleView(viewModel, Activity, parent)))
                .DisposeWith(ControlBindings.Value);

            // Fires each time DoneCommand emits a result, not when the menu item is tapped.
            this.WhenAnyObservable(x => x.ViewModel.DoneCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async _ => 
                {
                    var activity = Activity as MainActivity;
                    // If the host is not a MainActivity, finishing the command leaves the fragment
                    // on screen.
                    if (activity != null)
                    {
                        await activity.SwitchRoot(activity.ViewModel.Estimates);
                    }
                })
                .DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(x => x.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading =>
                {
                    // Shows the spinner while IsLoading is true and removes it from the layout
                    // otherwise.
                    _progressBar.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
                })
            .DisposeWith(ControlBindings.Value);
        }
    }
}
