/*
 * An event type with an object payload and no members of its own; its distinct type identifies it.
 */
using Velledex.Utilities.Common.Events;
namespace Velledex.DeviceScreens.Common.Events
{
    public class ScanDeviceCompletedEvent : CompositePresentationEvent<object>
    {
        public ScanDeviceCompletedEvent()
        {
        }
    }
}
