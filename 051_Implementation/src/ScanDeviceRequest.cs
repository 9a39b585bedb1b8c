using System;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

/// <summary>
/// Contains information needed to manage a scan device action.
/// </summary>
public class ScanDeviceRequest
{
    /// <summary>
    /// Holds only references, so it never copies or checks the specifier, dispatcher or async
    /// result.
    /// </summary>
    private readonly ScanDeviceSpecifier _specifier;
    private readonly ActionDispatcher _dispatcher;
    private readonly AsyncResult<ScanDeviceResult> _asyncResult;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="specifier">The ScanDevice Specifier.</param>
    /// <param name="dispatcher">The Action Dispatcher.</param>
    /// <param name="asyncResult">The Async Result.</param>
    public ScanDeviceRequest(
        ScanDeviceSpecifier specifier, 
        ActionDispatcher dispatcher,
        AsyncResult<ScanDeviceResult> asyncResult)
    {
        // Arguments are stored as passed, so null is accepted here and only surfaces later when a
        // caller uses the property.
        _specifier = specifier;
        _dispatcher = dispatcher;
        _asyncResult = asyncResult;
    }

    /// <summary>
    /// ScanDevice Specifier
    /// </summary>
    public ScanDeviceSpecifier Specifier => _specifier;

    /// <summary>
    /// Action Dispatcher
    /// </summary>
    public ActionDispatcher Dispatcher => _dispatcher;

    /// <summary>
    /// Async Result 
    /// </summary>
    public AsyncResult<ScanDeviceResult> Result => _asyncResult;
}
