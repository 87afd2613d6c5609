using ValroNix.MobileCore.ViewModels.Vehicles;
using Xunit;

namespace ValroNix.Tests.Estimates.Validators
{
    /// <summary>A vehicle needs a type; its year is optional but has four characters when given.</summary>
    public class VehicleValidatorTests
    {
        [Theory]
        [InlineData(1, "", true)]
        [InlineData(1, "2015", true)]
        [InlineData(1, "15", false)]
        [InlineData(0, "2015", false)]
        public void VehicleIsValidFollowsTheRules(int vehicleTypeId, string year, bool expected)
        {
            var vehicle = new Vehicle { VehicleTypeId = vehicleTypeId, Year = year };

            Assert.Equal(expected, vehicle.IsValid);
        }
    }
}
