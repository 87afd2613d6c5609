/*
 * Describes a site within a project: name, address, coordinates and the role value held in
 * CurrentUserRole. It also holds many rates grouped by purpose: gross vehicle prices, RENTAREL and
 * RI tech rates per vehicle class, wholesale shares, labor, tax and retail rates, and a facility
 * admin fee with its threshold. Every rate is nullable, so a site can leave any of them unset. The
 * gross, tech and wholesale rates each carry a bool marking the value as a percent instead of an
 * amount.
 */
using System.ComponentModel.DataAnnotations;
using ValroNix.Models.Enums;

namespace ValroNix.Models
{
    public class SiteModel : BaseModel
    {
        public override int Id { get; set; }

        /// <summary>
        /// Name is required and capped at 250 characters. Description allows 2500 characters and
        /// Address 250.
        /// </summary>
        [StringLength(250)]
        [Required]
        public string Name { get; set; }
        [StringLength(2500)]
        public string Description { get; set; }
        [StringLength(250)]
        public string Address { get; set; }
        /// <summary>
        /// Latitude and Longitude are nullable, so either can be left unset.
        /// </summary>
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }

        public int ProjectId { get; set; }
        public ProjectSiteRoleType CurrentUserRole { get; set; }

        //vehicle gross price
        public double? GrossVehiclePriceCar { get; set; }
        public bool IsGrossVehiclePricePercent { get; set; }
        public double? GrossVehiclePriceSuv { get; set; }
        public bool IsGrossVehiclePriceSuvPercent { get; set; }
        public double? GrossVehiclePriceVan { get; set; }
        public bool IsGrossVehiclePriceVanPercent { get; set; }
        public double? GrossVehiclePriceTruck { get; set; }
        public bool IsGrossVehiclePriceTruckPercent { get; set; }

        //rentarel tech rate
        public double? RentarelTechRateCar { get; set; }
        public bool IsRentarelTechRateCarPercent { get; set; }
        public double? RentarelTechRateSuv { get; set; }
        public bool IsRentarelTechRateSuvPercent { get; set; }
        public double? RentarelTechRateVan { get; set; }
        public bool IsRentarelTechRateVanPercent { get; set; }
        public double? RentarelTechRateTruck { get; set; }
        public bool IsRentarelTechRateTruckPercent { get; set; }

        //ri tech rate
        public double? RiTechRateCar { get; set; }
        public bool IsRiTechRateCarPercent { get; set; }
        public double? RiTechRateSuv { get; set; }
        public bool IsRiTechRateSuvPercent { get; set; }
        public double? RiTechRateVan { get; set; }
        public bool IsRiTechRateVanPercent { get; set; }
        public double? RiTechRateTruck { get; set; }
        public bool IsRiTechRateTruckPercent { get; set; }

        //wholesale rates
        public double? SiteManagerRate { get; set; }
        public bool IsSiteManagerRatePercent { get; set; }
        public double? CnpRate { get; set; }
        public bool IsCnpRatePercent { get; set; }
        public double? SalesRepRate { get; set; }
        public bool IsSalesRepRatePercent { get; set; }

        //labor rates
        public double? LaborRateBody { get; set; }
        public double? LaborRatePaint { get; set; }

        //other rates
        public double? PMRate { get; set; }
        public double? TaxRateParts { get; set; }
        public double? TaxRateLabor { get; set; }

        //retail rates
        public double? RetailFacilityFeePercent { get; set; }
        public double? RetailRiTechFlatRate { get; set; }
        public double? RetailSiteManagerPercent { get; set; }
        public double? RetailCnpPercent { get; set; }
        public double? RetailSalesRepPercent { get; set; }

        //facility admin fee
        public double? FacilityAdminFee { get; set; }
        public double? FacilityAdminFeeThreshold { get; set; }

        //site info
        public bool IsRetail { get; set; }
        public PaymentType PaymentType { get; set; }
    }
}
