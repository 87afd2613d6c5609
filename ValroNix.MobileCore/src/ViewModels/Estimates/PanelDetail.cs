/*
 * Holds state for a panel-detail selection: the chosen string in SelectedPanelDetail, a
 * PanelDetails list, a title from shared string resources and a PanelDetailValidator exposed
 * through Validator. Both commands complete at once with true and do nothing else.
 */
using System;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using FluentValidation.Results;
using ValroNix.MobileCore.Validators.Estimates;
using ValroNix.MobileCore.ViewModels.RepairOperation;
using ValroNix.MobileCore.Extensions;
using ReactiveUI;
using Strings = ValroNix.MobileCore.Values.Strings;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
	public class PanelDetail : ViewModelBase<PanelDetail>
	{
		/// <summary>
		/// Created once per view model and returned by every Validator get, so the same validator
		/// instance is reused.
		/// </summary>
		private readonly PanelDetailValidator _panelDetailValidator = new PanelDetailValidator();
		private string _selectedVehicleType;

		public override AbstractValidator<PanelDetail> Validator {
			get { return _panelDetailValidator; }
		}

		public ReactiveList<string> PanelDetails { get; private set; }

		public string SelectedPanelDetail {
			get { return _selectedVehicleType; }
			// The value is stored in _selectedVehicleType, and change notification fires only when
			// the new string differs from the stored one.
			set { this.RaiseAndSetIfChanged(ref _selectedVehicleType, value); }
		}

		public override string Title {
			get { return Strings.PanelDetail_Title; }
		}

		public ReactiveCommand<bool> PanelDetailCommand { get; private set; }

		public ReactiveCommand<bool> NavigateBackCommand { get; private set; }

		protected override void RegisterObservables()
		{
			// Awaits an already-completed task, so executing either command simply yields true
			// with no side effects in this class.
			PanelDetailCommand = ReactiveCommand.CreateAsyncTask(async _ =>
			{
				var result = await Task.FromResult(true);

				return result;
			});

			NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ =>
			{
				var result = await Task.FromResult(true);

				return result;
			});
		}
	}
}
