/*
 * Carries one action request's target system id, call context, request callback and an untyped
 * payload. Values are passed to the constructor and stored through private setters, so once built
 * the object can only be read.
 */
#region Using directives.

using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

#endregion

public class ActionRequest4
{
    #region Fields.

    private SystemId systemId;

    private CallContext callContext;

    private IActionRequestCallback requestCallback;

    /// <summary>
    /// Object-typed, so code calling GetPayload must cast it to the expected type.
    /// </summary>
    private object payload;

    #endregion

    #region Constructors.

    public ActionRequest4(SystemId systemId, CallContext callContext, IActionRequestCallback requestCallback, object payload)
    {
        this.SetSystemId(systemId);
        this.SetCallContext(callContext);
        this.SetRequestCallback(requestCallback);
        this.SetPayload(payload);
    }

    #endregion

    #region Methods.

    public SystemId GetSystemId()
    {
        return this.systemId;
    }

    /// <summary>
    /// Private, so only the constructor sets these four values; no null checks are applied, and a
    /// null argument is stored and later returned as is.
    /// </summary>
    private void SetSystemId(SystemId value)
    {
        this.systemId = value;
    }

    public CallContext GetCallContext()
    {
        return this.callContext;
    }

    private void SetCallContext(CallContext value)
    {
        this.callContext = value;
    }

    public IActionRequestCallback GetRequestCallback()
    {
        return this.requestCallback;
    }

    private void SetRequestCallback(IActionRequestCallback value)
    {
        this.requestCallback = value;
    }

    public object GetPayload()
    {
        return this.payload;
    }

    private void SetPayload(object value)
    {
        this.payload = value;
    }

    #endregion
}
