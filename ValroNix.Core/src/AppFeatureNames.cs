/*
 * Names the app features whose first-time display state is tracked.
 */
namespace ValroNix.Core
{
    public enum AppFeatureNames
    {
        CompareFirstTimeTabBarItem,
        GettingStartedTipsView,
        DrugSummaryTipsView,
        ComparisonTipsView,
        LoadSampleCompareGroups
    }
}
