using Velledex.CCS.Client.Interfaces;
using Velledex.Utilities.Common.Events;

namespace Velledex.DeviceScreens.ViewModel.Events
{
    /// <summary>
    /// Event to notify that the DD templates window is to be opened
    /// </summary>
    public class ShowDdTemplatesWindowEvent : CompositePresentationEvent<IView>
    {
    }
}
