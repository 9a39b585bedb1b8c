/*
 * Event type for a compare-node selection change under way, with an untyped object payload.
 */
using Velledex.Utilities.Common.Events;


namespace Velledex.DeviceUI.Compare.Common.Events
{
    public class CompareNodeSelectionUpdatingEvent : CompositePresentationEvent<object>
    {
    }
}
