/*
 * Texts for sharing a drug summary by email: a link base, an HTML body template and a subject
 * template.
 */
namespace ValroNix.Core.Config
{
    public static class EmailMessages
    {
        public const string rentarelSite = "http://www.druginfo.example/getmobile/";
        /// <summary>
        /// Ends with an empty query value, so a label id is appended straight after it.
        /// </summary>
        public const string drugSummaryLink = "http://www.druginfo.example/drug-summary/?cid=mobileRENTAREL&druglabelid=";
        /// <summary>
        /// HTML body: {0} appears twice, as link target and link text, and {1} is used once for the
        /// "Learn more" link.
        /// </summary>
        public const string emailBody = "You may be interested in the following drug information:<br/><br/><a href='{0}'>{0}</a><br/><br/>Sent using the <i>mobile</i>RENTAREL app<br/><br/><a href='{1}'>Learn more</a> about the free mobileRENTAREL app. Versions available for iPhone&reg;, iPad&reg; and Android&trade; devices.<br/><br/><br/>";
        public const string emailSubject = "mobileRENTAREL: {0}";
    }
}
