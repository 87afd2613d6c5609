/*
 * Keeps sign-in credentials and subscription data in Akavache caches. Credentials live in the
 * Secure cache under "default"; the current account, estimate limits and "Access_" flags live in
 * InMemory; the temporary-password flag lives in LocalMachine. SaveLoginInformation writes all of
 * these, and the getters read what it last wrote. LogoutAsync reads the saved user name, erases
 * the login, then saves the name again with an empty password and no model. Missing or failed
 * reads become an empty LoginInformation, false or null, except in GetCurrentAccountAsync and
 * GetEstimateLimit, which let the cache's exception through.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Reactive.Threading.Tasks;
using System.Reactive.Linq;
using System.Reflection;
using Akavache;
using Acr.UserDialogs;
using EightBot.BigBang;
using EightBot.BigBang.Interfaces;
using FluentValidation;
using ValroNix.API.Client;
using ValroNix.MobileCore.ViewModels;
using ValroNix.Models;
using ReactiveUI;
using Splat;
using ValroNix.MobileCore.Constants;

namespace ValroNix.MobileCore
{
    /// <summary>
    /// Repository class to handle Mobile specific API + Caching operations
    /// </summary>
    public partial class ValroNixRepository
    {
        public async Task<LoginInformation> RetrieveLoginInformation()
        {
            try
            {
                // The secure cache raises KeyNotFoundException when no "default" login exists. It
                // is turned into empty credentials so that case returns quietly instead of
                // reaching the outer catch and being logged.
                var login = await BlobCache.Secure.GetLoginAsync("default")
                    .Catch<Akavache.LoginInfo, KeyNotFoundException>(kex => {
                        return Observable.Return<Akavache.LoginInfo>(new Akavache.LoginInfo(string.Empty, string.Empty));
                    });

                // An empty user name means either nothing was saved or the placeholder from the
                // Catch above.
                if (string.IsNullOrEmpty(login.UserName))
                    return new LoginInformation();

                return new LoginInformation()
                {
                    UserName = login.UserName,
                    Password = login.Password
                };
            }
            catch (Exception ex)
            {
                // Any other failure is reported to each registered IAnalytics service, and the
                // caller still gets an empty LoginInformation rather than an exception.
                foreach (var logger in ((Splat.IDependencyResolver)Splat.Locator.CurrentMutable).GetServices<IAnalytics>())
                {
                    logger.LogError("Retrieve Login Information", "Retrieve Failed", ex.Message);
                }

                return new LoginInformation();
            }
        }

        public async Task RemoveLoginInformation()
        {
            // Only the secure credentials are erased. The in-memory account, limits and access
            // flags stay until SaveLoginInformation runs with a null model.
            await BlobCache.Secure.EraseLogin("default");
        }

        public async Task LogoutAsync()
        {
            // The name must be read before the erase below removes it.
            var loginInfo = await RetrieveLoginInformation().ConfigureAwait(false);
            var username = loginInfo?.UserName ?? string.Empty;

            await BlobCache.Secure.EraseLogin("default");

            // Saving the name again with an empty password keeps it for the next sign-in. The null
            // model clears the limit and Access_ keys, and true sets PASSWORD_IS_TEMPORARY.
            if (!string.IsNullOrEmpty(username))
                await SaveLoginInformation(username, String.Empty, null, true).ConfigureAwait(false);
        }

        /// <summary>
        /// Clears the temporary-password flag that signing out leaves, so the next sign-in does not
        /// start with it.
        /// </summary>
        public async Task ResetPassword()
        {
            await Akavache.JsonSerializationMixin.InsertObject<bool>(BlobCache.LocalMachine, "PASSWORD_IS_TEMPORARY", false);
        }

        /// <summary>
        /// Readies the repository before the first sign-in: the object maps are set up (once).
        /// </summary>
        public Task Startup()
        {
            InitializeMapping();
            return Task.CompletedTask;
        }

        public static async Task SaveLoginInformation(string username, string password, AccountModel model, bool isTemporary)
        {
            await Akavache.LoginMixin.SaveLogin(BlobCache.Secure, username, password, "default");

            // A null model does not remove a previously cached account; only the plan-derived keys
            // are cleared below.
            if (model != null)
                await Akavache.JsonSerializationMixin.InsertObject<AccountModel>(BlobCache.InMemory, CacheKey_CurrentAccount, model);
            
            if (model?.SubscriptionPlan != null)
            {
                await Akavache.JsonSerializationMixin.InsertObject<int?>(BlobCache.InMemory, CacheKey_EstimateLimit, model.SubscriptionPlan.MonthlyFreeEstimatesLimit);
                await Akavache.JsonSerializationMixin.InsertObject<int?>(BlobCache.InMemory, CacheKey_EstimateWarning, model.SubscriptionPlan.MonthlyFreeEstimatesWarning);

                // Each property declared directly on the plan type whose name starts with
                // "Access_" becomes its own bool key. For example, a property Access_X holding
                // true is stored as key "Access_X" = true. The cast throws if such a property is
                // not a bool.
                var properties = model.SubscriptionPlan.GetType()
                    .GetTypeInfo().DeclaredProperties.Where(p => p.Name.StartsWith("Access_", StringComparison.OrdinalIgnoreCase))
                    .ToDictionary(p => p.Name, p =>
                    {
                        return (bool)p.GetValue(model.SubscriptionPlan, null);
                    });

                if (properties.Any())
                {
                    foreach (var keyValue in properties)
                    {
                        await Akavache.JsonSerializationMixin.InsertObject<bool>(BlobCache.InMemory, keyValue.Key, keyValue.Value);
                    }
                }
            }
            else
            {
                await Akavache.JsonSerializationMixin.InvalidateObject<int?>(BlobCache.InMemory, CacheKey_EstimateLimit);
                await Akavache.JsonSerializationMixin.InvalidateObject<int?>(BlobCache.InMemory, CacheKey_EstimateWarning);

                // Removing every key with the prefix drops all flags left by an earlier plan, so
                // GetSubscriptionAccess then hits its catch and returns false.
                var keys = (await BlobCache.InMemory.GetAllKeys()).ToList().Where(k => k.StartsWith("Access_", StringComparison.OrdinalIgnoreCase))
                    .ToList();

                if (keys.Any())
                {
                    foreach (var key in keys)
                    {
                        await Akavache.JsonSerializationMixin.InvalidateObject<bool>(BlobCache.InMemory, key);
                    }
                }
            }

            // This flag is written on both paths, so every save overwrites it.
            await Akavache.JsonSerializationMixin.InsertObject<bool>(BlobCache.LocalMachine, "PASSWORD_IS_TEMPORARY", isTemporary);
        }

        public async Task<AccountModel> GetCurrentAccountAsync()
        {
            // Throws KeyNotFoundException when no account has been saved to the in-memory cache
            // during this run.
            return await Akavache.JsonSerializationMixin.GetObject<AccountModel>(BlobCache.InMemory, CacheKey_CurrentAccount);
        }

        public async Task<bool> GetSubscriptionAccess(SubscriptionAccess accessLevel)
        {
            try
            {
                // accessLevel.Value is used as the cache key, so it has to match an Access_
                // property name written by SaveLoginInformation.
                return await Akavache.JsonSerializationMixin.GetObject<bool>(BlobCache.InMemory, accessLevel.Value);
            }
            catch (Exception ex)
            {
                // The loggers run on the thread pool, and that work is awaited before false is
                // returned.
                await Task.Run(() =>
                {
                    foreach (var logger in Splat.Locator.Current.GetServices<IAnalytics>())
                    {
                        logger.LogEvent("Subscription Access Event", "ValroNixRepository.GetSubscriptionAccess", "Exception thrown in GetSubscriptionAccess", String.Format("Message: {0} \n\n Stack Trace: {1}", ex.Message, ex.StackTrace));
                    }
                });

                return false;
            }
        }

        public async Task<int?> GetEstimateLimit()
        {
            // Unlike GetMonthlyEstimatesLimit, this has no catch, so a missing key surfaces as
            // KeyNotFoundException.
            return await Akavache.JsonSerializationMixin.GetObject<int?>(BlobCache.InMemory, CacheKey_EstimateLimit);
        }

        /// <summary>
        /// Retrieves the EstimateLimit from the Cache
        /// </summary>
        /// <returns>The estimate limit.</returns>
        public async Task<int?> GetMonthlyEstimatesLimit()
        {
            try
            {
                // A stored null limit and a missing key both come back as null, so callers cannot
                // tell them apart.
                return await BlobCache.InMemory.GetObject<Nullable<int>>(CacheKey_EstimateLimit);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Retrieves the estimate warning limit from the Cache
        /// </summary>
        /// <returns>The estimate warning limit.</returns>
        public async Task<int?> GetMonthlyEstimatesWarning()
        {
            // As with GetMonthlyEstimatesLimit, a missing key or a cache failure is reported as null.
            try
            {
                return await BlobCache.InMemory.GetObject<Nullable<int>>(CacheKey_EstimateWarning);
            }
            catch
            {
                return null;
            }
        }
    }
}
