using System;

namespace Velledex.CCS.Communication.Hsi.Interfaces
{
    /// <summary>
    /// Specification for a queue for dispatching HSI requests.
    /// </summary>
    public interface IHsiRequestQueue
    {
        /// <summary>
        /// Queries the number of pending requests that exist in the queue.
        /// </summary>
        /// <returns>
        /// The number of pending requests in the queue or <see cref="int.MaxValue"/>
        /// to indicate the request queue has been shut down.
        /// </returns>
        int Count();

        /// <summary>
        /// Adds a new host specifier request to the queue to be serviced eventually.
        /// </summary>
        /// <remarks>
        /// Nulls are in no way forgiven. If the given object is null, the operation
        /// will either bubble exceptions or fail silently.
        /// <para>
        /// Subclasses should log requests that are null.
        /// </para>
        /// This function assumes the lower-level firmware is responsible for detecting
        /// bad/broken requests, so it doesn't perform any content validation here.
        /// <para>
        /// Note that this function is really to be used only to add new, live requests.
        /// Restoration of an existing queue should be done through a specific initialization
        /// routine rather than by simply repeatedly calling this function.
        /// </para></remarks>
        /// <param name="request">
        /// An unbroken, read-only request data.
        /// </param>
        void QueueRequest(HsiRequestBase request);

        /// <summary>
        /// Clears the request queue and performs other shutdown operations
        /// on the queue and its dependent resources.
        /// <para>
        /// After the completion of this function call, the queue and its
        /// dependent resources will no longer be available for use. The
        /// instance, however, isn't released and it is still possible
        /// to perform the following operations on the instance:
        /// </para>
        /// <list type="bullet">
        /// <item><see cref="IDisposable.Dispose"/></item>
        /// <item><see cref="Count"/></item>
        /// <item><see cref="Shutdown"/></item>
        /// </list>
        /// Any other operation attempted/not listed above will result
        /// in undefined/unpredictable behaviour.
        /// </summary>
        void Shutdown();

        /// <summary>
        /// Cancels all requests for a particular host (device)
        /// that matches the values in the given request. 
        /// </summary>
        /// <remarks>
        /// Note that this function cannot be reasonably used to cancel specific 
        /// requests without cancelling other requests for the same device.
        /// <para>
        /// Also note that the cancel mechanism shouldn't be used to cancel any
        /// request that has already been dispatched to the lower-level firmware
        /// for processing.
        /// </para></remarks>
        /// <param name="request"></param>
        void CancelRequest(CancelRequest request);
    }
}
