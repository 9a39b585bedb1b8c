using Velledex.Utilities.Common.Events;
using Velledex.Utilities.Common.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.DeviceScreens.Common.Events
{
    /// <summary>
    /// This class allows decoupled applications to send messages to each other using publish/subscribe semantics.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        /// <summary>
        /// Static and settable, so it is shared by every screen in the process and starts as null
        /// until something assigns it.
        /// </summary>
        private static IEventAggregator _current;

        /// <summary>
        /// Gets the current singleton instance of the <see cref="EventAggregator"/>.
        /// </summary>
        /// <value>The current.</value>
        public static IEventAggregator Current
        {
            get 
            {
                return _current;
            }

            set
            {
                _current = value;
            }
        }

        private readonly List<EventBase> _events = new List<EventBase>();

        /// <summary>
        /// Gets the one instance of the event type, created on its first request.
        /// </summary>
        public TEventType GetEvent<TEventType>() where TEventType : EventBase
        {
            lock (_events)
            {
                TEventType eventInstance = _events.FirstOrDefault(e => e.GetType() == typeof(TEventType)) as TEventType;
                if (eventInstance == null)
                {
                    eventInstance = System.Activator.CreateInstance<TEventType>();
                    _events.Add(eventInstance);
                }

                return eventInstance;
            }
        }
    }
}
