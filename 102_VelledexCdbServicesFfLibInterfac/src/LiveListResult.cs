using System.Collections.Generic;

namespace Velledex.CdbServices.FfLib.Interfaces
{
    public class LiveListResult : FfLibResultBase
    {
        public LiveListResult(FflibErrorCodes ffLibStatus, string ffLibStatusString)
            : base(ffLibStatus, ffLibStatusString)
        {
        }

        public List<LiveListEntry> LiveList { get; } = new List<LiveListEntry>();

        /// <summary>
        /// True when a node sits at one of the addresses a DCS host takes (16..19).
        /// </summary>
        public bool IsDcsPresent { get; set; }
    }
}
