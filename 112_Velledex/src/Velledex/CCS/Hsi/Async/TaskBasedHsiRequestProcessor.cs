/*
 * Turns HSI requests into host-specifier messages through the message builder, sends them over the
 * task-based host channel, and asks the response validator whether each exchange is complete,
 * still pending or failed. Both send and identify repeat a pending exchange every 10 ms until
 * another outcome appears. They then finish the request through SetAsCompleted with a result or an
 * error status. Identify first checks that the host channel is initialized and turns exceptions
 * into a completed request, while send lets exceptions reach its caller. Initialization and
 * shutdown pass straight to the host channel.
 */
using System;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Hsi.Common;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using System.Threading.Tasks;

namespace Velledex.CCS.Hsi.Async
{
    /// <summary>
    /// Processor that uses asynchronous tasks
    /// </summary>
    public class TaskBasedHsiRequestProcessor : ITaskBasedHsiRequestProcessor
    {

        private readonly string _name;
        private readonly IMessageBuilder _builder;
        private readonly IResponseValidator _validator;
        /// <summary>
        /// Shared by both request paths and by initialize and shutdown, and its Initialized flag
        /// gates identify requests.
        /// </summary>
        private readonly ITaskBasedHostComm _hostComm;
        private readonly ILogger _logger;

        #region PROPERTIES

        /// <summary>
        /// Name
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Constructor
        /// </summary>
        public TaskBasedHsiRequestProcessor(  string name,
                                              IMessageBuilder builder, 
                                              IResponseValidator validator, 
                                              ITaskBasedHostComm hostComm,
                                              ILogger   logger)
        {
            _name = name;
            _builder = builder;
            _validator = validator;
            _hostComm = hostComm;
            _logger = logger;
        }

        /// <summary>
        /// Send HSI request
        /// </summary>
        public async Task<bool> SendAsync( HsiRequestBase  request )
        {
            // Every outcome except Pending sets this flag, so only a pending response causes
            // another pass.
            bool exitLoop = false;

            // A null request skips the loop entirely, and the method still returns true.
            while (!exitLoop && (request != null))
            {
                // The request is recomposed on every pass, so a pending exchange is resent as a
                // newly built message, and a builder result that is not a HartHostSpecifier ends
                // in the exception below.
                var sender = _builder.ComposeRequest(request) as HartHostSpecifier;
                if (sender != null)
                {
                    // The bool from the channel is not used, because the validator reads the
                    // outcome from the sender object afterwards.
                    await _hostComm.SendAsync(sender);
                    var result = _validator.EvaluateResponse(sender);
                    switch (result)
                    {
                        case HsiRequestCompletion.Complete:
                            // The builder decodes the response from the same sender object that
                            // was sent and validated.
                            request.SetAsCompleted(new SendRequestResult(request.Specifier.Device, StatusCodes.CommunicationManagerStatus.Ok, _builder.DecomposeResponse(sender)));
                            exitLoop = true;
                            break;
                        case HsiRequestCompletion.CommlayerError:
                            // An error occurred at the communication layer.
                            request.SetAsCompleted(
                              new Status(StatusCodes.CommunicationManagerStatus.SendMessageFailedAtComms, StatusType.Error),
                                null);

                            exitLoop = true;
                            break;
                        case HsiRequestCompletion.Pending:
                            // Pause here before the request is sent again.
                            await Task.Delay(10);
                            break;
                        // Any other validator result also completes the request with the comms
                        // failure code, built here with the extra false argument.
                        default:
                            request.SetAsCompleted(
                              new Status(StatusCodes.CommunicationManagerStatus.SendMessageFailedAtComms, StatusType.Error, false),
                                null);

                            exitLoop = true;
                            break;
                    }
                }
                else
                {
                    // Nothing here catches this exception, so it reaches the awaiting caller
                    // without the request being completed.
                    throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.SendMessageFailedAtComms, StatusType.Error, false), "Received NULL request.");
                }
            }

            // The method returns true whenever it ends normally, and the real outcome travels with
            // the request's completion.
            return true;
        }

        /// <summary>
        /// Identify a device
        /// </summary>
        public async Task<bool> IdentifyAsync(  IdentifyRequest request)
        {
            // The null check sits outside the try block, so the exception goes to the caller
            // instead of being recorded on the request.
            if (request == null)
            {
                throw new ArgumentNullException("identifyRequest");
            }

            try
            {
                HostSpecifierBase sender = null;

                // This check runs before anything is composed, so an uninitialized channel ends in
                // a logged StatusException and an error completion.
                if ( !_hostComm.Initialized )
                  throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.SendMessageFailedAtComms, StatusType.Error, false), 
                      "No connection to host.");

                sender = _builder.ComposeRequest(request) as HartHostSpecifier;

                // Unlike SendAsync, each pending pass resends the same sender. For example, three
                // Pending results followed by Complete mean four sends and about 30 ms of delays.
                await _hostComm.SendAsync(sender);
                var result = _validator.EvaluateResponse(sender);

                // Pause here until the request has been satisfied or cancelled.
                while (result == HsiRequestCompletion.Pending)
                {
                    await Task.Delay(10);
                    await _hostComm.SendAsync(sender);
                    result = _validator.EvaluateResponse(sender);
                }

                switch ( result )
                {
                    case HsiRequestCompletion.Complete:
                        // Once the message has been sent/received, fetch the device info.
                        DeviceInformation deviceInformation = _builder.FetchDeviceInformation(sender);

                        request.SetAsCompleted( new IdentifyDeviceResult(deviceInformation, new Status(null, StatusType.Error, true)));
                        break;
                    case HsiRequestCompletion.CommlayerError:
                        // An error occurred at the communication layer.
                        request.SetAsCompleted(
                          new Status(StatusCodes.CommunicationManagerStatus.SendMessageFailedAtComms, StatusType.Error)
                            ) 
                            ;
                        break;
                    // Results other than Complete and CommlayerError finish with
                    // ActionNotImplemented, not the comms failure code that SendAsync uses.
                    default:
                        request.SetAsCompleted(
                          new Status(StatusCodes.CommonStatus.ActionNotImplemented, StatusType.Error)
                            );
                        break;
                }
            }
            catch (StatusException statusException)
            {
                // log the exception if there is an error message
                if(!String.IsNullOrEmpty(statusException.Message))
                {
                    // Only exceptions with a non-empty message are logged, tagged with this
                    // processor's name and carrying the exception itself.
                    CommLogEntry logEntry = new CommLogEntry(_name, statusException.Message, System.Diagnostics.TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Exception", statusException);
                    _logger.Log(logEntry);
                }

                // Response needs to be on the current request as this function is exited.
                request.SetAsCompleted(statusException.Status);
            }
            catch (Exception e)
            {
                // Response must be sent for current request
                request.SetAsCompleted(new Status(StatusCodes.CommunicationManagerStatus.SendMessageFailedAtComms, StatusType.Error), e);
            }

           // Every path that reaches this point returns true, including failures recorded on the
           // request.
           return true;
        }


        public async Task<bool> InitializeAsync(IHsiConfiguration configuration)
        {
          // The returned bool is whatever the host channel reports.
          return await _hostComm.InitializeAsync(configuration);
        }

        public async Task<bool> ShutdownAsync()
        {
          return await _hostComm.ShutdownAsync();
        }
        #endregion
    }
}
