/*
 * Plain data holder describing an admin user's account and profile; it only carries values, with
 * Id the sole numeric field and two boolean status flags.
 */
namespace ValroNix.Api.ServiceContract.Portable.Admin.Account.Models
{
	public class AdminUserInfoViewModel
	{
		public int Id { get; set; }
		public string Email { get; set; }
		public bool HasRegistered { get; set; }
		public bool IsPasswordConfirmed { get; set; }
		public string LoginProvider { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string WorkZipCode { get; set; }
		public string NetworkId { get; set; }
		public string Profession { get; set; }
		public string Specialty { get; set; }
	}
}
