/*
 * Holds a RENTAREL operation's id and total price only. The model constructor copies a
 * RepairOperationRENTARELModel onto this instance with AutoMapper, and the parameterless one
 * leaves both at their defaults, 0 and null.
 */
using AutoMapper;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;
using ValroNix.Models;

namespace ValroNix.MobileCore.ViewModels.RepairOperation
{
    /// <summary>
    /// A panel's RENTAREL operation; its line is loaded and saved as a RENTARELItem.
    /// </summary>
    public class RENTAREL : ViewModelBase<RENTAREL>
    {
        private int _id;
        private double? _totalPrice;

        public int Id { get => _id; set => this.RaiseAndSetIfChanged(ref _id, value); }

        /// <summary>
        /// Null until set; nothing here derives it.
        /// </summary>
        public double? TotalPrice { get => _totalPrice; set => this.RaiseAndSetIfChanged(ref _totalPrice, value); }

        public override string Title => string.Empty;

        public override AbstractValidator<RENTAREL> Validator => null;

        public RENTAREL() { }

        public RENTAREL(RepairOperationRENTARELModel model)
        {
            Mapper.Map(model, this);
        }
    }
}
