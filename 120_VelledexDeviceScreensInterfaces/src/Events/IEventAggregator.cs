namespace Velledex.DeviceScreens.Interfaces.Events
{
    /// <summary>
    /// Provides access to events derived from <see cref="EventBase"/>.
    /// </summary>
    public interface IEventAggregator
    {
        /// <summary>
        /// Gets an instance of an event.
        /// </summary>
        /// <typeparam name="TEventType">The type of event.</typeparam>
        /// <returns>An instance of the <see cref="EventBase"/> derived class.</returns>
        TEventType GetEvent<TEventType>() where TEventType : EventBase;
    }
}
