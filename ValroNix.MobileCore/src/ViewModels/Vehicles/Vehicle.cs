/*
 * Holds an editable vehicle record whose properties raise change notifications, and derives two
 * read-only values from it. RegisterObservables builds Title from the make, model, year and
 * vehicle type text. It builds IsValid by running the VehicleValidator over the whole instance
 * whenever any of eleven watched properties changes. ResetFields clears most identifying fields,
 * and because each setter notifies, both derived values recompute after a reset.
 */
namespace ValroNix.MobileCore.ViewModels.Vehicles
{
	using System;


	using EightBot.BigBang.ViewModel;

	using FluentValidation;

	using Humanizer;

	using Microsoft.AppCenter.Analytics;

	using ValroNix.MobileCore.Extensions;
	using ValroNix.MobileCore.Helpers;
	using ValroNix.MobileCore.Validators.Vehicles;

	using ReactiveUI;

	public class Vehicle : ViewModelBase<Vehicle>
	{
		#region Fields
		private string _color = string.Empty;

		private int _vehicleId;

		private int _vehicleTypeId;

		private string _vin;

		private string _year;

		private string _make;

		private string _model;

		private string _plate;

		private string _stock;

		private string _jobNumber;

		private string _vehicleTypeField;

		private string _state;

		private double? _mileage;

		/// <summary>
		/// One validator instance per vehicle, exposed through Validator and used by the IsValid
		/// pipeline.
		/// </summary>
		private readonly VehicleValidator _createNewVehicleValidator = new VehicleValidator();
		#endregion

		#region Constructors
		public Vehicle()
		{
		}
		#endregion

		#region Properties
		/// <summary>
		/// Assigned in RegisterObservables; Title reads its Value.
		/// </summary>
		protected ObservableAsPropertyHelper<string> _title;

		public override AbstractValidator<Vehicle> Validator
		{
			get
			{
				return this._createNewVehicleValidator;
			}
		}

		public override string Title
		{
			get
			{
				return this._title.Value;
			}
		}

		public int VehicleId
		{
			get
			{
				return this._vehicleId;
			}

			set
			{
				this.RaiseAndSetIfChanged(ref this._vehicleId, value);
			}
		}

		public string Vin
		{
			get
			{
				return this._vin;
			}

			set
			{
				this.RaiseAndSetIfChanged(ref this._vin, value);
			}
		}

		public string Year
		{
			get
			{
				return this._year;
			}

			set
			{
				this.RaiseAndSetIfChanged(ref this._year, value);
			}
		}

		public string Make
		{
			get
			{
				return this._make;
			}

			set
			{
				this.RaiseAndSetIfChanged(ref this._make, value);
			}
		}

		public string Model
		{
			get
			{
				return this._model;
			}

			set
			{
				this.RaiseAndSetIfChanged(ref this._model, value);
			}
		}

		public string Color
		{
			get
			{
				return this._color;
			}

			set
			{
				this.RaiseAndSetIfChanged(ref this._color, value);
			}
		}

		public string Plate
		{
			get
			{
				return this._plate;
			}

			set
			{
				this.RaiseAndSetIfChanged(ref this._plate, value);
			}
		}

		public string Stock
		{
			get
			{
				return this._stock;
			}

			set
			{
				this.RaiseAndSetIfChanged(ref this._stock, value);
			}
		}

		public string JobNumber
		{
			get
			{
				return this._jobNumber;
			}

			set
			{
				this.RaiseAndSetIfChanged(ref this._jobNumber, value);
			}
		}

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

		public string VehicleTypeField
		{
			get
			{
				return this._vehicleTypeField;
			}

			set
			{
				this.RaiseAndSetIfChanged(ref this._vehicleTypeField, value);
			}
		}

		public string State
		{
			get
			{
				return this._state;
			}

			set
			{
				this.RaiseAndSetIfChanged(ref this._state, value);
			}
		}

		public double? Mileage
		{
			get
			{
				return this._mileage;
			}

			set
			{
				this.RaiseAndSetIfChanged(ref this._mileage, value);
			}
		}
		#endregion

		#region Methods
		protected override void RegisterObservables()
		{
			// Traced: Year 2019, Make Ford and Model F150 give "19 Ford F150", and Ford with no
			// model gives "19 Ford". A model without a make gives an empty string. With neither
			// make nor model and vehicle type text Sedan, the result is "<Sedan>"; with no type
			// text either, it is empty.
			this._title = this.WhenAnyValue(ma => ma.Make,
											mo => mo.Model,
											y => y.Year,
											vt => vt.VehicleTypeField,
											(ma, mo, y, vt) =>
												{
													if (!string.IsNullOrEmpty(ma) || !string.IsNullOrEmpty(mo)
														|| string.IsNullOrEmpty(vt))
													{
														if (string.IsNullOrEmpty(ma) || string.IsNullOrEmpty(mo))
														{
															if (string.IsNullOrEmpty(ma))
															{
																return string.Empty;
															}
															return
																string.Format(
																	"{0} {1}",
																	string.IsNullOrEmpty(y) || y.Length <= 2
																		? y
																		: y.Substring(y.Length - 2, 2),
																	ma).Trim();
														}

														return
															string.Format(
																"{0} {1} {2}",
																string.IsNullOrEmpty(y) || y.Length <= 2
																	? y
																	: y.Substring(y.Length - 2, 2),
																ma,
																mo).Trim();
													}

												return string.Format("<{0}>", vt);
											})
									.ToProperty(this, vm => vm.Title);

			// Only these properties trigger revalidation, so changing VehicleTypeId alone does not
			// recompute IsValid. The value is seeded with false.
			this._isValid = this.WhenAnyValue(v => v.Vin,
											  vy => vy.Year,
											  vm => vm.Make,
											  vmo => vmo.Model,
											  vc => vc.Color,
											  vp => vp.Plate,
											  vs => vs.Stock,
											  vjn => vjn.JobNumber,
											  vm => vm.State,
											  vm => vm.Mileage,
											  l => l.IsLoading,
											  (v, vy, vm, vmo, vc, vp, vs, vjn, st, mi, isLoading) =>
												  {
													  // While IsLoading is true, the vehicle is reported
													  // invalid without running the validator.
													  return !isLoading ? this.Validator.Validate(this).IsValid : false;
												  })
							.ToProperty(this, v => v.IsValid, false);
		}

		/// <summary>
		/// Color, Stock, JobNumber and the vehicle type fields keep their values. Mileage becomes 0
		/// rather than null.
		/// </summary>
		public void ResetFields()
		{
			Vin = string.Empty;
			Year = string.Empty;
			Make = string.Empty;
			Model = string.Empty;
			Plate = string.Empty;
			State = string.Empty;
			Mileage = 0;
		}
		#endregion
	}
}
