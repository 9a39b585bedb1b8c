/*
 * Return value of GetParameterLastValue, pairing a Status with an untyped Value; both are set only
 * in the constructor.
 */
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService
{
    public class ParamValueByConfigChangeCounterResult
    {
        public ParamValueByConfigChangeCounterResult(Status.Status status, object value)
        {
            Status = status;
            Value = value;
        }

        public Status.Status Status { get; private set; }
        /// <summary>
        /// Typed as object, so callers must cast it.
        /// </summary>
        public object Value { get; private set; }
    }
}
