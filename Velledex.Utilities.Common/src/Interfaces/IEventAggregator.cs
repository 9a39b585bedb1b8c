using Velledex.Utilities.Common.Events;

namespace Velledex.Utilities.Common.Interfaces
{
    /// <summary>
    /// Hands out the one shared instance of each event type, so that publishers and subscribers
    /// that do not know each other meet on it.
    /// </summary>
    public interface IEventAggregator
    {
        /// <summary>
        /// The shared instance of the event type.
        /// </summary>
        TEventType GetEvent<TEventType>() where TEventType : EventBase;
    }
}
