/*
 * Implements the Connect, Disconnect and Transfer method handlers of the node manager. Each
 * handler checks the call's input arguments, checks the caller's client certificate through the
 * configured custom certificate validator, and passes the byte-array arguments to the
 * communication server. Outcomes are reported in two layers: the returned service result is bad
 * only for invalid input arguments or denied access, while device-level failures return Good with
 * a numeric service error in the call's output arguments. The finally blocks append those outputs
 * to the call result and mirror them, as an argument array, into a variable node looked up for
 * each method. A host-name helper falls back to "localhost".
 */
namespace MideTix
{
    using Velledex.Modbus.CertificateValidator;
    using Velledex.Modbus.CommManager;
    using Velledex.Modbus.Common;
    using Velledex.Modbus.Common.Logger;
    using Velledex.Modbus.Common.Utils;
    using OPC.UA.UServer;
    using Opc.Ua;
    using Opc.Ua.Server;
    using System;
    using System.Linq;
    using System.Net;

    public partial class FdiDataAccessNodeManager : DataAccessNodeManager
    {
        #region Private Methods
        /// <summary>
        /// Connect to device handler
        /// </summary>
        /// <param name="method">Call Method Request</param>
        /// <param name="result">Call Method Result</param>
        /// <param name="channelID">Channel (FDI Client) ID</param>
        /// <returns>Service Result </returns>
        private ServiceResult Connect(CallMethodRequest method, CallMethodResult result, Guid channelID)
        {
            Logger.LogInfo("FdiDataAccessNodeManager::Connect:(+),channelID =>" + channelID);
            StatusCodeCollection inputArgumentResults = null;
            // ValidateInputArguments fills per-argument status codes. On failure they are copied
            // to the result and the method stops before any output argument is built, so the
            // result carries no ServiceError output.
            if (!this.ValidateInputArguments(method.InputArguments, out inputArgumentResults))
            {
                result.InputArgumentResults = inputArgumentResults;
                Logger.LogError("FdiDataAccessNodeManager::Connect:Failed to Connect device, InputArguments are invalid");
                return StatusCodes.BadInvalidArgument;
            }

            // On success the collection is still assigned, so the client receives per-argument
            // results either way.
            result.InputArgumentResults = inputArgumentResults;
            // Defines the single output this method publishes; its Description and Value are
            // filled in the finally block once the outcome is known.
            Argument[] outputArguments = new Argument[]
            {
                new Argument{Name = "ServiceError", DataType = DataTypeIds.Int32, ValueRank = ValueRanks.Scalar }
            };
            // This may be null; the finally block writes to the node only when it was found.
            BaseVariableState variableNode = this.GetVariableNode(NodeIds.CONNECT_OUTPUT_ARG_NODE_ID);
            string serviceErrorDescription = string.Empty;
            int serviceErrorCode = 0;
            // Stays Good on every exit that reaches the try block except the access check;
            // argument and device errors travel in serviceErrorCode instead.
            StatusCode retStatus = StatusCodes.Good;
            try
            {
                var args = method.InputArguments;
                // Argument 1 is the device address and argument 0 the communication relation id.
                // The address is checked first, so when both are missing the address error is the
                // one reported. Example: if args[1] holds a string rather than a byte[], this
                // gives null, the method returns Good and publishes the NullInvalidArguements
                // code.
                byte[] reqAddressBytes = args[1].Value as byte[];
                if (reqAddressBytes == null)
                {
                    Logger.LogError("FdiDataAccessNodeManager::Connect:Failed to connect the device, address is null or invalid");
                    serviceErrorDescription = EnumUtility.GetEnumDescription(ConnectServiceErrorCode.NullInvalidArguements);
                    serviceErrorCode = (int)ConnectServiceErrorCode.NullInvalidArguements;
                    return retStatus;
                }

                byte[] reqCommIDBytes = args[0].Value as byte[];

                if (reqCommIDBytes == null)
                {
                    Logger.LogError("FdiDataAccessNodeManager::Connect:Failed to connect the device,communication relation id is null or invalid");
                    serviceErrorDescription = EnumUtility.GetEnumDescription(ConnectServiceErrorCode.NullInvalidArgumentsCommReln);
                    serviceErrorCode = (int)ConnectServiceErrorCode.NullInvalidArgumentsCommReln;
                    return retStatus;
                }

                // The address bytes are read as ASCII text so the validator can match a permission
                // against a textual address; bytes outside ASCII become '?' characters.
                string decodedAddress = System.Text.Encoding.ASCII.GetString(reqAddressBytes);
                if (!ValidateRequest(OperationType.Connect, decodedAddress))
                {
                    Logger.LogError("FdiDataAccessNodeManager::Connect:User is not permitted to perform this request.");
                    // This return is inside the try block, so the finally block still publishes a
                    // ServiceError output, which at this point is 0 with an empty description.
                    return StatusCodes.BadUserAccessDenied;
                }

                // The raw bytes, not the decoded string, go to the communication server, together
                // with the channel id that identifies the calling client.
                FdiStatusCode connectStatus = _CommunicationServer.Connect(channelID, reqCommIDBytes, reqAddressBytes);
                serviceErrorCode = connectStatus.ServiceErrorCode;
                serviceErrorDescription = connectStatus.ServiceErrorDesc;
            }
            catch (ArgumentNullException ex)
            {
                // An ArgumentNullException is reported as InvalidArguments, which keeps it
                // separate from the GeneralError code used for any other exception below.
                Logger.Exception("FdiDataAccessNodeManager::Connect:Exception occurred during connect", ex);
                serviceErrorCode = (int)ConnectServiceErrorCode.InvalidArguments;
                serviceErrorDescription = EnumUtility.GetEnumDescription(ConnectServiceErrorCode.InvalidArguments);
                return retStatus;
            }
            catch (Exception ex)
            {
                Logger.Exception("FdiDataAccessNodeManager::Connect:Exception occurred during connect", ex);
                serviceErrorCode = (int)ConnectServiceErrorCode.GeneralError;
                serviceErrorDescription = EnumUtility.GetEnumDescription(ConnectServiceErrorCode.GeneralError);
                return retStatus;
            }
            finally
            {
                // Runs on every exit from the try block, including the early returns, so the
                // published ServiceError always reflects the last code and description that were
                // reached.
                outputArguments[0].Description = serviceErrorDescription;
                outputArguments[0].Value = new Variant(serviceErrorCode);

                if (variableNode != null)
                {
                    variableNode.Value = outputArguments;
                }

                // Only the numeric code goes into the call result; clients see the description
                // only through the variable node.
                result.OutputArguments.Add(new Variant(serviceErrorCode));
                outputArguments = null;
                Logger.LogInfo("FdiDataAccessNodeManager::Connect:(-),channelID =>" + channelID);
            }

            return retStatus;
        }

        /// <summary>
        /// Disconnect from device handler.
        /// </summary>
        /// <param name="method">Call Method Request</param>
        /// <param name="result">Call Method Result</param>
        /// <param name="channelID">Channel (FDI Client) Id</param>
        /// <returns>Service Result </returns>
        private ServiceResult Disconnect(CallMethodRequest method, CallMethodResult result, Guid channelID)
        {
            Logger.LogInfo("FdiDataAccessNodeManager:Disconnect:(+),channelID =>" + channelID);
            StatusCodeCollection inputArgumentResults = null;
            // Same argument check as Connect; a failure returns BadInvalidArgument with no
            // outputs.
            if (!this.ValidateInputArguments(method.InputArguments, out inputArgumentResults))
            {
                result.InputArgumentResults = inputArgumentResults;
                Logger.LogError("FdiDataAccessNodeManager::Disconnect:Failed to Disconnect the device, InputArguments are invalid");
                return StatusCodes.BadInvalidArgument;
            }

            result.InputArgumentResults = inputArgumentResults;
            Argument[] outputArguments = new Argument[]{
                new Argument{Name = "ServiceError", DataType = DataTypeIds.Int32, ValueRank = ValueRanks.Scalar }
            };
            // This may be null; the finally block skips the node update when it was not found.
            BaseVariableState variableNode = this.GetVariableNode(NodeIds.DISCONNECT_OUTPUT_ARG_NODE_ID);
            string serviceErrorDescription = string.Empty;
            int serviceErrorCode = 0;
            StatusCode retStatus = StatusCodes.Good;
            // The permission check runs before the try block and without a device address. A
            // denied caller therefore gets BadUserAccessDenied with no output arguments added,
            // unlike in Connect.
            if (!ValidateRequest(OperationType.Connect))
            {
                Logger.LogError("FdiDataAccessNodeManager::Disconenct:User is not permitted to perform this request.");
                return StatusCodes.BadUserAccessDenied;
            }

            try
            {
                var args = method.InputArguments;
                // Only argument 0, the communication relation id, is used here.
                byte[] reqCommIDBytes = args[0].Value as byte[];
                if (reqCommIDBytes == null)
                {
                    Logger.LogError("FdiDataAccessNodeManager::Disconnect:Failed to disconnect the device, communication relation id is null or invalid");
                    serviceErrorDescription = EnumUtility.GetEnumDescription(DisconnectServiceErrorCode.NullInvalidArguments);
                    serviceErrorCode = (int)DisconnectServiceErrorCode.NullInvalidArguments;
                    return retStatus;
                }

                FdiStatusCode disconnectStatus = _CommunicationServer.Disconnect(channelID, reqCommIDBytes);
                serviceErrorDescription = disconnectStatus.ServiceErrorDesc;
                serviceErrorCode = disconnectStatus.ServiceErrorCode;
            }
            catch (ArgumentNullException ex)
            {
                // Both catch blocks map to GeneralError, so the exception type does not change the
                // reported code.
                Logger.Exception("FdiDataAccessNodeManager::Disconnect:Exception occurred during disconnect", ex);
                serviceErrorCode = (int)DisconnectServiceErrorCode.GeneralError;
                serviceErrorDescription = EnumUtility.GetEnumDescription(DisconnectServiceErrorCode.GeneralError);
                return retStatus;
            }
            catch (Exception ex)
            {
                Logger.Exception("FdiDataAccessNodeManager::Disconnect:Exception occurred during disconnect", ex);
                serviceErrorCode = (int)DisconnectServiceErrorCode.GeneralError;
                serviceErrorDescription = EnumUtility.GetEnumDescription(DisconnectServiceErrorCode.GeneralError);
                return retStatus;
            }
            finally
            {
                outputArguments[0].Description = serviceErrorDescription;
                outputArguments[0].Value = new Variant(serviceErrorCode);

                if (variableNode != null)
                {
                    variableNode.Value = outputArguments;
                }

                // The code is appended on every path that entered the try block, including the
                // null relation id case.
                result.OutputArguments.Add(new Variant(serviceErrorCode));

                Logger.LogInfo("FdiDataAccessNodeManager:Disconnect:(-),channelID =>" + channelID);
            }
            return retStatus;
        }

        /// <summary>
        /// Transfer Data to the device.
        /// </summary>
        /// <param name="method">Call Method Request</param>
        /// <param name="result">Call Method Result</param>
        /// <param name="channelID">Channel (FDI Client) Id</param>
        private ServiceResult Transfer(CallMethodRequest method, CallMethodResult result, Guid channelID)
        {
            Logger.LogInfo("FdiDataAccessNodeManager:Transfer:(+),channelID =>" + channelID);
            StatusCodeCollection inputArgumentResults = null;
            if (!this.ValidateInputArguments(method.InputArguments, out inputArgumentResults))
            {
                result.InputArgumentResults = inputArgumentResults;
                Logger.LogError("FdiDataAccessNodeManager::Transfer:Failed to transfer data to device, InputArguments are invalid");
                return StatusCodes.BadInvalidArgument;
            }

            result.InputArgumentResults = inputArgumentResults;
            // The three outputs are in a fixed order: response data, response codes, then
            // ServiceError. The finally block appends to result.OutputArguments in that same
            // order.
            Argument[] outputArguments = new Argument[]
            {
                new Argument{Name = "ResponseData", DataType = DataTypeIds.ByteString, ValueRank = ValueRanks.Scalar },
                new Argument{Name = "RESPONSE_CODE", DataType = DataTypeIds.ByteString, ValueRank = ValueRanks.Scalar },
                new Argument{Name = "ServiceError", DataType = DataTypeIds.Int32, ValueRank = ValueRanks.Scalar }
            };
            BaseVariableState variableNode = this.GetVariableNode(NodeIds.TRANSFER_OUTPUT_ARG_NODE_ID);
            string serviceErrorDescription = string.Empty;
            int serviceErrorCode = 0;
            StatusCode retStatus = StatusCodes.Good;
            byte[] inDataBytes;
            EddDataTypeInfo[] reqEddDataTypes;
            EddDataTypeInfo[] resEddDataTypes;
            // These start as null so the finally block can publish them even when the transfer is
            // never attempted; in that case the first two outputs are null byte strings.
            byte[] responseData = null;
            byte[] responseCodes = null;
            // As in Disconnect, access is checked before the try block, so a denial returns
            // without any outputs.
            if (!ValidateRequest(OperationType.Connect))
            {
                Logger.LogError("FdiDataAccessNodeManager::Transfer:User is not permitted to perform this request.");
                return StatusCodes.BadUserAccessDenied;
            }

            try
            {
                byte[] communicationRelationId = null;
                string eddHeader = string.Empty;
                var args = method.InputArguments;
                communicationRelationId = args[0].Value as byte[];
                if (communicationRelationId == null)
                {
                    Logger.LogError("NodeManager::Transfer:Failed input arguments communication relation id is null or invalid");
                    serviceErrorCode = (int)TransferServiceErrorCode.NullInvalidArgument;
                    serviceErrorDescription = EnumUtility.GetEnumDescription(TransferServiceErrorCode.NullInvalidArgument);
                    return retStatus;
                }

                // The header is taken as the text form of argument 1 rather than as a typed value;
                // empty text stops the call before any device access.
                eddHeader = args[1].ToString();
                if (string.IsNullOrEmpty(eddHeader))
                {
                    Logger.LogError("NodeManager::Transfer:Failed input arguments Edd Header is empty");
                    serviceErrorCode = (int)TransferServiceErrorCode.NullInvalidArgument;
                    serviceErrorDescription = EnumUtility.GetEnumDescription(TransferServiceErrorCode.GeneralError);
                    return retStatus;
                }

                // Argument 2 carries the request payload, which is passed to the communication
                // server unchanged.
                inDataBytes = args[2].Value as byte[];
                if (inDataBytes == null)
                {
                    Logger.LogError("FdiDataAccessNodeManager::Transfer:Input arguments is null or invalid");
                    serviceErrorCode = (int)TransferServiceErrorCode.NullInvalidArgumentReqData;
                    serviceErrorDescription = EnumUtility.GetEnumDescription(TransferServiceErrorCode.NullInvalidArgumentReqData);
                    return retStatus;
                }

                // Arguments 3 and 4 must be ExtensionObject arrays describing request and response
                // data types. Each one is converted by ToEddDataTypeInfo before the next is read,
                // so a conversion exception on argument 3 leaves argument 4 unchecked.
                ExtensionObject[] inReqEddTypes = args[3].Value as ExtensionObject[];
                if (inReqEddTypes == null)
                {
                    Logger.LogError("NodeManager::Transfer:Failed input arguments requestDataTypes is null or invalid");
                    serviceErrorCode = (int)TransferServiceErrorCode.GeneralError;
                    serviceErrorDescription = EnumUtility.GetEnumDescription(TransferServiceErrorCode.GeneralError);
                    return retStatus;
                }

                reqEddDataTypes = ToEddDataTypeInfo(inReqEddTypes);

                ExtensionObject[] inResEddTypes = args[4].Value as ExtensionObject[];
                if (inResEddTypes == null)
                {
                    Logger.LogError("NodeManager::Transfer:Failed input arguments responseDataTypes is null or invalid");
                    serviceErrorCode = (int)TransferServiceErrorCode.GeneralError;
                    serviceErrorDescription =  EnumUtility.GetEnumDescription(TransferServiceErrorCode.GeneralError);
                    return retStatus;
                }

                resEddDataTypes = ToEddDataTypeInfo(inResEddTypes);

                // The communication server fills responseData and responseCodes through out
                // parameters; if it throws, they stay null.
                FdiStatusCode serviceStatus = _CommunicationServer.Transfer(channelID, communicationRelationId, eddHeader,
                    inDataBytes, reqEddDataTypes, resEddDataTypes, out responseData, out responseCodes);
                serviceErrorCode = serviceStatus.ServiceErrorCode;
                serviceErrorDescription = serviceStatus.ServiceErrorDesc;
            }
            catch (Exception ex)
            {
                Logger.Exception("FdiDataAccessNodeManager::Transfer:Exception occurred during transfer", ex);
                serviceErrorCode = (int)TransferServiceErrorCode.GeneralError;
                serviceErrorDescription = EnumUtility.GetEnumDescription(TransferServiceErrorCode.GeneralError);
                return retStatus;
            }
            finally
            {
                // The response data is written both to the node's argument array and to the call
                // result, so both carry the same values in the same order.
                outputArguments[0].Value = new Variant(responseData);
                result.OutputArguments.Add(new Variant(responseData));

                outputArguments[1].Value = new Variant(responseCodes);
                result.OutputArguments.Add(new Variant(responseCodes));

                outputArguments[2].Description = serviceErrorDescription;
                outputArguments[2].Value = new Variant(serviceErrorCode);

                if (variableNode != null)
                {
                    variableNode.Value = outputArguments;
                }

                // The ServiceError code is appended last, making it the third output after the two
                // byte strings.
                result.OutputArguments.Add(new Variant(serviceErrorCode));
                outputArguments = null;
                inDataBytes = null;
                responseData = null;

                Logger.LogInfo("FdiDataAccessNodeManager:Transfer:(-),channelID =>" + channelID);
            }

            return retStatus;
        }
        /// <summary>
        /// Validate the request for the operation
        /// </summary>
        private bool ValidateRequest(OperationType operationType, string deviceAddress = "")
        {
            // Returns true only when all of these hold: the configured validator is a
            // CustomCertificateValidator, a secure channel is current, a session on that channel
            // exists, and validating its client certificate raises no exception. Every other case
            // returns false.
            if (_AppConfiguration == null ||
                _AppConfiguration.CertificateValidator == null)
            {
                return false;
            }
            var validator = _AppConfiguration.CertificateValidator as CustomCertificateValidator;
            if (validator != null)
            {
                // The current secure channel identifies the request being served. Its id is
                // matched against each session's SecureChannelId to find the caller's session.
                var channelContext = SecureChannelContext.Current;
                if (channelContext == null || string.IsNullOrEmpty(channelContext.SecureChannelId))
                {
                    return false;
                }
                var sessions = this.Server.SessionManager.GetSessions();
                if (sessions == null || sessions.Count == 0)
                {
                    return false;
                }
                // If several sessions share the channel id, the first match is used.
                var session = sessions.FirstOrDefault(s => s != null && s.SecureChannelId == channelContext.SecureChannelId);
                if (session == null)
                {
                    return false;
                }
                try
                {
                    // OperationType and Address are set as properties on one shared validator
                    // instance, and Validate is called afterwards. The lock stops a concurrent
                    // request from overwriting them between setting and validating.
                    lock (validator)
                    {
                        validator.OperationType = operationType;
                        validator.Address = deviceAddress;
                        // A rejected certificate is signalled by an exception, which the catch
                        // below turns into false.
                        validator.Validate(session.ClientCertificate);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.LogFatal("FdiDataAccessNodeManager::ValidateRequest", "Faiiled to validate the Request, exception occured - " + ex.Message);
                    // validation failed, return false
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the system host name, or localhost if it is not available
        /// </summary>
        private string GetSystemName()
        {
            // This default is kept when Dns.GetHostName throws or returns an empty name, so the
            // method never returns null or empty.
            string name = "localhost";
            try
            {
                name = Dns.GetHostName();
                if (string.IsNullOrEmpty(name))
                {
                    name = "localhost";
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged; the method still returns the "localhost" default.
                Logger.Exception("FdiOpcService::GetSystemName:Exception occurred during GetSystemName", ex);
            }
            return name;
        }
        #endregion Private Methods
    }
}
