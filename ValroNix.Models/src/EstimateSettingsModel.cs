/*
 * Holds an estimate's rate and tax settings: the same set as AccountSettingsModel, without the
 * invoice and quote numbering fields.
 */
namespace ValroNix.Models
{
    public class EstimateSettingsModel
    {
        public int? RateMatrixId { get; set; }

        public double? LaborRate { get; set; }


        public double? PaintLaborRate { get; set; }

        public double? PMRate { get; set; }

        public double? TaxRate { get; set; }

        public double? TaxRateLabor { get; set; }

        public bool TaxLabor { get; set; }
    }
}
