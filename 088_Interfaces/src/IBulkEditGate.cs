using System;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

/// <summary>
/// Same shape as ITransferGate, but used for bulk editing.
/// </summary>
public interface IBulkEditGate
{
	bool TryStartBulkEdit(ConfigurationPublishingSetup setup, Action<ConfigurationPublishingSetup> callback);

	bool TryAttachSubscription(IConfigurationReferenceNode node, SubscriptionId subscriptionId);
}
