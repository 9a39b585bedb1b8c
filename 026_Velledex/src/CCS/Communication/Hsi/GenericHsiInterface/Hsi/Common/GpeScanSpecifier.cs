/*
 * Holds one scan request sent to the Gateway HSI process: the HSI request it belongs to, the
 * timeout and host path passed on to HostSpecifierBase, the found items in GpeItems, and a
 * completion status that starts at NotInitialized.
 */
using Velledex.CCS.Communication.Hsi.Hierarchy;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;

// ReSharper disable CheckNamespace
namespace Velledex.CCS.Communication.Hsi.GenericHsiInterface.Hsi.Common
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// Extension of HostSpecifierBase.  This class is used for scan requests sent to
    /// the Gateway HSI process.
    /// </summary>
    public class GpeScanSpecifier : HostSpecifierBase
    {
        /// <summary>
        /// Private lock object that only the GpeCompletionStatus setter takes, so writes of the
        /// status are serialized.
        /// </summary>
        private readonly object m_gpeCompletionStatusLock = new object();
        public readonly HsiRequestBase IdentifyHsiRequest;
        public HierarchyItem GpeItems;
        private ScanServiceErrorCode m_gpeCompletionStatus;
        
        public ScanServiceErrorCode GpeCompletionStatus
        {
            get
            {
                return m_gpeCompletionStatus;
            }
            set
            {
                lock(m_gpeCompletionStatusLock)
                {
                    m_gpeCompletionStatus = value;
                }
            }
        }

        public GpeScanSpecifier(HsiRequestBase identifyHsiRequest, uint timeoutMs, string hostPath) : base(timeoutMs, hostPath)
        {
            // Stored as passed, with no null check.
            IdentifyHsiRequest = identifyHsiRequest;
            
            // Set through the property, so this first write also takes the lock.
            GpeCompletionStatus = ScanServiceErrorCode.NotInitialized;
        }

        public override void RequestTimeout(object state)
        {
        }
    }
}
