/*
 * Hands out one shared instance per event type, created on first request and kept in the list for
 * the aggregator's lifetime. Current is a settable static and is null until something assigns it.
 */
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.UipHosting.UipRenderer.Common.Events;
namespace Velledex.CCS.UipHosting.UipRenderer.Common.Events
{
	public class EventAggregator : IEventAggregator
	{
		private readonly List<EventBase> _events = new List<EventBase>();
		public static IEventAggregator Current { get; set; }
		public TEventType GetEvent<TEventType>() where TEventType : EventBase
		{
			lock (_events)
			{
				// Matching is by exact runtime type, so an instance of a subclass already in the
				// list never satisfies a request for its base type.
				TEventType eventInstance = _events.FirstOrDefault((EventBase e) => e.GetType() == typeof(TEventType)) as TEventType;
				if (eventInstance == null)
				{
					// Activator.CreateInstance needs a public parameterless constructor and throws
					// if TEventType has none, since the generic constraint does not require one.
					eventInstance = System.Activator.CreateInstance<TEventType>();
					_events.Add(eventInstance);
				}
				return eventInstance;
			}
		}
	}
}
