/*
 * Ties a stored signature URL, at most 500 characters, to one estimate by id.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class SignatureModel : BaseModel
    {
        public override int Id { get; set; }
        public int EstimateId { get; set; }
        [StringLength(500)]
        public string OriginalUrl { get; set; }
    }
}
