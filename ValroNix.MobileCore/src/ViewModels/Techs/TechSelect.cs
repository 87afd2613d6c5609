/*
 * Lets the user pick a tech account from a searchable list. LoadAsync fetches techs, refills
 * TechAccounts in descending last-name order, and routes each account's AcceptCommand result into
 * NavigateToSelectEstimatesCommand. That command only echoes the account for subscribers.
 * FilteredTechAccounts re-filters whenever Filter changes, while TechAccountCount follows the
 * unfiltered TechAccounts.
 */
using ValroNix.MobileCore.ViewModels;
using System.Reactive.Linq;
using FluentValidation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using ReactiveUI;
using Splat;

namespace ValroNix.MobileCore.ViewModels.Techs
{
	public class TechSelect : ViewModelBase<TechSelect>
	{
		#region INotifyPropertyChanged
		string _filter = null;
		public string Filter {
			get { return _filter; }
			set { this.RaiseAndSetIfChanged(ref _filter, value); }
		}

		/// <summary>
		/// This counts all loaded techs, not the filtered subset, so it does not change as the user
		/// types.
		/// </summary>
		ObservableAsPropertyHelper<int> _techAccountCount;
		public int TechAccountCount {
			get { return _techAccountCount.Value; }
		}
		#endregion

		#region ReactiveList
		public ReactiveList<Account> TechAccounts { get; private set; }
		public IReactiveDerivedList<Account> FilteredTechAccounts { get; private set; }
		#endregion

		#region VIEWMODEL IMPLEMENTATION
		public override string Title {
			get {
				return "Select Tech";
			}
		}

		public override AbstractValidator<TechSelect> Validator {
			get {
				return null;
			}
		}
		#endregion

		#region COMMANDS
		public ReactiveCommand<bool> LoadCommand { get; private set; }

		public ReactiveCommand<Account> NavigateToSelectEstimatesCommand { get; private set; }
		#endregion

		public TechSelect ()
		{

		}
		protected override void Initialize()
		{
			TechAccounts = new ReactiveList<Account>();
			// Source order is kept (orderer null), and the predicate runs over every account again
			// on each Filter change.
			FilteredTechAccounts = TechAccounts.CreateDerivedCollection(
				x => x,
				x => {
					if (string.IsNullOrEmpty(Filter)) {
						return true;
					}

					// An account passes when any of five fields contains Filter, ignoring case;
					// null fields are skipped. For example, "555" matches a CellPhone containing
					// those digits.
					if ((x.FirstName != null && x.FirstName.Contains(Filter, StringComparison.OrdinalIgnoreCase))
					    || (x.LastName != null && x.LastName.Contains(Filter, StringComparison.OrdinalIgnoreCase))
					    || (x.CellPhone != null && x.CellPhone.Contains(Filter, StringComparison.OrdinalIgnoreCase))
					    || (x.OtherPhone != null && x.OtherPhone.Contains(Filter, StringComparison.OrdinalIgnoreCase))
					    || (x.EmailAddress != null && x.EmailAddress.Contains(Filter, StringComparison.OrdinalIgnoreCase))) {
						return true;
					}

					return false;
				},
				orderer: null,
				signalReset: this.WhenAnyValue(vm => vm.Filter)
			);
		}

		protected override void RegisterObservables()
		{
			LoadCommand = ReactiveCommand.CreateAsyncTask(async _ => {
				return await LoadAsync();
			});

			// The "as" cast turns a non-Account parameter into null rather than throwing.
			NavigateToSelectEstimatesCommand = ReactiveCommand.CreateAsyncTask(tech => Task.FromResult(tech as Account));
		
			// This reads TechAccounts, so Initialize must run before RegisterObservables, or it
			// throws on a null list.
			TechAccounts.CountChanged.ToProperty(this, vm => vm.TechAccountCount, out _techAccountCount, 0);
		}

		/// <summary>
		/// IsLoading covers the whole call and is cleared in finally. A null result returns false
		/// and keeps the existing list.
		/// </summary>
		protected async Task<bool> LoadAsync(CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				IsLoading = true;

				var items = await ValroNixRepository.Current.LoadTechs(CancellationToken);
				if (items == null)
					return false;

				using (TechAccounts.SuppressChangeNotifications())
				{
					TechAccounts.Clear();
					// Descending order puts last names later in the alphabet first, for example a
					// "Z" name ahead of an "A" name.
					TechAccounts.AddRange(
						from x in items
						orderby x.LastName descending
						select x
					);

					// Whatever any loaded account's AcceptCommand emits is passed to
					// NavigateToSelectEstimatesCommand. The subscription's lifetime is tied to
					// ViewModelBindings.
					Observable.Merge(TechAccounts.Select(e => e.AcceptCommand))
						.Subscribe(x => {
							NavigateToSelectEstimatesCommand.Execute(x);
						})
						.DisposeWith(ViewModelBindings.Value);
				}


				return true;
			}
			finally
			{
				IsLoading = false;
			}
		}
	}
}
