/*
 * Translates the IEddWrapper calls into the native EDD engine's protobuf-based exports. A static
 * table, filled once per process, maps each request message type to its export. Call looks the
 * export up by the request's type, and the public methods only build the request with
 * ProtobufConverter and convert the reply back into the interop types. All instance calls go
 * through the handle set by Create, so Create must come first and Dispose last. Actions run in
 * steps: BeginInvokeAction or BeginInvokeVariableAction starts one and stores its completion
 * callback, EndAction is called until the result is no longer MethodStillRunning, and CancelAction
 * can stop the action in between.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using EddWrapperXP.Interop.Proxy.pInvoke.Exceptions;
using EddWrapperXP.Interop.Proxy.pInvoke.Helpers;
using EddWrapperXP.Interop.Proxy.pInvoke.Serializers;
using EddWrapperXP.Interop.Proxy.pInvoke.shared.Async;
using EddWrapperXP.Interop.Proxy.pInvoke.shared.Helpers;
using EddWrapperXProto;
using Google.Protobuf;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using BlockReferenceList = Velledex.CCS.Configuration.EddWrapper.Interop.BlockReferenceList;
using CommProtocol = Velledex.CCS.Configuration.EddWrapper.Interop.CommProtocol;
using EddWrapperErrorStruct = Velledex.CCS.Configuration.EddWrapper.Interop.EddWrapperErrorStruct;
using ItemSpec = Velledex.CCS.Configuration.EddWrapper.Interop.ItemSpec;
using ItemType = Velledex.CCS.Configuration.EddWrapper.Interop.ItemType;
using ParamType = Velledex.CCS.Configuration.EddWrapper.Interop.ParamType;
using WrapperAttributeEnum = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperAttributeEnum;
using WrapperAttributeResponse = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperAttributeResponse;
using WrapperCommandList = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperCommandList;
using WrapperCommandType = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperCommandType;
using WrapperDefaultValues = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperDefaultValues;
using WrapperEndMethodEnumerations = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperEndMethodEnumerations;
using WrapperHeaderInfo = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperHeaderInfo;
using WrapperMethodAsyncResult = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperMethodAsyncResult;
using WrapperReference = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperReference;
using WrapperReferenceList = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperReferenceList;
using WrapperResponseCode = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperResponseCode;
using WrapperValueArgument = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperValueArgument;
using WrapperVectors = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperVectors;
using WrapperWorkspaceInformation = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperWorkspaceInformation;

namespace EddWrapper
{
    /// <summary>
    /// The EDD engine: IEddWrapper over the native library's exports (PInvokeSignatures). Each call
    /// serializes its request message, calls the export registered for the request type, parses the
    /// response and frees it; the int result is the engine's error code (0 is success) and the
    /// error struct comes back as the engine filled it. Create makes the native instance and hands
    /// it the callbacks; Dispose releases it.
    /// </summary>
    public class EddWrapperClass : IEddWrapper
    {
        /// <summary>
        /// Zero before Create and after Dispose. Every other method hands it to the native side as
        /// it stands, so they all need a successful Create first.
        /// </summary>
        private IntPtr _handle;
        /// <summary>
        /// Adapter over the caller's callbacks, built by Create; BeginAction gives each action its
        /// own copy of it.
        /// </summary>
        private Callbacks _callbacks;

        // Handed to native code as raw function pointers: kept here until Dispose.
        private PInvokeSignatures.ParamValueCallbackGetValueDelegate _paramValueCallback;
        private PInvokeSignatures.BuiltinSupportCallbackExecuteBuiltinDelegate _builtinCallback;
        private PInvokeSignatures.WrapperLoggerShouldLogDelegate _shouldLogCallback;
        private PInvokeSignatures.WrapperLoggerLogDelegate _logCallback;

        // The completion callback of each running action, by the native async result, kept until
        // EndAction finds the action over (a cancelled action still completes through it).
        private readonly Dictionary<IntPtr, PInvokeSignatures.Wrapper_Method_Callback> _actionCallbacks =
            new Dictionary<IntPtr, PInvokeSignatures.Wrapper_Method_Callback>();

        /// <summary>
        /// Runs once, before the class is first used. The request type is the lookup key, so a
        /// request message without an entry here has no export for Call to find.
        /// </summary>
        static EddWrapperClass()
        {
            var calls = ProtobufCallManager.Instance;
            calls.EnsureRegistered(typeof(GetItemByItemIdExRequest), PInvokeSignatures.EddWrapperXP_GetItemByIdEx);
            calls.EnsureRegistered(typeof(GetChildrenExRequest), PInvokeSignatures.EddWrapperXP_GetChildrenEx);
            calls.EnsureRegistered(typeof(GetUpdateParameterIdsExRequest), PInvokeSignatures.EddWrapperXP_GetUpdateParameterIdsEx);
            calls.EnsureRegistered(typeof(GetGridVectorsExRequest), PInvokeSignatures.EddWrapperXP_GetGridVectorsEx);
            calls.EnsureRegistered(typeof(GetImageDataExRequest), PInvokeSignatures.EddWrapperXP_GetImageDataEx);
            calls.EnsureRegistered(typeof(DoItemsExistExRequest), PInvokeSignatures.EddWrapperXP_DoItemsExistEx);
            calls.EnsureRegistered(typeof(GetRelationWatchParameterIdsExRequest), PInvokeSignatures.EddWrapperXP_GetRelationWatchParameterIdsEx);
            calls.EnsureRegistered(typeof(GetParamTypeAndSizeExRequest), PInvokeSignatures.EddWrapperXP_GetParamTypeAndSizeEx);
            calls.EnsureRegistered(typeof(GetTemplateDefaultValuesExRequest), PInvokeSignatures.EddWrapperXP_GetTemplateDefaultValuesEx);
            calls.EnsureRegistered(typeof(GetWriteAsOneSetExRequest), PInvokeSignatures.EddWrapperXP_GetWriteAsOneSetEx);
            calls.EnsureRegistered(typeof(GetMethodSetExRequest), PInvokeSignatures.EddWrapperXP_GetMethodSetEx);
            calls.EnsureRegistered(typeof(GetTemplateSetExRequest), PInvokeSignatures.EddWrapperXP_GetTemplateSetEx);
            calls.EnsureRegistered(typeof(GetUnitsIdExRequest), PInvokeSignatures.EddWrapperXP_GetUnitsIdEx);
            calls.EnsureRegistered(typeof(GetParameterSetExRequest), PInvokeSignatures.EddWrapperXP_GetParameterSetEx);
            calls.EnsureRegistered(typeof(GetCriticalParameterSetExRequest), PInvokeSignatures.EddWrapperXP_GetCriticalParameterSetEx);
            calls.EnsureRegistered(typeof(GetReferenceArraySetExRequest), PInvokeSignatures.EddWrapperXP_GetReferenceArraySetEx);
            calls.EnsureRegistered(typeof(GetBlockSetExRequest), PInvokeSignatures.EddWrapperXP_GetBlockSetEx);
            calls.EnsureRegistered(typeof(GetCollectionSetExRequest), PInvokeSignatures.EddWrapperXP_GetCollectionSetEx);
            calls.EnsureRegistered(typeof(GetFileSetExRequest), PInvokeSignatures.EddWrapperXP_GetFileSetEx);
            calls.EnsureRegistered(typeof(GetListSetExRequest), PInvokeSignatures.EddWrapperXP_GetListSetEx);
            calls.EnsureRegistered(typeof(GetRefreshRelationSetExRequest), PInvokeSignatures.EddWrapperXP_GetRefreshRelationSetEx);
            calls.EnsureRegistered(typeof(GetUnitRelationSetExRequest), PInvokeSignatures.EddWrapperXP_GetUnitRelationSetEx);
            calls.EnsureRegistered(typeof(GetParameterListSetExRequest), PInvokeSignatures.EddWrapperXP_GetParameterListSetEx);
            calls.EnsureRegistered(typeof(GetCommandListExRequest), PInvokeSignatures.EddWrapperXP_GetCommandListEx);
            calls.EnsureRegistered(typeof(GetCommandTransactionExRequest), PInvokeSignatures.EddWrapperXP_GetCommandTransactionEx);
            calls.EnsureRegistered(typeof(GetCommandItemIdByNumberExRequest), PInvokeSignatures.EddWrapperXP_GetCommandItemIdByNumberEx);
            calls.EnsureRegistered(typeof(GetCmdTransactionResponseCodeDefinitionExRequest), PInvokeSignatures.EddWrapperXP_GetCmdTransactionResponseCodeDefinitionEx);
            calls.EnsureRegistered(typeof(GetHeaderInformationExRequest), PInvokeSignatures.EddWrapperXP_GetHeaderInformationEx);
            calls.EnsureRegistered(typeof(GetAxisMinMaxExRequest), PInvokeSignatures.EddWrapperXP_GetAxisMinMaxEx);
            calls.EnsureRegistered(typeof(GetParameterMemberNameByParamIdExRequest), PInvokeSignatures.EddWrapperXP_GetParameterMemberNameByParamIdEx);
            calls.EnsureRegistered(typeof(GetListCountExRequest), PInvokeSignatures.EddWrapperXP_GetListCountEx);
            // Two plain messages double as request types: a SymbolName request asks for the item
            // id, and an ItemID request asks for the symbol name, and each is answered with the
            // other message.
            calls.EnsureRegistered(typeof(SymbolName), PInvokeSignatures.EddWrapperXP_GetItemIdFromSymbolNameEx);
            calls.EnsureRegistered(typeof(ItemID), PInvokeSignatures.EddWrapperXP_GetSymbolNameFromItemIdEx);
            calls.EnsureRegistered(typeof(AddFFBlocksExRequest), PInvokeSignatures.EddWrapperXP_AddFFBlocksEx);
            calls.EnsureRegistered(typeof(GetFFTopLevelMenusExRequest), PInvokeSignatures.EddWrapperXP_GetFFTopLevelMenus);
            calls.EnsureRegistered(typeof(GetVariableListByIdExRequest), PInvokeSignatures.EddWrapperXP_GetVariableListById);
            calls.EnsureRegistered(typeof(GetCharacteristicsItemIdByBlockExRequest), PInvokeSignatures.EddWrapperXP_GetCharacteristicsItemIdByBlockEx);
            calls.EnsureRegistered(typeof(GetStringTranslationExRequest), PInvokeSignatures.EddWrapperXP_GetStringTranslationEx);

            // The action exports have other signatures, so each shape has its own manager: one
            // with a completion callback for the begin calls, one with a protobuf reply for
            // EndAction, and one with neither for CancelAction.
            ProtobufAsyncCallWithCallbackManager.Instance.EnsureRegistered(typeof(BeginInvokeActionExRequest),
                (ProtobufAsyncPInvokeCallWithCallback)PInvokeSignatures.EddWrapperXP_BeginInvokeActionEx);
            ProtobufAsyncCallWithCallbackManager.Instance.EnsureRegistered(typeof(BeginInvokeVariableActionExRequest),
                (ProtobufAsyncPInvokeCallWithCallback)PInvokeSignatures.EddWrapperXP_BeginInvokeVariableActionEx);
            ProtobufAsyncCallWithProtoResponseManager.Instance.EnsureRegistered(typeof(EndActionExRequest),
                (ProtobufAsyncPInvokeCallWithResponse)PInvokeSignatures.EddWrapperXP_EndActionEx);
            ProtobufAsyncCallManager.Instance.EnsureRegistered(typeof(CancelActionExRequest),
                (ProtobufAsyncPinvokeCall)PInvokeSignatures.EddWrapperXP_CancelActionEx);
        }

        /// <summary>
        /// Makes the native instance and loads the device description binFilePath with configXml.
        /// The callbacks stay in use until Dispose. A second Create on the same object throws.
        /// </summary>
        public int Create(string binFilePath, CommProtocol protocol, IParamValueCallback paramValueCallback,
            IBuiltinSupportCallback builtinCallback, IWrapperLogger wrapperLogger, string configXml,
            out EddWrapperErrorStruct erReturn)
        {
            // The check comes before the callback fields are replaced, so a running instance keeps
            // the delegates it was given.
            if (_handle != IntPtr.Zero)
                throw new ObjectAlreadyCreatedException("The EDD engine instance has already been created.");

            _callbacks = new Callbacks(paramValueCallback, builtinCallback, wrapperLogger);
            // Each delegate is created once, and that same instance goes to the native side, so
            // the field holds exactly what native code points to.
            _paramValueCallback = _callbacks.GetParamValueCallback;
            _builtinCallback = _callbacks.ExecuteBuiltin;
            _shouldLogCallback = _callbacks.ShouldLogCallback;
            _logCallback = _callbacks.LogCallback;

            // The instance is made before loading. If loading then fails, the handle stays set, so
            // Dispose still releases it and a later Create on this object throws.
            _handle = PInvokeSignatures.EddWrapperXP_EddWrapperObject_CreateInstance();

            var arguments = new EddCreateArgs { BinPath = binFilePath ?? string.Empty, ConfigXml = configXml ?? string.Empty };
            var request = new ProtoWrapperArgument();
            // With receiverFrees false, the request buffer stays owned here; the finally frees it
            // whether the export returns or throws.
            ProtoWrapperArguments.Set(arguments, ref request, receiverFrees: false);
            // The struct is passed by reference, so it starts empty and the engine fills it in.
            erReturn = new EddWrapperErrorStruct();
            try
            {
                // The engine fills erReturn and sets erCode, and that code is what Create returns.
                PInvokeSignatures.EddWrapperXP_CreateEx(_handle, protocol, _paramValueCallback, _builtinCallback,
                    _shouldLogCallback, _logCallback, ref request, ref erReturn, out int erCode);
                return erCode;
            }
            finally
            {
                ProtoWrapperArguments.Free(ref request);
            }
        }

        public int DoesItemExist(uint itemId, out int exist, out EddWrapperErrorStruct erReturn)
        {
            // A direct export without protobuf; its bool result is reported as 1 or 0.
            PInvokeSignatures.EddWrapperXP_DoesItemExist(_handle, itemId, out bool itemExists, out erReturn, out int erCode);
            exist = itemExists ? 1 : 0;
            return erCode;
        }

        public int DoItemsExist(uint[] idListSafeArray, out int[] existListSafeArray, out EddWrapperErrorStruct erReturn)
        {
            int erCode = Call(ProtobufConverter.BuildDoItemsExistExRequest(idListSafeArray), out DoItemsExistExResponse response, out erReturn);
            // The list is converted from the reply even when the error code is not 0.
            existListSafeArray = ProtobufConverter.GetDoItemsExistExResponse(response);
            return erCode;
        }

        public int GetItemIdFromSymbolName(string symbolName, out uint itemId, out EddWrapperErrorStruct erReturn)
        {
            // A null name goes out empty; the reply's item id is returned as given.
            int erCode = Call(new SymbolName { SymbolName_ = symbolName ?? string.Empty }, out ItemID response, out erReturn);
            itemId = response.ItemId;
            return erCode;
        }

        public int GetSymbolNameFromItemId(uint itemId, out string symbolName, out EddWrapperErrorStruct erReturn)
        {
            int erCode = Call(new ItemID { ItemId = itemId }, out SymbolName response, out erReturn);
            // The reply's symbol name is returned as given, also when the code reports an error.
            symbolName = response.SymbolName_;
            return erCode;
        }

        public int GetChildren(int BlockInstance, ref ItemSpec item, uint callHandle, WrapperAttributeEnum attrEnum,
            string languageName, out WrapperReferenceList itemlist, out EddWrapperErrorStruct erReturn)
        {
            // The block instance, call handle and attribute selection go into the request
            // unchanged; a null language goes out empty.
            var request = ProtobufConverter.BuildGetChildrenRequest(BlockInstance, item, callHandle, attrEnum, Text(languageName));
            int erCode = Call(request, out GetChildrenExResponse response, out erReturn);
            itemlist = ProtobufConverter.GetNativeGetChildrenResponse(response);
            return erCode;
        }

        public int GetAttributes(ref ItemSpec item, ref WrapperWorkspaceInformation wsInfo, WrapperAttributeEnum[] attributeTypes,
            string languageName, out WrapperAttributeResponse attributeResponse)
        {
            // This export has no error struct, so it is called directly rather than through Call,
            // and only the error code comes back.
            var message = ProtobufConverter.BuildGetAttributesExRequest2(item, wsInfo, attributeTypes, Text(languageName));
            var request = new ProtoWrapperArgument();
            var response = new ProtoWrapperArgument();
            ProtoWrapperArguments.Set(message, ref request, receiverFrees: false);
            try
            {
                PInvokeSignatures.EddWrapperXP_GetAttributesEx(_handle, ref request, ref response, out int erCode);
                // Parse frees the native reply even if conversion fails; the finally then frees
                // the request.
                attributeResponse = ProtobufConverter.GetNativeGetAttributesResponse(Parse<GetAttributesExResponse>(ref response));
                return erCode;
            }
            finally
            {
                ProtoWrapperArguments.Free(ref request);
            }
        }

        public int GetAttributes(ItemSpec item, WrapperWorkspaceInformation wsInfo, WrapperAttributeEnum[] attributeTypes,
            string languageName, out WrapperAttributeResponse attributeResponse)
        {
            // The two structs are local copies passed by reference, so anything the engine writes
            // into them never reaches the caller's values.
            return GetAttributes(ref item, ref wsInfo, attributeTypes, languageName, out attributeResponse);
        }

        public int GetParameterSet(int BlockInstance, string languageName, out WrapperReferenceList itemlist,
            out EddWrapperErrorStruct erReturn)
        {
            var request = ProtobufConverter.BuildGetParameterSetExRequest(BlockInstance, Text(languageName));
            int erCode = Call(request, out GetParameterSetExResponse response, out erReturn);
            // The reply's parameter list is converted here rather than by the set converter; a
            // null list becomes an empty one.
            itemlist = ToReferenceList(response.ParameterList);
            return erCode;
        }

        public int GetItemById(int BlockInstance, uint itemId, out WrapperReference item, out EddWrapperErrorStruct erReturn)
        {
            int erCode = Call(ProtobufConverter.BuildGetItemByItemIdExRequest(BlockInstance, itemId), out GetItemByItemIdExResponse response, out erReturn);
            item = ProtobufConverter.GetNativeGetItemByIdResponse(response);
            return erCode;
        }

        public int GetCriticalParameterSet(int BlockInstance, string languageName, out WrapperReferenceList itemlist,
            out EddWrapperErrorStruct erReturn)
        {
            // Answered with the shared set reply, which CallSet converts.
            return CallSet(ProtobufConverter.BuildGetCriticalParameterSetExRequest(BlockInstance, Text(languageName)), out itemlist, out erReturn);
        }

        public int GetParamTypeAndSize(int BlockInstance, WrapperReference reference, out ParamType type, out ushort size,
            out EddWrapperErrorStruct erReturn)
        {
            int erCode = Call(ProtobufConverter.BuildGetParamTypeAndSizeExRequest(BlockInstance, reference), out GetParamTypeAndSizeExResponse response, out erReturn);
            // Type and size are read from the reply whatever the error code.
            ProtobufConverter.GetNativeGetParamTypeAndSizeExResponse(response, out type, out size);
            return erCode;
        }

        /// <summary>
        /// The reply names each command by its item id; the command number of each element is read
        /// from the element's transaction.
        /// </summary>
        public int GetCommandList(WrapperReference parameterRefId, WrapperCommandType type, out WrapperCommandList commandList,
            out EddWrapperErrorStruct erReturn)
        {
            int erCode = Call(ProtobufConverter.BuildGetCommandListExRequest(parameterRefId, type), out GetCommandListExResponse response, out erReturn);
            commandList = ProtobufConverter.GetGetCommandListExResponse(response);
            // One extra lookup per element fills in its command number. With three elements, the
            // method makes seven native calls: one for the list and two for each element, because
            // GetCommandTransaction also looks up the symbol name.
            for (uint i = 0; i < commandList.CommandListElementCount; i++)
            {
                // The converter's elements are taken to be WrapperCommandListElementClass; any
                // other type would throw here.
                var element = (WrapperCommandListElementClass)commandList.GetCommandListElement(i);
                var command = new ItemSpec { _itemId = element.CommandId, _itemType = ItemType.Command };
                // The lookup's error code is checked, but its error struct is dropped. An element
                // whose lookup fails, or whose transaction is not HART, keeps the command number
                // it had. The list call's error code is still what the method returns.
                if (GetCommandTransaction(ref command, element.TransactionNumber, 0, out var transaction, out _) == 0 &&
                    transaction is IHartCommandTransaction hartTransaction)
                    element.CommandNumber = hartTransaction.CommandNumber;
            }
            return erCode;
        }

        public int GetCommandItemIdByNumber(uint commandNumber, out uint commandItemId, out EddWrapperErrorStruct erReturn)
        {
            int erCode = Call(ProtobufConverter.BuildGetCommandItemIdByNumberExRequest(commandNumber), out GetCommandItemIdByNumberExResponse response, out erReturn);
            commandItemId = ProtobufConverter.GetGetCommandItemIdByNumberExResponse(response);
            return erCode;
        }

        /// <summary>
        /// The transaction's item id is the command's, and its name the command's symbol name.
        /// </summary>
        public int GetCommandTransaction(ref ItemSpec item, uint TransactionNumber, uint callHandle,
            out IWrapperCommandTransaction commandTransaction, out EddWrapperErrorStruct erReturn)
        {
            var request = ProtobufConverter.BuildGetCommandTransactionExRequest(item, TransactionNumber, callHandle);
            int erCode = Call(request, out GetCommandTransactionExResponse response, out erReturn);
            // Stays null unless the engine succeeds; on failure nothing is converted.
            commandTransaction = null;
            if (erCode != 0)
                return erCode;

            commandTransaction = ProtobufConverter.GetGetCommandTransactionExResponse(response);
            // The name lookup's error is ignored, so the name is whatever that reply held.
            GetSymbolNameFromItemId(item._itemId, out string name, out _);
            // Only the HART and GPE transaction classes carry these fields; any other transaction
            // is returned without them.
            if (commandTransaction is WrapperHartCommandTransactionClass hart)
            {
                hart.CommandItemId = item._itemId;
                hart.Name = name;
            }
            else if (commandTransaction is WrapperGpeCommandTransaction gpe)
            {
                gpe.CommandItemId = item._itemId;
                gpe.Name = name;
            }
            return erCode;
        }

        public int GetCmdTransactionResponseCodeDefinition(ref ItemSpec item, uint TransactionNumber, ushort code,
            uint callHandle, out WrapperResponseCode responseCode, out string desc, out string Help,
            out EddWrapperErrorStruct erReturn)
        {
            var request = ProtobufConverter.BuildGetCmdTransactionResponseCodeDefinitionExRequest(item, TransactionNumber, code, callHandle);
            int erCode = Call(request, out GetCmdTransactionResponseCodeDefinitionExResponse response, out erReturn);
            // All three outputs come from the reply, even when the error code is not 0.
            ProtobufConverter.GetGetCmdTransactionResponseCodeDefinitionResponse(response, out responseCode, out desc, out Help);
            return erCode;
        }

        public int GetReferenceArraySet(int BlockInstance, string languageName, out WrapperReferenceList childList,
            out EddWrapperErrorStruct errReturn)
        {
            return CallSet(ProtobufConverter.BuildGetReferenceArraySetExRequest(BlockInstance, Text(languageName)), out childList, out errReturn);
        }

        public int GetUnitsId(WrapperReference itemReference, int BlockInstance, uint callHandle, string languageName,
            out WrapperReference unitReference, out EddWrapperErrorStruct errorReturn)
        {
            var request = ProtobufConverter.BuildGetUnitsIdExRequest(itemReference, BlockInstance, callHandle, Text(languageName));
            int erCode = Call(request, out GetUnitsIdExResponse response, out errorReturn);
            unitReference = ProtobufConverter.GetGetUnitsIdExResponse(response);
            return erCode;
        }

        public int GetWriteAsOneSet(int BlockInstance, string languageName, out WrapperReferenceList itemlist,
            out EddWrapperErrorStruct errReturn)
        {
            int erCode = Call(ProtobufConverter.BuildGetWriteAsOneSetExRequest(BlockInstance, Text(languageName)), out GetWriteAsOneSetExResponse response, out errReturn);
            itemlist = ProtobufConverter.GetGetWriteAsOneSetExResponse(response);
            return erCode;
        }

        public int GetImageData(ref ItemSpec item, int BlockInstance, uint callHandle, string languageName,
            out WrapperImageData ImageData, out EddWrapperErrorStruct errReturn)
        {
            var request = ProtobufConverter.BuildGetImageDataExRequest(item, BlockInstance, callHandle, Text(languageName));
            int erCode = Call(request, out GetImageDataExResponse response, out errReturn);
            ImageData = ProtobufConverter.GetNativeGetImageDataResponse(response);
            return erCode;
        }

        public int GetGridVectors(ref ItemSpec item, int BlockInstance, uint callHandle, string languageName,
            out WrapperVectors Vectors, out EddWrapperErrorStruct errReturn)
        {
            var request = ProtobufConverter.BuildGetGridVectorsExRequest(item, BlockInstance, callHandle, Text(languageName));
            int erCode = Call(request, out GetGridVectorsExResponse response, out errReturn);
            Vectors = ProtobufConverter.GetNativeGridVectorsResponse(response);
            return erCode;
        }

        public int BeginInvokeAction(int BlockInstance, uint callHandle, string languageName, string Definition,
            IWrapperMethodCallback pMethodCallback, object asyncState, out WrapperMethodAsyncResult asynchResult)
        {
            // The converter puts asyncState into the request; a null language or definition goes
            // out empty.
            var request = ProtobufConverter.BuildBeginInvokeActionExRequest(BlockInstance, callHandle, Text(languageName), Text(Definition), asyncState);
            return BeginAction(request, pMethodCallback, out asynchResult);
        }

        public int BeginInvokeVariableAction(int BlockInstance, uint callHandle, string languageName,
            WrapperValueArgument pActionValue, ParamType pType, ushort nSize, string Definition,
            IWrapperMethodCallback pMethodCallback, object asyncState, out WrapperMethodAsyncResult asynchResult)
        {
            // The value, its type and its size go into the request next to the definition text.
            var request = ProtobufConverter.BuildBeginInvokeVariableActionExRequest(BlockInstance, callHandle, Text(languageName),
                pActionValue, pType, nSize, Text(Definition), asyncState);
            return BeginAction(request, pMethodCallback, out asynchResult);
        }

        public void CancelAction(WrapperMethodAsyncResult asynchResult, uint callHandle)
        {
            // A result that did not come from BeginAction maps to the default interop, whose self
            // pointer is zero.
            var interop = InteropOf(asynchResult);
            var message = new CancelActionExRequest { WrapperMethodAsyncResult = asynchResult.ToProtobuf() };
            var request = new ProtoWrapperArgument();
            ProtoWrapperArguments.Set(message, ref request, receiverFrees: false);
            try
            {
                var call = ProtobufAsyncCallManager.Instance.Get(typeof(CancelActionExRequest));
                // The export's status is discarded, and the stored completion callback stays
                // registered; only EndAction or Dispose removes it.
                call(_handle, ref request, ref interop, out _);
            }
            finally
            {
                ProtoWrapperArguments.Free(ref request);
            }
        }

        public WrapperEndMethodEnumerations EndAction(WrapperMethodAsyncResult asynchResult, uint callHandle)
        {
            var interop = InteropOf(asynchResult);
            // The request is built from the wrapper object, while the interop is handed to the
            // export separately.
            var message = ProtobufConverter.BuildEndActionExRequest(asynchResult);
            var request = new ProtoWrapperArgument();
            var response = new ProtoWrapperArgument();
            ProtoWrapperArguments.Set(message, ref request, receiverFrees: false);
            // Starts as MethodStillRunning so that, if the call or the parse throws, the finally
            // keeps the callback registered.
            var result = WrapperEndMethodEnumerations.MethodStillRunning;
            try
            {
                var call = ProtobufAsyncCallWithProtoResponseManager.Instance.Get(typeof(EndActionExRequest));
                // The export's status is discarded; the result comes only from the parsed reply.
                call(_handle, ref request, ref response, ref interop, out _);
                result = (WrapperEndMethodEnumerations)Parse<EndActionExResponse>(ref response).EndMethodResult;
                return result;
            }
            finally
            {
                ProtoWrapperArguments.Free(ref request);
                // A caller polls EndAction until the result changes. Only the first call that sees
                // the action over drops its callback, and later calls find nothing to remove.
                if (result != WrapperEndMethodEnumerations.MethodStillRunning)
                    ReleaseActionCallback(interop.self);
            }
        }

        public int GetStringTranslation(string inputString, string languageCode, out string outputString,
            out EddWrapperErrorStruct errStruct)
        {
            var request = ProtobufConverter.BuildGetStringTranslationExRequest(Text(inputString), Text(languageCode));
            int erCode = Call(request, out GetStringTranslationExResponse response, out errStruct);
            outputString = ProtobufConverter.GetGetStringTranslationExResponse(response);
            return erCode;
        }

        public int GetRelationWatchParameterIds(WrapperReference updateReference, int BlockInstance, uint callHandle,
            string languageName, out WrapperReferenceList watchParameterList, out EddWrapperErrorStruct errorReturn)
        {
            var request = ProtobufConverter.BuildGetRelationWatchParameterIdsExRequest(updateReference, BlockInstance, callHandle, Text(languageName));
            int erCode = Call(request, out GetRelationWatchParameterIdsExResponse response, out errorReturn);
            watchParameterList = ProtobufConverter.GetGetRelationWatchParameterIdsExResponse(response);
            return erCode;
        }

        public int GetUpdateParameterIds(WrapperReference watchReference, int BlockInstance, uint callHandle, string languageName,
            out WrapperReferenceList updateParameterList, out EddWrapperErrorStruct errorReturn)
        {
            var request = ProtobufConverter.BuildGetUpdateParameterIdsExRequest(watchReference, BlockInstance, callHandle, Text(languageName));
            int erCode = Call(request, out GetUpdateParameterIdsExResponse response, out errorReturn);
            // A reply without a list yields an empty reference list instead of going through the
            // converter.
            updateParameterList = response.UpdateParameterList == null
                ? ToReferenceList(null)
                : ProtobufConverter.GetUpdateParameterIdsExResponse(response);
            return erCode;
        }

        public int GetFileSet(int BlockInstance, out WrapperReferenceList itemlist, out EddWrapperErrorStruct erReturn)
        {
            return CallSet(ProtobufConverter.BuildGetFileSetExRequest(BlockInstance), out itemlist, out erReturn);
        }

        public int AddFFBlocks(BlockReferenceList blocklist, out int[] instanceArray, out EddWrapperErrorStruct erReturn)
        {
            int erCode = Call(ProtobufConverter.BuildAddFFBlocksExRequest(blocklist), out AddFFBlocksExResponse response, out erReturn);
            instanceArray = ProtobufConverter.GetAddFFBlocksExResponse(response);
            return erCode;
        }

        public int GetFFTopLevelMenus(int BlockInstance, string language, out WrapperReferenceList itemlist,
            out EddWrapperErrorStruct erReturn)
        {
            int erCode = Call(ProtobufConverter.BuildGetFFTopLevelMenusExRequest(BlockInstance, Text(language)), out GetFFTopLevelMenusExResponse response, out erReturn);
            itemlist = ProtobufConverter.GetGetFFTopLevelMenusResponse(response);
            return erCode;
        }

        public int GetCollectionSet(int BlockInstance, string languageName, out WrapperReferenceList itemlist,
            out EddWrapperErrorStruct errReturn)
        {
            return CallSet(ProtobufConverter.BuildGetCollectionSetExRequest(BlockInstance, Text(languageName)), out itemlist, out errReturn);
        }

        /// <summary>
        /// The language goes to the engine as a NUL-terminated UTF-8 string.
        /// </summary>
        public int GetParamOffset(int BlockInstance, uint itemId, ref WrapperWorkspaceInformation wsInfo, string languageName,
            out ushort offset, out EddWrapperErrorStruct erReturn)
        {
            // A language of "de" becomes three bytes, the two letters and the terminator; a
            // non-ASCII letter takes two or more bytes.
            var bytes = Encoding.UTF8.GetBytes(Text(languageName) + "\0");
            // The buffer is unmanaged and is freed in the finally, also when the export throws.
            IntPtr language = Marshal.AllocHGlobal(bytes.Length);
            try
            {
                Marshal.Copy(bytes, 0, language, bytes.Length);
                PInvokeSignatures.EddWrapperXP_GetParamOffsetEx(_handle, BlockInstance, itemId, ref wsInfo, language,
                    out offset, out erReturn, out int erCode);
                return erCode;
            }
            finally
            {
                Marshal.FreeHGlobal(language);
            }
        }

        public int GetParamOffset(int BlockInstance, uint itemId, WrapperWorkspaceInformation wsInfo, string languageName,
            out ushort offset, out EddWrapperErrorStruct erReturn)
        {
            // A local copy is passed by reference, so the engine's changes to the workspace
            // information stay in the copy.
            return GetParamOffset(BlockInstance, itemId, ref wsInfo, languageName, out offset, out erReturn);
        }

        public int GetBlockSet(out WrapperReferenceList itemlist, out EddWrapperErrorStruct erReturn)
        {
            // The block set takes no parameters, so an empty request is sent.
            return CallSet(new GetBlockSetExRequest(), out itemlist, out erReturn);
        }

        public int GetListCount(int BlockInstance, uint itemId, uint callHandle, string languageName, out uint count,
            out WrapperReference countParam, out EddWrapperErrorStruct erReturn)
        {
            var request = ProtobufConverter.BuildGetListCountExRequest(BlockInstance, itemId, callHandle, Text(languageName));
            int erCode = Call(request, out GetListCountExResponse response, out erReturn);
            // count and countParam come from the reply whatever the error code.
            ProtobufConverter.GetGetListCountExResponse(response, out count, out countParam);
            return erCode;
        }

        public int GetAxisMinMax(int BlockInstance, uint itemId, WrapperAttributeEnum attributeEnum, uint callHandle,
            string languageName, out WrapperValueArgument value, out WrapperReference paramReference,
            out EddWrapperErrorStruct erReturn)
        {
            var request = ProtobufConverter.BuildGetAxisMinMaxExRequest(BlockInstance, itemId, attributeEnum, callHandle, Text(languageName));
            int erCode = Call(request, out GetAxisMinMaxExResponse response, out erReturn);
            ProtobufConverter.GetGetAxisMinMaxExResponse(response, out value, out paramReference);
            return erCode;
        }

        public int GetParameterMemberNameByParamId(int BlockInstance, uint paramId, string language, out string memberName,
            out EddWrapperErrorStruct erInfo)
        {
            var request = ProtobufConverter.BuildGetParameterMemberNameByParamIdExRequest(BlockInstance, paramId, Text(language));
            int erCode = Call(request, out GetParameterMemberNameByParamIdExResponse response, out erInfo);
            memberName = ProtobufConverter.GetGetParameterMemberNameByParamIdExResponse(response);
            return erCode;
        }

        public int GetListSet(int BlockInstance, out WrapperReferenceList itemlist, out EddWrapperErrorStruct erReturn)
        {
            return CallSet(ProtobufConverter.BuildGetListSetExRequest(BlockInstance), out itemlist, out erReturn);
        }

        public int GetMethodSet(int BlockInstance, string languageName, uint callHandle, out WrapperReferenceList itemlist,
            out EddWrapperErrorStruct erReturn)
        {
            return CallSet(ProtobufConverter.BuildGetMethodSetExRequest(BlockInstance, callHandle, Text(languageName)), out itemlist, out erReturn);
        }

        public int GetTemplateSet(int BlockInstance, string languageName, uint callHandle, out WrapperReferenceList itemlist,
            out EddWrapperErrorStruct erReturn)
        {
            return CallSet(ProtobufConverter.BuildGetTemplateSetExRequest(BlockInstance, callHandle, Text(languageName)), out itemlist, out erReturn);
        }

        public int GetTemplateDefaultValues(int BlockInstance, ref ItemSpec item, uint callHandle, string languageName,
            out WrapperDefaultValues values, out EddWrapperErrorStruct errReturn)
        {
            var request = ProtobufConverter.BuildGetTemplateDefaultValuesExRequest(BlockInstance, ref item, callHandle, Text(languageName));
            int erCode = Call(request, out GetTemplateDefaultValuesExResponse response, out errReturn);
            values = ProtobufConverter.GetGetTemplateDefaultValuesExResponse(response);
            return erCode;
        }

        public int GetUnitRelationSet(int BlockInstance, string languageName, out WrapperReferenceList itemlist,
            out EddWrapperErrorStruct erReturn)
        {
            return CallSet(ProtobufConverter.BuildGetUnitRelationSetExRequest(BlockInstance, Text(languageName)), out itemlist, out erReturn);
        }

        public int GetRefreshRelationSet(int BlockInstance, string languageName, out WrapperReferenceList itemlist,
            out EddWrapperErrorStruct erReturn)
        {
            return CallSet(ProtobufConverter.BuildGetRefreshRelationSetExRequest(BlockInstance, Text(languageName)), out itemlist, out erReturn);
        }

        public int GetVariableListSet(int BlockInstance, string languageName, uint callHandle,
            out WrapperReferenceList itemlist, out EddWrapperErrorStruct erReturn)
        {
            return CallSet(ProtobufConverter.BuildGetParameterListSetExRequest(BlockInstance, callHandle, Text(languageName)), out itemlist, out erReturn);
        }

        public int GetVariableListById(int BlockInstance, string languageName, uint callHandle, uint variableListId,
            out WrapperReferenceList itemlist, out EddWrapperErrorStruct erReturn)
        {
            var request = ProtobufConverter.BuildGetVariableListByIdExRequest(BlockInstance, Text(languageName), callHandle, variableListId);
            int erCode = Call(request, out GetVariableListByIdExResponse response, out erReturn);
            itemlist = ProtobufConverter.GetGetVariableListByIdResponse(response);
            return erCode;
        }

        public int GetCharacteristicsItemIdByBlock(int BlockInstance, string languageName, out uint itemIdInDic,
            out EddWrapperErrorStruct erReturn)
        {
            var request = ProtobufConverter.BuildGetCharacteristicsItemIdByBlockExRequest(BlockInstance, Text(languageName));
            int erCode = Call(request, out GetCharacteristicsItemIdByBlockExResponse response, out erReturn);
            itemIdInDic = ProtobufConverter.GetGetCharacteristicsItemIdByBlockExResponse(response);
            return erCode;
        }

        public WrapperHeaderInfo GetHeaderInformation()
        {
            // Both the error code and the error struct are discarded; the header is converted from
            // whatever the reply held.
            Call(new GetHeaderInformationExRequest(), out GetHeaderInformationExResponse response, out _);
            return ProtobufConverter.GetGetWrapperHeaderInfoResponse(response);
        }

        /// <summary>
        /// Releases the native instance; the callbacks handed to it are let go afterwards.
        /// </summary>
        public void Dispose()
        {
            // Only a created instance is released, and the handle is zeroed afterwards, so a
            // second Dispose makes no native call.
            if (_handle != IntPtr.Zero)
                PInvokeSignatures.EddWrapperXP_EddWrapperObject_DisposeInstance(_handle);
            _handle = IntPtr.Zero;
            // The stored action callbacks and the delegate fields below are let go only after the
            // native instance is gone.
            lock (_actionCallbacks)
                _actionCallbacks.Clear();
            _paramValueCallback = null;
            _builtinCallback = null;
            _shouldLogCallback = null;
            _logCallback = null;
        }

        /// <summary>
        /// One request/response export: the request is serialized for the call and freed after it,
        /// the response parsed and then freed.
        /// </summary>
        private int Call<TRequest, TResponse>(TRequest message, out TResponse response, out EddWrapperErrorStruct erReturn)
            where TRequest : IMessage<TRequest>
            where TResponse : IMessage<TResponse>, new()
        {
            // The export is chosen by the static type TRequest, not by the message's runtime type.
            var call = ProtobufCallManager.Instance.Get(typeof(TRequest));
            var request = new ProtoWrapperArgument();
            var reply = new ProtoWrapperArgument();
            ProtoWrapperArguments.Set(message, ref request, receiverFrees: false);
            try
            {
                // The engine fills the error struct, and its code becomes the return value.
                call(_handle, ref request, ref reply, out erReturn, out int erCode);
                // The reply is parsed even when the code is not 0, so every caller gets a response
                // object to convert. Parse frees the native reply.
                response = Parse<TResponse>(ref reply);
                return erCode;
            }
            finally
            {
                // Only the request is freed here, because the reply was already freed in Parse.
                ProtoWrapperArguments.Free(ref request);
            }
        }

        /// <summary>
        /// The set queries all answer a reference list (GetXxxSetExResponse).
        /// </summary>
        private int CallSet<TRequest>(TRequest message, out WrapperReferenceList itemlist, out EddWrapperErrorStruct erReturn)
            where TRequest : IMessage<TRequest>
        {
            // The same converter turns the reply into the list for all eleven set queries that use
            // this helper.
            int erCode = Call(message, out GetXxxSetExResponse response, out erReturn);
            itemlist = ProtobufConverter.GetGetXxxSetExResponse(response);
            return erCode;
        }

        private static T Parse<T>(ref ProtoWrapperArgument reply) where T : IMessage<T>, new()
        {
            try
            {
                // Conversion can throw, and the finally frees the native reply in either case, so
                // the reply must not be used after this returns.
                ProtoSerializer.ConvertRawResponseToProtobuf(ref reply, out T message);
                return message;
            }
            finally
            {
                ProtoWrapperArguments.FreeNative(ref reply);
            }
        }

        private static WrapperReferenceList ToReferenceList(EddWrapperXProto.WrapperReferenceList list)
        {
            // A null list and a list without children both give an empty reference list.
            return new WrapperReferenceListClass(
                list?.ListOfChildren?.Select(c => c.ToWrapperReferenceInterop()).ToArray() ?? Array.Empty<WrapperReference>());
        }

        /// <summary>
        /// Protobuf strings cannot be null; a null string goes out empty.
        /// </summary>
        private static string Text(string value)
        {
            return value ?? string.Empty;
        }

        /// <summary>
        /// Starts an action: its completion callback gets its own copy of the callbacks with the
        /// caller's method callback, and is kept until EndAction or CancelAction. The async result
        /// returned is the engine's, read through the table it filled in.
        /// </summary>
        private int BeginAction<TRequest>(TRequest message, IWrapperMethodCallback methodCallback, out WrapperMethodAsyncResult asyncResult)
            where TRequest : IMessage<TRequest>
        {
            // The copy keeps the shared callbacks and adds this action's method callback, so two
            // running actions do not overwrite each other's.
            var actionCallbacks = new Callbacks(_callbacks);
            actionCallbacks.SetMethodCallback(methodCallback);
            // Held as a single delegate instance; the same one goes to the native call and into
            // the table.
            PInvokeSignatures.Wrapper_Method_Callback completion = actionCallbacks.MethodCallback;

            var interop = new WrapperMethodAsyncResultInterop();
            var request = new ProtoWrapperArgument();
            // With receiverFrees false, the native side leaves the request alone; the finally
            // frees it once the call returns.
            ProtoWrapperArguments.Set(message, ref request, receiverFrees: false);
            try
            {
                var call = ProtobufAsyncCallWithCallbackManager.Instance.Get(typeof(TRequest));
                call(_handle, ref request, completion, ref interop, out int erCode);
                // The key is the native async result that the call wrote into interop, so the
                // entry is stored only after the call, and it is stored whatever the error code.
                lock (_actionCallbacks)
                    _actionCallbacks[interop.self] = completion;
                // The returned result wraps the interop, so CancelAction and EndAction can get it
                // back through InteropOf.
                asyncResult = MethodAsyncResultWrapper.Unwrap(interop, actionCallbacks._wrapperLogger);
                return erCode;
            }
            finally
            {
                ProtoWrapperArguments.Free(ref request);
                // Keeps the delegate reachable until after the native call, even when an exception
                // skipped the table store.
                GC.KeepAlive(completion);
            }
        }

        private static WrapperMethodAsyncResultInterop InteropOf(WrapperMethodAsyncResult asyncResult)
        {
            return asyncResult is MethodAsyncResultWrapper wrapper ? wrapper.Interop : default;
        }

        /// <summary>
        /// Removing a key that is not there does nothing, so a repeated release is harmless.
        /// </summary>
        private void ReleaseActionCallback(IntPtr asyncResult)
        {
            lock (_actionCallbacks)
                _actionCallbacks.Remove(asyncResult);
        }
    }
}
