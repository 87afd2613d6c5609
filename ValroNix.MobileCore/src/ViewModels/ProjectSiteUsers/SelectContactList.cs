/*
 * Shows the saved contacts sorted by last name so that one can be picked to fill in the parent
 * AddEditProjectSiteUser's invite. Load fills AvailableContacts from ValroNixRepository. Choosing
 * a contact copies its phone, email and names into Parent.ProjectSiteUserInvite and then runs
 * NavigateBackCommand. Back and NavigateBack only emit Unit; subscribers perform the navigation.
 */
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.Values;
using ReactiveUI;
using Strings = ValroNix.MobileCore.Values.Strings;

namespace ValroNix.MobileCore.ViewModels.ProjectSiteUsers
{
	public class SelectContactList : ViewModelBase<SelectContactList>
	{
		/// <summary>
		/// The screen whose ProjectSiteUserInvite receives the picked contact's details; may be
		/// null.
		/// </summary>
		private AddEditProjectSiteUser _parent;

		public AddEditProjectSiteUser Parent
		{
			get { return _parent; }
			set { this.RaiseAndSetIfChanged(ref _parent, value); }
		}

		public ReactiveList<Contacts.Contact> AvailableContacts { get; private set; }

		public override string Title
		{
			get { return Strings.SelectContactList_Title; }
		}
		public override AbstractValidator<SelectContactList> Validator
		{
			get { return null; }
		}

		public ReactiveCommand<bool> LoadCommand { get; private set; }
		public ReactiveCommand<Unit> BackCommand { get; private set; }
		public ReactiveCommand<Unit> ContactSelectedCommand { get; private set; }
		public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

		public SelectContactList(AddEditProjectSiteUser parent)
		{
			Parent = parent;
		}

		protected override void Initialize()
		{
			AvailableContacts = new ReactiveList<Contacts.Contact>();
		}

		protected override void RegisterObservables()
		{
			LoadCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await LoadAsync(new CancellationTokenSource().Token);
            });

			// Routes back navigation through NavigateBackCommand, so subscribers to that one
			// command handle both this command and contact selection.
			BackCommand = ReactiveCommand.CreateAsyncTask(async _ =>
			{
				NavigateBackCommand.Execute(null);

				return await Task.FromResult(Unit.Default);
            });

			// The parameter must be a Contacts.Contact; the cast throws for any other type.
			ContactSelectedCommand = ReactiveCommand.CreateAsyncTask(async contact =>
			{
				SelectContact((Contacts.Contact)contact);

				return await Task.FromResult(Unit.Default);
            });

			NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ =>
			{
				return await Task.FromResult(Unit.Default);
            });
		}

		/// <summary>
		/// A null result returns false. An empty result returns true and keeps the contacts already
		/// shown. Otherwise the list is replaced by the sorted contacts as a single reset.
		/// </summary>
		protected async Task<bool> LoadAsync(CancellationToken cancellationToken)
		{
			try
			{
				IsLoading = true;

				var contacts =
					await ValroNixRepository
						.Current.LoadContactsAsync(cancellationToken, reload: false);

				if (contacts == null)
				{
					return false;
				}

				if (contacts.Any())
				{
					var sortedContacts = await Task.Run(() => contacts.OrderBy(x => x.LastName).ToList());
					using (AvailableContacts.SuppressChangeNotifications())
					{
						AvailableContacts.Clear();
						AvailableContacts.AddRange(sortedContacts);
					}
				}

				return true;
			}
			finally
			{
				IsLoading = false;
			}
		}

		/// <summary>
		/// Without a parent, nothing is copied and no back navigation happens.
		/// </summary>
		protected void SelectContact(Contacts.Contact contact)
		{
			if(Parent == null)
			{
				return;
			}

			Parent.ProjectSiteUserInvite.CellPhone = contact.CellPhone;
			Parent.ProjectSiteUserInvite.Email = contact.EmailAddress;
			Parent.ProjectSiteUserInvite.FirstName = contact.FirstName;
			Parent.ProjectSiteUserInvite.LastName = contact.LastName;

			NavigateBackCommand.Execute(null);
		}
	}
}
