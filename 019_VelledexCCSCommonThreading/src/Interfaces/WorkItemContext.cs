/*
 * Bundles a callback with its argument, caller id, call context, operation name and creation time
 * into one immutable record, the item type that IPrivateThreadPool2 queues and dequeues.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using System;

using System.Threading;

namespace Velledex.CCS.Common.Threading.Interfaces
{
    public class WorkItemContext
    {
        private readonly SystemId _sId;
        private readonly CallContext _context;
        private readonly WaitCallback _callback;
        private readonly object _state;
        private readonly string _operation;
        /// <summary>
        /// Set once from UtcNow in the constructor, so it marks when the item was built, not when
        /// its callback ran.
        /// </summary>
        private readonly DateTime _dateTimeOfCreation;

        public SystemId Id
        {
            get { return _sId; }
        }

        public CallContext Context
        {
            get { return _context; }
        }

        public WaitCallback Callback
        {
            get { return _callback; }
        }

        public object State
        {
            get { return _state; }
        }

        public string Operation
        {
            get { return _operation; }
        }

        public DateTime DateOfCreation
        {
            get { return _dateTimeOfCreation; }
        }

        /// <summary>
        /// No argument is checked, so a null callback, context or state passes straight through to
        /// the getters.
        /// </summary>
        public WorkItemContext(SystemId sId, CallContext context, WaitCallback callback, object state, string operation)
        {
            _sId = sId;
            _context = context;
            _callback = callback;
            _state = state;
            _operation = operation;
            _dateTimeOfCreation = System.DateTime.UtcNow;
        }
    }
}
