/*
 * Kinds of time value; Double is 0 and is therefore the default.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public enum TimeValueType : int
    {
        Double,
        UInt,
        Time,
        Undefined,
        Relative,
        Absolute,
    }
}
