/*
 * Sends HART requests over a host connection and reports each outcome by completing the request
 * object. Each method has the message builder turn the request into a host specifier, sends it
 * through the host connection, and asks the response validator to grade the result. While the
 * grade is Failed it waits the host's retry delay and sends the same specifier again. The final
 * grade becomes a status that completes the request. Initialize has to run first, since both
 * request methods check that the host connection is initialized before sending anything.
 */
namespace Velledex.CCS.Communication.Hsi.Common
{
    #region references
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using CommunicationInterfaces = Velledex.CCS.Communication.Interfaces;
    using SendRequest = Velledex.CCS.Communication.Hsi.Interfaces.HsiRequestBase<Velledex.CCS.Communication.Interfaces.SendRequestSpecifier, Velledex.CCS.Communication.Interfaces.SendRequestResult>;
    using Velledex.CCS.Communication.Hsi.Interfaces;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    #endregion

    public class HartRequestProcessor : IHartRequestProcessor
    {
        #region private members
        /// <summary>
        /// The builder composes the outgoing message and later decodes the reply from the same
        /// specifier, so it is called both before and after the send.
        /// </summary>
        private readonly IMessageBuilder _messageBuilder;
        private readonly IResponseValidator _responseValidator;
        /// <summary>
        /// The host connection holds the state both request methods rely on: its Initialized flag
        /// gates them and its RetryDelayMs paces their retries.
        /// </summary>
        private readonly IHostComm _hostComm;
        private readonly ILogger _eventLogger;
        #endregion

        #region constructor
        public HartRequestProcessor(IMessageBuilder hartMessageBuilder,
            IResponseValidator hartResponseValidator, IHostComm hostComm, ILogger eventLogger)
        {
            // All four collaborators are checked here, so the methods below call them without null
            // checks.
            if (hartMessageBuilder == null)
            {
                throw new ArgumentNullException("hartMessageBuilder");
            }
            if (hartResponseValidator == null)
            {
                throw new ArgumentNullException("hartResponseValidator");
            }
            if (hostComm == null)
            {
                throw new ArgumentNullException("hostComm");
            }
            if (eventLogger == null)
            {
                throw new ArgumentNullException("eventLogger");
            }
            _messageBuilder = hartMessageBuilder;
            _responseValidator = hartResponseValidator;
            _hostComm = hostComm;
            _eventLogger = eventLogger;
        }

        #endregion

        #region public methods

        public void Send(HsiRequestBase request)
        {
            // A null request throws straight to the caller, because this check sits outside the
            // try that would otherwise turn errors into a completion.
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            try
            {
                // This check runs before anything is composed, so without a connection no message
                // is built. The StatusException is caught below, logged, and completes the request
                // with InternalFault.
                if (!_hostComm.Initialized)
                {
                    throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.InternalFault, StatusType.Append),
                            "No connection to host.");
                }

                HsiRequestCompletion result;
                // The `as` casts yield null rather than throwing when the types do not match, and
                // that null is passed on unchanged.
                HartHostSpecifier hostSpecifier = _messageBuilder.ComposeRequest(request as HartHsiRequest) as HartHostSpecifier;
                _hostComm.Send(hostSpecifier);
                // The same specifier object goes to Send and then to the validator, so the grade
                // is taken from that object after the send.
                result = _responseValidator.EvaluateResponse(hostSpecifier);
                // Only Failed causes a retry, and the loop exits only on another grade. The
                // message is composed once and reused, so with RetryDelayMs of 500 and two Failed
                // grades the thread sleeps about one second before the third send.
                while (result == HsiRequestCompletion.Failed)
                {
                    Thread.Sleep((int)_hostComm.RetryDelayMs);
                    _hostComm.Send(hostSpecifier);
                    result = _responseValidator.EvaluateResponse(hostSpecifier);
                }
                // No reply (Cancelled) and a reply with an error status (Error) complete the request
                // with a failure status, so a caller waiting on it is released.
                switch (result)
                {
                    // On success the reply is decoded from the specifier as HART response data and
                    // returned with Ok and the device from the request's own specifier.
                    case HsiRequestCompletion.Completed:
                        ((SendRequest)request).SetAsCompleted(new CommunicationInterfaces.SendRequestResult(((SendRequest)request).Specifier.Device, StatusCodes.CommunicationManagerStatus.Ok,
                            (CommunicationInterfaces.ResponseBase)(_messageBuilder.DecomposeResponse(hostSpecifier) as CommunicationInterfaces.HartResponseData)));
                        break;
                    // Invalid maps to NotSupported and UnexpectedError to InternalFault, so
                    // callers can tell a rejected request from an internal failure.
                    case HsiRequestCompletion.Invalid:
                        ((SendRequest)request).SetAsCompleted(new Status(StatusCodes.CommonStatus.NotSupported, StatusType.Append));
                        break;
                    case HsiRequestCompletion.UnexpectedError:
                        ((SendRequest)request).SetAsCompleted(new Status(StatusCodes.CommunicationManagerStatus.InternalFault, StatusType.Append));
                        break;
                    case HsiRequestCompletion.Cancelled:
                        ((SendRequest)request).SetAsCompleted(new Status(StatusCodes.CommunicationManagerStatus.NoResponse, StatusType.Append));
                        break;
                    case HsiRequestCompletion.Error:
                        ((SendRequest)request).SetAsCompleted(new Status(StatusCodes.CommunicationManagerStatus.CommunicationsErrors, StatusType.Append));
                        break;
                }
            }
            catch (StatusException statusEx)
            {
                // ensure event logging gets invoked
                if (!string.IsNullOrEmpty(statusEx.Message))
                {
                    // The entry carries the two categories and the exception itself under
                    // "Exception". An empty message skips logging, but the request is still
                    // completed with the exception's status.
                    LogEntry logEntry = new LogEntry(statusEx.Message, new List<string> { "General", "Communication Subsystem" },
                                                         null, System.Diagnostics.TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Exception", statusEx);
                    _eventLogger.Log(logEntry);
                }

                ((SendRequest)request).SetAsCompleted(statusEx.Status);
            }
            catch (Exception ex)
            {
                ((SendRequest)request).SetAsCompleted(new Status(StatusCodes.CommunicationManagerStatus.InternalFault, StatusType.Append), ex);
            }
        }

        /// <summary>
        /// This only forwards to the host connection. It must come before Send or IdentifyDevice,
        /// or both complete their requests with InternalFault.
        /// </summary>
        public void Initialize(IHsiConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            _hostComm.Initialize(configuration);
        }

        /// <summary>
        /// This closes the host connection. Later requests are then turned away by the Initialized
        /// check, assuming the connection reports itself uninitialized.
        /// </summary>
        public void Shutdown()
        {
            _hostComm.Shutdown();
        }

        /// <summary>
        /// Follows the same send, retry and grading path as Send, but passes the identify request
        /// to the builder uncast and completes it with device information instead of a decoded
        /// response.
        /// </summary>
        public void IdentifyDevice(IdentifyRequest identifyRequest)
        {
            if (identifyRequest == null)
            {
                throw new ArgumentNullException("identifyRequest");
            }

            try
            {
                if (!_hostComm.Initialized)
                {
                    throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.InternalFault, StatusType.Append),
                            "No connection to host.");
                }

                HsiRequestCompletion result;

                HartHostSpecifier hostSpecifier = _messageBuilder.ComposeRequest(identifyRequest) as HartHostSpecifier;
                _hostComm.Send(hostSpecifier);
                result = _responseValidator.EvaluateResponse(hostSpecifier);
                while (result == HsiRequestCompletion.Failed)
                {
                    Thread.Sleep((int)_hostComm.RetryDelayMs);
                    _hostComm.Send(hostSpecifier);
                    result = _responseValidator.EvaluateResponse(hostSpecifier);
                }
                switch (result)
                {
                    case HsiRequestCompletion.Completed:
                        // On success the builder extracts device information from the specifier
                        // rather than decoding a response. The status passed alongside has a null
                        // code and a true flag.
                        var deviceInformationComplete = _messageBuilder.FetchDeviceInformation(hostSpecifier);
                        identifyRequest.SetAsCompleted(new CommunicationInterfaces.IdentifyDeviceResult(deviceInformationComplete, new Status(null, StatusType.Append, true)));
                        break;
                    case HsiRequestCompletion.Invalid:
                        identifyRequest.SetAsCompleted(new Status(StatusCodes.CommonStatus.NotSupported, StatusType.Append));
                        break;
                    case HsiRequestCompletion.UnexpectedError:
                        identifyRequest.SetAsCompleted(new Status(StatusCodes.CommunicationManagerStatus.InternalFault, StatusType.Append));
                        break;
                    case HsiRequestCompletion.Cancelled:
                        identifyRequest.SetAsCompleted(new Status(StatusCodes.CommunicationManagerStatus.NoResponse, StatusType.Append));
                        break;
                    case HsiRequestCompletion.Error:
                        identifyRequest.SetAsCompleted(new Status(StatusCodes.CommunicationManagerStatus.CommunicationsErrors, StatusType.Append));
                        break;
                }
            }
            catch (StatusException statusEx)
            {
                // ensure event logging gets invoked
                if (!string.IsNullOrEmpty(statusEx.Message))
                {
                    LogEntry logEntry = new LogEntry(statusEx.Message, new List<string> { "General", "Communication Subsystem" },
                                                         null, System.Diagnostics.TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Exception", statusEx);
                    _eventLogger.Log(logEntry);
                }

                // The status carried by the exception becomes the request's completion, after
                // logging when the message is non-empty.
                identifyRequest.SetAsCompleted(statusEx.Status);
            }
            catch (Exception ex)
            {
                // Any other exception completes the request with InternalFault and the exception
                // attached, and is not written to the event log.
                identifyRequest.SetAsCompleted(new Status(StatusCodes.CommunicationManagerStatus.InternalFault, StatusType.Append), ex);
            }
        }

        #endregion
    }
}
