using System.Collections.Generic;

namespace ValroNix.Core.Data.Models.Common
{
    /// <summary>
    /// A product found by the interaction checker's drug search.
    /// </summary>
    public class InteractionDrugSearchInfo
    {
        public string ProductId { get; set; }
        public string ProductName { get; set; }
        public SearchHelper SearchHelper { get; set; }
    }

    public class InteractionDrugSearchResults
    {
        public List<InteractionDrugSearchInfo> Results { get; } = new List<InteractionDrugSearchInfo>();
    }
}
