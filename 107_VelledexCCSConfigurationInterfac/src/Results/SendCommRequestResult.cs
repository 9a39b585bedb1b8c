/*
 * Pairs a comm request's Status with the values from its reply, both set only in the constructor.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    public class SendCommRequestResult
    {
        public Status Status { get; private set; }
        public IEnumerable<CommRequestResult> ReplyParameterValues { get; private set; }
        public SendCommRequestResult(Status status, IEnumerable<CommRequestResult> replyParameterValues)
        {
            Status = status;
            // Stores the caller's sequence itself, so a lazy query runs again on each enumeration.
            ReplyParameterValues = replyParameterValues;
        }
    }
}
