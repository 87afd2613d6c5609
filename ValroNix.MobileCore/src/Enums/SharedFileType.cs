namespace ValroNix.MobileCore.Enums
{
    /// <summary>
    /// The kinds of document the app shares as a file.
    /// </summary>
    public enum SharedFileType
    {
        Estimate,
        Invoice,
        Quote
    }
}
