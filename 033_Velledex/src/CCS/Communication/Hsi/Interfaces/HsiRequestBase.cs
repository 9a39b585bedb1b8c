using Status = Velledex.CCS.Common.Status.Status;

namespace Velledex.CCS.Communication.Hsi.Interfaces
{
	using Common.Async;
	using Common.Status;
	using Common.Threading.Interfaces;
	using System;

	/// <summary>
	/// HsiRequestBase
	/// </summary>
	public abstract class HsiRequestBase<TSpecifier, TResult>
	{
		#region Properties

		/// <summary>
		/// Gets or sets the Specifier property
		/// </summary>
		public TSpecifier Specifier { get; set; }

		/// <summary>
		/// Gets or sets the Result property
		/// </summary>
		public TResult Result { get; set; }

		/// <summary>
		/// Gets or sets the AsyncReslult property
		/// </summary>
		public AsyncResult<TResult> AsyncResult { get; set; }

		/// <summary>
		/// The result object to create
		/// </summary>
		public Func<TSpecifier, Status, TResult> CreateResult { get; set; }

		#endregion

		#region Fields

		/// <summary>
		/// Serialize access from multiple threads
		/// </summary>
		readonly object _lockMe = new object();

		/// <summary>
		/// The response data
		/// </summary>
		protected Velledex.CCS.Communication.Interfaces.ResponseBase ResponseData;

		#endregion

		#region Constructor

		/// <summary>
		/// Primary constructor
		/// </summary>
		protected HsiRequestBase(TSpecifier spec,
								AsyncResult<TResult> asyncResult,
								Func<TSpecifier, Status, TResult> createResult)
		{
			// The specifier is stored before any completion, because CreateResult receives it when
			// a status completes the request.
			Specifier = spec;
			AsyncResult = asyncResult;
			CreateResult = createResult;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// SetAsCompleted
		/// </summary>
		/// <param name="result">The Result</param>
		public virtual void SetAsCompleted(TResult result)
		{
			// Check and completion share one lock, so concurrent callers cannot both pass the
			// IsCompleted test; only the first call completes.
			lock (_lockMe)
			{
				if (AsyncResult.IsCompleted)
				{
					// Already completed; ignore
					return;
				}
				// The first caller's result wins; later results are dropped without error.
				AsyncResult.SetAsCompleted(result, null, false);
			}
		}

		/// <summary>
		/// SetAsCompleted
		/// </summary>
		/// <param name="status">The status</param>
		public virtual void SetAsCompleted(Status status, Exception ex = null)
		{
			// The status is checked before taking the lock, so a null status throws even when the
			// request is already completed.
			if (status == null)
			{
				throw new ArgumentNullException("status");
			}

			lock (_lockMe)
			{
				if (AsyncResult.IsCompleted)
				{
					// Already completed; ignore
					return;
				}
				// The result is built inside the lock and only when still incomplete, so
				// CreateResult runs at most once per winning completion.
				TResult result = CreateResult(Specifier, status);
				AsyncResult.SetAsCompleted(result, ex, false);
			}
		}

		#endregion
	}
}
