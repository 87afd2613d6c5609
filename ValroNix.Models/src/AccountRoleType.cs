namespace ValroNix.Models
{
    /// <summary>
    /// Values start at 1, so a default 0 is not a valid role.
    /// </summary>
    public enum AccountRoleType
    {
        AccountOwner = 1,
        AccountAdmin = 2,
        AccountUser = 3,
        // Other names the code uses for the owner and admin roles.
        Owner = AccountOwner,
        AccountHolder = AccountOwner,
        Admin = AccountAdmin,
        Administrator = AccountAdmin,
        SuperAdmin = 4,
        Support = 5,
        CSR = 6,
        InspectorSuper = 7
    }
}
