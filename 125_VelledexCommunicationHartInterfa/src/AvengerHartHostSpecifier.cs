/*
 * Extends the base host specifier, which takes the outgoing message bytes, a timeout in
 * milliseconds and a host path, with a retry override and a ForceShoutDef flag.
 */
using Velledex.CCS.Communication.Hsi.Interfaces;

namespace Velledex.Communication.HartInterfaces.AvengerXP
{
    public class AvengerHartHostSpecifier : HartHostSpecifier
    {
        public int RetriesOverride { get; set; }
        public bool ForceShoutDef { get; set; }

        /// <summary>
        /// When omitted, retries defaults to -1 and forceShoutDef to false; both are stored as
        /// given, with no range check.
        /// </summary>
        public AvengerHartHostSpecifier(byte[] hartMessageToDevice, uint timeoutMs, string hostpath,
            int retries = -1, bool forceShoutDef = false)
            : base(hartMessageToDevice, timeoutMs, hostpath)
        {
            RetriesOverride = retries;
            ForceShoutDef = forceShoutDef;
        }
    }
}
