/*
 * Plain data holder for the account details to set on a user; unlike the registration model it
 * carries UserName and no password fields.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Api.ServiceContract.Portable.Admin.Account.Models
{
	public class SetAccountInformationBindingModel
	{
		public string Email { get; set; }
		public string UserName { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Profession { get; set; }
		public string Specialty { get; set; }
		public string WorkZipCode { get; set; }
		public string NetworkId { get; set; }
	}
}
