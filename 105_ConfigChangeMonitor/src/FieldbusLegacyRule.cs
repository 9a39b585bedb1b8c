/*
 * Supplies the Fieldbus set of configuration collaborators on top of ProtocolRuleBase: the
 * constructor sets Protocol to a FieldbusProtocol, and each override builds and returns one
 * object, passing on the services it is given. Attribute resolvers are the base list plus three
 * Fieldbus resolvers. The device icon builder, a DeviceIconBuilder, reads the device icon item
 * from the resource block. The reference list builder is handed that kind of icon builder and the
 * block handle resolver by the caller. Commit actions do nothing. The class sets no field besides
 * Protocol, so the factory methods can be called in any order.
 */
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
using System.Collections.Generic;


public class FieldbusLegacyRule : ProtocolRuleBase
{
	public FieldbusLegacyRule()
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
		// The base resolvers come first and the three Fieldbus resolvers are appended after them
		// in this order, so the returned list is the base list plus label, compound key and
		// default handling resolvers.
		List<IAttributeResolver> resolvers = base.GetAttributeResolvers(eddService, attributeValueErrorHandlerLocator, logger, workspaceDirector, callContextManager, defaultValueResolver, scalingValueResolver, axisMinMaxResolver, isFdiCompliant);

		ParameterLabelResolver labelResolver = new ParameterLabelResolver(eddService, attributeValueErrorHandlerLocator, logger);
		CompoundKeyAttributeResolver valueArrayElementResolver = new CompoundKeyAttributeResolver(eddService, attributeValueErrorHandlerLocator, logger);

		// Only DefaultHandlingResolver gets isFdiCompliant; the label and compound key resolvers
		// are built the same way whatever its value.
		DefaultHandlingResolver defaultHandlingResolver =
			new DefaultHandlingResolver(eddService, attributeValueErrorHandlerLocator, logger, isFdiCompliant);

		resolvers.Add(labelResolver);
		resolvers.Add(valueArrayElementResolver);
		resolvers.Add(defaultHandlingResolver);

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
		// Every argument is passed straight through in its declared order, with no
		// Fieldbus-specific wrapping or change.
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
	/// The returned builder finds the resource block through blockHandleResolver, looks up the
	/// ConfigConstants.DeviceIcon symbol in the EDD, and yields null when that symbol is not
	/// defined.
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
		// The icon builder comes in as a parameter rather than being created here, so the
		// reference list uses whatever builder the caller supplies, such as the one from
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
		// All six parameters are ignored; each call returns a new EmptyCommitActions.
		return new EmptyCommitActions();
	}

	/// <summary>
	/// The EDD service is queried with the FF protocol.
	/// </summary>
	public override CommProtocolEnum GetProtocolForEddService()
	{
		return CommProtocolEnum.FF;
	}
}
