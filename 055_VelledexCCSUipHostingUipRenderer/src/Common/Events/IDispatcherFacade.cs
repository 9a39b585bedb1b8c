/*
 * Queues a delegate, with one argument, for asynchronous invocation.
 */
using System;
using Velledex.CCS.UipHosting.UipRenderer.Common.Events;
namespace Velledex.CCS.UipHosting.UipRenderer.Common.Events
{
	public interface IDispatcherFacade
	{
		void BeginInvoke(Delegate method, object arg);
	}
}
