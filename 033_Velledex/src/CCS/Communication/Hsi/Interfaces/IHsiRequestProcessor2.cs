using System;

namespace Velledex.CCS.Communication.Hsi.Interfaces
{
    public interface IHsiRequestProcessor2 : IHsiRequestProcessor
    {
		/// <summary>
		/// Used to send a request to the Hsi from the user (queues the send request)
		/// </summary>
		/// <param name="request">The derived request object </param>
		IAsyncResult BeginSend(HsiRequestBase request);

		/// <summary>
		/// This ends the operation started by BeginSend and returns the request that was sent.
		/// </summary>
		HsiRequestBase EndSend(IAsyncResult result);

		/// <summary>
		/// Queues an Identify request for a specific device
		/// </summary>
		/// <param name="request">The request to process</param>
		IAsyncResult BeginIdentifyDevice(HsiRequestBase request, AsyncCallback callback, object state);
		
		/// <summary>
		/// This takes an HsiRequestBase rather than an IdentifyRequest, unlike IdentifyDevice in
		/// the base interface.
		/// </summary>
		HsiRequestBase EndIdentifyDevice(IAsyncResult ar);

	}
}
