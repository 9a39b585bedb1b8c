/*
 * Implements IEddWrapper so that each call through the interface is written to a supplied logger
 * and answered with neutral results, without reading any device description data. Create stores
 * the logger in a protected field, and every other logging method writes through that field.
 * Create therefore has to run first; before it, those methods throw on the null field. Each
 * logging method builds one text line from the method name and its arguments, writes it under the
 * "eddwrapper_debug" category at Information level, and fills its out parameters with zero, null
 * or freshly constructed values. All members except Dispose are virtual, so a derived class can
 * replace single calls and keep the logged defaults for the rest.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using EddWrapperXP.Interop.Proxy.pInvoke.Helpers;

namespace EddWrapper
{
    public class EddWrapperIntermediateLoggerDecorator : IEddWrapper, IDisposable
    {
        /// <summary>
        /// Set only by Create and read by every other logging method. A second Create call replaces
        /// the logger for all later calls. Being protected, derived classes can read or reassign
        /// it.
        /// </summary>
        protected IWrapperLogger _mWrapperLogger;

        /// <summary>
        /// NoInlining keeps this method in its own stack frame, so frame 1 of the trace below
        /// belongs to the caller rather than the caller's caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static string GetCurrentMethod()
        {
            // Frame 0 of a fresh StackTrace is this method itself, so index 1 selects the method
            // that called it. Called from DoesItemExist, the result would be "DoesItemExist".
            var stackTrace = new StackTrace();
            var callerFrame = stackTrace.GetFrame(1);

            // Only the bare method name is returned, without the declaring type or parameter list,
            // so overloads such as the two GetParamOffset methods yield the same text.
            return callerFrame.GetMethod().Name;
        }

        /// <summary>
        /// Starts the call sequence by capturing the logger that all later logging methods depend
        /// on. It then logs its arguments and reports 0 with a new error struct. The file at
        /// binFilePath is not opened and configXml is not parsed.
        /// </summary>
        public virtual int Create(string binFilePath, CommProtocol protocol, IParamValueCallback paramValueCallback,
            IBuiltinSupportCallback builtinCallback, IWrapperLogger wrapperLogger, string configXml,
            out EddWrapperErrorStruct erReturn)
        {
            // Must come before the Log call below, which goes through the field rather than the
            // parameter. Swapping the two lines would make the first Create throw on a null field.
            this._mWrapperLogger = wrapperLogger;

            // Object arguments such as the callbacks and the logger appear through their ToString
            // results. A null string argument adds nothing to the concatenation, so a null path
            // shows as "binFilePath - , protocol - ...".
            _mWrapperLogger.Log("method: Create, parameters: binFilePath - " +
                                binFilePath + ", protocol - " + protocol + ", paramValueCallback - " +
                                paramValueCallback + ", builtinCallback - " +
                                builtinCallback + ", wrapperLogger - " +
                                wrapperLogger + ", configXml - " +
                                configXml, "eddwrapper_debug",
                WrapperTraceEventTypeEnum.Information);
            // A freshly constructed error struct, in the same form most methods here return,
            // paired with the 0 result below.
            erReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Logs the queried id and reports exist as 0 whatever the id. A caller treating nonzero as
        /// present will therefore see every item as absent.
        /// </summary>
        public virtual int DoesItemExist(uint itemId, out int exist, out EddWrapperErrorStruct erReturn)
        {
            _mWrapperLogger.Log("method: DoesItemExist, parameters: itemId - " + itemId, "eddwrapper_debug",
                WrapperTraceEventTypeEnum.Information);
            exist = 0;
            erReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Logs the id array as a single argument. It returns a null result array instead of one
        /// entry per id, so a caller indexing existListSafeArray must handle null.
        /// </summary>
        public virtual int DoItemsExist(uint[] idListSafeArray, out int[] existListSafeArray,
            out EddWrapperErrorStruct erReturn)
        {
            _mWrapperLogger.Log("method: DoItemsExist, parameters: idListSafeArray - " + idListSafeArray, "eddwrapper_debug",
                WrapperTraceEventTypeEnum.Information);
            existListSafeArray = null;
            erReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Returns item id 0 for any symbol name, including null or empty names, since the name is
        /// only written to the log.
        /// </summary>
        public virtual int GetItemIdFromSymbolName(string symbolName, out uint itemId, out EddWrapperErrorStruct erReturn)
        {
            _mWrapperLogger.Log("method: GetItemIdFromSymbolName, parameters: symbolName - " + symbolName, "eddwrapper_debug",
                WrapperTraceEventTypeEnum.Information);
            itemId = 0;
            erReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// The reverse of GetItemIdFromSymbolName: every id, 0 included, is answered with a null
        /// name.
        /// </summary>
        public virtual int GetSymbolNameFromItemId(uint itemId, out string symbolName, out EddWrapperErrorStruct erReturn)
        {
            _mWrapperLogger.Log("method: GetSymbolNameFromItemId, parameters: itemId - " + itemId, "eddwrapper_debug",
                WrapperTraceEventTypeEnum.Information);
            symbolName = null;
            erReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Logs the block instance, the item's id and type fields and the remaining scalars, then
        /// returns a null child list. Although item is passed by ref, nothing is written back, so
        /// the caller's ItemSpec is unchanged.
        /// </summary>
        public virtual int GetChildren(int BlockInstance, ref ItemSpec item, uint callHandle, WrapperAttributeEnum attrEnum,
            string languageName, out WrapperReferenceList itemlist, out EddWrapperErrorStruct erReturn)
        {
            // _itemId and _itemType are read directly here, while the other ItemSpec-taking
            // methods log the item through ToProtobuf.
            _mWrapperLogger.Log("method: GetChildren, parameters: BlockInstance - " + BlockInstance + ", _itemId - " +
                                item._itemId + ", _itemType - " + item._itemType + ", callHandle - " + callHandle + ", attrEnum - " + attrEnum + ", languageName - " + languageName
                , "eddwrapper_debug", WrapperTraceEventTypeEnum.Information);
            itemlist = null;
            erReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Of the two GetAttributes overloads, this ref one logs the workspace's block instance,
        /// call handle and maximum age. The signature has no error struct, so the 0 result and a
        /// null response are the whole answer.
        /// </summary>
        public virtual int GetAttributes(ref ItemSpec item, ref WrapperWorkspaceInformation wsInfo,
            WrapperAttributeEnum[] attributeTypes, string languageName, out WrapperAttributeResponse attributeResponse)
        {
            // ToProtobuf is called on the item only to produce text for the log line.
            _mWrapperLogger.Log("method: GetAttributes, parameters: item - " + item.ToProtobuf() + ", BlockInstance - " + wsInfo.BlockInstance + ", callHandle - " + wsInfo.callHandle + ", wsMaxAge - " + wsInfo.wsMaxAge + ", attributeTypes - " +
                                attributeTypes + ", languageName - " + languageName, "eddwrapper_debug"
                , WrapperTraceEventTypeEnum.Information);
            attributeResponse = null;
            return 0;
        }

        /// <summary>
        /// Differs from the ref overload only in its log line. That line records wsMaxAge, labelled
        /// "wsInfo", but not the block instance or call handle.
        /// </summary>
        public virtual int GetAttributes(ItemSpec item, WrapperWorkspaceInformation wsInfo,
            WrapperAttributeEnum[] attributeTypes, string languageName, out WrapperAttributeResponse attributeResponse)
        {
            _mWrapperLogger.Log("method: GetAttributes, parameters: item - " + item.ToProtobuf() + ", wsInfo - " + wsInfo.wsMaxAge +
                                ", attributeTypes - " + attributeTypes + ", languageName - " + languageName,
                "eddwrapper_debug"
                , WrapperTraceEventTypeEnum.Information);
            attributeResponse = null;
            return 0;
        }

        /// <summary>
        /// Like the other set queries further down (critical, reference-array, write-as-one,
        /// collection, unit-relation, refresh-relation), it logs the block instance and language
        /// and returns a null list with 0.
        /// </summary>
        public virtual int GetParameterSet(int BlockInstance, string languageName, out WrapperReferenceList itemlist,
            out EddWrapperErrorStruct erReturn)
        {
            _mWrapperLogger.Log("method: GetParameterSet, parameters: BlockInstance - " + BlockInstance + ", languageName - " +
                                languageName, "eddwrapper_debug", WrapperTraceEventTypeEnum.Information);
            itemlist = null;
            erReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Returns a null reference for every block and id pair, so a 0 result here does not imply
        /// that an item was found.
        /// </summary>
        public virtual int GetItemById(int BlockInstance, uint itemId, out WrapperReference item,
            out EddWrapperErrorStruct erReturn)
        {
            _mWrapperLogger.Log("method: GetItemById, parameters: BlockInstance - " + BlockInstance + ", itemId - " +
                                itemId, "eddwrapper_debug", WrapperTraceEventTypeEnum.Information);
            item = null;
            erReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Same shape as GetParameterSet: block instance and language logged, null list returned.
        /// </summary>
        public virtual int GetCriticalParameterSet(int BlockInstance, string languageName,
            out WrapperReferenceList itemlist, out EddWrapperErrorStruct erReturn)
        {
            _mWrapperLogger.Log("method: GetCriticalParameterSet, parameters: BlockInstance - " + BlockInstance +
                                ", languageName - " + languageName, "eddwrapper_debug",
                WrapperTraceEventTypeEnum.Information);
            itemlist = null;
            erReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// The reference is serialized through ToProtobuf for the log. The type is reported as
        /// ParamType.vtUnused and the size as 0.
        /// </summary>
        public virtual int GetParamTypeAndSize(int BlockInstance, WrapperReference reference, out ParamType type,
            out ushort size, out EddWrapperErrorStruct erReturn)
        {
            _mWrapperLogger.Log("method: GetParamTypeAndSize, parameters: BlockInstance - " + BlockInstance + ", reference - " + reference.ToProtobuf(), "eddwrapper_debug",
                WrapperTraceEventTypeEnum.Information);
            type = ParamType.vtUnused;
            size = 0;
            erReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Logs the parameter reference through ToProtobuf along with the command type, and returns
        /// a null command list.
        /// </summary>
        public virtual int GetCommandList(WrapperReference parameterRefId, WrapperCommandType type, out WrapperCommandList commandList, out EddWrapperErrorStruct erReturn)
        {
            _mWrapperLogger.Log("method: GetCommandList, parameters: parameterRefId - " + parameterRefId.ToProtobuf() + ", type - " + type, "eddwrapper_debug",
                WrapperTraceEventTypeEnum.Information);
            commandList = null;
            erReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Maps every command number, 0 included, to command item id 0.
        /// </summary>
        public virtual int GetCommandItemIdByNumber(uint commandNumber, out uint commandItemId, out EddWrapperErrorStruct erReturn)
        {
            _mWrapperLogger.Log("method: GetCommandItemIdByNumber, parameters: commandNumber - " + commandNumber, "eddwrapper_debug",
                WrapperTraceEventTypeEnum.Information);
            commandItemId = 0;
            erReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Takes item by ref like GetChildren but leaves it untouched. The transaction out value is
        /// null, so callers must not dereference it just because the result was 0.
        /// </summary>
        public virtual int GetCommandTransaction(ref ItemSpec item, uint TransactionNumber, uint callHandle, out IWrapperCommandTransaction commandTransaction, out EddWrapperErrorStruct erReturn)
        {
            _mWrapperLogger.Log("method: GetCommandTransaction, parameters: item - " + item.ToProtobuf() + ", TransactionNumber - " + TransactionNumber + ", callHandle - " +
                                callHandle, "eddwrapper_debug", WrapperTraceEventTypeEnum.Information);
            commandTransaction = null;
            erReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// The response code comes back as a newly constructed WrapperResponseCode rather than
        /// null, while the description and help strings are null.
        /// </summary>
        public virtual int GetCmdTransactionResponseCodeDefinition(ref ItemSpec item, uint TransactionNumber, ushort code, uint callHandle, out WrapperResponseCode responseCode, out string desc, out string Help, out EddWrapperErrorStruct erReturn)
        {
            _mWrapperLogger.Log("method: GetCmdTransactionResponseCodeDefinition, parameters: item - " + item.ToProtobuf() + ", TransactionNumber - " +
                                TransactionNumber + ", code - " + code + ", callHandle - " + callHandle, "eddwrapper_debug",
                WrapperTraceEventTypeEnum.Information);
            responseCode = new WrapperResponseCode();
            desc = null;
            Help = null;
            erReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Logs block instance and language and returns a null child list. The error out parameter
        /// is named errReturn but is filled the same way as erReturn elsewhere.
        /// </summary>
        public virtual int GetReferenceArraySet(int BlockInstance, string languageName, out WrapperReferenceList childList, out EddWrapperErrorStruct errReturn)
        {
            _mWrapperLogger.Log("method: GetReferenceArraySet, parameters: BlockInstance - " + BlockInstance + ", languageName - " + languageName, "eddwrapper_debug", WrapperTraceEventTypeEnum.Information);
            childList = null;
            errReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Logs the item reference through ToProtobuf plus block, call handle and language. The
        /// unit reference comes back null.
        /// </summary>
        public virtual int GetUnitsId(WrapperReference itemReference, int BlockInstance, uint callHandle, string languageName, out WrapperReference unitReference, out EddWrapperErrorStruct errorReturn)
        {
            _mWrapperLogger.Log("method: GetUnitsId, parameters: itemReference - " + itemReference.ToProtobuf() + ", BlockInstance - " + BlockInstance + ", callHandle - " +
                                callHandle + ", languageName - " + languageName, "eddwrapper_debug",
                WrapperTraceEventTypeEnum.Information);
            unitReference = null;
            errorReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Same pattern as the other set queries: a null list, a new error struct and 0.
        /// </summary>
        public virtual int GetWriteAsOneSet(int BlockInstance, string languageName, out WrapperReferenceList itemlist, out EddWrapperErrorStruct errReturn)
        {
            _mWrapperLogger.Log("method: GetWriteAsOneSet, parameters: BlockInstance - " + BlockInstance + ", languageName - " + languageName, "eddwrapper_debug",
                WrapperTraceEventTypeEnum.Information);
            itemlist = null;
            errReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Image data and the grid vectors below share one shape. Each takes an ItemSpec by ref,
        /// logs the block instance, call handle and language, and returns a null data object.
        /// </summary>
        public virtual int GetImageData(ref ItemSpec item, int BlockInstance,
            uint callHandle, string languageName, out WrapperImageData ImageData,
            out EddWrapperErrorStruct errReturn)
        {
            _mWrapperLogger.Log("method: GetImageData, parameters: item - " + item.ToProtobuf() + ", BlockInstance - " + BlockInstance + ", callHandle - " +
                                callHandle + ", languageName - " + languageName,
                "eddwrapper_debug", WrapperTraceEventTypeEnum.Information);
            ImageData = null;
            errReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Returns null vectors; the ref item is read for the log but not modified.
        /// </summary>
        public virtual int GetGridVectors(ref ItemSpec item, int BlockInstance,
            uint callHandle, string languageName, out WrapperVectors Vectors,
            out EddWrapperErrorStruct errReturn)
        {
            _mWrapperLogger.Log("method: GetGridVectors, parameters: item - " + item.ToProtobuf() + ", BlockInstance - " + BlockInstance + ", callHandle - " +
                                callHandle + ", languageName - " + languageName,
                "eddwrapper_debug", WrapperTraceEventTypeEnum.Information);
            Vectors = null;
            errReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Starts no asynchronous work: the callback is not invoked from here and asynchResult is
        /// null. A caller passing that result on to EndAction or CancelAction hands them null.
        /// </summary>
        public virtual int BeginInvokeAction(int BlockInstance, uint callHandle,
            string languageName, string Definition, IWrapperMethodCallback pMethodCallback,
            object asyncState, out WrapperMethodAsyncResult asynchResult)
        {
            _mWrapperLogger.Log("method: BeginInvokeAction, parameters: BlockInstance - " + BlockInstance + ", languageName - " +
                                languageName + ", Definition - " + Definition + ", pMethodCallback - " + pMethodCallback + ", asyncState - " + asyncState,
                "eddwrapper_debug", WrapperTraceEventTypeEnum.Information);
            asynchResult = null;
            return 0;
        }

        /// <summary>
        /// Variable form of BeginInvokeAction. The value argument, its type and size are logged
        /// with the definition, and again no asynchronous result is produced.
        /// </summary>
        public virtual int BeginInvokeVariableAction(int BlockInstance,
            uint callHandle, string languageName, WrapperValueArgument pActionValue,
            ParamType pType, ushort nSize, string Definition,
            IWrapperMethodCallback pMethodCallback,
            object asyncState, out WrapperMethodAsyncResult asynchResult)
        {
            _mWrapperLogger.Log("method: BeginInvokeVariableAction, parameters: BlockInstance - " + BlockInstance + ", callHandle - " +
                                callHandle + ", languageName - " + languageName + ", pActionValue - " + pActionValue + ", pType - " + pType + ", nSize - " + nSize + ", Definition - " + Definition + ", pMethodCallback - " + pMethodCallback +
                                ", asyncState - " + asyncState,
                "eddwrapper_debug", WrapperTraceEventTypeEnum.Information);
            asynchResult = null;
            return 0;
        }

        /// <summary>
        /// Only writes the request to the log; no state is changed.
        /// </summary>
        public virtual void CancelAction(WrapperMethodAsyncResult asynchResult, uint callHandle)
        {
            _mWrapperLogger.Log("method: CancelAction, parameters: asynchResult - " + asynchResult + "callHandle - " + callHandle, "eddwrapper_debug", WrapperTraceEventTypeEnum.Information);
        }
        /// <summary>
        /// The one logging method whose result is not 0. It reports MethodAborted for any async
        /// result, including the null one the Begin methods hand out.
        /// </summary>
        public virtual WrapperEndMethodEnumerations EndAction(
            WrapperMethodAsyncResult asynchResult, uint callHandle)
        {
            _mWrapperLogger.Log("method: EndAction, parameters: asynchResult - " + asynchResult + "callHandle - " + callHandle,
                "eddwrapper_debug", WrapperTraceEventTypeEnum.Information);
            return WrapperEndMethodEnumerations.MethodAborted;
        }

        /// <summary>
        /// Returns a null translation rather than echoing inputString, so a caller displaying
        /// outputString needs its own fallback.
        /// </summary>
        public virtual int GetStringTranslation(string inputString, string languageCode,
            out string outputString, out EddWrapperErrorStruct errStruct)
        {
            _mWrapperLogger.Log("method: GetStringTranslation, parameters: inputString - " + inputString + ", languageCode - " + languageCode, "eddwrapper_debug", WrapperTraceEventTypeEnum.Information);
            outputString = null;
            errStruct = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// This method and GetUpdateParameterIds share a shape. Each logs its reference through
        /// ToProtobuf with block, call handle and language, and returns a null list.
        /// </summary>
        public virtual int GetRelationWatchParameterIds(WrapperReference updateReference,
            int BlockInstance, uint callHandle, string languageName, out WrapperReferenceList watchParameterList,
            out EddWrapperErrorStruct errorReturn)
        {
            _mWrapperLogger.Log("method: GetRelationWatchParameterIds, parameters: updateReference - " + updateReference.ToProtobuf() + ", BlockInstance - " + BlockInstance + ", callHandle - " +
                                callHandle + ", languageName - " + languageName, "eddwrapper_debug",
                WrapperTraceEventTypeEnum.Information);
            watchParameterList = null;
            errorReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Mirror of GetRelationWatchParameterIds, taking a watch reference and returning a null
        /// update list.
        /// </summary>
        public virtual int GetUpdateParameterIds(WrapperReference watchReference,
            int BlockInstance, uint callHandle, string languageName, out WrapperReferenceList updateParameterList,
            out EddWrapperErrorStruct errorReturn)
        {
            _mWrapperLogger.Log("method: GetUpdateParameterIds, parameters: watchReference - " + watchReference.ToProtobuf() + ", BlockInstance - " + BlockInstance + ", callHandle - " +
                                callHandle + ", languageName - " + languageName, "eddwrapper_debug",
                WrapperTraceEventTypeEnum.Information);
            updateParameterList = null;
            errorReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Takes no language argument, so only the block instance is logged.
        /// </summary>
        public virtual int GetFileSet(int BlockInstance, out WrapperReferenceList itemlist, out EddWrapperErrorStruct erReturn)
        {
            _mWrapperLogger.Log("method: GetFileSet, parameters: BlockInstance - " + BlockInstance, "eddwrapper_debug",
                WrapperTraceEventTypeEnum.Information);

            itemlist = null;
            erReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Returns a null instance array rather than one instance per block in blocklist. The list
        /// itself is logged through its ToString.
        /// </summary>
        public virtual int AddFFBlocks(BlockReferenceList blocklist, out int[] instanceArray, out EddWrapperErrorStruct erReturn)
        {
            _mWrapperLogger.Log("method: AddFFBlocks, parameters: blocklist - " + blocklist, "eddwrapper_debug",
                WrapperTraceEventTypeEnum.Information);

            instanceArray = null;
            erReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Logs the block and language and returns a null menu list.
        /// </summary>
        public virtual int GetFFTopLevelMenus(int BlockInstance, string language, out WrapperReferenceList itemlist, out EddWrapperErrorStruct erReturn)
        {
            _mWrapperLogger.Log("method: GetFFTopLevelMenus, parameters: BlockInstance - " + BlockInstance + ", language - " + language, "eddwrapper_debug", WrapperTraceEventTypeEnum.Information);

            itemlist = null;
            erReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Collection set query with the usual null list and 0 result.
        /// </summary>
        public virtual int GetCollectionSet(int BlockInstance, string languageName, out WrapperReferenceList itemlist, out EddWrapperErrorStruct errReturn)
        {
            _mWrapperLogger.Log("method: GetCollectionSet, parameters: BlockInstance - " + BlockInstance + ", languageName - " + languageName, "eddwrapper_debug",
                WrapperTraceEventTypeEnum.Information);
            itemlist = null;
            errReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Logs BlockInstance twice under the same label, first the direct argument and then the
        /// value inside wsInfo, so the two can only be told apart by position in the line.
        /// </summary>
        public virtual int GetParamOffset(int BlockInstance, uint itemId, WrapperWorkspaceInformation wsInfo, string languageName, out ushort offset, out EddWrapperErrorStruct erReturn)
        {
            _mWrapperLogger.Log("method: GetParamOffset, parameters: BlockInstance - " + BlockInstance + ", itemId - " +
                                itemId + ", BlockInstance - " + wsInfo.BlockInstance + ", callHandle - " + wsInfo.callHandle + ", wsMaxAge - " + wsInfo.wsMaxAge + ", languageName - " + languageName,
                "eddwrapper_debug", WrapperTraceEventTypeEnum.Information);
            // new ushort() yields 0, the same value the literal gives elsewhere.
            offset = new ushort();
            erReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// The ref counterpart of the overload above, with an identical body; wsInfo is read but
        /// not modified.
        /// </summary>
        public virtual int GetParamOffset(int BlockInstance, uint itemId, ref WrapperWorkspaceInformation wsInfo, string languageName, out ushort offset, out EddWrapperErrorStruct erReturn)
        {
            _mWrapperLogger.Log("method: GetParamOffset, parameters: BlockInstance - " + BlockInstance + ", itemId - " +
                                itemId + ", BlockInstance - " + wsInfo.BlockInstance + ", callHandle - " + wsInfo.callHandle + ", wsMaxAge - " + wsInfo.wsMaxAge + ", languageName - " + languageName,
                "eddwrapper_debug", WrapperTraceEventTypeEnum.Information);
            offset = new ushort();
            erReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Takes no inputs, hence the fixed "parameters: null" text, which is a literal rather than
        /// a logged null value.
        /// </summary>
        public virtual int GetBlockSet(out WrapperReferenceList itemlist, out EddWrapperErrorStruct erReturn)
        {
            _mWrapperLogger.Log("method: GetBlockSet,  parameters: null", "eddwrapper_debug",
                WrapperTraceEventTypeEnum.Information);
            itemlist = null;
            erReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Returns a zero count and a null count parameter. A caller that reads the count through
        /// countParam must check for null first.
        /// </summary>
        public virtual int GetListCount(int BlockInstance, uint itemId, uint callHandle,
            string languageName, out uint count, out WrapperReference countParam,
            out EddWrapperErrorStruct erReturn)
        {
            _mWrapperLogger.Log("method: GetListCount, parameters: BlockInstance - " + BlockInstance + ", itemId - " +
                                itemId + ", callHandle - " + callHandle + ", languageName - " + languageName, "eddwrapper_debug", WrapperTraceEventTypeEnum.Information);
            count = 0;
            countParam = null;
            erReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Logs which axis attribute was asked for. Both the value and the parameter reference are
        /// null, so no minimum or maximum is supplied.
        /// </summary>
        public virtual int GetAxisMinMax(int BlockInstance, uint itemId,
            WrapperAttributeEnum attributeEnum, uint callHandle,
            string languageName, out WrapperValueArgument value, out WrapperReference paramReference,
            out EddWrapperErrorStruct erReturn)
        {
            _mWrapperLogger.Log("method: GetAxisMinMax, parameters: BlockInstance - " + BlockInstance +
                                ", itemId - " + itemId + ", attributeEnum - " + attributeEnum + ", callHandle - " +
                                callHandle + ", languageName - " + languageName, "eddwrapper_debug",
                WrapperTraceEventTypeEnum.Information);

            value = null;
            paramReference = null;
            erReturn = new EddWrapperErrorStruct();
                    
            return 0;
        }

        /// <summary>
        /// The error out parameter is named erInfo here, but it is built the same way as everywhere
        /// else; the member name is null.
        /// </summary>
        public virtual int GetParameterMemberNameByParamId(int BlockInstance, uint paramId,
            string language, out string memberName, out EddWrapperErrorStruct erInfo)
        {
            _mWrapperLogger.Log("method: GetParameterMemberNameByParamId, parameters: BlockInstance - " + BlockInstance + ", paramId - " + paramId + ", language - " + language, "eddwrapper_debug",
                WrapperTraceEventTypeEnum.Information);
            memberName = null;
            erInfo = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Like GetFileSet, it takes only a block instance.
        /// </summary>
        public virtual int GetListSet(int BlockInstance, out WrapperReferenceList itemlist, out EddWrapperErrorStruct erReturn)
        {
            _mWrapperLogger.Log("method: GetListSet, parameters: BlockInstance - " + BlockInstance, "eddwrapper_debug", WrapperTraceEventTypeEnum.Information);
            itemlist = null;
            erReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Method and template sets also take a call handle, which is logged last.
        /// </summary>
        public virtual int GetMethodSet(int BlockInstance, string languageName, uint callHandle, out WrapperReferenceList itemlist, out EddWrapperErrorStruct erReturn)
        {
            _mWrapperLogger.Log("method: GetMethodSet, parameters: BlockInstance - " + BlockInstance + ", languageName - " + languageName + ", callHandle - " + callHandle, "eddwrapper_debug",
                WrapperTraceEventTypeEnum.Information);
            itemlist = null;
            erReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Same body as GetMethodSet apart from the method name in the log text.
        /// </summary>
        public virtual int GetTemplateSet(int BlockInstance, string languageName, uint callHandle, out WrapperReferenceList itemlist, out EddWrapperErrorStruct erReturn)
        {
            _mWrapperLogger.Log("method: GetTemplateSet, parameters: BlockInstance - " + BlockInstance + ", languageName - " + languageName + ", callHandle - " + callHandle, "eddwrapper_debug",
                WrapperTraceEventTypeEnum.Information);
            itemlist = null;
            erReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Logs the template item through ToProtobuf; the default values come back null.
        /// </summary>
        public virtual int GetTemplateDefaultValues(int BlockInstance, ref ItemSpec item, uint callHandle, string languageName, out WrapperDefaultValues values, out EddWrapperErrorStruct errReturn)
        {
            _mWrapperLogger.Log("method: GetTemplateDefaultValues, parameters: BlockInstance - " + BlockInstance + ", item - " +
                                item.ToProtobuf() + ", callHandle - " + callHandle + ", languageName - " + languageName,
                "eddwrapper_debug", WrapperTraceEventTypeEnum.Information);
            values = null;
            errReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Unit relation set query returning a null list.
        /// </summary>
        public virtual int GetUnitRelationSet(int BlockInstance, string languageName, out WrapperReferenceList itemlist, out EddWrapperErrorStruct erReturn)
        {
            _mWrapperLogger.Log("method: GetUnitRelationSet, parameters: BlockInstance - " + BlockInstance + ", languageName - " + languageName, "eddwrapper_debug",
                WrapperTraceEventTypeEnum.Information);
            itemlist = null;
            erReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Refresh relation set query, built the same way as GetUnitRelationSet.
        /// </summary>
        public virtual int GetRefreshRelationSet(int BlockInstance, string languageName, out WrapperReferenceList itemlist, out EddWrapperErrorStruct erReturn)
        {
            _mWrapperLogger.Log("method: GetRefreshRelationSet, parameters: BlockInstance - " + BlockInstance + ", languageName - " + languageName, "eddwrapper_debug",
                WrapperTraceEventTypeEnum.Information);

            itemlist = null;
            erReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// GetVariableListSet and GetVariableListById both return null lists. The by-id form adds
        /// variableListId to its log line.
        /// </summary>
        public virtual int GetVariableListSet(int BlockInstance, string languageName, uint callHandle,
            out WrapperReferenceList itemlist, out EddWrapperErrorStruct erReturn)
        {
            _mWrapperLogger.Log("method: GetVariableListSet, parameters: BlockInstance - " + BlockInstance + ", languageName - " + languageName + ", callHandle - " + callHandle, "eddwrapper_debug",
                WrapperTraceEventTypeEnum.Information);
            itemlist = null;
            erReturn = new EddWrapperErrorStruct();
            return 0;
        }

        public virtual int GetVariableListById(int BlockInstance, string languageName, uint callHandle,
            uint variableListId, out WrapperReferenceList itemlist, out EddWrapperErrorStruct erReturn)
        {
            _mWrapperLogger.Log("method: GetVariableListById, parameters: BlockInstance - " + BlockInstance +
                                ", languageName - " + languageName + ", callHandle - " + callHandle +
                                 ", variableListId - " + variableListId, "eddwrapper_debug",
                WrapperTraceEventTypeEnum.Information);
            itemlist = null;
            erReturn = new EddWrapperErrorStruct();
            return 0;
        }

        /// <summary>
        /// Reports characteristics item id 0 for every block and language.
        /// </summary>
        public virtual int GetCharacteristicsItemIdByBlock(int BlockInstance, string languageName, out uint itemIdInDic,
            out EddWrapperErrorStruct erReturn)
        {
            _mWrapperLogger.Log("method: GetCharacteristicsItemIdByBlock, parameters: BlockInstance - " + BlockInstance + ", languageName - " + languageName, "eddwrapper_debug", WrapperTraceEventTypeEnum.Information);
            itemIdInDic = 0;
            erReturn = new EddWrapperErrorStruct();
            return 0;
        }
        
        /// <summary>
        /// Writes nothing to the log, so unlike the logging methods it works before Create has set
        /// the logger. It returns a newly constructed header object.
        /// </summary>
        public virtual WrapperHeaderInfo GetHeaderInformation()
        {
            return new WrapperHeaderInfo();
        }

        /// <summary>
        /// Explicit implementation, reachable only through an IDisposable reference or a using
        /// statement. It does nothing, so the logger passed to Create is neither disposed nor
        /// cleared and stays owned by whoever supplied it.
        /// </summary>
        void IDisposable.Dispose()
        {
            // NoOp
        }
    }
}
