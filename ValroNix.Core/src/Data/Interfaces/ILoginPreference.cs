/*
 * Stores, reads and clears the saved logged-in user's information.
 */
using ValroNix.Core.Data.Models.UserInfo;

namespace ValroNix.Core.Data.Interfaces
{
    public interface ILoginPreference
    {
        void StoreUserInfo(UserInfoModel userInfo);
        UserInfoModel GetUserInfo();
        void ClearUserInfo();
    }
}
