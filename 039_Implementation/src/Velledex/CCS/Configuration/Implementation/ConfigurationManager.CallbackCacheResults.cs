/*
 * Builds result objects that carry only a status for the configuration manager's operations. Each
 * Build method takes a Status and wraps it in that operation's result type, leaving the payload
 * empty. Most result types take the status first and a payload argument passed as null. A few take
 * the status alone, one takes the payload first, subscription results are filled through an object
 * initializer, and the commit result gets an empty list. The methods keep no state and share none,
 * so they can be called in any order and any number of times, and each call returns a new object.
 */
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using System.Collections.Generic;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Implementation
{
	public partial class ConfigurationManager : IConfigurationManager
	{
		private sealed partial class CallbackCache
		{
			#region GetDdTemplateSet

			/// <summary>
			/// Passes null as the template set, so the result holds the given status and no data;
			/// anything reading the set must check the status first. The set and by-name builders
			/// that follow use the same status-plus-null pattern.
			/// </summary>
			internal GetDdTemplateSetResult BuildGetDdTemplateSetResult(Status status)
			{
				return new GetDdTemplateSetResult(status, null);
			}

			#endregion GetDdTemplateSet

			#region GetDdTemplateByName

			internal GetDdTemplateByNameResult BuildGetDdTemplateByNameResult(Status status)
			{
				return new GetDdTemplateByNameResult(status, null);
			}

			#endregion GetDdTemplateByName

			#region GetActionSet

			internal GetActionSetResult BuildGetActionSetResult(Status status)
			{
				return new GetActionSetResult(status, null);
			}

			#endregion GetActionSet

			#region GetActionByName

			internal GetActionByNameResult BuildGetActionByNameResult(Status status)
			{
				return new GetActionByNameResult(status, null);
			}

			#endregion GetActionByName

			#region GetBlockSet

			internal GetBlockSetResult BuildGetBlockSetResult(Status status)
			{
				return new GetBlockSetResult(status, null);
			}

			#endregion GetBlockSet

			#region GetBlockByName

			internal GetBlockByNameResult BuildGetBlockByNameResult(Status status)
			{
				return new GetBlockByNameResult(status, null);
			}

			#endregion GetBlockByName

			#region GetValueAttributes
			internal GetValueAttributesResult BuildGetValueAttributesResult(Status status)
			{
				return new GetValueAttributesResult(status, null);
			}

			/// <summary>
			/// Returns the specifier's AttributeName as it is, with no lookup or validation of its
			/// own.
			/// </summary>
			internal ValueAttributeNameEnum GetAttributeName(ValueAttributeSpecifier valueAttributeSpecifier)
			{
				return valueAttributeSpecifier.AttributeName;
			}
			#endregion GetValueAttributes

			#region GetParameterSet

			internal GetParameterSetResult BuildGetParameterSetResult(Status status)
			{
				return new GetParameterSetResult(status, null);
			}

			#endregion GetParameterSet

			#region GetParameterByName
			internal GetParameterByNameResult BuildGetParameterByNameResult(Status status)
			{
				return new GetParameterByNameResult(status, null);
			}
			#endregion GetParameterByName

			#region GetReferenceArraySet

			internal GetReferenceArraySetResult BuildGetReferenceArraySetResult(Status status)
			{
				return new GetReferenceArraySetResult(status, null);
			}

			#endregion GetReferenceArraySet

			#region GetReferenceArrayByName

			internal GetReferenceArrayByNameResult BuildGetReferenceArrayByNameResult(Status status)
			{
				return new GetReferenceArrayByNameResult(status, null);
			}

			#endregion GetReferenceArrayByName

			#region GetWriteAsOneSet

			internal GetWriteAsOneSetResult BuildGetWriteAsOneSetResult(Status status)
			{
				return new GetWriteAsOneSetResult(status, null);
			}

			#endregion GetWriteAsOneSet

			#region GetScanDeviceProgress
			internal GetScanDeviceProgressResult BuildGetScanDeviceProgressResult(Status status)
			{
				return new GetScanDeviceProgressResult(status, null);
			}
			#endregion GetScanDeviceProgress

			#region ScanDevice
			/// <summary>
			/// ScanDeviceResult takes only a status, so there is no payload to set to null, unlike
			/// the progress result above.
			/// </summary>
			internal ScanDeviceResult BuildScanDeviceResult(Status status)
			{
				return new ScanDeviceResult(status);
			}
			#endregion ScanDevice

			#region GetModifiedVarList
			/// <summary>
			/// The argument order is reversed compared with the other builders: the null payload
			/// comes first and the status second, matching this constructor's parameter list. Keep
			/// this order when editing.
			/// </summary>
			internal GetModifiedVarListResult BuildGetModifiedVarListResult(Status status)
			{
				return new GetModifiedVarListResult(null, status);
			}
			#endregion GetModifiedVarList

			#region SendCommRequest
			internal SendCommRequestResult BuildSendCommRequestResult(Status status)
			{
				return new SendCommRequestResult(status, null);
			}
			#endregion SendCommRequest

			#region GetUnitRelationSet
			internal GetUnitRelationSetResult BuildGetUnitRelationSetResult(Status status)
			{
				return new GetUnitRelationSetResult(status, null);
			}
			#endregion GetUnitRelationSet

			#region GetRefreshRelationSet
			internal GetRefreshRelationSetResult BuildGetRefreshRelationSetResult(Status status)
			{
				return new GetRefreshRelationSetResult(status, null);
			}
			#endregion GetRefreshRelationSet

			#region GetCollectionSet
			internal GetCollectionSetResult BuildGetCollectionSetResult(Status status)
			{
				return new GetCollectionSetResult(status, null);
			}
			#endregion GetCollectionSet

			#region GetChild

			internal GetChildResult BuildGetChildResult(Status status)
			{
				return new GetChildResult(status, null);
			}

			/// <summary>
			/// Builds the same result as BuildGetChildResult: the same type, the given status and a
			/// null payload. Because the two are separate methods, changing one does not change the
			/// other.
			/// </summary>
			internal GetChildResult BuildGetChildAltResult(Status status)
			{
				return new GetChildResult(status, null);
			}

			/// <summary>
			/// Also identical in body to the two GetChild builders above.
			/// </summary>
			internal GetChildResult BuildGetChildSecondResult(Status status)
			{
				return new GetChildResult(status, null);
			}

			#endregion GetChild

			#region GetCriticalParameters
			internal GetCriticalParametersResult BuildGetCriticalParametersResult(Status status)
			{
				return new GetCriticalParametersResult(status, null);
			}
			#endregion GetCriticalParameters

			#region GetParameterAncestor
			internal GetParameterAncestorResult BuildGetParameterAncestorResult(Status status)
			{
				return new GetParameterAncestorResult(status, null);
			}
			#endregion GetParameterAncestor

			#region ApplyDdTemplate
			/// <summary>
			/// ApplyDdTemplateResult takes only the status, so there is no payload argument.
			/// </summary>
			internal ApplyDdTemplateResult BuildApplyDdTemplateResult(Status status)
			{
				return new ApplyDdTemplateResult(status);
			}
			#endregion ApplyDdTemplate

			#region GetValue
			internal GetValueResult BuildGetValueResult(Status status)
			{
				return new GetValueResult(status, null);
			}

			/// <summary>
			/// Despite its different name, this produces the same thing as BuildGetValueResult: the
			/// status with a null value.
			/// </summary>
			internal GetValueResult BuildGetValueNullResult(Status status)
			{
				return new GetValueResult(status, null);
			}
			#endregion GetValue

			#region SetValue
			internal SetValueResult BuildSetValueResult(Status status)
			{
				return new SetValueResult(status);
			}

			/// <summary>
			/// Same body as BuildSetValueResult; SetValueResult is built from the status alone.
			/// </summary>
			internal SetValueResult BuildSetValueAltResult(Status status)
			{
				return new SetValueResult(status);
			}
			#endregion SetValue

			#region InvokeAction
			internal InvokeActionResult BuildInvokeActionResult(Status status)
			{
				// The action identifier is a newly constructed ActionId and is not derived from
				// any input to this method. Only the status comes from the caller.
				return new InvokeActionResult( new ActionId(), status );
			}
			#endregion InvokeAction

			#region CancelAction
			internal CancelActionResult BuildCancelActionResult(Status status)
			{
				// CancelActionResult holds only the status.
				return new CancelActionResult(status);
			}
			#endregion CancelAction

			#region GetTopLevelMenuByName
			internal GetTopLevelMenuByNameResult BuildGetTopLevelMenuByNameResult(Status status)
			{
				return new GetTopLevelMenuByNameResult(status, null);
			}
			#endregion GetTopLevelMenuByName

			#region Subscribe
			/// <summary>
			/// Uses the parameterless constructor and sets only Status through the initializer, so
			/// every other member of the result keeps its default value. All eight numbered
			/// subscribe builders have this same body.
			/// </summary>
			internal SubscribeResult BuildSubscribeResult1(Status status)
			{
				return new SubscribeResult {Status = status};
			}

			internal SubscribeResult BuildSubscribeResult2(Status status)
			{
				return new SubscribeResult {Status = status};
			}

			internal SubscribeResult BuildSubscribeResult3(Status status)
			{
				return new SubscribeResult {Status = status};
			}

			internal SubscribeResult BuildSubscribeResult4(Status status)
			{
				return new SubscribeResult {Status = status};
			}

			internal SubscribeResult BuildSubscribeResult5(Status status)
			{
				return new SubscribeResult {Status = status};
			}

			internal SubscribeResult BuildSubscribeResult6(Status status)
			{
				return new SubscribeResult {Status = status};
			}

			internal SubscribeResult BuildSubscribeResult7(Status status)
			{
				return new SubscribeResult {Status = status};
			}

			internal SubscribeResult BuildSubscribeResult8(Status status)
			{
				return new SubscribeResult {Status = status};
			}

			/// <summary>
			/// Follows the same initializer pattern as the subscribe builders and sets only Status.
			/// </summary>
			internal UnsubscribeResult BuildUnsubscribeResult(Status status)
			{
				return new UnsubscribeResult {Status = status};
			}

			#endregion Subscribe

			#region CommitChanges
			/// <summary>
			/// Passes an empty list of per-variable results instead of null. Code that enumerates
			/// them sees zero entries rather than hitting a null reference.
			/// </summary>
			internal CommitChangesResult BuildCommitChangesResult(Status status)
			{
				return new CommitChangesResult(status, new List<CommitVariableResult>());
			}

			#endregion CommitChanges

			#region DiscardChanges
			internal DiscardChangesResult BuildDiscardChangesResult(Status status)
			{
				// DiscardChangesResult holds only the status.
				return new DiscardChangesResult(status);
			}

			#endregion DiscardChanges

			#region TransferConfig
			internal TransferConfigResult BuildTransferConfigResult(Status status)
			{
				// Like most builders above, this one puts the status first and passes a null
				// payload.
				return new TransferConfigResult(status, null);
			}

			#endregion TransferConfig
		}
	}
}
