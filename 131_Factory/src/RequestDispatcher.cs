using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Implementation.Actions;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Framework.Core.Subscription;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Velledex.CCS.Communication.LockingManager.Interfaces;
using Velledex.CCS.Communication.Interfaces;

/// <summary>
/// Maps each operation type to a factory that builds that operation from a request. The table is
/// filled once in the constructor and only read afterwards.
/// </summary>
public class RequestDispatcher : DispatcherBase
{
	private readonly Dictionary<Type, Func<ISubscriptionManager, IAddressSpace, object, IAsyncResult, AsyncOperation>> requestProcessorMap;

	private IAddressSpace addressSpace;

	public IAddressSpace GetAddressSpace()
	{
		return this.addressSpace;
	}

	public void SetAddressSpace(IAddressSpace value)
	{
		this.addressSpace = value;
	}
	
	private ISubscriptionManager subscriptionManager;

	public ISubscriptionManager GetSubscriptionManager()
	{
		return this.subscriptionManager;
	}

	public void SetSubscriptionManager(ISubscriptionManager value)
	{
		this.subscriptionManager = value;
	}
	
	public RequestDispatcher(
		OperationContext context,
		ILogger logger,
		IConfigurationSettings configurationSettings,
		DeviceRegistry deviceRegistry,
		DataSource profileCache,
		IUnsolicitedUiDeviceActionManager unsolicitedUiDeviceActionManager,
		IParameterBrowsePathBuilder parameterBrowsePathBuilder,
		ICommunicationLockingManager communicationLockingManager,
		ICommunicationManager communicationManager,
		INotificationService notificationService,
		ResponseSink responseSink,
		EditSession editSession)
	{
		
		// Every factory has the same four parameters, so Dispatch can call any of them alike.
		// Services given to the constructor are captured by the lambdas and shared by every
		// operation they build.
		this.requestProcessorMap = new Dictionary<Type, Func<ISubscriptionManager, IAddressSpace, object, IAsyncResult, AsyncOperation>>();
		// Dictionary.Add throws on a duplicate key, so registering the same operation type twice
		// fails when the dispatcher is constructed rather than silently replacing the earlier
		// entry.
		this.requestProcessorMap.Add(typeof(AbortActionOperation), (subscriptionManager, addressSpace, request, asyncResult) => new AbortActionOperation((AbortActionSpecifier)request, context, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(AbortEditModeOperation), (subscriptionManager, addressSpace, request, asyncResult) => new AbortEditModeOperation(addressSpace, (AbortEditModeSpecifier)request, context, editSession, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(BrowseOperation), (subscriptionManager, addressSpace, request, asyncResult) => new BrowseOperation(addressSpace, (BrowseSpecifier)request, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(EnterEditModeOperation), (subscriptionManager, addressSpace, request, asyncResult) => new EnterEditModeOperation(addressSpace, (EnterEditModeSpecifier)request, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(ExitEditModeOperation), (subscriptionManager, addressSpace, request, asyncResult) => new ExitEditModeOperation(addressSpace, (ExitEditModeSpecifier)request, context, editSession, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(InvokeActionOperation), (subscriptionManager, addressSpace, request, asyncResult) => new InvokeActionOperation(addressSpace, (InvokeActionSpecifier)request, context, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(LockOperation), (subscriptionManager, addressSpace, request, asyncResult) => new LockOperation(addressSpace, (LockSpecifier)request, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(ReadOperation), (subscriptionManager, addressSpace, request, asyncResult) => new ReadOperation(addressSpace, (ReadSpecifier)request, asyncResult, logger)); 
		// This entry builds its operation from a ReadSpecifier, the same request type that
		// ReadOperation takes. The caller's choice of K decides which of the two operations
		// handles the read.
		this.requestProcessorMap.Add(typeof(ReadSubscriptionOperation), (subscriptionManager, addressSpace, request, asyncResult) => new ReadSubscriptionOperation(addressSpace, (ReadSpecifier)request, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(ReadAllOperation), (subscriptionManager, addressSpace, request, asyncResult) => new ReadAllOperation(addressSpace, (ReadAllSpecifier)request, asyncResult, logger)); 
		// SubscribeOperation and UnsubscribeOperation are the only factories that pass on the
		// subscription manager. Unsubscribe is also built without the address space.
		this.requestProcessorMap.Add(typeof(SubscribeOperation), (subscriptionManager, addressSpace, request, asyncResult) => new SubscribeOperation(addressSpace, (SubscribeSpecifier)request, subscriptionManager, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(UnsubscribeOperation), (subscriptionManager, addressSpace, request, asyncResult) => new UnsubscribeOperation((UnsubscribeSpecifier)request, subscriptionManager, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(UnlockOperation), (subscriptionManager, addressSpace, request, asyncResult) => new UnlockOperation(addressSpace, (UnlockSpecifier)request, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(WriteOperation), (subscriptionManager, addressSpace, request, asyncResult) => new WriteOperation(addressSpace, (WriteSpecifier)request, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(DeleteAccessControlOperation), (subscriptionManager, addressSpace, request, asyncResult) => new DeleteAccessControlOperation(addressSpace, (DeleteAccessControlSpecifier)request, asyncResult, logger, unsolicitedUiDeviceActionManager));
		this.requestProcessorMap.Add(typeof(GetBookmarkOperation), (subscriptionManager, addressSpace, request, asyncResult) => new GetBookmarkOperation(addressSpace, (GetBookmarkSpecifier)request, asyncResult, logger, deviceRegistry, profileCache)); 
		this.requestProcessorMap.Add(typeof(SendRequestOperation), (subscriptionManager, addressSpace, request, asyncResult) => new SendRequestOperation(addressSpace, (SendRequestSpecifier)request, asyncResult, parameterBrowsePathBuilder, logger)); 
		this.requestProcessorMap.Add(typeof(SendRawRequestOperation), (subscriptionManager, addressSpace, request, asyncResult) => new SendRawRequestOperation(addressSpace, (SendRawRequestSpecifier)request, asyncResult, logger)); 
		// DirectAccessOperation and ExitDirectAccessOperation take the same set of services: the
		// locking manager, the context and the notification service.
		this.requestProcessorMap.Add(typeof(DirectAccessOperation), (subscriptionManager, addressSpace, request, asyncResult) => new DirectAccessOperation(addressSpace, (DirectAccessSpecifier)request, asyncResult, logger, communicationLockingManager, context, notificationService)); 
		this.requestProcessorMap.Add(typeof(ExitDirectAccessOperation), (subscriptionManager, addressSpace, request, asyncResult) => new ExitDirectAccessOperation(addressSpace, (ExitDirectAccessSpecifier)request, asyncResult, logger, communicationLockingManager, context, notificationService)); 
		this.requestProcessorMap.Add(typeof(TransferOperation), (subscriptionManager, addressSpace, request, asyncResult) => new TransferOperation(addressSpace, (TransferSpecifier)request, asyncResult, logger, configurationSettings, communicationManager, responseSink));
		this.requestProcessorMap.Add(typeof(ApplyDdTemplateOperation), (subscriptionManager, addressSpace, request, asyncResult) => new ApplyDdTemplateOperation(addressSpace, (ApplyDdTemplateSpecifier)request, asyncResult, logger)); 
		// The arguments here are in a different order from the other entries: the request comes
		// first and asyncResult comes last.
		this.requestProcessorMap.Add(typeof(BreakLockAccessControlOperation), (subscriptionManager, addressSpace, request, asyncResult) => new BreakLockAccessControlOperation((BreakLockAccessControlSpecifier)request, addressSpace, communicationLockingManager, context, notificationService, logger, asyncResult));
		this.requestProcessorMap.Add(typeof(PausePollingOperation), (subscriptionManager, addressSpace, request, asyncResult) => new PausePollingOperation(addressSpace, (PausePollingSpecifier)request, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(ResumePollingOperation), (subscriptionManager, addressSpace, request, asyncResult) => new ResumePollingOperation(addressSpace, (ResumePollingSpecifier)request, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(ReadParameterByRefIdOperation), (subscriptionManager, addressSpace, request, asyncResult) => new ReadParameterByRefIdOperation(addressSpace, (ReadParameterByRefIdSpecifier)request, parameterBrowsePathBuilder, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(ScanDeviceOperation), (subscriptionManager, addressSpace, request, asyncResult) => new ScanDeviceOperation(addressSpace, (ScanDeviceSpecifier)request, context, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(InvalidateParameterCacheOperation), (subscriptionManager, addressSpace, request, asyncResult) => new InvalidateParameterCacheOperation(addressSpace, (InvalidateParameterCacheSpecifier)request, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(TransferConfigOperation), (subscriptionManager, addressSpace, request, asyncResult) => new TransferConfigOperation(addressSpace, (TransferConfigSpecifier)request, context, asyncResult, logger));
	}
	
	/// <summary>
	/// Returns a new, separate operation on every call. T is not constrained, so any request
	/// compiles and is passed on as object.
	/// </summary>
	public AsyncOperation Dispatch<T, K>(T request, IAsyncResult asyncResult)
	{
		// The key is the operation type K, not the runtime type of the request. An unregistered K
		// makes the indexer throw KeyNotFoundException. A request of the wrong type for K fails
		// with InvalidCastException inside the factory, because each factory casts the request to
		// its own specifier type.
		return this.requestProcessorMap[typeof(K)].Invoke(this.GetSubscriptionManager(), this.GetAddressSpace(), request, asyncResult);
	}
}
