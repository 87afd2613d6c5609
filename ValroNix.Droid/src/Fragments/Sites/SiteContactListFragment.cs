/*
 * Shows the contacts attached to one site in a list, reloads them each time the fragment resumes,
 * and lets the user add, open, remove and save them. The view model is built from the project and
 * site ids. BindControls ties the view model's contact collection, loading flag and commands to
 * the list, the progress bar and the empty-list text. The add menu item only executes the select
 * command. The move to the selection fragment happens in the subscription to that command, and
 * tapping an item hands its contact to the edit screen.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Android.OS;
using Android.Views;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Views;
using Android.Widget;
using ValroNix.MobileCore.ViewModels.Sites;
using ReactiveUI;
using EightBot.BigBang.Droid.Fragments;
using ValroNix.Droid.Fragments.Contacts;
using EightBot.BigBang.Extensions;

namespace ValroNix.Droid.Fragments.Sites
{
	public class SiteContactListFragment : SupportFragmentBase<SiteContactListViewModel>
	{
		ListView _list;
		ProgressBar _progressBar;
		TextView _listBackground;
		ReactiveListAdapter<SiteContactViewModel> _listAdapter;
		SiteContactsSelectionListFragment ContactList;

		public SiteContactListFragment (int projectId, int siteId) : base()
		{
			ViewModel = new SiteContactListViewModel (projectId, siteId);
		}

		protected override void SetupUserInterface (View view)
		{
            _list = view.FindViewById<ListView>(Resource.Id.list_site_contact).DisposeWith(ControlReferences);
            _progressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar_site_contact).DisposeWith(ControlReferences);
            _listBackground = view.FindViewById<TextView>(Resource.Id.txt_content).DisposeWith(ControlReferences);
		}

        public override void OnResume ()
		{
			base.OnResume ();
			HasOptionsMenu = true;
			// Runs on every resume, so coming back from the selection or edit screen reloads the
			// list.
			ViewModel.LoadContactsCommand.Execute (null);
		}

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.ListView_Site_Contact, null);
		    
            base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

		protected override void BindControls()
		{
			// Shows the background text when the collection is empty and hides it otherwise, but
			// it updates only when the collection reports a change.
			this.WhenAnyObservable (x => x.ViewModel.AllContacts.Changed)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(_ => _listBackground.Visibility = ViewModel
					.AllContacts.Any() ? ViewStates.Gone : ViewStates.Visible);

		    this.WhenAnyValue(x => x.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
		        .Subscribe(isLoading =>
		    {
				_progressBar.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
            })
            .DisposeWith(ControlBindings);

			// Each row is a SiteContactView built from its contact view model. The adapter is kept
			// in a field so the click handlers can look items up by position.
			_list
				.Bind
				(_listAdapter = new ReactiveListAdapter<SiteContactViewModel>
					(ViewModel.AllContacts, 
						(viewModel, parent) => new AdapterViews.Site.SiteContactView (viewModel, this.Activity, parent)))
				.DisposeWith (ControlBindings);

			// Fires each time SelectContactCommand executes, including from the add menu item, and
			// opens the selection fragment with the site's current contact ids.
			this.WhenAnyObservable(x => x.ViewModel.SelectContactCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(_ =>
			{
				this.SwitchToFragment(
					ContactList = new SiteContactsSelectionListFragment(ViewModel.ProjectId, ViewModel.SiteId, ViewModel.ContactsIds)
				);
			})
			.DisposeWith(ControlBindings);

			_list.Events().ItemClick
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(args =>
			{
				var item = _listAdapter[args.Position];

				// Stores the tapped contact and its project and site ids under string keys, with
				// navigateBackToSite set to false, before switching to the edit fragment.
				this.SavePassingObject("currentContact", item.Contact);
				this.SavePassingObject("navigateBackToSite", false);
				this.SavePassingObject("projectId", ViewModel.ProjectId);
				this.SavePassingObject("siteId", ViewModel.SiteId);
				this.SwitchToFragment(new EditContact());
			})
			.DisposeWith(ControlBindings);

			_list.Events().ItemLongClick
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(async args => 
                {
					var contact = _listAdapter[args.Position];
					// A null entry at that position ends the handler without showing a menu.
					if (contact == null) 
                        return;

					using (var popupMenu = new PopupMenu(Activity, args.View))
					{
						popupMenu.Inflate(Resource.Menu.cut_only);
                        
						// Waits for the user's choice while the popup menu stays inside the using
						// block. A null result returns without changes, and only the cut item is
						// acted on.
						var result = await ModalPopupMenu.ShowModalPopupMenuAsync (Activity, popupMenu);
						if (result == null)
							return;

						switch (result.ItemId)
						{
						    case Resource.Id.menu_cut:
								ViewModel.RemoveCommand.Execute (contact);
						        break;
						}
					}
				})
            .DisposeWith(ControlBindings);
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			Activity.MenuInflater.Inflate(Resource.Menu.save_new, menu);
            base.OnCreateOptionsMenu(menu, inflater);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch(item.ItemId)
			{
			    case Resource.Id.menu_add:
					// Only executes the command; the navigation is done by the
					// SelectContactCommand subscription in BindControls.
					ViewModel.SelectContactCommand.Execute (null);
			        return true;
			    case Resource.Id.menu_save:
					ViewModel.SaveContactsCommand.Execute (null);
                    return true;
			    default:
                    return base.OnOptionsItemSelected(item);
			}
		}
	}
}
