using System.Collections.Generic;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    /// <summary>
    /// The Result object for the GetParameterSet method on an IConfigurationClient.
    /// </summary>
    public class GetParameterSetResult
    {
        /// <summary>
        /// Neither argument is checked here, so a null status or a null parameter list is kept as
        /// given and reaches callers unchanged. The sequence is stored as passed, so later changes
        /// to the caller's collection show through Parameters.
        /// </summary>
        public GetParameterSetResult(Status status, IEnumerable<Reference> parameters)
        {
            Parameters = parameters;
            Status = status;
        }

        /// <summary>
        /// The return code for this method.
        /// </summary>
        public Status Status{ get; private set;}

        /// <summary>
        /// The Parameter attribute of this object contains the requested parameters.
        /// NOTE:There is no guarantee of order for this list, though it usually retains
        /// the order in which the caller provided the references.
        /// The ordering of this list should not be used to inform the caller which reference
        /// a given Parameter is attached to. For that use the Reference property of the
        /// Parameter itself, by way of its GetReference() method.
        /// </summary>
        public IEnumerable<Reference> Parameters { get; private set; }
    }
}
