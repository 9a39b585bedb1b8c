/*
 * Lists the processing states that an action view model reports through its ProcessState property.
 */
namespace Velledex.DeviceUI.Actions.Interfaces
{
    public enum ActionProcessStateEnum
    {
        Created,
        Ongoing,
        Finish,
        Closing,
        Blocked,
        WaitingForResponse,
        ActionRequested,
        ActionSubmissionAcknowledged,
        ActionUiRequestUnfulfilled,
        Canceled,
        Valid,
    }
}
