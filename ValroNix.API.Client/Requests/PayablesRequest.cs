/*
 * Paging for a payables query; both values are nullable, so a caller may leave either unset.
 */
namespace ValroNix.API.Client.Requests
{
    public class PayablesRequest
    {
        public PayablesRequest(int? pageSize, int? page)
        {
            PageSize = pageSize;
            Page = page;
        }

        public int? PageSize { get; set; }
        public int? Page { get; set; }
    }
}
