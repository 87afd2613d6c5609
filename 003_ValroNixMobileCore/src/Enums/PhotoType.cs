namespace ValroNix.MobileCore.Enums
{
    /// <summary>
    /// The photo lists of an estimate: standard photos, related and unrelated damage, and panel photos.
    /// </summary>
    public enum PhotoType
    {
        Standard,
        RelatedDamage,
        UnrelatedDamage,
        Panel
    }
}
