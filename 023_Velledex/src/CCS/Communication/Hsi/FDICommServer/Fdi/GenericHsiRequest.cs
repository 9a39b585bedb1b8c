/*
 * Adds to the base HSI request a stopwatch that starts when the request is constructed, so callers
 * can read the time elapsed since then.
 */
using System.Diagnostics;

using Velledex.CCS.Common.Async;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;

namespace Velledex.CCS.Communication.Hsi.FDICommServer.Fdi
{
	public class GenericHsiRequest : HsiRequestBase
	{
		public Stopwatch Stopwatch;

		public GenericHsiRequest(SendRequestSpecifier sendSpec, AsyncResult<SendRequestResult> sendRequestAsyncResult)
			: base(sendSpec, sendRequestAsyncResult)
		{
			Stopwatch = Stopwatch.StartNew();
		}
	}
}
