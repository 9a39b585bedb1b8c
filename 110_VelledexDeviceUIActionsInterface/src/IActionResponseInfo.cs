/*
 * Carries a response value and two abort flags to BeginInvokeResponse.
 */
namespace Velledex.DeviceUI.Actions.Interfaces
{
    public interface IActionResponseInfo
    {
        bool IsVariableActionAborted { get; }
        bool IsAborted { get; }
        object Value { get; }
    }
}
