namespace ValroNix.Models.Enums
{
    /// <summary>
    /// MileRo has no explicit value and takes 2, the value after PelvoNo.
    /// </summary>
    public enum TenantType
    {
        ValroNix = 0,
        PelvoNo = 1,

        MileRo
    }
}
