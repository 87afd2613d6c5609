namespace ValroNix.MobileCore.Enums
{
    /// <summary>
    /// An invoice list loaded page by page, or the invoices just generated from a quote.
    /// </summary>
    public enum InvoiceListType
    {
        Normal,
        FromQuoteGeneratedInvoices
    }
}
