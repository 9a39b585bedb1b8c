using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    /// <summary>
    /// Status is guaranteed non-null at construction. Templates is a public field rather than a
    /// property, so any caller can reassign it afterwards.
    /// </summary>
    public class GetDdTemplateSetResult
    {
        /// <summary>
        /// Constructor taking a status and a list of item references
        /// </summary>
        /// <param name="status"></param>
        /// <param name="templates"></param>
        public GetDdTemplateSetResult(Status status, IEnumerable<Reference> templates)
        {
            // Rejects a null status before anything is stored, so no half-built result is ever
            // returned.
            if (status == null)
                 throw new ArgumentNullException(@"status");

            Templates = templates;
            Status = status;
        }

        /// <summary>
        /// Status of the request - must not be null
        /// </summary>
        public Status Status { get; private set; }

        /// <summary>
        /// The list of templates
        /// </summary>
        public IEnumerable<Reference> Templates;
    }
}
