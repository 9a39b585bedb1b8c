/*
 * Contract for getting an event object by its type, which EventAggregator implements.
 */
using Velledex.CCS.UipHosting.UipRenderer.Common.Events;
namespace Velledex.CCS.UipHosting.UipRenderer.Common.Events
{
	public interface IEventAggregator
	{
		TEventType GetEvent<TEventType>() where TEventType : EventBase;
	}
}
