/*
 * Adapts a task-based incoming request queue to the IHsiComm interface. Send and identify calls
 * wrap their specifier and async result in request objects and hand them to the queue without
 * waiting, while Initialize, Shutdown and CancelRequest block on the queue's tasks. The
 * Initialized flag gates queuing: before Initialize or after Shutdown, requests complete at once
 * with a CommNotInitialized failure. Host connection events from the host comm are passed on
 * unchanged to this class's own subscribers.
 */
using System;
using Velledex.CCS.Async;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Hsi.FDICommServer.Common;
using Velledex.CCS.Communication.Hsi.FDICommServer.Fdi;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Hsi.Async;

namespace Velledex.CCS.Communication.Hsi.FDICommServer.CommServer
{
	/// <summary>
	/// Hsi comm implementation for tasked based fdi device comm server.
	/// </summary>
	public sealed class TaskBasedCommServerHsiComm : IHsiComm
	{
		private readonly ITaskBasedHsiIncomingRequestQueue _incomingQueue;
		private readonly IHsiConfiguration _hsiConfiguration;
        private readonly ILogger _logger;
		private bool _hsiInitialized;

		public bool Initialized
		{
			get { return _hsiInitialized; }
			private set { _hsiInitialized = value; }
		}

		public event Action<string, bool> HostConnectionEvent;

		public TaskBasedCommServerHsiComm(ITaskBasedHsiIncomingRequestQueue incomingQueue, IHsiConfiguration hsiConfiguration, ITaskBasedCommServerComm hostComm, ILogger logger)
		{
            if (logger == null)
                throw new ArgumentNullException("logger");

            _logger = logger;
            _logger.Log(new CommServerLogEntry("TaskBasedCommServerHsiComm(): (+)", System.Diagnostics.TraceEventType.Information));

			_incomingQueue = incomingQueue;
			_hsiConfiguration = hsiConfiguration;

			// Relaying starts at construction and does not depend on Initialized.
			hostComm.HostConnectionEvent += OnHostConnectionEvent;

            _logger.Log(new CommServerLogEntry("TaskBasedCommServerHsiComm(): (-)", System.Diagnostics.TraceEventType.Information));
		}

		public void QueueSendRequest(SpecifierBase sendSpec, AsyncResult<SendRequestResult> sendRequestAsyncResult)
		{
			// Requests made before Initialize or after Shutdown complete at once with
			// CommNotInitialized; a specifier that is not a SendRequestSpecifier is dropped.
			if (Initialized && sendSpec is SendRequestSpecifier)
			{
				var genericHsiRequest = new GenericHsiRequest((SendRequestSpecifier) sendSpec, sendRequestAsyncResult);

				// The returned task is not awaited; the caller learns the outcome only through
				// sendRequestAsyncResult.
				_incomingQueue.AddRequestAsync(genericHsiRequest).FireAndForget();
			}
			else if (!Initialized)
			{
				// The device is copied from the specifier so the caller can tell which request
				// failed.
				sendRequestAsyncResult.SetAsCompleted(new SendRequestResult(sendSpec.Device, new Status(StatusCodes.CommunicationManagerStatus.CommNotInitialized, StatusType.Failure), null), null, false);
			}
		}

		public void QueueIdentifyRequest(IdentifyDeviceSpecifier identifyDeviceSpecifier, AsyncResult<IdentifyDeviceResult> identifyRequestAsyncResult)
		{
			if (Initialized)
			{
				var request = new NoProtocolIdentifyRequest(identifyDeviceSpecifier, identifyRequestAsyncResult);

				_incomingQueue.AddRequestAsync(request).FireAndForget();
			}
			else
			{
				// No device is known here, so the failure result carries null in its place.
				identifyRequestAsyncResult.SetAsCompleted(new IdentifyDeviceResult(null, new Status(StatusCodes.CommunicationManagerStatus.CommNotInitialized, StatusType.Failure)), null, false);
			}
		}

		public void Shutdown()
		{
            _logger.Log(new CommServerLogEntry("TaskBasedCommServerHsiComm::Shutdown(): (+)", System.Diagnostics.TraceEventType.Information));

			if (_hsiInitialized)
			{
				// The flag is cleared before waiting on the queue, so requests that arrive while
				// shutdown runs are failed at once rather than queued.
				_hsiInitialized = false;

				_incomingQueue.ShutdownAsync().Wait();
			}

            _logger.Log(new CommServerLogEntry("TaskBasedCommServerHsiComm::Shutdown(): (-)", System.Diagnostics.TraceEventType.Information));
		}

		public void Initialize()
		{
            _logger.Log(new CommServerLogEntry("TaskBasedCommServerHsiComm::Initialize(): (+)", System.Diagnostics.TraceEventType.Information));

            if (!Initialized)
            {
                // Read only on the first successful call; a missing "Name" key gives an empty
                // string.
                Name = _hsiConfiguration.Get<string>("Name", string.Empty);

                try
                {
                    _hsiInitialized = true;
                    // Task.Wait blocks the caller and wraps any failure in an AggregateException,
                    // so both the logged message and the rethrown exception are that wrapper's.
                    _incomingQueue.InitializeAsync(_hsiConfiguration).Wait();
                }
                catch (Exception e)
                {
                    _logger.Log(new CommServerLogEntry("TaskBasedCommServerHsiComm::Initialize(): (-) ERROR " + e.Message, System.Diagnostics.TraceEventType.Error));
                    throw;
                }
            }

            _logger.Log(new CommServerLogEntry("TaskBasedCommServerHsiComm::Initialize(): (-)", System.Diagnostics.TraceEventType.Information));
		}

		public string Name { get; private set; }

		public void CancelRequest(CancelRequestSpecifier spec, AsyncResult<CancelRequestResult> cancelRequestAsyncResult)
		{
			// Blocks until the queue has taken the cancel request; unlike the queue methods, this
			// does not check Initialized.
			_incomingQueue.CancelRequestAsync(new CancelRequest(spec, cancelRequestAsyncResult)).Wait();
		}

		private void OnHostConnectionEvent(string resourcekey, bool open)
		{
			// The null-conditional call makes an event with no subscribers a no-op.
			HostConnectionEvent?. Invoke(resourcekey, open);
		}
	}
}
