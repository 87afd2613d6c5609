using System.Threading.Tasks;
using ValroNix.Core.Data.Models.UserInfo.Db;

namespace ValroNix.Core.Data.DataAccess.UserInfo
{
    /// <summary>
    /// The shown flags of the one-time features, kept in the user's database by feature name.
    /// </summary>
    public class AppFeatureMethods
    {
        private readonly UserDataAccess _userDataAccess;

        public AppFeatureMethods(UserDataAccess userDataAccess)
        {
            _userDataAccess = userDataAccess;
        }

        public Task<DbAppFeature> GetAppFeatureAsync(AppFeatureNames featureName)
        {
            return _userDataAccess.GetAppFeatureByNameAsync(featureName.ToString());
        }

        public Task<int> SaveAppFeatureAsync(DbAppFeature appFeature)
        {
            return _userDataAccess.SaveAppFeatureAsync(appFeature);
        }
    }
}
