/*
 * Android screen for attaching an estimate to a project and site. It builds its view model from an
 * estimate summary, fills a project spinner and a site list, and finishes through a Done menu
 * item. Controls are looked up in SetupUserInterface and wired in BindControls, and data is
 * reloaded on each resume. Before the view model's DoneCommand runs, Done asks the user to confirm
 * when the chosen project belongs to a different account than the estimate.
 */
using System;
using System.Reactive.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Enums;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Views;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.Values;
using ReactiveUI;
using System.Threading.Tasks;
using EightBot.BigBang.Droid.Extensions;
using ValroNix.Droid.AdapterViews.Sites;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.MobileCore.ViewModels.Sites;

namespace ValroNix.Droid.Fragments.Estimate
{
    public class EstimateListProjectSiteSelection : SupportFragmentBase<ValroNix.MobileCore.ViewModels.Estimates.EstimateListProjectSiteSelection>
    {
        Spinner _selectedProject;
        ListView _siteList;

        /// <summary>
        /// Wraps the given estimate summary in a new selection view model; that estimate is what
        /// Done later compares against the chosen project.
        /// </summary>
        public EstimateListProjectSiteSelection(ValroNix.MobileCore.ViewModels.Estimates.EstimateListSummary estimate)
        {
            ViewModel = new MobileCore.ViewModels.Estimates.EstimateListProjectSiteSelection(estimate);
        }

        /// <summary>
        /// Leaves ViewModel unset; Android calls the no-argument constructor when it re-creates a
        /// fragment.
        /// </summary>
        public EstimateListProjectSiteSelection()
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.EstimateListProjectSelectionLayout, null);

            base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Uses the activity's menu inflater to add the menu that holds the Done button to the
            // supplied menu.
            Activity.MenuInflater.Inflate(Resource.Menu.EstimateListProjectSelectionMenu, menu);

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Done is started without being awaited, so the handler reports the item as
                // handled at once while the confirmation dialog may still be open.
                case Resource.Id.option_button_done:
                    Done();
                    return true;

                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            Activity.ActionBar.Title = ViewModel.Title;

            // HasOptionsMenu is set on each resume, and a fragment's OnCreateOptionsMenu is only
            // called while it is true, which is how the Done item appears.
            HasOptionsMenu = true;

            // Runs on every resume, so the project and site lists are fetched again whenever the
            // screen returns to view.
            ViewModel.LoadCommand.Execute(null);
        }

        protected override void SetupUserInterface(View view)
        {
            _selectedProject = view.FindViewById<Spinner>(Resource.Id.project_selection_spinner);
            _siteList = view.FindViewById<ListView>(Resource.Id.site_selection_list);
        }

        protected override void BindControls()
        {
            //Assign the binding we do not want to dispose of whenever we dispose the fragment but
            //instead the view. We want it to dispose the binding whenever we reload the view so no
            //duplicate binding will be created associated with the view.

            _selectedProject.Bind(ViewModel.AvailableProjects,
                sp => ViewModel.ProjectSelectedCommand.Execute(sp),
                x => ViewModel != null && ViewModel.SelectedProject != null && ViewModel.SelectedProject.ProjectId == x.ProjectId,
                x => x.Name,
                "Select Project").DisposeWith(ControlBindings.Value);

            // Each site is shown as a SelectableSiteView row, built for that site and the parent
            // list.
            _siteList.Bind(new ReactiveListAdapter<Site>(ViewModel.AvailableProjectSites,
                (viewModel, parent) => new SelectableSiteView(viewModel, Activity, parent)));

            _siteList.Events().ItemClick.ObserveOn(RxApp.MainThreadScheduler).Subscribe(e =>
            {
                // The row position indexes straight into AvailableProjectSites; for example,
                // tapping the first row runs the ViewCommand of element 0.
                ViewModel.AvailableProjectSites[e.Position].ViewCommand.Execute(null);
            }).DisposeWith(ControlBindings.Value);

            //Allow re-binding the title of the activity when we navigate to this fragment.
            this
                .OneWayBind(ViewModel, vm => vm.Title, vc => vc.Activity.ActionBar.Title)
                .DisposeWith(ControlBindings.Value);

            //Set the references for navigation events
            this.WhenAnyObservable(vc => vc.ViewModel.NavigateBackCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => FragmentManager.PopBackStack())
                .DisposeWith(ControlBindings.Value);
        }

        /// <summary>
        /// Confirmation applies only when a project is selected and an estimate is present; if
        /// either is null, the check is skipped and DoneCommand runs at once.
        /// </summary>
        async Task Done()
        {
            if (ViewModel.SelectedProject != null && ViewModel.Estimate != null)
            {
                // Example: a project with AccountId 7 and an estimate with AccountId 3 differ, so
                // the ownership-transfer dialog is shown; equal ids skip it.
                if (ViewModel.SelectedProject.AccountId != ViewModel.Estimate.AccountId)
                {
                    // Execution continues to DoneCommand only if the dialog returns
                    // SecondaryButton; any other result returns early and DoneCommand is not run.
                    if (await ModalAlertDialog.ShowModalAlertViewAsync(Activity,
                        "Modifying Estimate Ownership",
                        $"This action will transfer ownership of this estimate ({ViewModel.Estimate.VehicleYear} {ViewModel.Estimate.VehicleMake} {ViewModel.Estimate.VehicleModel}) to the owner of this project.\n\nAre you sure you want to add the estimate to this project site?",
                        Strings.Common_Yes, null, Strings.Common_No) != SelectedModalAlertViewButton.SecondaryButton)
                        return;
                }
            }

            // Reached when no dialog was needed, or after the dialog returned SecondaryButton.
            ViewModel.DoneCommand.Execute(null);
        }
    }
}
