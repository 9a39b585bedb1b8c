using System;

namespace Velledex.CCS.Communication.Hsi.Interfaces
{
    /// <summary>
    /// Interface for communicating with the Host
    /// </summary>
    public interface IHostComm
    {
		/// <summary>
		/// Interface function to Start a connection with a device using the HostCommChannel
		/// </summary>
		/// <param name="hostspec">HostSpecifierBase - base specifier passed into send function</param>
		void Send(HostSpecifierBase hostspec);

		/// <summary>
		/// Interface function to Initialize the HostCommChannel
		/// </summary>
		/// <param name="configuration">IHsiConfiguration - object containing the Hostpath and other communication parameters like port</param>
		 void Initialize(IHsiConfiguration configuration);

		/// <summary>
		/// Interface function to Shutdown the HostCommChannel
		/// </summary>
		void Shutdown();

        /// <summary>
        /// Event raised when the communication state changes for this host/serialdevice
        /// </summary>
		event Action<string, bool> HostConnectionEvent;

		/// <summary>
		/// Property indicating that the channel has initialized and is up and running.
		/// </summary>
		bool Initialized { get; }

		/// <summary>
		/// Delay between retries in milliseconds. It is assumed to be a backoff value based on the number of current retries.
		/// </summary>
		uint RetryDelayMs { get; }
    }
}
