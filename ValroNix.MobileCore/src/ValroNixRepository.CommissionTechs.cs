/*
 * Builds the commission techs for an estimate, picking the API call and the mapping by the
 * estimate's commission type. For TechAmount it fetches tech commissions and maps each one
 * straight into a commission tech on a background task. For AdminAmount it fetches tech
 * assignments and maps each into both a commission tech and a priced tech assignment attached to
 * it. A null estimate gives null, a failed or empty response gives an empty list, and any other
 * commission type throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ValroNix.API.Client;
using ValroNix.Models;
using ValroNix.MobileCore.Extensions;
using ValroNix.MobileCore.Maps.ModelToViewModel.Commissions;
using ValroNix.MobileCore.Maps.ModelToViewModel.Techs;
using ValroNix.MobileCore.ViewModels.Commissions;
using ValroNix.MobileCore.ViewModels.Vehicles;

namespace ValroNix.MobileCore
{
    public partial class ValroNixRepository
    {
        public async Task<IList<CommissionTech>> LoadCommissionTechs(
            EstimateSummaryModel estimate, List<EstimateItem> estimateItems, CancellationToken cancellationToken = default(CancellationToken))
        {
            // A null estimate returns null rather than an empty list, so callers must handle both
            // outcomes.
            if (estimate == null)
            {
                return null;
            }

            // The client is disposed when this block ends, so every branch, including the final
            // throw, does its API work inside it.
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                if (estimate.CommissionType == CommissionType.TechAmount)
                {
                    var techCommissionResponse = await apiClient
                        .GetTechCommissionsByEstimate(estimate.Id, cancellationToken)
                        .ConfigureAwait(false);

                    // A null, unsuccessful or result-less response becomes an empty list, never
                    // null.
                    if (techCommissionResponse == null ||
                        !techCommissionResponse.Success ||
                        !techCommissionResponse.HasResult())
                    {
                        return Enumerable.Empty<CommissionTech>().ToList();
                    }

                    var techCommissionMapper = new TechCommissionModelToCommissionTech();
                    // Task.Run moves the mapping off the calling thread, and ToList makes it run
                    // there; the token only prevents the run if it is cancelled before the task
                    // starts.
                    return await Task.Run(
                        () => techCommissionResponse.Result
                            .Select(x => techCommissionMapper.Map(x)).ToList(), cancellationToken)
                            .ConfigureAwait(false);
                }

                if (estimate.CommissionType == CommissionType.AdminAmount)
                {
                    var techAssignmentResponse = await apiClient
                        .GetTechAssignmentsByEstimate(estimate.Id, cancellationToken)
                        .ConfigureAwait(false);

                    if (techAssignmentResponse == null ||
                        !techAssignmentResponse.Success ||
                        !techAssignmentResponse.HasResult())
                    {
                        return Enumerable.Empty<CommissionTech>().ToList();
                    }

                    var commissionTechs = new List<CommissionTech>();
                    var techAssignmentMapper = new TechAssignmentModelToTechAssignment();
                    var commissionTechMapper = new TechAssignmentModelToCommissionTech();

                    // Each assignment model is mapped twice: once into the commission tech that is
                    // returned, and once into the assignment that is priced and hung on it.
                    foreach (var techAssignmentModel in techAssignmentResponse.Result)
                    {
                        var commissionTech = commissionTechMapper.Map(techAssignmentModel);
                        var techAssignment = techAssignmentMapper.Map(techAssignmentModel);
                        // A missing full vehicle price is treated as 0 before the RENTAREL price is
                        // worked out from the estimate items.
                        techAssignment.FullVehiclePriceValue = estimate.FullVehiclePrice ?? 0;
                        // The RENTAREL price is set after the full vehicle price, in case the
                        // calculation depends on it.
                        techAssignment.SetRENTARELPrice(estimateItems);
                        commissionTech.TechAssignment = techAssignment;

                        commissionTechs.Add(commissionTech);
                    }

                    return commissionTechs;
                }

                // Reached for any commission type other than TechAmount or AdminAmount, after the
                // client has been built.
                throw new ArgumentException("Unknown commission type");
            }
        }
    }
}
