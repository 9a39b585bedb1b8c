/*
 * Sends each incoming request to a queue for its target device, keyed by SystemId. The queues are
 * made by the factory on first use and share the processor, worker pool, logger and settings.
 * Cancel requests go to the same per-device queue as the requests they cancel. Identify requests
 * skip the queues and run directly on the worker pool. Shutdown shuts down every queue, empties
 * the map and then shuts down the processor.
 */
using System.Collections.Generic;

using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Threading.Interfaces;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;

namespace Velledex.CCS.Communication.Hsi.Common
{
  public class HsiRequestDispatcher : IHsiRequestDispatcher, IHsiIncomingRequestQueue
  {
    private readonly IHsiRequestProcessor _requestProcessor;
    private readonly IHsiRequestQueueFactory _requestQueueFactory;

    private readonly ILogger _logger;

    private readonly IConfigurationSettings _configurationSettings;

    private readonly IPrivateThreadPool _workerThreadPool;

    /// <summary>
    /// Maps each device to its queue; reads and writes happen under _syncRoot in GetRequestQueue
    /// and Shutdown.
    /// </summary>
    private Dictionary<SystemId, IHsiRequestQueue> _specifierQueue;

    private bool _initialized;

    private Dictionary<SystemId, IHsiRequestQueue> SpecifierQueue
    {
      get => _specifierQueue;

      set => _specifierQueue = value;
    }

    private readonly object _syncRoot = new object();

    public HsiRequestDispatcher(IHsiRequestProcessor requestProcessor, IPrivateThreadPool workerThreadPool,
                                IHsiRequestQueueFactory requestQueueFactory, ILogger logger, IConfigurationSettings configurationSettings)
    {
      _requestProcessor = requestProcessor;
      _workerThreadPool = workerThreadPool;
      _requestQueueFactory = requestQueueFactory;
      _logger = logger;
      _configurationSettings = configurationSettings;
      SpecifierQueue = new Dictionary<SystemId, IHsiRequestQueue>();
    }

    public void AddRequest(HsiRequestBase hsiRequest)
    {
      var requestQueue = GetRequestQueue(hsiRequest.Specifier.Device);

      requestQueue.QueueRequest(hsiRequest);
    }

    public void CancelRequest(CancelRequest hsiRequest)
    {
      // If no queue exists yet for this device, GetRequestQueue creates one just to deliver the
      // cancel.
      var requestQueue = GetRequestQueue(hsiRequest.Specifier.Device);

      requestQueue.CancelRequest(hsiRequest);
    }

    public void AddRequest(IdentifyRequest hsiRequest)
    {
      // QueueUserWorkItem returns false when the pool will not take the item, and the request is
      // then completed at once with a worker-pool-shutdown error instead of staying pending.
      if (!_workerThreadPool.QueueUserWorkItem(IdentifyDeviceWorker, hsiRequest))
        hsiRequest.SetAsCompleted(new Status(StatusCodes.CommunicationManagerStatus.CommunicationManagerWorkerPoolShutdown, StatusType.Error, false));
    }

    public void Initialize(IHsiConfiguration hsiConfig)
    {
      if (!Initialized)
      {
        // The processor is initialized only on the first call; later calls do nothing.
        _requestProcessor.Initialize(hsiConfig);
        Initialized = true;
      }
    }

    public bool Initialized
    {
      get => _initialized;

      private set => _initialized = value;
    }

    public void Shutdown()
    {
      lock (_syncRoot)
      {
        foreach (var item in SpecifierQueue.Values)
          item.Shutdown();
        // With the map empty, a later AddRequest makes a new queue through the factory.
        SpecifierQueue.Clear();
        _requestProcessor.Shutdown();
      }
    }

    private IHsiRequestQueue GetRequestQueue(SystemId device)
    {
      IHsiRequestQueue requestQueue = default;
      lock (_syncRoot)
      {
        // Checking and inserting under one lock means two threads asking for the same device get
        // the same queue.
        if (!SpecifierQueue.ContainsKey(device))
        {
          requestQueue = _requestQueueFactory.CreateHsiRequestQueue(_requestProcessor, _workerThreadPool, _logger, _configurationSettings);
          SpecifierQueue[device] = requestQueue;
        }
        else
        {
          requestQueue = SpecifierQueue[device];
        }
      }

      return requestQueue;
    }

    private void IdentifyDeviceWorker(object state)
    {
      // Runs on a pool thread. A StatusException keeps its own status, and any other exception
      // becomes InternalError with the exception attached.
      var identifyRequest = (IdentifyRequest)state;
      try
      {
        _requestProcessor.IdentifyDevice(identifyRequest);
      }
      catch (StatusException ex)
      {
        identifyRequest.SetAsCompleted(ex.Status);
      }
      catch (System.Exception ex)
      {
        identifyRequest.SetAsCompleted(new Status(StatusCodes.CommunicationManagerStatus.InternalError, StatusType.Error, false), ex);
      }
    }
  }
}
