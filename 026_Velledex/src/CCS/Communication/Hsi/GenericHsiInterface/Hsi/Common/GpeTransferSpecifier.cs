using System;
using Velledex.CCS.Communication.Hsi.Interfaces;

namespace Velledex.CCS.Communication.Hsi.GenericHsiInterface.Hsi.Common
{
    /// <summary>
    /// Extension of HostSpecifierBase.  This class is used for transfer requests sent to
    /// the Gateway HSI process.
    /// </summary>
    public class GpeTransferSpecifier : HostSpecifierBase
    {
        public readonly HsiRequestBase SendHsiRequest;

        /// <summary>
        /// Carries one transfer through the Gateway HSI process, tied to the send request it
        /// belongs to.
        /// </summary>
        public GpeTransferSpecifier(HsiRequestBase sendHsiRequest, uint timeoutMs, string hostPath) : base(timeoutMs, hostPath)
        {
            // The base constructor has already run when this check throws.
            if(sendHsiRequest == null)
                throw new ArgumentNullException("sendHsiRequest");

            SendHsiRequest = sendHsiRequest;
        }

        public override void RequestTimeout(object state)
        {
        }
    }
}
