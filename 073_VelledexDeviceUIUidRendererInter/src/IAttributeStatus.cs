namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// Error and subscription flags are changed only through the Set methods. The properties
    /// themselves are read-only.
    /// </summary>
    public interface IAttributeStatus
    {
        /// <summary>
        /// Getter for status of the value
        /// </summary>
        bool IsError { get; }

        /// <summary>
        /// Exposing the subscription state
        /// </summary>
        bool IsSubscriptionActive { get; }

        /// <summary>
        /// indicates whether the Attribute is subscribable
        /// </summary>
        bool IsSubscribable { get; }

           /// <summary>
        /// Setter for status of the value
        /// </summary>
        /// <param name="isError"></param>
        void SetIsError(bool isError);

        /// <summary>
        /// Updating the subscription state and the subscribable nature of an attribute
        /// </summary>
        /// <param name="isSubscriptionActive">subscription state</param>
        /// <param name="isSubscribable">subscribable nature</param>
        void SetSubscriptionState(bool isSubscriptionActive, bool isSubscribable);
    }
}
