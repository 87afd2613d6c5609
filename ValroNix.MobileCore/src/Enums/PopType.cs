namespace ValroNix.MobileCore.Enums
{
    /// <summary>
    /// Where the invoice notes screen goes when it closes: back to the invoice it was opened from (also
    /// when it was opened to void that invoice), to the estimates, or to the invoice list.
    /// </summary>
    public enum PopType
    {
        ReturnToPrevious,
        VoidInvoice,
        Estimates,
        Invoices,
        Invoice = ReturnToPrevious
    }
}
