/*
 * Shows, hides or closes a window; each call takes an untyped host state.
 */
namespace Velledex.DeviceUI.Actions.Interfaces
{
    public interface IActionUiRequestHandler
    {
        void ShowWindow(object hostState);
        void HideWindow(object hostState);
        void CloseWindow(object hostState);
    }
}
