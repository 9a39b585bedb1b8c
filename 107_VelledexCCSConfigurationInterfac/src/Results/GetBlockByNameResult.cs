/*
 * Carries a Status and the block Reference found by name, refusing a null status with
 * ArgumentNullException.
 */
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using System;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    public class GetBlockByNameResult
    {
        /// <summary>
        /// Unlike Block, Status has a public setter, so the constructor's non-null rule does not
        /// stop a later assignment of null.
        /// </summary>
        public Status Status { get; set; }

        public Reference Block { get; private set; }

        public GetBlockByNameResult(Status status, Reference block)
        {
            if (status == null)
            {
                throw new ArgumentNullException(nameof(status));
            }

            Status = status;
            Block = block;
        }
    }
}
