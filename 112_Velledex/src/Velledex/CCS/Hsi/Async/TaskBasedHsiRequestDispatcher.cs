/*
 * Routes incoming HSI requests to one request queue per device, keyed by the SystemId in each
 * request's specifier, with every queue sharing the single request processor. Queues are created
 * the first time a device is seen. Identify requests skip the queues and go straight to the
 * processor. InitializeAsync prepares the processor once, and ShutdownAsync stops every queue and
 * then the processor so that initialization can run again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Diagnostics;

namespace Velledex.CCS.Hsi.Async
{
    public class TaskBasedHsiRequestDispatcher : ITaskBasedHsiIncomingRequestQueue
    {
        #region Private variable

        private readonly string _name;
        private readonly ITaskBasedHsiRequestProcessor _requestProcessor;
        private readonly ILogger _logger;
        private readonly IDiagnosticCollector _diagnosticCollector;
        /// <summary>
        /// Maps each device id to its queue; every read or change happens while holding a lock on
        /// this dictionary.
        /// </summary>
        private Dictionary<SystemId, ITaskBasedHsiRequestQueue> _bpcsIdAndHsiRequestQueueMapping;
        private bool _isInitialized;

        #endregion

        #region Public variable

        public string Name
        {
            get { return _name; }
        }

        private Dictionary<SystemId, ITaskBasedHsiRequestQueue> SpecifierQueue
        {
            get { return _bpcsIdAndHsiRequestQueueMapping; }
            set { _bpcsIdAndHsiRequestQueueMapping = value; }
        }
        #endregion

        #region Constructor

        public TaskBasedHsiRequestDispatcher(string name, ITaskBasedHsiRequestProcessor requestProcessor, ILogger logger, IDiagnosticCollector diagnosticCollector)
        {
            _diagnosticCollector = diagnosticCollector;
            _name = name;
            _requestProcessor = requestProcessor;
            _logger = logger;
            SpecifierQueue = new Dictionary<SystemId, ITaskBasedHsiRequestQueue>();
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// The processor is initialized only while the flag is false, so repeated calls do nothing
        /// until ShutdownAsync clears it; the result is true whenever the processor call completes.
        /// </summary>
        public async Task<bool> InitializeAsync(IHsiConfiguration hsiConfig)
        {
            if (!Initialized)
            {
                await _requestProcessor.InitializeAsync(hsiConfig);
                Initialized = true;
            }
            return true;
        }

        private ITaskBasedHsiRequestQueue FindOrCreateQueueByBpcsId(SystemId bpcsId)
        {
            // Holding the lock makes the check-and-create atomic, so two concurrent requests for
            // the same device receive the same queue.
            lock (SpecifierQueue)
            {
                if (!SpecifierQueue.ContainsKey(bpcsId))
                {
                    SpecifierQueue[bpcsId] = new TaskBasedHsiRequestQueue(bpcsId.ToString(), _requestProcessor, _logger, _diagnosticCollector);
                }
                return SpecifierQueue[bpcsId];
            }
        }

        public async Task<bool> ShutdownAsync()
        {
            var tasks = new List<ITaskBasedHsiRequestQueue>();
            // The queues are copied and the map is cleared under the lock, then awaited outside
            // it, because C# does not allow await inside a lock block.
            lock (SpecifierQueue)
            {
                tasks = SpecifierQueue.Values.ToList();
                SpecifierQueue.Clear();
            }
            // Queues are stopped one at a time and before the processor; only the processor's
            // result is returned.
            foreach (var queue in tasks)
            {
                await queue.ShutdownAsync();
            }

            var result = await _requestProcessor.ShutdownAsync();
            Initialized = false;
            return result;
        }



        public async Task<bool> AddRequestAsync(HsiRequestBase hsiRequest)
        {
            // Requests for the same device share one queue, while each other device gets its own.
            return await FindOrCreateQueueByBpcsId(hsiRequest.Specifier.Device).QueueRequestAsync(hsiRequest);
        }

        public async Task<bool> AddRequestAsync(IdentifyRequest hsiRequest)
        {
            // Returns true once the processor has handled the identify request.
            await _requestProcessor.IdentifyAsync(hsiRequest);
            return true;
        }

        public async Task<bool> CancelRequestAsync(CancelRequest hsiRequest)
        {
            // For a device not yet seen, a new empty queue is created first. The request is then
            // completed either way, with Success if it was cancelled or NotFound if not.
            var cancelled = await FindOrCreateQueueByBpcsId(hsiRequest.Specifier.Device).CancelRequestAsync(hsiRequest);
            hsiRequest.SetAsCompleted(new Common.Status.Status(cancelled ? StatusCodes.CommonStatus.Success : StatusCodes.CommonStatus.NotFound, Common.Status.StatusType.Communication, cancelled));
            return cancelled;
        }


        #endregion

        public bool Initialized { get => _isInitialized; private set => _isInitialized = value; }
    }
}
