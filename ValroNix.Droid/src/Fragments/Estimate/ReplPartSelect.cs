/*
 * Shows a list of replacement items in a fragment whose done menu item runs the view model's done
 * command. The view model is built from two shared lists. Its items feed the list adapter, which
 * draws each row as a cell. When the done command emits, the fragment pops itself off the back
 * stack.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Views;
using EightBot.BigBang.ViewModel;
using ValroNix.Droid.AdapterViews.Estimates;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.MobileCore.ViewModels.RepairOperation;
using ReactiveUI;
using Splat;
using System.Reactive.Linq;
using System.Reactive;
using ReactiveUI.Events;
using EightBot.BigBang.Extensions;


namespace ValroNix.Droid.Fragments.Estimate
{
	public class ReplPartSelect : SupportFragmentBase<ValroNix.MobileCore.ViewModels.Estimates.ReplPartSelect>
    {
        ProgressBar _loading;
        ListView _listView;

        /// <summary>
        /// Android recreates fragments through a public parameterless constructor; when this path
        /// is used, this class assigns no ViewModel itself.
        /// </summary>
        public ReplPartSelect()
        {
        }

        /// <summary>
        /// The view model receives both lists, and BindControls reads its ReplItems and
        /// DoneCommand.
        /// </summary>
        public ReplPartSelect(ReactiveList<REPLItem> availableReplItems, ReactiveList<REPLItem> replItemsToEdit)
        {
            ViewModel = new MobileCore.ViewModels.Estimates.ReplPartSelect(availableReplItems, replItemsToEdit);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Without this flag Android never calls OnCreateOptionsMenu, so the done item would
            // not appear.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // attachToRoot is false because the fragment framework adds the returned view to the
            // container itself.
            return inflater.Inflate(Resource.Layout.ReplPartSelect, container, false);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            Activity.MenuInflater.Inflate(Resource.Menu.done_menu, menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.done:
                    // Returning true marks the done tap as handled, so the base handler is skipped
                    // for it.
                    ViewModel.DoneCommand.ExecuteIfCan();
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        protected override void SetupUserInterface(View view)
        {
            // BindControls uses these fields, so they must be looked up before binding.
            _listView = view.FindViewById<ListView>(Resource.Id.listView).DisposeWith(ControlReferences.Value);
            _loading = view.FindViewById<ProgressBar>(Resource.Id.loading).DisposeWith(ControlReferences.Value);
        }

        protected override void BindControls()
        {
            // The adapter takes its rows from ViewModel.ReplItems and builds each one through
            // CreateViewForModel.
            _listView.Bind(new ReactiveListAdapter<REPLItem>(ViewModel.ReplItems, CreateViewForModel))
                .DisposeWith(ControlBindings);

            //Bind done button click
            this.WhenAnyObservable(x => x.ViewModel.DoneCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => FragmentManager.PopBackStack())
                .DisposeWith(ControlBindings.Value);
        }

        /// <summary>
        /// Each row is a new ExternalReplCell built from the item, the host Activity and the list
        /// view.
        /// </summary>
        View CreateViewForModel(REPLItem viewModel, ViewGroup parent)
        {
            return new ExternalReplCell(viewModel, Activity, parent);
        }
    }
}
