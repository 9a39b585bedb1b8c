/*
 * Adapts a wrapper UI-response argument so builtin code can get a typed callback for the UI
 * interaction it starts. Each of the four getter methods reads the same wrapper response callback
 * from the stored argument. Each then wraps it in a different response-callback class:
 * acknowledge, selection, value or parameter input. The logger is passed to every wrapper it
 * creates. The caller must pick the getter that matches the request, because the chosen wrapper
 * decides how the user's answer is turned into a wrapper completion.
 */
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Fdi.Core;
using IConfigurationBuiltinArgument = Velledex.CCS.Fdi.Core.IConfigurationBuiltinArgument;
using IWrapperBuiltinUIResponseArgument = Velledex.CCS.Configuration.EddWrapper.Interop.IWrapperBuiltinUIResponseArgument;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.BuiltinSupport
{
    using Velledex.CCS.Common.Logging.Interfaces;

    /// <summary>
    /// Corresponds to the Wrapper UI Response argument
    /// </summary>
    public class ConfigurationBuiltinUIResponseArgument : IConfigurationBuiltinUIResponseArgument, IConfigurationBuiltinArgument
    {
        /// <summary>
        /// Source of the wrapper response callback that every getter wraps.
        /// </summary>
        private readonly WrapperBuiltinUIResponseArgument _argument;
        private readonly ILogger _logger;

        public ConfigurationBuiltinUIResponseArgument(
            ref WrapperBuiltinUIResponseArgument argument,
            ILogger logger)
        {
            _argument = argument;
            _logger = logger;
        }

        public ConfigurationArgumentTypeEnumerations GetArgumentType()
        {
            // Lets code holding only IConfigurationBuiltinArgument recognise this kind before
            // casting it to the UI-response interface.
            return ConfigurationArgumentTypeEnumerations.UIResponse;
        }

        public void GetAckBuiltinResponseCallback(out IUIBuiltinCallback ackCallback)
        {
            // A new wrapper callback is fetched and wrapped on every call, so repeated calls
            // return distinct callback objects.
            _argument.GetUIBuiltinResponseCallback(out var wrapperAcknowledgeCallback);
            ackCallback = new AcknowledgeResponseCallback(ref wrapperAcknowledgeCallback, _logger);
        }

        public void GetSelectBuiltinResponseCallback(out IUIBuiltinCallback ackCallback)
        {
            _argument.GetUIBuiltinResponseCallback(out var wrapperSelectCallback);
            ackCallback = new SelectionResponseCallback(ref wrapperSelectCallback, _logger);
        }

        public void GetValueBuiltinResponseCallback(out IUIBuiltinCallback ackCallback)
        {
            _argument.GetUIBuiltinResponseCallback(out var wrapperValueCallback);
            ackCallback = new ValueResponseCallback(ref wrapperValueCallback, _logger);
        }

        public void GetParamInputBuiltinResponseCallback(out IUIBuiltinCallback ackCallback)
        {
            // The parameter-input wrapper reads the answer as a numeric response code, not as a
            // value, so use it only for parameter-input requests.
            _argument.GetUIBuiltinResponseCallback(out var wrapperValueCallback);
            ackCallback = new ParameterInputResponseCallback(ref wrapperValueCallback, _logger);
        }
    }
}
