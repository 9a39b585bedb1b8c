/*
 * Diagnostic event recording how long an operation waited in the thread pool queue. It holds an
 * id, call context, start and end times and an operation name, all fixed in the constructor and
 * exposed read-only. MakeRootObject hands MakeTimeSpanEvent the id, a label built from the
 * operation name, the literal "ThreadPool", the context's trace ids, an empty string, both times
 * and "FDI.Config".
 */
using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Diagnostics;
using Velledex.CCS.Diagnostics.JSON;

namespace Velledex.CCS.Configuration.Bootstrapper.Events
{
    public class ThreadPoolQueueTimeEvent : RootObjectDiagnosticEvent
    {
        private readonly SystemId id;

        private readonly CallContext context;

        private readonly DateTime startTime;

        private readonly DateTime endTime;

        private readonly string operation;

        public SystemId Id
        {
            get
            {
                return id;
            }
        }

        public CallContext Context
        {
            get
            {
                return context;
            }
        }

        public DateTime StartTime
        {
            get
            {
                return startTime;
            }
        }

        public DateTime EndTime
        {
            get
            {
                return endTime;
            }
        }

        public string Operation
        {
            get
            {
                return operation;
            }
        }

        public ThreadPoolQueueTimeEvent(SystemId systemId, CallContext context, DateTime startTime, DateTime endTime, string operation)
        {
            id = systemId;
            this.context = context;
            this.startTime = startTime;
            this.endTime = endTime;
            this.operation = operation;
        }

        public override RootObject MakeRootObject()
        {
            // With Operation "Save" the label reads "Thread Pool Queue [Save]". A null Context
            // throws NullReferenceException here, because GetTraceIds is called on it.
            return MakeTimeSpanEvent(GetId(), $"Thread Pool Queue [{Operation}]", "ThreadPool", Context.GetTraceIds(), "", StartTime, EndTime, "FDI.Config");
        }

        public override SystemId GetId()
        {
            return Id;
        }
    }
}
