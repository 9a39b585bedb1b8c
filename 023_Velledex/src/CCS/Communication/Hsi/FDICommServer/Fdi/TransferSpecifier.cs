using System;

using Velledex.CCS.Communication.Hsi.Interfaces;

namespace Velledex.CCS.Communication.Hsi.FDICommServer.Fdi
{
	public class TransferSpecifier : HostSpecifierBase
	{
		public readonly HsiRequestBase SendHsiRequest;

		public TransferSpecifier(HsiRequestBase sendHsiRequest, uint timeoutMs, string hostPath)
			: base(timeoutMs, hostPath)
		{
			// A transfer needs a request to send, so null is rejected at once, unlike
			// ScanSpecifier.
			if (sendHsiRequest == null)
			{
				throw new ArgumentNullException("sendHsiRequest");
			}
			SendHsiRequest = sendHsiRequest;
		}

		/// <summary>
		/// Timeouts are ignored; nothing is cancelled or completed here.
		/// </summary>
		public override void RequestTimeout(object state)
		{
		}
	}
}
