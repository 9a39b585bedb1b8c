/*
 * Event type for a completed compare-node selection change, with an untyped object payload.
 */
using Velledex.Utilities.Common.Events;


namespace Velledex.DeviceUI.Compare.Common.Events
{
    public class CompareNodeSelectionUpdatedEvent : CompositePresentationEvent<object>
    {
    }
}
