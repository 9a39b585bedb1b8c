/*
 * Turns each request kind (reads, browsing, writes, edit mode, locks, subscriptions, access
 * control, direct access, polling, transfers and more) into a Begin/End pair that hands the work
 * to one action invoker as a typed activity. Every Begin method throws ArgumentNullException for a
 * null specifier or callback. It then calls the invoker's generic BeginInvokeAction with the
 * specifier, activity and result types, an identifier, the specifier's call context, the
 * specifier, the callback and the caller's state. Each End method passes its IAsyncResult to
 * EndInvokeAction, typed for that request's result. The only state is two readonly references set
 * once in the constructor.
 */
using System;

using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Data;

/// <summary>
/// IActivityManager that delegates requests to the action invoker as activities.  These requests are based on
/// specifiers.
/// </summary>
public class ActivityManager : IActivityManager, ISubscriptionActivityManager, IAdministrationActivityManager
{
    /// <summary>
    /// Read only by RootNodeId. No request method consults it, so requests reach the invoker
    /// without touching the address space.
    /// </summary>
    private readonly IAddressSpace mAddressSpace;
    /// <summary>
    /// Shared by every Begin/End pair. Because it is readonly, the invoker that started a request
    /// is the same one its End method later asks for the result.
    /// </summary>
    private readonly IActionInvoker mActionManager;

    /// <summary>
    /// Instantiates an ActivityManager.
    /// </summary>
    /// <param name="addressSpace">Address space element to be passed to the new manager.</param>
    /// <param name="actionManager">Action invoker that runs the activities of this activity manager.</param>
    /// <param name="logger">Logger handed to this activity manager.</param>
    public ActivityManager(IAddressSpace addressSpace, IActionInvoker actionManager, ILogger logger)
    {
        // Stored as given, with no null check. A null address space shows up only when RootNodeId
        // is read, as a NullReferenceException from dereferencing it.
        mAddressSpace = addressSpace;
        // A null invoker likewise passes construction and fails only on the first Begin or End
        // call that dereferences it.
        mActionManager = actionManager;
    }
    
    /// <summary>
    /// Gets the root node Id of the address space for the activity manager.
    /// </summary>
    public NodeId RootNodeId => mAddressSpace.RootNode.NodeId;
    

    #region Specifier methods

    /// <summary>
    /// Starts a read activity corresponding to the read specifier provided through the action invoker.
    /// </summary>
    /// <param name="readSpecifier">Read specifier to be handled.</param>
    /// <param name="callback">Call back to use when the return value becomes available.</param>
    /// <param name="state">User state object to be included with the return result.</param>
    public IAsyncResult BeginRead(ReadSpecifier readSpecifier, AsyncCallback callback, object state)
    {
        // Both arguments are checked before the invoker is reached, so a rejected call starts no
        // activity. The specifier is checked first, so when both arguments are null the exception
        // names readSpecifier.
        if (readSpecifier == null) { throw new ArgumentNullException(nameof(readSpecifier), "Must provide a valid read specifier."); }
        // A null callback is rejected here and in every other Begin method, so callers that only
        // intend to block on the End method still have to supply one.
        if (callback == null) { throw new ArgumentNullException(nameof(callback), "Must provide a valid callback object."); }

        // The three type arguments choose the specifier type, the activity class the invoker runs
        // and the result type; the third must match what EndRead requests. For example,
        // BeginRead(spec, cb, s) becomes BeginInvokeAction<ReadSpecifier, ReadActivity,
        // ReadResult>(spec.Id, spec.CallContext, spec, cb, s). Id and CallContext are lifted out
        // and passed alongside the whole specifier.
        return mActionManager.BeginInvokeAction<ReadSpecifier, ReadActivity, ReadResult>(readSpecifier.Id, readSpecifier.CallContext, readSpecifier, callback, state);
    }

    /// <summary>
    /// End method for reading values.
    /// </summary>
    /// <param name="ar">Asynchronous result that includes the output of the activity.</param>
    /// <returns>Results of the read command.</returns>
    public ReadResult EndRead(IAsyncResult ar)
    {
        // Performs no check of its own. ar should be the IAsyncResult returned by BeginRead, and
        // any exception EndInvokeAction raises is not caught here, so it reaches the caller.
        return mActionManager.EndInvokeAction<ReadResult>(ar);
    }

    /// <summary>
    /// Starts an activity to handle a browse specifier request.
    /// </summary>
    public IAsyncResult BeginBrowse(BrowseSpecifier browseSpecifier, AsyncCallback callback, object state)
    {
        // Same guard order as the other Begin methods: specifier first, then callback, both before
        // any work is handed on.
        if (browseSpecifier == null) { throw new ArgumentNullException(nameof(browseSpecifier), "Must provide a valid browse specifier."); }
        if (callback == null) { throw new ArgumentNullException(nameof(callback), "Must provide a valid callback object."); }

        // Browsing runs as BrowseActivity and yields BrowseResult, which is the type EndBrowse
        // must request for the pair to line up.
        return mActionManager.BeginInvokeAction<BrowseSpecifier, BrowseActivity, BrowseResult>(browseSpecifier.Id, browseSpecifier.CallContext, browseSpecifier, callback, state);
    }

    /// <summary>
    /// Completes a browse started by BeginBrowse by asking the invoker for a BrowseResult from the
    /// given IAsyncResult.
    /// </summary>
    public BrowseResult EndBrowse(IAsyncResult ar)
    {
        return mActionManager.EndInvokeAction<BrowseResult>(ar);
    }

    /// <summary>
    /// Starts an activity for a read specifier of type all through the action invoker.
    /// </summary>
    public IAsyncResult BeginReadAll(ReadAllSpecifier readAllSpecifier, AsyncCallback callback, object state)
    {
        // The message reuses the read wording, but nameof still reports readAllSpecifier as the
        // offending parameter.
        if (readAllSpecifier == null) { throw new ArgumentNullException(nameof(readAllSpecifier), "Must provide a valid read specifier."); }
        if (callback == null) { throw new ArgumentNullException(nameof(callback), "Must provide a valid callback object."); }

        // Shares the ReadResult type with BeginRead but runs ReadAllActivity, so the activity type
        // argument, not the result type, is what distinguishes the two requests.
        return mActionManager.BeginInvokeAction<ReadAllSpecifier, ReadAllActivity, ReadResult>(readAllSpecifier.Id, readAllSpecifier.CallContext, readAllSpecifier, callback, state);
    }

    /// <summary>
    /// Returns the same type as EndRead. Only the IAsyncResult passed in ties the result to the
    /// ReadAllActivity that produced it.
    /// </summary>
    public ReadResult EndReadAll(IAsyncResult ar)
    {
        return mActionManager.EndInvokeAction<ReadResult>(ar);
    }

    /// <summary>
    /// Starts an activity for a write specifier through the action invoker.
    /// </summary>
    public IAsyncResult BeginWrite(WriteSpecifier writeSpecifier, AsyncCallback callback, object state)
    {
        if (writeSpecifier == null) { throw new ArgumentNullException(nameof(writeSpecifier), "Must provide a valid write specifier."); }
        if (callback == null) { throw new ArgumentNullException(nameof(callback), "Must provide a valid callback object."); }

        // Write requests run as WriteActivity. Changing WriteResult here means changing the type
        // argument in EndWrite as well.
        return mActionManager.BeginInvokeAction<WriteSpecifier, WriteActivity, WriteResult>(writeSpecifier.Id, writeSpecifier.CallContext, writeSpecifier, callback, state);
    }

    /// <summary>
    /// Unwraps the WriteResult produced for an IAsyncResult returned by BeginWrite.
    /// </summary>
    public WriteResult EndWrite(IAsyncResult ar)
    {
        return mActionManager.EndInvokeAction<WriteResult>(ar);
    }

    /// <summary>
    /// Starts an activity for enter edit mode through the action invoker.
    /// </summary>
    public IAsyncResult BeginEnterEditMode(EnterEditModeSpecifier enterEditModeSpecifier, AsyncCallback callback, object state)
    {
        if (enterEditModeSpecifier == null) { throw new ArgumentNullException(nameof(enterEditModeSpecifier), "Must provide a valid enter edit specifier."); }
        if (callback == null) { throw new ArgumentNullException(nameof(callback), "Must provide a valid callback object."); }

        // Entering, exiting and aborting edit mode each have their own specifier, activity and
        // result types. Each edit-mode End method can therefore only unwrap the result type its
        // own Begin method declared.
        return mActionManager.BeginInvokeAction<EnterEditModeSpecifier, EnterEditModeActivity, EnterEditModeResult>(enterEditModeSpecifier.Id, enterEditModeSpecifier.CallContext, enterEditModeSpecifier, callback, state);
    }

    /// <summary>
    /// Expects the IAsyncResult from BeginEnterEditMode and requests EnterEditModeResult to match
    /// it.
    /// </summary>
    public EnterEditModeResult EndEnterEditMode(IAsyncResult ar)
    {
        return mActionManager.EndInvokeAction<EnterEditModeResult>(ar);
    }

    /// <summary>
    /// Starts an activity for exit edit mode through the action invoker.
    /// </summary>
    public IAsyncResult BeginExitEditMode(ExitEditModeSpecifier exitEditModeSpecifier, AsyncCallback callback, object state)
    {
        // Only the message text differs from the other guards; the parameter name reported comes
        // from nameof and stays exitEditModeSpecifier.
        if (exitEditModeSpecifier == null) { throw new ArgumentNullException(nameof(exitEditModeSpecifier), "Must provide a valid CheckInEditMode specifier."); }
        if (callback == null) { throw new ArgumentNullException(nameof(callback), "Must provide a valid callback object."); }

        // Runs ExitEditModeActivity and yields ExitEditModeResult, the type EndExitEditMode
        // requests.
        return mActionManager.BeginInvokeAction<ExitEditModeSpecifier, ExitEditModeActivity, ExitEditModeResult>(exitEditModeSpecifier.Id, exitEditModeSpecifier.CallContext, exitEditModeSpecifier, callback, state);
    }

    /// <summary>
    /// Pairs with BeginExitEditMode through the shared ExitEditModeResult type argument.
    /// </summary>
    public ExitEditModeResult EndExitEditMode(IAsyncResult ar)
    {
        return mActionManager.EndInvokeAction<ExitEditModeResult>(ar);
    }

    /// <summary>
    /// Starts an activity for abort edit mode through the action invoker.
    /// </summary>
    public IAsyncResult BeginAbortEditMode(AbortEditModeSpecifier abortEditModeSpecifier, AsyncCallback callback, object state)
    {
        if (abortEditModeSpecifier == null) { throw new ArgumentNullException(nameof(abortEditModeSpecifier), "Must provide a valid AbortEditMode specifier."); }
        if (callback == null) { throw new ArgumentNullException(nameof(callback), "Must provide a valid callback object."); }

        // AbortEditModeActivity is started with the specifier's own Id and CallContext, the same
        // way as the other edit-mode requests.
        return mActionManager.BeginInvokeAction<AbortEditModeSpecifier, AbortEditModeActivity, AbortEditModeResult>(abortEditModeSpecifier.Id, abortEditModeSpecifier.CallContext, abortEditModeSpecifier, callback, state);
    }

    /// <summary>
    /// Unwraps the AbortEditModeResult for an IAsyncResult obtained from BeginAbortEditMode.
    /// </summary>
    public AbortEditModeResult EndAbortEditMode(IAsyncResult ar)
    {
        return mActionManager.EndInvokeAction<AbortEditModeResult>(ar);
    }

    /// <summary>
    /// Starts an activity for a lock specifier through the action invoker.
    /// </summary>
    public IAsyncResult BeginLock(LockSpecifier lockSpecifier, AsyncCallback callback, object state)
    {
        if (lockSpecifier == null) { throw new ArgumentNullException(nameof(lockSpecifier), "Must provide a valid lock specifier."); }
        if (callback == null) { throw new ArgumentNullException(nameof(callback), "Must provide a valid callback object."); }

        // Locking runs as LockActivity; the matching unlock below uses separate specifier,
        // activity and result types.
        return mActionManager.BeginInvokeAction<LockSpecifier, LockActivity, LockResult>(lockSpecifier.Id, lockSpecifier.CallContext, lockSpecifier, callback, state);
    }

    /// <summary>
    /// Requests LockResult, matching the third type argument in BeginLock.
    /// </summary>
    public LockResult EndLock(IAsyncResult ar)
    {
        return mActionManager.EndInvokeAction<LockResult>(ar);
    }

    /// <summary>
    /// Starts an activity for an unlock specifier through the action invoker.
    /// </summary>
    public IAsyncResult BeginUnlock(UnlockSpecifier unlockSpecifier, AsyncCallback callback, object state)
    {
        if (unlockSpecifier == null) { throw new ArgumentNullException(nameof(unlockSpecifier), "Must provide a valid unlock specifier."); }
        if (callback == null) { throw new ArgumentNullException(nameof(callback), "Must provide a valid callback object."); }

        // Runs UnlockActivity, independent of the LockActivity call; nothing in this class links a
        // lock to its unlock.
        return mActionManager.BeginInvokeAction<UnlockSpecifier, UnlockActivity, UnlockResult>(unlockSpecifier.Id, unlockSpecifier.CallContext, unlockSpecifier, callback, state);
    }

    /// <summary>
    /// Unwraps the UnlockResult for an IAsyncResult from BeginUnlock.
    /// </summary>
    public UnlockResult EndUnlock(IAsyncResult ar)
    {
        return mActionManager.EndInvokeAction<UnlockResult>(ar);
    }

    /// <summary>
    /// Starts an activity for the invoke action specifier through the action invoker.
    /// </summary>
    public IAsyncResult BeginInvokeAction(InvokeActionSpecifier invokeActionSpecifier, AsyncCallback callback, object state)
    {
        if (invokeActionSpecifier == null) { throw new ArgumentNullException(nameof(invokeActionSpecifier), "Must provide a valid invoke action specifier."); }
        if (callback == null) { throw new ArgumentNullException(nameof(callback), "Must provide a valid callback object."); }
        
        // Although this class's method is also named BeginInvokeAction, this call goes to the
        // invoker's generic overload on mActionManager, not back into this class, so there is no
        // recursion.
        return mActionManager.BeginInvokeAction<InvokeActionSpecifier, InvokeActionActivity, InvokeActionResult>(invokeActionSpecifier.Id, invokeActionSpecifier.CallContext, invokeActionSpecifier, callback, state);
    }

    /// <summary>
    /// Likewise, the body calls the invoker's generic EndInvokeAction rather than this non-generic
    /// method.
    /// </summary>
    public InvokeActionResult EndInvokeAction(IAsyncResult ar)
    {
        return mActionManager.EndInvokeAction<InvokeActionResult>(ar);
    }

    /// <summary>
    /// Starts an activity for the abort action method.
    /// </summary>
    public IAsyncResult BeginAbortAction(AbortActionSpecifier abortActionSpecifier, AsyncCallback callback, object state)
    {
        if (abortActionSpecifier == null) { throw new ArgumentNullException(nameof(abortActionSpecifier), "Must provide a valid abort action specifier."); }
        if (callback == null) { throw new ArgumentNullException(nameof(callback), "Must provide a valid callback object."); }

        // The abort request is an activity of its own; it is queued through the same invoker call
        // as any other request.
        return mActionManager.BeginInvokeAction<AbortActionSpecifier, AbortActionActivity, AbortActionResult>(abortActionSpecifier.Id, abortActionSpecifier.CallContext, abortActionSpecifier, callback, state);
    }

    /// <summary>
    /// Unwraps AbortActionResult from an IAsyncResult returned by BeginAbortAction.
    /// </summary>
    public AbortActionResult EndAbortAction(IAsyncResult ar)
    {
        return mActionManager.EndInvokeAction<AbortActionResult>(ar);
    }

    /// <summary>
    /// Starts an activity for a subscribe specifier.
    /// </summary>
    public IAsyncResult BeginSubscribe(SubscribeSpecifier subscribeSpecifier, AsyncCallback callback, object state)
    {
        if (subscribeSpecifier == null) { throw new ArgumentNullException(nameof(subscribeSpecifier), "Must provide a valid subscribe specifier."); }
        if (callback == null) { throw new ArgumentNullException(nameof(callback), "Must provide a valid callback object."); }

        // Subscribing runs SubscribeActivity and produces SubscribeResult for EndSubscribe.
        return mActionManager.BeginInvokeAction<SubscribeSpecifier, SubscribeActivity, SubscribeResult>(subscribeSpecifier.Id, subscribeSpecifier.CallContext, subscribeSpecifier, callback, state);
    }

    /// <summary>
    /// Expects the IAsyncResult from BeginSubscribe.
    /// </summary>
    public SubscribeResult EndSubscribe(IAsyncResult ar)
    {
        return mActionManager.EndInvokeAction<SubscribeResult>(ar);
    }

    /// <summary>
    /// Starts an activity for an unsubscribe specifier.
    /// </summary>
    public IAsyncResult BeginUnsubscribe(UnsubscribeSpecifier unsubscribeSpecifier, AsyncCallback callback, object state)
    {
        if (unsubscribeSpecifier == null) { throw new ArgumentNullException(nameof(unsubscribeSpecifier), "Must provide a valid unsubscribe specifier."); }
        if (callback == null) { throw new ArgumentNullException(nameof(callback), "Must provide a valid callback object."); }

        // Unsubscribing is a separate activity with its own result type; it does not reuse the
        // subscribe types.
        return mActionManager.BeginInvokeAction<UnsubscribeSpecifier, UnsubscribeActivity, UnsubscribeResult>(unsubscribeSpecifier.Id, unsubscribeSpecifier.CallContext, unsubscribeSpecifier, callback, state);
    }

    /// <summary>
    /// Unwraps UnsubscribeResult for an IAsyncResult from BeginUnsubscribe.
    /// </summary>
    public UnsubscribeResult EndUnsubscribe(IAsyncResult ar)
    {
        return mActionManager.EndInvokeAction<UnsubscribeResult>(ar);
    }

    /// <summary>
    /// Starts an activity for a delete access control.
    /// </summary>
    public IAsyncResult BeginDeleteAccessControl(DeleteAccessControlSpecifier deleteAccessControlSpecifier, AsyncCallback callback, object state)
    {
        if (deleteAccessControlSpecifier == null) { throw new ArgumentNullException(nameof(deleteAccessControlSpecifier), "Must provide a valid deleteAccessControl specifier."); }
        if (callback == null) { throw new ArgumentNullException(nameof(callback), "Must provide a valid callback object."); }

        // The call is split over two lines only for length; the arguments follow the same Id,
        // CallContext, specifier, callback, state order as the other Begin methods.
        return mActionManager.BeginInvokeAction<DeleteAccessControlSpecifier, DeleteAccessControlActivity, DeleteAccessControlResult>(deleteAccessControlSpecifier.Id,
            deleteAccessControlSpecifier.CallContext, deleteAccessControlSpecifier, callback, state);
    }

    /// <summary>
    /// Requests DeleteAccessControlResult, matching the third type argument above.
    /// </summary>
    public DeleteAccessControlResult EndDeleteAccessControl(IAsyncResult ar)
    {
        return mActionManager.EndInvokeAction<DeleteAccessControlResult>(ar);
    }

    /// <summary>
    /// Starts an activity for a get bookmark specifier.
    /// </summary>
    public IAsyncResult BeginGetBookmark(GetBookmarkSpecifier getBookmarkSpecifier, AsyncCallback callback, object state)
    {
        if (getBookmarkSpecifier == null) { throw new ArgumentNullException(nameof(getBookmarkSpecifier), "Must provide a valid get bookmark specifier."); }
        if (callback == null) { throw new ArgumentNullException(nameof(callback), "Must provide a valid callback object."); }

        // Runs GetBookmarkActivity and yields GetBookmarkResult for EndGetBookmark.
        return mActionManager.BeginInvokeAction<GetBookmarkSpecifier, GetBookmarkActivity, GetBookmarkResult>(getBookmarkSpecifier.Id, getBookmarkSpecifier.CallContext, getBookmarkSpecifier, callback, state);
    }

    /// <summary>
    /// Expects the IAsyncResult from BeginGetBookmark.
    /// </summary>
    public GetBookmarkResult EndGetBookmark(IAsyncResult ar)
    {
        return mActionManager.EndInvokeAction<GetBookmarkResult>(ar);
    }

    /// <summary>
    /// Starts a send-request activity with the same null guards and argument order as the
    /// documented Begin methods.
    /// </summary>
    public IAsyncResult BeginSendRequest(SendRequestSpecifier sendRequestSpecifier, AsyncCallback callback, object state)
    {
        if (sendRequestSpecifier == null) { throw new ArgumentNullException(nameof(sendRequestSpecifier), "Must provide a valid specifier."); }
        if (callback == null) { throw new ArgumentNullException(nameof(callback), "Must provide a valid callback object."); }

        // Runs SendRequestActivity and yields SendRequestResult.
        return mActionManager.BeginInvokeAction<SendRequestSpecifier, SendRequestActivity, SendRequestResult>(sendRequestSpecifier.Id, sendRequestSpecifier.CallContext, sendRequestSpecifier, callback, state);
    }

    /// <summary>
    /// Completes a request begun by BeginSendRequest by requesting SendRequestResult.
    /// </summary>
    public SendRequestResult EndSendRequest(IAsyncResult ar)
    {
        return mActionManager.EndInvokeAction<SendRequestResult>(ar);
    }

    /// <summary>
    /// The raw variant has its own specifier, activity and result types, separate from
    /// BeginSendRequest.
    /// </summary>
    public IAsyncResult BeginSendRawRequest(SendRawRequestSpecifier sp, AsyncCallback callback, object state)
    {
        if (sp == null) { throw new ArgumentNullException(nameof(sp), "Must provide a valid specifier."); }
        if (callback == null) { throw new ArgumentNullException(nameof(callback), "Must provide a valid callback object."); }

        // sp supplies both the Id and the CallContext and is passed whole as the activity's input.
        return mActionManager.BeginInvokeAction<SendRawRequestSpecifier, SendRawRequestActivity, SendRawRequestResult>(sp.Id, sp.CallContext, sp, callback, state);
    }

    /// <summary>
    /// Unwraps SendRawRequestResult for an IAsyncResult from BeginSendRawRequest.
    /// </summary>
    public SendRawRequestResult EndSendRawRequest(IAsyncResult ar)
    {
        return mActionManager.EndInvokeAction<SendRawRequestResult>(ar);
    }

    public IAsyncResult BeginEnterDirectAccess(DirectAccessSpecifier directAccessSpecifier, AsyncCallback callback, object state)
    {
        if (directAccessSpecifier == null) { throw new ArgumentNullException(nameof(directAccessSpecifier), "Must provide a valid specifier."); }
        if (callback == null) { throw new ArgumentNullException(nameof(callback), "Must provide a valid callback object."); }

        // Entering direct access uses DirectAccessSpecifier with EnterDirectAccessActivity, but
        // shares DirectAccessResult with the exit request below.
        return mActionManager.BeginInvokeAction<DirectAccessSpecifier, EnterDirectAccessActivity, DirectAccessResult>(directAccessSpecifier.Id,
                                        directAccessSpecifier.CallContext, directAccessSpecifier, callback, state);
    }

    /// <summary>
    /// Its body is identical to EndExitDirectAccess because both request DirectAccessResult. Only
    /// the IAsyncResult passed in ties the result to the enter activity.
    /// </summary>
    public DirectAccessResult EndEnterDirectAccess(IAsyncResult ar)
    {
        return mActionManager.EndInvokeAction<DirectAccessResult>(ar);
    }

    public IAsyncResult BeginExitDirectAccess(ExitDirectAccessSpecifier directAccessSpecifier, AsyncCallback callback, object state)
    {
        if (directAccessSpecifier == null) { throw new ArgumentNullException(nameof(directAccessSpecifier), "Must provide a valid specifier."); }
        if (callback == null) { throw new ArgumentNullException(nameof(callback), "Must provide a valid callback object."); }

        // Exiting uses its own ExitDirectAccessSpecifier and ExitDirectAccessActivity, so only the
        // result type is shared with entering.
        return mActionManager.BeginInvokeAction<ExitDirectAccessSpecifier, ExitDirectAccessActivity, DirectAccessResult>(directAccessSpecifier.Id,
                                        directAccessSpecifier.CallContext, directAccessSpecifier, callback, state);
    }

    /// <summary>
    /// Pass the IAsyncResult from BeginExitDirectAccess; the type argument alone cannot tell enter
    /// and exit apart.
    /// </summary>
    public DirectAccessResult EndExitDirectAccess(IAsyncResult ar)
    {
        return mActionManager.EndInvokeAction<DirectAccessResult>(ar);
    }

    public IAsyncResult BeginApplyDdTemplate(ApplyDdTemplateSpecifier applyDdTemplateSpecifier, AsyncCallback callback, object state)
    {
        if (applyDdTemplateSpecifier == null) { throw new ArgumentNullException(nameof(applyDdTemplateSpecifier), "Must provide a valid specifier."); }
        if (callback == null) { throw new ArgumentNullException(nameof(callback), "Must provide a valid callback object."); }

        // Runs ApplyDdTemplateActivity and yields ApplyDdTemplateResult.
        return mActionManager.BeginInvokeAction<ApplyDdTemplateSpecifier, ApplyDdTemplateActivity, ApplyDdTemplateResult>(applyDdTemplateSpecifier.Id, applyDdTemplateSpecifier.CallContext, applyDdTemplateSpecifier, callback, state);
    }

    /// <summary>
    /// Unwraps ApplyDdTemplateResult for an IAsyncResult from BeginApplyDdTemplate.
    /// </summary>
    public ApplyDdTemplateResult EndApplyDdTemplate(IAsyncResult ar)
    {
        return mActionManager.EndInvokeAction<ApplyDdTemplateResult>(ar);
    }

    public IAsyncResult BeginTransfer(TransferSpecifier transferSpecifier, AsyncCallback callback, object state)
    {
        if (transferSpecifier == null) { throw new ArgumentNullException(nameof(transferSpecifier), "Must provide a valid specifier."); }
        if (callback == null) { throw new ArgumentNullException(nameof(callback), "Must provide a valid callback object."); }

        // Runs TransferActivity keyed on the specifier's Id; compare BeginTransferConfig below,
        // which passes a different first argument.
        return mActionManager.BeginInvokeAction<TransferSpecifier, TransferActivity, TransferResult>(transferSpecifier.Id, transferSpecifier.CallContext, transferSpecifier, callback, state);
    }

    /// <summary>
    /// Requests TransferResult, matching BeginTransfer.
    /// </summary>
    public TransferResult EndTransfer(IAsyncResult ar)
    {
        return mActionManager.EndInvokeAction<TransferResult>(ar);
    }

    /// <summary>
    /// Starts an activity for the break lock access control specifier.
    /// </summary>
    public IAsyncResult BeginBreakLockAccessControl(BreakLockAccessControlSpecifier breakLockSpecifier, AsyncCallback callback, object state)
    {
        if (breakLockSpecifier == null) { throw new ArgumentNullException(nameof(breakLockSpecifier), "Must provide a valid breakLockAccessControl specifier."); }
        if (callback == null) { throw new ArgumentNullException(nameof(callback), "Must provide a valid callback object."); }

        // Breaking a lock runs its own activity type and does not go through BeginUnlock.
        return mActionManager.BeginInvokeAction<BreakLockAccessControlSpecifier, BreakLockAccessControlActivity, BreakLockAccessControlResult>(breakLockSpecifier.Id,
            breakLockSpecifier.CallContext, breakLockSpecifier, callback, state);
    }

    /// <summary>
    /// Unwraps BreakLockAccessControlResult from an IAsyncResult returned by
    /// BeginBreakLockAccessControl.
    /// </summary>
    public BreakLockAccessControlResult EndBreakLockAccessControl(IAsyncResult ar)
    {
        return mActionManager.EndInvokeAction<BreakLockAccessControlResult>(ar);
    }

    /// <summary>
    /// Starts a pause-polling activity; resuming is a separate request handled by
    /// BeginResumePolling.
    /// </summary>
    public IAsyncResult BeginPausePolling(PausePollingSpecifier pausePollingSpecifier, AsyncCallback callback, object state)
    {
        if (pausePollingSpecifier == null) { throw new ArgumentNullException(nameof(pausePollingSpecifier), "Must provide a valid pausePollingSpecifier."); }
        if (callback == null) { throw new ArgumentNullException(nameof(callback), "Must provide a valid callback object."); }

        // Runs PausePollingActivity and yields PausePollingResult.
        return mActionManager.BeginInvokeAction<PausePollingSpecifier, PausePollingActivity, PausePollingResult>(pausePollingSpecifier.Id, pausePollingSpecifier.CallContext, pausePollingSpecifier, callback, state);
    }

    /// <summary>
    /// Expects the IAsyncResult from BeginPausePolling.
    /// </summary>
    public PausePollingResult EndPausePolling(IAsyncResult ar)
    {
        return mActionManager.EndInvokeAction<PausePollingResult>(ar);
    }

    /// <summary>
    /// Scanning follows the same guard-then-forward pattern; only the message wording differs from
    /// the other guards.
    /// </summary>
    public IAsyncResult BeginScanDevice(ScanDeviceSpecifier spec, AsyncCallback callback, object state)
    {
        if (spec == null) { throw new ArgumentNullException(nameof(spec), "Must provide a valid ScanDeviceSpecifier."); }
        if (callback == null) { throw new ArgumentNullException(nameof(callback), "Must provide a valid AsyncCallback object."); }

        // Runs ScanDeviceActivity with spec's Id and CallContext and yields ScanDeviceResult.
        return mActionManager.BeginInvokeAction<ScanDeviceSpecifier, ScanDeviceActivity, ScanDeviceResult>(spec.Id, spec.CallContext, spec, callback, state);
    }

    /// <summary>
    /// Unwraps ScanDeviceResult for an IAsyncResult from BeginScanDevice.
    /// </summary>
    public ScanDeviceResult EndScanDevice(IAsyncResult ar)
    {
        return mActionManager.EndInvokeAction<ScanDeviceResult>(ar);
    }

    public IAsyncResult BeginResumePolling(ResumePollingSpecifier resumePollingSpecifier, AsyncCallback callback, object state)
    {
        if (resumePollingSpecifier == null) { throw new ArgumentNullException(nameof(resumePollingSpecifier), "Must provide a valid resumePollingSpecifier."); }
        if (callback == null) { throw new ArgumentNullException(nameof(callback), "Must provide a valid callback object."); }

        // Runs ResumePollingActivity, independent of any earlier PausePollingActivity as far as
        // this class is concerned.
        return mActionManager.BeginInvokeAction<ResumePollingSpecifier, ResumePollingActivity, ResumePollingResult>(resumePollingSpecifier.Id, resumePollingSpecifier.CallContext, resumePollingSpecifier, callback, state);
    }

    /// <summary>
    /// Requests ResumePollingResult, matching BeginResumePolling.
    /// </summary>
    public ResumePollingResult EndResumePolling(IAsyncResult ar)
    {
        return mActionManager.EndInvokeAction<ResumePollingResult>(ar);
    }

    /// <summary>
    /// The method name says FromRefId while the specifier type says ByRefId; both refer to the same
    /// request here.
    /// </summary>
    public IAsyncResult BeginReadParameterFromRefId(ReadParameterByRefIdSpecifier readParamSpecifier, AsyncCallback callback, object state)
    {
        if (readParamSpecifier == null) { throw new ArgumentNullException(nameof(readParamSpecifier), "Must provide a valid read specifier."); }
        if (callback == null) { throw new ArgumentNullException(nameof(callback), "Must provide a valid callback object."); }

        // The specifier type ReadParameterByRefIdSpecifier maps to ReadParameterActivity and
        // yields ReadResult, the same result type as BeginRead and BeginReadAll.
        return mActionManager.BeginInvokeAction<ReadParameterByRefIdSpecifier, ReadParameterActivity, ReadResult>(readParamSpecifier.Id, readParamSpecifier.CallContext, readParamSpecifier, callback, state);
    }

    /// <summary>
    /// Returns ReadResult. Pass only an IAsyncResult from BeginReadParameterFromRefId so the result
    /// comes from ReadParameterActivity.
    /// </summary>
    public ReadResult EndReadParameterFromRefId(IAsyncResult ar)
    {
        return mActionManager.EndInvokeAction<ReadResult>(ar);
    }

    public IAsyncResult BeginInvalidateParameterCache(InvalidateParameterCacheSpecifier invalidateCacheSpecifier, AsyncCallback callback, object state)
    {
        if (invalidateCacheSpecifier == null) { throw new ArgumentNullException(nameof(invalidateCacheSpecifier), "Must provide a valid specifier."); }
        if (callback == null) { throw new ArgumentNullException(nameof(callback), "Must provide a valid callback object."); }

        // Runs InvalidateParameterCacheActivity and yields InvalidateParameterCacheResult.
        return mActionManager.BeginInvokeAction<InvalidateParameterCacheSpecifier, InvalidateParameterCacheActivity, InvalidateParameterCacheResult>(invalidateCacheSpecifier.Id, invalidateCacheSpecifier.CallContext, invalidateCacheSpecifier, callback, state);
    }

    /// <summary>
    /// Unwraps InvalidateParameterCacheResult for an IAsyncResult from
    /// BeginInvalidateParameterCache.
    /// </summary>
    public InvalidateParameterCacheResult EndInvalidateParameterCache(IAsyncResult ar)
    {
        return mActionManager.EndInvokeAction<InvalidateParameterCacheResult>(ar);
    }

    public IAsyncResult BeginTransferConfig(TransferConfigSpecifier spec, AsyncCallback callback, object state)
    {
        // Only spec and callback are null-checked. A null spec.Source therefore fails in the call
        // below with a NullReferenceException rather than an ArgumentNullException.
        if (spec == null) { throw new ArgumentNullException(nameof(spec), "Must provide a valid TransferConfigSpecifier."); }
        if (callback == null) { throw new ArgumentNullException(nameof(callback), "Must provide a valid AsyncCallback object."); }

        // Unlike every other Begin method here, this one passes spec.Source.SystemId instead of
        // spec.Id as the first argument to the invoker. CallContext and the specifier itself are
        // still passed as usual.
        return mActionManager.BeginInvokeAction<TransferConfigSpecifier, TransferConfigActivity, TransferConfigResult>(spec.Source.SystemId, spec.CallContext, spec, callback, state);
    }

    /// <summary>
    /// Unwraps TransferConfigResult for an IAsyncResult returned by BeginTransferConfig.
    /// </summary>
    public TransferConfigResult EndTransferConfig(IAsyncResult ar)
    {
        return mActionManager.EndInvokeAction<TransferConfigResult>(ar);
    }

    #endregion
}
