/*
 * Declares the main asynchronous operation surface over an information model of nodes, reached
 * from RootNodeId. Each operation follows the .NET Begin/End asynchronous pattern: Begin takes a
 * request specifier, a completion callback and a caller state object, and returns an IAsyncResult.
 * The matching End takes that same IAsyncResult and yields the typed result. Several End methods
 * share a result type, so callers cannot tell those operations apart by result type alone.
 */
namespace Velledex.CCS.InformationModel.Interfaces
{
    using System;

    using Data;

    using Results;

    using Specifiers;

    /// <summary>
    /// Every operation except RootNodeId is split into a Begin/End pair, and an End call should
    /// receive only the IAsyncResult returned by its own Begin, since each End is typed for one
    /// operation's result.
    /// </summary>
    public interface IActivityManager
    {
        /// <summary>
        /// Exposed synchronously, unlike every other member, so reading it needs no Begin/End round
        /// trip.
        /// </summary>
        NodeId RootNodeId { get; }
        /// <summary>
        /// Under the Begin/End pattern, callback runs when the operation completes and state comes
        /// back to it as IAsyncResult.AsyncState.
        /// </summary>
        IAsyncResult BeginRead(ReadSpecifier readSpecifier, AsyncCallback callback, object state);
        /// <summary>
        /// Under that pattern, an End call made before completion waits for it, and any failure of
        /// the operation surfaces here rather than in Begin.
        /// </summary>
        ReadResult EndRead(IAsyncResult ar);
        IAsyncResult BeginBrowse(BrowseSpecifier browseSpecifier, AsyncCallback callback, object state);
        BrowseResult EndBrowse(IAsyncResult ar);
        IAsyncResult BeginReadAll(ReadAllSpecifier readAllSpecifier, AsyncCallback callback, object state);
        /// <summary>
        /// Returns the same ReadResult type as EndRead and EndReadParameterFromRefId, so these
        /// three reads share one result shape.
        /// </summary>
        ReadResult EndReadAll(IAsyncResult ar);
        IAsyncResult BeginWrite(WriteSpecifier writeSpecifier, AsyncCallback callback, object state);
        WriteResult EndWrite(IAsyncResult ar);
        IAsyncResult BeginEnterEditMode(EnterEditModeSpecifier enterEditModeSpecifier, AsyncCallback callback, object state);
        EnterEditModeResult EndEnterEditMode(IAsyncResult ar);
        IAsyncResult BeginExitEditMode(ExitEditModeSpecifier exitEditModeSpecifier, AsyncCallback callback, object state);
        ExitEditModeResult EndExitEditMode(IAsyncResult ar);
        IAsyncResult BeginAbortEditMode(AbortEditModeSpecifier abortEditModeSpecifier, AsyncCallback callback, object state);
        AbortEditModeResult EndAbortEditMode(IAsyncResult ar);
        IAsyncResult BeginLock(LockSpecifier lockSpecifier, AsyncCallback callback, object state);
        LockResult EndLock(IAsyncResult ar);
        IAsyncResult BeginUnlock(UnlockSpecifier unlockSpecifier, AsyncCallback callback, object state);
        UnlockResult EndUnlock(IAsyncResult ar);
        IAsyncResult BeginInvokeAction(InvokeActionSpecifier invokeActionSpecifier, AsyncCallback callback, object state);
        InvokeActionResult EndInvokeAction(IAsyncResult ar);
        IAsyncResult BeginAbortAction(AbortActionSpecifier abortActionSpecifier, AsyncCallback callback, object state);
        AbortActionResult EndAbortAction(IAsyncResult ar);
        IAsyncResult BeginGetBookmark(GetBookmarkSpecifier getBookmarkSpecifier, AsyncCallback callback, object state);
        GetBookmarkResult EndGetBookmark(IAsyncResult ar);
        IAsyncResult BeginSendRequest(SendRequestSpecifier sendRequestSpecifier, AsyncCallback callback, object state);
        SendRequestResult EndSendRequest(IAsyncResult ar);
        IAsyncResult BeginSendRawRequest(SendRawRequestSpecifier sp, AsyncCallback callback, object state);
        SendRawRequestResult EndSendRawRequest(IAsyncResult ar);
        IAsyncResult BeginEnterDirectAccess(DirectAccessSpecifier directAccessSpecifier, AsyncCallback callback, object state);
        /// <summary>
        /// EndEnterDirectAccess and EndExitDirectAccess both return DirectAccessResult.
        /// </summary>
        DirectAccessResult EndEnterDirectAccess(IAsyncResult ar);
        IAsyncResult BeginTransfer(TransferSpecifier transferSpecifier, AsyncCallback callback, object state);
        TransferResult EndTransfer(IAsyncResult ar);
        IAsyncResult BeginExitDirectAccess(ExitDirectAccessSpecifier directAccessSpecifier, AsyncCallback callback, object state);
        DirectAccessResult EndExitDirectAccess(IAsyncResult ar);
        IAsyncResult BeginApplyDdTemplate(ApplyDdTemplateSpecifier applyDdTemplateSpecifier, AsyncCallback callback, object state);
        ApplyDdTemplateResult EndApplyDdTemplate(IAsyncResult ar);
        IAsyncResult BeginPausePolling(PausePollingSpecifier pausePollingSpecifier, AsyncCallback callback, object state);
        PausePollingResult EndPausePolling(IAsyncResult ar);
        IAsyncResult BeginResumePolling(ResumePollingSpecifier resumePollingSpecifier, AsyncCallback callback, object state);
        ResumePollingResult EndResumePolling(IAsyncResult ar);
        IAsyncResult BeginReadParameterFromRefId(ReadParameterByRefIdSpecifier readParamSpecifier, AsyncCallback callback, object state);
        ReadResult EndReadParameterFromRefId(IAsyncResult ar);
        IAsyncResult BeginScanDevice(ScanDeviceSpecifier spec, AsyncCallback callback, object state);
        ScanDeviceResult EndScanDevice(IAsyncResult ar);
        IAsyncResult BeginTransferConfig(TransferConfigSpecifier spec, AsyncCallback callback, object state);
        TransferConfigResult EndTransferConfig(IAsyncResult ar);
        IAsyncResult BeginInvalidateParameterCache(InvalidateParameterCacheSpecifier spec, AsyncCallback callback, object state);
        InvalidateParameterCacheResult EndInvalidateParameterCache(IAsyncResult ar);
    }
}
