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
			/// Each Build method below returns a result that carries only the given status, with
			/// its payload null or absent, so a caller can report a failure or cancellation without
			/// producing data.
			/// </summary>
			internal GetDdTemplateSetResult BuildGetDdTemplateSetResult(Status status_)
			{
				return new GetDdTemplateSetResult(status_, null);
			}

			#endregion GetDdTemplateSet

			#region GetDdTemplateByName

			internal GetDdTemplateByNameResult BuildGetDdTemplateByNameResult(Status status_)
			{
				return new GetDdTemplateByNameResult(status_, null);
			}

			#endregion GetDdTemplateByName

			#region GetActionSet

			internal GetActionSetResult BuildGetActionSetResult(Status status_)
			{
				return new GetActionSetResult(status_, null);
			}

			#endregion GetActionSet

			#region GetActionByName

			internal GetActionByNameResult BuildGetActionByNameResult(Status status_)
			{
				return new GetActionByNameResult(status_, null);
			}

			#endregion GetActionByName

			#region GetBlockSet

			internal GetBlockSetResult BuildGetBlockSetResult(Status status_)
			{
				return new GetBlockSetResult(status_, null);
			}

			#endregion GetBlockSet

			#region GetBlockByName

			internal GetBlockByNameResult BuildGetBlockByNameResult(Status status_)
			{
				return new GetBlockByNameResult(status_, null);
			}

			#endregion GetBlockByName

			#region GetValueAttributes
			internal GetValueAttributesResult BuildGetValueAttributesResult(Status status_)
			{
				return new GetValueAttributesResult(status_, null);
			}

			/// <summary>
			/// Reads the attribute name straight from the specifier; a null specifier throws
			/// NullReferenceException here.
			/// </summary>
			internal ValueAttributeNameEnum GetAttributeName(ValueAttributeSpecifier valueAttributeSpecifier)
			{
				return valueAttributeSpecifier.AttributeName;
			}
			#endregion GetValueAttributes

			#region GetParameterSet

			internal GetParameterSetResult BuildGetParameterSetResult(Status status_)
			{
				return new GetParameterSetResult(status_, null);
			}

			#endregion GetParameterSet

			#region GetParameterByName
			internal GetParameterByNameResult BuildGetParameterByNameResult(Status status_)
			{
				return new GetParameterByNameResult(status_, null);
			}
			#endregion GetParameterByName

			#region GetReferenceArraySet

			internal GetReferenceArraySetResult BuildGetReferenceArraySetResult(Status status_)
			{
				return new GetReferenceArraySetResult(status_, null);
			}

			#endregion GetReferenceArraySet

			#region GetReferenceArrayByName

			internal GetReferenceArrayByNameResult BuildGetReferenceArrayByNameResult(Status status_)
			{
				return new GetReferenceArrayByNameResult(status_, null);
			}

			#endregion GetReferenceArrayByName

			#region GetWriteAsOneSet

			internal GetWriteAsOneSetResult BuildGetWriteAsOneSetResult(Status status_)
			{
				return new GetWriteAsOneSetResult(status_, null);
			}

			#endregion GetWriteAsOneSet

			#region GetScanDeviceProgress
			internal GetScanDeviceProgressResult BuildGetScanDeviceProgressResult(Status status_)
			{
				return new GetScanDeviceProgressResult(status_, null);
			}
			#endregion GetScanDeviceProgress

			#region ScanDevice
			/// <summary>
			/// This result type takes only a status, so there is no payload to leave null.
			/// </summary>
			internal ScanDeviceResult BuildScanDeviceResult(Status status_)
			{
				return new ScanDeviceResult(status_);
			}
			#endregion ScanDevice

			#region GetModifiedVarList
			internal GetModifiedVarListResult BuildGetModifiedVarListResult(Status status_)
			{
				// The argument order is reversed here: the payload comes first and the status
				// second, so swapping them to match the neighbouring builders would not compile or
				// would bind the wrong way.
				return new GetModifiedVarListResult(null, status_);
			}
			#endregion GetModifiedVarList

			#region SendCommRequest
			internal SendCommRequestResult BuildSendCommRequestResult(Status status_)
			{
				return new SendCommRequestResult(status_, null);
			}
			#endregion SendCommRequest

			#region GetUnitRelationSet
			internal GetUnitRelationSetResult BuildGetUnitRelationSetResult(Status status_)
			{
				return new GetUnitRelationSetResult(status_, null);
			}
			#endregion GetUnitRelationSet

			#region GetRefreshRelationSet
			internal GetRefreshRelationSetResult BuildGetRefreshRelationSetResult(Status status_)
			{
				return new GetRefreshRelationSetResult(status_, null);
			}
			#endregion GetRefreshRelationSet

			#region GetCollectionSet
			internal GetCollectionSetResult BuildGetCollectionSetResult(Status status_)
			{
				return new GetCollectionSetResult(status_, null);
			}
			#endregion GetCollectionSet

			#region GetChild

			internal GetChildResult BuildGetChildResult(Status status_)
			{
				return new GetChildResult(status_, null);
			}

			/// <summary>
			/// Identical to BuildGetChildResult; both carry the status with a null payload.
			/// </summary>
			internal GetChildResult BuildGetChildAltResult(Status status_)
			{
				return new GetChildResult(status_, null);
			}

			internal GetChildResult BuildGetChildSecondResult(Status status_)
			{
				return new GetChildResult(status_, null);
			}

			#endregion GetChild

			#region GetCriticalParameters
			internal GetCriticalParametersResult BuildGetCriticalParametersResult(Status status_)
			{
				return new GetCriticalParametersResult(status_, null);
			}
			#endregion GetCriticalParameters

			#region GetParameterAncestor
			internal GetParameterAncestorResult BuildGetParameterAncestorResult(Status status_)
			{
				return new GetParameterAncestorResult(status_, null);
			}
			#endregion GetParameterAncestor

			#region ApplyDdTemplate
			internal ApplyDdTemplateResult BuildApplyDdTemplateResult(Status status_)
			{
				// Carries only the status; the constructor takes no payload.
				return new ApplyDdTemplateResult(status_);
			}
			#endregion ApplyDdTemplate

			#region GetValue
			internal GetValueResult BuildGetValueResult(Status status_)
			{
				return new GetValueResult(status_, null);
			}

			/// <summary>
			/// Same result as BuildGetValueResult: the status with a null value.
			/// </summary>
			internal GetValueResult BuildGetValueNullResult(Status status_)
			{
				return new GetValueResult(status_, null);
			}
			#endregion GetValue

			#region SetValue
			internal SetValueResult BuildSetValueResult(Status status_)
			{
				return new SetValueResult(status_);
			}

			/// <summary>
			/// Same result as BuildSetValueResult, which carries only the status.
			/// </summary>
			internal SetValueResult BuildSetValueAltResult(Status status_)
			{
				return new SetValueResult(status_);
			}
			#endregion SetValue

			#region InvokeAction
			/// <summary>
			/// A default-constructed ActionId stands in for the action identifier, since no action
			/// was started; callers should rely on the status, not on this id, to tell whether
			/// anything is running.
			/// </summary>
			internal InvokeActionResult BuildInvokeActionResult(Status status_)
			{
				return new InvokeActionResult( new ActionId(), status_ );
			}
			#endregion InvokeAction

			#region CancelAction
			internal CancelActionResult BuildCancelActionResult(Status status_)
			{
				return new CancelActionResult(status_);
			}
			#endregion CancelAction

			#region GetTopLevelMenuByName
			internal GetTopLevelMenuByNameResult BuildGetTopLevelMenuByNameResult(Status status_)
			{
				return new GetTopLevelMenuByNameResult(status_, null);
			}
			#endregion GetTopLevelMenuByName

			#region Subscribe
			/// <summary>
			/// All eight subscribe builders produce the same object, holding only the status set
			/// through the initializer; every other member keeps its default value.
			/// </summary>
			internal SubscribeResult BuildSubscribeResult1(Status status_)
			{
				return new SubscribeResult {Status = status_};
			}

			internal SubscribeResult BuildSubscribeResult2(Status status_)
			{
				return new SubscribeResult {Status = status_};
			}

			internal SubscribeResult BuildSubscribeResult3(Status status_)
			{
				return new SubscribeResult {Status = status_};
			}

			internal SubscribeResult BuildSubscribeResult4(Status status_)
			{
				return new SubscribeResult {Status = status_};
			}

			internal SubscribeResult BuildSubscribeResult5(Status status_)
			{
				return new SubscribeResult {Status = status_};
			}

			internal SubscribeResult BuildSubscribeResult6(Status status_)
			{
				return new SubscribeResult {Status = status_};
			}

			internal SubscribeResult BuildSubscribeResult7(Status status_)
			{
				return new SubscribeResult {Status = status_};
			}

			internal SubscribeResult BuildSubscribeResult8(Status status_)
			{
				return new SubscribeResult {Status = status_};
			}

			internal UnsubscribeResult BuildUnsubscribeResult(Status status_)
			{
				return new UnsubscribeResult {Status = status_};
			}

			#endregion Subscribe

			#region CommitChanges
			/// <summary>
			/// Unlike the other builders, the per-variable list here is an empty list, not null, so
			/// callers can enumerate it without a null check even when the commit failed.
			/// </summary>
			internal CommitChangesResult BuildCommitChangesResult(Status status_)
			{
				return new CommitChangesResult(status_, new List<CommitVariableResult>());
			}

			#endregion CommitChanges

			#region DiscardChanges
			internal DiscardChangesResult BuildDiscardChangesResult(Status status_)
			{
				return new DiscardChangesResult(status_);
			}

			#endregion DiscardChanges

			#region TransferConfig
			internal TransferConfigResult BuildTransferConfigResult(Status status_)
			{
				return new TransferConfigResult(status_, null);
			}

			#endregion TransferConfig
		}
	}
}
