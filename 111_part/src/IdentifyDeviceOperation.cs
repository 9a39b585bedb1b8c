/*
 * Bundles a device identification request's specifier with the pending asynchronous result that
 * will carry its outcome, so both move together as one unit. The constructor stores the pair, and
 * the public setters let either part be replaced later.
 */
using Velledex.CCS.Common.Async;
using Velledex.CCS.Communication.Interfaces;

namespace Velledex.CCS.Communication.Implementation;

public class IdentifyDeviceOperation
{
    private IdentifyDeviceSpecifier _spec;
    private AsyncResult<IdentifyDeviceResult> _asyncResult;

    public IdentifyDeviceSpecifier GetSpecifier()
    {
        return this._spec;
    }

    public void SetSpecifier(IdentifyDeviceSpecifier specifier)
    {
        this._spec = specifier;
    }

    public AsyncResult<IdentifyDeviceResult> GetPendingResult()
    {
        return this._asyncResult;
    }

    public void SetPendingResult(AsyncResult<IdentifyDeviceResult> asyncResult)
    {
        this._asyncResult = asyncResult;
    }

    /// <summary>
    /// Stores both arguments exactly as given, with no null check.
    /// </summary>
    public IdentifyDeviceOperation(IdentifyDeviceSpecifier specifier, AsyncResult<IdentifyDeviceResult> asyncResult)
    {
        this.SetSpecifier(specifier);
        this.SetPendingResult(asyncResult);
    }
}
