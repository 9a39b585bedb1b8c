using Velledex.DeviceScreens.Interfaces;
using Velledex.Utilities.Common.Events;

namespace Velledex.DeviceScreens.ViewModel.Events
{
    /// <summary>
    /// Event to notify that application initiliazed is not successful
    /// </summary>
    public class UnsuccessfulInitializationEvent : CompositePresentationEvent<INodeDetails>
    {
    }
}
