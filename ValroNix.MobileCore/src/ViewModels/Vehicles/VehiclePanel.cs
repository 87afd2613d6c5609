/*
 * Models a single vehicle panel whose serializable identity, location, section, ordering and
 * operation fields each raise change notifications. Two display strings are built on demand from
 * the optional location type, the optional section type and the panel name. FullName uses GetName
 * for the location, while ToString and Title use Abbreviation. RegisterObservables creates an
 * accept command that returns the panel, and derives VehiclePanelType from the Location of the
 * assigned PanelLocation.
 */
namespace ValroNix.MobileCore.ViewModels.Vehicles
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.Serialization;
	using System.Threading.Tasks;

	using EightBot.BigBang.ViewModel;

	using FluentValidation;

	using Humanizer;

	using Models;

	using MobileCore.Helpers;
	using ValroNix.MobileCore.Extensions;

	using ReactiveUI;


	using System.Reactive;
	using System.Reactive.Linq;

	public class VehiclePanel : ViewModelBase<VehiclePanel>
	{
		#region Fields
		private string _vehiclePanelName = string.Empty;

		private string _vehiclePanelDescription = string.Empty;

		private int _vehiclePanelId;

		private int _vehicleTypeId;

		private int _panelId;

		private int? _panelLocationId;

		private PanelLocationType? _panelLocationType;

		private int? panelSectionId;

		private PanelSectionType? panelSectionType;

		private PanelLocation _panelLocation;

		private int _order;

		private bool? _hasOperation;

		private string _fullName;

		/// <summary>
		/// Assigned in RegisterObservables; VehiclePanelType reads its Value.
		/// </summary>
		protected ObservableAsPropertyHelper<PanelLocationType?> _vehiclePanelType;

		#endregion

		#region Properties

		[DataMember]
		public int VehiclePanelId
		{
			get
			{
				return this._vehiclePanelId;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref this._vehiclePanelId, value);
			}
		}

		[DataMember]
		public int VehicleTypeId
		{
			get
			{
				return this._vehicleTypeId;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref this._vehicleTypeId, value);
			}
		}

		[DataMember]
		public string VehiclePanelName
		{
			get
			{
				return this._vehiclePanelName;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref this._vehiclePanelName, value);
			}
		}

		[DataMember]
		public string VehiclePanelDescription
		{
			get
			{
				return this._vehiclePanelDescription;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref this._vehiclePanelDescription, value);
			}
		}

		[DataMember]
		public int PanelId
		{
			get
			{
				return this._panelId;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref this._panelId, value);
			}
		}

		[DataMember]
		public int? PanelLocationId
		{
			get
			{
				return this._panelLocationId;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref this._panelLocationId, value);
			}
		}

		[DataMember]
		public PanelLocationType? PanelLocationType
		{
			get
			{
				return this._panelLocationType;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref this._panelLocationType, value);
			}
		}

		[DataMember]
		public int? PanelSectionId
		{
			get
			{
				return this.panelSectionId;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref this.panelSectionId, value);
			}
		}

		[DataMember]
		public PanelSectionType? PanelSectionType
		{
			get
			{
				return this.panelSectionType;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref this.panelSectionType, value);
			}
		}

		[DataMember]
		public PanelLocation PanelLocation
		{
			get
			{
				return this._panelLocation;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref this._panelLocation, value);
			}
		}

		[DataMember]
		public int Order
		{
			get
			{
				return this._order;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref this._order, value);
			}
		}

		[DataMember]
		public bool? HasOperation
		{
			get
			{
				return this._hasOperation;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref this._hasOperation, value);
			}
		}

		public string FullName
		{
			get
			{
				// Computed on every read and not change-notified, so bindings are not told when
				// its inputs change. Unset optional types are skipped, so with only a section type
				// set, the result is that section followed by the panel name.
				List<string> fullName = new List<string>();
				if (PanelLocationType.HasValue)
				{
					fullName.Add(PanelLocationType.GetName());
				}

				if (PanelSectionType.HasValue)
				{
					fullName.Add(PanelSectionType.ToString());
				}

				// The name is always appended, and if it is empty, Trim removes the trailing
				// space.
				fullName.Add(VehiclePanelName);

				return string.Join(" ", fullName).Trim();
			}
		}

		#endregion

		#region Commands
		public ReactiveCommand<VehiclePanel> AcceptCommand { get; private set; }
		#endregion

		#region Constructors

		public VehiclePanel()
		{
		}
		#endregion

		#region Overrides

		protected override void RegisterObservables()
		{
			// Completes with this panel, so a subscriber to the command receives the accepted
			// instance.
			this.AcceptCommand =
					ReactiveCommand.CreateAsyncTask<VehiclePanel>(
						async _ => await Task.FromResult(this));

			// Null panel locations and ones without a Location are filtered out, so clearing
			// PanelLocation keeps the last type rather than resetting it. The value stays null
			// until a location with a type arrives.
			this._vehiclePanelType = this.WhenAnyValue(vm => vm.PanelLocation)
									  .Where(pl => pl != null && pl.Location.HasValue)
									  .Select(pl => pl.Location)
									  .ToProperty(this, vm => vm.VehiclePanelType, (PanelLocationType?)null);


		}

		public override string Title
		{
			get
			{
				// Title mirrors ToString, so it shows the abbreviated location form.
				return this.ToString();
			}
		}

		public PanelLocationType? VehiclePanelType => this._vehiclePanelType.Value;

		public override AbstractValidator<VehiclePanel> Validator
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Built the same way as FullName, but uses Abbreviation for the location type to give a
		/// shorter label.
		/// </summary>
		public override string ToString()
		{
			List<string> toStringForList = new List<string>();
			if (PanelLocationType.HasValue)
			{
				toStringForList.Add(PanelLocationType.Abbreviation());
			}

			if (PanelSectionType.HasValue)
			{
				toStringForList.Add(PanelSectionType.ToString());
			}

			toStringForList.Add(VehiclePanelName);

			return string.Join(" ", toStringForList).Trim();
		}
		#endregion
	}
}
