/*
 * Declares a composite presentation event type whose published payload is an IView.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.Utilities.Common.Events;

namespace Velledex.DeviceScreens.ViewModel.Events
{
    public class ShowModifyCriticalParameterWindowEvent : CompositePresentationEvent<IView>
    {
    }
}
