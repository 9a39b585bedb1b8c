using System.Collections.Generic;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    /// <summary>
    /// The Result object for the GetUnitRelationSet method on an IConfigurationClient.
    /// </summary>
    public class GetUnitRelationSetResult
    {
        /// <summary>
        /// Status and the relation sequence are accepted without validation, so either may be null.
        /// The sequence is stored by reference rather than copied, so changes the caller makes
        /// afterwards remain visible through UnitRelations.
        /// </summary>
        public GetUnitRelationSetResult(Status status, IEnumerable<Reference> unitRelations)
        {
            this.UnitRelations = unitRelations;
            this.Status = status;
        }

        /// <summary>
        /// The Status parameter of this object indicates the reason
        /// this method failed or succeeded.
        /// See StandardStatusCode.
        /// </summary>
        public Status Status { get; private set; }

        /// <summary>
        /// The UnitRelations attribute of this object contains
        /// all the UnitRelations found for the Parent.
        /// </summary>
        public IEnumerable<Reference> UnitRelations { get; private set; }
    }
}
