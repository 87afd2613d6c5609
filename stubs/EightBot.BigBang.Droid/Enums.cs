// Stand-in for EightBot.BigBang.Droid's enums (and the animation library's FadeType), written from 002's callers.
namespace EightBot.BigBang.Droid.Enums
{
    /// <summary>
    /// The answer to ModalAlertDialog.ShowModalAlertViewAsync(context, title, promptText, first, second,
    /// third). The names come from several generations of callers; a name has the value of the button
    /// its callers mean by it. The first text (shown as the neutral button): Button1
    /// (Invoicing/EditNewInvoice: "Button1 is the first button passed in"), ButtonOne, OK,
    /// Positive (Quotes/AddEditQuote "Single"; Estimate/EstimateContactList neutralButtonText Ok),
    /// Left and LeftButton (Estimate/EstimateList: "Left is the Yes button, since the buttons are passed
    /// as left, middle and right"; Invoicing/InvoiceDetails), Middle (Sites/SiteList: "Ok is passed as
    /// the middle button"), Right and RightButton (Commissions/CommissionList "right-hand Unassign",
    /// Projects/ProjectList, ProjectSiteUsers/*, Estimate/AddEditVehicle "Yes"), Secondary
    /// (Estimate/EmailEstimateContainer "Lock Estimate") and SecondaryButton
    /// (Estimate/EstimateListProjectSiteSelection "Yes"). The second text (the positive button): Button2
    /// (EstimatesMenu "REJECT"),
    /// Negative (AddEditQuote "Per Vehicle") and Primary (Estimate/RepairOperation "Clear All Panel
    /// Data"). The third text (the negative button) or closing the dialog: Cancel (Invoicing/SplitPayment:
    /// "The No button maps to Cancel"; default).
    /// </summary>
    public enum SelectedModalAlertViewButton
    {
        Cancel = 0,

        Button1 = 1,
        ButtonOne = Button1,
        OK = Button1,
        Positive = Button1,
        Left = Button1,
        LeftButton = Button1,
        Middle = Button1,
        Right = Button1,
        RightButton = Button1,
        Secondary = Button1,
        SecondaryButton = Button1,

        Button2 = 2,
        Negative = Button2,
        Primary = Button2
    }

    /// <summary>
    /// What a fragment's ProcessBackButtonPressed decides: Default, Proceed and Continue let the back
    /// key go back; Cancel and NoAction keep the screen; PreviousInstanceReused says the fragment has
    /// navigated itself, so nothing more is popped.
    /// </summary>
    public enum NavigationAction
    {
        Default,
        Proceed,
        Continue,
        Cancel,
        NoAction,
        PreviousInstanceReused
    }

    /// <summary>Whether the user goes back with the back key or up with the action bar's home button.</summary>
    public enum NavigationDirection
    {
        Back,
        Up
    }
}

namespace EightBot.AnimExt
{
    /// <summary>Which way View.Fade goes (the screens take it from EightBot's animation namespaces).</summary>
    public enum FadeType
    {
        In,
        Out
    }
}
