namespace ValroNix.Models
{
    /// <summary>
    /// Values start at 1, so a default 0 is not a valid role.
    /// </summary>
    public enum AccountRoleType
    {
        AccountOwner = 1,
        AccountAdmin = 2,
        AccountUser = 3
    }
}
