using System;

namespace Velledex.DeviceScreens.Interfaces.Events
{
    /// <summary>
    /// Defines an interface for the internal subscription management system.
    /// </summary>
    public interface IEventSubscription
    {
        /// <summary>
        /// Gets an action capable of executing with an object array as the argument.
        /// </summary>
        /// <returns>An <see cref="Action{Object[]}"/> whos parameter matches the contract of the publication.</returns>
        Action<object[]> GetExecutionStrategy();  

        /// <summary>
        /// Gets or sets a reference to the subscription created in the pub/sub framework.
        /// </summary>
        SubscriptionToken SubscriptionToken { get; set; }   
    }
}
