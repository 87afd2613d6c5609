/*
 * Plain input models for account operations such as registering, changing or setting a password,
 * linking or removing an external login, and updating account details or email. They have no
 * DataContract attributes, so serializers work from their public property names. Every value is a
 * raw string, and nothing here checks formats or that confirmation fields match.
 */
namespace ValroNix.Api.ServiceContract.Portable.Mobile.Account.Models
{
	/// <summary>
	/// Registration input carrying Password, ConfirmPassword and NewPassword side by side, plus
	/// profession and specialty codes that ProfessionSpecialtyInfo can check with
	/// IsValidSpecialtyForProfession.
	/// </summary>
	public class RegisterBindingModel
	{
		
		public string Email
		{
			get;
			set;
		}
		
		public string Password
		{
			get;
			set;
		}
		
		public string ConfirmPassword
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

        public string NewPassword
        {
            get; set;
        }

        public string Profession
        {
            get; set;
        }

        public string Specialty
        {
            get; set;
        }
    }

	/// <summary>
	/// Carries only the external access token used to link a login.
	/// </summary>
	public class AddExternalLoginBindingModel
    {
		
		public string ExternalAccessToken
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Carries the old password next to the new one and its confirmation.
	/// </summary>
	public class ChangePasswordBindingModel
    {
		
		public string OldPassword
		{
			get;
			set;
		}
		
		public string NewPassword
		{
			get;
			set;
		}
		
		public string ConfirmPassword
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Carries no old password, only the new one and its confirmation.
	/// </summary>
	public class ChangeTempPasswordBindingModel
    {

        public string NewPassword
        {
            get; set;
        }

        public string ConfirmPassword
        {
            get; set;
        }
    }

	public class RegisterExternalBindingModel
    {
		
		public string Email
		{
			get;
			set;
		}
	}

	/// <summary>
	/// The provider name and key pair identify which login to remove.
	/// </summary>
	public class RemoveLoginBindingModel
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

	public class SetPasswordBindingModel
    {
		
		public string NewPassword
		{
			get;
			set;
		}
		
		public string ConfirmPassword
		{
			get;
			set;
		}
	}

    /// <summary>
    /// Carries the full set of editable profile fields in a single model.
    /// </summary>
    public class SetAccountInformationBindingModel
    {

        public string Email
        {
            get; set;
        }

        public string UserName
        {
            get; set;
        }

        public string FirstName
        {
            get; set;
        }

        public string LastName
        {
            get; set;
        }

        public string Profession
        {
            get; set;
        }

        public string Specialty
        {
            get; set;
        }

        public string WorkZipCode
        {
            get; set;
        }

        public string NetworkId
        {
            get; set;
        }
	}

    /// <summary>
    /// Carries both the current and the new address for an email change.
    /// </summary>
    public class ChangeEmailBindingModel
    {

        public string CurrentEmail
        {
            get; set;
        }

        public string NewEmail
        {
            get; set;
        }

    }
}
