/*
 * Holds a vehicle model's id, owning make id, name and year, all with change notifications.
 * RegisterObservables builds SelectCommand, which emits this instance, and derives YearAndModel
 * from Year and Name. YearAndModel reads a helper that is set only in that method.
 */
using System.Threading.Tasks;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;
using ValroNix.MobileCore.ViewModels.RepairOperation;

namespace ValroNix.MobileCore.ViewModels.Vehicles
{
	public class VehicleModel : ViewModelBase<VehicleModel>
	{
		private int _id;
		public int Id
		{
			get { return _id; }
			set { this.RaiseAndSetIfChanged(ref _id, value); }
		}

		private int _vehicleMakeId;
		public int VehicleMakeId
		{
			get { return _vehicleMakeId; }
			set { this.RaiseAndSetIfChanged(ref _vehicleMakeId, value); }
		}

		private string _name;
		public string Name
		{
			get { return _name; }
			set { this.RaiseAndSetIfChanged(ref _name, value); }
		}

		private string _year;
        /// <summary>
        /// Kept as a string, so it is shown exactly as entered and not validated as a number.
        /// </summary>
        public string Year
		{
			get { return _year; }
			set { this.RaiseAndSetIfChanged(ref _year, value); }
		}

		private ObservableAsPropertyHelper<string> _yearAndModel;
		public string YearAndModel { get { return _yearAndModel.Value; } }

        public ReactiveCommand<VehicleModel> SelectCommand { get; private set; }


		public override string Title
		{
			get { return string.Empty; }
		}

		public override global::FluentValidation.AbstractValidator<VehicleModel> Validator
		{
			get
			{
				return null;
			}
		}

		public VehicleModel() { }

        protected override void Initialize()
        {

        }

        protected override void RegisterObservables()
        {
            this.SelectCommand = ReactiveCommand.CreateAsyncTask(_ =>
            {
                return Task.FromResult(this);
            });

			// Builds "year name". For example, Year "2015" and Name "Civic" give "2015 Civic". A
			// null part formats as empty, so a missing year gives " Civic". The helper starts at
			// string.Empty until the first value arrives.
			this.WhenAnyValue(vm => vm.Name, vm => vm.Year, (name, year) => string.Format("{0} {1}", year, name)).ToProperty(this, vm => vm.YearAndModel, out _yearAndModel, string.Empty);
        }
	}
}
