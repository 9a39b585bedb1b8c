using System.Threading;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Fdi.Core
{
    /* Each requestor for a device of a non-interactive method shall create a call context.
     * This call context holds all information needed for handling the call (e.g. dependencies).
     * Each request for a device action shall be tied to a specific call context.
     * This interface supports handling of that call context.
     */
    public interface ICallContextManager
    {
        /// <summary>
        /// usage is given again on DestroyCallContext; every CreateCallContext should be matched by
        /// one DestroyCallContext.
        /// </summary>
        CallHandleContext CreateCallContext(IWorkspace workspace, CallContext context, string usage);

        /// <summary>
        /// Looks up a live context by its numeric handle.
        /// </summary>
        ICallContext GetCallContext(uint callHandle);

        /// <summary>
        /// Binds a dynamic variable to a call context; the bool reports whether it was added.
        /// </summary>
        bool AddDynamicVariable(IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, CallHandleContext callHandleContext);

        void DestroyCallContext(uint callHandle, string usage);

        /// <summary>
        /// Opens this manager's read call: a call context for reading from the workspace under the
        /// given call context. EndCall closes it.
        /// </summary>
        CallHandleContext GetReadContext(IWorkspace workspace, bool isInteractive, CallContext context);

        /// <summary>
        /// Cancels the read call opened by GetReadContext.
        /// </summary>
        CancellationTokenSource CallCancellationTokenSource { get; }

        /// <summary>
        /// Closes the read call opened by GetReadContext.
        /// </summary>
        void EndCall();
    }
}
