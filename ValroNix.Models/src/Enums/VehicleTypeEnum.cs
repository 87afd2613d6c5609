/*
 * Four vehicle kinds numbered 1 to 4, with no zero member.
 */
namespace ValroNix.Models.Enums
{
    public enum VehicleTypeEnum
    {
        Car = 1,
        SUV = 2,
        Truck = 3,
        Van = 4
    }
}
