using Velledex.DeviceScreens.Common.TransferConfig;
using Velledex.Utilities.Common.Events;

namespace Velledex.DeviceScreens.ViewModel.Events
{
    /// <summary>
    /// Event to notify that transfer configuration window is to be opened
    /// </summary>
    public class ShowTransferConfigWindowEvent : CompositePresentationEvent<TransferConfigViewSpecifier>
    {
    }
}
