/*
 * Carries a Status and a sequence of block references, refusing a null status with
 * ArgumentNullException while accepting a null sequence.
 */
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using System;
using System.Collections.Generic;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    public class GetBlockSetResult
    {
        /// <summary>
        /// Status has a public setter, unlike Blocks, so the non-null rule enforced in the
        /// constructor holds only until someone reassigns it.
        /// </summary>
        public Status Status { get; set; }

        public IEnumerable<Reference> Blocks { get; private set; }

        public GetBlockSetResult(Status status, IEnumerable<Reference> blocks)
        {
            if (status == null)
            {
                throw new ArgumentNullException(nameof(status));
            }

            Status = status;
            Blocks = blocks;
        }
    }
}
