/*
 * Carries the outcome of a communication request: a Status, the reply's per-parameter source
 * values and the raw reply bytes. All three are set once in the constructor through private
 * setters, and the sequences are stored without being enumerated.
 */
using Velledex.CCS.Common.Status;
using System.Collections.Generic;
using System;

namespace Velledex.CCS.Fdi.Core
{
    public class SendCommRequestSourceValueResult
    {
        public Status Status { get; private set; }
        public IEnumerable<CommRequestSourceValueResult> ReplyParameterSourceValues { get; private set; }
        public IEnumerable<Byte> ReplyBytes { get; private set; }

        public SendCommRequestSourceValueResult(Status status, IEnumerable<CommRequestSourceValueResult> replyParameterSourceValues, IEnumerable<Byte> replyBytes)
        {
            Status = status;
            ReplyParameterSourceValues = replyParameterSourceValues;
            ReplyBytes = replyBytes;
        }
    }
}
