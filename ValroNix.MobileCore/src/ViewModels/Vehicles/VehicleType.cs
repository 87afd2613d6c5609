/*
 * Represents a vehicle type by id and name, with an accept command that returns the instance and a
 * title-cased display name.
 */
using EightBot.BigBang.ViewModel;
using FluentValidation;
using Humanizer;
using ValroNix.MobileCore.Validators.Vehicles;
using ReactiveUI;
using System;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace ValroNix.MobileCore.ViewModels.Vehicles
{
	public class VehicleType : ViewModelBase<VehicleType>
	{
		#region Fields
		private int _vehicleTypeId;
		/// <summary>
		/// Starts empty rather than null, so ToString has text to transform before Name is set.
		/// </summary>
		private string _name = string.Empty;
		#endregion

		#region Constructors
		public VehicleType()
		{
		}
		#endregion

		#region Properties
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
		public string Name
		{
			get
			{
				return this._name;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref this._name, value);
			}
		}
		#endregion

		#region Commands
		public ReactiveCommand<VehicleType> AcceptCommand { get; private set; }
		#endregion

		#region Methods
		protected override void RegisterObservables()
		{
			AcceptCommand =
					ReactiveCommand.CreateAsyncTask<VehicleType>(
						async _ => await Task.FromResult(this));
		}

		public override string Title
		{
			get
			{
				return ToString();
			}
		}

		public override AbstractValidator<VehicleType> Validator
		{
			get
			{
				return null;
			}
		}

		public override string ToString()
		{
			// Humanizer title-cases the stored name, so "pickup truck" becomes "Pickup Truck".
			// Title returns this same text.
			return this.Name.Transform(To.TitleCase);
		}
		#endregion
	}
}
