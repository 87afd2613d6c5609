/*
 * Lists the two mobile platforms a device can have, numbered 1 and 2.
 */
namespace ValroNix.Models
{
    public enum DevicePlatformType
    {
        Andrioid = 1,
        iOS = 2
    }
}
