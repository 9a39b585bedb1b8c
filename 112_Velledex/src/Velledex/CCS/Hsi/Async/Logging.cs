/*
 * Log entry and diagnostic event types for the request queue. QueueLogEntry prefixes each message
 * with a name and tags it with that name and "Queue". The three event classes are immutable and
 * carry a queue size, a queued request, or a queue item that is being sent.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Diagnostics;
using System.Collections.Generic;
using System.Diagnostics;


namespace Velledex.CCS.Hsi.Async
{
    public class QueueLogEntry : LogEntry
    {
        /// <summary>
        /// For example, name "Tx" with message 5 gives the text "Tx: 5" and the categories "Tx" and
        /// "Queue".
        /// </summary>
        public QueueLogEntry(string name, object message, TraceEventType severity)
            : base(string.Format("{0}: {1}", name, message), new List<string> { name, "Queue" }, severity)
        {
        }
    }

    /// <summary>
    /// An event reporting a queue size
    /// </summary>
    public class QueueSizeEvent : DiagnosticEvent
    {
        private readonly int queueSize;
        public int QueueSize
        {
            get
            {
                return queueSize;
            }
        }

        /// <summary>
        /// Stores the size passed by the caller, so the event reports the count at the moment it
        /// was built.
        /// </summary>
        public QueueSizeEvent(int queueSize)
        {
            this.queueSize = queueSize;
        }
    }

    /// <summary>
    /// An event reporting a queued request
    /// </summary>
    public class RequestEvent : DiagnosticEvent
    {
        private readonly HsiRequestBase request;
        public HsiRequestBase Request
        {
            get
            {
                return request;
            }
        }

        public RequestEvent(HsiRequestBase request)
        {
            this.request = request;
        }
    }

    /// <summary>
    /// An event reporting a send request
    /// </summary>
    public class SendEvent : DiagnosticEvent
    {
        private readonly QueueItem<HsiQueueRequest> itemRequest;
        public QueueItem<HsiQueueRequest> ItemRequest
        {
            get
            {
                return itemRequest;
            }
        }

        /// <summary>
        /// The queue item also carries its id and its timings, so a handler can see how long the
        /// request waited.
        /// </summary>
        public SendEvent(QueueItem<HsiQueueRequest> itemRequest)
        {
            this.itemRequest = itemRequest;
        }
    }
}
