using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Interfaces.Results;

/// <summary>
/// Receives the values and status of a subscription.
/// </summary>
public interface ISubscriptionListener
{
    /// <summary>
    /// Subscription this listener belongs to.
    /// </summary>
    SubscriptionInfo Subscription { get; }

    /// <summary>
    /// Receives values read for the subscription.
    /// </summary>
    void OnReadResult(ReadResult result);

    /// <summary>
    /// Receives status changes of the subscription.
    /// </summary>
    void OnStatus(Status status);
}
