using System;

using Velledex.CCS.UipHosting.Interfaces;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common.Messages
{
    /// <summary>
    /// Request to open a hosted plug-in screen. All values are fixed at construction, so a message
    /// cannot change after it is sent.
    /// </summary>
    public class LaunchUipMessage
    {
        /// <summary>
        /// Gets the uip id.
        /// </summary>
        /// <value>The uip id.</value>
        public Guid UipId { get; private set; }

        /// <summary>
        /// Gets the uip label.
        /// </summary>
        /// <value>The uip label.</value>
        public string UipLabel { get; private set; }

        /// <summary>
        /// Gets the parent content.
        /// </summary>
        /// <value>The parent content.</value>
        public IContent ParentContent { get; private set; }

        /// <summary>
        /// Gets the uip context.
        /// </summary>
        /// <value>The uip context.</value>
        public UipContext UipContext { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LaunchUipMessage"/> class.
        /// </summary>
        /// <param name="uipId">The identifier.</param>
        /// <param name="uipLabel">The uip label.</param>
        /// <param name="parentContent">The parent content.</param>
        /// <param name="uipContext">The uip context.</param>
        public LaunchUipMessage(Guid uipId, string uipLabel, IContent parentContent, UipContext uipContext)
        {
            // No argument is checked here, so a null label, parent or context is passed through
            // unchanged to the receiver.
            this.UipId = uipId;
            this.UipLabel = uipLabel;
            this.ParentContent = parentContent;
            this.UipContext = uipContext;
        }
    }
}
