/*
 * Declares no members, so values arise only as default 0 or casts.
 */
namespace Encore.DataContainers
{
    public enum DeviceType
    {

    }
}
