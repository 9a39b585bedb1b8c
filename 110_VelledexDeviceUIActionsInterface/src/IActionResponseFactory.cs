/*
 * Creates an IActionResponse from a response callback that is passed as an untyped object.
 */
namespace Velledex.DeviceUI.Actions.Interfaces
{
    using Velledex.DeviceUI.Actions.Interfaces;

    public interface IActionResponseFactory
    {
        IActionResponse CreateActionResponse(
            object responseCallback
        );
    }
}
