using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Specifiers;

/// <summary>
/// A command on its way through the request sender, with the async result its caller waits on.
/// </summary>
internal class CommandRequest
{
    private readonly SendCommandSpecifier _commandSpecifier;
    private readonly AsyncResult<Status> _asyncResult;

    public CommandRequest(SendCommandSpecifier commandSpecifier, AsyncResult<Status> asyncResult)
    {
        _commandSpecifier = commandSpecifier;
        _asyncResult = asyncResult;
    }

    public SendCommandSpecifier GetCommandSpecifier()
    {
        return _commandSpecifier;
    }

    public AsyncResult<Status> GetAsyncResult()
    {
        return _asyncResult;
    }
}
