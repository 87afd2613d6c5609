/*
 * Holds one account's membership in a project, optionally tied to a single site, with its role,
 * site-manager flag, commission, per-vehicle-class tech rates and the invite that brought it in.
 * Each nullable tech rate is paired with a bool that marks the number as a percent rather than an
 * amount.
 */
using ValroNix.Models.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class ProjectSiteAccountModel : BaseModel
    {
        public override int Id { get; set; }

        public int ProjectId { get; set; }
        public ProjectModel Project { get; set; }

        /// <summary>
        /// SiteId is nullable, so a row can link account and project without naming one site; Sites
        /// carries a separate list of strings alongside it.
        /// </summary>
        public int? SiteId { get; set; }
        public SiteModel Site { get; set; }
        public IList<string> Sites { get; set; }

        public int AccountId { get; set; }
        public AccountModel Account { get; set; }

        public ProjectSiteRoleType ProjectSiteRole { get; set; }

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

        public string InviteNotes { get; set; }
        public string ResponseNotes { get; set; }
        public InviteStatusType InviteStatus { get; set; }
        public string InviterName { get; set; }
        /// <summary>
        /// DateSent is not nullable, so an unset value is DateTimeOffset's default rather than
        /// null.
        /// </summary>
        public DateTimeOffset DateSent { get; set; }
    }
    
}
