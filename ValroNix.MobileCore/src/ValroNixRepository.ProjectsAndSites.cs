/*
 * Wraps the API client's project, site and project-site account calls and converts between API
 * models and view models with AutoMapper's Mapper. Each method gets a client from
 * BuildApiClientAsync inside a using block, so the client is disposed when the method ends. Each
 * then makes one request and uses the result only if Success is true and HasResult() holds. On
 * failure, list loads return an empty sequence, single loads and saves return null, SaveSiteAsync
 * returns -1, deletes return false and the role lookup returns null. Project and site saves call
 * update when the mapped model's Id is above zero and add otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using ValroNix.API.Client;
using ValroNix.Models;
using ValroNix.MobileCore.ViewModels.ProjectSiteUsers;
using ValroNix.MobileCore.ViewModels.Projects;
using ValroNix.MobileCore.ViewModels.Sites;

namespace ValroNix.MobileCore
{
    public partial class ValroNixRepository
    {
        /// <summary>
        /// Returns an empty sequence rather than null when the call fails, so callers can enumerate
        /// the result without a null check.
        /// </summary>
        public async Task<IEnumerable<Project>> LoadAllProjects(CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await apiClient.GetProjects(cancellationToken).ConfigureAwait(false);
                // A null response makes response?.Success null, and null != true is true, so a
                // missing response takes the same early return as an unsuccessful one.
                if (response?.Success != true || !response.HasResult())
                    return Enumerable.Empty<Project>();

                // Select is deferred, so Task.Run only builds the query. Each project is mapped
                // when the caller enumerates the result, and enumerating twice maps again and
                // yields new Project objects.
                return await Task.Run(() => response.Result.Select(Mapper.Map<Project>)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Returns null for a failed or empty response, so callers must check for null before using
        /// the project.
        /// </summary>
        public async Task<Project> LoadProject(int projectId, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await apiClient.GetProject(projectId, cancellationToken).ConfigureAwait(false);
                if (response?.Success != true || !response.HasResult())
                    return null;

                return await Task.Run(() => Mapper.Map<Project>(response.Result)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The view model is mapped to a ProjectModel before any client exists, so a mapping
        /// failure throws without any request being made.
        /// </summary>
        public async Task<Project> SaveProject(Project viewModel, CancellationToken cancellationToken)
        {
            var model = Mapper.Map<ProjectModel>(viewModel);
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                APIResponse<ProjectModel> response;
                // An Id above zero means an existing project to update. An Id of 0 or below, as on
                // a new view model, sends AddProject instead.
                if (model.Id > 0)
                {
                    response = await apiClient.UpdateProject(model, cancellationToken).ConfigureAwait(false);
                }
                else
                {
                    response = await apiClient.AddProject(model, cancellationToken).ConfigureAwait(false);
                }

                if (response?.Success != true || !response.HasResult())
                    return null;

                // Returns the server's copy, mapped back to a view model. Callers should use this
                // rather than the object they passed in, for example to pick up an Id set on add.
                return Mapper.Map<Project>(response.Result);
            }
        }

        /// <summary>
        /// Yields true only when the response exists, succeeded, has a result and that result is
        /// true. A successful call whose result is false still gives false.
        /// </summary>
        public async Task<bool> DeleteProject(int projectId, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await apiClient.DeleteProject(projectId, cancellationToken).ConfigureAwait(false);
                return response != null && response.Success && response.HasResult() && response.Result;
            }
        }

        /// <summary>
        /// Follows the same rules as LoadProject: null on any failure, otherwise one mapped Site.
        /// </summary>
        public async Task<Site> LoadSiteAsync(int siteId, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await apiClient.GetSite(siteId, cancellationToken).ConfigureAwait(false);
                if (response?.Success != true || !response.HasResult())
                    return null;

                return await Task.Run(() => Mapper.Map<Site>(response.Result)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Lists the sites of one project. Failure gives an empty sequence, and as in
        /// LoadAllProjects the mapping is deferred until the result is enumerated.
        /// </summary>
        public async Task<IEnumerable<Site>> LoadAllSitesAsync(int projectId, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await apiClient.GetSites(projectId, cancellationToken).ConfigureAwait(false);
                if (response?.Success != true || !response.HasResult())
                    return Enumerable.Empty<Site>();

                return await Task.Run(() => response.Result.Select(Mapper.Map<Site>)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Returns only the saved site's Id, not a mapped Site, with -1 on failure. Callers must
        /// test for -1 before using it.
        /// </summary>
        public async Task<int> SaveSiteAsync(Site viewModel, CancellationToken cancellationToken)
        {
            var model = Mapper.Map<SiteModel>(viewModel);
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                APIResponse<SiteModel> response;
                // Chooses update or add the same way as SaveProject: for example, Id 7 calls
                // UpdateSite and Id 0 calls AddSite.
                if (model.Id > 0)
                {
                    response = await apiClient.UpdateSite(model, cancellationToken).ConfigureAwait(false);
                }
                else
                {
                    response = await apiClient.AddSite(model, cancellationToken).ConfigureAwait(false);
                }

                if (response?.Success != true || !response.HasResult())
                    return -1;

                return response.Result.Id;
            }
        }

        public async Task<bool> DeleteSiteAsync(int siteId, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await apiClient.DeleteSite(siteId, cancellationToken).ConfigureAwait(false);
                return response != null && response.Success && response.HasResult() && response.Result;
            }
        }

        /// <summary>
        /// No Task.Run here. The lazy Select maps each account on the caller's thread during
        /// enumeration.
        /// </summary>
        public async Task<IEnumerable<ProjectSiteAccount>> LoadProjectSiteAccountsAsync(int projectId, int siteId, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await apiClient.GetProjectSiteAccounts(projectId, siteId, cancellationToken).ConfigureAwait(false);
                if (response?.Success != true || !response.HasResult())
                    return Enumerable.Empty<ProjectSiteAccount>();

                return response.Result.Select(Mapper.Map<ProjectSiteAccount>);
            }
        }

        public async Task<IEnumerable<ProjectSiteAccount>> LoadProjectSiteAccountInvitesAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                // Calls the GetProjectSiteAccounts overload that takes an invite status instead of
                // project and site ids, asking only for NotResponded entries.
                var response = await apiClient.GetProjectSiteAccounts(InviteStatusType.NotResponded, cancellationToken).ConfigureAwait(false);
                if (response?.Success != true || !response.HasResult())
                    return Enumerable.Empty<ProjectSiteAccount>();

                return response.Result.Select(Mapper.Map<ProjectSiteAccount>);
            }
        }

        /// <summary>
        /// Calls GetInviteProjectSiteAccount with a project and account but no site, and maps the
        /// result to ProjectSiteAccountInvite, not ProjectSiteAccount.
        /// </summary>
        public async Task<ProjectSiteAccountInvite> LoadProjectSiteAccountAsync(int projectId, int accountId, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await apiClient.GetInviteProjectSiteAccount(projectId, accountId, cancellationToken).ConfigureAwait(false);
                if (response?.Success != true || !response.HasResult())
                    return null;

                return Mapper.Map<ProjectSiteAccountInvite>(response.Result);
            }
        }

        /// <summary>
        /// A null siteId asks for the role on the whole project through GetProjectRole. A value
        /// asks for the role on that site. The nullable return lets failure stay distinct from
        /// every enum value.
        /// </summary>
        public async Task<ProjectSiteRoleType?> LoadProjectSiteRoleAsync(int projectId, int? siteId, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                APIResponse<ProjectSiteRoleType> response;
                if (siteId.HasValue)
                {
                    response = await apiClient.GetProjectSiteRole(projectId, siteId.Value, cancellationToken).ConfigureAwait(false);
                }
                else
                {
                    response = await apiClient.GetProjectRole(projectId, cancellationToken).ConfigureAwait(false);
                }

                if (response?.Success != true || !response.HasResult())
                    return default(ProjectSiteRoleType?);

                return response.Result;
            }
        }

        /// <summary>
        /// Always calls UpdateProjectSiteAccount, with no Id check or add branch, so the account is
        /// expected to exist already.
        /// </summary>
        public async Task<ProjectSiteAccount> SaveProjectSiteAccountAsync(ProjectSiteAccount viewModel, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {

                var model = Mapper.Map<ProjectSiteAccountModel>(viewModel);                

                var response = await apiClient.UpdateProjectSiteAccount(model, cancellationToken).ConfigureAwait(false);
                if (response?.Success != true || !response.HasResult())
                    return null;

                return Mapper.Map<ProjectSiteAccount>(response.Result);
            }
        }

        public async Task<bool> DeleteProjectSiteAccountAsync(int projectId, int siteId, int accountId, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                // The account is identified by project, site and account ids together. The result
                // follows the same four-part true check as the other deletes.
                var response = await apiClient.DeleteProjectSiteAccount(projectId, siteId, accountId, cancellationToken).ConfigureAwait(false);
                return response != null && response.Success && response.HasResult() && response.Result;
            }
        }
    }
}
