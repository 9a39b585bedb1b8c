using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Communication.Interfaces
{
    /// <summary>
    /// Define the base class for a Specifier used by Poller to cancels a given request
    /// </summary>
    public abstract class SpecifierBase
    {
        private readonly CallContext _context;

        /// <summary>
        /// Gets the call context used to transport logging information across the system
        /// </summary>
        public CallContext Context
        {
            get => _context;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpecifierBase"/> class.
        /// </summary>
        /// <param name="device">Define the Device of the Specifier</param>
        /// <param name="context">Define the call context of the associated cancel request command</param>
        /// <param name="requestId"> Define the Guid that is associated to the constructor of the Cancel Request specifier</param>
        /// <exception cref="ArgumentNullException">thrown when the device or the context is null</exception>
        protected SpecifierBase(SystemId device, CallContext context, Guid requestId)
        {
            // Device and context must be non-null, but requestId is not checked, so Guid.Empty is
            // accepted.
            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }

            // The context check runs after the device check, so when both are null the exception
            // names the device.
            _context = context ?? throw new ArgumentNullException(nameof(context));
            RequestId = requestId;

            Device = device;
        }

        /// <summary>
        /// Gets define the Device of the specifier
        /// </summary>
        public SystemId Device { get; protected set; }

        /// <summary>
        /// Gets or sets a guid that is associated to the constructor of the Cancel Request specifier
        /// </summary>
        public Guid RequestId { get; protected set; }
    }
}
