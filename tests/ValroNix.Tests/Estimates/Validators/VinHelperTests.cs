using ValroNix.MobileCore.Helpers;
using Xunit;

namespace ValroNix.Tests.Estimates.Validators
{
    /// <summary>A scanned VIN is trimmed, loses one leading "I" and is cut to 17 characters.</summary>
    public class VinHelperTests
    {
        [Theory]
        [InlineData(null, "")]
        [InlineData("  \n", "")]
        [InlineData(" 1HGCM82633A004352-\n", "1HGCM82633A004352")]
        [InlineData("i1HGCM82633A004352", "1HGCM82633A004352")]
        [InlineData("II1HGCM82633A00435", "I1HGCM82633A00435")]
        [InlineData("1HGCM826", "1HGCM826")]
        public void FormatScannedVin(string scanned, string expected)
        {
            Assert.Equal(expected, VinHelper.FormatScannedVin(scanned));
        }
    }
}
