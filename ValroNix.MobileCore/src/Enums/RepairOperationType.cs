namespace ValroNix.MobileCore.Enums
{
    /// <summary>
    /// The kinds of repair operation on an estimate item: conventional, remove and install, replace, RENTAREL and sublet.
    /// </summary>
    public enum RepairOperationType
    {
        CONV,
        RI,
        REPL,
        RENTAREL,
        SUBL
    }
}
