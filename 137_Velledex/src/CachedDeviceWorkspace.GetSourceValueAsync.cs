using System.Threading;
using System.Threading.Tasks;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Fdi.Core;

public partial class CachedDeviceWorkspace
{
    /// <summary>
    /// The task form of BeginGetSourceValue/EndGetSourceValue, read with the default read priority.
    /// An invalid item is not read: its task completes at once with a null result.
    /// </summary>
    public Task<GetSourceValueResult> GetSourceValueAsync(IdedValueItemReferenceIdentifier referenceIdentifier, bool isInvalid, CallHandleContext context, CancellationTokenSource cancellationTokenSource)
    {
        if (isInvalid)
        {
            return Task.FromResult<GetSourceValueResult>(null);
        }

        var completion = new TaskCompletionSource<GetSourceValueResult>();
        var registration = cancellationTokenSource.Token.Register(() => completion.TrySetCanceled());
        var specifier = new GetSourceValueSpecifier(GetView().SystemId, referenceIdentifier, configurationSettings.DefaultParameterReadPriority, context, true);
        BeginGetSourceValue(specifier, context, asyncResult =>
        {
            try
            {
                completion.TrySetResult(EndGetSourceValue(asyncResult));
            }
            catch (System.Exception exception)
            {
                completion.TrySetException(exception);
            }
            finally
            {
                registration.Dispose();
            }
        }, null);

        return completion.Task;
    }
}
