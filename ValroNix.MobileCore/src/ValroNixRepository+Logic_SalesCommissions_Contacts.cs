/*
 * Repository methods that move tech commissions and project site contacts between the mobile view
 * models and the remote API. Each public method builds its own API client, makes one or two calls,
 * and disposes the client when its using block ends. Each method reduces the response to a bool or
 * a list of view models rather than passing the response on. Commission saves split the mapped
 * models by id into a POST batch for new records and a PUT batch for stored ones. Loaded site
 * contacts pass through a private helper that copies contact fields only when the nested contact
 * is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using ValroNix.API.Client;
using ValroNix.MobileCore.ViewModels.Contacts;
using ValroNix.MobileCore.ViewModels.Sites;
using ValroNix.Models;

namespace ValroNix.MobileCore
{
    public partial class ValroNixRepository
    {
        /// <summary>
        /// Returns true when both batches are empty, because neither API call is made in that case,
        /// although a client is still built.
        /// </summary>
        public async Task<bool> SaveTechCommissions(IEnumerable<ViewModels.Techs.TechCommission> viewModels,
            CancellationToken cancellationToken = default)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var models = viewModels.Select(new Maps.ViewModelToModel.Techs.TechCommissionToTechCommissionModel()
                    .Map).ToList();

                // Ids of 0 or below count as not yet stored. For example, ids 0, 7 and -3 send 0
                // and -3 in the POST batch and 7 in the PUT batch.
                var newModels = models?.Where(x => x.Id <= 0).ToList();
                var oldModels = models?.Where(x => x.Id > 0).ToList();

                var success = true;
                {
                    if (newModels != null && newModels.Any())
                    {
                        var newResponse =
                            await apiClient.PostAllTechCommissions(newModels, cancellationToken).ConfigureAwait(false);
                        success = success && newResponse != null && newResponse.Success &&
                                  newResponse.HasResult();
                    }

                    // The PUT is still sent when the POST above failed. That failure only makes
                    // the method return false, so a caller can get false after the stored records
                    // were already updated.
                    if (oldModels != null && oldModels.Any())
                    {
                        var oldResponse = await apiClient.PutAllTechCommissions(oldModels, cancellationToken)
                            .ConfigureAwait(false);

                        success = success && oldResponse != null && oldResponse.Success &&
                                  oldResponse.HasResult();
                    }
                }
                return success;
            }
        }

        /// <summary>
        /// Saves the commission screen's techs for the estimate the same way SaveTechCommissions
        /// saves commissions: new ones (no id) in one POST, stored ones in one PUT. The commission
        /// type itself goes with the estimate (UpdateEstimateCommissionTypeAsync).
        /// </summary>
        public async Task<bool> SaveCommissionTechs(int estimateId, CommissionType commissionType,
            IEnumerable<ViewModels.Commissions.CommissionTech> commissionTechs, CancellationToken cancellationToken = default)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var models = commissionTechs.Select(new Maps.ViewModelToModel.Commissions.CommissionTechToTechCommissionModel()
                    .Map).ToList();
                // Every mapped model is stamped with the estimate id before the split, overwriting
                // whatever id the mapping produced.
                models.ForEach(x => x.EstimateId = estimateId);

                var newModels = models.Where(x => x.Id <= 0).ToList();
                var oldModels = models.Where(x => x.Id > 0).ToList();

                var success = true;
                if (newModels.Any())
                {
                    var newResponse = await apiClient.PostAllTechCommissions(newModels, cancellationToken).ConfigureAwait(false);
                    // A plain assignment gives the same result as the AND used below, because
                    // success is still true at this point.
                    success = newResponse != null && newResponse.SuccessfulWithResult();
                }

                if (oldModels.Any())
                {
                    var oldResponse = await apiClient.PutAllTechCommissions(oldModels, cancellationToken).ConfigureAwait(false);
                    success = success && oldResponse != null && oldResponse.SuccessfulWithResult();
                }

                return success;
            }
        }

        public async Task<bool> DeleteTechCommission(int id, CancellationToken cancellationToken = default)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var response =
                    await apiClient.DeleteTechCommission(id, cancellationToken).ConfigureAwait(false);

                // Returns true only when the call succeeded, carried a result, and that result is
                // itself true; a null response gives false.
                return response != null && response.Success && response.HasResult() && response.Result;
            }
        }

        public async Task<bool> DeleteAllTechCommissionsAndTechAssignmentsFromEstimate(int estimateId,
            CancellationToken cancellationToken = default)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                // A single call clears both the commissions and the tech assignments for the
                // estimate, with the same true-only rule as the single delete.
                var response =
                    await apiClient.DeleteTechCommissionAndTechAssignmentsByEstimate(estimateId, cancellationToken).ConfigureAwait(false);

                return response != null && response.Success && response.HasResult() && response.Result;
            }
        }

        public async Task<IEnumerable<SiteContactViewModel>> LoadProjectSiteContactsAsync(int projectId, int siteId,
            CancellationToken cancellationToken, bool reload = false)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var response = await apiClient.GetProjectSiteContacts(projectId, siteId, cancellationToken)
                    .ConfigureAwait(false);

                // A failed response or one without a result yields an empty list rather than null,
                // so callers can enumerate the return value directly.
                var foundContacts = response.Success && response.HasResult()
                    ? response.Result.ToList()
                    : Enumerable.Empty<ProjectSiteContactModel>().ToList();

                // Mapping runs on the thread pool, and the token can only stop it before it
                // starts.
                return await Task.Run(() =>
                {
                    return foundContacts.Select(c => MapToViewModel(c)).ToList();
                }, cancellationToken).ConfigureAwait(false);
            }
        }


        /// <summary>
        /// A null model maps to null, so a null entry in the API result becomes a null element in
        /// the loaded list. When Contact is missing, only ContactId is set and the name, phone,
        /// email and type fields keep their defaults.
        /// </summary>
        private SiteContactViewModel MapToViewModel(ProjectSiteContactModel model)
        {
            if (model == null)
            {
                return null;
            }

            var result = new SiteContactViewModel()
            {
                ContactId = model.ContactId
            };

            if (model.Contact != null)
            {
                result.FirstName = model.Contact.FirstName;
                result.LastName = model.Contact.LastName;
                result.PrimaryPhone = model.Contact.PrimaryPhone;
                result.EmailAddress = model.Contact.Email;
                result.ContactTypeId = model.Contact.ContactTypeId;
                // AutoMapper's static Mapper builds a separate Contact from the same source
                // object, using whatever map has been configured for these types.
                result.Contact = Mapper.Map<Contact>(model.Contact);
            }

            return result;
        }

        public async Task<bool> DeleteProjectSiteContactAsync(int projectId, int siteId, int contactId,
            CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var response = await apiClient.DeleteProjectSiteContact(projectId, siteId, contactId, cancellationToken)
                    .ConfigureAwait(false);

                return response != null && response.Success && response.HasResult() && response.Result;
            }
        }

        public async Task<bool> AddProjectSiteContact(int projectId, int siteId, int contactId, double? salesCommissionPercent,
            CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                // A null commission percent is passed through unchanged.
                var model = new ProjectSiteContactModel()
                {
                    ProjectId = projectId,
                    SiteId = siteId,
                    ContactId = contactId,
                    SalesCommissionPercent = salesCommissionPercent,
                };
                var newResponse =
                    await apiClient.AddProjectSiteContact(model, cancellationToken).ConfigureAwait(false);

                // Unlike the delete methods, the value of Result is not inspected; any successful
                // response that carries a result counts as success.
                return newResponse != null && newResponse.Success && newResponse.HasResult();
            }
        }
    }
}
