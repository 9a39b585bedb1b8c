using System;
using System.Collections.Generic;

using Velledex.CCS.Communication.Hsi.Interfaces;

namespace Velledex.CCS.Communication.Hsi.FDICommServer.Fdi
{
	public class TransferSpecifier : HostSpecifierBase
	{
		public readonly HsiRequestBase SendHsiRequest;

		/// <summary>
		/// The request's own transfer state, kept with it so that requests to other devices or through other
		/// handlers don't share it: the transfers reissued so far after a lost communication relation, and for a
		/// multi-view read the position of the next view to request and the bytes of the views received.
		/// </summary>
		public int TransferCallRetryCount;
		public int MultipleViewReadIndex;
		public List<byte> FullRecord = new List<byte>();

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
