namespace Velledex.CCS.Communication.Hsi.Interfaces
{
	/// <summary>
	/// Interface that provides queueing and prioritization of Hsi requests
	/// </summary>
	public interface IHsiRequestProcessor
	{
		/// <summary>
		/// Used to send a request to the Hsi from the user (queues the send request)
		/// </summary>
		/// <param name="request">The derived request object </param>
		void Send(HsiRequestBase request);

		/// <summary>
		/// Initializer function to cause this to connect with the Hsi config
		/// </summary>
		/// <param name="configuration">The associated Hsi configuration object</param>
		void Initialize(IHsiConfiguration configuration);

		/// <summary>
		/// Shutdown to cause this to clean up
		/// </summary>
		void Shutdown();

		/// <summary>
		/// Queues an Identify request for a specific device
		/// </summary>
		/// <param name="identifyRequest">The request to process</param>
		void IdentifyDevice(IdentifyRequest identifyRequest);
	}
}
