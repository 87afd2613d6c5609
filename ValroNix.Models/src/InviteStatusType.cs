/*
 * Seven invitation states numbered 1 to 7, with no zero member.
 */
namespace ValroNix.Models
{
    public enum InviteStatusType
    {
        Pending = 1,
        Rejected = 2,
        Accepted = 3,
        Invited = 4,
        Active = 5,
        NotResponded = 6,
        Created = 7
    }
}
