/*
 * Holds an RI operation's id, total price and list of RIItem parts; the model constructor copies a
 * RepairOperationRIModel onto this instance with AutoMapper.
 */
using AutoMapper;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;
using ValroNix.Models;

namespace ValroNix.MobileCore.ViewModels.RepairOperation
{
    /// <summary>
    /// A panel's RI operation with its parts.
    /// </summary>
    public class RI : ViewModelBase<RI>
    {
        private int _id;
        private double? _totalPrice;

        public int Id { get => _id; set => this.RaiseAndSetIfChanged(ref _id, value); }

        public ReactiveList<RIItem> Parts { get; private set; }

        /// <summary>
        /// Stored as set; nothing here adds up the parts' own TotalPrice values.
        /// </summary>
        public double? TotalPrice { get => _totalPrice; set => this.RaiseAndSetIfChanged(ref _totalPrice, value); }

        public override string Title => string.Empty;

        public override AbstractValidator<RI> Validator => null;

        public RI() { }

        public RI(RepairOperationRIModel model)
        {
            Mapper.Map(model, this);
        }

        protected override void Initialize()
        {
            // Parts starts empty rather than null.
            Parts = new ReactiveList<RIItem>();
        }
    }
}
