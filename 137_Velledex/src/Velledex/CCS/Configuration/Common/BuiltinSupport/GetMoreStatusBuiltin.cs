/*
 * Sends a fixed request through an online data source and unpacks the reply into three output
 * arguments. The payload is built from the values 48 and 0. On a zero result, the first three
 * reply parameters become a three-byte array in argument 0, the raw reply bytes go to argument 1
 * and their count goes to argument 2. The send result is returned to the caller unchanged, and a
 * data source that is not online makes the call throw.
 */
namespace Velledex.CCS.Configuration.Common.BuiltinSupport
{
    using Velledex.CCS.Fdi.Core;
    using System.Collections.Generic;
    using Velledex.CCS.Common.Data.ValueData;
    using Velledex.CCS.Common.Data.SendRequest;
    using System.Linq;
    using System;
    using Velledex.CCS.Common.Status;
    public class GetMoreStatusBuiltin : IBuiltinSupport
    {
        private readonly IDataSource _dataSource;

        public GetMoreStatusBuiltin(IDataSource dataSource)
        {
            this._dataSource = dataSource;
        }

        public ConfigurationBuiltinArgumentReturnValues Execute(CallHandleContext context, IConfigurationBuiltinArgumentList argumentList)
        {
            if (this._dataSource is IOnlineDataSource)
            {
                IOnlineDataSource dataSource = (IOnlineDataSource)this._dataSource;
                var payload = new HartSendRequestPayload(48, 0);
                SendCommRequestSourceValueResult commResponse;
                var result = dataSource.SendBuiltin(context, payload, out commResponse);
                // Outputs are written only on a zero result; any other result is returned with the
                // arguments left as they were.
                if (result == 0)
                {
                    byte[] extendedStatus = new byte[3];
                    List<CommRequestSourceValueResult> replyParamSourceValues = commResponse.ReplyParameterSourceValues.ToList();
                    // Each of the first three reply parameter values must convert to a byte, and a
                    // reply with fewer than three parameters makes the indexing throw.
                    extendedStatus[0] = Convert.ToByte(replyParamSourceValues[0].SourceValue.Data);
                    extendedStatus[1] = Convert.ToByte(replyParamSourceValues[1].SourceValue.Data);
                    extendedStatus[2] = Convert.ToByte(replyParamSourceValues[2].SourceValue.Data);

                    IConfigurationBuiltinArgument callbackArg;
                    argumentList.GetArgument(0, out callbackArg);
                    ((IConfigurationBuiltinVariantArgument)callbackArg).SetVariant(extendedStatus);

                    IConfigurationBuiltinArgument allBytesArg;
                    argumentList.GetArgument(1, out allBytesArg);
                    ((IConfigurationBuiltinVariantArgument)allBytesArg).SetVariant(commResponse.ReplyBytes);

                    int reply = 0;
                    // Null reply bytes give a count of 0 rather than throwing, while argument 1
                    // still receives the null.
                    if (commResponse.ReplyBytes != null)
                    {
                        reply = commResponse.ReplyBytes.Count();
                    }

                    IConfigurationBuiltinArgument byteCountArg;
                    argumentList.GetArgument(2, out byteCountArg);
                    ((IConfigurationBuiltinVariantArgument)byteCountArg).SetVariant(reply);

                }

                return result;
            }
            else throw new StatusException(new Fdi.Core.ConfigurationStatus(Velledex.CCS.Common.Status.StatusCodes.ConfigurationStatusCode.InvalidId));
        }
    }
}
