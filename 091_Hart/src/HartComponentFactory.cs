/*
 * Supplies the HART-specific parts of the shared protocol rules. The constructor sets the
 * inherited Protocol once, and most overrides build a new object from the services the caller
 * passes in, so the instance keeps no state beyond Protocol. Attribute resolvers extend the base
 * list rather than replacing it. The action handler and commit actions are HART variants, while
 * the menu, icon and reference-list builders are general providers. GetProtocolForEddService
 * reports HART as a fixed value.
 */
using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Configuration.Common.ActionHandler;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.Common.Interfaces.Blocks;
using Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Common.ReferenceBuilder;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using System.Collections.Generic;

public class HartComponentFactory : ProtocolRuleBase
{
    public HartComponentFactory()
    {
        // Protocol is inherited from ProtocolRuleBase and set only here, so it is in place before
        // any override is called; none of the overrides below change it.
        Protocol = new HartProtocol(5);
    }

    public override List<IAttributeResolver> GetAttributeResolvers(IEddService eddService, IAttributeValueErrorHandlerLocator attributeValueErrorHandlerLocator, ILogger logger, IWorkspaceDirector workspaceDirector, ICallContextManager callContextManager, IDefaultValueResolver defaultValueResolver, IScalingValueResolver scalingValueResolver, IAxisMinMaxResolver axisMinMaxResolver, bool isFdiCompliant)
    {
        // The base list is fetched first so the shared resolvers keep their positions and the two
        // HART resolvers come after them; for example, a base list of 4 resolvers comes back with
        // 6 entries.
        var baseResolvers = base.GetAttributeResolvers(eddService, attributeValueErrorHandlerLocator, logger, workspaceDirector, callContextManager, defaultValueResolver, scalingValueResolver, axisMinMaxResolver, isFdiCompliant);

        //HART specific versions of attribute resolvers
        var bracketIndexLabelResolver = new BracketIndexLabelResolver(eddService, attributeValueErrorHandlerLocator, logger);
        // Both HART resolvers get only the EDD service, error-handler locator and logger; the
        // other resolver services are used only by the base call.
        var handlingAttributeResolver = new HandlingAttributeResolver(eddService, attributeValueErrorHandlerLocator, logger);

        // Adding to the list changes the very object the base call returned, and that same list is
        // what this method returns.
        baseResolvers.Add(bracketIndexLabelResolver);
        baseResolvers.Add(handlingAttributeResolver);

        return baseResolvers;
    }

    public override IActionHandler GetActionHandler(ICircularDependencyChecker circularDependencyChecker, IEddService eddService, IView view, IWorkspaceDirector workspaceDirector, IDynamicVariableScheduler dynamicVariableScheduler, IDefaultValueResolver defaultValueResolver, IAttributeResolverLocator attributeResolverLocator, ICallContextManager callContextManager, IReferenceBuilderLocator referenceBuilderLocator, ILogger logger, INotificationService notificationService, IActionConfigureCallback configurationSpecifierUnsolicitedUICallback, object configurationSpecifierUnsolicitedUICallbackState, IActionModifier actionModifier, IConfigChangeCounterService configChangeCounterService)
    {
        // Every argument is passed on unchanged and in the same order; the callback state object
        // travels next to its callback without being inspected here.
        return new HartActionHandler(circularDependencyChecker, eddService, view, workspaceDirector, dynamicVariableScheduler, defaultValueResolver, attributeResolverLocator, callContextManager, referenceBuilderLocator, logger, notificationService, configurationSpecifierUnsolicitedUICallback, configurationSpecifierUnsolicitedUICallbackState, actionModifier, configChangeCounterService);
    }

    public override ITopLevelMenuBuilder GetTopLevelMenuBuilder(IEddService eddService, IPackageService packageService, SystemId systemId, ILogger logger)
    {
        // Top-level menus come from the general provider; nothing in this call depends on HART.
        return new TopLevelMenuProvider(eddService, packageService, systemId, logger);
    }

    public override IDeviceIconBuilder GetDeviceIconBuilder(IEddService eddService, IBlockHandleResolver blockHandleResolver)
    {
        return new DeviceIconProvider(eddService);
    }

    public override IReferenceListBuilder GetReferenceListBuilder(IEddService eddService, ITopLevelMenuBuilder topLevelMenuBuilder, IVariableItemTypeResolver itemTypeResolver, IWorkspaceDirector workspaceDirector, IReferenceBuilderLocator referenceBuilderLocator, IParameterTypeResolver parameterTypeResolver, IBlockHandleResolver blockHandleResolver, IDeviceIconBuilder deviceIconBuilder, ILogger logger)
    {
        // The reference list is not protocol-specific here: the general builder gets every
        // dependency, including the menu and icon builders the caller passes in.
        return new ReferenceListBuilder(eddService, topLevelMenuBuilder, itemTypeResolver, workspaceDirector, referenceBuilderLocator, parameterTypeResolver, blockHandleResolver, deviceIconBuilder, logger);
    }

    public override ICommitActions GetCommitActions(IWorkspaceDirector workspaceDirector, IEddService eddService, IActionHandler actionHandler, ILogger logger, IActionConfigureCallback configurationSpecifierUnsolicitedUICallback, object configurationSpecifierUnsolicitedUICallbackState)
    {
        // Commit actions receive the caller's action handler, such as the one built by
        // GetActionHandler, along with the same unsolicited UI callback and its state.
        return new HartCommitActions(workspaceDirector, eddService, actionHandler, logger, configurationSpecifierUnsolicitedUICallback, configurationSpecifierUnsolicitedUICallbackState);
    }

    public override CommProtocolEnum GetProtocolForEddService()
    {
        // Fixed value that does not depend on the Protocol instance created in the constructor.
        return CommProtocolEnum.HART;
    }
}
