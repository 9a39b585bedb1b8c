using System;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Data;

namespace Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Specifiers
{
    /// <summary>
    /// This class specifies how the command is supposed to be sent using
    /// IHartModemDevice
    /// </summary>
	public class SendCommandSpecifier
    {
        /// <summary>
        /// HART command message
        /// </summary>
        public HartMessageCommand HartCommandMessage { get; private set; }

        /// <summary>
        /// Responsecallback
        /// </summary>
        public IHartResponseCallback ResponseCallback { get; private set; }

        /// <summary>
        /// Timeout time for the command
        /// </summary>
        public UInt32 Timeout { get; private set; }

        /// <summary>
        /// Any object that you would want to identify the response
        /// </summary>
        public Object ResponseState { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public SendCommandSpecifier(HartMessageCommand command, UInt32 timeout, IHartResponseCallback responseCallback, Object responseState)
        {

            // Command and callback are required, while the response state may be null and is
            // handed back untouched.
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            if (responseCallback == null)
            {
                throw new ArgumentNullException("responseCallback");
            }

            // All properties have private setters, so a specifier cannot change after it is built.
            this.HartCommandMessage = command;

            // Timeout is unsigned and not checked here, so zero is accepted as given; its unit is
            // set by the device that uses it.
            this.Timeout = timeout;

            this.ResponseCallback = responseCallback;

            this.ResponseState = responseState;
        }
    }
}
