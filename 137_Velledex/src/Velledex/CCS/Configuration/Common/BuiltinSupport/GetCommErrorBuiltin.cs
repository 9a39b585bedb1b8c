/*
 * Reports the error code of the last fieldbus communication recorded for the call context. It asks
 * the action handler for the stored response and request payload. Only when the request's
 * reference key ends in a Variable element does it write the status error code into argument 0.
 */
namespace Velledex.CCS.Configuration.Common.BuiltinSupport
{
    using Velledex.CCS.Fdi.Core;
    using Velledex.CCS.Communication.Interfaces;
    using Velledex.CCS.Common.Data.ValueData;
    using Velledex.CCS.Common.Data.ReferenceIdentifier;
    using System.Linq;
    using Velledex.CCS.Common.Data.SendRequest;

    public class GetCommErrorBuiltin : IBuiltinSupport
    {
        private readonly IActionHandler _actionHandler;
        public GetCommErrorBuiltin(IActionHandler actionHandler)
        {
            this._actionHandler = actionHandler;
        }

        public ConfigurationBuiltinArgumentReturnValues Execute(CallHandleContext context, IConfigurationBuiltinArgumentList argumentList)
        {
            CommunicationResponse communicationResponse;
            SendRequestPayload sendRequestPayload;
            // If no response is recorded, or the key ends in some other item type, the result is
            // ContextInvalidReturn and argument 0 is left untouched.
            if (this._actionHandler.TryGetResponseCode(context, out communicationResponse, out sendRequestPayload))
            {
                // The casts assume the response is a FieldbusCommunicationStatus and the payload
                // an FfSendRequestPayload, and any other type makes the cast throw.
                FieldbusCommunicationStatus status = (FieldbusCommunicationStatus)communicationResponse;

                if (((FfSendRequestPayload)sendRequestPayload).ReferenceIdentifier.AttributeAccessKey.KeyElements.ToList().Last().ItemType == ItemTypeEnum.Variable)
                {
                    IConfigurationBuiltinArgument argument;
                    argumentList.GetArgument(0, out argument);
                    ((IConfigurationBuiltinVariantArgument)argument).SetVariant(status.ErrorCode);
                }
                else
                {
                    return ConfigurationBuiltinArgumentReturnValues.ContextInvalidReturn;
                }
            }
            else
            {
                return ConfigurationBuiltinArgumentReturnValues.ContextInvalidReturn;
            }

            return ConfigurationBuiltinArgumentReturnValues.NoReturnValue;
        }
    }
}
