/*
 * Pairs an FfLib status with a BlockList created empty and never replaced, so entries are added to
 * it in place.
 */
using System.Collections.Generic;

namespace Velledex.CdbServices.FfLib.Interfaces
{
    public class BlockListResult : FfLibResultBase
    {
        public BlockListResult(FflibErrorCodes ffLibStatus, string ffLibStatusString)
            : base(ffLibStatus, ffLibStatusString)
        {
        }

        public List<BlockListEntry> BlockList { get; } = new List<BlockListEntry>();
    }
}
