/*
 * Holds a vehicle color as an id and a name, both marked [DataMember] for data-contract
 * serialization. It can be filled from a ColorModel through AutoMapper. AcceptCommand emits the
 * instance itself, so a picker can hand the chosen color to its subscribers.
 */
using AutoMapper;
using System.Threading.Tasks;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;
using System.Runtime.Serialization;
using ValroNix.MobileCore.ViewModels.RepairOperation;
using System.Reactive.Disposables;
using System;

namespace ValroNix.MobileCore.ViewModels.Vehicles
{
    public class VehicleColor : ViewModelBase<VehicleColor>
    {
        private int _id;
        [DataMember]
        public int Id
        {
            get { return _id; }
            set { this.RaiseAndSetIfChanged(ref _id, value); }
        }

        private string _name;
        [DataMember]
        public string Name
        {
            get { return _name; }
            set
            {
                this.RaiseAndSetIfChanged(ref _name, value);
            }
        }

        public override string Title
        {
            get { return string.Empty; }
        }
        public ReactiveCommand<VehicleColor> AcceptCommand { get; private set; }

        public override global::FluentValidation.AbstractValidator<VehicleColor> Validator
        {
            get
            {
                return null;
            }
        }

        public VehicleColor() { }

        /// <summary>
        /// Runs the parameterless constructor first, then copies the model's values into this
        /// instance. This needs an AutoMapper mapping from ColorModel to VehicleColor to be
        /// configured.
        /// </summary>
        public VehicleColor(ValroNix.Models.ColorModel model) : this()
        {
            Mapper.Map(model, this);
        }

        protected override void RegisterObservables()
        {
            // Does no work beyond emitting this instance as the command's result.
            AcceptCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(this));
        }
    }
}
