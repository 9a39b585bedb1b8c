namespace Velledex.DeviceUI.Actions.Interfaces
{
    /// <summary>
    /// Marks an object an action dialog shows for one device request (delay, selection, input,
    /// UID request ...) and takes the user's answer from.
    /// </summary>
    public interface IActionResponseObject
    {
    }
}
