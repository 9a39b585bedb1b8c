/*
 * Implements the device-access half of a UIP host: subscription creation is handed to a shared
 * subscription manager, status values from several internal enum families are translated into FDI
 * status codes, and pending writes are cancelled or finished. Begin and End calls are paired: the
 * IAsyncResult returned by a Begin method is the value the matching End method expects.
 * CancelWrite and EndWrite both expect an AsyncResult carrying a list of write results, and
 * CancelWrite also needs that result's AsyncState to hold a CancelTokenSource. Status is a
 * translation table; nothing it does depends on other state.
 */
namespace Velledex.UIPHosting
{
    using System;

    using CCS.Common.Status;
    using Fdi;
    using Fdi.DeviceAccess;
    using Fdi.Frame;

    public partial class DeviceAccessUip:
        IDeviceAccess,
        IDeviceModel,
        IDirectAccess,
        IAccessControl
    {
        #region Device Access Methods

        ///<param name="dataChangeCallback">A callback that is invoked when a data change notification event is received.</param>
        public System.IAsyncResult BeginCreateSubscription(uint requestedUpdateRate,
                                                           Fdi.DeviceAccess.DataChangeCallback dataChangeCallback,
                                                           AsyncCallback callback,
                                                           object asyncState)
        {
            // All four arguments pass through unchanged. The subscription manager owns the
            // asynchronous operation, so completion and the callback both come from it rather than
            // from this class.
            return this.subscriptionManager.BeginCreateSubscription( requestedUpdateRate,
                                                                     dataChangeCallback,
                                                                     callback,
                                                                     asyncState );
        }
        /// <summary>
        /// Expects the IAsyncResult returned by BeginCreateSubscription, because the same
        /// subscription manager that started the operation is the one asked to finish it.
        /// </summary>
        public Fdi.DeviceAccess.SubscriptionId EndCreateSubscription(System.IAsyncResult asyncResult)
        {
            return this.subscriptionManager.EndCreateSubscription( asyncResult );
        }

        /// <summary>
        /// Translates a boxed status value in two stages. The outer switch picks the enum family by
        /// the value's runtime type, and the inner switch picks the code within that family. A
        /// null, a value of any other type, or an enum value with no case of its own keeps the Bad
        /// default. For example, CommonStatus.ConfigError becomes BadAttributeIdInvalid, while any
        /// other CommonStatus value besides NotImplemented returns Bad.
        /// </summary>
        private Fdi.DeviceAccess.StatusCode Status(Object status)
        {
            Fdi.DeviceAccess.StatusCode statusCode;

            // Codes StatusCode has no name for are written as unchecked casts, which let constants
            // with the top bit set convert to the status code type without a compile-time overflow
            // error. This default survives every path where no inner case matches.
            statusCode = Fdi.DeviceAccess.StatusCode.Bad;

            switch (status)
            {
                case StatusCodes.ConfigurationStatusCode configurationStatus:
                    {
                        // This inner switch has no default, so a configuration code that is not
                        // listed here leaves statusCode at Bad.
                        switch (configurationStatus)
                        {
                            case StatusCodes.ConfigurationStatusCode.Success:
                                {
                                    statusCode = Fdi.DeviceAccess.StatusCode.Success;

                                    break;
                                }
                            // Both codes give the same result, so a caller cannot tell from the
                            // returned value which of the two occurred.
                            case StatusCodes.ConfigurationStatusCode.ConfigurationInvalidProperty:
                            case StatusCodes.ConfigurationStatusCode.ConfigurationInvalidResult:
                                {
                                    statusCode = Fdi.DeviceAccess.StatusCode.BadAttributeIdInvalid;

                                    break;
                                }
                            case StatusCodes.ConfigurationStatusCode.DeviceError:
                                {
                                    statusCode = Fdi.DeviceAccess.StatusCode.BadIndexRangeInvalid;

                                    break;
                                }
                            case StatusCodes.ConfigurationStatusCode.ConfigurationInProgress:
                                {
                                    statusCode = Fdi.DeviceAccess.StatusCode.BadTooManyOperations;

                                    break;
                                }
                            case StatusCodes.ConfigurationStatusCode.OutOfRange: //Status is Out of Range
                                {
                                    statusCode = Fdi.DeviceAccess.StatusCode.BadOutOfRange;

                                    break;
                                }
                            // Three different configuration conditions collapse into
                            // BadNotSupported; the distinction between them is lost past this
                            // point.
                            case StatusCodes.ConfigurationStatusCode.ResponseCodeOverflow:
                            case StatusCodes.ConfigurationStatusCode.ConfigurationAccessRestricted:
                            case StatusCodes.ConfigurationStatusCode.ModeIsReadOnly:
                                {
                                    statusCode = Fdi.DeviceAccess.StatusCode.BadNotSupported;

                                    break;
                                }
                            case StatusCodes.ConfigurationStatusCode.ResourceUnavailable:
                                {
                                    statusCode = Fdi.DeviceAccess.StatusCode.BadDeviceFailure;

                                    break;
                                }
                            case StatusCodes.ConfigurationStatusCode.ConfigurationResultsError:
                                {
                                    statusCode = Fdi.DeviceAccess.StatusCode.BadUnexpectedError;

                                    break;
                                }
                        }

                        // Leaves the outer switch with statusCode already settled by the inner
                        // switch, or still Bad.
                        break;
                    }
                // Only two CommonStatus values are handled; every other one returns Bad.
                case StatusCodes.CommonStatus commonStatus:
                    {
                        switch (commonStatus)
                        {
                            case StatusCodes.CommonStatus.ConfigError:
                                {
                                    statusCode = Fdi.DeviceAccess.StatusCode.BadAttributeIdInvalid;

                                    break;
                                }
                            case StatusCodes.CommonStatus.NotImplemented:
                                {
                                    // The unchecked cast lets this raw code be returned even
                                    // though StatusCode has no name for it.
                                    statusCode = unchecked( ( Fdi.DeviceAccess.StatusCode )( 0x80850000 ) );

                                    break;
                                }
                        }

                        break;
                    }
                case StatusCodes.InformationModelStatus informationModelStatus:
                    {
                        switch (informationModelStatus)
                        {
                            // This success maps to StatusCode.Success, like the configuration and
                            // communication manager success cases, so callers comparing against
                            // Success treat it as equal.
                            case StatusCodes.InformationModelStatus.Success:
                                {
                                    statusCode = Fdi.DeviceAccess.StatusCode.Success;

                                    break;
                                }
                            // Three different connection or initialisation states all produce the
                            // same code.
                            case StatusCodes.InformationModelStatus.ConnectionNotAvailable:
                            case StatusCodes.InformationModelStatus.NotInitialized:
                            case StatusCodes.InformationModelStatus.OperationNotSucceed:
                                {
                                    statusCode = Fdi.DeviceAccess.StatusCode.BadNodeIdInvalid;

                                    break;
                                }
                            case StatusCodes.InformationModelStatus.FunctionInvokeNotPermit:
                                {
                                    statusCode = Fdi.DeviceAccess.StatusCode.BadNotWritable;

                                    break;
                                }
                            // BadAttributeIdInvalid is also what ConfigError and the invalid
                            // configuration property and result codes produce, so the returned
                            // value alone does not show which family reported the problem.
                            case StatusCodes.InformationModelStatus.ExceptionThrown:
                                {
                                    statusCode = Fdi.DeviceAccess.StatusCode.BadAttributeIdInvalid;

                                    break;
                                }
                            case StatusCodes.InformationModelStatus.UnknowVariable:
                            case StatusCodes.InformationModelStatus.InsufficientVariables:
                                {
                                    statusCode = Fdi.DeviceAccess.StatusCode.BadNotSupported;

                                    break;
                                }
                        }

                        break;
                    }
                // Success here maps to the same StatusCode.Success as the configuration and
                // information model families.
                case StatusCodes.CommunicationManagerStatus communicationManagerStatus:
                    {
                        switch (communicationManagerStatus)
                        {
                            case StatusCodes.CommunicationManagerStatus.GeneralError:
                                {
                                    statusCode = Fdi.DeviceAccess.StatusCode.BadUnexpectedError;

                                    break;
                                }
                            case StatusCodes.CommunicationManagerStatus.Success:
                                {
                                    statusCode = Fdi.DeviceAccess.StatusCode.Success;

                                    break;
                                }
                            // Both failures share one raw code, written through an unchecked cast
                            // for the same reason as NotImplemented above.
                            case StatusCodes.CommunicationManagerStatus.ControllerFailure:
                            case StatusCodes.CommunicationManagerStatus.InvalidResponseError:
                                {
                                    statusCode = unchecked( ( Fdi.DeviceAccess.StatusCode )( 0x80290000 ) );

                                    break;
                                }
                            case StatusCodes.CommunicationManagerStatus.InvalidDeviceAddress:
                                {
                                    statusCode = Fdi.DeviceAccess.StatusCode.BadConfigurationError;

                                    break;
                                }
                            case StatusCodes.CommunicationManagerStatus.ChannelFailure:
                                {
                                    statusCode = Fdi.DeviceAccess.StatusCode.BadDeviceFailure;

                                    break;
                                }
                            case StatusCodes.CommunicationManagerStatus.UnableToOpenSIF:
                                {
                                    statusCode = Fdi.DeviceAccess.StatusCode.BadOutOfService;

                                    break;
                                }
                        }

                        break;
                    }
                // This family has no finer mapping: None becomes Success, and every other
                // EddWrapperErrorType value stays Bad.
                case EddWrapperErrorType eddWrapperError:
                    {
                        if (eddWrapperError == EddWrapperErrorType.None)
                        {
                            statusCode = Fdi.DeviceAccess.StatusCode.Success;
                        }

                        break;
                    }
            }

            return statusCode;
        }

        /// <summary>
        /// Requests cancellation of a pending write. The incoming result must be the AsyncResult
        /// type used for writes. A null argument or a result of a different type both fail the
        /// as-cast, get traced, and raise FdiUnexpectedErrorException.
        /// </summary>
        public void CancelWrite(System.IAsyncResult asyncResult)
        {
            AsyncResult<FdiList<WriteResult>> asyncResultToCancel;
            CancelTokenSource cts;

            asyncResultToCancel = asyncResult as AsyncResult<FdiList<WriteResult>>;

            this.trace.TraceEvent(Fdi.Frame.TraceEventTypes.Information,
                                  "UIP Hosting -  DoCancelWrite",
                                  "Initiating CancelWrite operation.");

            if (asyncResultToCancel == null)
            {
                this.trace.TraceEvent(Fdi.Frame.TraceEventTypes.Information,
                                      "UIP Hosting -  DoCancelWrite",
                                      "Error: AsyncResult is unknown");

                throw new FdiUnexpectedErrorException("asyncresult is unknown");
            }

            // The cast is unchecked beyond its type, so the write must have been started with a
            // CancelTokenSource as its async state. A null state or a state of another type throws
            // before anything is cancelled.
            cts = ( CancelTokenSource )(asyncResultToCancel.AsyncState);

            // Calling CancelWrite on a write that was already cancelled or has already completed
            // returns quietly. This makes repeated or late calls no-ops rather than errors.
            if (cts.CancellationTokenSource.IsCancellationRequested ||
                asyncResultToCancel.IsCompleted)
            {
                return;
            }

            // Cancel only signals the token. This method does not wait for the write to stop, and
            // the write's outcome is still collected through EndWrite.
            if (cts.CancellationTokenSource.Token.CanBeCanceled)
            {
                cts.CancellationTokenSource.Cancel();
            }

            return;
        }
        
        /// <summary>
        /// The direct cast means a result from some other operation throws an InvalidCastException
        /// instead of being ignored. EndInvoke on the write's own AsyncResult supplies the list of
        /// write results.
        /// </summary>
        public FdiList<WriteResult> EndWrite(System.IAsyncResult asyncResult)
        {
            return ((AsyncResult<FdiList<WriteResult>>)asyncResult).EndInvoke();
        }

        #endregion
    }
}
