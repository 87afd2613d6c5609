/*
 * Reads and writes the insurance record of an estimate through the API client, mapping between the
 * API model and the Insurance view model in each direction. Loading gives null when there is no
 * usable result. Saving chooses add or update from the mapped model's Id and returns the server's
 * copy mapped back, or null if the call did not succeed.
 */
using ValroNix.MobileCore.Maps.ModelToViewModel.Estimates;
using ValroNix.MobileCore.Maps.ViewModelToModel.Estimates;
using ValroNix.MobileCore.ViewModels.Estimates;
using System.Threading;
using System.Threading.Tasks;

namespace ValroNix.MobileCore
{
    public partial class ValroNixRepository
    {
        #region Insurance

        public async Task<Insurance> LoadEstimateInsurance(int estimateId, CancellationToken cancellationToken)
        {
            using (var apiClient = await this.BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await apiClient.GetInsurance(estimateId, cancellationToken).ConfigureAwait(false);
                // Null here means nothing to show, not an error. The mapping below runs on the
                // current thread, while the save path moves its mapping to a pool task.
                if (response == null || !response.SuccessfulWithResult())
                {
                    return null;
                }

                var mapper = new InsuranceModelToInsurance();
                return mapper.Map(response.Result);
            }
        }

        public async Task<Insurance> SaveInsurance(Insurance insurance, CancellationToken cancellationToken)
        {
            using (var apiClient = await this.BuildApiClientAsync().ConfigureAwait(false))
            {
                var mapper = new InsuranceToInsuranceModel();
                var insuranceModel = await Task.Run(() => mapper.Map(insurance), cancellationToken).ConfigureAwait(false);

                // add
                if (insuranceModel.Id == 0)
                {
                    // The estimate id comes from the view model passed in, not from the mapped
                    // model.
                    var added = await apiClient.AddInsurance(insurance.EstimateId, insuranceModel, cancellationToken).ConfigureAwait(false);
                    if (added.Success && added.Result != null)
                    {
                        var vmMapper = new InsuranceModelToInsurance();
                        var savedInsurance = await Task.Run(() => vmMapper.Map(added.Result), cancellationToken).ConfigureAwait(false);
                        return savedInsurance;
                    }
                }
                // update
                else
                {
                    var updated = await apiClient.UpdateInsurance(insurance.EstimateId, insuranceModel, cancellationToken).ConfigureAwait(false);
                    if (updated.Success && updated.Result != null)
                    {
                        var vmMapper = new InsuranceModelToInsurance();
                        var savedInsurance = await Task.Run(() => vmMapper.Map(updated.Result), cancellationToken).ConfigureAwait(false);
                        return savedInsurance;
                    }
                }
                // Reached whenever the add or update reported failure or returned no record.
                return null;
            }
        }

        #endregion Insurance
    }
}
