/*
 * Describes an action while it runs on a target device; its Finished event carries the action
 * itself as its value, so handlers can read its Result and Context.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Interfaces.Results;
using System;

/// <summary>
/// Represents an action while it is executed.
/// </summary>
public interface IRunningAction
{
    void Invoke();

    IAsyncResult PendingResult { get; }

    event EventHandler<ValueEventArgs<IRunningAction>> Finished;

    IResult Result { get; set; }

    SystemId Target { get; }

    CallContext Context { get; }

    bool IsCompleted { get; }
}
