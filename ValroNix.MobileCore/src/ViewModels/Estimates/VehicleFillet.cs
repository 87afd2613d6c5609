/*
 * Holds state for a vehicle fillet screen: a selected panel typed as object, a title from shared
 * string resources and a VehicleFilletValidator exposed through Validator. Neither command does
 * work of its own; each completes at once with true.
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
	public class VehicleFillet : ViewModelBase<VehicleFillet>
	{
		/// <summary>
		/// Created once and returned by every Validator get.
		/// </summary>
		private readonly VehicleFilletValidator _vehicleFilletValidator = new VehicleFilletValidator();
		private object _selectedVehiclePanel;

		public override AbstractValidator<VehicleFillet> Validator {
			get { return _vehicleFilletValidator; }
		}

		public object SelectedVehiclePanel {
			get { return _selectedVehiclePanel; }
			// Accepts any object; change notification is raised only when the new value differs
			// from the stored one.
			set { this.RaiseAndSetIfChanged(ref _selectedVehiclePanel, value); }
		}

		public override string Title {
			get { return Strings.VehicleFillet_Title; }
		}

		public ReactiveCommand<bool> VehiclePanelCommand { get; private set; }

		public ReactiveCommand<bool> NavigateBackCommand { get; private set; }

		protected override void RegisterObservables()
		{
			// Awaits an already-completed task, so executing either command yields true with no
			// side effects in this class.
			VehiclePanelCommand = ReactiveCommand.CreateAsyncTask(async _ =>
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
