using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    /// <summary>
    /// Value is typed object, so callers must cast it to the attribute's actual type. Neither
    /// argument is null-checked.
    /// </summary>
    public class GetDynamicAttributeResult
    {
        /// <summary>
        /// Constructor taking a status and a value
        /// </summary>
        /// <param name="status"></param>
        /// <param name="value"></param>
        public GetDynamicAttributeResult(Status status, object value)
        {
            Status = status;
            Value = value;
        }

        /// <summary>
        /// Status of the request
        /// </summary>
        public Status Status { get; private set; }

        /// <summary>
        /// The dynamic attribute value
        /// </summary>
        public object Value { get; private set; }
    }
}
