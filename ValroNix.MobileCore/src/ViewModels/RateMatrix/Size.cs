/*
 * Represents one size option of a rate matrix, holding an id, its rate matrix id and a name, each
 * raising a change notification when it changes. It can be filled from a RateMatrixSizeModel
 * through AutoMapper, from another Size, or property by property. Its AcceptCommand yields the
 * instance itself.
 */
using System;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using AutoMapper;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;
using ValroNix.MobileCore.Extensions;

namespace ValroNix.MobileCore.ViewModels.RateMatrix
{
    public class Size : ViewModelBase<Size>
    {
        private int id;
        private int rateMatrixId;
        private string name;

        [DataMember]
        public int Id
        {
            get { return id; }
            set { this.RaiseAndSetIfChanged(ref id, value); }
        }

        [DataMember]
        public int RateMatrixId
        {
            get { return rateMatrixId; }
            set { this.RaiseAndSetIfChanged(ref rateMatrixId, value); }
        }

        [DataMember]
        public string Name
        {
            get { return name; }
            set { this.RaiseAndSetIfChanged(ref name, value); }
        }


        public override string Title
        {
            get { return string.Empty; }
        }

        public override AbstractValidator<Size> Validator
        {
            get { return null; }
        }

        public ReactiveCommand<Size> AcceptCommand { get; private set; }

        public Size() : base() { }

        /// <summary>
        /// AutoMapper copies the model onto this instance after the parameterless constructor has
        /// run, so a map for RateMatrixSizeModel must be configured.
        /// </summary>
        public Size(ValroNix.Models.RateMatrixSizeModel model) : this()
        {
            Mapper.Map(model, this);
        }

        public Size(Size other) : base()
        {
            this.Remap(other);
        }

        protected override void RegisterObservables()
        {
            // Ignores its parameter and completes immediately with this Size for any subscribers.
            this.AcceptCommand = ReactiveCommand.CreateAsyncTask(async x =>
            {
                return await Task.FromResult(this);
            });
        }
    }
}
