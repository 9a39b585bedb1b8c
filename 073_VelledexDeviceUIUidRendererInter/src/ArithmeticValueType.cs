/*
 * Lists the kinds of value an arithmetic parameter's data can take.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public enum ArithmeticValueType
    {
        Double,
        Int,
        Unsigned,
        Undefined,
        Float,
        String,
    }
}
