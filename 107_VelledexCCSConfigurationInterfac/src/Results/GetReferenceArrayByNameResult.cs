using System;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    /// <summary>
    /// The Result object for the GetReferenceArrayByName method on an IConfigurationClient.
    /// </summary>
    public class GetReferenceArrayByNameResult
    {
        /// <summary>
        /// Status must be non-null and is checked before anything is assigned, so a failed call
        /// leaves no half-built object. The reference array may be null, for example when the
        /// lookup found nothing.
        /// </summary>
        public GetReferenceArrayByNameResult(Status status, Reference referenceArray)
        {
            if(status == null)
            {
                throw new ArgumentNullException(nameof(status));
            }
            this.Status = status;
            this.ReferenceArray = referenceArray;
        }
       
        /// <summary>
        /// The return code for this method.
        /// </summary>
        public Status Status { get; private set; }
        /// <summary>
        /// The Reference Array asstributeresponses.
        /// </summary>
        public Reference ReferenceArray { get; private set; }
    }
}
