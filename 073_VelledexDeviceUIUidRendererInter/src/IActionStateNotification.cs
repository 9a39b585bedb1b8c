/*
 * Receives action state changes along with the action's id and type and the client state object
 * the caller supplied.
 */
using Velledex.CCS.Common.Actions;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// Notify the GUI
    /// </summary>
    public interface IActionStateNotification
    {
        void UpdateState(ActionId actionId, ActionStateEnum actionState, ActionTypeEnum actionType, object clientState);
    }
}
