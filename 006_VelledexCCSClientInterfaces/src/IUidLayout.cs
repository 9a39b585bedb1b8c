namespace Velledex.CCS.Client.Interfaces
{
    using Common.Subscription.Interfaces;
    using Results;

    /// <summary>
    /// Interface for a layout UID.
    /// </summary>
    public interface IUidLayout : IUidBase, IBookmarkable
    {
        /// <summary>
        /// Gets the model context.
        /// </summary>
        /// <value>
        /// The model context.
        /// </value>
        IModelContext ModelContext { get; }

        /// <summary>
        /// Subscribes to content attribute
        /// </summary>
        /// <param name="callback">Function to be called when content attribute changed</param>
        /// <param name="state">User defiend object</param>
        /// <returns>Subscription id</returns>
        SingleResult<SubscriptionId> SubscribeToContent(IPublishing<PublishContentResult, SubscribeToModelGoneResult> callback, object state);

        /// <summary>
        /// Unsubscribe to Content attribute
        /// </summary>
        /// <param name="subscriptionId">Subscription id given by SubscribeToContent function</param>
        /// <returns>Empty string</returns>
        SingleResult<string> Unsubscribe(SubscriptionId subscriptionId);
    }
}
