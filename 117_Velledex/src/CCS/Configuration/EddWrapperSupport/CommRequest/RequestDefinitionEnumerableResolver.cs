/*
 * Translates between the wrapper's command, flag and response-code enumerations and the
 * request-side types by lookups in fixed static dictionaries. Each Get method does a single
 * TryGetValue and throws KeyNotFoundException for any value missing from its table.
 * ResolveDataItemFlag splits a combined wrapper flag value into its enumeration members, maps each
 * one through the flag table and ORs the results. The tables are static readonly and only read
 * after type initialization, so all instances share them.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data.Command;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.CommRequest;

namespace Velledex.CCS.Configuration.EddWrapperSupport.CommRequest
{
    /// <summary>
    ///     Request definition enumerable resolver.
    /// </summary>
    public class RequestDefinitionEnumerableResolver : IRequestDefinitionEnumerableResolver
    {
        #region Fields

        /// <summary>
        /// Only Read and Write have wrapper command types, so GetWrapperCommandType throws for
        /// RequestOperation.Info or ReadModifyWrite even though the reverse table below produces
        /// those values.
        /// </summary>
        private static readonly Dictionary<RequestOperation, WrapperCommandType> Operations =
            new Dictionary<RequestOperation, WrapperCommandType>
            {
                {RequestOperation.Read, WrapperCommandType.Read},
                {RequestOperation.Write, WrapperCommandType.Write}
            };

        /// <summary>
        /// Maps wrapper operations back to request operations; CmdOpRMW becomes ReadModifyWrite.
        /// </summary>
        private static readonly Dictionary<WrapperCommandOperation, RequestOperation> WrapperOperations =
            new Dictionary<WrapperCommandOperation, RequestOperation>
            {
                {WrapperCommandOperation.Read, RequestOperation.Read},
                {WrapperCommandOperation.Write, RequestOperation.Write},
                {WrapperCommandOperation.Info, RequestOperation.Info},
                {WrapperCommandOperation.CmdOpRMW, RequestOperation.ReadModifyWrite}
            };

        /// <summary>
        /// Maps single wrapper flags to single reference flags. ResolveDataItemFlag visits every
        /// member of the wrapper enumeration, so any nonzero member that is set in the input but
        /// absent here makes GetDataItemFlag throw.
        /// </summary>
        private static readonly Dictionary<WrapperDataItemFlagEnumerations, ReferenceFlag> ReferenceItemFlags =
            new Dictionary<WrapperDataItemFlagEnumerations, ReferenceFlag>
            {
                {WrapperDataItemFlagEnumerations.EndOfMessage, ReferenceFlag.EndOfMessage},
                {WrapperDataItemFlagEnumerations.Ignore, ReferenceFlag.Ignore},
                {WrapperDataItemFlagEnumerations.Start, ReferenceFlag.Start},
                {WrapperDataItemFlagEnumerations.InfoItem, ReferenceFlag.Info},
                {WrapperDataItemFlagEnumerations.IndexItem, ReferenceFlag.Index},
                {WrapperDataItemFlagEnumerations.WidthPresent, ReferenceFlag.WidthPresent}
            };

        /// <summary>
        /// Both maps to CommunicationAndDevice and CmdSpec to Command.
        /// </summary>
        private static readonly Dictionary<WrapperResponseCodeType, ResponseCodeType> ResponseCodeTypes =
            new Dictionary<WrapperResponseCodeType, ResponseCodeType>
            {
                {WrapperResponseCodeType.CmdSpec, ResponseCodeType.Command},
                {WrapperResponseCodeType.Comm, ResponseCodeType.Communication},
                {WrapperResponseCodeType.Device, ResponseCodeType.Device},
                {WrapperResponseCodeType.DeviceMode, ResponseCodeType.Mode},
                {WrapperResponseCodeType.Both, ResponseCodeType.CommunicationAndDevice},
                {WrapperResponseCodeType.False, ResponseCodeType.False},
                {WrapperResponseCodeType.NoError, ResponseCodeType.NoError}
            };

        #endregion

        #region IRequestDefinitionEnumerableResolver Members

        /// <summary>
        ///     Gets the type of the wrapper command.
        /// </summary>
        /// <param name="requestOperation">Request operation.</param>
        /// <returns>WrapperCommandType.</returns>
        /// <exception cref="KeyNotFoundException">operation not found.</exception>
        public WrapperCommandType GetWrapperCommandType(RequestOperation requestOperation)
        {
            if (Operations.TryGetValue(requestOperation, out var type))
            {
                return type;
            }

            // The message names the missing operation, e.g. "operation Info not found".
            throw new KeyNotFoundException(string.Format("operation {0} not found", requestOperation));
        }

        /// <summary>
        ///     Gets the request operation.
        /// </summary>
        /// <param name="wrapperCommandOperation">Wrapper command operation.</param>
        /// <returns>RequestOperation.</returns>
        /// <exception cref="KeyNotFoundException">wrapper operation not found.</exception>
        public RequestOperation GetRequestOperation(WrapperCommandOperation wrapperCommandOperation)
        {
            if (WrapperOperations.TryGetValue(wrapperCommandOperation, out var operation))
            {
                return operation;
            }

            throw new KeyNotFoundException(string.Format("wrapper operation {0} not found", wrapperCommandOperation));
        }

        /// <summary>
        /// Maps exactly one enumeration member; combined values are handled by ResolveDataItemFlag,
        /// which calls this once per matching member.
        /// </summary>
        private ReferenceFlag GetDataItemFlag(WrapperDataItemFlagEnumerations wrapperDataItemFlag)
        {
            if (ReferenceItemFlags.TryGetValue(wrapperDataItemFlag, out var flag))
            {
                return flag;
            }

            throw new KeyNotFoundException(string.Format("Data item flag {0} not found", wrapperDataItemFlag));
        }

        /// <summary>
        ///     Resolves the data item flag.
        /// </summary>
        /// <param name="wrapperDataItemFlag">Wrapper data item flag.</param>
        /// <returns>ReferenceFlag.</returns>
        public ReferenceFlag ResolveDataItemFlag(WrapperDataItemFlagEnumerations wrapperDataItemFlag)
        {
            // Starts from Unset, so an input with no bits set returns Unset without any lookup.
            var result = ReferenceFlag.Unset;
            // Example: input EndOfMessage | Ignore matches both members during the loop, giving
            // ReferenceFlag.EndOfMessage | ReferenceFlag.Ignore. Members that share a value are
            // each visited, but ORing the same flag again does not change the result.
            foreach (WrapperDataItemFlagEnumerations enumeration in Enum.GetValues(
                typeof(WrapperDataItemFlagEnumerations)))
            {
                // A member is taken when it shares any bit with the input, not only when all of
                // its bits are present; a member whose value is zero always fails this test and is
                // skipped.
                if ((wrapperDataItemFlag & enumeration) == 0)
                {
                    continue;
                }

                // Throws KeyNotFoundException when the matched member has no entry in
                // ReferenceItemFlags, so flags resolved before that member are discarded.
                result |= GetDataItemFlag(enumeration);
            }

            return result;
        }

        /// <summary>
        ///     Gets the type of the response code.
        /// </summary>
        /// <param name="wrapperResponseCodeType">Wrapper response code type.</param>
        /// <returns>Response code type.</returns>
        /// <exception cref="KeyNotFoundException">wrapper response code type not found.</exception>
        public ResponseCodeType GetResponseCodeType(WrapperResponseCodeType wrapperResponseCodeType)
        {
            if (ResponseCodeTypes.TryGetValue(wrapperResponseCodeType, out var responseCodeType))
            {
                return responseCodeType;
            }

            // Any response code type outside the seven mapped entries ends here.
            throw new KeyNotFoundException(string.Format("wrapper response code type {0} not found",
                wrapperResponseCodeType));
        }

        #endregion
    }
}
