/*
 * Turns a project site role into display text: two roles get custom labels, and a null role gives
 * an empty string.
 */
using ValroNix.Models;

namespace ValroNix.MobileCore.Extensions
{
    public static class ProjectSiteRoleTypeExtension
    {
        public static string ToReadableString(this ProjectSiteRoleType? role)
        {
            return role.HasValue ? role.Value.ToReadableString() : string.Empty;
        }

        public static string ToReadableString(this ProjectSiteRoleType role)
        {
            switch (role)
            {
                case ProjectSiteRoleType.RestTech:
                    return "R&I Tech";
                case ProjectSiteRoleType.RentarelTech:
                    return "RENTAREL Tech";
                default:
                    // Other roles print as their enum name, or as the number when the value is not
                    // defined.
                    return role.ToString();
            }
        }
    }
}
