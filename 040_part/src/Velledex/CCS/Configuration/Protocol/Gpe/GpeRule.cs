/*
 * Supplies the set of collaborators for the GPE protocol. Each override builds a fresh object from
 * the arguments the caller passes and returns it, and the rule keeps no state between calls. Most
 * arguments are forwarded unchanged and in order to the common implementations. The device icon
 * builder and the commit actions builder ignore some or all of their arguments. The constructor
 * only sets the inherited Protocol property.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common;
using Velledex.CCS.Configuration.Common.ActionHandler;
using Velledex.CCS.Configuration.Common.Interfaces.Blocks;
using Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.Common.ReferenceBuilder;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Protocol.Gpe
{
    /// <summary>
    /// Protocol rule for GPE devices (generic devices such as Modbus devices on the GPE channel): the
    /// common attribute resolvers and action handler, top-level menus and device icon by their
    /// description symbols (the devices have no blocks), the non-HART reference list builder, no
    /// post-commit actions, and the GPE protocol for the EDD engine.
    /// </summary>
    public class GpeRule : CommonProtocolRule
    {
        public GpeRule()
        {
            // Protocol is inherited from CommonProtocolRule, and setting it here gives every
            // GpeRule its own GpeProtocol instance from construction.
            Protocol = new GpeProtocol();
        }

        public override IActionHandler GetActionHandler(
            ICircularDependencyChecker circularDependencyChecker,
            IEddService eddService,
            IView view,
            IWorkspaceDirector workspaceDirector,
            IDynamicVariableScheduler dynamicVariableScheduler,
            IDefaultValueResolver defaultValueResolver,
            IAttributeResolverLocator attributeResolverLocator,
            ICallContextManager callContextManager,
            IReferenceBuilderLocator referenceBuilderLocator,
            ILogger logger,
            INotificationService notificationService,
            IActionConfigureCallback actionConfigureCallback,
            object actionConfigureCallbackState,
            IActionModifier actionModifier,
            IConfigChangeCounterService configChangeCounterService)
        {
            // All fifteen arguments, including the callback state object, go to ActionHandler in
            // the order received. Any change to the parameter order of the ActionHandler
            // constructor has to be mirrored here.
            return new ActionHandler(circularDependencyChecker, eddService, view, workspaceDirector, dynamicVariableScheduler,
                defaultValueResolver, attributeResolverLocator, callContextManager, referenceBuilderLocator, logger,
                notificationService, actionConfigureCallback, actionConfigureCallbackState, actionModifier, configChangeCounterService);
        }

        public override ITopLevelMenuBuilder GetTopLevelMenuBuilder(IEddService eddService, IPackageService packageService, SystemId systemId, ILogger logger)
        {
            // Each call creates a new TopLevelMenuProvider, and the system id and package service
            // are passed straight through.
            return new TopLevelMenuProvider(eddService, packageService, systemId, logger);
        }

        public override IDeviceIconBuilder GetDeviceIconBuilder(IEddService eddService, IBlockHandleResolver blockHandleResolver)
        {
            // blockHandleResolver is accepted to satisfy the override but is not passed on, so the
            // provider works from eddService alone.
            return new DeviceIconProvider(eddService);
        }

        public override IReferenceListBuilder GetReferenceListBuilder(IEddService eddService, ITopLevelMenuBuilder topLevelMenuBuilder,
            IVariableItemTypeResolver itemTypeResolver, IWorkspaceDirector workspaceDirector, IReferenceBuilderLocator referenceBuilderLocator,
            IParameterTypeResolver parameterTypeResolver, IBlockHandleResolver blockHandleResolver, IDeviceIconBuilder deviceIconBuilder, ILogger logger)
        {
            // Unlike the icon builder, this call forwards blockHandleResolver together with the
            // other eight arguments, in the same order as received.
            return new NonHartReferenceListBuilder(eddService, topLevelMenuBuilder, itemTypeResolver, workspaceDirector, referenceBuilderLocator,
                parameterTypeResolver, blockHandleResolver, deviceIconBuilder, logger);
        }

        public override ICommitActions GetCommitActions(IWorkspaceDirector workspaceDirector, IEddService eddService, IActionHandler actionHandler,
            ILogger logger, IActionConfigureCallback configurationSpecifierUnsolicitedUICallback, object configurationSpecifierUnsolicitedUICallbackState)
        {
            // Every argument is ignored, including the UI callback and its state, and each call
            // returns a new EmptyCommitActions.
            return new EmptyCommitActions();
        }

        public override CommProtocolEnum GetProtocolForEddService()
        {
            // This returns a constant, so the EDD service is always given GPE for this rule,
            // whatever the device.
            return CommProtocolEnum.GPE;
        }
    }
}
