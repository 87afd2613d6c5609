/*
 * Carries the site-level terms of an invitation: target site id and name, manager flag,
 * commission, and per-vehicle-class tech rates. These follow the same layout as
 * ProjectSiteAccountModel, with each nullable rate paired with a percent flag. ShowSiteCommission
 * travels with them as a separate bool.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class SiteAccountInviteModel
    {
        public int? SiteId { get; set; }
        public string SiteName { get; set; }
        public bool IsSiteManager { get; set; }
        public double? Commission { get; set; }
        public double? TechRateCar { get; set; }
        public bool IsTechRateCarPercent { get; set; }
        public double? TechRateSuv { get; set; }
        public bool IsTechRateSuvPercent { get; set; }
        public double? TechRateVan { get; set; }
        public bool IsTechRateVanPercent { get; set; }
        public double? TechRateTruck { get; set; }
        public bool IsTechRateTruckPercent { get; set; }

        public bool ShowSiteCommission { get; set; }
    }
}
