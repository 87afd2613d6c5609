/*
 * Fetches the list of techs from the API and maps each account model to an Account view model on a
 * pool thread, returning an empty list when the call fails or has no result.
 */
using ValroNix.MobileCore.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ValroNix.MobileCore.Maps.ModelToViewModel.Commissions;
using ValroNix.MobileCore.ViewModels.Commissions;

namespace ValroNix.MobileCore
{
    public partial class ValroNixRepository
    {
        #region Techs

        public async Task<IList<Account>> LoadTechs(CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var apiClient = await this.BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await apiClient.GetTechs(cancellationToken).ConfigureAwait(false);
                if (response == null || !response.Success || !response.HasResult())
                {
                    return Enumerable.Empty<Account>().ToList();
                }

                // As in the tech estimates loader, one AccountModelToAccount instance is created
                // when the delegate is formed and reused for every account.
                return await Task.Run(() =>
                {
                    // The whole mapping loop is moved off the caller's thread.
                    return response.Result.Select(new Maps.ModelToViewModel.AccountModelToAccount().Map).ToList();
                }, cancellationToken).ConfigureAwait(false);
            }
        }

        #endregion Techs
    }
}
