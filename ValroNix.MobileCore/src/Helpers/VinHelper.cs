namespace ValroNix.MobileCore.Helpers
{
    public static class VinHelper
    {
        /// <summary>
        /// The minimum string length for scanned vehicle VINs
        /// </summary>
        /// <remarks>While a VIN number may be shorter than 17 characters, the scanner will likely return extra characters</remarks>
        public const int MinimumVinLength = 17;

        /// <summary>
        /// The maximum string length for scanned vehicle VINs
        /// </summary>
        /// <remarks>While a VIN number may be shorter than 17 characters, the scanner will likely return extra characters</remarks>
        public const int MaximumVinLength = 17;

        /// <summary>
        /// Leading strings used by the scanner that should be removed prior to validating a VIN
        /// </summary>
        public static readonly string[] IllegalLeadingStrings =
        {
            //Capital letter "i" is at the beginning of some VIN numbers, but it's also the letter that the scanner likely erroneously capitalizes...
            "I"
        };

        /// <summary>
        /// Format the results of the VIN barcode scan
        /// </summary>
        /// <param name="scannedVin">The raw string resulting from the barcode scan</param>
        /// <returns>A trimmed string with any leading "junk" and characters over 17 removed</returns>
        /// <remarks>In TestFlight, the scanner has been seen to bring in a trailing "-", space, and at least one newline; in RELEASE, the scanner has brought in trailing "-" and spaces in only two VINs, otherwise the VIN is imported as scanned.</remarks>
        public static string FormatScannedVin(string scannedVin)
        {
            //empty string, null, or whitespace...
            if (string.IsNullOrWhiteSpace(scannedVin)) return string.Empty;

            //remove leading and trailing whitespaces, including newline characters
            var result = scannedVin.Trim();

            //check for "junk" leading string...
            foreach (var illegalLeadingString in IllegalLeadingStrings)
            {
                // The match ignores case, so a leading lowercase "i" is stripped too.
                if (!result.StartsWith(illegalLeadingString, System.StringComparison.OrdinalIgnoreCase)) continue;
                // Only one leading prefix is removed, even if it appears twice.
                result = result.Substring(illegalLeadingString.Length);
                // The loop stops at the first prefix that matches.
                break; //done
            }

            //result can't be too long, but might be too short
            return (result.Length > MaximumVinLength) ? result.Substring(0, MaximumVinLength) : result;
        }

    }
}
