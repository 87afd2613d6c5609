/*
 * Android screen that lets the user narrow an estimate list by project and by one or more sites,
 * driven by a filter view model. The layout is inflated in OnCreateView, its controls are looked
 * up in SetupUserInterface and wired to the view model in BindControls, and every subscription
 * made there is added to ControlBindings so they are disposed together. Each resume reloads the
 * view model's data. Back navigation is held until the view model's input validation passes, and
 * an alert is shown when the view model reports invalid input.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Enums;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Interfaces;
using EightBot.BigBang.Droid.Views;
using EightBot.BigBang.Extensions;
using ValroNix.Droid.AdapterViews.Sites;
using ValroNix.MobileCore.Values;
using ReactiveUI;
using System.Threading.Tasks;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.MobileCore.ViewModels.Sites;

namespace ValroNix.Droid.Fragments.Estimate
{
    public class EstimateListProjectSiteFilter : SupportFragmentBase<ValroNix.MobileCore.ViewModels.Estimates.EstimateListProjectSiteFilter>, IFragmentNavigatingBack
    {
        Spinner _selectedProject;
        ListView _siteList;
        ProgressBar _loading;

        /// <summary>
        /// Uses the supplied filter view model, or builds a new one with true when none is passed,
        /// so ViewModel is set before any binding runs.
        /// </summary>
        public EstimateListProjectSiteFilter(ValroNix.MobileCore.ViewModels.Estimates.EstimateListProjectSiteFilter filter = null)
        {
            ViewModel = filter ?? new MobileCore.ViewModels.Estimates.EstimateListProjectSiteFilter(true);
        }

        /// <summary>
        /// A call with no arguments resolves to this overload rather than the optional-parameter
        /// one, so ViewModel stays unset here; Android uses the no-argument constructor when it
        /// re-creates a fragment.
        /// </summary>
        public EstimateListProjectSiteFilter()
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.EstimateListProjectSiteFilterLayout, null);

            // The base result is discarded; the freshly inflated layout is what gets returned and
            // shown.
            base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

        /// <summary>
        /// Returning Cancel keeps the user on this screen while the view model rejects the current
        /// selection; Continue lets the back navigation go ahead.
        /// </summary>
        public override Task<NavigationAction> ProcessBackButtonPressed(NavigationDirection navigationDirection)
        {
            if(!ViewModel.ValidateInput())
            {
                return Task.FromResult(NavigationAction.Cancel);
            }

            return Task.FromResult(NavigationAction.Continue);
        }

        public override void OnResume()
        {
            base.OnResume();

            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            Activity.ActionBar.Title = ViewModel.Title;

            HasOptionsMenu = true;

            // Runs on every resume, not only the first, so projects and sites are fetched again
            // each time the screen comes back into view.
            ViewModel.LoadCommand.Execute(null);
        }

        protected override void SetupUserInterface(View view)
        {
            _loading = view.FindViewById<ProgressBar>(Resource.Id.site_selection_filter_loading);
            _selectedProject = view.FindViewById<Spinner>(Resource.Id.site_selection_filter_project_selection);
            _siteList = view.FindViewById<ListView>(Resource.Id.site_selection_filter_site_selection);
        }

        protected override void BindControls()
        {
            //Assign the binding we do not want to dispose of whenever we dispose the fragment but
            //instead the view. We want it to dispose the binding whenever we reload the view so no
            //duplicate binding will be created associated with the view.
            this.WhenAnyValue(vc => vc.ViewModel.IsLoading)
                .Subscribe(isLoading =>
                {
                    // Runs on each IsLoading change, both when loading starts and when it ends, so
                    // the keyboard is dismissed either way.
                    Utilities.DismissKeyboard(this);

                    _loading.Visibility = isLoading ? ViewStates.Visible: ViewStates.Gone;
                })
                .DisposeWith(ControlBindings.Value);

            // The selection predicate marks the project whose ProjectId equals the filter's
            // ProjectId; a null entry never matches, so it is never shown as selected. Picking an
            // item passes it to ProjectSelectedCommand.
            _selectedProject.Bind(ViewModel.AvailableProjects, 
                sp => ViewModel.ProjectSelectedCommand.Execute(sp),
                x => x != null ? ViewModel.ProjectFilter.ProjectId == x.ProjectId : false,
                x=>x.Name).DisposeWith(ControlBindings.Value);

            _siteList.Bind(new ReactiveListAdapter<Site>(ViewModel.AvailableProjectSites,
                (viewModel, parent) => new SelectableSiteView(viewModel, Activity, parent))).DisposeWith(ControlBindings.Value);

            // The click position indexes straight into AvailableProjectSites, which relies on the
            // list showing sites in that collection's order; for example, tapping the third row
            // runs the ViewCommand of element 2.
            _siteList.Events().ItemClick.ObserveOn(RxApp.MainThreadScheduler).Subscribe(e =>
            {
                ViewModel.AvailableProjectSites[e.Position].ViewCommand.Execute(null);
            }).DisposeWith(ControlBindings.Value);

            //Allow re-binding the title of the activity when we navigate to this fragment.
            this
                .OneWayBind(ViewModel, vm => vm.Title, vc => vc.Activity.ActionBar.Title)
                .DisposeWith(ControlBindings.Value);

            //Set the references for when we navigate back from this fragment
            this
                .WhenAnyObservable(vc => vc.ViewModel.NavigateBackCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => FragmentManager.PopBackStack())
                .DisposeWith(ControlBindings.Value);

            //Tell the user they need to select stuff in order to continue.
            this
                .WhenAnyObservable(vc => vc.ViewModel.InvalidInputCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async _ => await ModalAlertDialog.ShowModalAlertViewAsync(Activity, "Error", "Please select one or more sites.", "OK"))
                .DisposeWith(ControlBindings.Value);
        }
    }
}
