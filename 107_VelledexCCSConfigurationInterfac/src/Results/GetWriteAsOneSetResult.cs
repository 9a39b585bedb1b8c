using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    /// <summary>
    /// The Result object for the GetWriteAsOneSet method on an IConfigurationClient.
    /// </summary>
    public class GetWriteAsOneSetResult
    {
        public GetWriteAsOneSetResult(Status status, IEnumerable<Reference> writeAsOnes)
        {
            // Only the status is guarded, and the check runs before any property is set. A null
            // sequence of write-as-one groups is still accepted and is stored as passed, without
            // copying.
            if(status == null)
            {
                throw new ArgumentNullException(nameof(status));
            }
            this.WriteAsOnes = writeAsOnes;
            this.Status = status;
        }

        /// <summary>
        /// The Status parameter of this object indicates the reason
        /// this method failed or succeeded.
        /// </summary>
        public Status Status { get; private set; }

        /// <summary>
        /// The WriteAsOnes attribute of this object contains the Set of WAOs related to the Parent provided in the request.
        /// </summary>
        public IEnumerable<Reference> WriteAsOnes { get; private set; }
    }
}
