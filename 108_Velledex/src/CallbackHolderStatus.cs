using System;

/// <summary>
/// Pairs a handler with the registered node it should be invoked with.
/// </summary>
internal class CallbackHolderStatus
{
    public Action<IRegisteredNode> Handler;

    public IRegisteredNode Payload;
}
