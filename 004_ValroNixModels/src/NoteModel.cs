using ValroNix.Models.Enums;
using System;

namespace ValroNix.Models
{
    /// <summary>
    /// Note attached to some entity; EntityId is read together with Type to know which kind.
    /// </summary>
    public class NoteModel : BaseModel
    {
        public override int Id { get; set; }

        public NoteType Type { get; set; }

        public int EntityId { get; set; }

        public string Value { get; set; }

        public string TakenBy { get; set; }

        public DateTimeOffset TakenDate { get; set; }

        /// <summary>
        /// Internal notes are flagged separately from ordinary notes.
        /// </summary>
        public bool Internal { get; set; }
    }
}
