/*
 * Supplies the Fieldbus set of configuration collaborators on top of CommonProtocolRule: the
 * constructor sets Protocol to a FieldbusProtocol, and each override creates one object from the
 * services it is passed. It matches FieldbusLegacyRule in every factory method except
 * GetAttributeResolvers, which also appends a SingleAttributeResolver as a fourth Fieldbus
 * resolver. The device icon builder reads the icon item from the resource block. The reference
 * list builder takes the icon builder and block handle resolver from the caller. Commit actions
 * are empty. Protocol is the only field it sets, so callers need no particular order of calls.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common;
using Velledex.CCS.Configuration.Common.ActionHandler;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Common.Interfaces.Blocks;
using Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.Common.ReferenceBuilder;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;


public class FieldbusProtocolRule : CommonProtocolRule
{
	public FieldbusProtocolRule()
	{
		Protocol = new FieldbusProtocol();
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
		// Whatever the base returns is kept at the front; the Fieldbus resolvers below are added
		// after it, so a base of n resolvers gives a list of n + 4.
		List<IAttributeResolver> resolvers = base.GetAttributeResolvers(eddService, attributeValueErrorHandlerLocator, logger, workspaceDirector, callContextManager, defaultValueResolver, scalingValueResolver, axisMinMaxResolver, isFdiCompliant);

		ParameterLabelResolver labelResolver = new ParameterLabelResolver(eddService, attributeValueErrorHandlerLocator, logger);
		CompoundKeyAttributeResolver valueArrayElementResolver = new CompoundKeyAttributeResolver(eddService, attributeValueErrorHandlerLocator, logger);

		// isFdiCompliant reaches only this resolver; the other three Fieldbus resolvers are built
		// without it.
		DefaultHandlingResolver defaultHandlingResolver =
			new DefaultHandlingResolver(eddService, attributeValueErrorHandlerLocator, logger, isFdiCompliant);

		// This resolver is the one addition over FieldbusLegacyRule, and it is built with the same
		// three services as the label and compound key resolvers.
		SingleAttributeResolver indexNumberResolver = new SingleAttributeResolver(eddService,
			attributeValueErrorHandlerLocator, logger);

		resolvers.Add(labelResolver);
		resolvers.Add(valueArrayElementResolver);
		resolvers.Add(defaultHandlingResolver);
		// Final order after the base entries: label, compound key, default handling, then the
		// single attribute resolver.
		resolvers.Add(indexNumberResolver);

		return resolvers;
	}

	public override IActionHandler GetActionHandler(
		ICircularDependencyChecker circularDependencyChecker,
		IEddService eddService,
		Velledex.CCS.Common.Data.View.IView view,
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
		IConfigChangeCounterService configService)
	{
		// The handler is built from the arguments exactly as given, in their declared order.
		return new ActionHandler(
			circularDependencyChecker,
			eddService,
			view,
			workspaceDirector,
			dynamicVariableScheduler,
			defaultValueResolver,
			attributeResolverLocator,
			callContextManager,
			referenceBuilderLocator,
			logger,
			notificationService,
			actionConfigureCallback,
			actionConfigureCallbackState,
			actionModifier,
			configService);
	}

	public override ITopLevelMenuBuilder GetTopLevelMenuBuilder(
		IEddService eddService,
		IPackageService packageService,
		SystemId systemId,
		ILogger logger)
	{
		return new FieldbusTopLevelMenuService(eddService, packageService, systemId, logger);
	}

	/// <summary>
	/// The returned builder resolves the resource block on each GetDeviceIcon call and returns null
	/// when the EDD does not define the DeviceIcon symbol.
	/// </summary>
	public override IDeviceIconBuilder GetDeviceIconBuilder(IEddService eddService,
															IBlockHandleResolver blockHandleResolver)
	{
		return new DeviceIconBuilder(eddService, blockHandleResolver);
	}

	public override IReferenceListBuilder GetReferenceListBuilder(
		IEddService eddService,
		ITopLevelMenuBuilder topLevelMenuBuilder,
		IVariableItemTypeResolver eddWrapperItemTypeResolver,
		IWorkspaceDirector workspaceDirector,
		IReferenceBuilderLocator referenceBuilderLocator,
		IParameterTypeResolver parameterTypeResolver,
		IBlockHandleResolver blockHandleResolver,
		IDeviceIconBuilder deviceIconBuilder,
		ILogger logger)
	{
		// The icon builder is whichever one the caller passes, so a reference list and icon
		// builder from this rule stay paired only if the caller passes the result of
		// GetDeviceIconBuilder.
		return new NonHartReferenceListBuilder(eddService, topLevelMenuBuilder, eddWrapperItemTypeResolver,
											   workspaceDirector, referenceBuilderLocator, parameterTypeResolver,
											   blockHandleResolver, deviceIconBuilder, logger);
	}

	public override ICommitActions GetCommitActions(IWorkspaceDirector workspaceDirector,
													IEddService eddService,
													IActionHandler actionHandler,
													ILogger logger,
													IActionConfigureCallback
														configurationSpecifierUnsolicitedUICallback,
													object
														configurationSpecifierUnsolicitedUICallbackState)
	{
		// None of the parameters are used; a new EmptyCommitActions comes back on every call.
		return new EmptyCommitActions();
	}

	/// <summary>
	/// The EDD service is asked for the FF protocol.
	/// </summary>
	public override CommProtocolEnum GetProtocolForEddService()
	{
		return CommProtocolEnum.FF;
	}
}
