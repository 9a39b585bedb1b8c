using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    /// <summary>
    /// Represent the attributes for registering unsolicited UI action callback.
    /// </summary>
    public class RegisterUnsolicitedUiActionCallbackSpecifier
    {
        /// <summary>
        /// Instantiates a new instance of the <see cref="RegisterUnsolicitedUiActionCallbackSpecifier"/>
        /// class.
        /// </summary>
        /// <param name="deviceViewIdentifier">The device view identifier.</param>
        /// <param name="actionRequestCallback">The action request callback.</param>
        /// <param name="clientState">The client State.</param>
        /// <param name="context">The context.</param>
        /// <exception cref="ArgumentException">Device View Id is null</exception>
        /// <exception cref="ArgumentException">Action Request Callback is null</exception>
        public RegisterUnsolicitedUiActionCallbackSpecifier(
            Velledex.CCS.Common.Data.DeviceViewIdentifier.DeviceViewIdentifier deviceViewIdentifier,
            IActionRequestCallback actionRequestCallback,
            object clientState,
            CallContext context)
        {
            // Both checks throw ArgumentException rather than ArgumentNullException, matching the
            // documented exceptions.
            if (deviceViewIdentifier == null)
                throw new ArgumentException($"Device View ID is null");

            // The callback is required because unsolicited UI actions have nowhere else to go once
            // registered.
            if (actionRequestCallback == null)
                throw new ArgumentException($"Action Requestion Callback is null");

            // Only the identifier and callback are fixed after construction; client state and
            // context have public setters and can change later.
            DeviceViewIdentifier = deviceViewIdentifier;
            ActionRequestCallback = actionRequestCallback;
            // Client state is optional and may be null; it is stored by reference and handed back
            // with callbacks so the client can recognise its own registration.
            ClientState = clientState;
            // Unlike the other specifiers, the call context is not validated here and may be null.
            Context = context;
        }

        /// <summary>
        /// Gets the device view identifier.
        /// </summary>
        /// <value>
        /// The device view identifier.
        /// </value>
        public Velledex.CCS.Common.Data.DeviceViewIdentifier.DeviceViewIdentifier DeviceViewIdentifier { get; private set; }

        /// <summary>
        /// Gets the action request callback method.
        /// </summary>
        /// <value>
        /// The action request callback.
        /// </value>
        public IActionRequestCallback ActionRequestCallback { get; private set; }

        /// <summary>
        /// Gets or sets the client state - Client should maintain the client
        /// state reference here for its own identification purpose when callback
        /// method is invoked by CMS.
        /// This value will be passed on to the callback method in the "Tag"
        /// property along with data value.
        /// </summary>
        /// <value>
        /// The client state.
        /// </value>
        public object ClientState { get; set; }

        /// <summary>
        /// Gets or sets the call context.
        /// </summary>
        /// <value>
        /// The context.
        /// </value>
        public CallContext Context { get; set; }
    }
}
