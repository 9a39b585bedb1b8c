/*
 * Value error kinds; None is 0 and is therefore the default.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public enum ValueTypeError : int
    {
        None,
        Write,
        Quality,
        Undefined,
    }
}
