namespace Velledex.CCS.Client.Interfaces.Results
{

        /// <summary>
        /// This value is returned from the <see cref="IClientSubscriptionListener"/> OnPublishContent.
        /// </summary>
    public class PublishContentResult : PublishModelResult
    {
        /// <summary>
        /// This value will contain what was published by the device.
        /// </summary>
        public object ContentValue { get; set; }
    }

}
