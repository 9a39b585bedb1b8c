namespace Velledex.DeviceUI.Actions.Common.Factories
{
    using System;

    using Velledex.CCS.Common.Actions;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.DeviceUI.Actions.Common.ActionResponse;
    using Velledex.DeviceUI.Actions.Interfaces;
    using InputLocalResponse = Velledex.DeviceUI.Actions.Common.ActionResponse.InputLocalResponse;
    using SimpleActionResponse = Velledex.DeviceUI.Actions.Common.ActionResponse.SimpleActionResponse;

    /// <Summary>
    /// The ActionResponseFactory
    /// </Summary>
    public class ActionResponseFactory : IActionResponseFactory
    {
        /// <Summary>
        /// The _logger
        /// </Summary>
        private ILogger _logger;

        /// <Summary>
        /// Initializes a new instance of the <see cref="ActionResponseFactory"/> class.
        /// </Summary>
        /// <param name="logger"> The logger </param>
        public ActionResponseFactory(ILogger logger)
        {
            // The logger is handed to every response created here, so it must be set before any
            // response is built.
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            this._logger = logger;
        }

        /// <summary>
        /// Creates an Action Response
        /// </summary>
        /// <param name="responseCallback"> The callback method </param>
        /// <returns> An instance of <see cref="IActionResponse" /> </returns>
        public IActionResponse CreateActionResponse(object responseCallback)
        {
            if (responseCallback != null)
            {
                // Check for various datatypes and return the corresponding action response
                if (responseCallback is ISimpleActionResponseCallback)
                {
                    return new SimpleActionResponse((ISimpleActionResponseCallback)responseCallback, this._logger);
                }
                else if (responseCallback is IInputLocalResponseCallback)
                {
                    return new InputLocalResponse((IInputLocalResponseCallback)responseCallback, this._logger);
                }
                else if (responseCallback is IParameterInputActionResponseCallback)
                {
                    return new InputParameterResponse((IParameterInputActionResponseCallback)responseCallback, this._logger);
                }
                else if (responseCallback is ISelectionResponseCallback)
                {
                    return new SelectionActionResponse((ISelectionResponseCallback)responseCallback, this._logger);
                }

                // Unknown Response
                throw new ArgumentException(
                    string.Format(
                        "'responseCallback' of type {0} is not supported!",
                        responseCallback.GetType()),
                    "responseCallback");
            }
            else
            {
                throw new ArgumentNullException("responseCallback");
            }
        }
    }
}
