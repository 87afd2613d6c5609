using System;
using ValroNix.Core.Config;

namespace ValroNix.Core.Data.Models.UserInfo
{
    /// <summary>
    /// The signed-in user as the login store keeps it. Each user has a database of their own.
    /// </summary>
    public class UserInfoModel
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string WorkZipCode { get; set; }
        public string Profession { get; set; }
        public string Specialty { get; set; }
        public int UserId { get; set; }
        public DateTime TokenExpiry { get; set; }

        /// <summary>
        /// UserId 7 gives UserData_7.db3.
        /// </summary>
        public string UserDbName => string.Format(AppSettings.ValroNixUserDbName, UserId);
    }
}
