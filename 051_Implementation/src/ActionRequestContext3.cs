/*
 * Holds a callback, an opaque state object and a call context together, each exposed as a
 * read/write property with no checks or defaults.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

public class ActionRequestContext3
{
    private IActionRequestCallback _wrappedRequestCallback;
    private object _state;

    private CallContext _callContext;

    public IActionRequestCallback Callback { get => _wrappedRequestCallback; set => _wrappedRequestCallback = value; }
    public object State { get => _state; set => _state = value; }
    public CallContext Context { get => _callContext; set => _callContext = value; }
}
