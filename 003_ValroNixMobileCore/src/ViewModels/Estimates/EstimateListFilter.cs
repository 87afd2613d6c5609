using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.Values;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
    /// <summary>
    /// The estimate list's filter, shared by every estimate list through Instance so that it is
    /// kept while the user moves between screens. Reset drops it, and the next use starts with an
    /// empty filter.
    /// </summary>
    public class EstimateListFilter : ViewModelBase<EstimateListFilter>
    {
        static EstimateListFilter _instance;

        public static EstimateListFilter Instance => _instance ?? (_instance = new EstimateListFilter());

        public static void Reset()
        {
            _instance = null;
        }

        public EstimateFilter Filter { get; private set; }

        public EstimateListProjectSiteFilter EstimateListProjectSiteFilter { get; private set; }

        public override string Title => Strings.EstimateFilter_Title;

        public override AbstractValidator<EstimateListFilter> Validator => null;

        protected override void Initialize()
        {
            base.Initialize();

            Filter = new EstimateFilter();
            EstimateListProjectSiteFilter = new EstimateListProjectSiteFilter();
        }
    }
}
