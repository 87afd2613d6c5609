/*
 * Plain data holder for an admin registration request; it enforces nothing itself and only carries
 * the submitted values.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Api.ServiceContract.Portable.Admin.Account.Models
{
	public class AdminRegisterBindingModel
	{
		public string Email { get; set; }
		public string Password { get; set; }
		public string ConfirmPassword { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string WorkZipCode { get; set; }
		public string NetworkId { get; set; }
		public string NewPassword { get; set; }
		public string Profession { get; set; }
		public string Specialty { get; set; }
		/// <summary>
		/// Held as a string, not a date or time type.
		/// </summary>
		public string TokenExpiry { get; set; }
	}
}
