/*
 * Base for protocol rules: it supplies a default list of attribute resolvers and leaves each
 * protocol to build its own action handler, menu, icon, reference list and commit actions.
 * Protocol must be assigned before GetAttributeResolvers runs, because one resolver receives its
 * value during that call. The abstract factories depend on one another through their parameters. A
 * top-level menu builder and a device icon builder are inputs to GetReferenceListBuilder, and an
 * action handler is an input to GetCommitActions, so callers obtain those first.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.AttributeResolver;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Common.Interfaces.Blocks;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker;
using Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces;
using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;
#pragma warning disable 67

namespace Velledex.CCS.Configuration.Common
{
    public abstract class CommonProtocolRule : IProtocolRule
    {
        /// <summary>
        /// Backing field for Protocol, null until something assigns it.
        /// </summary>
        IProtocol protocol;
        public IProtocol Protocol {get{return protocol;}set{protocol = value;}}
        /// <summary>
        /// Virtual, so a subclass can replace or extend the list. Each resolver is built here from
        /// the shared EDD service, error handler locator and logger. The default value, scaling and
        /// axis resolvers passed in are handed to the resolvers that need them.
        /// </summary>
        public virtual List<IAttributeResolver> GetAttributeResolvers(IEddService eddService, IAttributeValueErrorHandlerLocator attributeValueErrorHandlerLocator, ILogger logger, IWorkspaceDirector workspaceDirector, ICallContextManager callContextManager, IDefaultValueResolver defaultValueResolver, IScalingValueResolver scalingValueResolver, IAxisMinMaxResolver axisMinMaxResolver, bool isFdiCompliant)
        {
            // Built once so that the validity resolver, the visibility resolver and the returned
            // list all use the same instance.
            var lDynamicAttributesResolver = new ListDynamicAttributesResolver(eddService, callContextManager, workspaceDirector, attributeValueErrorHandlerLocator, logger);
            return new List<IAttributeResolver>
                    {
                        new BitHelpResolver(eddService, attributeValueErrorHandlerLocator, logger),
                        new BitLabelResolver(eddService, attributeValueErrorHandlerLocator, logger),
                        new ShortLabelResolver(eddService, attributeValueErrorHandlerLocator, logger),
                        new AggregateValidityResolver(workspaceDirector.View.SystemId, lDynamicAttributesResolver, eddService, attributeValueErrorHandlerLocator, logger),
                        new AggregateVisibilityResolver(lDynamicAttributesResolver, eddService, attributeValueErrorHandlerLocator, logger),
                        new AxisUnitsResolver(eddService, attributeValueErrorHandlerLocator, logger, workspaceDirector),
                        new BitEnumeratedItemResolver(eddService, attributeValueErrorHandlerLocator, logger),
                        new BitEnumeratedItemSetResolver(eddService, attributeValueErrorHandlerLocator, logger),
                        new DefaultValueAttributeResolver(defaultValueResolver, eddService, attributeValueErrorHandlerLocator, logger),
                        new DisplayFormatResolver(eddService, attributeValueErrorHandlerLocator, logger),
                        new EditFormatResolver(eddService, attributeValueErrorHandlerLocator, logger),
                        new EnumeratedItemResolver(eddService, attributeValueErrorHandlerLocator, workspaceDirector, logger),
                        new EnumeratedItemSetResolver(eddService, attributeValueErrorHandlerLocator,  logger),
                        new ImageDataResolver(eddService, attributeValueErrorHandlerLocator, logger),
                        new IndexedItemTypeResolver(eddService, attributeValueErrorHandlerLocator,  logger),
                        new IndexedRefArrayDescSetResolver(eddService, attributeValueErrorHandlerLocator,  logger),
                        new ItemIdAttributeResolver(eddService, attributeValueErrorHandlerLocator, logger),
                        new ChildPrefixAttributeResolver(eddService, attributeValueErrorHandlerLocator, logger),
                        new MinMaxValuesResolver(eddService, attributeValueErrorHandlerLocator, logger, scalingValueResolver),
                        new OrphanAttributesResolver(),
                        new ParameterUnitsResolver(eddService, attributeValueErrorHandlerLocator, logger, workspaceDirector),
                        new ScalingFactorResolver(eddService, attributeValueErrorHandlerLocator, logger),
                        new SimpleAttributesResolver(eddService, attributeValueErrorHandlerLocator, logger),
                        new ChartTypeResolver(eddService, attributeValueErrorHandlerLocator, logger),
                        new HeightResolver(eddService, attributeValueErrorHandlerLocator, logger),
                        new WidthResolver(eddService, attributeValueErrorHandlerLocator, logger),
                        new ChartLengthResolver(eddService, attributeValueErrorHandlerLocator, Protocol, logger),
                        new AxisScalingResolver(eddService, attributeValueErrorHandlerLocator, logger),
                        new EmphasisResolver(eddService, attributeValueErrorHandlerLocator, logger),
                        new GridOrientationResolver(eddService, attributeValueErrorHandlerLocator, logger),
                        new ViewMinMaxResolver(axisMinMaxResolver, eddService, callContextManager, attributeValueErrorHandlerLocator, logger),
                        new UnscaledMinMaxValuesResolver(eddService, attributeValueErrorHandlerLocator, logger),
                        new ValueRankResolver( eddService,  attributeValueErrorHandlerLocator,  logger),
                        new ArrayDimensionsResolver(eddService, attributeValueErrorHandlerLocator, logger),
                        new DataTypeResolver(eddService, attributeValueErrorHandlerLocator, logger),
                        new DescriptionResolver(eddService, attributeValueErrorHandlerLocator, logger),
                        new IndexedItemNameResolver(eddService, attributeValueErrorHandlerLocator, logger),
                        axisMinMaxResolver,
                        lDynamicAttributesResolver
                    };
        }

        /// <summary>
        /// Each protocol builds its own action handler. The configure callback and its state object
        /// are passed as a pair and belong together.
        /// </summary>
        public abstract IActionHandler GetActionHandler(ICircularDependencyChecker circularDependencyChecker, IEddService eddService, Velledex.CCS.Common.Data.View.IView view, IWorkspaceDirector workspaceDirector, IDynamicVariableScheduler dynamicVariableScheduler, IDefaultValueResolver defaultValueResolver, IAttributeResolverLocator attributeResolverLocator, ICallContextManager callContextManager, IReferenceBuilderLocator referenceBuilderLocator, ILogger logger, INotificationService notificationService, IActionConfigureCallback createConfigurationSpecifierAsyncCallback
            , object createConfigurationSpecifierAsyncCallbackState
            , IActionModifier actionModifier
            , IConfigChangeCounterService configChangeCounterService);

        /// <summary>
        /// Per-protocol top-level menu builder, whose result is one of the inputs
        /// GetReferenceListBuilder expects.
        /// </summary>
        public abstract ITopLevelMenuBuilder GetTopLevelMenuBuilder(IEddService eddService, IPackageService packageService, SystemId systemId, ILogger logger);

        /// <summary>
        /// Per-protocol device icon builder, also an input to GetReferenceListBuilder.
        /// </summary>
        public abstract IDeviceIconBuilder GetDeviceIconBuilder(IEddService eddService, IBlockHandleResolver blockHandleResolver);

        /// <summary>
        /// Combines the menu builder, icon builder, type resolvers and block handle resolver into
        /// the protocol's reference list builder.
        /// </summary>
        public abstract IReferenceListBuilder GetReferenceListBuilder(IEddService eddService, ITopLevelMenuBuilder topLevelMenuBuilder, IVariableItemTypeResolver eddWrapperItemTypeResolver, IWorkspaceDirector workspaceDirector, IReferenceBuilderLocator referenceBuilderLocator, IParameterTypeResolver parameterTypeResolver, IBlockHandleResolver blockHandleResolver, IDeviceIconBuilder deviceIconBuilder, ILogger logger);

        /// <summary>
        /// Needs an action handler, so a caller obtains one from GetActionHandler before calling
        /// this.
        /// </summary>
        public abstract ICommitActions GetCommitActions(IWorkspaceDirector workspaceDirector, IEddService eddService, IActionHandler actionHandler, ILogger logger, IActionConfigureCallback configurationSpecifierUnsolicitedUICallback, object configurationSpecifierUnsolicitedUICallbackState);

        /// <summary>
        /// Tells which CommProtocolEnum value this rule's EDD service works with.
        /// </summary>
        public abstract CommProtocolEnum GetProtocolForEddService();
    }
}
