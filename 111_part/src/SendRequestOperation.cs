/*
 * Pairs a request specifier with the pending asynchronous result awaiting its SendRequestResult.
 * The specifier is typed as SpecifierBase, so any specifier deriving from it can be held.
 */
using Velledex.CCS.Common.Async;
using Velledex.CCS.Communication.Interfaces;

namespace Velledex.CCS.Communication.Implementation;

internal class SendRequestOperation
{
    private SpecifierBase _spec;
    private AsyncResult<SendRequestResult> _asyncResult;

    public SpecifierBase GetBaseSpecifier()
    {
        return this._spec;
    }

    /// <summary>
    /// This is protected, so after construction only this class or a subclass can swap the
    /// specifier, while outside code can only read it.
    /// </summary>
    protected void SetBaseSpecifier(SpecifierBase specifier)
    {
        this._spec = specifier;
    }

    public AsyncResult<SendRequestResult> GetPendingResult()
    {
        return this._asyncResult;
    }

    protected void SetPendingResult(AsyncResult<SendRequestResult> asyncResult)
    {
        this._asyncResult = asyncResult;
    }

    public SendRequestOperation(SpecifierBase specifier, AsyncResult<SendRequestResult> asyncResult)
    {
        this.SetBaseSpecifier(specifier);
        this.SetPendingResult(asyncResult);
    }
}
