/*
 * Subscribes a publishing setup for modified items with a callback.
 */
using System;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

public interface ITransferGate
{
	bool SubscribeModified(ConfigurationPublishingSetup setup, Action<ConfigurationPublishingSetup> callback);

	/// <summary>
	/// As with the marked-item gate, unsubscribing needs the node and subscription id rather than
	/// the setup.
	/// </summary>
	bool UnsubscribeModified(IConfigurationReferenceNode node, SubscriptionId subscriptionId);
}
