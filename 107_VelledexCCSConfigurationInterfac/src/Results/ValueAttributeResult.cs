/*
 * Pairs a Status with a value typed only as object and the ValueAttributeNameEnum that names which
 * attribute the value belongs to; the constructor fixes all three.
 */
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    public class ValueAttributeResult
    {
        public Status Status { get; private set; }
        public object Value { get; private set; }
        public ValueAttributeNameEnum AttributeName { get; private set; }

        public ValueAttributeResult(Status status, object value, ValueAttributeNameEnum attributeName)
        {
            Status = status;
            Value = value;
            AttributeName = attributeName;
        }
    }
}
