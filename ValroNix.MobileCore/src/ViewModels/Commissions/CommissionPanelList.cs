/*
 * Holds a reactive list of Panel view models built from the panels passed in. It offers one bulk
 * action that selects every available panel at once. The list object is created in Initialize and
 * filled by the constructor.
 */
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using System.Collections.Generic;
using System.Linq;

namespace ValroNix.MobileCore.ViewModels.Commissions
{
    public class CommissionPanelList : ViewModelBase<CommissionPanelList>
    {
        public ReactiveUI.ReactiveList<Panel> Panels { get; private set; }

        #region ViewModelBase

        public override string Title
        {
            get { return string.Empty; }
        }

        public override AbstractValidator<CommissionPanelList> Validator
        {
            get { return null; }
        }

        #endregion

        /// <summary>
        /// AddRange needs Panels to be non-null already, and Initialize is the only code here that
        /// assigns it.
        /// </summary>
        public CommissionPanelList(IEnumerable<Panel> panels)
        {
            this.Panels.AddRange(panels);
        }

        #region ViewModelBase

        protected override void Initialize()
        {
            this.Panels = new ReactiveUI.ReactiveList<Panel>();
        }

        protected override void RegisterObservables()
        {

        }

        #endregion

        /// <summary>
        /// Copies IsAvailable into IsSelected, so unavailable panels end up deselected rather than
        /// left as they were. A null or empty list does nothing.
        /// </summary>
        public void SelectAll()
        {
            if(this.Panels != null && this.Panels.Any())
            {
                this.Panels.ForEach(x =>
                {
                    x.IsSelected = x.IsAvailable;
                });
            }
        }
    }
}
