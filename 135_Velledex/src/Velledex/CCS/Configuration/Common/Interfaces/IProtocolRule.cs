using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.Blocks;
using Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;

namespace Velledex.CCS.Configuration.Common.Interfaces
{
    /// <summary>
    /// Definition of the device protocol interface
    /// </summary>
    public interface IProtocolRule
    {
        /// <summary>
        /// get and set Protocol information
        /// </summary>
        IProtocol Protocol { get; set; }

        /// <summary>
        /// Get Attribute Resolver
        /// </summary>
        /// <param name="eddService">package service used to load device package</param>
        /// <param name="attributeValueErrorHandlerLocator">Attribute Value Error Handler Locator</param>
        /// <param name="logger">A service that writes to the configuration log file.</param>
        /// <param name="workspaceDirector">An internal interface that provides access by members of the configuration service to other services </param>
        /// <param name="callContextManager">links the calling UI thread to execution of the Javascript services through Call Context object</param>
        /// <param name="defaultValueResolver">The resolver for default value of attribute</param>
        /// <param name="scalingValueResolver">The resolver for scaling value</param>
        /// <param name="axisMinMaxResolver">for multi-dimension plot</param>
        /// <param name="isFdiCompliant">The variable indicating whether it is FieldBus Device or not.</param>
        List<IAttributeResolver> GetAttributeResolvers(IEddService eddService, IAttributeValueErrorHandlerLocator attributeValueErrorHandlerLocator, ILogger logger, IWorkspaceDirector workspaceDirector, ICallContextManager callContextManager, IDefaultValueResolver defaultValueResolver, IScalingValueResolver scalingValueResolver, IAxisMinMaxResolver axisMinMaxResolver, bool isFdiCompliant);

        /// <summary>
        /// Get Action Handler
        /// </summary>
        /// <param name="circularDependencyChecker">CircularDependencyChecker service</param>
        /// <param name="eddService">EddService object to access device package.</param>
        /// <param name="view">to fetch the left hand view which stores the details for each of the device variable or device collection.Each left hand-side variable view has a list of right hand-side variables and related information on which its formula depends.</param>
        /// <param name="workspaceDirector">An internal interface that provides access by members of the configuration service to other services </param>
        /// <param name="dynamicVarScheduler">DynamicVariableScheduler</param>
        /// <param name="defaultValueResolver">The resolver for default value of attribute</param>
        /// <param name="attributeResolverLocator">attribute Resolver based on the view type and attribute keyword</param>
        /// <param name="callContextManager">links the calling UI thread to execution of the Javascript services through Call Context object</param>
        /// <param name="referenceBuilderLocator">Interface for Fetching Draft Reference Builder</param>
        /// <param name="logger">a service that writes to the configuration log file</param>
        /// <param name="notificationService">a supplimentary service that informs the outside world about activities inside the config tool and updating device icon appearance- from an external client domain.</param>
        /// <param name="configurationSpecifierUnsolicitedUICallback">configuration specifier for unsolicited callbacks</param>
        /// <param name="configurationSpecifierUnsolicitedUICallbackState">Configuration Specifier Unsolicited UI Callback State</param>
        /// <param name="actionModifier">Action modifier</param>
        /// <param name="configurationChangeCounterService">ConfigurationChangeCounterService</param>
        IActionHandler GetActionHandler(ICircularDependencyChecker circularDependencyChecker, IEddService eddService, IView view, IWorkspaceDirector workspaceDirector, IDynamicVariableScheduler dynamicVarScheduler, IDefaultValueResolver defaultValueResolver, IAttributeResolverLocator attributeResolverLocator, ICallContextManager callContextManager, IReferenceBuilderLocator referenceBuilderLocator, ILogger logger, INotificationService notificationService, IActionConfigureCallback configurationSpecifierUnsolicitedUICallback, Object configurationSpecifierUnsolicitedUICallbackState, IActionModifier actionModifier, IConfigChangeCounterService configurationChangeCounterService);

        /// <summary>
        /// Get Top Level Menu Builder
        /// </summary>
        /// <param name="eddService">package service used to load device package</param>
        /// <param name="packageService">The hook placed by configuration service to request the device description package for the specified device.</param>
        /// <param name="systemId">The system Id of the device</param>
        /// <param name="logger">A service that writes to the configuration log file.</param>
        ITopLevelMenuBuilder GetTopLevelMenuBuilder(IEddService eddService, IPackageService packageService, SystemId systemId, ILogger logger);


        /// <summary>
        /// Get Device Icon Builder
        /// </summary>
        /// <param name="eddService">package service used to load device package</param>
        /// <param name="blockHandleResolver">BlockHandle Resolver for generating Quality Controlled BlockInformation</param>
        IDeviceIconBuilder GetDeviceIconBuilder(IEddService eddService, IBlockHandleResolver blockHandleResolver);

        /// <summary>
        /// Get Reference List Builder
        /// </summary>
        /// <param name="eddService">package service used to load device package</param>
        /// <param name="topLevelMenuBuilder">To get modified reference list.</param>
        /// <param name="itemTypeResolver">VariableItemTypeResolver</param>
        /// <param name="workspaceDirector">An internal interface that provides access by members of the configuration service to other services </param>
        /// <param name="referenceBuilderLocator">Interface for Fetching Draft Reference Builder</param>
        /// <param name="parameterTypeResolver">Parameter Type Resolver</param>
        /// <param name="blockHandleResolver">BlockHandle Resolver for generating Quality Controlled BlockInformation</param>
        /// <param name="deviceIconBuilder">Device Icon Builder</param>
        /// <param name="logger">A service that writes to the configuration log file.</param>
        IReferenceListBuilder GetReferenceListBuilder(IEddService eddService, ITopLevelMenuBuilder topLevelMenuBuilder, IVariableItemTypeResolver itemTypeResolver, IWorkspaceDirector workspaceDirector, IReferenceBuilderLocator referenceBuilderLocator, IParameterTypeResolver parameterTypeResolver, IBlockHandleResolver blockHandleResolver, IDeviceIconBuilder deviceIconBuilder, ILogger logger);

        /// <summary>
        /// Get Commit Actions
        /// </summary>
        /// <param name="workspaceDirector">An internal interface that provides access by members of the configuration service to other services </param>
        /// <param name="eddService">package service used to load device package</param>
        /// <param name="actionHandler">ActionHandler stores information related to Actions. Stores the global Action record which stores the action identifier.</param>
        /// <param name="logger">A service that writes to the configuration log file.</param>
        /// <param name="configurationSpecifierUnsolicitedUICallback">configuration specifier for unsolicited callbacks</param>
        /// <param name="configurationSpecifierUnsolicitedUICallbackState">Configuration Specifier Unsolicited UI Callback State</param>
        ICommitActions GetCommitActions(IWorkspaceDirector workspaceDirector, IEddService eddService, IActionHandler actionHandler, ILogger logger, IActionConfigureCallback configurationSpecifierUnsolicitedUICallback, object configurationSpecifierUnsolicitedUICallbackState);

        /// <summary>
        /// Retrieves protocol information for the DD representing a device.
        /// </summary>
        CommProtocolEnum GetProtocolForEddService();

    }
}
