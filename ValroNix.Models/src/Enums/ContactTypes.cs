/*
 * Lists the roles a contact can hold, from vehicle owner to insurance adjuster, numbered 1 to 9.
 */
namespace ValroNix.Models.Enums
{
    public enum ContactTypes
    {
        VehicleOwner = 1,
        InvoicingContact = 2,
        FacilityManager = 3,
        FacilityEstimator = 4,
        FacilityOwner = 5,
        FacilityAccounting = 6,
        SalesRep = 7,
        CNP = 8,
        InsuranceAdjuster = 9
    }
}
