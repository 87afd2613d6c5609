/*
 * Maps a row of the My Saved list, which SavedItem.ToDb fills with Created set to the current UTC
 * time.
 */
using System;
using SQLite;

namespace ValroNix.Core.Data.Models.UserInfo.Db
{
    [Table("SavedItem")]
    public class DbSavedItem
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int ItemId { get; set; }
        /// <summary>
        /// Holds the RecentOrSavedItemType value as an int.
        /// </summary>
        public int ItemType { get; set; }
        public string Heading { get; set; }
        public string SubHeading { get; set; }
        public DateTime Created { get; set; }
    }
}
