using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Common.Async;
using Status = Velledex.CCS.Common.Status.Status;

namespace Velledex.CCS.Communication.Hsi.Interfaces
{
	/// <summary>
	/// CancelRequestBase
	/// Instances are created when the host requests to cancel a request
	/// </summary>
	public abstract class CancelRequestBase : HsiRequestBase<CancelRequestSpecifier, CancelRequestResult>
	{
		#region Constructor

		/// <summary>
		/// Primary constructor
		/// </summary>
		protected CancelRequestBase(CancelRequestSpecifier spec,
								AsyncResult<CancelRequestResult> cancelRequestAsyncResult,
								System.Func<CancelRequestSpecifier, Common.Status.Status, CancelRequestResult> createResult)
				: base(spec,
						cancelRequestAsyncResult,
						createResult)
		{
		}

		#endregion

	}
}
