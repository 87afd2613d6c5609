namespace ValroNix.MobileCore.Enums
{
    /// <summary>
    /// What an e-mail sends: an estimate, an invoice, a quote, or an estimate export (DCS).
    /// </summary>
    public enum EmailType
    {
        Estimate,
        Invoice,
        Quote,
        Export,
        DCS = Export
    }
}
