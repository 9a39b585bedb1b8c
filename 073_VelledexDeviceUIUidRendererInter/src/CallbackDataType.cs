/*
 * Tags the kind of data a renderer callback carries, using fixed numeric values.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public enum CallbackDataType
    {
        EditState = 0,
        ActionState = 1,
        LaunchSubwindow = 2,
        InternalSave = 3,
        Error = 4,
        ExitModeReady = 5
    }
}
