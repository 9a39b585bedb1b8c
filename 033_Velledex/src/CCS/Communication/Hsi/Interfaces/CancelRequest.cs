using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Common.Async;
using Status = Velledex.CCS.Common.Status.Status;

namespace Velledex.CCS.Communication.Hsi.Interfaces
{
	/// <summary>
	/// CancelRequest
	/// Instances are created when the host requests to cancel a request
	/// </summary>
	public class CancelRequest : CancelRequestBase
	{
		#region Constructor

		/// <summary>
		/// Primary constructor
		/// </summary>
		public CancelRequest(CancelRequestSpecifier spec,
								AsyncResult<CancelRequestResult> cancelRequestAsyncResult)
				: base(spec,
						cancelRequestAsyncResult,
						(s, r) => new CancelRequestResult(r))
		{
		}

		#endregion

	}
}
