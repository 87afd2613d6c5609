namespace ValroNix.MobileCore.Enums
{
    /// <summary>
    /// Which contacts a contact list offers: custom ones typed in, the estimate's own, the global contacts not yet on the estimate, or the device's address book.
    /// </summary>
    public enum ContactType
    {
        Custom,
        Estimate,
        GlobalButNotEstimateContacts,
        Device,
        Global = GlobalButNotEstimateContacts
    }
}
