/*
 * Shows five commission panel lists for one estimate and tech as pages in a ViewPager, with a
 * matching tab for each page in the activity's action bar. The view model is built from the
 * estimate, tech, estimate items, unavailable panels and starting page index. Once its five child
 * view models are all non-null, an adapter over them is bound to the pager. Tabs are added on
 * resume and removed on pause. Swiping selects the matching tab and records the page index in the
 * view model, and pressing back saves before navigating back.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Views;
using EightBot.BigBang.Droid.Enums;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Extensions;
using ValroNix.Droid.Adapters.Commissions;
using ValroNix.Droid.Extensions;
using ValroNix.MobileCore.ViewModels.Commissions;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.MobileCore.ViewModels.Techs;
using ValroNix.MobileCore.ViewModels.Vehicles;
using ReactiveUI;

namespace ValroNix.Droid.Fragments.Commissions
{
	public class CommissionPanelListContainer : SupportFragmentBase<MobileCore.ViewModels.Commissions.CommissionPanelListContainer>
	{
		#region Fields
		ViewPager _container;
		CommissionPanelListContainerAdapter _containerAdapter;
		ActionBar.Tab _rentarelTab, _replTab, _riTab, _convBodyTab, _convPaintTab;
		#endregion

		/// <summary>
		/// Builds the view model here; the page index defaults to the first page.
		/// </summary>
		public CommissionPanelListContainer(MobileCore.ViewModels.Estimates.Estimate estimate, CommissionTech tech, IEnumerable<EstimateItem> estimateItems, IEnumerable<TechAssignment> unavailablePanels, int selectedPageIndex = 0)
		{
			ViewModel = new MobileCore.ViewModels.Commissions.CommissionPanelListContainer(estimate, tech, estimateItems, unavailablePanels, selectedPageIndex);
		}

		public CommissionPanelListContainer() { }

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			Activity.MenuInflater.Inflate(Resource.Menu.CommissionListMenu, menu);
			base.OnCreateOptionsMenu(menu, inflater);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				// Only select-all is handled here; every other item falls through to the base
				// handling.
				case Resource.Id.SelectAllButton:
					ViewModel.SelectAllCommand.Execute(null);
					return true;
				default:
					return base.OnOptionsItemSelected(item);
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.FragmentCommissionPanelListContainer, null);
			base.OnCreateView(inflater, container, savedInstanceState);
			return view;
		}

		public override void OnResume()
		{
			base.OnResume();

			// Setup ActionBar for Tabs - VERY IMPORTANT
			Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
			// The action bar shows the tabs added below only while it is in Tabs navigation mode.
			Activity.ActionBar.NavigationMode = ActionBarNavigationMode.Tabs;

			// Tabs are added in title order 0 to 4, so a tab's position matches the pager position
			// used by the PageSelected handler. AvailablePageTitles must hold at least five
			// entries, or this indexing throws.
			_rentarelTab = _container.GetViewPageTab(Activity.ActionBar, ViewModel.AvailablePageTitles[0]);
			Activity.ActionBar.AddTab(_rentarelTab);

			_replTab = _container.GetViewPageTab(Activity.ActionBar, ViewModel.AvailablePageTitles[1]);
			Activity.ActionBar.AddTab(_replTab);

			_riTab = _container.GetViewPageTab(Activity.ActionBar, ViewModel.AvailablePageTitles[2]);
			Activity.ActionBar.AddTab(_riTab);

			_convBodyTab = _container.GetViewPageTab(Activity.ActionBar, ViewModel.AvailablePageTitles[3]);
			Activity.ActionBar.AddTab(_convBodyTab);

			_convPaintTab = _container.GetViewPageTab(Activity.ActionBar, ViewModel.AvailablePageTitles[4]);
			Activity.ActionBar.AddTab(_convPaintTab);

			HasOptionsMenu = true;

			this.NavigationDrawerEnabled(false);
		}


		public override void OnPause()
		{
			// This undoes the tab setup from OnResume, so that each resume starts from an empty
			// tab bar instead of adding duplicate tabs.
			Activity.ActionBar.RemoveAllTabs();
			Activity.ActionBar.NavigationMode = ActionBarNavigationMode.Standard;

			this.NavigationDrawerEnabled(true);
			base.OnPause();
		}

		public override void OnDetach()
		{
			// This leaves the activity's action bar in standard mode after the fragment detaches.
			Activity.ActionBar.NavigationMode = ActionBarNavigationMode.Standard;
			base.OnDetach();
		}

		public override async Task<NavigationAction> ProcessBackButtonPressed(NavigationDirection navigationDirection)
		{
			// The save is awaited first, so the navigate-back command runs only after the save
			// completes.
			await ViewModel.SaveCommand.ExecuteAsync();
			ViewModel.NavigateBackCommand.Execute(null);
			return await base.ProcessBackButtonPressed(navigationDirection);
		}

		protected override void SetupUserInterface(View view)
		{
			_container = view.FindViewById<ViewPager>(Resource.Id.PageContainer);
			// This keeps up to two pages on each side of the current one alive. From the middle
			// page of five, all five stay loaded.
			_container.OffscreenPageLimit = 2;
		}

		protected override void BindControls()
		{
            this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title)
                .DisposeWith(ControlBindings.Value);

            Observable.FromEventPattern<ViewPager.PageSelectedEventArgs>(
					      x => _container.PageSelected += x,
					      x => _container.PageSelected -= x)
					  .ObserveOn(RxApp.MainThreadScheduler)
					  .Subscribe(pattern =>
					  {
						  // The page position is used directly as the tab index, which relies on
						  // the tab order set in OnResume.
						  Activity.ActionBar.SelectTab(Activity.ActionBar.GetTabAt(pattern.EventArgs.Position));
						  ViewModel.SelectedPageIndex = pattern.EventArgs.Position;
					  })
					  .DisposeWith(ControlBindings.Value);

			// This fires whenever any of the five child view models changes. The Where filter lets
			// it through only when all five are set, and each pass creates and binds a fresh
			// adapter.
			this.WhenAnyValue(vc => vc.ViewModel.RentarelViewModel,
							  vc => vc.ViewModel.RiViewModel,
							  vc => vc.ViewModel.ReplViewModel,
							  vc => vc.ViewModel.ConvBodyViewModel,
							  vc => vc.ViewModel.ConvPaintViewModel)
				  .Where(x => x.Item1 != null && x.Item2 != null && x.Item3 != null && x.Item4 != null && x.Item5 != null)
				  .ObserveOn(RxApp.MainThreadScheduler)
				  .Subscribe(_ =>
				  {
					  _container.Bind(_containerAdapter = new CommissionPanelListContainerAdapter(ViewModel.RentarelViewModel,
																								  ViewModel.RiViewModel,
																								  ViewModel.ReplViewModel,
																								  ViewModel.ConvBodyViewModel,
																								  ViewModel.ConvPaintViewModel,
																								  ChildFragmentManager))
						  .DisposeWith(ControlBindings.Value);
				  })
				  .DisposeWith(ControlBindings.Value);

			// LoadCommand runs each time Tech takes a non-null value, including a value already
			// set when binding starts.
			this.WhenAnyValue(vm => vm.ViewModel.Tech)
				.Where(tech => tech != null)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(tech => ViewModel.LoadCommand.Execute(null))
				.DisposeWith(ControlBindings.Value);
		}

    }
}
