/*
 * Supplies the HART-specific pieces of the configuration layer. It extends CommonProtocolRule and
 * overrides its factory methods, so each one returns a HART or shared implementation built from
 * the services passed in. The constructor fixes the protocol object and GetProtocolForEddService
 * fixes the EDD protocol to HART. Attribute resolvers are the base list with four HART resolvers
 * added. The remaining factories forward their arguments to a single implementation each and keep
 * no state between calls.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common;
using Velledex.CCS.Configuration.Common.ActionHandler;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Common.Interfaces.Blocks;
using Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.Common.ReferenceBuilder;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using CommProtocolEnum = Velledex.CCS.Fdi.Core.CommProtocolEnum;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Configuration.Constants;

namespace Velledex.CCS.Configuration.Protocol.Hart
{
    public class HartProtocolRule : CommonProtocolRule
    {
        public HartProtocolRule()
        {
            // Protocol is set here so that it is in place before any factory method is called on
            // the rule; the 5u argument is passed unchanged.
            Protocol = new HartProtocol(5u);
        }

        public override List<IAttributeResolver> GetAttributeResolvers(
            IEddService eddService,
            IAttributeValueErrorHandlerLocator attributeValueErrorHandlerLocator,
            ILogger logger,
            IWorkspaceDirector workspaceDirector,
            ICallContextManager callContextManager,
            IDefaultValueResolver defaultValueResolver,
            IScalingValueResolver scalingValueResolver,
            IAxisMinMaxResolver axisMinMaxResolver,
            bool isFdiCompliant)
        {
            // The base list is built first with every argument. The four HART resolvers are
            // appended after it, so base resolvers always come first in the returned list.
            var resolvers = base.GetAttributeResolvers(
                eddService,  
                attributeValueErrorHandlerLocator,
                logger,
                workspaceDirector, 
                callContextManager,
                defaultValueResolver, 
                scalingValueResolver, 
                axisMinMaxResolver, 
                isFdiCompliant);

            // Each HART resolver receives only the EDD service, the error handler locator and the
            // logger; the other arguments reach only the base resolvers.
            var cycleTimeAttributeResolver = new CycleTimeAttributeResolver(eddService, attributeValueErrorHandlerLocator, logger);
            var bracketIndexLabelResolver = new BracketIndexLabelResolver(eddService, attributeValueErrorHandlerLocator, logger);
            var parameterHelpResolver = new ParameterHelpResolver(eddService, attributeValueErrorHandlerLocator, logger);
            var handlingAttributeResolver = new HandlingAttributeResolver(eddService, attributeValueErrorHandlerLocator, logger);

            // Appended in a fixed order: cycle time, bracket index label, parameter help,
            // handling.
            resolvers.Add(cycleTimeAttributeResolver);
            resolvers.Add(bracketIndexLabelResolver);
            resolvers.Add(parameterHelpResolver);
            resolvers.Add(handlingAttributeResolver);
            return resolvers;
        }

        public override IActionHandler GetActionHandler(
            ICircularDependencyChecker circularDependencyChecker,
            IEddService eddService,
            IView view,
            IWorkspaceDirector workspaceDirector,
            IDynamicVariableScheduler dynamicVarScheduler,
            IDefaultValueResolver defaultValueResolver,
            IAttributeResolverLocator attributeResolverLocator,
            ICallContextManager callContextManager,
            IReferenceBuilderLocator referenceBuilderLocator,
            ILogger logger,
            INotificationService notificationService,
            IActionConfigureCallback configurationSpecifierUnsolicitedUICallback,
            object configurationSpecifierUnsolicitedUICallbackState,
            IActionModifier actionModifier,
            IConfigChangeCounterService configChangeCounterService)
        {
            // All fifteen arguments are forwarded unchanged and in the same order, including the
            // unsolicited UI callback and its state object.
            return new HartActionHandler(
                circularDependencyChecker,
                eddService,
                view,
                workspaceDirector,
                dynamicVarScheduler,
                defaultValueResolver,
                attributeResolverLocator,
                callContextManager,
                referenceBuilderLocator,
                logger,
                notificationService,
                configurationSpecifierUnsolicitedUICallback,
                configurationSpecifierUnsolicitedUICallbackState,
                actionModifier,
                configChangeCounterService);
        }

        public override ITopLevelMenuBuilder GetTopLevelMenuBuilder(
            IEddService eddService,
            IPackageService packageService,
            SystemId systemId,
            ILogger logger)
        {
            // The package service and system id given here are passed on to the menu provider.
            return new TopLevelMenuProvider(eddService, packageService, systemId, logger);
        }

        public override IDeviceIconBuilder GetDeviceIconBuilder(IEddService eddService, IBlockHandleResolver blockHandleResolver)
        {
            // The block handle resolver is not used; the icon provider is built from the EDD
            // service alone.
            return new DeviceIconProvider(eddService);
        }

        public override IReferenceListBuilder GetReferenceListBuilder(IEddService eddService, ITopLevelMenuBuilder topLevelMenuBuilder,
            IVariableItemTypeResolver itemTypeResolver, IWorkspaceDirector workspaceDirector, IReferenceBuilderLocator referenceBuilderLocator,
            IParameterTypeResolver parameterTypeResolver, IBlockHandleResolver blockHandleResolver, IDeviceIconBuilder deviceIconBuilder, ILogger logger)
        {
            // All nine arguments go to the shared ReferenceListBuilder, including the menu builder
            // and icon builder that this rule's own factory methods create.
            return new ReferenceListBuilder(eddService, topLevelMenuBuilder, itemTypeResolver,
                workspaceDirector, referenceBuilderLocator, parameterTypeResolver, blockHandleResolver, deviceIconBuilder, logger);
        }

        public override ICommitActions  GetCommitActions(IWorkspaceDirector workspaceDirector, IEddService eddService,
                                                      IActionHandler actionHandler, ILogger logger,
                                                      IActionConfigureCallback configurationSpecifierUnsolicitedUICallback,
                                                      object configurationSpecifierUnsolicitedUICallbackState)
        {
            // The commit actions receive the action handler passed in, which is normally the one
            // GetActionHandler returns, along with the same unsolicited UI callback and state.
            return new HartCommitActions(workspaceDirector, eddService, actionHandler, logger,
                                     configurationSpecifierUnsolicitedUICallback, configurationSpecifierUnsolicitedUICallbackState);
        }

        public override CommProtocolEnum GetProtocolForEddService()
        {
            // Always HART, whatever the version given to the protocol object in the constructor.
            return CommProtocolEnum.HART;
        }
    }
}
