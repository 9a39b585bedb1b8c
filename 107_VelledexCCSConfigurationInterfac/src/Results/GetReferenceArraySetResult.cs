using System.Collections.Generic;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

namespace Velledex.CCS.Configuration.Interfaces.Results
{

    /// <summary>
    /// The Result object for the GetReferenceArraySet method on an IConfigurationClient.
    /// </summary>
    public class GetReferenceArraySetResult
    {
        /// <summary>
        /// The Status parameter of this object indicates the reason
        /// this method failed or succeeded.
        /// See StandardStatusCode.
        /// </summary>
        public Status Status { get; private set;}

        /// <summary>
        /// The ReferenceArrays attribute of this object contains
        /// all the ReferenceArrays found for the Parent.
        /// </summary>
        public IEnumerable<Reference> ReferenceArrays { get; private set;}

        /// <summary>
        /// Unlike the by-name result, this constructor does not reject a null status. Callers
        /// reading Status should allow for null. The given sequence is stored without copying, so
        /// it reflects the caller's collection.
        /// </summary>
        public GetReferenceArraySetResult(Status status, IEnumerable<Reference> referenceArrays)
        {
            this.ReferenceArrays = referenceArrays;
            this.Status = status;
        }
    }
}
