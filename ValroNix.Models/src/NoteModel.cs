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

        /// <summary>
        /// Other names for Value, TakenBy and TakenDate.
        /// </summary>
        public string Text { get { return Value; } set { Value = value; } }

        public string AddedBy { get { return TakenBy; } set { TakenBy = value; } }

        public DateTimeOffset Created { get { return TakenDate; } set { TakenDate = value; } }

        /// <summary>
        /// The photo the note was taken on, if any.
        /// </summary>
        public PhotoModel NotePhoto { get; set; }
    }
}
