/*
 * Event type whose payload is a bare SubscriptionId; it is the counterpart of SubscribeEvent.
 */
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.Utilities.Common.Events;

namespace Velledex.DeviceUI.UidRenderer.Common.Events
{
    public class UnsubscribeEvent : CompositePresentationEvent<SubscriptionId>
    {
    }
}
