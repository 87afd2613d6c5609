/*
 * FluentValidation validator for Quote; its constructor registers no rules, so any instance
 * validates without failures.
 */
using FluentValidation;
using ValroNix.MobileCore.Constants;
using ValroNix.MobileCore.Exceptions;
using ValroNix.MobileCore.ViewModels.Quotes;

namespace ValroNix.MobileCore.Validators.Quotes
{
    internal class QuoteValidator : AbstractValidator<Quote>
    {
        public QuoteValidator()
        {
        }
    }
}
