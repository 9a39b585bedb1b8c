/*
 * Declares the callback pair a publisher uses for results and subscription-end notices.
 */
namespace Velledex.CCS.Common.Subscription.Interfaces
{
    public interface IPublishing<TPublishResult, TSubGoneResult>
    {
        void Publish(TPublishResult publishResult);

        void NotifySubscriptionGone(TSubGoneResult subGoneResult);
    }
}
