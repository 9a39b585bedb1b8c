namespace Velledex.CCS.Configuration.Common.EventFacilitator
{
    /// <summary>
    /// Gives the event channel of one payload type; the event facilitator keeps one provider per
    /// system.
    /// </summary>
    public interface IEventSourceProvider
    {
        /// <summary>
        /// Gets the channel for payloads of type <typeparamref name="TPayload"/>, created on first use.
        /// </summary>
        EventChannel<TPayload> GetEventChannel<TPayload>();
    }
}
