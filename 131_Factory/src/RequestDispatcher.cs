/*
 * Builds device operations from request objects, picking the builder by operation type. The
 * constructor fills a dictionary that maps each activity type to a lambda. Each lambda casts the
 * untyped request to the specifier its activity expects and passes on whichever constructor
 * services that activity needs. ReadActionResult looks up the lambda by its type argument K and
 * calls it with the address space and subscription manager that are current at that moment. Those
 * two values come from the setters, so they should be set before any operation that uses them is
 * requested.
 */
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
using SendRequestSpecifier = Velledex.CCS.InformationModel.Interfaces.Specifiers.SendRequestSpecifier;

/// <summary>
/// Serves as the IActionResultReader whose one entry point, ReadActionResult, turns a request into
/// a new IRunningAction for each call.
/// </summary>
public class RequestDispatcher : IActionResultReader
{
	/// <summary>
	/// Filled once in the constructor and not changed by the code shown. The Func's parameters are,
	/// in order: subscription manager, address space, raw request and async result.
	/// </summary>
	private readonly Dictionary<Type, Func<ISubscriptionManager, IAddressSpace, object, IAsyncResult, IRunningAction>> requestProcessorMap;

	/// <summary>
	/// Read on every ReadActionResult call, so a new value from SetAddressSpace reaches only
	/// operations built after it is set.
	/// </summary>
	private IAddressSpace addressSpace;

	/// <summary>
	/// ReadActionResult reads the address space through this getter rather than the field.
	/// </summary>
	public IAddressSpace GetAddressSpace()
	{
		return this.addressSpace;
	}

	/// <summary>
	/// No check is made, so null is accepted and would then be passed to the factories that take an
	/// address space.
	/// </summary>
	public void SetAddressSpace(IAddressSpace value)
	{
		this.addressSpace = value;
	}
	
	/// <summary>
	/// Passed to every factory, but only the subscribe and unsubscribe factories use it, so it
	/// matters only for those two operations.
	/// </summary>
	private ISubscriptionManager subscriptionManager;

	/// <summary>
	/// ReadActionResult reads the subscription manager through this getter, so each call sees the
	/// latest value.
	/// </summary>
	public ISubscriptionManager GetSubscriptionManager()
	{
		return this.subscriptionManager;
	}

	/// <summary>
	/// Like SetAddressSpace, this takes effect for operations built afterwards.
	/// </summary>
	public void SetSubscriptionManager(ISubscriptionManager value)
	{
		this.subscriptionManager = value;
	}
	
	/// <summary>
	/// The services are held only by the lambdas below, not by fields. Dictionary.Add throws
	/// ArgumentException on a repeated key, so registering the same activity type twice would make
	/// construction fail.
	/// </summary>
	public RequestDispatcher(
		IActionManagerResolver actionManagerResolver,
		ILogger logger,
		IConfigurationSettings configurationSettings,
		IConversionSupport conversionSupport,
		IReferenceStore referenceStore,
		IUnsolicitedUiDeviceActionManager unsolicitedUiDeviceActionManager,
		IParameterBrowsePathBuilder parameterBrowsePathBuilder,
		ICommunicationLockingManager communicationLockingManager,
		ICommunicationManager communicationManager,
		INotificationService notificationService,
		IProtocolProvider protocolProvider,
		ISystemReferenceService systemReferenceService)
	{
		
		// Every factory has the same four parameters, so ReadActionResult can call any of them alike.
		// Services given to the constructor are captured by the lambdas and shared by every
		// operation they build.
		this.requestProcessorMap = new Dictionary<Type, Func<ISubscriptionManager, IAddressSpace, object, IAsyncResult, IRunningAction>>();
		// This factory ignores the address space argument and builds the abort from the request,
		// the resolver, the async result and the logger.
		this.requestProcessorMap.Add(typeof(AbortActionActivity), (subscriptionManager, addressSpace, request, asyncResult) => new AbortActionActivity((AbortActionSpecifier)request, actionManagerResolver, asyncResult, logger)); 
		// Abort and exit of edit mode both take the action manager resolver and the system
		// reference service, while entering edit mode takes neither.
		this.requestProcessorMap.Add(typeof(AbortEditModeActivity), (subscriptionManager, addressSpace, request, asyncResult) => new AbortEditModeActivity(addressSpace, (AbortEditModeSpecifier)request, actionManagerResolver, systemReferenceService, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(BrowseActivity), (subscriptionManager, addressSpace, request, asyncResult) => new BrowseActivity(addressSpace, (BrowseSpecifier)request, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(EnterEditModeActivity), (subscriptionManager, addressSpace, request, asyncResult) => new EnterEditModeActivity(addressSpace, (EnterEditModeSpecifier)request, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(ExitEditModeActivity), (subscriptionManager, addressSpace, request, asyncResult) => new ExitEditModeActivity(addressSpace, (ExitEditModeSpecifier)request, actionManagerResolver, systemReferenceService, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(InvokeActionActivity), (subscriptionManager, addressSpace, request, asyncResult) => new InvokeActionActivity(addressSpace, (InvokeActionSpecifier)request, actionManagerResolver, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(LockActivity), (subscriptionManager, addressSpace, request, asyncResult) => new LockActivity(addressSpace, (LockSpecifier)request, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(ReadActivity), (subscriptionManager, addressSpace, request, asyncResult) => new ReadActivity(addressSpace, (ReadSpecifier)request, asyncResult, logger)); 
		// This entry builds its operation from a ReadSpecifier, the same request type that
		// ReadActivity takes. The caller's choice of K decides which of the two operations
		// handles the read.
		this.requestProcessorMap.Add(typeof(SynchronousReadActivity), (subscriptionManager, addressSpace, request, asyncResult) => new SynchronousReadActivity(addressSpace, (ReadSpecifier)request, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(ReadAllActivity), (subscriptionManager, addressSpace, request, asyncResult) => new ReadAllActivity(addressSpace, (ReadAllSpecifier)request, asyncResult, logger)); 
		// SubscribeActivity and UnsubscribeActivity are the only factories that pass on the
		// subscription manager. Unsubscribe is also built without the address space.
		this.requestProcessorMap.Add(typeof(SubscribeActivity), (subscriptionManager, addressSpace, request, asyncResult) => new SubscribeActivity(addressSpace, (SubscribeSpecifier)request, subscriptionManager, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(UnsubscribeActivity), (subscriptionManager, addressSpace, request, asyncResult) => new UnsubscribeActivity((UnsubscribeSpecifier)request, subscriptionManager, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(UnlockActivity), (subscriptionManager, addressSpace, request, asyncResult) => new UnlockActivity(addressSpace, (UnlockSpecifier)request, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(WriteActivity), (subscriptionManager, addressSpace, request, asyncResult) => new WriteActivity(addressSpace, (WriteSpecifier)request, asyncResult, logger)); 
		// Only this factory passes on the unsolicited UI device action manager.
		this.requestProcessorMap.Add(typeof(DeleteAccessControlActivity), (subscriptionManager, addressSpace, request, asyncResult) => new DeleteAccessControlActivity(addressSpace, (DeleteAccessControlSpecifier)request, asyncResult, logger, unsolicitedUiDeviceActionManager));
		// Only this factory uses the conversion support and the reference store.
		this.requestProcessorMap.Add(typeof(GetBookmarkActivity), (subscriptionManager, addressSpace, request, asyncResult) => new GetBookmarkActivity(addressSpace, (GetBookmarkSpecifier)request, asyncResult, logger, conversionSupport, referenceStore)); 
		// SendRequestSpecifier here is the alias set up by the using directive at the top. The
		// parameter browse path builder is shared with ReadParameterActivity.
		this.requestProcessorMap.Add(typeof(SendRequestActivity), (subscriptionManager, addressSpace, request, asyncResult) => new SendRequestActivity(addressSpace, (SendRequestSpecifier)request, asyncResult, parameterBrowsePathBuilder, logger)); 
		this.requestProcessorMap.Add(typeof(SendRawRequestActivity), (subscriptionManager, addressSpace, request, asyncResult) => new SendRawRequestActivity(addressSpace, (SendRawRequestSpecifier)request, asyncResult, logger)); 
		// EnterDirectAccessActivity and ExitDirectAccessActivity take the same set of services: the
		// locking manager, the action manager resolver and the notification service.
		this.requestProcessorMap.Add(typeof(EnterDirectAccessActivity), (subscriptionManager, addressSpace, request, asyncResult) => new EnterDirectAccessActivity(addressSpace, (DirectAccessSpecifier)request, asyncResult, logger, communicationLockingManager, actionManagerResolver, notificationService)); 
		this.requestProcessorMap.Add(typeof(ExitDirectAccessActivity), (subscriptionManager, addressSpace, request, asyncResult) => new ExitDirectAccessActivity(addressSpace, (ExitDirectAccessSpecifier)request, asyncResult, logger, communicationLockingManager, actionManagerResolver, notificationService)); 
		// Only this factory uses the configuration settings, communication manager and protocol
		// provider.
		this.requestProcessorMap.Add(typeof(TransferActivity), (subscriptionManager, addressSpace, request, asyncResult) => new TransferActivity(addressSpace, (TransferSpecifier)request, asyncResult, logger, configurationSettings, communicationManager, protocolProvider));
		this.requestProcessorMap.Add(typeof(ApplyDdTemplateActivity), (subscriptionManager, addressSpace, request, asyncResult) => new ApplyDdTemplateActivity(addressSpace, (ApplyDdTemplateSpecifier)request, asyncResult, logger)); 
		// Its constructor takes the request first and the async result last, an order unlike its
		// neighbours, so arguments must follow that constructor's own order.
		this.requestProcessorMap.Add(typeof(BreakLockAccessControlActivity), (subscriptionManager, addressSpace, request, asyncResult) => new BreakLockAccessControlActivity((BreakLockAccessControlSpecifier)request, addressSpace, communicationLockingManager, actionManagerResolver, notificationService, logger, asyncResult));
		this.requestProcessorMap.Add(typeof(PausePollingActivity), (subscriptionManager, addressSpace, request, asyncResult) => new PausePollingActivity(addressSpace, (PausePollingSpecifier)request, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(ResumePollingActivity), (subscriptionManager, addressSpace, request, asyncResult) => new ResumePollingActivity(addressSpace, (ResumePollingSpecifier)request, asyncResult, logger)); 
		// Keyed by ReadParameterActivity, but the request it expects is a
		// ReadParameterByRefIdSpecifier, so the caller's K and request type must match this
		// pairing.
		this.requestProcessorMap.Add(typeof(ReadParameterActivity), (subscriptionManager, addressSpace, request, asyncResult) => new ReadParameterActivity(addressSpace, (ReadParameterByRefIdSpecifier)request, parameterBrowsePathBuilder, asyncResult, logger)); 
		// Scan and transfer of configuration are the remaining factories that need the action
		// manager resolver.
		this.requestProcessorMap.Add(typeof(ScanDeviceActivity), (subscriptionManager, addressSpace, request, asyncResult) => new ScanDeviceActivity(addressSpace, (ScanDeviceSpecifier)request, actionManagerResolver, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(InvalidateParameterCacheActivity), (subscriptionManager, addressSpace, request, asyncResult) => new InvalidateParameterCacheActivity(addressSpace, (InvalidateParameterCacheSpecifier)request, asyncResult, logger)); 
		this.requestProcessorMap.Add(typeof(TransferConfigActivity), (subscriptionManager, addressSpace, request, asyncResult) => new TransferConfigActivity(addressSpace, (TransferConfigSpecifier)request, actionManagerResolver, asyncResult, logger));
	}
	
	/// <summary>
	/// The lookup uses K, not the runtime type of request, and T is never checked against K. For
	/// example, calling it with T as ReadSpecifier and K as SynchronousReadActivity gives a
	/// SynchronousReadActivity, while the same request with K as ReadActivity gives a ReadActivity.
	/// If K is not registered, the indexer throws KeyNotFoundException. If the request is not of
	/// the specifier type that the entry casts to, the lambda throws InvalidCastException.
	/// </summary>
	public IRunningAction ReadActionResult<T, K>(T request, IAsyncResult asyncResult)
	{
		// The getters are read here at call time, so the operation gets whatever values were last
		// set, and a fresh operation is built on each call.
		return this.requestProcessorMap[typeof(K)].Invoke(this.GetSubscriptionManager(), this.GetAddressSpace(), request, asyncResult);
	}
}
