/*
 * Wraps one card-type string as a view model. Its title and string form are that string converted
 * to title case with Humanizer. It registers no observables and returns no validator.
 */
using ReactiveUI;
using FluentValidation;
using FluentValidation.Results;
using EightBot.BigBang.ViewModel;
using Humanizer;

namespace ValroNix.MobileCore.ViewModels.AccountPaymentInfo
{
    public class CreditCardType : ViewModelBase<CreditCardType>
    {
        private string _cardType;
        public string CardType
        {
            get { return _cardType; }
            set { this.RaiseAndSetIfChanged(ref _cardType, value); }
        }

        protected override void RegisterObservables()
        {
        }

        public override string Title { get { return ToString(); } }

        public override AbstractValidator<CreditCardType> Validator { get { return null; } }

        public override string ToString()
        {
            // Title calls this method, so a view's title and any list display show the same
            // title-cased text.
            return CardType.Transform(To.TitleCase);
        }
    }
}
