/*
 * Turns the output arguments of an OPC UA Transfer method call into the completion of a pending
 * GpeHsiRequest, and reports whether the client session is connected. HandleTransferCompleted
 * reads a three-element output list holding the response bytes, the response code bytes and the
 * service error, and decodes the response code with ConvertBytesToUint. It then finishes the
 * request through SetAsCompleted. Malformed outputs or a nonzero service error give an error
 * Status; otherwise the request gets a SendRequestResult carrying a GpeResponseData. Caught
 * exceptions are logged, turned into a completion status and rethrown.
 */
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Communication.Hsi.GenericHsiInterface.OPCUAClientWrapper;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Communication.Hsi.Hierarchy;
using System;
using System.Collections.Generic;
using System.Text;
using Opc.Ua.Client;
using System.Diagnostics;

namespace Velledex.CCS.Communication.Hsi.GenericHsiInterface.Hsi.Common
{
    public partial class CommunicationBridge 
    {
        #region Client Service Method Calls

        /// <summary>
        /// Expects responseData in a fixed order: index 0 is the response payload, index 1 is the
        /// response code as raw bytes, and index 2 is the service error code. A nonzero response
        /// code with a zero service error is only logged as a warning, and the request still
        /// completes as healthy.
        /// </summary>
        private void HandleTransferCompleted(GpeHsiRequest request, List<object> responseData)
        {            
            byte[] resBytes  = null;
           
            uint responseCode  = 0;
            int serviceError = 0;

            StringBuilder errorText = null;
            TransferServiceErrorCode serviceErrorCode = default(TransferServiceErrorCode);

            GpeResponseData response = null;
            StringBuilder sb = null;
            if (_logger != null)
            {
                _logger.Log(new BridgeLogEntry(request.Specifier.Device.ToString(), "CommunicationBridge::TransferCompleted(): (+)", "Communication Bridge", TraceEventType.Verbose));
            }

            try
            {                
                // A null list, or any count other than three, completes the request with
                // InvalidReceiveDataContent without reading the elements. Execution then falls
                // through to the exit trace.
                if (responseData == null || responseData.Count != 3)
                {
                    _logger?.Log(new BridgeLogEntry(request.Specifier.Device.ToString(), "CommunicationBridge::TransferCompleted(): ERROR - wrong output parameters received.", "Communication Bridge", TraceEventType.Error));
                    request.SetAsCompleted(new Status(TransferServiceErrorCode.InvalidReceiveDataContent, StatusType.Error, false), null);
                }
                else
                {
                    //Output ResponseData in a byte[]
                    if (responseData[0] is byte[])
                    {
                        resBytes = responseData[0] as byte[];
                    }
                    else
                    {
                        _logger?.Log(new BridgeLogEntry(request.Specifier.Device.ToString(), "CommunicationBridge::TransferCompleted(): Response data is not in byte[]", "Communication Bridge", TraceEventType.Information));
                        // A payload of any other type, including null, is replaced by an empty
                        // array. From here on resBytes is non-null, and the response later carries
                        // no data.
                        resBytes = new byte[0];
                    }

                    //Output responseCode in  uint32  
                    if (responseData[1] is byte[])
                    {
                        // ConvertBytesToUint reverses the array in place on little-endian
                        // machines, so the byte[] inside responseData is left reversed after this
                        // call.
                        responseCode = this.ConvertBytesToUint((byte[])responseData[1]);
                    }
                    else
                    {
                        errorText = new StringBuilder();
                        errorText.Append("ERROR - method Transfer() failed");
                        errorText.AppendLine("");
                        errorText.AppendLine("    The header: " + ((GpeRequestData)request.Specifier.RequestData).Header);
                        errorText.AppendLine("    The request data: " + BitConverter.ToString(request.Specifier.RequestData.RequestData));
                        errorText.AppendLine("    The response code is not in byte[]");
                        _logger?.Log(new BridgeLogEntry(request.Specifier.Device.ToString(), "CommunicationBridge::TransferCompleted(): " + errorText, TraceEventType.Error));

                        request.SetAsCompleted(new Status(TransferServiceErrorCode.ParameterCheck, StatusType.Error, false), null);
                        // Returning here leaves the method from inside the try, so the closing
                        // verbose exit trace is not written on this path.
                        return;
                    }

                    //Output ServiceErrorCode in Int 32  
                    if (responseData[2] is int)
                    {
                        serviceError = Convert.ToInt32(responseData[2]);
                    }
                    else
                    {
                        // A non-int value is parsed from its string form. A null element or
                        // non-numeric text throws here, and the general catch then completes the
                        // request with InvalidReceiveDataContent.
                        serviceError = int.Parse(responseData[2].ToString());
                        _logger?.Log(new BridgeLogEntry(request.Specifier.Device.ToString(), "CommunicationBridge::TransferCompleted(): Service error is not in int", "Communication Bridge", TraceEventType.Warning));
                    }

                    // The cast accepts any int, including values with no named
                    // TransferServiceErrorCode member. Only the cancellation comparison below
                    // depends on the enum.
                    serviceErrorCode = (TransferServiceErrorCode)serviceError;

                    // Cancellation is checked before the generic nonzero test so that it gets its
                    // own short log entry. Both branches complete with the raw serviceError as the
                    // Status code.
                    if (serviceErrorCode == TransferServiceErrorCode.CancelledbyCaller)
                    {
                        _logger?.Log(new BridgeLogEntry(request.Specifier.Device.ToString(), "CommunicationBridge::TransferCompleted(): ERROR - OPC-UA Client might fail to complete Transfer(): " + serviceError.ToString(), "Communication Bridge", TraceEventType.Error));

                        request.SetAsCompleted(new Status(serviceError, StatusType.Error, false), null);
                    }
                    else if (serviceError != 0)
                    {  
                        sb = new StringBuilder();
                        sb.Append("ERROR - method Transfer() failed");
                        sb.AppendLine("");
                        sb.AppendLine("    The header: " + ((GpeRequestData)request.Specifier.RequestData).Header);
                        sb.AppendLine("    The request data: " + BitConverter.ToString(request.Specifier.RequestData.RequestData));
                        sb.AppendLine(String.Format("    The response code: {0}", responseCode));

                        sb.AppendLine(String.Format("    The service error: {0}", serviceError));
                        _logger?.Log(new BridgeLogEntry("CommunicationBridge::TransferCompleted(): " + sb, TraceEventType.Error));

                        request.SetAsCompleted(new Status(serviceError, StatusType.Error, false), null);
                    }
                    else
                    {
                        if (responseCode != 0)
                        {
                            sb = new StringBuilder();
                            sb.Append("WARNING - Method Transfer() returns response code");
                            sb.AppendLine("");
                            sb.AppendLine("    The header: " + ((GpeRequestData)request.Specifier.RequestData).Header);
                            sb.AppendLine("    The request data: " + BitConverter.ToString(request.Specifier.RequestData.RequestData));
                            sb.AppendLine(String.Format("    The response code: {0}", responseCode));
                            if (_logger != null)
                            {
                                _logger.Log(new BridgeLogEntry("CommunicationBridge::TransferCompleted(): " + sb, TraceEventType.Warning));
                            }
                        }
                        else if (resBytes == null)
                        {
                            _logger?.Log(new BridgeLogEntry(request.Specifier.Device.ToString(), "CommunicationBridge::TransferCompleted() succeeds", "Communication Bridge", TraceEventType.Information));
                        }
                        else
                        {
                            _logger?.Log(new BridgeLogEntry(request.Specifier.Device.ToString(), "CommunicationBridge::TransferCompleted() succeeds: the response data received: " + BitConverter.ToString(resBytes), "Communication Bridge", TraceEventType.Information));
                        }

                        // The service error is always zero on this path. The payload is copied
                        // into a new array only when it is non-empty, so an empty payload leaves
                        // ResponseData null rather than a zero-length array.
                        response = new GpeResponseData(serviceError, responseCode, null);
                        if (resBytes != null && resBytes.Length != 0)
                        {
                            response.ResponseData = new byte[resBytes.Length];
                            resBytes.CopyTo(response.ResponseData, 0);
                        }

                        // Success is reported as CommunicationManagerStatus.Healthy for the
                        // request's device, whatever the response code was.
                        SendRequestResult result = new SendRequestResult(request.Specifier.Device, CommunicationManagerStatus.Healthy, response);
                        request.SetAsCompleted(result);
                    }
                }
            }
            catch (StatusException ex)
            {
                BridgeLogEntry logEntry = new BridgeLogEntry(request.Specifier.Device.ToString(), "CommunicationBridge::TransferCompleted(): (-) ERROR - exception " + ex.Message, "Communication Bridge", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("StatusException", ex);
                _logger?.Log(logEntry);

                // The StatusException's own Status becomes the completion status. The exception is
                // then rethrown, so the caller sees both the completed request and the exception.
                request.SetAsCompleted(ex.Status, null);
                throw;
            }

            catch (Exception ex)
            {
                BridgeLogEntry logEntry = new BridgeLogEntry(request.Specifier.Device.ToString(), "CommunicationBridge::TransferCompleted(): (-) ERROR - exception " + ex.Message, "Communication Bridge", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                _logger?.Log(logEntry);

                // Any other exception, such as a failed int.Parse or a cast of RequestData to
                // GpeRequestData that does not hold, completes the request with
                // InvalidReceiveDataContent before being rethrown.
                request.SetAsCompleted(new Status(TransferServiceErrorCode.InvalidReceiveDataContent, StatusType.Error, false), null);
                throw;
            }

            _logger?.Log(new BridgeLogEntry(request.Specifier.Device.ToString(), "CommunicationBridge::TransferCompleted(): (-)", "Communication Bridge", TraceEventType.Verbose));
        }



        /// <summary>
        /// Decodes a big-endian byte array into a uint by reversing it on little-endian hosts
        /// before calling BitConverter. Example: {0x00,0x00,0x01,0x02} becomes
        /// {0x02,0x01,0x00,0x00}, which ToInt32 reads as 0x0102 = 258.
        /// </summary>
        private uint ConvertBytesToUint(byte[] input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            uint output = 0;

            if (BitConverter.IsLittleEndian)
            {
                // Array.Reverse changes the caller's array itself rather than a copy. Calling this
                // twice on the same array therefore gives different results on little-endian
                // machines.
                Array.Reverse(input);
            }

            switch (input.Length)
            {
                case 0:
                    throw new Exception("input in Function ConvertByteArryToUint() is invalid value {input}");

                // One byte needs no reordering, so the value is that byte, from 0 to 255.
                case 1:
                    output = input[0];
                    break;

                case 2:
                    // The 16-bit value is read as signed and then cast to uint. With the high bit
                    // clear, {0x01,0x02} yields 258.
                    output = (uint)BitConverter.ToInt16(input, 0);
                    break;

                case 4:
                    output = (uint)(BitConverter.ToInt32(input, 0));
                    break;

                case 8:
                    // An eight-byte input is read as a 64-bit value, and in an unchecked context
                    // only its low 32 bits are kept.
                    output = (uint)BitConverter.ToInt64(input, 0);
                    break;

                default:
                    // Lengths 3, 5, 6, 7 and above 8 fall here and yield only input[0]. On a
                    // little-endian host, after the reversal, that is the last byte of the
                    // caller's original array.
                    output = input[0];
                    break;
            } 
            
            return output;
        }

        #endregion


        #region Higher-level Tasks / Coroutines

        /// <summary>
        /// Returns whether the client is connnected or note.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // A null session reads as disconnected instead of throwing, since there is no
                // session to query.
                if (session == null)
                {
                    return false;
                }

                return session.Connected;
            }
        }

        #endregion
    }
}
