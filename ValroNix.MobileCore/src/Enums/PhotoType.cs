namespace ValroNix.MobileCore.Enums
{
    /// <summary>
    /// The photo lists of an estimate: standard photos, related and unrelated damage, and panel photos;
    /// the screens also name an exterior photo (the photo editor's type when none is passed), all
    /// photos and estimate-level photos, which have no list of their own here.
    /// </summary>
    public enum PhotoType
    {
        Standard,
        RelatedDamage,
        UnrelatedDamage,
        Panel,
        Exterior,
        All,
        EstimateLevel,
        // A repair operation's photos are the photos of its vehicle panel.
        RepairOperation = Panel
    }
}
