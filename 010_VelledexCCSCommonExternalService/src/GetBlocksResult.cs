/*
 * Pairs a status with a sequence of block info records. Both values are set once by the
 * constructor and are then read-only from outside, since their setters are private.
 */
#region Using Directives

using System.Collections.Generic;

using Velledex.CCS.Common.Data.BlockInfoManager;
using Velledex.CCS.Common.Status;
#endregion Using Directives

namespace Velledex.CCS.Common.ExternalServices.BlockManagement.Interfaces
{
    public class GetBlocksResult
    {
        private IEnumerable<BlockInfo> blockList;

        private Status.Status status;

        public IEnumerable<BlockInfo> BlockList
        {
            get { return this.blockList; }
            private set { this.blockList = value; }
        }

        public Status.Status Status
        {
            get { return this.status; }
            private set { this.status = value; }
        }

        /// <summary>
        /// Stores both arguments as given, with no null check and no copy of the sequence.
        /// </summary>
        public GetBlocksResult(Status.Status status, IEnumerable<BlockInfo> blockList)
        {
            this.Status = status;
            this.BlockList = blockList;
        }
    }
}
