/*
 * Holds a vehicle make's id and name for selection lists. SelectCommand changes no state; it only
 * emits this instance, so subscribers receive the make that was picked.
 */
using System.Threading.Tasks;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;
using ValroNix.MobileCore.ViewModels.RepairOperation;

namespace ValroNix.MobileCore.ViewModels.Vehicles
{
	public class VehicleMake : ViewModelBase<VehicleMake>
	{
		private int _id;
		public int Id
		{
			get { return _id; }
			set { this.RaiseAndSetIfChanged(ref _id, value); }
		}

		private string _name;
		public string Name
		{
			get { return _name; }
			set { this.RaiseAndSetIfChanged(ref _name, value); }
		}

		public ReactiveCommand<VehicleMake> SelectCommand { get; private set; }  


		public override string Title
		{
			get { return string.Empty; }
		}

		public override global::FluentValidation.AbstractValidator<VehicleMake> Validator
		{
			get
			{
				return null;
			}
		}
        

		public VehicleMake() { }

        protected override void Initialize()
        {
            
        }
        
	    protected override void RegisterObservables()
		{
			// Wrapping this in a completed task lets a caller treat selection as an async command
			// result without doing any work.
			this.SelectCommand = ReactiveCommand.CreateAsyncTask(_ =>
			{
                return Task.FromResult(this);
			});
		}
	}
}
