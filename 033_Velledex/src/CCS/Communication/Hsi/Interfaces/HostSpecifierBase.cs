using System.Threading;

namespace Velledex.CCS.Communication.Hsi.Interfaces
{
	/// <summary>
	/// Base class for host specifiers
	/// </summary>
	public abstract class HostSpecifierBase
	{
		#region Properties

		/// <summary>
		/// Gets or sets the request timeout status
		/// </summary>
		public bool IsRequestTimedOut { get; protected set; }

		/// <summary>
		/// Gets the TimeoutMs
		/// </summary>
		public uint TimeoutMs { get; private set; }

		/// <summary>
		/// Gets the HostPath
		/// </summary>
		public string HostPath { get; private set; }

		#endregion

		#region Fields

		/// <summary>
		/// Timer object used for timing out requests
		/// </summary>
		readonly private Timer _timer;

		#endregion

		#region Constructor

		/// <summary>
		/// Primary constructor
		/// </summary>
		protected HostSpecifierBase(uint timeoutMs, string hostpath)
		{
			// A TimeoutMs of zero means StartTimeoutTimer falls back to its configured value.
			this.TimeoutMs = timeoutMs;
			this.HostPath = hostpath;

			// Initialize the timer, but don't start it yet
			_timer = new Timer(RequestTimeout, null, Timeout.Infinite, Timeout.Infinite);
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Handle a request timeout
		/// </summary>
		/// <param name="state">The timeout state</param>
		public abstract void RequestTimeout(object state);

		/// <summary>
		/// Start the timer
		/// </summary>
		public void StartTimeoutTimer(uint configTimeoutMs)
		{
			// The request's own timeout wins over the configured one; for example 0 and 5000 gives
			// 5000, and 200 and 5000 gives 200.
			uint timeoutValue;

			if (TimeoutMs > 0)
			{
				timeoutValue = TimeoutMs;
			}
			else
			{
				timeoutValue = configTimeoutMs;
			}

			// Since the value is unsigned, this only catches zero: with both timeouts zero the
			// timer never starts and no timeout is reported.
			if (timeoutValue <= 0)
			{
				return;
			}
			// The timer fires once, with no repeat period; calling again restarts the countdown.
			_timer.Change(timeoutValue, Timeout.Infinite);
		}

		#endregion

	}
}
