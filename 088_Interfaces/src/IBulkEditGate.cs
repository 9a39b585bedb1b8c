/*
 * Subscribes a publishing setup for marked items with a callback.
 */
using System;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

public interface IBulkEditGate
{
	bool SubscribeMarked(ConfigurationPublishingSetup setup, Action<ConfigurationPublishingSetup> callback);

	/// <summary>
	/// Unsubscribing takes the node and subscription id rather than the setup, so callers must keep
	/// both.
	/// </summary>
	bool UnsubscribeMarked(IConfigurationReferenceNode node, SubscriptionId subscriptionId);
}
