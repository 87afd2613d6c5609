/*
 * Shows the view model's conventional commission items in an Android list fragment, where tapping
 * an available item toggles its selection and a spinner appears while the view model loads.
 * SetupUserInterface must run before BindControls, because the bindings use the list and spinner
 * views it finds.
 */
using System;
using System.Reactive.Linq;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Extensions;
using ValroNix.MobileCore.ViewModels.Commissions;
using ValroNix.Droid.AdapterViews.Commissions;
using ReactiveUI;

namespace ValroNix.Droid.Fragments.Commissions
{
    public class CommissionConventionalItemsListFragment : SupportFragmentBase<ConventionalItemsList>
    {
        public CommissionConventionalItemsListFragment(ConventionalItemsList viewModel){
            ViewModel = viewModel;
        }

        public CommissionConventionalItemsListFragment(){}

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        { 
            // With a null parent, the container's layout parameters are not applied to the
            // inflated root.
            View v = inflater.Inflate(Resource.Layout.CommissionConventionalItemsList,null);

            // The base result is discarded; the freshly inflated view is returned.
            base.OnCreateView(inflater, container, savedInstanceState);

            return v;
        }

        public override void OnResume()
        { 
            base.OnResume();

            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            HasOptionsMenu = true;
        }

        private ProgressBar _loading;
        private ListView _listView;
        private ReactiveListAdapter<ConventionalItem> _listAdapter;

        protected override void SetupUserInterface(View view)
        {
            _loading = view.FindViewById<ProgressBar>(Resource.Id.loading_spinner);
            _listView = view.FindViewById<ListView>(Resource.Id.modeListView);
        }

        protected override void BindControls()
        {
            // The adapter is kept in a field so the click handler can look up rows by position.
            ControlBindings.Value.Add(
                _listView.Bind(
                    _listAdapter = new ReactiveListAdapter<ConventionalItem>(
                        ViewModel.Items,
                        (viewModel, parent) => new CommissionConventionalItemView(viewModel, Activity, parent))));

            ControlBindings.Value.Add(
                _listView.Events()
                .ItemClick
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(args => {
                    // The row position indexes the adapter directly, so tapping row 3 reads the
                    // item at index 3.
                    var itemView = _listAdapter[args.Position];
                    // Taps on unavailable items are ignored; available ones flip between selected
                    // and unselected.
                    if (itemView.IsAvailable) {
                        itemView.IsSelected = !itemView.IsSelected;
                    }
                })
            );

            ControlBindings.Value.Add(
                this.WhenAnyValue(vc => vc.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading =>
                {
                    // Gone removes the spinner from layout entirely, rather than leaving an empty
                    // space.
                    _loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
                })
            );
        }
    }
}
