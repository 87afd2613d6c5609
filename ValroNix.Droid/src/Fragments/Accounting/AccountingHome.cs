/*
 * An accounting menu screen. The fragment builds its view model, inflates the AccountingHome
 * layout and lists the view model's items through a reactive adapter. Each resume shows the up
 * button and reloads data through LoadCommand. View model commands drive navigation: invoices and
 * payables swap in new fragments, statements open StatementUrl in an external viewer, and tapping
 * a row runs that item's AcceptCommand. Every subscription is added to ControlBindings.Value.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Extensions;

using ValroNix.Droid.AdapterViews.Accounting;
using ValroNix.Droid.Fragments.Invoicing;
using ValroNix.MobileCore.ViewModels.Accounting;

using ReactiveUI;

namespace ValroNix.Droid.Fragments.Accounting
{
    public class AccountingHome : EightBot.BigBang.Droid.Fragments.SupportFragmentBase<MobileCore.ViewModels.Accounting.AccountingHome>
    {
        private ListView List { get; set; }

        private ReactiveListAdapter<AccountingHomeItem> ListAdapter { get; set; }

        public AccountingHome()
        {
            ViewModel = new MobileCore.ViewModels.Accounting.AccountingHome(false);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The layout is inflated with no parent, so layout parameters on its root element are
            // not applied.
            View view = inflater.Inflate(Resource.Layout.AccountingHome, null);

            // The base call's return value is dropped; the view inflated here is the one the
            // fragment shows.
            base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);

            HasOptionsMenu = false;

            // Running LoadCommand on every resume refreshes the list each time the fragment comes
            // back to the foreground.
            ViewModel.LoadCommand.Execute(null);
        }

        protected override void SetupUserInterface(View view)
        {
            List = view.FindViewById<ListView>(Resource.Id.AccountingHome_List);
        }

        protected override void BindControls()
        {
            this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title).DisposeWith(ControlBindings.Value);

            List.Bind((ListAdapter = new ReactiveListAdapter<AccountingHomeItem>(ViewModel.AccountingHomeItemList, (viewModel, parent) => new AccountingHomeItemView(viewModel, Activity, parent))));

            // Command results are moved to the main thread before any fragment or view is touched.
            this.WhenAnyObservable(vc => vc.ViewModel.ViewInvoicesCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ => SwitchToFragment(new InvoiceList())).DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(vc => vc.ViewModel.ViewPayablesCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ => SwitchToFragment(new PayableList())).DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(x => x.ViewModel.ViewStatementsCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(obs =>
            {
                // StatementUrl is parsed as it stands and handed to whichever app handles a view
                // intent for it.
                var uri = Android.Net.Uri.Parse(ViewModel.StatementUrl);

                StartActivity(new Intent(Intent.ActionView, uri));
            }).DisposeWith(ControlBindings.Value);

            List.Events().ItemClick.ObserveOn(RxApp.MainThreadScheduler).Subscribe(args =>
            {
                // The tap position indexes the adapter directly, and an empty entry is ignored.
                var selectedItem = ListAdapter[args.Position];
                
                if (selectedItem == null)
                    return;

                selectedItem.AcceptCommand.Execute(null);


            }).DisposeWith(ControlBindings.Value);
        }
    }
}
