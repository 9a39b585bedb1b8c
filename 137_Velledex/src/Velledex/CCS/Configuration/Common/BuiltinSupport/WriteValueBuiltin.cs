/*
 * Sends a builtin-driven write of a parameter to the device and turns the reply into a builtin
 * result. It needs an online data source and throws a StatusException otherwise. Arguments 0 and 1
 * give an id and a reference resolved with it to a simple or whole parameter. The request is sent,
 * the response code is first set to an all-zero communication status, and a failed send returns
 * immediately. Otherwise the first reply value whose quality carries a FieldbusCommunicationStatus
 * replaces that response code and makes the result SendRequestError.
 */
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Fdi.Core;
using System;

namespace Velledex.CCS.Configuration.Common.BuiltinSupport
{
    public class WriteValueBuiltin: IBuiltinSupport
    {
        private readonly IDataSource _dataSource;
        private readonly IActionHandler _actionHandler;

        public WriteValueBuiltin(IDataSource dataSource, IActionHandler actionHandler)
        {
            _dataSource = dataSource;
            _actionHandler = actionHandler;
        }

        public ConfigurationBuiltinArgumentReturnValues Execute(CallHandleContext context, IConfigurationBuiltinArgumentList argumentList)
        {
            var returnValue = ConfigurationBuiltinArgumentReturnValues.Success;
            // The check runs before any argument is read, so an offline data source fails without
            // touching the argument list.
            if (!(_dataSource is IOnlineDataSource onlineDS))
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.UNABLE_TO_EXECUTE_SEND_REQUEST));
            }
            argumentList.GetArgument(0, out var argument0);
            var wrId = Convert.ToInt32(((IConfigurationBuiltinVariantArgument)argument0).GetVariant());
            argumentList.GetArgument(1, out var argument1);
            var rpRef = ((IArgumentReferenceResolver)argument1).GetSimpleOrWholeParameterReference(wrId, context);
            var request = new FfSendRequestPayload(rpRef, RequestOperation.Write, true);
           returnValue = onlineDS.SendBuiltin(context, request, out var sendCommRequestReplyData);
            // The zeroed response code is recorded even when the send failed.
            _actionHandler.SetResponseCode(context, new FieldbusCommunicationStatus(0, 0, 0), request);

            if (returnValue != ConfigurationBuiltinArgumentReturnValues.Success)
            {
                return returnValue;
            }

            // The enumerator is disposed by the using block, including on the early return inside
            // the loop.
            using (var enumerator = sendCommRequestReplyData.ReplyParameterSourceValues.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var qualityLost = enumerator.Current.SourceValue.Quality
                        .AdditionalInformation as FieldbusCommunicationStatus;
                    // Reply values whose quality carries no communication status, or a different
                    // type, are treated as fine and skipped.
                    if (qualityLost == null)
                    {
                        continue;
                    }
                    _actionHandler.SetResponseCode(context, qualityLost, request);
                    returnValue = ConfigurationBuiltinArgumentReturnValues.SendRequestError;
                    return returnValue;
                }
            }
            return returnValue;
        }
    }
}
