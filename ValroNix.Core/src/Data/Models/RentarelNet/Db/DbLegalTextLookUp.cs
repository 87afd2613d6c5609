using SQLite;

namespace ValroNix.Core.Data.Models.RentarelNet.Db
{
    /// <summary>
    /// A legal text (terms of use, privacy policy) by Code; Text holds its HTML.
    /// </summary>
    [Table("LegalTextLookUp")]
    public class DbLegalTextLookUp
    {
        [PrimaryKey]
        public int LegalTextLookUpId { get; set; }
        public string Code { get; set; }
        public string Text { get; set; }
        public bool Active { get; set; }
    }
}
