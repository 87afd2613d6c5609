/*
 * Holds an Add operation's id, its total price and the add-ons chosen on it; the model constructor
 * copies a RepairOperationAddModel onto this instance with AutoMapper.
 */
using AutoMapper;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;
using ValroNix.Models;

namespace ValroNix.MobileCore.ViewModels.RepairOperation
{
    /// <summary>
    /// A panel's Add operation (industry-standard add-ons) with the add-ons chosen on it.
    /// </summary>
    public class Add : ViewModelBase<Add>
    {
        private int _addId;
        private double? _totalPrice;

        public int AddId { get => _addId; set => this.RaiseAndSetIfChanged(ref _addId, value); }

        public ReactiveList<AddOn> RateMatrixAddOns { get; private set; }

        /// <summary>
        /// Stored as set; nothing in this class sums the add-ons into it.
        /// </summary>
        public double? TotalPrice { get => _totalPrice; set => this.RaiseAndSetIfChanged(ref _totalPrice, value); }

        public override string Title => string.Empty;

        public override AbstractValidator<Add> Validator => null;

        public Add() { }

        public Add(RepairOperationAddModel model)
        {
            // Mapper.Map(source, destination) fills this existing object instead of creating a new
            // one.
            Mapper.Map(model, this);
        }

        protected override void Initialize()
        {
            RateMatrixAddOns = new ReactiveList<AddOn>();
        }
    }
}
