/*
 * Passes the names MinValue and MinimumValue, with the subscription manager, publish handler
 * factory and logger, to ResourceAxisAttributeProvider, from which it takes all its behaviour.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Framework.Core.Subscription;

public class MinimumValueProvider : ResourceAxisAttributeProvider
{
    public MinimumValueProvider(ISubscriptionManager subscriptionManager, IPublishHandlerFactory publishHandlerFactory, ILogger logger)
        : base("MinValue", "MinimumValue", subscriptionManager, publishHandlerFactory, logger)
    {
        // Intentionally left blank.
    }
}
