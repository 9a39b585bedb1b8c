using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Implementation;

/// <summary>
/// A technology independent implementation of Ccs.Configuration.Interfaces.IConfigurationManager.
/// </summary>
/// <remarks>
/// Must be in Ccs.Interfaces.Configuration object model (not technology) so that scripting interfaces can use it.
/// </remarks>
public partial class ConfigurationManager : IConfigurationManager, IDisposable
{
	#region Async methods

	#region BeginGetBlockByName/EndGetBlockByName
	
	/// <summary>
	/// This function retrieves the CCS representation of an FDI block specified by object
	/// reference.  This API is an object oriented version of GetBlockCcsByName. 
	/// To get workspace handle which is same for all sessions, "GetWorkspaceHandle(WorkspaceId.Device)" is used.
	/// </summary>
	public IAsyncResult BeginGetBlockByName(GetBlockByNameSpecifier blockReferenceSpecifier, AsyncCallback callback, object state)
	{
		// The View handle is fetched here instead of being read from the specifier, so block
		// lookups always run against the View workspace whatever workspace the caller holds.
		return BeginExecuteWithHandle<GetBlockByNameSpecifier, GetBlockByNameResult>(blockReferenceSpecifier, 
		                                                                  workspaceDirector.GetWorkspaceHandle(WorkspaceId.Device),
		                                                                  callback, state, callbackCache.BuildGetBlockByNameResult, GetBlockByName,
		                                                                  "GetBlockByName", 
		                                                                  string.Format("{0}, RefId [{1}]", 
		                                                                                blockReferenceSpecifier.BlockName,
		                                                                                blockReferenceSpecifier.ParentReferenceIdentifier.ToFullString()));
	}

	/// <summary>
	/// Handles end of async operation.
	/// </summary>
	public GetBlockByNameResult EndGetBlockByName(IAsyncResult asyncResult)
	{
		// EndExecute is typed by the result, so each End method must be paired with the Begin
		// method that registered that result type.
		return EndExecute<GetBlockByNameResult>(asyncResult);
	}
	#endregion BeginGetBlockByName/EndGetBlockByName

	#region BeginCommit/EndCommit
	/// <summary>
	/// This function should commit all the field device configuration changes that have been pending.  After a
	/// commit either successful or not, any changes pending to the device won't be available.  This call must
	/// be called on the writeable image and all items under the dd item reference must be pending change.
	/// </summary>
	public IAsyncResult BeginCommitChanges(CommitChangesSpecifier commitChangesSpecifier, AsyncCallback callback, object state)
	{
		// Commit always targets the Pending workspace, because the changes it applies live only
		// there; the specifier carries no workspace of its own.
		return BeginExecuteWithHandle<CommitChangesSpecifier, CommitChangesResult>(commitChangesSpecifier, 
		                                                                workspaceDirector.GetWorkspaceHandle(WorkspaceId.Edit),
		                                                                callback, state, callbackCache.BuildCommitChangesResult, CommitChanges2,
		                                                                "CommitChanges", "");
	}

	/// <summary>
	/// Handles end of async operation.
	/// </summary>
	public CommitChangesResult EndCommitChanges(IAsyncResult asyncResult)
	{
		return EndExecute<CommitChangesResult>(asyncResult);
	}
	#endregion

	#region BeginDiscardChanges/EndDiscardChanges
	/// <summary>
	/// This function should discard all the field device configuration changes that have been pending.  
	/// After a discard changes all pending changes are discarded. This call must be called on the 
	/// writeable image.
	/// </summary>
	public IAsyncResult BeginDiscardChanges(DiscardChangesSpecifier spec, AsyncCallback callback, object state)
	{
		// Discard uses the same Pending handle as commit, so both act on the same set of pending
		// changes.
		return BeginExecuteWithHandle<DiscardChangesSpecifier, DiscardChangesResult>(spec, 
		                                                                  workspaceDirector.GetWorkspaceHandle(WorkspaceId.Edit),
		                                                                  callback, state, callbackCache.BuildDiscardChangesResult, DiscardChanges2,
		                                                                  "DiscardChanges", "");
	}

	/// <summary>
	/// Handles end of async operation.
	/// </summary>
	public DiscardChangesResult EndDiscardChanges(IAsyncResult asyncResult)
	{
		return EndExecute<DiscardChangesResult>(asyncResult);
	}
	#endregion

	#region BeginInvokeAction/EndInvokeAction
	/// <summary>
	/// Invokes an action with the specified action reference and information.
	/// </summary>
	public IAsyncResult BeginInvokeAction(InvokeActionSpecifier invokeActionSpecifier, AsyncCallback callback, object state)
	{
		// The workspace object is resolved from the caller's handle before the call starts, and an
		// invalid handle fails at this point rather than inside the operation.
		var invokeActionCaller = new InvokeActionCaller { Owner = this, Specifier = invokeActionSpecifier };
		return BeginExecuteInWorkspace<InvokeActionSpecifier, InvokeActionResult>(invokeActionSpecifier, workspaceDirector.GetWorkspace(invokeActionSpecifier.WorkspaceHandle), callback, state, callbackCache.BuildInvokeActionResult,
		                                                    invokeActionCaller.BeginInvokeAction2,
		                                                    invokeActionCaller.EndInvokeAction2,
		                                                    "InvokeAction", 
		                                                    String.Format("{0}",
		                                                                  invokeActionSpecifier.ReferenceIdentifier.ToFullString()));
	}

	/// <summary>
	/// Handles end of async operation.
	/// </summary>
	public InvokeActionResult EndInvokeAction(IAsyncResult asyncResult)
	{
		return EndExecute<InvokeActionResult>(asyncResult);
	}
	#endregion

	#region BeginApplyDdTemplate/EndApplyDdTemplate
	/// <summary>
	/// Applies a DD template to the item with the specified reference.
	/// </summary>
	public IAsyncResult BeginApplyDdTemplate(ApplyDdTemplateSpecifier applyDdTemplateSpecifier, AsyncCallback callback, object state)
	{	
		// Templates are always applied in the Pending workspace, so their effect stays pending
		// until CommitChanges or DiscardChanges.
		var applyDdTemplateCaller = new ApplyDdTemplateCaller { Owner = this, Specifier = applyDdTemplateSpecifier };
		return BeginExecuteWithHandle<ApplyDdTemplateSpecifier, ApplyDdTemplateResult>(applyDdTemplateSpecifier, 
		                                                                    workspaceDirector.GetWorkspaceHandle(WorkspaceId.Edit),
		                                                                    callback, state, callbackCache.BuildApplyDdTemplateResult,
		                                                                    applyDdTemplateCaller.ApplyDdTemplate,
		                                                                    "ApplyDdTemplate", 
		                                                                    string.Format("RefId [{0}]", 
		                                                                                  applyDdTemplateSpecifier.ReferenceIdentifier.ToFullString()));
	}

	/// <summary>
	/// Handles end of async operation.
	/// </summary>
	public ApplyDdTemplateResult EndApplyDdTemplate(IAsyncResult asyncResult)
	{
		return EndExecute<ApplyDdTemplateResult>(asyncResult);
	}
	#endregion

	#region BeginCancelAction
	/// <summary>
	/// Cancel an action that is currently being in progress.
	/// </summary>
	public IAsyncResult BeginCancelAction(CancelActionSpecifier cancelActionSpecifier, AsyncCallback callback, object state)
	{
		// Cancellation runs against the Device workspace, which always exists (a method's own
		// workspace exists only while it runs); the running action is found only by its RunningActionId.
		return BeginExecuteWithHandle<CancelActionSpecifier, CancelActionResult>(cancelActionSpecifier, workspaceDirector.GetWorkspaceHandle(WorkspaceId.Device), 
		                                                              callback, state, callbackCache.BuildCancelActionResult, CancelAction,
		                                                              "CancelAction", 
		                                                              String.Format("{0}",
		                                                                            cancelActionSpecifier.RunningActionId.ActionIdString));
	}

	/// <summary>
	/// Handles end of async operation.
	/// </summary>
	public CancelActionResult EndCancelAction(IAsyncResult asyncResult)
	{
		return EndExecute<CancelActionResult>(asyncResult);
	}
	#endregion

	#region BeginGetChild/EndGetChild
	
	/// <summary>
	/// Gets a child from within a ddItem.
	/// </summary>
	public IAsyncResult BeginGetChildByName(GetChildByNameSpecifier nameSpecifier, AsyncCallback callback, object state)
	{
	    // Child lookups use the caller's own workspace handle, so the same reference can resolve
	    // differently in View and Pending.
	    return BeginExecuteWithHandle<GetChildByNameSpecifier, GetChildResult>(nameSpecifier, nameSpecifier.WorkspaceHandle, 
		                                                                callback, state, callbackCache.BuildGetChildResult, GetChildByName,
		                                                                "GetChildByName", 
		                                                                string.Format("{0}, RefId [{1}]", 
		                                                                              nameSpecifier.Name,
		                                                                              nameSpecifier.DdItemReferenceIdentifier.ToFullString()));
	}

	/// <summary>
	/// Handles end of async operation.
	/// </summary>
	public GetChildResult EndGetChildByName(IAsyncResult asyncResult)
	{
		return EndExecute<GetChildResult>(asyncResult);
	}
	#endregion

	#region BeginGetChildByAttributeKeyword/EndGetChildByAttributeKeyword
	/// <summary>
	/// Gets a child from within a ddItem.
	/// </summary>
	public IAsyncResult BeginGetChildByAttributeKeyword(GetChildByAttributeKeywordSpecifier nameSpecifier, AsyncCallback callback, object state)
	{
		return BeginExecuteWithHandle<GetChildByAttributeKeywordSpecifier, GetChildResult>(nameSpecifier, nameSpecifier.WorkspaceHandle, 
		                                                                              callback, state, callbackCache.BuildGetChildAltResult, GetChildByAttributeKeyword,
		                                                                              "GetChildByAttributeKeyword", 
		                                                                              string.Format("{0}, RefId [{1}]", 
		                                                                                            nameSpecifier.AttributeKeyword,
		                                                                                            nameSpecifier.DdItemReferenceIdentifier.ToFullString()));
	}

	/// <summary>
	/// Handles end of async operation.
	/// </summary>
	public GetChildResult EndGetChildByAttributeKeyword(IAsyncResult asyncResult)
	{
		return EndExecute<GetChildResult>(asyncResult);
	}
	#endregion

	#region BeginGetValue/EndGetValue

	/// <summary>
	/// Gets the value of the variable with the specified name.
	/// </summary>
	public IAsyncResult BeginGetValue(GetValueSpecifier valueSpecifier, AsyncCallback callback, object state)
	{
		// Unlike the WithHandle variants, value reads pass separate Begin and End steps, because
		// reading a scaled value is itself asynchronous.
		return BeginExecuteInWorkspace<GetValueSpecifier, GetValueResult>(valueSpecifier, workspaceDirector.GetWorkspace(valueSpecifier.WorkspaceHandle), 
		                                                      callback, state, callbackCache.BuildGetValueResult, BeginGetScaledValue, EndGetScaledValue,
		                                                      "GetValue", 
		                                                      String.Format("{0}, {1}",
		                                                                    valueSpecifier.DdItemReferenceIdentifier.ToFullString(),
		                                                                    valueSpecifier.WorkspaceHandle.WorkspaceId));
	}

	/// <summary>
	/// Handles end of async operation.
	/// </summary>
	public GetValueResult EndGetValue(IAsyncResult asyncResult)
	{
		return EndExecute<GetValueResult>(asyncResult);
	}
	#endregion

	#region BeginScanDevice, EndScanDevice
	
	/// <summary>
	/// This function is invoked by the client to read sensor version and firmware version of the device
	/// and detect if any changes in fwdd exists.
	/// </summary>
	public IAsyncResult BeginScanDevice(ScanDeviceSpecifier spec, AsyncCallback callback, object state)
	{
		// The View handle is fetched separately and then turned into a workspace, because
		// BeginExecuteInWorkspace takes the workspace object and not the handle.
		var viewHandle = workspaceDirector.GetWorkspaceHandle(WorkspaceId.Device);

		return BeginExecuteInWorkspace<ScanDeviceSpecifier, ScanDeviceResult>(spec, workspaceDirector.GetWorkspace(viewHandle),
		                                                                callback, state, callbackCache.BuildScanDeviceResult, BeginScanDevice2, EndScanDevice2,
		                                                                "ScanDevice", 
		                                                                "");
	}

	/// <summary>
	/// Handles end of async operation.
	/// </summary>
	public ScanDeviceResult EndScanDevice(IAsyncResult ar)
	{
		return EndExecute<ScanDeviceResult>(ar);
	}
	#endregion

	#region BeginGetUnscaledValue/EndGetUnscaledValue
	
	/// <summary>
	/// Gets the unscaled value of the variable with the specified name.
	/// This method is faster compared to GetValue because scaling is not applied.
	/// </summary>
	public IAsyncResult BeginGetUnscaledValue(GetValueSpecifier valueSpecifier, AsyncCallback callback, object state)
	{
		// This method uses the same specifier and result types as GetValue and differs only in the
		// Begin and End steps it passes.
		return BeginExecuteInWorkspace<GetValueSpecifier, GetValueResult>(valueSpecifier, workspaceDirector.GetWorkspace(valueSpecifier.WorkspaceHandle), 
		                                                      callback, state, callbackCache.BuildGetValueNullResult, BeginGetUnscaledValue2, EndGetUnscaledValue2,
		                                                      "GetUnscaledValue", 
		                                                      String.Format("{0}, {1}",
		                                                                    valueSpecifier.DdItemReferenceIdentifier.ToFullString(),
		                                                                    valueSpecifier.WorkspaceHandle.WorkspaceId));
	}

	/// <summary>
	/// Handles end of async operation.
	/// </summary>
	public GetValueResult EndGetUnscaledValue(IAsyncResult asyncResult)
	{
		return EndExecute<GetValueResult>(asyncResult);
	}
	#endregion

	#region BeginSetValue/EndSetValue
	
	/// <summary>
	/// Sets the value of the variable with the specified name.
	/// Is only supposed to be applied to the Scaled/Derived container!
	/// </summary>
	public IAsyncResult BeginSetValue(SetValueSpecifier valueSpecifier, AsyncCallback callback, object state)
	{
		// The workspace comes from the specifier, so nothing here checks that it is the scaled or
		// derived container; that rule rests with the caller.
		return BeginExecuteWithHandle<SetValueSpecifier, SetValueResult>(valueSpecifier, valueSpecifier.WorkspaceHandle, 
		                                                      callback, state, callbackCache.BuildSetValueResult, SetScaledValue,
		                                                      "SetScaledValue", string.Format("{0}, RefId [{1}]",
		                                                                                      valueSpecifier.Value,
		                                                                                      valueSpecifier.ReferenceIdentifier.ToFullString()));
	}

	/// <summary>
	/// Handles end of async operation.
	/// </summary>
	public SetValueResult EndSetValue(IAsyncResult asyncResult)
	{
		return EndExecute<SetValueResult>(asyncResult);
	}
	#endregion

	#endregion AsyncMethods

	#region Private helper methods

	#region CompletePending
	
	/// <summary>
	/// Completes the pending asynchronous call of the given specifier with the given result.
	/// </summary>
	private void CompletePending<T>(ISpecifier specifier, T result)
	{
		// The result is taken out of the dictionary under the lock but completed after the lock is
		// released, so callbacks run by SetAsCompleted cannot deadlock on pendingResults or
		// re-enter it while it is held.
		AsyncResult<T> asyncResult = null;
		lock ( pendingResults )
		{
			// A specifier with no pending entry is ignored, so completing twice or completing an
			// unknown specifier is a no-op rather than an error.
			if ( pendingResults.ContainsKey(specifier) )
			{
				// The entry is keyed only by specifier, so a pending call registered with a
				// different result type fails the cast and is reported here instead of being
				// completed with the wrong type.
				asyncResult = pendingResults[specifier] as AsyncResult<T>;
				if ( asyncResult == null )
				{
					// On a type mismatch the entry stays in pendingResults, because the throw
					// happens before Remove, and the caller of that pending call is never
					// completed by this method.
					throw new ArgumentException("asyncResult");
				}
				// The entry is removed before completion so a later completion for the same
				// specifier finds nothing, and each pending call is completed at most once.
				pendingResults.Remove(specifier);
			}
		}

		if ( asyncResult != null )
		{
			// The false flag marks the call as not completed synchronously, since it finishes on
			// whatever thread delivers the result rather than on the Begin caller's thread.
			asyncResult.SetAsCompleted(result, null, false);
		}
	}
	#endregion

	#endregion
}
