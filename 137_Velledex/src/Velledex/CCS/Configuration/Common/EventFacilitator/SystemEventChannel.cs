/*
 * Gives each payload type one event channel, created on first request and shared by every later
 * request for that type; the lock keeps concurrent first requests from creating two.
 */
using System;
using System.Collections.Generic;

namespace Velledex.CCS.Configuration.Common.EventFacilitator
{
    /// <summary>
    /// The event channels of one system, one per payload type.
    /// </summary>
    public class SystemEventChannel : IEventSourceProvider
    {
        private readonly Dictionary<Type, object> channels = new Dictionary<Type, object>();

        public EventChannel<TPayload> GetEventChannel<TPayload>()
        {
            lock (channels)
            {
                if (!channels.TryGetValue(typeof(TPayload), out object channel))
                {
                    channel = new EventChannel<TPayload>();
                    channels.Add(typeof(TPayload), channel);
                }

                // The cast holds because each entry is keyed by its channel's own payload type.
                return (EventChannel<TPayload>)channel;
            }
        }
    }
}
