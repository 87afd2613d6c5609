using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    /// <summary>
    /// Photo for an estimate, with original, display and thumbnail links each capped at 500.
    /// </summary>
    public class PhotoModel : BaseModel
    {
        public override int Id { get; set; }

        public int EstimateId { get; set; }

        [StringLength(250)]
        public string Name { get; set; }

        public string LastNote { get; set; }

        [StringLength(500)]
        public string OriginalUrl { get; set; }

        [StringLength(500)]
        public string Url { get; set; }

        [StringLength(500)]
        public string ThumbnailUrl { get; set; }

        /// <summary>
        /// Nullable, so whether the photo shows related damage can be unknown.
        /// </summary>
        public bool? RelatedDamage { get; set; }

        public int? VehiclePanelId { get; set; }

        public VehiclePanelModel VehiclePanel { get; set; }

        /// <summary>
        /// The category list may be null; callers must check before iterating.
        /// </summary>
        public IList<EstimatePhotoCategoryModel> EstimatePhotoCategories { get; set; }
    }
}
