namespace Velledex.CCS.UipHosting.Interfaces
{
    using Velledex.CCS.Common.Contexts;
    using Velledex.CCS.Common.Data;

    /// <summary>
    /// The OpenUipNotification.
    /// </summary>
    public class OpenUipNotificationEvent : UipNotificationEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpenUipNotificationEvent" /> class.
        /// </summary>
        /// <param name="callContext">The call context.</param>
        /// <param name="systemId">The device identifier.</param>
        /// <param name="label">The uip label.</param>
        public OpenUipNotificationEvent(CallContext callContext, SystemId systemId, string label)
         : base(callContext, systemId, label)
        {
        }
    }
}
