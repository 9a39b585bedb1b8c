using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Interfaces
{
    /// <summary>
    /// This interface defines all of the edit mode behaviors associated with a specific workspace context within the configuration service.
    /// </summary>
    public interface IAccessControlNode : IEditableNode, ILockable, INode
    {
        /// <summary>
        /// A property to return the system id associated with this IMS server.
        /// </summary>
        /// <value>The system id.</value>
        SystemId SystemId { get; }

        /// <summary>
        /// Begins the enter edit mode.  This is an object Framework style option call.  It needs to be called first from
        /// the UI before and EndEnterEditMode call would be issued.
        /// </summary>
        /// <param name="callContext">The call context for this method call.</param>
        /// <param name="callback">A call back to invoke when the request is complete.</param>
        /// <param name="state">A state object - a marker for this context of asynchronous calls.</param>
        /// <returns>a test result indicating the success of the call.</returns>
        IAsyncResult BeginEnterEditMode(CallContext callContext, AsyncCallback callback, Object state);
        /// <summary>
        /// Ends the enter edit mode. This call needs to be issued after the BeginEnterEditMode call was issued.  This is an object Framework style
        /// call ending method.
        /// </summary>
        /// <param name="ar">The result of the begin method this call is the end method of.</param>
        /// <returns>a test result indicating the success of the call.</returns>
        Status EndEnterEditMode(IAsyncResult ar);
        /// <summary>
        /// Begins the exit edit mode.  This is an object Framework style option call.  It needs to be called first from
        /// the UI before and EndExitEditMode call would be issued.  This call asks for the configuration service to 
        /// exit the pending edit context/workspace without saving the changes and without commiting changes.  Basically
        /// this throws away all edits and exits edit mode.
        /// </summary>
        /// <param name="reason">Sets a message dictating the reason to exit edit mode.</param>
        /// <param name="callContext">The call context for this method call.</param>
        /// <param name="callback">A call back to invoke when the request is complete.</param>
        /// <param name="state">A state object - a marker for this context of asynchronous calls.</param>
        /// <returns>a test result indicating the success of the call.</returns>
        IAsyncResult BeginExitEditMode(String reason, CallContext callContext, AsyncCallback callback, Object state);
        /// <summary>
        /// Ends the exit edit mode. This call needs to be issued after the BeginExitEditMode call was issued.  This is an object Framework style
        /// call ending method.
        /// </summary>
        /// <param name="ar">The result of the begin method this call is the end method of.</param>
        /// <returns>the resulting view state of the exit call.</returns>
        CommitViewState EndExitEditMode(IAsyncResult ar);
        /// <summary>
        /// Begins the abort edit mode.  This is an object Framework style option call.  It needs to be called first from
        /// the UI before and EndAbortEditMode call would be issued.  This call asks for the configuration service to 
        /// put the service into a state of aborting the edit state.  This call fails all other outstanding write operations 
        /// that the configuration service is currently in the middle of.
        /// </summary>
        /// <param name="callContext">The call context for this method call.</param>
        /// <param name="callback">A call back to invoke when the request is complete.</param>
        /// <param name="state">A state object - a marker for this context of asynchronous calls.</param>
        /// <returns>a test result indicating the success of the call.</returns>
        IAsyncResult BeginAbortEditMode(CallContext callContext, AsyncCallback callback, Object state);
        /// <summary>
        /// Ends the abort edit mode. This call needs to be issued after the BeginAbortEditMode call was issued.  This is an object Framework style
        /// call ending method.
        /// </summary>
        /// <param name="ar">The result of the begin method this call is the end method of.</param>
        /// <returns>a test result indicating the success of the call.</returns>

        Status EndAbortEditMode(IAsyncResult ar);
        /// <summary>
        /// Begins the lock service method.  This is an object Framework style option call.  It needs to be called first from
        /// the UI before and EndLock call would be issued.  This call asks for the configuration service to 
        /// put the configuration service and internal Configuration Manager into an edit state of a locked
        /// state.  This guarantees non-overlapping writes between different client systems.
        /// </summary>
        /// <param name="callContext">The call context for this method call.</param>
        /// <param name="callback">A call back to invoke when the request is complete.</param>
        /// <param name="state">A state object - a marker for this context of asynchronous calls.</param>
        /// <returns>a test result indicating the success of the call.</returns>

        IAsyncResult BeginLock(CallContext callContext, AsyncCallback callback, Object state);
        /// <summary>
        /// Ends the lock. This call needs to be issued after the BeginLock call was issued.  This is an object Framework style
        /// call ending method.
        /// </summary>
        /// <param name="ar">The result of the begin method this call is the end method of.</param>
        /// <returns>a test result indicating the success of the call.</returns>
        Status EndLock(IAsyncResult ar);
        /// <summary>
        /// Begins the unlock service method.  This is an object Framework style option call.  It needs to be called first from
        /// the UI before and EndUnlock call would be issued.  This call asks for the configuration service to 
        /// put the configuration service and internal Configuration Manager into an edit state of a unlocked state.  This allows other
        /// client to easily obtain a lock because they are in the unlock edit state.
        /// </summary>
        /// <param name="callContext">The call context for this method call.</param>
        /// <param name="callback">A call back to invoke when the request is complete.</param>
        /// <param name="state">A state object - a marker for this context of asynchronous calls.</param>
        /// <returns>a test result indicating the success of the call.</returns>
        IAsyncResult BeginUnlock(CallContext callContext, AsyncCallback callback, Object state);
        /// <summary>
        /// Ends the unlock. This call needs to be issued after the BeginUnlock call was issued.  This is an object Framework style
        /// call ending method.
        /// </summary>
        /// <param name="ar">The result of the begin method this call is the end method of.</param>
        /// <returns>a test result indicating the success of the call.</returns>
        Status EndUnlock(IAsyncResult ar);
        /// <summary>
        /// Begins the BreakLock service method.  This is an object Framework style option call.  It needs to be called first from
        /// the UI before and EndBreakLock call would be issued.  This call asks for the configuration service to 
        /// get the current lock moved to the current client system regardless of the current locking state 
        /// of the service.  This allows sticky locks between client systems to be broken and have the current client
        /// system become the owner of the write lock on the configuration service.
        /// </summary>
        /// <param name="callContext">The call context for this method call.</param>
        /// <param name="callback">A call back to invoke when the request is complete.</param>
        /// <param name="state">A state object - a marker for this context of asynchronous calls.</param>
        /// <returns>a test result indicating the success of the call.</returns>
        IAsyncResult BeginBreakLock(CallContext callContext, AsyncCallback callback, Object state);
        /// <summary>
        /// Ends the break lock. This call needs to be issued after the BeginBreakLock call was issued.  This is an object Framework style
        /// call ending method.
        /// </summary>
        /// <param name="ar">The result of the begin method this call is the end method of.</param>
        /// <returns>a test result indicating the success of the call.</returns>
        Status EndBreakLock(IAsyncResult ar);
    }
}
