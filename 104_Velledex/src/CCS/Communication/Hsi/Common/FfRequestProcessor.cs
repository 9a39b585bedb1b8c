/*
 * Runs FF host requests through a fixed pipeline, each step handled by one of the injected
 * collaborators. The request builder turns a request into a host specifier, and hostComm sends it.
 * The response validator then reads the completion state, and the request is completed with either
 * a result or a status. Multi-parameter reads are split into one child request per parameter, and
 * their results are gathered into parallel lists. Initialize must run before Send or
 * IdentifyDevice; otherwise those calls complete the request with a no-host status instead of
 * throwing. After the null-argument checks, failures are reported through SetAsCompleted, not
 * thrown to the caller.
 */
namespace Velledex.CCS.Communication.Hsi.Common
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Communication.Hsi.Interfaces;
    using Velledex.CCS.Communication.Interfaces;

    /// <summary>
    /// FfRequestProcessor.
    /// </summary>
    public class FfRequestProcessor : IHsiRequestProcessor
    {
        /// <summary>
        /// The FF Request Builder.
        /// </summary>
        private readonly IMessageBuilder ffRequestBuilder;

        /// <summary>
        /// The FF Response Validator.
        /// </summary>
        private readonly IResponseValidator ffResponseValidator;

        /// <summary>
        /// The FF Host Communication interface.
        /// </summary>
        private readonly IFfHostComm hostComm;

        /// <summary>
        /// An ILogger interface for logging events to the system log.
        /// </summary>
        private readonly ILogger eventLogger;

        /// <summary>
        /// Initializes a new instance of the <see cref="FfRequestProcessor" /> class.
        /// </summary>
        /// <param name="ffRequestBuilder">A reference to a message builder implementation for FF requests.</param>
        /// <param name="ffResponseValidator">A reference to a response validator implementation for FF requests.</param>
        /// <param name="hostComm">A reference to a host communication implementation for FF communications.</param>
        /// <param name="eventLogger">An ILogger interface for logging events to the system log.</param>
        public FfRequestProcessor(IMessageBuilder ffRequestBuilder, IResponseValidator ffResponseValidator, IFfHostComm hostComm, ILogger eventLogger)
        {
            // All four collaborators are required and checked once here, so the other methods use
            // them without further null checks.
            if (null == ffRequestBuilder)
            {
                throw new ArgumentNullException(nameof(ffRequestBuilder));
            }

            if (null == ffResponseValidator)
            {
                throw new ArgumentNullException(nameof(ffResponseValidator));
            }

            if (null == hostComm)
            {
                throw new ArgumentNullException(nameof(hostComm));
            }

            if (null == eventLogger)
            {
                throw new ArgumentNullException(nameof(eventLogger));
            }

            this.ffRequestBuilder = ffRequestBuilder;
            this.ffResponseValidator = ffResponseValidator;
            this.hostComm = hostComm;
            this.eventLogger = eventLogger;
        }

        /// <summary>
        /// SendRequest.
        /// </summary>
        /// <param name="request">Request.</param>
        public void Send(HsiRequestBase request)
        {
            // A null request throws before the try block, so the caller gets this exception
            // instead of a completed request.
            if (null == request)
            {
                throw new ArgumentNullException(nameof(request));
            }

            try
            {
                // This StatusException is caught by the handler below, which logs it and completes
                // the request with the no-host status, so an uninitialized host never surfaces as
                // a thrown exception.
                if (!this.hostComm.Initialized)
                {

                    throw new StatusException(
                        new Status(StatusCodes.CommunicationManagerStatus.FimsRequestHandler_NoHost, StatusType.Error),
                        "No connection to host.");
                }

                FfHostSpecifier hostSpecifier;
                FfReadMultiParamsRequest ffReadMultiParamsRequest;

                // ComposeRequest is cast to FfHostSpecifier; if the builder returns another type,
                // the InvalidCastException lands in the general catch and completes the request as
                // no-host with the exception attached.
                hostSpecifier = (FfHostSpecifier)this.ffRequestBuilder.ComposeRequest(request);
                // The `as` cast yields null for anything other than a multi-parameter read, which
                // selects the single-request branch below.
                ffReadMultiParamsRequest = hostSpecifier.FfRequest as FfReadMultiParamsRequest;

                if (ffReadMultiParamsRequest != null)
                {

                    // Handle a read Multi-Param request.
                    List<FfResponseData> multiResults = new List<FfResponseData>();
                    // The two lists stay index-aligned because each handled completion case adds
                    // one entry to each. For example, with three children where the second fails,
                    // results become [data, null, data] and statuses become [received, no-host,
                    // received].
                    List<Status> statusList = new List<Status>();

                    // Children are processed strictly in order, and each child's retries finish
                    // before the next child is sent.
                    foreach (FfReadParamRequest childRequest in ffReadMultiParamsRequest.FfReadParamRequests)
                    {

                        // Each child gets its own specifier but reuses the parent's device
                        // settings and host path, so every child goes over the same route as the
                        // parent.
                        FfHostSpecifier newSpecifier = new FfHostSpecifier(childRequest, hostSpecifier.DeviceCommSettings, hostSpecifier.HostPath);
                        this.hostComm.Send(newSpecifier);

                        HsiRequestCompletion multiReadHostSpecifierCompletionState = this.ffResponseValidator.EvaluateResponse(newSpecifier);

                        // Retries continue for as long as the validator reports RetryMultiSend.
                        // FfResponseValidator only reads FfCompletionState off the specifier, so
                        // what is evaluated is whatever that specifier holds after Send.
                        while (multiReadHostSpecifierCompletionState == HsiRequestCompletion.RetryMultiSend)
                        {
                            // The calling thread is blocked for RetryDelayMs, after it is cast to
                            // int, before each resend; the whole call is synchronous.
                            Thread.Sleep((int)this.hostComm.RetryDelayMs);
                            this.hostComm.Send(newSpecifier);

                            multiReadHostSpecifierCompletionState = this.ffResponseValidator.EvaluateResponse(newSpecifier);
                        }

                        switch (multiReadHostSpecifierCompletionState)
                        {
                            case HsiRequestCompletion.Success:
                                {
                                    //// Return Response Packed for SendRequestResult
                                    multiResults.Add(this.ffRequestBuilder.DecomposeResponse(newSpecifier) as FfResponseData);
                                    statusList.Add(new Status(StatusCodes.CommunicationManagerStatus.FimsRequestHandler_ResponseReceived, StatusType.Error, true));

                                    break;
                                }

                            case HsiRequestCompletion.InternalError:
                                {
                                    // A null placeholder keeps the results list aligned with the
                                    // status list for a child that produced no data.
                                    multiResults.Add(null);
                                    statusList.Add(new Status(StatusCodes.CommunicationManagerStatus.InternalError, StatusType.Error));

                                    break;
                                }

                            case HsiRequestCompletion.Failure:
                                {
                                    multiResults.Add(null);
                                    // A Failure is reported with the same no-host code that an
                                    // uninitialized host produces.
                                    statusList.Add(new Status(StatusCodes.CommunicationManagerStatus.FimsRequestHandler_NoHost, StatusType.Error));

                                    break;
                                }
                        }
                    }

                    // The overall result is marked as response-received even when some children
                    // failed; per-child outcomes are available only through statusList.
                    FfMultiResponsesData responses = new FfMultiResponsesData(multiResults, statusList);
                    request.SetAsCompleted(new SendRequestResult(request.Specifier.Device, StatusCodes.CommunicationManagerStatus.FimsRequestHandler_ResponseReceived, responses));
                }
                else
                {

                    // Handle a single command.
                    this.SendRequest(request, hostSpecifier);
                }
            }
            catch (StatusException statusException)
            {
                // The log message comes from the exception, and the entry is tagged with the
                // processor and subsystem categories.
                LogEntry logEntry = new LogEntry(
                    statusException.Message,
                    new List<string> { "FF Request Processor", "Communication Subsystem" },
                    null,
                    System.Diagnostics.TraceEventType.Error);

                // When the exception has no message, a fixed text naming this method is attached
                // instead of the exception object.
                if (!string.IsNullOrEmpty(statusException.Message))
                {
                    logEntry.ExtendedProperties.Add("Exception", statusException);
                }
                else
                {
                    logEntry.ExtendedProperties.Add("Exception", "Status exception in FfRequestProcessor.Send");
                }

                this.eventLogger.Log(logEntry);

                // The request completes with the exception's own status and a null exception, so
                // the specific status code reaches the caller.
                request.SetAsCompleted(statusException.Status, null);
            }
            catch (Exception exception)
            {
                // Any other failure, such as a cast error or an error thrown by the builder or
                // hostComm, is reported as no-host with the exception attached. This path is not
                // logged.
                request.SetAsCompleted(new Status(StatusCodes.CommunicationManagerStatus.FimsRequestHandler_NoHost, StatusType.Error), exception);
            }
        }

        /// <summary>
        /// Initializes the host communication with the given configuration.
        /// </summary>
        /// <param name="configuration">The HSI configuration.</param>
        public void Initialize(IHsiConfiguration configuration)
        {
            // The configuration is passed straight to hostComm; this call must come before any
            // request, or the Initialized checks in Send and IdentifyDevice fail.
            if (null == configuration)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            this.hostComm.Initialize(configuration);
        }

        /// <summary>
        /// Shutdown the request procesor.
        /// </summary>
        /// <exception cref="StatusException">Uncategorized status exception.</exception>
        public void Shutdown()
        {
            // Nothing here catches errors, so any exception from hostComm.Shutdown reaches the
            // caller directly.
            this.hostComm.Shutdown();
        }

        /// <summary>
        /// Sends an identify request to the device.
        /// </summary>
        /// <param name="identifyRequest">Request.</param>
        public void IdentifyDevice(IdentifyRequest identifyRequest)
        {
            // A null request throws before the try block, so the caller gets this exception rather
            // than a completed request.
            if (null == identifyRequest)
            {
                throw new ArgumentNullException(nameof(identifyRequest));
            }

            try
            {
                // Uses the same pattern as Send: this throw is caught below and turned into a
                // logged, no-host completion.
                if (!this.hostComm.Initialized)
                {
                    throw new StatusException(
                        new Status(StatusCodes.CommunicationManagerStatus.FimsRequestHandler_NoHost, StatusType.Error),
                        "No connection to host.");
                }

                // Identification uses hostComm.IdentifyRequest instead of Send. The validator is
                // consulted only once, without the retry loop that Send uses.
                FfIdentifyHostSpecifier hostSpecifier = (FfIdentifyHostSpecifier)this.ffRequestBuilder.ComposeRequest(identifyRequest);
                this.hostComm.IdentifyRequest(hostSpecifier);

                HsiRequestCompletion hostSpecifierCompletionState = this.ffResponseValidator.EvaluateResponse(hostSpecifier);

                switch (hostSpecifierCompletionState)
                {
                    case HsiRequestCompletion.Success:
                        {
                            // The `as` cast leaves deviceInformation null if the builder returns
                            // another type, and that null is passed into the result unchanged.
                            FfDeviceInformation deviceInformation = this.ffRequestBuilder.FetchDeviceInformation(hostSpecifier) as FfDeviceInformation;

                            //// Depacketize HsiBase DeviceInformation
                            identifyRequest.SetAsCompleted(new IdentifyDeviceResult(deviceInformation, new Status(null, StatusType.Error, true)));

                            break;
                        }

                    case HsiRequestCompletion.InternalError:
                        {
                            // An internal error completes the request with the internal-error code
                            // and no exception.
                            identifyRequest.SetAsCompleted(new Status(StatusCodes.CommunicationManagerStatus.InternalError, StatusType.Error), null);

                            break;
                        }

                    case HsiRequestCompletion.Failure:
                        {
                            identifyRequest.SetAsCompleted(new Status(StatusCodes.CommunicationManagerStatus.FimsRequestHandler_NoHost, StatusType.Error), null);

                            break;
                        }
                }
            }
            catch (StatusException statusException)
            {
                // Uses the same logging as Send, except that the entry is tagged with the
                // "General" category.
                LogEntry logEntry = new LogEntry(
                    statusException.Message,
                    new List<string> { "General", "Communication Subsystem" },
                    null,
                    System.Diagnostics.TraceEventType.Error);

                // When the exception has no message, a fixed text naming IdentifyDevice is
                // attached instead of the exception object.
                if (!string.IsNullOrEmpty(statusException.Message))
                {
                    logEntry.ExtendedProperties.Add("Exception", statusException);
                }
                else
                {
                    logEntry.ExtendedProperties.Add("Exception", "Status exception in FfRequestProcessor.IdentifyDevice");
                }

                this.eventLogger.Log(logEntry);

                identifyRequest.SetAsCompleted(statusException.Status, null);
            }
            catch (Exception exception)
            {
                // As in Send, any non-status exception is reported as no-host with the exception
                // attached and is not logged.
                identifyRequest.SetAsCompleted(new Status(StatusCodes.CommunicationManagerStatus.FimsRequestHandler_NoHost, StatusType.Error), exception);
            }
        }

        /// <summary>
        /// Takes the request, serializes it towards a specified device and starts a timer on it.
        /// The response is validated using the FF response validator or request processor.
        /// </summary>
        /// <param name="request">HsiRequestBase request.</param>
        /// <param name="hostSpecifier">Specifier for holding request/response and related data.</param>
        private void SendRequest(HsiRequestBase request, FfHostSpecifier hostSpecifier)
        {
            // Sends, validates and retries in the same way as each multi-read child, but completes
            // the request directly with a single response instead of collecting it into a list.
            this.hostComm.Send(hostSpecifier);
            HsiRequestCompletion hostSpecifierCompletionState = this.ffResponseValidator.EvaluateResponse(hostSpecifier);

            while (hostSpecifierCompletionState == HsiRequestCompletion.RetryMultiSend)
            {
                // The delay is read from hostComm again on every retry rather than cached.
                Thread.Sleep((int)this.hostComm.RetryDelayMs);
                this.hostComm.Send(hostSpecifier);

                hostSpecifierCompletionState = this.ffResponseValidator.EvaluateResponse(hostSpecifier);
            }

            switch (hostSpecifierCompletionState)
            {
                // On success, DecomposeResponse is cast with `as` to FfResponseData, so a
                // different type would be carried into the result as null.
                case HsiRequestCompletion.Success:
                    {
                        //// Return Response Packed for SendRequestResult
                        request.SetAsCompleted(new SendRequestResult(request.Specifier.Device, StatusCodes.CommunicationManagerStatus.FimsRequestHandler_ResponseReceived, this.ffRequestBuilder.DecomposeResponse(hostSpecifier) as FfResponseData));

                        break;
                    }

                case HsiRequestCompletion.InternalError:
                    {
                        request.SetAsCompleted(new Status(StatusCodes.CommunicationManagerStatus.InternalError, StatusType.Error), null);

                        break;
                    }

                case HsiRequestCompletion.Failure:
                    {
                        // A Failure is mapped to the no-host code, matching the multi-read branch
                        // and the uninitialized-host check.
                        request.SetAsCompleted(new Status(StatusCodes.CommunicationManagerStatus.FimsRequestHandler_NoHost, StatusType.Error), null);

                        break;
                    }
            }
        }
    }
}
