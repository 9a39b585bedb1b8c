/// <summary>
/// Provides the attributes of a subscription binding.
/// </summary>
public class SubscriptionBinding
{
    /// <summary>
    /// Gets or sets the subscription identifier.
    /// </summary>
    public Velledex.CCS.Common.Subscription.Interfaces.SubscriptionId SubscriptionId { get; set; }
    /// <summary>
    /// Gets or sets the state.
    /// </summary>
    public object State { get; set; }
    /// <summary>
    /// Gets or sets the node identifier.
    /// </summary>
    public Velledex.CCS.InformationModel.Data.NodeId NodeId { get; set; }
    /// <summary>
    /// Gets or sets the payload.
    /// </summary>
    public object Payload { get; set; }
}
