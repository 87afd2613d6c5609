/*
 * Wraps a fixed set of ConventionalItem objects in a ReactiveList and lets them all be marked
 * selected at once. The list is filled in the constructor, and this view model has no commands of
 * its own.
 */
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using EightBot.BigBang.Extensions;
using ReactiveUI;
using EightBot.BigBang.ViewModel;
using ValroNix.MobileCore.Constants;

namespace ValroNix.MobileCore.ViewModels.Commissions
{
    public class ConventionalItemsList : ViewModelBase<ConventionalItemsList>
    {
        #region Properties

        public ReactiveList<ConventionalItem> Items { get; private set; }
        public override string Title
        {
            get { return string.Empty; }
        }
        public override AbstractValidator<ConventionalItemsList> Validator
        {
            get { return null; }
        }
        #endregion

        #region Constructors

        public ConventionalItemsList(IEnumerable<ConventionalItem> items)
        {
            Items = new ReactiveList<ConventionalItem>();
            Items.AddRange(items);

        }
        #endregion

        #region Methods

        protected override void RegisterObservables()
        {
        }
        public void SelectAll()
        {
            // With an empty list the check fails and nothing changes. Otherwise IsSelected is set
            // to true on every item, including items already selected.
            if (Items?.Any() ?? false)
            {
                Items.ForEach(x => x.IsSelected = true);
            }
        }
        #endregion
    }
}
