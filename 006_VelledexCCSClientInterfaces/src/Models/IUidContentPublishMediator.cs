namespace Velledex.CCS.Client.Interfaces.Models
{
    /// <summary>
    /// Interface for a common object that deals with mediating if content should be published if there are many parties that
    /// could publish that content.
    ///
    /// This is used so that each object doesn't need to know about the other.
    /// </summary>
    public interface IUidContentPublishMediator
    {
        /// <summary>
        /// Determines if that particular UID should be published from the caller.
        /// </summary>
        /// <param name="uidXml">this uid's xml</param>
        /// <param name="subscriptionId">who is calling</param>
        /// <returns>true if yes, false otherwise</returns>
        bool ShouldPublishContent(string uidXml, string subscriptionId);

        /// <summary>
        /// Notify that something has been unsubscribed. So we can stop tracking it.
        /// </summary>
        /// <param name="subscriptionId">subscription id</param>
        void RemoveSubscriptionId(string subscriptionId);
    }
}
