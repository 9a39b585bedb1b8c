using System.Collections.Generic;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    /// <summary>
    /// The Result object for the GetRefreshRelationSet method on an IConfigurationClient.
    /// </summary>
    public class GetRefreshRelationSetResult
    {
        /// <summary>
        /// No argument is validated, so both Status and RefreshRelations may be null. The relation
        /// sequence is kept as passed rather than copied, so later changes made through the
        /// caller's reference remain visible here.
        /// </summary>
        public GetRefreshRelationSetResult(Status status, IEnumerable<Reference> refreshRelations)
        {
            this.RefreshRelations = refreshRelations;
            this.Status = status;
        }

        /// <summary>
        /// The Status parameter of this object indicates the reason
        /// this method failed or succeeded.
        /// See StandardStatusCode.
        /// </summary>
        public Status Status { get; private set; }

        /// <summary>
        /// The RefreshRelations attribute of this object contains
        /// all the RefreshRelations found for the Parent.
        /// </summary>
        public IEnumerable<Reference> RefreshRelations { get; private set; }
    }
}
