/*
 * Pairs a settable subscription token with an action that takes event arguments as an object
 * array.
 */
using System;
using Velledex.CCS.UipHosting.UipRenderer.Common.Events;
namespace Velledex.CCS.UipHosting.UipRenderer.Common.Events
{
	public interface IEventSubscription
	{
		SubscriptionToken SubscriptionToken { get; set; }
		Action<object[]> GetExecutionStrategy();
	}
}
