namespace ValroNix.MobileCore.Enums
{
    /// <summary>
    /// An invoice list loaded page by page, or the invoices just generated from a quote (a writ), or
    /// a list of quotes.
    /// </summary>
    public enum InvoiceListType
    {
        Normal,
        FromQuoteGeneratedInvoices,
        Quotes,
        Invoices = Normal,
        Writ = FromQuoteGeneratedInvoices
    }
}
