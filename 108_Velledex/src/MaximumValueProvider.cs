/*
 * Passes the names MaxValue and MaximumValue, with the subscription manager, publish handler
 * factory and logger, to ResourceAxisAttributeProvider, from which it takes all its behaviour.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Framework.Core.Subscription;

public class MaximumValueProvider : ResourceAxisAttributeProvider
{
    public MaximumValueProvider(ISubscriptionManager subscriptionManager, IPublishHandlerFactory publishHandlerFactory, ILogger logger)
        : base("MaxValue", "MaximumValue", subscriptionManager, publishHandlerFactory, logger)
    {
        // Intentionally left blank.
    }
}
