namespace ValroNix.Droid.Fragments.Estimate
{
    using Android.Views;
    using EightBot.BigBang;
    using EightBot.BigBang.Droid.Fragments;
    using ValroNix.MobileCore.ViewModels.Estimates;
    
    /// <summary>
    /// Send email fragments.
    /// </summary>
    public class SendEmail : SupportFragmentBase<MobileCore.ViewModels.Estimates.SendEmail>
    {
    }
}
