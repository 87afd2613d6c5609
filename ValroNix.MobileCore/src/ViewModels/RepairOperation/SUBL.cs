/*
 * Holds a SUBL operation's id and total price only. The model constructor copies a
 * RepairOperationSUBLModel onto this instance with AutoMapper, and the parameterless one leaves Id
 * at 0 and TotalPrice null.
 */
using AutoMapper;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;
using ValroNix.Models;

namespace ValroNix.MobileCore.ViewModels.RepairOperation
{
    /// <summary>
    /// A panel's SUBL operation; its line is loaded and saved as a SUBLItem.
    /// </summary>
    public class SUBL : ViewModelBase<SUBL>
    {
        private int _id;
        private double? _totalPrice;

        public int Id { get => _id; set => this.RaiseAndSetIfChanged(ref _id, value); }

        /// <summary>
        /// Stored as set; nothing here derives it.
        /// </summary>
        public double? TotalPrice { get => _totalPrice; set => this.RaiseAndSetIfChanged(ref _totalPrice, value); }

        public override string Title => string.Empty;

        public override AbstractValidator<SUBL> Validator => null;

        public SUBL() { }

        public SUBL(RepairOperationSUBLModel model)
        {
            Mapper.Map(model, this);
        }
    }
}
