namespace Velledex.CCS.UipHosting.Interfaces
{
    using System;
    using Velledex.CCS.Common.Contexts;
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;

    /// <summary>
    /// Uip Notification.
    /// </summary>
    public abstract class UipNotificationEvent : NotificationEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UipNotificationEvent"    /> class.
        /// </summary>
        /// <param name="callContext">The call context.</param>
        /// <param name="systemId">The device Id.</param>
        /// <param name="label">The uip label</param>
        protected UipNotificationEvent(CallContext callContext, SystemId systemId, string label)
         : base(callContext)
        {
            // Both checks run before any assignment, so a rejected argument leaves no half-built
            // event; the call context goes to the base unchecked here.
            if (systemId == null)
            {
                throw new ArgumentNullException("systemId");
            }

            if (label == null)
            {
                throw new ArgumentNullException("label");
            }

            // Both setters are private, so device and label stay fixed after construction; an
            // empty label is accepted.
            this.SystemId = systemId;
            this.Label = label;
        }

        /// <summary>
        /// Gets the device Id.
        /// </summary>
        public SystemId SystemId { get; private set; }

        /// <summary>
        /// Gets the Label
        /// </summary>
        public string Label { get; private set; }
    }
}
