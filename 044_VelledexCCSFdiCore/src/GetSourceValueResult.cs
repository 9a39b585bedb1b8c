using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// The outcome of a data source read: its status and the value read.
    /// </summary>
    public class GetSourceValueResult
    {
        /// <summary>
        /// A successful read of the given value.
        /// </summary>
        public GetSourceValueResult(SourceValue value)
            : this(new ConfigurationStatus(), value)
        {
        }

        public GetSourceValueResult(Status status, SourceValue value)
        {
            Status = status;
            Value = value;
        }

        public Status Status { get; }

        public SourceValue Value { get; }
    }
}
