/*
 * Records a technician's commission on one estimate, with work share, commission percent, panel
 * count and rate.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class TechCommissionModel: BaseModel
    {
        public override int Id { get; set; }
        
        public int AccountId { get; set; }
        public AccountModel Account { get; set; }

        public int EstimateId { get; set; }
        public EstimateModel Estimate { get; set; }
        
        public double? WorkCompletedPercent { get; set; }
        public double? CommissionPercent { get; set; }

        public int PanelCount { get; set; }

        public double? TechRate { get; set; }
        /// <summary>
        /// When true, TechRate is taken as a percent rather than an amount; it is false by default.
        /// </summary>
        public Boolean IsTechRatePercent { get; set; } = false;
    }
}
