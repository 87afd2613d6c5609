/*
 * Pairs a feature description with a timeout measured in seconds.
 */
namespace ValroNix.Core.Models
{
    public class AppFeature
    {
        #region Properties

        public string Description { get; set; }
        public int TimeoutSeconds { get; set; }

        #endregion
    }
}
