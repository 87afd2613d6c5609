/*
 * Holds a commission and a rate for each vehicle kind, each rate paired with a flag that marks it
 * as a percent.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class TechPayModel
    {
        /// <summary>
        /// All values are nullable, and every percent flag starts as false.
        /// </summary>
        public double? Commission { get; set; }
        
        public double? TechRateCar { get; set; }
        public Boolean IsTechRateCarPercent { get; set; } = false;

        public double? TechRateSuv { get; set; }
        public Boolean IsTechRateSuvPercent { get; set; } = false;
        
        public double? TechRateVan { get; set; }
        public Boolean IsTechRateVanPercent { get; set; } = false;
        
        public double? TechRateTruck { get; set; }
        public Boolean IsTechRateTruckPercent { get; set; } = false;
    }
}
