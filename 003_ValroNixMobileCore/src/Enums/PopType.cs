namespace ValroNix.MobileCore.Enums
{
    /// <summary>
    /// Where the invoice notes screen goes when it closes.
    /// </summary>
    public enum PopType
    {
        ReturnToPrevious
    }
}
