/*
 * Receives an action state together with an untyped id through Invoke.
 */
using Velledex.CCS.Common.Actions;
namespace Velledex.DeviceUI.Actions.Interfaces
{
    public interface IActionStatusCallback
    {
        void Invoke(object id, ActionStateEnum state);
    }
}
