/*
 * Kinds of record a note can belong to, from estimates and photos to email logs.
 */
namespace ValroNix.Models
{
    public enum NoteType
    {
        Estimate = 1,
        Photo = 2,
        EmailEstimateLog = 3,
        RENTARELItem = 4,
        EstimateItem = 5,
        QualityControl = 6,
        Invoice = 7,
        InvoiceVoid = 8,
        InvoiceEmailLog = 9,
        QuoteEmailLog = 10,
        /// <summary>
        /// EstimateNote is another name for Estimate, so both are 1.
        /// </summary>
        EstimateNote = Estimate,
        EstimateEmail = 11,
        Quote = 12,
        RENTARELCompare = 13,
        EmailLog = 14,
        Email_Search = 15
    }
}
