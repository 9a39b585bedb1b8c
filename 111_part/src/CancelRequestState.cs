using System;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Common.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Communication.Validator.Interfaces;

namespace Velledex.CCS.Communication.Implementation;

/// <summary>
///     Type used for capturing cancel request information.
/// </summary>
public class CancelRequestState
{
    /// <summary>
    /// Both fields are plain mutable storage: the constructor assigns through the properties, so
    /// null arguments are accepted here and surface later when the queued callback uses them.
    /// </summary>
    private CancelRequestSpecifier cancelRequestSpecifier;
    private AsyncResult<CancelRequestResult> asyncResult;

    /// <summary>
    ///     Initializes a new instance of the <see cref="CancelRequestState" /> class.
    /// </summary>
    public CancelRequestState(
        CancelRequestSpecifier cancelRequestSpecifier,
        AsyncResult<CancelRequestResult> asyncResult)
    {
        this.Specifier = cancelRequestSpecifier;
        // This is the same AsyncResult object handed back to the caller of BeginCancelRequest, so
        // completing it here completes the caller's operation.
        this.Result = asyncResult;
    }

    /// <summary>
    ///     Gets or sets the cancel request specifier.
    /// </summary>
    public CancelRequestSpecifier Specifier
    {
        get => this.cancelRequestSpecifier;
        set => this.cancelRequestSpecifier = value;
    }

    /// <summary>
    ///     Gets or sets the cancel request asynchronous result.
    /// </summary>
    public AsyncResult<CancelRequestResult> Result
    {
        get => this.asyncResult;
        set => this.asyncResult = value;
    }
}
