using System;

namespace Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Specifiers
{
    /// <summary>
    /// This class specifies how the PnP callbacks are to be invoked
    /// </summary>
    public class SubscribeToPnPEventNotificationSpecifier
    {
        /// <summary>
        /// Pnp Callback for notification of events
        /// </summary>
        public IPlugNPlayNotitificationCallback Callback { get; private set; }

        /// <summary>
        /// Describe port name
        /// </summary>
        public String PortName { get; private set; }

        /// <summary>
        /// Default constructor that takes in the required properties to listen for and callback and optional port name
        /// </summary>
        public SubscribeToPnPEventNotificationSpecifier(IPlugNPlayNotitificationCallback callback, String portName = null)
        {
            // Only the callback is required.
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            // A null port name is the default and is stored as is.
            this.PortName = portName;

            this.Callback = callback;
        }
    }
}
