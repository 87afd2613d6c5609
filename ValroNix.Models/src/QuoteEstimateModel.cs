/*
 * Links an estimate to a quote, and separately pairs an estimate id with a list of contact ids for
 * email.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class QuoteEstimateModel : BaseModel
    {
        public override int Id { get; set; }

        public int QuoteId { get; set; }

        public int EstimateId { get; set; }
        public EstimateModel Estimate { get; set; }
    }

    public class EstimateEmailModel
    {
        public int EstimateId { get; set; }
        public IList<int> ContactIds { get; set; }
    }
}
