using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Data;

/// <summary>
/// Record of one subscription: its id, the node it watches, a caller tag and the last value.
/// </summary>
public class SubscriptionEntry
{
   public SubscriptionId Subscription { get; set; }
   public object Tag { get; set; }
   public NodeId Node { get; set; }
   public object Value { get; set; }
}
