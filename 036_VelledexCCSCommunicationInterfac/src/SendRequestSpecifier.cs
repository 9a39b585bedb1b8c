using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.HsiServices.Interfaces;

namespace Velledex.CCS.Communication.Interfaces
{
    /// <summary>
    /// Base send specifier. Every instance gets a fresh Guid from Guid.NewGuid(), so two specifiers
    /// for the same device and request are never equal by id.
    /// </summary>
    public class SendRequestSpecifier : SpecifierBase
    {
        /// <summary>
        /// Constructor for SendRequestSpecifier
        /// </summary>
        /// <param name="dev">add systemId</param>
        /// <param name="request">Add requestbase</param>
        /// <param name="context">Add context</param>
        public SendRequestSpecifier(SystemId dev, RequestBase request, CallContext context) : base(dev, context, Guid.NewGuid())
        {
            // A null request is stored without complaint; only the direct-send subclass rejects
            // it.
            this.RequestData = request;
        }

        /// <summary>
        /// Gets or sets RequestData
        /// </summary>
        public RequestBase RequestData { get; private set; }
    }
}
