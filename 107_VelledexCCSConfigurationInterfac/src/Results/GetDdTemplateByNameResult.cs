using System;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    /// <summary>
    /// Status is guaranteed non-null after construction; Template is not checked and may be null.
    /// </summary>
    public class GetDdTemplateByNameResult
    {
        /// <summary>
        /// Constructor taking a status and a template name
        /// </summary>
        /// <param name="status"></param>
        /// <param name="template"></param>
        public GetDdTemplateByNameResult(Status status, Reference template)
        {
            // The null check on status keeps the non-null promise on Status, since its setter is
            // private and nothing else assigns it.
            if (status == null)
                 throw new ArgumentNullException(@"status");

            Status = status;
            Template = template;
        }

        /// <summary>
        /// Status of the request - must not be null
        /// </summary>
        public Status Status { get; private set; }

        /// <summary>
        /// The templat's reference
        /// </summary>
        public Reference Template { get; private set; }
    }
}
