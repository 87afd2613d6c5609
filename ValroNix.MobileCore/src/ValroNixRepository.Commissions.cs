/*
 * Fetches the technicians assigned to one estimate from the API and turns each returned model into
 * an EstimateTech view model, giving an empty list rather than null when the call fails or returns
 * nothing.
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
        #region Estimate Tech

        public async Task<IList<EstimateTech>> LoadEstimateTechs(int estimateId, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var apiClient = await this.BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await apiClient.GetTechsForEstimate(estimateId, cancellationToken).ConfigureAwait(false);
                if (response == null || !response.Success || !response.HasResult())
                {
                    // A missing response, an unsuccessful one and one without a result all become
                    // the same empty list, so callers can't tell a failure from an estimate with
                    // no techs.
                    return Enumerable.Empty<EstimateTech>().ToList();
                }

                return await Task.Run(() =>
                {
                    var mapper = new EstimateTechModelToEstimateTech();
                    return response.Result.Select(mapper.Map).ToList();
                }, cancellationToken).ConfigureAwait(false);
            }
        }

        #endregion Estimate Tech
    }
}
