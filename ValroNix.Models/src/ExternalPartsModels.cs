/*
 * Shapes the request and response of an outside parts lookup. A request names a key, a VIN, a
 * point of impact, and the estimate and estimate item it is for. The response gives a status and a
 * description, and it gives the parts twice: as a flat list and nested by estimate and then by
 * category. Each part points back to its estimate line through EstimateLineId.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class ExternalPart
    {
        public string QuoteId { get; set; }
        /// <summary>
        /// QuoteExpirationDate is kept as a raw string and is not parsed into a date.
        /// </summary>
        public string QuoteExpirationDate { get; set; }
        public int EstimateLineId { get; set; }
        public string KeyPartNumber { get; set; }
        public string PartType { get; set; }
        public string Description { get; set; }
        public double KeyList { get; set; }
        public double BodyLabor { get; set; }
        public double PaintLabor { get; set; }
        public double RepairLabor { get; set; }
    }

    public class ExternalPartsResponseModel
    {
        public int StatusID { get; set; }
        public string Description { get; set; }
        public List<ExternalPart> Parts { get; set; }

        /// <summary>
        /// The parts grouped by estimate and category, as the lookup also sends them.
        /// </summary>
        public List<ExternalPartsEstimate> ESTIMATE { get; set; }
    }

    public class ExternalPartsEstimate
    {
        public List<ExternalPartsCategory> CATEGORIES { get; set; }
    }

    public class ExternalPartsCategory
    {
        public List<ExternalPart> PARTS { get; set; }
    }

    public class ExternalPartsRequestModel
    {
        public string KeyID { get; set; }
        public string VIN { get; set; }
        public string PointOfImpact { get; set; }
        public int EstimateId { get; set; }
        public int EstimateItemId { get; set; }
    }
}
