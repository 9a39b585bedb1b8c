/*
 * Two factory contracts. The first registers, per Type, a delegate that builds an attribute
 * provider from a subscription manager, an address space, a publish handler factory and a logger,
 * and then creates providers for a list of types. The second creates an attribute updater for a
 * type and a call context.
 */
using System;
using System.Collections.Generic;

using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core.Subscription;

namespace Velledex.CCS.InformationModel.Framework.Core
{
    public interface IAttributeProviderFactory
    {
        void RegisterAttributeProvider(Type attributeProviderType, Func<ISubscriptionManager, IAddressSpace, IPublishHandlerFactory, ILogger, IAttributeProvider> factoryMethod);
        IEnumerable<IAttributeProvider> CreateAttributeProviders(IEnumerable<Type> attributeProviderTypes);
    }

    public interface IPublishHandlerFactory
    {
        IAttributeUpdater CreatePublishHandler(Type toType, CallContext callContext);
    }
}
