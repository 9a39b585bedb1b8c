using System;

namespace Velledex.CdbServices.CdbUpdateInterfaces
{
    public class DownloadProgressUpdateArgs : EventArgs
    {
        /// <summary>
        /// Percentage of the whole update (both images) done so far.
        /// </summary>
        public uint Percent { get; set; }
    }
}
