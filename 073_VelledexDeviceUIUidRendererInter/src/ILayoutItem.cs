/*
 * Any layout element that occupies a number of horizontal and vertical span units.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface ILayoutItem
    {
        ushort XSpanCount { get; }

        ushort YSpanCount { get; }

    }
}
