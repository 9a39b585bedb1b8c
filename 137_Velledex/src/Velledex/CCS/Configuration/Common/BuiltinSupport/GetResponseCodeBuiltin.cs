/*
 * Reads the stored communication response for the call context and writes five output values. The
 * first three are the error class, error code and add code from the status; the last two are a
 * command number and an additional code taken from the request's reference key. The key must end
 * in a Variable element; otherwise the result is ContextInvalidReturn, as it is when no response
 * is recorded.
 */
namespace Velledex.CCS.Configuration.Common.BuiltinSupport
{
    using Velledex.CCS.Common.Data.ReferenceIdentifier;
    using Velledex.CCS.Common.Data.SendRequest;
    using Velledex.CCS.Common.Data.ValueData;
    using Velledex.CCS.Fdi.Core;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class GetResponseCodeBuiltin : IBuiltinSupport
    {
        private readonly IActionHandler _actionHandler;

        public GetResponseCodeBuiltin(IActionHandler actionHandler)
        {
            _actionHandler = actionHandler;
        }

        public ConfigurationBuiltinArgumentReturnValues Execute (CallHandleContext context, IConfigurationBuiltinArgumentList argumentList)
        {
            uint commandNo = 0;
            uint addcode = 0;

            CommunicationResponse communicationResponse; 
            SendRequestPayload sendRequestPayload;
            if (_actionHandler.TryGetResponseCode(context, out communicationResponse, out sendRequestPayload))
            {
                FieldbusCommunicationStatus status = (FieldbusCommunicationStatus)communicationResponse;
                List<ReferenceIdentifierElement> keyElements = ((FfSendRequestPayload)sendRequestPayload).ReferenceIdentifier.AttributeAccessKey.KeyElements.ToList();
                int keyCount = keyElements.Count();

                if (keyElements.Last().ItemType != ItemTypeEnum.Variable)
                {
                    return ConfigurationBuiltinArgumentReturnValues.ContextInvalidReturn;
                }

                // By default the command number is the last element's item id and the additional
                // code is 0.
                commandNo = keyElements.Last().ItemId;
                addcode = 0;

                // When the key has more than three elements and the one before last is a Req_RSP
                // element, the command number comes from the element fourth from the end, and the
                // additional code is that Req_RSP element's id plus one. For example, with six
                // elements whose fifth is Req_RSP with id 2 and whose third has id 5, commandNo
                // becomes 5 and addcode becomes 3.
                if (keyCount > 3 && keyElements.ElementAt(keyCount - 2).ItemType == ItemTypeEnum.Req_RSP)
                {
                    commandNo = keyElements.ElementAt(keyCount - 4).ItemId;
                    addcode = keyElements.ElementAt(keyCount - 2).ItemId + 1;
                }

                IConfigurationBuiltinArgument errorClassArg;
                argumentList.GetArgument(0, out errorClassArg);
                ((IConfigurationBuiltinVariantArgument)errorClassArg).SetVariant(status.ErrorClass);
                IConfigurationBuiltinArgument errorCodeArg;
                argumentList.GetArgument(1, out errorCodeArg);
                ((IConfigurationBuiltinVariantArgument)errorCodeArg).SetVariant(status.ErrorCode);
                // Argument 2 gets the status's own add code, while argument 4 below gets the value
                // computed from the key.
                IConfigurationBuiltinArgument addCodeArg;
                argumentList.GetArgument(2, out addCodeArg);
                ((IConfigurationBuiltinVariantArgument)addCodeArg).SetVariant(status.AddCode);
                IConfigurationBuiltinArgument commandNoArg;
                argumentList.GetArgument(3, out commandNoArg);
                ((IConfigurationBuiltinVariantArgument)commandNoArg).SetVariant(commandNo);
                IConfigurationBuiltinArgument addCodeNoArg;
                argumentList.GetArgument(4, out addCodeNoArg);
                ((IConfigurationBuiltinVariantArgument)addCodeNoArg).SetVariant(addcode);
            }
            else
            {
                return ConfigurationBuiltinArgumentReturnValues.ContextInvalidReturn;
            }

            return ConfigurationBuiltinArgumentReturnValues.NoReturnValue;
        }
    }
}
