using System;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    /// <summary>
    /// Looks up a single parameter by name. Status is guaranteed non-null; Parameter is not checked
    /// and may be null.
    /// </summary>
    public class GetParameterByNameResult
    {
        /// <summary>
        /// Constructor taking a status and a parameter
        /// </summary>
        /// <param name="status"></param>
        /// <param name="parameter"></param>
        public GetParameterByNameResult(Status status, Reference parameter)
        {
            // This guard enforces the non-null rule on Status, since the private setter prevents
            // any later assignment.
            if (status == null)
                 throw new ArgumentNullException(@"status");

            Status = status;
            Parameter = parameter;
        }

        /// <summary>
        /// Status of the request - must not be null
        /// </summary>
        public Status Status { get; private set; }

        /// <summary>
        /// The parameter based on the parameter's name
        /// </summary>
        public Reference Parameter { get; private set; }
    }
}
