/*
 * Shows contacts to pick from while adding or editing a project site user, using a view model
 * built from the parent add/edit view model. BindControls wires the title, the adapter, row
 * clicks, the spinner and back navigation, and ties each binding to ControlBindings. Every resume
 * reruns the load. A picked contact goes to the view model, and its NavigateBackCommand pops this
 * fragment.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Enums;
using ValroNix.MobileCore.ViewModels.ProjectSiteUsers;
using ReactiveUI;
using System.Reactive.Linq;
using EightBot.BigBang.Extensions;
using ValroNix.Droid.AdapterViews.Contacts;

namespace ValroNix.Droid.Fragments.ProjectSiteUsers
{
    public class SelectContactList : EightBot.BigBang.Droid.Fragments.SupportFragmentBase<MobileCore.ViewModels.ProjectSiteUsers.SelectContactList>
    {
        public SelectContactList(MobileCore.ViewModels.ProjectSiteUsers.AddEditProjectSiteUser parent) : base()
        {
            ViewModel = new MobileCore.ViewModels.ProjectSiteUsers.SelectContactList(parent);
        }

        /// <summary>
        /// Android re-creates fragments through a public parameterless constructor. This one
        /// assigns no ViewModel.
        /// </summary>
        public SelectContactList() : base()
        {
        }

        private ProgressBar ProgressBar;
        private ListView ContactList;
        private ReactiveListAdapter<MobileCore.ViewModels.Contacts.Contact> Adapter;
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The layout is inflated without a parent. The fragment shows this view, not whatever
            // the base call returns.
            var view = inflater.Inflate(Resource.Layout.ContactsListPage, null);
            base.OnCreateView(inflater, container, savedInstanceState);
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            HasOptionsMenu = true;

            // This runs on every resume, so the contact list reloads each time the fragment comes
            // back to the foreground.
            ViewModel.LoadCommand.Execute(null);
        }

        protected override void SetupUserInterface(View view)
        {
            ProgressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);
            ContactList = view.FindViewById<ListView>(Resource.Id.contactsList);
        }

        protected override void BindControls()
        {
            this.OneWayBind(ViewModel, vm => vm.Title, vc => vc.Activity.ActionBar.Title)
                .DisposeWith(ControlBindings.Value);

            // The adapter is kept in a field so the click handler can map a row position back to
            // its contact.
            ContactList.Bind(Adapter = new ReactiveListAdapter<MobileCore.ViewModels.Contacts.Contact>(ViewModel.AvailableContacts, (viewModel, parent) => new ContactView(viewModel, Activity, parent)))
                .DisposeWith(ControlBindings.Value);

            ContactList.Events()
                .ItemClick
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(
                    args =>
                        {
                            var item = Adapter[args.Position];
                            // Positions with no contact are ignored rather than passed to the view
                            // model.
                            if (item == null) { return; }

                            ViewModel.ContactSelectedCommand.Execute(item);
                        })
                .DisposeWith(ControlBindings.Value);
            
            this.WhenAnyObservable(vc => vc.ViewModel.NavigateBackCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                    {
                        // This is observed on the main thread because back-stack changes touch the
                        // UI.
                        FragmentManager.PopBackStack();
                    })
                .DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(vm => vm.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading => { ProgressBar.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone; })
                .DisposeWith(ControlBindings.Value);
        }
    }
}
