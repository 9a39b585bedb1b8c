/*
 * Two read-only diagnostic events about the thread pool. One holds a queue size and a worker size.
 * The other records a start and end time for a named operation, tied to a system id and a call
 * context. That second event builds its JSON root object with the base class's time-span helper,
 * using a "Thread Pool Queue" title and the context's trace ids.
 */
using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Diagnostics;

namespace Velledex.CCS.InformationModel.Bootstrapping.Events {

    public class ThreadPoolInfoEvent : DiagnosticEvent
    {
        private readonly int _queueSize;
        private readonly int _workerSize;

        public int QueueSize { get { return _queueSize; } }
        public int WorkerSize { get { return _workerSize; } }

        public ThreadPoolInfoEvent(int queueSize, int workerSize)
        {
            _queueSize = queueSize;
            _workerSize = workerSize;
        }
    }


    public class ThreadPoolQueueTimeEvent : RootObjectDiagnosticEvent
    {
        private readonly SystemId _id;
        private readonly CallContext _context;
        private readonly DateTime _startTime;
        private readonly DateTime _endTime;
        private readonly string _operation;

        public SystemId Id { get { return _id; } }
        public CallContext Context { get { return _context; } }
        public DateTime StartTime { get { return _startTime; } }
        public DateTime EndTime { get { return _endTime; } }
        public string Operation { get { return _operation; } }

        /// <summary>
        /// The type argument becomes Operation and is put into the span title, so type "Read"
        /// produces "Thread Pool Queue [Read]".
        /// </summary>
        public ThreadPoolQueueTimeEvent(SystemId id, CallContext context, DateTime startTime, DateTime endTime, string type)
        {
            _id = id;
            _context = context;
            _startTime = startTime;
            _endTime = endTime;
            _operation = type;
        }

        public override Velledex.CCS.Diagnostics.JSON.RootObject MakeRootObject()
        {
            return base.MakeTimeSpanEvent(this.GetId(),
                $"Thread Pool Queue [{Operation}]",
                "ThreadPool", Context.GetTraceIds(), "", StartTime, EndTime, "FDI.IM");
        }

        /// <summary>
        /// Returns the id passed to the constructor, and MakeRootObject uses it as the event id.
        /// </summary>
        public override SystemId GetId()
        {
            return Id;
        }
    }
}
