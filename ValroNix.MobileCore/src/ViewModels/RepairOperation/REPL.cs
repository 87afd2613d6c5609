/*
 * Holds a REPL operation's id, total price and list of REPLItem parts; the model constructor
 * copies a RepairOperationREPLModel onto this instance with AutoMapper.
 */
using AutoMapper;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;
using ValroNix.Models;

namespace ValroNix.MobileCore.ViewModels.RepairOperation
{
    /// <summary>
    /// A panel's REPL operation with its parts.
    /// </summary>
    public class REPL : ViewModelBase<REPL>
    {
        private int _id;
        private double? _totalPrice;

        public int Id { get => _id; set => this.RaiseAndSetIfChanged(ref _id, value); }

        public ReactiveList<REPLItem> Parts { get; private set; }

        /// <summary>
        /// Stored as set; nothing here adds up the parts' own TotalPrice values.
        /// </summary>
        public double? TotalPrice { get => _totalPrice; set => this.RaiseAndSetIfChanged(ref _totalPrice, value); }

        public override string Title => string.Empty;

        public override AbstractValidator<REPL> Validator => null;

        public REPL() { }

        public REPL(RepairOperationREPLModel model)
        {
            Mapper.Map(model, this);
        }

        protected override void Initialize()
        {
            // Parts starts empty rather than null.
            Parts = new ReactiveList<REPLItem>();
        }
    }
}
