namespace Velledex.CCS.Client.Interfaces.Data
{
    /// <summary>
    /// This is a constants class used in this API
    /// </summary>
    public class ClientConstants
    {
        #region UID constants
        /// <summary>
        /// The string value must match the attribute name used for subscription items.
        /// </summary>
        public const string UidLayoutSubscriptionItemsAttribute = "Items";
        #endregion
    }

}
