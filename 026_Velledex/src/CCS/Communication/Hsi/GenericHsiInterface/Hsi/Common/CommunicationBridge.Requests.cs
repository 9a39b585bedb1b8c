using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Communication.Hsi.GenericHsiInterface.Hsi.Common
{
    /// <summary>
    /// The communication bridge enables the 2-way communication between a HSI and a CommunicationManager
    ///
    /// Note that the bridge is a generic communication bridge which is designed to provide a
    /// centralized mechanism to physically connect to all communication endpoints in a
    /// CommunicationManagerInterface. The CommunicationChannels do not engage in any communication
    /// activity on their own. The sole purpose of the bridge is to provide a mechanism to tunnel
    /// requests from the CommunicationManagerInterface to the associated HSI, receive the responses
    /// from the HSI and relay the results back to the CommunicationManagerInterface.
    /// </summary>
    public partial class CommunicationBridge
    {
        /// <summary>
        /// This event is raised to indicate a change in the connection status with the HSI
        ///
        /// (Parameters - HSI Endpoint as string, connection status)
        /// </summary>
        public event Action<string, bool> ConnectionChanged
        {
            add
            {
                Action<string, bool> initialEvent;
                Action<string, bool> newEvent;

                do
                {
                    // Save the current Action
                    initialEvent = connectionChangedHandler;

                    // Stop referencing the event prior to adding a new subscriber to it
                    newEvent = (Action<string, bool>)Delegate.Combine(initialEvent, value);
                }
                // Delegates are immutable, so Combine builds a new invocation list. If another
                // thread swapped connectionChangedHandler between the read and this exchange, the
                // comparison fails and the loop retries on the fresh value, so no concurrent
                // subscription is lost.
                while (initialEvent != Interlocked.CompareExchange(
                                           ref connectionChangedHandler,
                                           newEvent,
                                           initialEvent));
            }

            remove
            {
                Action<string, bool> initialEvent;
                Action<string, bool> newEvent;

                do
                {
                    // Save the current Action
                    initialEvent = connectionChangedHandler;

                    // Stop referencing the event prior to removing a new subscriber to it
                    newEvent = (Action<string, bool>)Delegate.Remove(initialEvent, value);
                }
                // Same retry loop as add. Removing a handler that is not subscribed leaves the
                // list unchanged, and removing the last one leaves connectionChangedHandler null.
                while (initialEvent != Interlocked.CompareExchange(
                                           ref connectionChangedHandler,
                                           newEvent,
                                           initialEvent));
            }
        }

        /// <summary>
        /// Completes all pending requests as unsuccessful and clears the cache
        /// </summary>
        private void CancelAllRequests()
        {
            // Completing and clearing happen under one lock, so no request can be added or looked
            // up between the loop and the Clear. Each request is completed as an error with a null
            // result.
            lock (this.pendingRequests)
            {
                foreach (var request in this.pendingRequests)
                {
                    // Set the result of the request as unsuccessful
                    request.Value.SetAsCompleted(
                        new Status(
                            StatusCodes.CommunicationManagerStatus.CommunicationTimeout,
                            StatusType.Error,
                            true),
                        null);
                }

                // Clear the cache
                this.pendingRequests.Clear();
            }
        }

        /// <summary>
        /// Raises the ConnectionChanged event
        /// </summary>
        /// <param name="endpoint">The HSI endpoint</param>
        /// <param name="newConnectionStatus">The new connection status</param>
        private void RaiseConnectionChanged(string endpoint, bool newConnectionStatus) =>
            this.connectionChangedHandler?.Invoke(endpoint, newConnectionStatus);

        /// <summary>
        /// Returns a string which serves as an identifier of a request.
        /// The id is a counter which is used to guarantee uniqueness of the id
        /// over the course of the current run.
        /// </summary>
        /// <returns>A string identifying the current request</returns>
        private static string NextId()
        {
            // Ids come from a static counter under a static lock, so they are unique across all
            // bridge instances, not per instance.
            string uniqueLocalRequestId;
            bool lockWasTaken = false;

            try
            {
                // The ref overload records whether the lock was actually acquired, so the finally
                // block exits the monitor only when this call entered it.
                System.Threading.Monitor.Enter(
                    CommunicationBridge.instanceLock,
                    ref lockWasTaken);

                // Zero is never produced. After uint.MaxValue (4294967295) the next id is "1", so
                // ids are unique only within one full cycle of the counter.
                if (idCounter == uint.MaxValue)
                {
                    idCounter = 1;
                }
                else
                {
                    idCounter++;
                }

                // Build the request ID from the internal counter
                uniqueLocalRequestId =
                    idCounter.ToString();
            }
            finally
            {
                if (lockWasTaken)
                {
                    System.Threading.Monitor.Exit(CommunicationBridge.instanceLock);
                }
            }

            return uniqueLocalRequestId;
        }

        /// <summary>
        /// Retrieves request with the specified requestId from the cache
        /// </summary>
        /// <param name="requestId">The id of the request to be retrieved</param>
        /// <returns>The retrieved request, if it exists, else null</returns>
        private GpeHsiRequest GetRequest(string requestId)
        {
            GpeHsiRequest result;

            // The lookup does not remove the entry, so a request stays cached until it is cleared
            // elsewhere.
            lock (this.pendingRequests)
            {
                // Guard
                result =
                    this.pendingRequests.ContainsKey(requestId) ?
                        this.pendingRequests[requestId] :
                        null;
            }

            return result;
        }

        /// <summary>
        /// Adds the specified request to the cache
        /// </summary>
        /// <param name="requestId">The id of the request to be added</param>
        /// <param name="request">The request to be added</param>
        /// <returns>True if the request was added, false, otherwise</returns>
        private bool TryAddRequest(string requestId, GpeHsiRequest request)
        {
            bool result;

            lock (this.pendingRequests)
            {
                // Guard
                if (this.pendingRequests.ContainsKey(requestId))
                {
                    return false;
                }

                this.pendingRequests.Add(requestId, request);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Maps each parameter type and size to a data type description at the same index as the
        /// input entry.
        /// </summary>
        private EddDataTypeInfo[] ConvertToEddDataTypeInfoArray(List<ParameterTypeAndSize> parameterTypeAndSizeList)
        {
            _logger?.Log(new BridgeLogEntry("CommunicationBridge::ConvertToEddDataTypeInfoArray(): (+)", "Communication Bridge", TraceEventType.Verbose));

            EddDataTypeInfo[] eddDataTypeInfoArray;

            // A null or empty list yields an empty array, never null.
            if ((parameterTypeAndSizeList == null) || (parameterTypeAndSizeList.Count <= 0))
            {
                eddDataTypeInfoArray = new EddDataTypeInfo[0];
                _logger?.Log(new BridgeLogEntry("CommunicationBridge::ConvertToEddDataTypeInfoArray(): (-)", "Communication Bridge", TraceEventType.Verbose));
                return eddDataTypeInfoArray;
            }

            eddDataTypeInfoArray = new EddDataTypeInfo[parameterTypeAndSizeList.Count];
            for (int index = 0; index < parameterTypeAndSizeList.Count; index++)
            {
                // Entries of type None are skipped but keep their slot, so the result always has
                // the input's length and order. For example, [Float, None, Ascii] gives [Float
                // info, null, Ascii info]; callers must expect null elements.
                if (parameterTypeAndSizeList[index].Type == VariableTypeEnum.Undefined)
                {
                    continue;
                }

                eddDataTypeInfoArray[index] = ConvertToEddDataTypeInfo(parameterTypeAndSizeList[index]);
            }

            _logger?.Log(new BridgeLogEntry("CommunicationBridge::ConvertToEddDataTypeInfoArray(): (-)", "Communication Bridge", TraceEventType.Verbose));
            return eddDataTypeInfoArray;
        }

        /// <summary>
        /// Maps one device parameter type to a data type description and passes Size through
        /// unchanged.
        /// </summary>
        private EddDataTypeInfo ConvertToEddDataTypeInfo(ParameterTypeAndSize parameterTypeAndSize)
        {
            // This initial value is what the default branch returns, so any type without a case is
            // described as Boolean.
            EddVariableType variableType = EddVariableType.Boolean;

            switch (parameterTypeAndSize.Type)
            {
                case VariableTypeEnum.Boolean:
                    variableType = EddVariableType.Boolean;
                    break;

                case VariableTypeEnum.BitString:
                    variableType = EddVariableType.Bitstring;
                    break;

                case VariableTypeEnum.TimeValue:
                    variableType = EddVariableType.TimeValue;
                    break;

                case VariableTypeEnum.Float:
                    variableType = EddVariableType.Float;
                    break;

                case VariableTypeEnum.Octet:
                    variableType = EddVariableType.Octet;
                    break;

                case VariableTypeEnum.Double:
                    variableType = EddVariableType.Double;
                    break;

                case VariableTypeEnum.Ascii:
                    variableType = EddVariableType.Ascii;
                    break;

                case VariableTypeEnum.Password:
                    variableType = EddVariableType.Password;
                    break;

                case VariableTypeEnum.Time:
                    variableType = EddVariableType.Time;
                    break;

                // Integer, VarString and Signed all map to the same Integer description.
                case VariableTypeEnum.Integer:
                case VariableTypeEnum.VarString:
                case VariableTypeEnum.Signed:
                    variableType = EddVariableType.Integer;
                    break;

                case VariableTypeEnum.BitEnumerated:
                    variableType = EddVariableType.BitEnumerated;
                    break;

                case VariableTypeEnum.PackedAscii:
                    variableType = EddVariableType.PackedAscii;
                    break;

                case VariableTypeEnum.Visible:
                    variableType = EddVariableType.Visible;
                    break;

                case VariableTypeEnum.DateTime:
                    variableType = EddVariableType.DateAndTime;
                    break;

                case VariableTypeEnum.UnsignedInteger:
                    variableType = EddVariableType.UnsignedInteger;
                    break;

                case VariableTypeEnum.Enumerated:
                    variableType = EddVariableType.Enumerated;
                    break;

                case VariableTypeEnum.Duration:
                    variableType = EddVariableType.Duration;
                    break;

                case VariableTypeEnum.Euc:
                    variableType = EddVariableType.Euc;
                    break;

                // EditUnit is described as Boolean.
                case VariableTypeEnum.EditUnit:
                    variableType = EddVariableType.Boolean;
                    break;

                case VariableTypeEnum.Date:
                    variableType = EddVariableType.Date;
                    break;

                default:
                    break;
            }

            return new EddDataTypeInfo(variableType, parameterTypeAndSize.Size);
        }
    }
}
