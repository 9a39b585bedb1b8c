/*
 * Writes a value into a workspace parameter on behalf of the SET_VALUE builtin. Execute reads
 * three positional arguments: an id, a reference argument resolved against that id, and the raw
 * value. It asks the EDD service for the parameter's type and size and converts the raw value to
 * that type. It then hands the converted value, with the context's workspace handle, to the
 * workspace director as an unscaled write. Creation and finalization are both logged under the
 * lifetime-management categories.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Configuration.Interfaces;

namespace Velledex.CCS.Configuration.Common.BuiltinSupport
{
    /// <summary>
    ///     Implements methods to interact with the SetValue method builtin
    /// </summary>
    public class SetValueBuiltin : IBuiltinSupport
    {
        private readonly IWorkspaceDirector _workspaceDirector;

        private readonly IActionHandler _actionHandler;

        private readonly IEddService _eddService;

        private readonly ILogger _logger;

        private readonly IParameterObjectValueConverter _parameterObjectValueConverter;

        /// <summary>
        ///     Initializes a new instance of <see cref="SetValueBuiltin" /> class
        /// </summary>
        /// <param name="workspaceDirector"></param>
        /// <param name="actionHandler"></param>
        /// <param name="eddService"></param>
        /// <param name="parameterObjectValueConverter"></param>
        /// <param name="logger"></param>
        public SetValueBuiltin(
            IWorkspaceDirector workspaceDirector,
            IActionHandler actionHandler,
            IEddService eddService,
            IParameterObjectValueConverter parameterObjectValueConverter,
            ILogger logger
        )
        {
            // Only these three dependencies are null-checked; the logger is dereferenced at the
            // end of the constructor and the converter only in Execute.
            if (workspaceDirector == null)
                throw new ArgumentNullException(nameof(workspaceDirector));
            if (actionHandler == null)
                throw new ArgumentNullException(nameof(actionHandler));
            if (eddService == null)
                throw new ArgumentNullException(nameof(eddService));

            _workspaceDirector = workspaceDirector;
            _actionHandler = actionHandler;
            _eddService = eddService;
            _logger = logger;
            _parameterObjectValueConverter = parameterObjectValueConverter;

            var logentry = new LogEntry($"{nameof(SetValueBuiltin)} created", new List<string> { "General", "LifetimeManagement" }, null, TraceEventType.Information);
            _logger.Log(logentry);
        }

        /// <summary>
        ///     Class destructor
        /// </summary>
        ~SetValueBuiltin()
        {
            // Runs on the garbage collector's finalizer thread, so this log entry appears whenever
            // the instance is collected, not at a fixed point in the caller's flow.
            var logentry = new LogEntry($"{nameof(SetValueBuiltin)} deleted", new List<string> { "General", "LifetimeManagement" }, null, TraceEventType.Information);
            _logger.Log(logentry);
        }

        /// <summary>
        ///     Implements building SET_VALUE
        /// </summary>
        /// <param name="context"></param>
        /// <param name="argumentList"></param>
        /// <returns></returns>
        public ConfigurationBuiltinArgumentReturnValues Execute(CallHandleContext context, IConfigurationBuiltinArgumentList argumentList)
        {
            // Argument positions are fixed: 0 holds the id, 1 the reference and 2 the raw value;
            // each cast throws InvalidCastException if the argument has a different type.
            argumentList.GetArgument(0, out var argument0);
            var wrId = Convert.ToInt32(((IConfigurationBuiltinVariantArgument)argument0).GetVariant());
            argumentList.GetArgument(1, out var argument1);
            var valueRef = ((IArgumentReferenceResolver)argument1).GetValueReference(wrId, context);
            argumentList.GetArgument(2, out var argument2);
            var vntValue = ((IConfigurationBuiltinVariantArgument)argument2).GetVariant();

            // The type and size reported here decide how the raw variant is converted below.
            var varTypeSize = _eddService.GetParameterTypeAndSize(valueRef, context);

            // vntValue is overwritten with the converted value; if conversion fails the builtin
            // returns Failure before anything is written.
            if (!_parameterObjectValueConverter.ConvertRawEddValueToCcsValue((Velledex.CCS.Common.Data.VariableTypeEnum)varTypeSize.Type, (uint)varTypeSize.Size, vntValue, out vntValue))
            {
                return ConfigurationBuiltinArgumentReturnValues.Failure;
            }

            // The direct cast requires the resolved reference to be a DdItemReferenceIdentifier
            // and throws otherwise.
            var setValueParam = new SetValueSpecifier((DdItemReferenceIdentifier)valueRef, vntValue, _actionHandler.GetWorkspaceHandle(context), context.Context);

            // Only the status of the write decides the result; any other data returned by
            // SetUnscaledValue is ignored.
            if (_workspaceDirector.SetUnscaledValue(setValueParam, context).Status.IsSuccessful)
            {
                return ConfigurationBuiltinArgumentReturnValues.Success;
            }

            return ConfigurationBuiltinArgumentReturnValues.Failure;
        }
    }
}
