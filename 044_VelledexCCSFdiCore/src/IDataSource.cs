using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Communication.Interfaces;
using System;
using System.Collections.Generic;

namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// Reads and writes device values through one source, such as communication or a repository,
    /// and owns the async calls and timeouts.
    /// </summary>
    public interface IDataSource : IDataNotification, IDisposable
    {
        // The data source is responsible for async calls and timeouts. When data source is done with data it calls provided callback delegate and inside delegate call EndGetSourceValue.
        IAsyncResult BeginGetSourceValue(GetSourceValueSpecifier getSourceValueSpecifier, CallHandleContext context, AsyncCallback callback, object state);

        // Add new callback for future sync and unload services. Old callback (without 'WithoutPendingQuality' postfix will do both pending valadation and store to cache).
        // Purpose of new callback is clear fucntion call process - get pending value, read pending validation and store cache separately:
        // 1. Application (device manager, control studio, etc) gets cached value of particular parameter.
        // 2. Some UI update data logic has method like GetValue which returns "pending value" of passed paramater rid from cache.
        //    If it return some value from cache its value and read pending state is passed to application.
        // 3. If there is no value in cache for this operation - another similar method starts request to device or database (by default value service).
        // 4. If read is successful method gets value and pending state, but instead of underling layer will do both - pending validation and cache store - this new callback should call nothing.
        // 5. UI update logic get value and pending state, does validation (and set pending validation) and call "store to cache" method procesing result from this new callback.
        // 6. This lowers risk of inadvertent breaking of existing logic and avoids dragging device repository to new sync and unload services.
        IAsyncResult BeginGetSourceValueWithoutPendingQuality(GetSourceValueSpecifier getSourceValueSpecifier, CallHandleContext context, AsyncCallback callback, object state);

        /// <summary>
        /// Ends either Begin read variant; it takes the IAsyncResult that Begin returned.
        /// </summary>
        GetSourceValueResult EndGetSourceValue(IAsyncResult asyncResult);

        /// <summary>
        /// Results come back as a list of per-item results; forBuiltinSaveValues marks writes made
        /// for the save-values builtin, and the counter sync is tried by default.
        /// </summary>
        List<WriteValueInfoResult> WriteValues(SystemId systemId, List<WriteValueInfo> writeValueList, CallHandleContext context, bool forBuiltinSaveValues, bool shouldTrySyncCcc = true);

        // list list element count (for LIST permitted values set)
        uint GetListCount(IdedNonValueItemReferenceIdentifier listRid, SystemId systemId, CallHandleContext context);

        // do WRITE_FUNCTION depending on FF / HART
        void ListInsert(IdedNonValueItemReferenceIdentifier listRid, uint index, SystemId systemId, IDataSource dataSource, CallHandleContext context, IList<WriteValueInfo> valuePairs);

        // delete local (either FF FB in DeviceDescription, HART Classic in Velledex.FieldBus.DD) list element when count variable value changes
        void ListDeleteElementAt(IdedNonValueItemReferenceIdentifier listRid, uint index, SystemId systemId, IDataSource dataSource, CallHandleContext context);

        /// <summary>
        /// LockCommunication and UnlockCommunication are meant to be used in pairs for the same
        /// system and context.
        /// </summary>
        Status LockCommunication(SystemId systemId, CallHandleContext context);

        Status UnlockCommunication(SystemId systemId, CallHandleContext context);

        // Sends request to final device/data (either communication or repository)
        IAsyncResult BeginSendSourceRequest(SendRequestPayload requestPayload, CallHandleContext context, AsyncCallback callback, object state);
        /// <summary>
        /// Each Begin request has its own End method; the normal and raw variants are not
        /// interchangeable.
        /// </summary>
        SendCommRequestSourceValueResult EndSendSourceRequest(IAsyncResult ar);
        IAsyncResult BeginSendSourceRawRequest(RequestBase request, CallHandleContext context, AsyncCallback callback, object state);
        SendRequestResult EndSendSourceRawRequest(IAsyncResult ar);
        /// <summary>
        /// Drops what the source holds for the context, so later reads fetch the values again.
        /// </summary>
        void Invalidate(CallHandleContext context);
    }
}
