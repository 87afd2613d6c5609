/*
 * Groups vehicle panels under an id and a name, and keeps a list of open panels along with the
 * currently selected one. Initialize creates the empty list. RegisterObservables creates three
 * commands that only pass a panel on to their subscribers, and Title is the group name.
 */
using EightBot.BigBang.ViewModel;
using FluentValidation;
using Humanizer;
using ValroNix.MobileCore.Helpers;
using ReactiveUI;
using System;
using System.Reactive;
using System.Threading.Tasks;

namespace ValroNix.MobileCore.ViewModels.Vehicles
{
	public class VehiclePanelGroup: ViewModelBase<VehiclePanelGroup>
	{
		#region Fields
		private int _id;

		private string _name = string.Empty;

		private ReactiveList<VehiclePanel> _openVehiclePanels;

		private VehiclePanel _selectedVehiclePanel;
		#endregion

		#region Constructor
		public VehiclePanelGroup ( )
		{
		}
		#endregion

		#region Properties
		public int Id
		{
			get
			{
				return _id;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref this._id, value);
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref this._name, value);
			}
		}

		public ReactiveList<VehiclePanel> OpenVehiclePanels
		{
			get
			{
				return _openVehiclePanels;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref this._openVehiclePanels, value);
			}
		}

		public VehiclePanel SelectedVehiclePanel
		{
			get
			{
				return _selectedVehiclePanel;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref this._selectedVehiclePanel, value);
			}
		}

		public ReactiveCommand<VehiclePanel> VehiclePanelSelectedCommand { get; private set; }

		public ReactiveCommand<VehiclePanel> NoDamageCommand { get; private set; }

		public ReactiveCommand<VehiclePanel> ConventionalCommand { get; private set; }
		#endregion

		#region Methods
		protected override void Initialize ( )
		{
			base.Initialize();
			// Runs after base.Initialize, so OpenVehiclePanels starts as an empty list rather than
			// null.
			OpenVehiclePanels = new ReactiveList<VehiclePanel>();
		}

		/// <summary>
		///     Called to register observables for this instance
		/// </summary>
		protected override void RegisterObservables ( )
		{
			// Ignores its parameter and yields whatever SelectedVehiclePanel holds when it
			// executes, which may be null.
			VehiclePanelSelectedCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(SelectedVehiclePanel));
			// The parameter is cast with as, so anything that is not a VehiclePanel reaches
			// subscribers as null. ConventionalCommand behaves the same way.
			NoDamageCommand = ReactiveCommand.CreateAsyncTask(async panel => await Task.FromResult(panel as VehiclePanel));
			ConventionalCommand = ReactiveCommand.CreateAsyncTask(async panel => await Task.FromResult(panel as VehiclePanel));
		}

		public override string Title
		{
			get { return this.Name; }
		}

		public override AbstractValidator<VehiclePanelGroup> Validator
		{
			get
			{
				return null;
			}
		}
		#endregion
	}
}
