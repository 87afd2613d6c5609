using System.Threading;
using Newtonsoft.Json;

namespace ValroNix.API.Client.Requests
{
    /// <summary>
    /// A page of project site accounts at the site with this number. The request carries its own
    /// cancellation token.
    /// </summary>
    public class ProjectSiteAccountsSearchSiteRequest
    {
        public ProjectSiteAccountsSearchSiteRequest(string siteNumber, int? projectId, int page, int pageSize, CancellationToken cancellationToken)
        {
            SiteNumber = siteNumber;
            ProjectId = projectId;
            Page = page;
            PageSize = pageSize;
            CancellationToken = cancellationToken;
        }

        public string SiteNumber { get; set; }
        public int? ProjectId { get; set; }
        public int Page { get; set; }
        public int PageSize { get; set; }

        [JsonIgnore]
        public CancellationToken CancellationToken { get; set; }
    }

    /// <summary>
    /// A page of project site accounts whose account has this employee code.
    /// </summary>
    public class ProjectSiteAccountsSearchEmployeeCodeRequest
    {
        public ProjectSiteAccountsSearchEmployeeCodeRequest(string employeeCode, int? projectId, int page, int pageSize, CancellationToken cancellationToken)
        {
            EmployeeCode = employeeCode;
            ProjectId = projectId;
            Page = page;
            PageSize = pageSize;
            CancellationToken = cancellationToken;
        }

        public string EmployeeCode { get; set; }
        public int? ProjectId { get; set; }
        public int Page { get; set; }
        public int PageSize { get; set; }

        [JsonIgnore]
        public CancellationToken CancellationToken { get; set; }
    }
}
