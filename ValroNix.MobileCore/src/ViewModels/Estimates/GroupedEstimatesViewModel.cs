namespace ValroNix.MobileCore.ViewModels.Estimates
{
    using System;
    using EightBot.BigBang.ViewModel;

    /// <summary>
    /// View model used for displaying a group of EstimateListSummary.
    /// </summary>
    public class GroupedEstimatesViewModel : GroupedViewModelBase<EstimateListSummary>
    {
        //Nullable value to get rid of the formatted empty string
        public double? GroupTotalPrice { get; set; }

        /// <summary>
        /// A missing group total is shown as zero currency rather than an empty string.
        /// </summary>
        public string GroupTotalPriceFormatted => (GroupTotalPrice ?? 0).ToString("C2");
    }
}
