namespace ValroNix.MobileCore.Enums
{
    /// <summary>
    /// A part included with the panel's labour, or a replaced part whose price is added.
    /// </summary>
    public enum PartType
    {
        INCL,
        REPL
    }
}
