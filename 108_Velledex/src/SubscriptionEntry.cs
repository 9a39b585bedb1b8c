using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Data;

/// <summary>
/// Record of one subscription: its id, the node it watches, the publisher to notify and the caller's publish state.
/// </summary>
public class SubscriptionEntry
{
   public SubscriptionId Subscription { get; set; }
   public object Publisher { get; set; }
   public NodeId Node { get; set; }
   public object PublishState { get; set; }
}
