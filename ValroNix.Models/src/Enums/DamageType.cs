namespace ValroNix.Models.Enums
{
    /// <summary>
    /// NotSet = 0 is the default, so an unassigned field reads as NotSet.
    /// </summary>
    public enum DamageType
    {
        NotSet = 0,
        NoDamage = 1,
        RENTAREL = 2,
        Combo = 3,
        Conventional = 4,
        RI = 5,
        // Other names the code uses for the kinds above.
        None = NoDamage,
        REPAIR = RENTAREL,
        Combination = Combo,
        CONVENTIONAL = Conventional,
        // The repair operation's price of each kind: RENTAREL and add-ons, repair labor, or both.
        Update = Combo,
        Replace = RENTAREL,
        Repaired = Conventional,
    }
}
