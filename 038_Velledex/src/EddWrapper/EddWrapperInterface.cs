/*
 * Declares the managed contract for a wrapper built from the binary file named by binFilePath,
 * plus three interfaces the caller implements and passes into Create. Create also takes a
 * protocol, a logger and a configuration XML string. The query methods take item ids, references,
 * block instance numbers, call handles and language names, and return their results through out
 * parameters. Most of them return an int status alongside an EddWrapperErrorStruct. The action
 * methods work in two steps: a Begin call produces a WrapperMethodAsyncResult, which CancelAction
 * or EndAction then takes. The interface extends IDisposable.
 */
using System;
using Velledex.CCS.Configuration.EddWrapper.Interop;

namespace EddWrapper;

public interface IEddWrapper : IDisposable
{
    /// <summary>
    /// Create is the only member that receives the three caller-implemented interfaces declared at
    /// the end of this file, together with the logger and the configuration XML string.
    /// </summary>
    int Create(string binFilePath, CommProtocol protocol, IParamValueCallback paramValueCallback,
        IBuiltinSupportCallback builtinCallback, IWrapperLogger wrapperLogger, string configXml,
        out EddWrapperErrorStruct erReturn);

    /// <summary>
    /// The existence result comes back as an int flag rather than a bool, next to the int return
    /// status and the error struct.
    /// </summary>
    int DoesItemExist(uint itemId, out int exist, out EddWrapperErrorStruct erReturn);

    /// <summary>
    /// Batch form of DoesItemExist: it takes a uint array of ids and returns an int array of flags
    /// through an out parameter.
    /// </summary>
    int DoItemsExist(uint[] idListSafeArray, out int[] existListSafeArray, out EddWrapperErrorStruct erReturn);

    /// <summary>
    /// GetItemIdFromSymbolName and GetSymbolNameFromItemId are the two directions of the same
    /// symbol-name to item-id lookup.
    /// </summary>
    int GetItemIdFromSymbolName(string symbolName, out uint itemId, out EddWrapperErrorStruct erReturn);

    int GetSymbolNameFromItemId(uint itemId, out string symbolName, out EddWrapperErrorStruct erReturn);

    /// <summary>
    /// The item is passed by ref, and the children come back as a WrapperReferenceList that is
    /// filtered by the attribute and the language given.
    /// </summary>
    int GetChildren(int BlockInstance, ref ItemSpec item, uint callHandle, WrapperAttributeEnum attrEnum,
        string languageName, out WrapperReferenceList itemlist, out EddWrapperErrorStruct erReturn);

    /// <summary>
    /// GetAttributes has no EddWrapperErrorStruct output, so its only results are the int return
    /// and attributeResponse. This overload takes the item and the workspace info by ref, and the
    /// next one takes them by value.
    /// </summary>
    int GetAttributes(ref ItemSpec item, ref WrapperWorkspaceInformation wsInfo, WrapperAttributeEnum[] attributeTypes,
        string languageName, out WrapperAttributeResponse attributeResponse);

    int GetAttributes(ItemSpec item, WrapperWorkspaceInformation wsInfo, WrapperAttributeEnum[] attributeTypes,
        string languageName, out WrapperAttributeResponse attributeResponse);

    int GetParameterSet(int BlockInstance, string languageName, out WrapperReferenceList itemlist,
        out EddWrapperErrorStruct erReturn);

    /// <summary>
    /// The item comes back as a single WrapperReference, which is the same type that
    /// GetParamTypeAndSize, GetCommandList and GetUnitsId accept as input.
    /// </summary>
    int GetItemById(int BlockInstance, uint itemId, out WrapperReference item, out EddWrapperErrorStruct erReturn);

    int GetCriticalParameterSet(int BlockInstance, string languageName, out WrapperReferenceList itemlist,
        out EddWrapperErrorStruct erReturn);

    int GetParamTypeAndSize(int BlockInstance, WrapperReference reference, out ParamType type, out ushort size,
        out EddWrapperErrorStruct erReturn);

    int GetCommandList(WrapperReference parameterRefId, WrapperCommandType type, out WrapperCommandList commandList,
        out EddWrapperErrorStruct erReturn);

    int GetCommandItemIdByNumber(uint commandNumber, out uint commandItemId, out EddWrapperErrorStruct erReturn);

    /// <summary>
    /// A transaction is identified by an item and a TransactionNumber. The next method takes the
    /// same pair plus a ushort code to look up one response code, with its description and help
    /// text.
    /// </summary>
    int GetCommandTransaction(ref ItemSpec item, uint TransactionNumber, uint callHandle, out IWrapperCommandTransaction commandTransaction, out EddWrapperErrorStruct erReturn);

    int GetCmdTransactionResponseCodeDefinition(ref ItemSpec item,
        uint TransactionNumber, ushort code, uint callHandle,
        out WrapperResponseCode responseCode, out string desc, out string Help, out EddWrapperErrorStruct erReturn);

    int GetReferenceArraySet(int BlockInstance, string languageName, out WrapperReferenceList childList,
        out EddWrapperErrorStruct errReturn);

    int GetUnitsId(WrapperReference itemReference, int BlockInstance, uint callHandle, string languageName,
        out WrapperReference unitReference, out EddWrapperErrorStruct errorReturn);

    int GetWriteAsOneSet(int BlockInstance, string languageName, out WrapperReferenceList itemlist,
        out EddWrapperErrorStruct errReturn);

    int GetImageData(ref ItemSpec item, int BlockInstance, uint callHandle, string languageName,
        out WrapperImageData ImageData, out EddWrapperErrorStruct errReturn);

    int GetGridVectors(ref ItemSpec item, int BlockInstance, uint callHandle, string languageName,
        out WrapperVectors Vectors, out EddWrapperErrorStruct errReturn);

    /// <summary>
    /// The action methods report no EddWrapperErrorStruct. Their outcome travels in asynchResult,
    /// which is later handed to CancelAction or EndAction, and in the IWrapperMethodCallback and
    /// asyncState passed here.
    /// </summary>
    int BeginInvokeAction(int BlockInstance, uint callHandle, string languageName, string Definition,
        IWrapperMethodCallback pMethodCallback, object asyncState, out WrapperMethodAsyncResult asynchResult);

    /// <summary>
    /// This variant also carries a value, as a WrapperValueArgument with a ParamType and a ushort
    /// size. That is the same triple IParamValueCallback.GetValue returns.
    /// </summary>
    int BeginInvokeVariableAction(int BlockInstance, uint callHandle, string languageName,
        WrapperValueArgument pActionValue, ParamType pType, ushort nSize, string Definition,
        IWrapperMethodCallback pMethodCallback, object asyncState, out WrapperMethodAsyncResult asynchResult);

    void CancelAction(WrapperMethodAsyncResult asynchResult, uint callHandle);

    /// <summary>
    /// Unlike the other members, EndAction returns an end-state enumeration instead of an int
    /// status.
    /// </summary>
    WrapperEndMethodEnumerations EndAction(WrapperMethodAsyncResult asynchResult, uint callHandle);

    int GetStringTranslation(string inputString, string languageCode, out string outputString,
        out EddWrapperErrorStruct errStruct);

    int GetRelationWatchParameterIds(WrapperReference updateReference, int BlockInstance, uint callHandle,
        string languageName,
        out WrapperReferenceList watchParameterList, out EddWrapperErrorStruct errorReturn);

    int GetUpdateParameterIds(WrapperReference watchReference, int BlockInstance, uint callHandle, string languageName,
        out WrapperReferenceList updateParameterList, out EddWrapperErrorStruct errorReturn);

    int GetFileSet(int BlockInstance, out WrapperReferenceList itemlist, out EddWrapperErrorStruct erReturn);

    /// <summary>
    /// The instance numbers returned in instanceArray are ints, the same type as the BlockInstance
    /// argument that the block-scoped methods take.
    /// </summary>
    int AddFFBlocks(BlockReferenceList blocklist, out int[] instanceArray, out EddWrapperErrorStruct erReturn);

    int GetFFTopLevelMenus(int BlockInstance, string language, out WrapperReferenceList itemlist,
        out EddWrapperErrorStruct erReturn);


    int GetCollectionSet(int BlockInstance, string languageName, out WrapperReferenceList itemlist,
        out EddWrapperErrorStruct errReturn);

    /// <summary>
    /// The workspace info is passed by ref here and by value in the overload that follows. Both
    /// return the offset as a ushort.
    /// </summary>
    int GetParamOffset(int BlockInstance, uint itemId, ref WrapperWorkspaceInformation wsInfo, string languageName,
        out ushort offset, out EddWrapperErrorStruct erReturn);

    int GetParamOffset(int BlockInstance, uint itemId, WrapperWorkspaceInformation wsInfo, string languageName,
        out ushort offset, out EddWrapperErrorStruct erReturn);

    int GetBlockSet(out WrapperReferenceList itemlist, out EddWrapperErrorStruct erReturn);

    int GetListCount(int BlockInstance, uint itemId, uint callHandle, string languageName, out uint count,
        out WrapperReference countParam, out EddWrapperErrorStruct erReturn);

    int GetAxisMinMax(int BlockInstance, uint itemId, WrapperAttributeEnum attributeEnum, uint callHandle,
        string languageName,
        out WrapperValueArgument value, out WrapperReference paramReference, out EddWrapperErrorStruct erReturn);

    int GetParameterMemberNameByParamId(int BlockInstance, uint paramId, string language, out string memberName,
        out EddWrapperErrorStruct erInfo);

    int GetListSet(int BlockInstance, out WrapperReferenceList itemlist, out EddWrapperErrorStruct erReturn);

    int GetMethodSet(int BlockInstance, string languageName, uint callHandle, out WrapperReferenceList itemlist,
        out EddWrapperErrorStruct erReturn);

    int GetTemplateSet(int BlockInstance, string languageName, uint callHandle, out WrapperReferenceList itemlist,
        out EddWrapperErrorStruct erReturn);

    int GetTemplateDefaultValues(int BlockInstance, ref ItemSpec item, uint callHandle, string languageName,
        out WrapperDefaultValues values,
        out EddWrapperErrorStruct errReturn);

    int GetUnitRelationSet(int BlockInstance, string languageName, out WrapperReferenceList itemlist,
        out EddWrapperErrorStruct erReturn);

    int GetRefreshRelationSet(int BlockInstance, string languageName, out WrapperReferenceList itemlist,
        out EddWrapperErrorStruct erReturn);

    int GetVariableListSet(int BlockInstance, string languageName, uint callHandle,
        out WrapperReferenceList itemlist,
        out EddWrapperErrorStruct erReturn);

    int GetVariableListById(int BlockInstance, string languageName, uint callHandle, uint variableListId,
        out WrapperReferenceList itemlist,
        out EddWrapperErrorStruct erReturn);

    int GetCharacteristicsItemIdByBlock(int BlockInstance, string languageName, out uint itemIdInDic,
        out EddWrapperErrorStruct erReturn);

    /// <summary>
    /// GetHeaderInformation returns the header directly and reports neither a status nor an error
    /// struct.
    /// </summary>
    WrapperHeaderInfo GetHeaderInformation();
}

/// <summary>
/// ShouldLog takes the same message, category and event type as Log and returns a bool.
/// </summary>
public interface IWrapperLogger
{
    bool ShouldLog(string sMessage, string sCategory, WrapperTraceEventTypeEnum eWrapperEventType);

    void Log(string sMessage, string sCategory, WrapperTraceEventTypeEnum eWrapperEventType);
}

/// <summary>
/// Caller-implemented lookup: given a reference and workspace info, it returns the parameter's
/// type, size and value plus an int status.
/// </summary>
public interface IParamValueCallback
{
    public int GetValue(
        WrapperReference item,
        WrapperWorkspaceInformation wsInfo,
        out ParamType type, out ushort size, out WrapperValueArgument value);
}


/// <summary>
/// Caller-implemented builtin execution. callHandle has the same uint type as the call handles the
/// query methods take, and the arguments arrive as a WrapperBuiltinArgumentList.
/// </summary>
public interface IBuiltinSupportCallback
{
    public WrapperBuiltinCompletionReturnCode ExecuteBuiltin(
        uint callHandle, WrapperBuiltinEnumerations wrapperBuiltinEnum, WrapperBuiltinArgumentList argumentList);
}
