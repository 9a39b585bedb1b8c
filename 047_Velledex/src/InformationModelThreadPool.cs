using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status.Serializer;
using Velledex.CCS.Common.Threading.Implementation;
using System;
using System.Collections.Concurrent;
using Velledex.CCS.Diagnostics;
using Velledex.CCS.InformationModel.Bootstrapping.Events;

public class InformationModelThreadPool : PrivateThreadPoolWithQueue
{
    /// <summary>
    /// Constructor for the private thread pool.
    /// </summary>
    /// <param name="logger">The logger used by the pool</param>
    /// <param name="maxSize">The max number of threads in the pool</param>
    /// <param name="producesResults">Whether the queued work produces results</param>
    public InformationModelThreadPool(ILogger logger, uint maxSize, bool producesResults = true)
        : base(maxSize, "IM.Threads", logger, producesResults)
    {
    }

    protected override void RecordQueueInfo(int queueSize, int workerSize)
    {
        // Queue snapshots are recorded under the pool name, so all samples from this pool share
        // one diagnostic key.
        DiagnosticCollector.StaticRecord(ThreadPoolName, new ThreadPoolInfoEvent(queueSize, workerSize));
    }

    public override void RecordEvent(SystemId sId, CallContext context, DateTime startTime, DateTime endTime, string operation)
    {
        // Timing events are keyed by the system id's string form rather than the pool name, so
        // they group per system instead of per pool.
        DiagnosticCollector.StaticRecord(sId.ToString(), new ThreadPoolQueueTimeEvent(sId, context, startTime, endTime, operation));
    }
}
