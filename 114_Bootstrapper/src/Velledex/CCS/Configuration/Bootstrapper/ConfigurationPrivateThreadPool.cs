/*
 * Specializes the queue-backed private thread pool for configuration work and names it
 * Config.Threads. It sends queue statistics and per-operation queue timings to the static
 * diagnostic collector.
 */
using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Threading.Implementation;
using Velledex.CCS.Configuration.Bootstrapper.Events;
using Velledex.CCS.Diagnostics;

namespace Velledex.CCS.Configuration.Bootstrapper
{
    public class ConfigurationPrivateThreadPool : PrivateThreadPoolWithQueue
    {
        /// <summary>
        /// Queue and worker counts are recorded under the pool name, so all of this pool's
        /// snapshots share one key.
        /// </summary>
        protected override void RecordQueueInfo(int queueSize, int workerSize)
        {
            DiagnosticCollector.StaticRecord(ThreadPoolName, new ThreadPoolInfoEvent(queueSize, workerSize));
        }

        /// <summary>
        /// Timing events are keyed by the system id's text instead, which groups them per system
        /// rather than per pool.
        /// </summary>
        public override void RecordEvent(SystemId sId, CallContext context, DateTime startTime, DateTime endTime, string operation)
        {
            DiagnosticCollector.StaticRecord(sId.ToString(), new ThreadPoolQueueTimeEvent(sId, context, startTime, endTime, operation));
        }

        public ConfigurationPrivateThreadPool(ILogger logger, uint queueSizeLimit, bool usePrivateThreadPool = true)
            : base(queueSizeLimit, "Config.Threads", logger, usePrivateThreadPool)
        {
        }
    }
}
