/*
 * Two sender choices for outgoing email, numbered 1 and 2.
 */
namespace ValroNix.Models
{
    public enum EmailFromType
    {
        NoReply = 1,
        Support = 2
    }
}
