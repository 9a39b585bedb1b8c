using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Threading.Interfaces;
using Velledex.CCS.Communication.Hsi.Interfaces;

namespace Velledex.CCS.Communication.Hsi.Common
{
    /// <summary>
    /// This is the hsi request queue sub system that queues, manages and processes
    /// any hsi request 
    /// </summary>
    public class HsiRequestQueue : IHsiRequestQueue
    {
        #region Private Members

        /// <summary>
        /// The request processor that sends the queued requests.
        /// </summary>
        private readonly IHsiRequestProcessor _requestProcessor;

        /// <summary>
        /// The worker thread pool
        /// </summary>
        private readonly IPrivateThreadPool _workerThreadPool;

        /// <summary>
        /// The logger
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// The request queue
        /// </summary>
        private CancellableQueue<HsiRequestBase> RequestQueue { get; set; }

        /// <summary>
        /// check if the process has started or not
        /// </summary>
        private bool IsProcessStarted { get; set; }

        /// <summary>
        /// This is to sync access to the IsProcessStarted member through different threads.
        /// </summary>
        private readonly object _syncRoot = new object();

        /// <summary>
        /// This will help in synchronize access to the request queue 
        /// </summary>
        private readonly object _queueRoot = new object();

        /// <summary>
        /// This is to identify the unique tasks to be queued on the thread pool.
        /// </summary>
        private Guid _queueInstanceId = Guid.NewGuid();

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes an instance of <see cref="HsiRequestQueue"/>
        /// </summary>
        /// <param name="hsiRequestProcessor">An instance of <see cref="IHsiRequestProcessor"/>that processes the serial port request. </param>
        /// <param name="workerThreadPool">Worker Thread Pool used to queue the thread</param>
        /// <param name="logger">An instance of <see cref="ILogger"/> to log data.</param>
        /// <param name="configSetttings">Routing Service configuration settings.</param>
        public HsiRequestQueue(IHsiRequestProcessor hsiRequestProcessor, IPrivateThreadPool workerThreadPool,
            ILogger logger, IConfigurationSettings configSetttings)
        {
            _requestProcessor = hsiRequestProcessor;
            _workerThreadPool = workerThreadPool;
            _logger = logger;
            RequestQueue = new CancellableQueue<HsiRequestBase>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the count of the queue
        /// </summary>
        public int Count()
        {
            // This is a snapshot taken under the queue lock and may be out of date as soon as it
            // is returned.
            int queueCount = 0;
            lock (_queueRoot)
            {
                queueCount = RequestQueue.Count();
            }

            return queueCount;
        }

        /// <summary>
        /// Add a new request onto the HSI queue
        /// </summary>
        /// <param name="request">Specifies the request to be queued</param>
        public void QueueRequest(HsiRequestBase request)
        {
            lock (_queueRoot)
            {
                // The priority comes from the request's own data. A null request throws before
                // anything is enqueued or a worker is started.
                RequestQueue.Enqueue(request, request.Specifier.RequestData.Priority);
            }
            lock (_syncRoot)
            {
                _logger.Log(new LogEntry(string.Format("QueueRequest[{2}] [{0}] - ProcessStarted [{1}]",
                    request.Specifier.Device, IsProcessStarted, _queueInstanceId), new List<string> {"Communication"}, TraceEventType.Information));
                // Only one ProcessQueue worker runs per queue, so requests reach the processor one
                // at a time, in priority order.
                if (!IsProcessStarted)
                {
                    if (!_workerThreadPool.QueueUserWorkItem(ProcessQueue, null))
                    {
                        _logger.Log(new LogEntry(string.Format("Queue Request[{1}] [{0}] - ProcessStarted - could not queue",
                            request.Specifier.Device, _queueInstanceId), new List<string> { "Communication" }, TraceEventType.Information));
                    }
                    else
                    {
                        // The flag is set while _syncRoot is still held, so a concurrent caller cannot
                        // queue a second worker between the check and this assignment.
                        IsProcessStarted = true;
                    }
                }
            }
        }

        /// <summary>
        /// Shuts down the queue manager
        /// </summary>
        public void Shutdown()
        {
            lock (_queueRoot)
            {
                for (int i = 0; i < RequestQueue.Count(); i++)
                {
                    // Every waiting request is completed with an OperationCanceled error status
                    // before the queue is cleared, so callers waiting on them are released. A
                    // request that is already being sent has been dequeued and is not affected.
                    RequestQueue[i].SetAsCompleted(new Status(StatusCodes.CommonStatus.OperationCanceled, StatusType.Error), null);
                }

                RequestQueue.Clear();
            }
        }

        /// <summary>
        /// Cancels a request if present in the queue
        /// </summary>
        /// <param name="request">Cancel request specifications</param>
        public void CancelRequest(CancelRequest request)
        {
            Guid requestId;
            lock (_queueRoot)
            {
                for (int i = 0; i < RequestQueue.Count(); i++)
                {
                    requestId = RequestQueue[i].Specifier.RequestId;
                    // Only the first entry with a matching RequestId is removed. An id that is not
                    // queued, including one that is already being sent, leaves the queue
                    // unchanged.
                    if (requestId.Equals(request.Specifier.RequestId))
                    {
                        RequestQueue.RemoveAt(i);
                        break;
                    }
                }
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Processes the message queue until the queue is empty
        /// </summary>
        /// <param name="state">The state.</param>
        private void ProcessQueue(object state)
        {
            HsiRequestBase request = null;
            // _queueInstanceId appears in every log entry, so entries from different queue
            // instances can be told apart.
            _logger.Log(new LogEntry(string.Format("ProcessQueue started [{0}]", _queueInstanceId), new List<string> { "Communication" }, TraceEventType.Information));
            while (true)
            {
                request = null;
                lock (_queueRoot)
                {
                    // The queue may already be empty here because Shutdown or CancelRequest can
                    // drain it after the worker was queued. In that case request stays null and
                    // the loop falls through to the exit check.
                    if (RequestQueue.Count() > 0)
                    {
                        request = RequestQueue.Dequeue();
                    }
                }

                if (request != null)
                {
                    _logger.Log(new LogEntry(string.Format("ProcessQueue[{1}] sending [{0}]", request.Specifier.Device, _queueInstanceId),
                        new List<string> { "Communication" }, TraceEventType.Information));
                    // Send runs outside both locks, so QueueRequest, CancelRequest and Shutdown
                    // are not blocked while a request is being sent.
                    try
                    {
                        _requestProcessor.Send(request);
                        _logger.Log(new LogEntry(string.Format("ProcessQueue[{1}] sent [{0}]", request.Specifier.Device, _queueInstanceId),
                            new List<string> { "Communication" }, TraceEventType.Information));
                    }
                    catch (Exception ex)
                    {
                        _logger.Log(new LogEntry(string.Format("ProcessQueue[{1}] send failed [{0}] {2}", request.Specifier.Device, _queueInstanceId, ex),
                            new List<string> { "Communication" }, TraceEventType.Error));
                        // The failed request is completed too, so its caller does not wait for it forever.
                        request.SetAsCompleted(new Status(StatusCodes.CommunicationManagerStatus.InternalError, StatusType.Error), ex);
                    }
                }

                lock (_queueRoot)
                {
                    // The empty check and clearing the started flag happen together under
                    // _queueRoot, with _syncRoot taken inside it. QueueRequest enqueues under
                    // _queueRoot before it reads the flag, so any request added before this check
                    // keeps the loop running, and any request added after it sees the flag false
                    // and starts a new worker. Keep the lock order _queueRoot then _syncRoot
                    // wherever both are held.
                    if (RequestQueue.Count() <= 0)
                    {
                        lock (_syncRoot)
                        {
                            IsProcessStarted = false;
                        }
                        break;
                    }
                }
            }

            _logger.Log(new LogEntry(string.Format("ProcessQueue finished [{0}]", _queueInstanceId), new List<string> { "Communication" }, TraceEventType.Information));
        }

        #endregion
    }
}
