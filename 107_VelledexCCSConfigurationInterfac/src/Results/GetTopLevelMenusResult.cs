using System.Collections.Generic;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    /// <summary>
    /// The Result object for the GetTopLevelMenus method on an IConfigurationClient.
    /// </summary>
    public class GetTopLevelMenusResult
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="status">Result status</param>
        /// <param name="menus">Top-level Menus</param>
        public GetTopLevelMenusResult(Status status, IEnumerable<Reference> menus)
        {
            // No null check is made on status or menus, unlike the by-name menu result. Callers
            // must handle a null Status. The menu sequence is stored by reference and is not
            // copied.
            this.Status = status;
            this.Menus = menus;
        }

        /// <summary>
        /// Get the Top-level Menus.
        /// </summary>
        public IEnumerable<Reference> Menus { get; private set; }
        /// <summary>
        /// Get the result status.
        /// </summary>
        public Status Status { get; private set;}
    }
}
