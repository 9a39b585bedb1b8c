using Velledex.CCS.Communication.Interfaces;

namespace Velledex.CCS.Communication.Hsi.Interfaces
{
	/// <summary>
	/// FfHostSpecifierBase
	/// Wrap an FF request to be passed downward in an <see cref="HsiRequest"/>.
	/// </summary>
	public class FfHostSpecifierBase : HostSpecifierBase
	{
		#region Properties

		/// <summary>
		/// The Ff Error Class if response error was returned
		/// </summary>
		public byte ErrorClass { get; set; }

		/// <summary>
		/// The Ff Error Code if response error was returned
		/// </summary>
		public byte ErrorCode { get; set; }

		/// <summary>
		/// The Ff Add Code if response error was returned
		/// </summary>
		public byte AddCode { get; set; }

		/// <summary>
		/// Gets or sets the FF Request completion status
		/// </summary>
		public HsiRequestCompletion FfCompletionState
		{
			// The getter takes no lock, while the setter does, so a read may race a concurrent
			// write.
			get
			{
				return _ffCompletionState;
			}
			set
			{
				lock (_lock)
				{
					// The timer callback writes this from a thread-pool thread, so the write is
					// serialized against other setters.
					_ffCompletionState = value;
				}
			}
		}

		#endregion

		#region Fields

		/// <summary>
		/// Defaults to the enum's zero value until a completion or a timeout sets it.
		/// </summary>
		private HsiRequestCompletion _ffCompletionState;

		/// <summary>
		/// Locking
		/// </summary>
		private readonly object _lock = new object();

		#endregion

		#region Constructor

		/// <summary>
		/// Primary constructor
		/// </summary>
		public FfHostSpecifierBase(uint timeoutMs, string hostpath)
			: base(timeoutMs, hostpath)
		{
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Handle a request timeout
		/// </summary>
		/// <param name="state">The state</param>
		public override void RequestTimeout(object state)
		{
			// Set the FF Request completion state as CompletedNoResponse
			FfCompletionState = HsiRequestCompletion.CompletedNoResponse;
		}

		#endregion

	}
}
