/*
 * Requests a password reset email for the entered address through the admin data access layer and
 * returns the service's response string.
 */
namespace ValroNix.Core.Areas.Account.ViewModels
{
    using ValroNix.Api.ServiceContract.Portable.Admin.Account.Models;
    using ValroNix.Api.ServiceContract.Portable.Admin.Info;
    using ValroNix.Api.ServiceContract.Portable.Mobile.Info;
    using Acr.UserDialogs;
    using System.Threading.Tasks;
    using Common.ViewModels;

    public class ResetPasswordViewModel : BaseViewModel
    {

        private string _email;
        public string Email
        {
            get { return _email; }
            set { SetProperty(ref _email, value); }
        }

        public async Task<string> SendEmail()
        {
            AdminRegisterBindingModel user = new AdminRegisterBindingModel();

            // A null or empty address returns "BadRequest" without calling the service. The
            // address is not trimmed, so whitespace-only input is sent as is.
            if (string.IsNullOrEmpty(Email))
            {
                return "BadRequest";
            }

            user.Email = Email;
            var response = await App.AdminUserDataAccess.ResetPasswordAsync(user);

            return response;
        }

    }
}
