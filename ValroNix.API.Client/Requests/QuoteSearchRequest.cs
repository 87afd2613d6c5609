using System.Threading;
using Newtonsoft.Json;

namespace ValroNix.API.Client.Requests
{
    /// <summary>
    /// A page of quote summaries, narrowed to one project when a project number is given. The
    /// request carries its own cancellation token.
    /// </summary>
    public class QuoteSearchRequest
    {
        public QuoteSearchRequest(string projectNumber, int page, int pageSize, CancellationToken cancellationToken)
        {
            ProjectNumber = projectNumber;
            Page = page;
            PageSize = pageSize;
            CancellationToken = cancellationToken;
        }

        public string ProjectNumber { get; set; }
        public int Page { get; set; }
        public int PageSize { get; set; }

        [JsonIgnore]
        public CancellationToken CancellationToken { get; set; }
    }
}
