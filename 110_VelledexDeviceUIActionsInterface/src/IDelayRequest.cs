/*
 * Response object that exposes a Timer value and a StopTimer method.
 */
namespace Velledex.DeviceUI.Actions.Interfaces
{
    public interface IDelayRequest : IActionResponseObject
    {
        uint Timer { get; }

        void StopTimer();
    }
}
