/*
 * Reports whether in-app messages may be shown.
 */
namespace ValroNix.Core.Notifications.Interfaces
{
    public interface IPermitInAppMessages
    {
        bool PermitInAppMessages();
    }
}
