using System.Collections.Generic;
using System.Diagnostics.Contracts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    /// <summary>
    /// The argument order is list first, then status, which is the reverse of the other results.
    /// Callers passing arguments by position must follow this order.
    /// </summary>
    public class GetModifiedVarListResult
    {
        /// <summary>
        /// Constructor taking a status and a collection of modfied parameter references
        /// </summary>
        /// <param name="modifiedVarList"></param>
        /// <param name="status"></param>
        public GetModifiedVarListResult(IEnumerable<Reference> modifiedVarList, Status status)
        {
            // The list is stored by reference without a null check, so callers may receive null in
            // ModifiedVarList.
            ModifiedVarList = modifiedVarList;
            Status = status;
        }

        /// <summary>
        /// Status of the request
        /// </summary>
        public Status Status { get; private set; }

        /// <summary>
        /// Collection of modified parameter references
        /// </summary>
        public IEnumerable<Reference> ModifiedVarList { get; private set; }
    }
}
