namespace ValroNix.MobileCore
{
    /// <summary>
    /// The project, estimate and quote the user is working in; each stays as set until it is set
    /// again, and 0 means none.
    /// </summary>
    public static class PersistentData
    {
        public static int ProjectId { get; set; }

        public static int EstimateId { get; set; }

        public static int QuoteId { get; set; }
    }
}
