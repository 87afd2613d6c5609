/*
 * Describes an account as a search result: its id, name, email, phone, optional coordinates and
 * owner flag. Name, email and phone are required and length limited for validation.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class AccountSearchModel
    {
        public int AccountId { get; set; }

        [StringLength(250)]
        [Required]
        public string FirstName { get; set; }

        [StringLength(250)]
        [Required]
        public string LastName { get; set; }

        [StringLength(250)]
        [Required]
        public string Email { get; set; }

        [StringLength(25)]
        [Required]
        public string CellPhone { get; set; }

        public double? Latitude { get; set; }
        public double? Longitude { get; set; }

        public bool IsOwner { get; set; }
    }
}
