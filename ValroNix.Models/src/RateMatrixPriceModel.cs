/*
 * One cell of a rate matrix: the Value charged for a given severity, size and panel, each
 * referenced by id, within the matrix named by RateMatrixId.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class RateMatrixPriceModel : BaseModel
    {
        public override int Id { get; set; }
        public int RateMatrixId { get; set; }
        public int RateMatrixSeverityId { get; set; }
        public int RateMatrixSizeId { get; set; }
        public int PanelId { get; set; }
        public double Value { get; set; }

        public DateTimeOffset? CreatedDate { get; set; }
        public DateTimeOffset? UpdatedDate { get; set; }
    }

}
