namespace Velledex.Utilities.Common.Interfaces
{
    /// <summary>
    /// Identifies one subscription to an event; a subscriber keeps it to unsubscribe later. Each
    /// token is its own identity.
    /// </summary>
    public class SubscriptionToken
    {
    }
}
