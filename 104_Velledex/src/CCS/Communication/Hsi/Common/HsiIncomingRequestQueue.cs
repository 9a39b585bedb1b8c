using System;
using System.Threading;

using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Threading.Interfaces;

namespace Velledex.CCS.Communication.Hsi.Common
{
    /// <summary>
    /// Handles incoming requests to a HART Service Interface.
    /// </summary>
    /// <remarks>
    /// 	<note type="caution">
    /// 			Even though this class is thread safe, it becomes a bottleneck when
    /// 			requests are put in to the queue. So, if called repeatedly within a
    /// 			tight loop, it will become a bottleneck and thereby slow things down.
    /// 		</note>
    /// </remarks>
    public class HsiIncomingRequestQueue : IHsiIncomingRequestQueue
    {
        #region Implementation of IHsiIncomingRequestQueue

        /// <summary>
        /// Adds the specified request to this object's internal queue.
        /// </summary>
        /// <remarks>On satWatch this method makes a note of the request and
        /// passes the request to a thread in its thread pool to process this
        /// request without blocking the HART service. By doing this "identify" 
        /// requests are processed within milli seconds whereas the main thread 
        /// might be blocked for over ten seconds on field device archive multiplexer
        /// busy respnoses. Cancel's can come in from higher layers and will cause
        /// the identify to abort on the next command (due to the cancel). Usually
        /// identify is the first command sent to the device after discovery.</remarks>
        /// <param name="hsiRequest">The single identify request.</param>
        public void AddRequest(IdentifyRequest hsiRequest)
        {
            // Identify requests bypass the priority queue and go straight to the worker pool so
            // they are not held behind slow requests on the processing thread.
            if (!m_workerThreadPool.QueueUserWorkItem(ProcessIdentifyRequest, hsiRequest))
            {
                // SARS-333. handle the scenario where threadpool request was rejected
                // because the threadpool is in the process of shutting down. As a result
                // set this request as canceled.
                hsiRequest.SetAsCompleted(new Status((StatusCodes.CommunicationManagerStatus.HSIRequestCanceled), StatusType.Error),
                    null);
            }
        }
        #endregion

        #region Public API

        #region New methods of the class

        #region Private fields

        // Values extracted from the constructor.
        private readonly IHsiRequestProcessor m_hsiRequestProcessor;
        private readonly object m_signalStartRequestOkLock = new object();
        private readonly object m_addRequestLock = new object();

        // Thread related variables
        private Thread m_hsiRequestProcessingThread;
        private readonly ManualResetEvent m_mreShutdownProcessingThread;
        private readonly ManualResetEvent m_mreNoRequestsInQueue;
        private CancellableQueue<HsiRequestBase> m_newRequests;    // Set in constructor
        private readonly ManualResetEvent m_mreStartRequestOk;
        private bool m_Initialized;

        private readonly IPrivateThreadPool m_workerThreadPool;
        private readonly IConfigurationSettings m_configurationSettings;

        #endregion

        /// <summary>
        /// Creates a new instance of the <see cref="HsiIncomingRequestQueue"/> class.
        /// </summary>
        /// <param name="hsiRequestProcessor">The processor that handles the requests.</param>
        /// <param name="workerThreadPool">Thread pool dedicated for the identify request processoring</param>
        /// <param name="configurationSettings">Used to interact with the repository</param>
        /// <exception cref="ArgumentNullException">The request processor or the thread pool is <c>null</c>.</exception>
        public HsiIncomingRequestQueue(IHsiRequestProcessor hsiRequestProcessor, IPrivateThreadPool workerThreadPool, IConfigurationSettings configurationSettings)
        {
            if (hsiRequestProcessor == null)
                throw new ArgumentNullException("hsiRequestProcessor");

            if (workerThreadPool == null)
                throw new ArgumentNullException("workerThreadPool");

            m_hsiRequestProcessor = hsiRequestProcessor;
            m_workerThreadPool = workerThreadPool;
            // Unlike the other arguments, configuration settings may be null.
            m_configurationSettings = configurationSettings;
            // Background so a processing thread left running does not keep the process alive.
            m_hsiRequestProcessingThread = new Thread(ProcessRequests) { IsBackground = true };
            m_mreShutdownProcessingThread = new ManualResetEvent(false);
            m_mreNoRequestsInQueue = new ManualResetEvent(false);
            // Starts signaled; SignalStartRequestOk toggles it under its own lock.
            m_mreStartRequestOk = new ManualResetEvent(true);
            m_newRequests = new CancellableQueue<HsiRequestBase>();
            Initialized = false;
        }

        #endregion

        #endregion

        #region IHsiIncomingRequestQueue Members
        /// <summary>
        /// Sets the starting of HsiRequest.
        /// </summary>
        public void SignalStartRequestOk(bool set)
        {
            lock (m_signalStartRequestOkLock)
            {
                if (set)
                {
                    m_mreStartRequestOk.Set();
                }
                else
                {
                    m_mreStartRequestOk.Reset();
                }
            }

        }
        /// <summary>
        /// Adds the specified request to this object's internal queue.
        /// </summary>
        /// <param name="hsiRequest">The HSI request.</param>
        /// <exception cref="ArgumentNullException">The specified request is <c>null</c>.</exception>
        public void AddRequest(HsiRequestBase hsiRequest)
        {
            if (hsiRequest == null)
                throw new ArgumentNullException("hsiRequest");

            // The same lock guards enqueue, cancel, dequeue and shutdown, so the queue and the
            // event state always change together.
            lock (m_addRequestLock)
            {
                // Add new request to our queue.
                m_newRequests.Enqueue(hsiRequest, hsiRequest.Specifier.RequestData.Priority);

                // Let the other thread know that we have new requests.
                m_mreNoRequestsInQueue.Set();
            }
        }
        /// <summary>
        /// Cancels a previously queued request.
        /// </summary>
        /// <param name="hsiRequest">The cancel request.</param>
        public void CancelRequest(CancelRequest hsiRequest)
        {
            if (hsiRequest == null)
                throw new ArgumentNullException("hsiRequest");

            lock (m_addRequestLock)
            {
                // Find the request, if in queue, and kill it
                for (int index = 0; index < m_newRequests.Count(); index++)
                {
                    // Only the first queued request with a matching id is removed.
                    if (m_newRequests[index].Specifier.RequestId.Equals(hsiRequest.Specifier.RequestId))
                    {
                        m_newRequests.RemoveAt(index);
                        break;
                    }
                }

                // Setting the event even when nothing was found wakes the processing thread, which
                // then finds an empty queue and loops back to waiting; the event stays set until
                // RemoveRequest or Shutdown resets it.
                m_mreNoRequestsInQueue.Set();
            }
        }
        /// <summary>
        /// Configures this request queue object.
        /// </summary>
        /// <param name="hsiConfig">The HSI config.</param>
        public void Initialize(IHsiConfiguration hsiConfig)
        {
            // A second call while initialized is ignored, including its configuration; Shutdown
            // clears the flag so a later Initialize starts a fresh thread.
            if (!Initialized) // Don't initialize more than once
            {
                // Cleared so a thread started after an earlier Shutdown does not exit at once.
                m_mreShutdownProcessingThread.Reset();
                // A Thread cannot be restarted after it ends, so each Initialize creates a new
                // one; the one made in the constructor is only there so Shutdown before Initialize
                // has a thread to compare against.
                m_hsiRequestProcessingThread = new Thread(ProcessRequests) { IsBackground = true };
                m_hsiRequestProcessingThread.Name = hsiConfig.Get("Name", string.Empty);
                m_hsiRequestProcessingThread.Start();
                m_hsiRequestProcessor.Initialize(hsiConfig);
                Initialized = true;
            }
        }
        /// <summary>
        /// Shuts down this request queue object.
        /// </summary>
        public void Shutdown()
        {
            // The Join runs after m_addRequestLock is released, so the processing thread can finish
            // any step that needs this lock before it exits.
            lock (m_addRequestLock)
            { 
                // Reset before draining so the processing thread does not pick up requests while
                // they are being failed; the shutdown event set next then ends its loop.
                m_mreNoRequestsInQueue.Reset();

                // Empty the queue before we leave
                while (m_newRequests.Count() > 0)
                {
                    // Every request still queued at shutdown completes with an error status rather
                    // than being dropped silently.
                    m_newRequests.Dequeue().SetAsCompleted(new Status((StatusCodes.CommonStatus.UnknowError), StatusType.Error),
                            null);
                }

                // Signal the processing thread(s) that we're shutting down
                m_mreShutdownProcessingThread.Set();
            }

            // Shutdown called from the processing thread itself would deadlock on Join.
            if (Thread.CurrentThread != m_hsiRequestProcessingThread // Ensure we don't wait for ourself
                && (m_hsiRequestProcessingThread.ThreadState & System.Threading.ThreadState.Unstarted) == 0)
                // Wait for the processing thread(s) to fully stop before continuing on
                m_hsiRequestProcessingThread.Join();

            Initialized = false;
        }
        #endregion
        #region Request processing

        private void ProcessRequests()
        {
            HsiRequestBase hsiRequest;

            WaitHandle[] waitHandles = new WaitHandle[] { m_mreShutdownProcessingThread, m_mreNoRequestsInQueue };

            // Wait for either the start or shutdown signals before continuing on...
            while ((WaitResult)WaitHandle.WaitAny(waitHandles, Timeout.Infinite, false) == WaitResult.RequestsAvailable)
            {
                bool queued = true;
                lock (m_addRequestLock)
                {
                    if (m_newRequests.Count() > 0)
                    {
                        // The request is only peeked, not dequeued, so that if the pool rejects it the
                        // same request is retried after the sleep instead of being lost.
                        hsiRequest = m_newRequests.Peek();

                        // Returning to the wait leaves the event set, so a null head makes the loop
                        // retry immediately.
                        if (hsiRequest == null)
                            continue;

                        // asynchronously send the command...
                        queued = m_workerThreadPool.QueueUserWorkItem(ProcessSend, hsiRequest);

                        // ...and remove it from the queue
                        if (queued)
                            RemoveRequest();
                    }
                }

                if (!queued)
                {
                        // SARS-333. handle the scenario where threadpool request was rejected
                        // because the threadpool is in the process of shutting down. Unlike
                        // identify above, we don't know the  type of message we are getting
                        // here, so we need to wait a bit until the threadpool re-awakens. As
                        // a result the requests will be sent to the HSI and the communication
                        // path will take care of a) processing them or b) canceling the
                        // message if the communication path has gone down.
                        Thread.Sleep(100);
                        continue;
                }
            }
        }

        private void RemoveRequest()
        {
            lock (m_addRequestLock)
            {
                // Dequeue the request and discard it
                m_newRequests.Dequeue();

                // If the queue has just become empty, logically switch back the other wait handle...
                if (m_newRequests.Count() == 0)
                    m_mreNoRequestsInQueue.Reset();
            }
        }

        private void ProcessSend(object state)
        {
            // the cast can never fail or break
            m_hsiRequestProcessor.Send(state as HsiRequestBase);
        }

        private void ProcessIdentifyRequest(object state)
        {
            // A direct cast is fine because AddRequest(IdentifyRequest) is the only place that
            // queues this callback.
            var request = (IdentifyRequest)state;
            try
            {
                m_hsiRequestProcessor.IdentifyDevice(request);
            }
            catch (StatusException e)
            {
                // Any failure is reported through the request's completion instead of escaping on
                // a pool thread; status exceptions keep their own status.
                request.SetAsCompleted(e.Status, null);
            }
            catch (Exception e)
            {
                request.SetAsCompleted(new Status((StatusCodes.CommunicationManagerStatus.InternalError), StatusType.Error), e);
            }
        }
        #endregion

        #region Properties

        private CancellableQueue<HsiRequestBase> _newRequests
        {
            get { return m_newRequests; }
            set { m_newRequests = value; }
        }

        /// <summary>
        /// Flags whether or not the server has been configured yet...
        /// </summary>
        public bool Initialized
        {
            get { return m_Initialized; }
            private set { m_Initialized = value; }
        }
        #endregion

        /// <summary>
        /// Values are the indices into the wait handle array built in ProcessRequests; reordering
        /// either breaks the loop condition.
        /// </summary>
        private enum WaitResult
        {
            Shutdown = 0,
            RequestsAvailable = 1,
        }
    }
}
