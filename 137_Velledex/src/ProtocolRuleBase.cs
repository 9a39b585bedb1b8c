using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Configuration.Common.AttributeResolver;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Common.Interfaces.Blocks;
using Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Provides the base implementation of an <see cref="IProtocolRule"/>.
/// </summary>
public abstract class ProtocolRuleBase : IProtocolRule
{
  #region Properties

  /// <summary>
  /// Set after construction rather than passed to the constructor, so it may be null until
  /// assigned.
  /// </summary>
  public IProtocol Protocol { get; set; }

  #endregion

  #region Methods

  #region Public

  /// <summary>
  /// Creates a new instance of the action handler.
  /// </summary>
  /// <param name="configurationChecker">
  /// A circular dependency checker instance to be used by the action handler.
  /// </param>
  /// <param name="eddService">
  /// The EDD Interpreter instance to be used by the action handler to communicate with the EDD.
  /// </param>
  /// <param name="view">
  /// The view to be used by the action handler.
  /// </param>
  /// <param name="workspaceDirector">
  /// The workspace director instance to be used by the action handler.
  /// </param>
  /// <param name="dynamicVariableScheduler">
  /// The dynamic variable scheduler instance to be used by the action handler.
  /// </param>
  /// <param name="defaultValueResolver">
  /// The default value resolver to be used by the action handler.
  /// </param>
  /// <param name="attributeResolverLocator">
  /// The attribute resolver locator to be used by the action handler.
  /// </param>
  /// <param name="callContextManager">
  /// The call context manager to be used by the action handler.
  /// </param>
  /// <param name="referenceBuilderLocator">
  /// The reference builder locator to be used by the action handler.
  /// </param>
  /// <param name="logger">
  /// The logger to be used by the action handler.
  /// </param>
  /// <param name="notificationService">
  /// The notification service to be used by the action handler.
  /// </param>
  /// <param name="configurationSpecifierUnsolicitedUICallback">
  /// The configuration specifier unsolicited UI callback to be used by the action handler.
  /// </param>
  /// <param name="configurationSpecifierUnsolicitedUICallbackState">
  /// The configuration specifier unsolicited UI callback state that was provide with
  /// <paramref name="configurationSpecifierUnsolicitedUICallback"/> which is provided by the configuration service.
  /// </param>
  /// <param name="actionModifier">
  /// The action modifier instance to be used by the action handler.
  /// </param>
  /// <param name="configChangeCounterService">
  /// The configuration change counter service instance to be used by the action handler.
  /// </param>
  /// <returns>
  /// The new instance of the action handler.
  /// </returns>
  public abstract IActionHandler GetActionHandler(
    ICircularDependencyChecker configurationChecker, 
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
    IActionConfigureCallback configurationSpecifierUnsolicitedUICallback, 
    object configurationSpecifierUnsolicitedUICallbackState, 
    IActionModifier actionModifier,
    IConfigChangeCounterService configChangeCounterService);

  /// <summary>
  /// Each derived protocol rule supplies its own top-level menu builder, built from the EDD and
  /// package services for the given system.
  /// </summary>
  public abstract ITopLevelMenuBuilder GetTopLevelMenuBuilder(
    IEddService eddService, 
    IPackageService packageService,
          SystemId systemId,
          ILogger logger);

  /// <summary>
  /// Returns the protocol-specific builder for device icons, which uses the block handle resolver.
  /// </summary>
  public abstract IDeviceIconBuilder GetDeviceIconBuilder(
    IEddService eddService,
          IBlockHandleResolver blockHandleResolver);

  /// <summary>
  /// The reference list builder depends on a menu builder and an icon builder. Those are normally
  /// obtained from GetTopLevelMenuBuilder and GetDeviceIconBuilder on the same rule.
  /// </summary>
  public abstract IReferenceListBuilder GetReferenceListBuilder(
    IEddService eddService, 
          ITopLevelMenuBuilder topLevelMenuBuilder, 
          IVariableItemTypeResolver eddWrapperItemTypeResolver,
          IWorkspaceDirector workspaceDirector,
    IReferenceBuilderLocator referenceBuilderLocator,
          IParameterTypeResolver parameterTypeResolver, 
          IBlockHandleResolver blockHandleResolver,
          IDeviceIconBuilder deviceIconBuilder,
          ILogger logger);

  /// <summary>
  /// Creates and returns a new commit actions objects to be used.
  /// </summary>
  /// <param name="workspaceDirector">
  /// The workspace director.
  /// </param>
  /// <param name="eddService">
  /// The interpreter.
  /// </param>
  /// <param name="actionHandler">
  /// The action handler to be used to handle actions.
  /// </param>
  /// <param name="logger">
  /// The logger.
  /// </param>
  /// <param name="configurationSpecifierUnsolicitedUICallback">
  /// The configuration specifier unsolicited UI callback.
  /// </param>
  /// <param name="configurationSpecifierUnsolicitedUICallbackState">
  /// The configuration specifier unsolicited UI callback state.
  /// </param>
  /// <returns>
  /// A new commit actions object.
  /// </returns>
  public abstract ICommitActions GetCommitActions(
    IWorkspaceDirector workspaceDirector, 
    IEddService eddService,
    IActionHandler actionHandler,
    ILogger logger, 
    IActionConfigureCallback configurationSpecifierUnsolicitedUICallback, 
    object configurationSpecifierUnsolicitedUICallbackState);

  /// <summary>
  /// Tells the EDD service which communication protocol this rule represents.
  /// </summary>
  public abstract CommProtocolEnum GetProtocolForEddService();


  /// <summary>
  /// Builds a new set of resolvers on every call, so no state is shared between callers. Derived
  /// rules can override this to add or replace protocol-specific resolvers. The isFdiCompliant flag
  /// is not used by this base list. axisMinMaxResolver is added to the list exactly as passed in,
  /// with no null check.
  /// </summary>
  public virtual List<IAttributeResolver> GetAttributeResolvers(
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
    // A single ListDynamicAttributesResolver instance is passed to both aggregate resolvers and
    // also placed at the end of the list. Validity, visibility and the list itself therefore share
    // one resolver and whatever state it holds.
    var listDynamicAttributesResolver = new ListDynamicAttributesResolver(eddService, callContextManager, workspaceDirector, attributeValueErrorHandlerLocator, logger);
    // The list order is preserved as written. If callers pick the first resolver that matches an
    // attribute, reordering these entries could change which resolver handles it.
    return new List<IAttributeResolver>
           {
             new BitLabelResolver(eddService, attributeValueErrorHandlerLocator, logger),
             new ShortLabelResolver(eddService, attributeValueErrorHandlerLocator, logger),
             new AggregateValidityResolver(workspaceDirector.View.SystemId, listDynamicAttributesResolver, eddService, attributeValueErrorHandlerLocator, logger),
             new AggregateVisibilityResolver(listDynamicAttributesResolver, eddService, attributeValueErrorHandlerLocator, logger),
             new BitEnumeratedItemResolver(eddService, attributeValueErrorHandlerLocator, logger),
             new BitEnumeratedItemSetResolver(eddService, attributeValueErrorHandlerLocator, logger),
             new DefaultValueAttributeResolver(defaultValueResolver, eddService, attributeValueErrorHandlerLocator, logger),
             new EditFormatResolver(eddService, attributeValueErrorHandlerLocator, logger),
             new EnumeratedItemResolver(eddService, attributeValueErrorHandlerLocator, workspaceDirector, logger),
             new EnumeratedItemSetResolver(eddService, attributeValueErrorHandlerLocator, logger),
             new IndexedItemTypeResolver(eddService, attributeValueErrorHandlerLocator, logger),
             new IndexedRefArrayDescSetResolver(eddService, attributeValueErrorHandlerLocator, logger),
             new ItemIdAttributeResolver(eddService, attributeValueErrorHandlerLocator, logger),
             new ChildPrefixAttributeResolver(eddService, attributeValueErrorHandlerLocator, logger),
             new OrphanAttributesResolver(),
             new ParameterUnitsResolver(eddService, attributeValueErrorHandlerLocator, logger, workspaceDirector),
             new SimpleAttributesResolver(eddService, attributeValueErrorHandlerLocator, logger),
             new UnscaledMinMaxValuesResolver(eddService, attributeValueErrorHandlerLocator, logger),
             new ValueRankResolver(eddService, attributeValueErrorHandlerLocator, logger),
             new ArrayDimensionsResolver(eddService, attributeValueErrorHandlerLocator, logger),
             new DataTypeResolver(eddService, attributeValueErrorHandlerLocator, logger),
             new DescriptionResolver(eddService, attributeValueErrorHandlerLocator, logger),
             new IndexedItemNameResolver(eddService, attributeValueErrorHandlerLocator, logger),
             axisMinMaxResolver,
             listDynamicAttributesResolver
           };
  }

  #endregion

  #endregion
}
