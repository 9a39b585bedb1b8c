/*
 * Response object carrying an input value, a settable validity flag and balloon popup data.
 */
namespace Velledex.DeviceUI.Actions.Interfaces
{
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    public interface IInputLocalVariable : IActionResponseObject
    {
        object Value { get; }
        bool IsInputValid { get; set; }
        IBalloonInfoData PopupBalloonInfoData { get; }
    }
}
