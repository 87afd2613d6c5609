namespace ValroNix.MobileCore.Analytics
{
    /// <summary>
    /// The names of the events the repository tracks.
    /// </summary>
    public static class EventMessage
    {
        public const string ValroNixRepository_ModelToViewModelMapFailed = "ValroNixRepository: model to view model map failed";
    }
}
