/*
 * Tracks which init, refresh or exit action phase a complex item is in.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public enum ComplexItemActionState
    {
        NoActionRunning = 0,
        InitActionRunning = 1,
        RefreshActionRunning = 2,
        ExitActionRunning = 3,
        InitActionAborted = 4,
        RefreshActionsPending = 5,
    }
}
