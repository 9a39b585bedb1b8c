/*
 * Declares an asynchronous Begin/End pair that invokes an action on the device identified by a
 * SystemId and returns a typed result.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Interfaces.Results;
using System;

/// <summary>
/// Invokes actions on a device.
/// </summary>
public interface IActionInvoker
{
    /// <summary>
    /// TAction must be a reference type implementing IRunningAction, and TResult an IResult with a
    /// parameterless constructor.
    /// </summary>
    IAsyncResult BeginInvokeAction<TSpecifier, TAction, TResult>(SystemId systemId, CallContext context, TSpecifier specifier, AsyncCallback callback, object state)
        where TAction : class, IRunningAction
        where TResult : class, IResult, new();

    TResult EndInvokeAction<TResult>(IAsyncResult asyncResult);
}
