/*
 * Pairs a status with a value and the attribute name it belongs to; the constructor sets all three
 * and nothing can change them afterward.
 */
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    public class AttributeResult
    {
        public Common.Status.Status Status { get; private set; }

        /// <summary>
        /// Held as object, so AttributeName is what tells a reader how to interpret it.
        /// </summary>
        public object Value { get; private set; }

        public AttributeNameEnum AttributeName { get; private set; }

        public AttributeResult(Status status, object value, AttributeNameEnum attributeName)
        {
            this.Status = status;
            this.Value = value;
            this.AttributeName = attributeName;
        }
    }
}
