/*
 * Sends HSI requests through one background loop, started by the constructor, so the processor
 * handles them one at a time as the queue yields them. QueueRequestAsync wraps a request, enqueues
 * it and records a request event. The loop dequeues each item, marks it dequeued, awaits the send,
 * then marks it processed and records send and queue-size events. A failed send completes the
 * request with an error status and the loop moves on. ShutdownAsync drains pending items, disposes
 * the queue, signals cancellation and completes each drained request as cancelled.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Velledex.CCS.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Diagnostics;
using Velledex.CCS.Hsi.Async;

internal class TaskBasedHsiRequestQueue : ITaskBasedHsiRequestQueue
{
    private readonly string _name;
    private readonly ITaskBasedHsiRequestProcessor _processor;
    private readonly ILogger _logger;
    private readonly IDiagnosticCollector _diagnosticsCollector;
    private readonly CancellableWorkQueue<HsiQueueRequest> _queue;
    private readonly CancellationTokenSource _cancellationToken = new CancellationTokenSource();
    /// <summary>
    /// Per-instance id written into every loop log line, which tells this loop apart from others
    /// that share the same name.
    /// </summary>
    private readonly Guid _identifier = Guid.NewGuid();
    public string GetName() => _name;
    private CancellableWorkQueue<HsiQueueRequest> Queue() => _queue;

    public TaskBasedHsiRequestQueue(string name, ITaskBasedHsiRequestProcessor processor, ILogger logger, IDiagnosticCollector diagnosticCollector)
    {
        _name = name;
        _processor = processor;
        _logger = logger;
        _diagnosticsCollector = diagnosticCollector;
        _queue = new CancellableWorkQueue<HsiQueueRequest>();
        // Started without awaiting, so the loop runs on its own; every field it reads is assigned
        // above this call.
        ProcessQueue().FireAndForget();
    }

    private async Task ProcessQueue()
    {
        _logger.Log(new QueueLogEntry(GetName(), $"ProcessQueue started [{_identifier}]", TraceEventType.Information));

        // Checked once per item; ShutdownAsync sets it after draining the queue.
        while (!_cancellationToken.IsCancellationRequested)
        {
            var current = await Queue().DequeueAsync();

            // A null result carries no request, so it is skipped without any logging or
            // diagnostics.
            if (current == null)
            {
                continue;
            }

            current.MarkAsDequeued();
            _logger.Log(new QueueLogEntry(GetName(), $"ProcessQueue[{_identifier}] sending [{current.Item.Request.Specifier.Device}]", TraceEventType.Information));

            try
            {
                await _processor.SendAsync(current.Item.Request);
            }
            catch (Exception ex)
            {
                _logger.Log(new QueueLogEntry(GetName(), $"ProcessQueue[{_identifier}] send failed [{current.Item.Request.Specifier.Device}]: {ex}", TraceEventType.Error));
                // The failed request is completed too, so its caller does not wait for it forever.
                current.Item.Request.SetAsCompleted(new Status(StatusCodes.CommunicationManagerStatus.SendMessageFailedAtComms, StatusType.Error, false), null);
                continue;
            }

            // Reached only after a successful send, so a failed request never gets a SendEvent.
            current.MarkAsProcessed();

            _diagnosticsCollector.Record(GetName(), new SendEvent(current));
            _diagnosticsCollector.Record(GetName(), new QueueSizeEvent(Queue().GetCount()));
            _logger.Log(new QueueLogEntry(GetName(), $"ProcessQueue[{_identifier}] sent [{current.Item.Request.Specifier.Device}]", TraceEventType.Information));
        }

        _logger.Log(new QueueLogEntry(GetName(), $"ProcessQueue finished [{_identifier}]", TraceEventType.Information));
    }


    public async Task<bool> QueueRequestAsync(HsiRequestBase request)
    {
        await Queue().Enqueue(new HsiQueueRequest(request));
        _diagnosticsCollector.Record(GetName(), new RequestEvent(request));

        return true;
    }

    public Task<bool> ShutdownAsync()
    {
        // Drained before disposing, so the pending items can still be completed with a cancelled
        // status below.
        var pendingRequests = Queue().DrainItems();
        Queue().Dispose();
        _cancellationToken.Cancel();

        foreach (var item in pendingRequests)
        {
            item.Request.SetAsCompleted(new Status(StatusCodes.CommonStatus.OperationCancelled, StatusType.Warning));
        }

        // Reports true every time; the drained requests have already been completed synchronously
        // by then.
        return Task.FromResult(true);
    }

    public async Task<bool> CancelRequestAsync(CancelRequest request)
    {
        // Matches on request id alone, and passes on whatever the queue reports about the
        // cancellation.
        return await Queue()
            .TryCancelMatching(_ => _.Item.Request.Specifier.RequestId == request.Specifier.RequestId);
    }
}
