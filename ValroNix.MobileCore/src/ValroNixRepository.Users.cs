/*
 * Loads and saves project and site user accounts and invites through the API client. Each method
 * builds its own client and disposes it after its calls. A null, unsuccessful or result-less
 * response is treated as failure and returns an empty sequence, null or false, depending on the
 * method. Results are mapped either with dedicated mapper classes or with the static AutoMapper
 * Mapper. LoadProjectInvitesAsync groups pending invites per project into parallel Ids and SiteIds
 * lists, and SaveProjectInviteAsync depends on that pairing to send one update per site.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using EightBot.BigBang.Extensions;
using ValroNix.API.Client;
using ValroNix.Models;
using ValroNix.MobileCore.Maps.ModelToViewModel.ProjectSiteInvite;
using ValroNix.MobileCore.Maps.ViewModelToModel.ProjectSiteInvite;
using ValroNix.MobileCore.ViewModels;
using ValroNix.MobileCore.ViewModels.Projects;
using ValroNix.MobileCore.ViewModels.ProjectSiteUsers;
using ValroNix.MobileCore.ViewModels.Sites;

namespace ValroNix.MobileCore
{
    public partial class ValroNixRepository
    {
        /// <summary>
        /// Returns a project's accounts as site users; failure gives an empty sequence, not null.
        /// </summary>
        public async Task<IEnumerable<ProjectSiteUser>> LoadProjectUsersAsync(int projectId,
            CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await apiClient
                    .GetProjectAccounts(projectId, cancellationToken)
                    .ConfigureAwait(false);

                if (response == null ||
                    !response.Success ||
                    !response.HasResult())
                {
                    return Enumerable.Empty<ProjectSiteUser>();
                }

                // Task.Run returns the unexecuted Select query, not a list, so the mapping
                // actually runs later, whenever the caller enumerates the result, and again on
                // each enumeration.
                return await Task.Run(() =>
                {
                    var mapper = new Maps.ModelToViewModel.ProjectSiteUsers.ModelToProjectSiteUser();
                    return response.Result
                        .Select(x => mapper.Map(x));
                }).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Same flow as LoadProjectUsersAsync, but limited to the accounts of one site in the
        /// project.
        /// </summary>
        public async Task<IEnumerable<ProjectSiteUser>> LoadProjectSiteUsersAsync(int projectId, int siteId,
            CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await apiClient
                    .GetProjectSiteAccounts(projectId, siteId, cancellationToken)
                    .ConfigureAwait(false);

                if (response == null ||
                    !response.Success ||
                    !response.HasResult())
                {
                    return Enumerable.Empty<ProjectSiteUser>();
                }

                // As above, the mapping is deferred until the caller enumerates the returned
                // sequence.
                return await Task.Run(() =>
                {
                    var mapper = new Maps.ModelToViewModel.ProjectSiteUsers.ModelToProjectSiteUser();
                    return response.Result
                        .Select(x => mapper.Map(x));
                }).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Unlike the list loaders, failure here returns null, so callers must check for it.
        /// </summary>
        public async Task<ProjectSiteUserInvite> LoadProjectSiteUserInviteAsync(int projectId, int accountId,
            CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await apiClient
                    .GetInviteProjectSiteAccount(projectId, accountId, cancellationToken)
                    .ConfigureAwait(false);

                if (response == null ||
                    !response.Success ||
                    !response.HasResult())
                {
                    return null;
                }

                // Uses the static AutoMapper Mapper, so a map from the response result type to
                // ProjectSiteUserInvite must be configured before this runs.
                return Mapper.Map<ProjectSiteUserInvite>(response.Result);
            }
        }

        public async Task<Tuple<bool, string>> SaveProjectSiteUserInviteAsync(int projectId, bool isNew,
            ProjectSiteUserInvite viewModel, CancellationToken cancellationToken)
        {
            // The view model is converted before any client is built, so a mapping error throws
            // without making an API call.
            var model = new ProjectSiteUserInviteToInviteProjectSiteAccountModel().Map(viewModel);

            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                // isNew only chooses between the add and update endpoints; both are sent the same
                // model.
                var response = isNew
                    ? await apiClient
                        .AddInviteProjectSiteAccount(projectId, model, cancellationToken)
                        .ConfigureAwait(false)
                    : await apiClient
                        .UpdateInviteProjectSiteAccount(projectId, model, cancellationToken)
                        .ConfigureAwait(false);

                // The first item is the success flag. The second holds a user-facing message only
                // when the response text contains the duplicate-account phrase, matched ignoring
                // case, and is empty otherwise, so a failure with other text gives (false, "").
                return new Tuple<bool, string>(
                    response != null && response.Success,
                    response != null && response.Response.Contains("Account already exists within this project",
                        StringComparison.OrdinalIgnoreCase)
                        ? "This user is already assigned to this Project."
                        : string.Empty);
            }
        }

        public async Task<bool> DeleteProjectSiteUserAsync(int projectId, int siteId, int accountId,
            CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await apiClient
                    .DeleteProjectSiteAccount(projectId, siteId, accountId, cancellationToken)
                    .ConfigureAwait(false);

                // True only when the response succeeded, carries a result, and that result is
                // itself true.
                return response != null && response.Success && response.HasResult() && response.Result;
            }
        }

        /// <summary>
        /// Project-wide overload with no site id; it returns the boolean result of a successful
        /// response.
        /// </summary>
        public async Task<bool> DeleteProjectSiteUserAsync(int projectId, int accountId,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await apiClient
                    .DeleteProjectAccount(projectId, accountId, cancellationToken)
                    .ConfigureAwait(false);

                return response != null && response.Success && response.Result;
            }
        }

        /// <summary>
        /// Returns null on failure, not an empty list.
        /// </summary>
        public async Task<IList<ProjectInvite>> LoadProjectInvitesAsync(
            CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                // Pending invites are requested from the server and then filtered again by status
                // in the query below.
                var response = await apiClient
                    .GetProjectSiteAccounts(InviteStatusType.Pending, cancellationToken)
                    .ConfigureAwait(false);

                if (response == null ||
                    !response.Success ||
                    !response.HasResult())
                {
                    return null;
                }

                // Rows are sorted newest first, and GroupBy keeps that order within each project,
                // so First() is the newest invite and supplies the shared fields. Ids lists the
                // rows with a site before those without, keeping the ids and site ids aligned by
                // index. For example, rows Id 4 site 5, Id 2 no site, Id 1 site 3 give Ids [4,1,2]
                // and SiteIds [5,3]. Sites maps the Site of every row, including rows with no site
                // id.
                var model = response.Result
                    .Where(x => x.InviteStatus == InviteStatusType.Pending)
                    .OrderByDescending(x => x.DateSent)
                    .GroupBy(x => x.ProjectId)
                    .Select(x => new ProjectInvite
                    {
                        Ids = new ReactiveUI.ReactiveList<int>(x.Where(y => y.SiteId.HasValue).Concat(x.Where(y => !y.SiteId.HasValue)).Select(y => y.Id)),
                        ProjectId = x.Key,
                        SiteIds = new ReactiveUI.ReactiveList<int>(x.Where(y => y.SiteId.HasValue).Select(y => y.SiteId.Value)),
                        AccountId = x.First().AccountId,
                        ProjectSiteRole = x.First().ProjectSiteRole,
                        InviteStatus = x.First().InviteStatus,
                        Commission = x.First().Commission,
                        InviteMessage = x.First().InviteNotes,
                        ResponseMessage = x.First().ResponseNotes,
                        InviterName = x.First().InviterName,
                        DateSent = x.Max(y => y.DateSent),

                        Project = Mapper.Map<Project>(x.First().Project),
                        Sites = new ReactiveUI.ReactiveList<Site>(x.Select(y => Mapper.Map<Site>(y.Site))),
                        Account = Mapper.Map<Account>(x.First().Account)
                    });

                // ToList runs the grouping and mapping once here, so the returned list does not
                // re-query or re-map when it is enumerated.
                return model.ToList();
            }
        }

        public async Task<bool> SaveProjectInviteAsync(ViewModels.Projects.ProjectInvite viewModel,
            CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                // One model is reused for every request; only Id and SiteId change on each pass of
                // the loop.
                var model = new ProjectSiteAccountModel
                {
                    ProjectId = viewModel.ProjectId,
                    AccountId = viewModel.AccountId,
                    ProjectSiteRole = viewModel.ProjectSiteRole,
                    InviteStatus = viewModel.InviteStatus,
                    Commission = viewModel.Commission,
                    InviteNotes = viewModel.InviteMessage,
                    ResponseNotes = viewModel.ResponseMessage
                };

                var success = true;
                // The loop is bounded by SiteIds.Count, so ids of rows with no site, which sit at
                // the end of Ids, are never sent. An empty SiteIds sends nothing and returns true.
                for(var i = 0; i < viewModel.SiteIds.Count; i++)
                {
                    model.Id = viewModel.Ids[i];
                    model.SiteId = viewModel.SiteIds[i];
                    
                    var response = await apiClient
                        .UpdateProjectSiteAccount(model, cancellationToken)
                        .ConfigureAwait(false);

                    // A failed update marks the whole save as false, but the loop still sends the
                    // remaining sites.
                    if (response == null ||
                        !response.Success ||
                        !response.HasResult())
                    {
                        success = false;
                    }
                }

                return success;
            }
        }
    }
}
