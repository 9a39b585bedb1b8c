/*
 * Pairs a source time with a server time for one value; both are set once at construction and are
 * not settable from outside.
 */
using System;

namespace Velledex.CCS.Common.Data.ValueData
{
    public class Timestamp
    {
        public DateTime SourceTimestamp { get; private set; }
        public DateTime ServerTimestamp { get; private set; }

        public Timestamp(DateTime sourceTimestamp, DateTime serverTimestamp)
        {
            SourceTimestamp = sourceTimestamp;
            ServerTimestamp = serverTimestamp;
        }
    }
}
