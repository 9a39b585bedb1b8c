using Velledex.CCS.Common.Data.ValueData;
using System;

namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// Immutable snapshot of a value together with its quality and the time it was taken; all three
    /// are fixed by the constructor.
    /// </summary>
    public class SourceValue
    {
        public object Data { get; private set; }

        public DataQuality Quality { get; private set; }

        public DateTime Timestamp { get; private set; }

        public SourceValue(object data, DataQuality dataQuality, DateTime timestamp)
        {
            this.Data = data;
            this.Quality = dataQuality;
            this.Timestamp = timestamp;
        }

        /// <summary>
        /// A snapshot without a value: only its quality (e.g. why no value came) and time.
        /// </summary>
        public SourceValue(DataQuality dataQuality, DateTime timestamp)
            : this(null, dataQuality, timestamp)
        {
        }
    }
}
