using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Contains the operation and the call context of a request.
/// </summary>
public interface IRequestContext
{
    /// <summary>
    /// Gets the type of operation being performed.
    /// </summary>
    RequestOperation Operation { get; }

    /// <summary>
    /// Gets the call-handle context.
    /// </summary>
    CallHandleContext CallContext { get; }
}
