using Velledex.CCS.Configuration.Common.BuiltinSupport;
using Velledex.CCS.Configuration.Common.Interfaces.DefaultValueRule;
using Velledex.CCS.Configuration.EddWrapperSupport.Common;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.BuiltinSupport;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Attributes;
using Velledex.CCS.Fdi.Core;
using System.Collections.Generic;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Configuration.Bootstrapper.Factories
{
    /// <summary>
    /// Provides builtin objects by their built-in type.
    /// </summary>
    internal class BuiltinFactory : IBuiltinFactory
    {
        private readonly IDictionary<ConfigurationBuiltinTypeEnums, IBuiltinSupport> _builtinTypes =
            new Dictionary<ConfigurationBuiltinTypeEnums, IBuiltinSupport>();

        /// <summary>
        /// Constructs a <see cref="BuiltinFactory"/> for use with an offline datasource
        /// </summary>
        public BuiltinFactory(ICallContextManager callContextManager, IConfigurationSettings configurationSettings,
            IWorkspaceDirector workspaceDirector, IActionHandler actionHandler, IDataSource dataSource,
            IEddService eddService, IDefaultValueRule defaultValueRule,
            IParameterObjectValueConverter parameterObjectValueConverter, ILogger logger,
            IAttributeNameResolver attributeNameResolver, IProtocol protocol)
        {
		    // Offline use: the same data source fills both the plain and the online slot, so
		    // online-only builtins such as ReadValue, WriteValue, SendCommand and IsOffline
		    // receive the offline data source.
		    InternalBuiltinFactory(callContextManager, configurationSettings, workspaceDirector, actionHandler, dataSource, dataSource, eddService, defaultValueRule, parameterObjectValueConverter, logger, attributeNameResolver, protocol);
        }

        /// <summary>
        /// Constructs a <see cref="BuiltinFactory"/> for use with an online datasource
        /// </summary>
        public BuiltinFactory(ICallContextManager callContextManager, IConfigurationSettings configurationSettings,
            IWorkspaceDirector workspaceDirector, IActionHandler actionHandler, IDataSource dataSource, IOnlineDataSource onlineDataSource,
            IEddService eddService, IDefaultValueRule defaultValueRule,
            IParameterObjectValueConverter parameterObjectValueConverter, ILogger logger,
            IAttributeNameResolver attributeNameResolver, IProtocol protocol)
        {
		    // Online use: builtins that talk to the device get the online data source, while the
		    // rest keep the plain data source.
		    InternalBuiltinFactory(callContextManager, configurationSettings, workspaceDirector, actionHandler, dataSource, onlineDataSource, eddService, defaultValueRule, parameterObjectValueConverter, logger, attributeNameResolver, protocol);
        }

        /// <summary>
        /// Shared body of both constructors; it fills the table once, and Dictionary.Add throws on
        /// a duplicate key, so each builtin type may be registered only once.
        /// </summary>
        private void InternalBuiltinFactory(ICallContextManager callContextManager, IConfigurationSettings configurationSettings,
            IWorkspaceDirector workspaceDirector, IActionHandler actionHandler, IDataSource dataSource, IDataSource onlineDataSource,
            IEddService eddService, IDefaultValueRule defaultValueRule,
            IParameterObjectValueConverter parameterObjectValueConverter, ILogger logger,
            IAttributeNameResolver attributeNameResolver, IProtocol protocol)
        {
            // Every builtin is created once per factory and the same instance is returned on each
            // GetBuiltin call, so builtins must tolerate reuse.
            _builtinTypes.Add(ConfigurationBuiltinTypeEnums.GetValue, new GetValueBuiltin(callContextManager, configurationSettings, workspaceDirector, actionHandler, eddService, defaultValueRule, protocol, logger));
            _builtinTypes.Add(ConfigurationBuiltinTypeEnums.SetValue, new SetValueBuiltin(workspaceDirector, actionHandler, eddService, parameterObjectValueConverter, logger));
#if LEFT_OUT_BUILTINS // 106's two builtins that are left out of its build (see 106's project)
            _builtinTypes.Add(ConfigurationBuiltinTypeEnums.OnMethodExiting, new OnMethodExitingBuiltin(workspaceDirector, dataSource, actionHandler));
            _builtinTypes.Add(ConfigurationBuiltinTypeEnums.ProcessChangedValues, new ProcessChangedValuesBuiltin(workspaceDirector, dataSource, actionHandler, logger, eddService));
#endif
            _builtinTypes.Add(ConfigurationBuiltinTypeEnums.AbortRequest, new AbortRequestBuiltin(actionHandler));
            _builtinTypes.Add(ConfigurationBuiltinTypeEnums.LogMessage, new LogMessageBuiltin(logger));
            _builtinTypes.Add(ConfigurationBuiltinTypeEnums.GetCommError, new GetCommErrorBuiltin(actionHandler));
            // The command, status, read, write and offline builtins are the only ones given
            // onlineDataSource; all others depend on the action handler or workspace.
            _builtinTypes.Add(ConfigurationBuiltinTypeEnums.SendCmdTrans, new SendCmdTransBuiltin(actionHandler, onlineDataSource));
            _builtinTypes.Add(ConfigurationBuiltinTypeEnums.SendCommand, new SendCommandBuiltin(actionHandler, onlineDataSource));
            _builtinTypes.Add(ConfigurationBuiltinTypeEnums.GetMoreStatus, new GetMoreStatusBuiltin(onlineDataSource));
            _builtinTypes.Add(ConfigurationBuiltinTypeEnums.ListInsert, new ListInsertBuiltin(workspaceDirector, actionHandler));
            _builtinTypes.Add(ConfigurationBuiltinTypeEnums.ListDeleteElementAt, new ListDeleteElementAtBuiltin(workspaceDirector, actionHandler));
            _builtinTypes.Add(ConfigurationBuiltinTypeEnums.AssignParamValue, new AssignParamValueBuiltin(workspaceDirector, actionHandler));
            _builtinTypes.Add(ConfigurationBuiltinTypeEnums.InfoRequest, new InfoRequestBuiltin(actionHandler));
            _builtinTypes.Add(ConfigurationBuiltinTypeEnums.Acknowledge, new AcknowledgementRequestBuiltin(actionHandler));
            _builtinTypes.Add(ConfigurationBuiltinTypeEnums.SelectionRequest, new SelectionRequestBuiltin(actionHandler));
            _builtinTypes.Add(ConfigurationBuiltinTypeEnums.UIDRequest, new UIDRequestBuiltin(actionHandler));
            _builtinTypes.Add(ConfigurationBuiltinTypeEnums.InputRequest, new InputRequestBuiltin(actionHandler));
            _builtinTypes.Add(ConfigurationBuiltinTypeEnums.DelayMessageRequest, new DelayMessageRequestBuiltin(actionHandler));
            _builtinTypes.Add(ConfigurationBuiltinTypeEnums.ParameterInputRequest, new ParameterInputRequestBuiltin(actionHandler));
            _builtinTypes.Add(ConfigurationBuiltinTypeEnums.GetDynamicAttribute, new GetDynamicAttributeBuiltin(actionHandler, attributeNameResolver));
            _builtinTypes.Add(ConfigurationBuiltinTypeEnums.SetDynamicAttribute,  new SetDynamicAttributeBuiltin(actionHandler, attributeNameResolver));
            _builtinTypes.Add(ConfigurationBuiltinTypeEnums.ReadValue,  new ReadValueBuiltin(onlineDataSource, actionHandler));
            _builtinTypes.Add(ConfigurationBuiltinTypeEnums.WriteValue, new WriteValueBuiltin(onlineDataSource, actionHandler));
            _builtinTypes.Add(ConfigurationBuiltinTypeEnums.GetResponseCode, new GetResponseCodeBuiltin(actionHandler));
            _builtinTypes.Add(ConfigurationBuiltinTypeEnums.IsOffline, new IsOfflineBuiltin(onlineDataSource));
        }

        /// <summary>
        /// Returns a <see cref="IBuiltinSupport"/> based on the given <see cref="ConfigurationBuiltinTypeEnums"/>
        /// </summary>
        /// <param name="wrapperBuiltinType">Enum to build the builtin from</param>
        /// <returns><see cref="IBuiltinSupport"/> of the given built-in type</returns>
        public IBuiltinSupport GetBuiltin(ConfigurationBuiltinTypeEnums wrapperBuiltinType)
        {
            IBuiltinSupport builtin;
            // Types without an entry, any enum value not added above, fail with
            // KeyNotFoundException naming the requested type.
            if (!_builtinTypes.TryGetValue(wrapperBuiltinType, out builtin))
            {
                throw new KeyNotFoundException($"WrapperBuiltinEnumerations {wrapperBuiltinType} not found");
            }

            return builtin;
        }

    }
}
