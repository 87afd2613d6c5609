/*
 * Plain output models describing a signed-in user, their linked logins and the external login
 * providers offered. They carry no DataContract attributes, so serializers use their public
 * property names, and no member has a starting value.
 */
namespace ValroNix.Api.ServiceContract.Portable.Mobile.Account.Models
{
	public class ExternalLoginViewModel
	{
		
		public string Name
		{
			get;
			set;
		}
		
		public string Url
		{
			get;
			set;
		}
		
		public string State
		{
			get;
			set;
		}
	}
	
	/// <summary>
	/// Logins and ExternalLoginProviders are left null until assigned, so callers must check for
	/// null before enumerating.
	/// </summary>
	public class ManageInfoViewModel
	{
		
		public string LocalLoginProvider
		{
			get;
			set;
		}
		
		public string Email
		{
			get;
			set;
		}
		
		public System.Collections.Generic.IEnumerable<UserLoginInfoViewModel> Logins
		{
			get;
			set;
		}
		
		public System.Collections.Generic.IEnumerable<ExternalLoginViewModel> ExternalLoginProviders
		{
			get;
			set;
		}
	}
	
	/// <summary>
	/// Id is an int and the two flags are bools, so an unset model reads as 0 and false instead of
	/// null.
	/// </summary>
	public class UserInfoViewModel
	{
		
		public int Id
		{
			get;
			set;
		}
		
		public string Email
		{
			get;
			set;
		}
		
		public bool HasRegistered
		{
			get;
			set;
		}
		
		public bool IsPasswordConfirmed
		{
			get;
			set;
		}
		
		public string LoginProvider
		{
			get;
			set;
		}
		
		public string FirstName
		{
			get;
			set;
		}
		
		public string LastName
		{
			get;
			set;
		}
		
		public string WorkZipCode
		{
			get;
			set;
		}
		
		public string NetworkId
		{
			get;
			set;
		}

		public string Profession
		{
			get;
			set;
		}

		public string Specialty
		{
			get;
			set;
		}
	}
	
	/// <summary>
	/// Each entry pairs a provider name with that provider's key for one linked login.
	/// </summary>
	public class UserLoginInfoViewModel
	{
		
		public string LoginProvider
		{
			get;
			set;
		}
		
		public string ProviderKey
		{
			get;
			set;
		}
	}
}
