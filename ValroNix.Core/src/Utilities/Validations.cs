using System.Text.RegularExpressions;

namespace ValroNix.Core.Utilities
{
    public static class Validations
    {
        /// <summary>
        /// A US zip code: 12345 or 12345-6789.
        /// </summary>
        public static bool IsZipCode(string zipCode)
        {
            return Regex.IsMatch(zipCode ?? "", @"^\d{5}(-\d{4})?$");
        }

        /// <summary>
        /// One @, no spaces, and a dot in the domain: name@example.com.
        /// </summary>
        public static bool IsValidEmail(string email)
        {
            return Regex.IsMatch(email ?? "", @"^[^@\s]+@[^@\s]+\.[^@\s.]+$");
        }
    }
}
