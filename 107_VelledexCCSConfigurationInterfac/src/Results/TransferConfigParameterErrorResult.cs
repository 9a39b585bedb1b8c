/*
 * Records one parameter's failure in a configuration transfer: the DdItemReferenceIdentifier of
 * the item and its Status.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    public class TransferConfigParameterErrorResult
    {
        public DdItemReferenceIdentifier ReferenceId { get; set; }
        public Status Status { get; set; }
        /// <summary>
        /// Leaves both properties at their default values, for callers that fill them in through
        /// the setters.
        /// </summary>
        public TransferConfigParameterErrorResult() { }
        public TransferConfigParameterErrorResult(DdItemReferenceIdentifier referenceId, Status status)
        {
            ReferenceId = referenceId;
            Status = status;
        }
    }
}
