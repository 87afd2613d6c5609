/*
 * Holds an account invite: the account id, the required first name, last name and email of up to
 * 250 characters each, and an optional last login time.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class AccountInviteModel : BaseModel
    {
        public override int Id { get; set; }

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

        public DateTimeOffset? LastLogin { get; set; }
    }
}
