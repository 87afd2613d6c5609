/*
 * Describes an estimate photo: names, storage URLs at several sizes, panel link, categories,
 * capture details and optional raw bytes. Several properties are aliases that read and write
 * another field, so either name changes the same stored value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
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

        public bool? RelatedDamage { get; set; }

        public int? VehiclePanelId { get; set; }

        public VehiclePanelModel VehiclePanel { get; set; }

        public IList<EstimatePhotoCategoryModel> EstimatePhotoCategories { get; set; }

        /// <summary>
        /// Other names for Name, ThumbnailUrl and LastNote.
        /// </summary>
        public string PhotoName { get { return Name; } set { Name = value; } }

        /// <summary>
        /// ThumbnailUri and ThumbnailUrl share storage, so when both are assigned the later
        /// assignment wins. The same holds for PhotoName with Name and for Notes with LastNote.
        /// </summary>
        public string ThumbnailUri { get { return ThumbnailUrl; } set { ThumbnailUrl = value; } }

        public string Notes { get { return LastNote; } set { LastNote = value; } }

        public int EstimatePhotoId { get; set; }

        public int PhotoType { get; set; }

        public DateTimeOffset? DateTaken { get; set; }

        public string PhotoOriginalName { get; set; }

        public int? PhotoNumber { get; set; }

        public int? LineItemPhotoId { get; set; }

        public int? SortOrder { get; set; }

        [StringLength(500)]
        public string LargeUri { get; set; }

        [StringLength(500)]
        public string MediumUri { get; set; }

        [StringLength(500)]
        public string SmallUri { get; set; }

        /// <summary>
        /// Bytes and ThumbnailBytes carry no length attribute, unlike the 500-character URL fields,
        /// and stay null unless a caller fills them.
        /// </summary>
        public byte[] Bytes { get; set; }

        public byte[] ThumbnailBytes { get; set; }

        public int? Devicex { get; set; }

        public int? Devicey { get; set; }
    }
}
