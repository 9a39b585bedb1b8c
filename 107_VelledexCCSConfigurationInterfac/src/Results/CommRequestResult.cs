/*
 * Pairs a DdItemReferenceIdentifier with the Value obtained for it, both assigned by the
 * constructor.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    public class CommRequestResult
    {
        public DdItemReferenceIdentifier ReferenceIdentifier { get; private set; }

        /// <summary>
        /// Value has a public setter, so it can be replaced after construction, while
        /// ReferenceIdentifier stays fixed.
        /// </summary>
        public Value Value { get; set; }

        public CommRequestResult(DdItemReferenceIdentifier referenceIdentifier, Value value)
        {
            ReferenceIdentifier = referenceIdentifier;
            Value = value;
        }
    }
}
