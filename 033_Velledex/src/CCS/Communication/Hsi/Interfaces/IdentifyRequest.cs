/*
 * Abstract base for identify requests: binds the generic request base to IdentifyDeviceSpecifier
 * and IdentifyDeviceResult and passes each subclass's factory, mapping a specifier and Status to a
 * result, straight through.
 */
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Interfaces;
using System;

namespace Velledex.CCS.Communication.Hsi.Interfaces
{
    public abstract class IdentifyRequest : HsiRequestBase<IdentifyDeviceSpecifier, IdentifyDeviceResult>
    {
        protected IdentifyRequest(IdentifyDeviceSpecifier spec, AsyncResult<IdentifyDeviceResult> identifyRequestAsyncResult, Func<IdentifyDeviceSpecifier, Status, IdentifyDeviceResult> createResult)
            : base(spec, identifyRequestAsyncResult, createResult)
        { }
    }
}
