/*
 * Links one contact to one estimate by id, flags whether it is primary, and can carry the loaded
 * ContactModel.
 */
namespace ValroNix.Models
{
    public class EstimateContactModel : BaseModel
    {
        public override int Id { get; set; }

        public int EstimateId { get; set; }

        public int ContactId { get; set; }

        public bool IsPrimary { get; set; }

        public ContactModel Contact { get; set; }
    }
}
