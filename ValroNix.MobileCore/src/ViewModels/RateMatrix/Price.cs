/*
 * Represents one price entry of a rate matrix, identified by its own id together with rate matrix,
 * severity, size and panel ids, and carrying a numeric Value. It can be built from a
 * RateMatrixPriceModel through AutoMapper, from another Price, or property by property.
 * AcceptCommand hands back the instance itself, so anything subscribing to the command receives
 * this Price when the command executes.
 */
using System;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using AutoMapper;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;
using ValroNix.MobileCore.Extensions;

namespace ValroNix.MobileCore.ViewModels.RateMatrix
{
    public class Price : ViewModelBase<Price>
    {
        private int _id;
        private int _rateMatrixId;
        private int _severityRateMatrixId;
        private string _severityRateMatrixField;
        private int _sizeRateMatrixId;
        private int _panelId;
        private double _value;

        [DataMember]
        public int Id
        {
            get { return _id; }
            set { this.RaiseAndSetIfChanged(ref _id, value); }
        }

        [DataMember]
        public int RateMatrixId
        {
            get { return _rateMatrixId; }
            set { this.RaiseAndSetIfChanged(ref _rateMatrixId, value); }
        }

        [DataMember]
        public int SeverityRateMatrixId
        {
            get { return _severityRateMatrixId; }
            set { this.RaiseAndSetIfChanged(ref _severityRateMatrixId, value); }
        }

        [DataMember]
        public string SeverityRateMatrixField
        {
            get { return _severityRateMatrixField; }
            set { this.RaiseAndSetIfChanged(ref _severityRateMatrixField, value); }
        }

        [DataMember]
        public int SizeRateMatrixId
        {
            get { return _sizeRateMatrixId; }
            set { this.RaiseAndSetIfChanged(ref _sizeRateMatrixId, value); }
        }

        [DataMember]
        public int PanelId
        {
            get { return _panelId; }
            set { this.RaiseAndSetIfChanged(ref _panelId, value); }
        }

        [DataMember]
        public double Value
        {
            get { return _value; }
            set { this.RaiseAndSetIfChanged(ref _value, value); }
        }

        public override string Title { get { return string.Empty; } }

        public override AbstractValidator<Price> Validator
        {
            get { return null; }
        }

        public ReactiveCommand<Price> AcceptCommand { get; private set; }

        public Price() : base() { }

        /// <summary>
        /// Runs the parameterless constructor before AutoMapper overwrites the properties with the
        /// model's values.
        /// </summary>
        public Price(ValroNix.Models.RateMatrixPriceModel model) : this()
        {
            Mapper.Map(model, this);
        }

        /// <summary>
        /// Chains to base() rather than this(), then passes other to the Remap extension.
        /// </summary>
        public Price(Price other) : base()
        {
            this.Remap(other);
        }

        protected override void RegisterObservables()
        {
            // The command ignores its parameter and completes at once with this instance.
            // Subscribers to AcceptCommand therefore receive the Price that owns the command.
            this.AcceptCommand = ReactiveCommand.CreateAsyncTask(async x =>
            {
                return await Task.FromResult(this);
            });
        }
    }
}
