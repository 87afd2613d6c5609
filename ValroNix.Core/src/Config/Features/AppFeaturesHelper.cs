/*
 * Connects a stored per-feature "has been shown" flag with a fixed in-memory table of feature hint
 * texts and timeouts. Reads and writes go through the injected AppFeatureMethods, keyed by the
 * enum name as a string. The static table is separate and holds only the entries listed in it.
 */
using ValroNix.Core.Data.DataAccess.UserInfo;
using ValroNix.Core.Data.Models.UserInfo.Db;
using ValroNix.Core.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ValroNix.Core.Config.Features
{
    public class AppFeaturesHelper
    {
        private readonly AppFeatureMethods _appFeatureMethods;

        public AppFeaturesHelper(AppFeatureMethods appFeatureMethods)
        {
            _appFeatureMethods = appFeatureMethods;
        }

        public async Task<bool> HasFeatureBeenShown(AppFeatureNames featureName)
        {
            var data = await _appFeatureMethods.GetAppFeatureAsync(featureName);
            // A missing record or a null flag both count as not shown, so a feature with no stored
            // row reads as false.
            return data?.HasBeenShown == true;
        }

        /// <summary>
        /// Holds only CompareFirstTimeTabBarItem; every other AppFeatureNames value has no entry
        /// here.
        /// </summary>
        public static readonly Dictionary<AppFeatureNames, AppFeature> Features = new Dictionary<AppFeatureNames, AppFeature>
        {
            { AppFeatureNames.CompareFirstTimeTabBarItem, new AppFeature
            {
                Description = "Tap here to view your comparison list and start the comparison",
                TimeoutSeconds = 10
            }}
        };

        /// <summary>
        /// Gives null rather than throwing for names not in Features, so callers must check the
        /// result.
        /// </summary>
        public AppFeature GetAppFeature(AppFeatureNames featureName)
        {
            if(!Features.ContainsKey(featureName)) {
                return null;
            }

            return Features[featureName];
        }

        public async Task<int> SetFeatureHasBeenShown(AppFeatureNames featureName, bool hasBeenShown)
        {
            // Stores the enum's name text, e.g. "CompareFirstTimeTabBarItem". Renaming an enum
            // member would therefore no longer match rows saved under the old name. Returns the
            // count from the save call.
            return await _appFeatureMethods.SaveAppFeatureAsync(new DbAppFeature { Name = featureName.ToString(), HasBeenShown = hasBeenShown });
        }
    }
}
