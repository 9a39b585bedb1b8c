/*
 * Describes the outcome of committing a view's changes: an overall status for the named view, plus
 * one status, communication response and browse path per committed variable.
 */
using System.Collections.Generic;

namespace Velledex.CCS.InformationModel.Interfaces.Results
{
    using Velledex.CCS.Common.Status;

    public class VariableCommitResult
    {
        public Velledex.CCS.Common.Status.Status Status { get; set; }
        public Velledex.CCS.Common.Data.ValueData.CommunicationResponse CommunicationResponse { get; set; }
        public string VariableBrowsePath { get; set; }
    }

    public class ViewCommitChangesResult
    {
        public ViewCommitChangesResult()
        {
            // Starts with an empty list so the collection is never null unless a caller assigns
            // null through the setter.
            this.VariableCommitResults = new List<VariableCommitResult>();
        }

        public string ViewName { get; set; }
        public Velledex.CCS.Common.Status.Status Status { get; set; }
        public IEnumerable<VariableCommitResult> VariableCommitResults { get; set; }
    }
}
