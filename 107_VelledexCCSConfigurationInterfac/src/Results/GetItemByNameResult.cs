using System;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    /// <summary>
    /// Looks up a single item by name. Status is guaranteed non-null; Item may be null.
    /// </summary>
    public class GetItemByNameResult
    {
        /// <summary>
        /// Constructor taking a status and an item
        /// </summary>
        /// <param name="status"></param>
        /// <param name="item"></param>
        public GetItemByNameResult(Status status, Reference item)
        {
            // The check comes before any assignment, so a null status never produces a partly
            // initialised result.
            if (status == null)
                 throw new ArgumentNullException(@"status");

            Status = status;
            Item = item;
        }

        /// <summary>
        /// Status of the request - must not be null
        /// </summary>
        public Status Status { get; private set; }

        /// <summary>
        /// The item based on the item's name
        /// </summary>
        public Reference Item { get; private set; }
    }
}
