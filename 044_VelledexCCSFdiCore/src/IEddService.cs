/*
 * Exposes a loaded device description to the rest of the core: item and symbol lookup, attributes,
 * children and sets, commands and transactions, lists, blocks, relations, and the starting and
 * ending of actions. Create receives the path of a binary description file, an engine
 * configuration, the workspace director, action handler, data source, logger, builtin factory and
 * communication protocol. Most queries take a CallHandleContext that ties them to a call, while
 * others pass a specifier object that bundles the query. The service is IDisposable, so its owner
 * disposes it when done.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.BlockInfoManager;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using System;
using System.Collections.Generic;

namespace Velledex.CCS.Fdi.Core
{
    public interface IEddService : IDisposable
    {
        DdHeaderInformation GetHeaderInformation();
        void Create(string binaryFilePath, string engineConfiguration, IWorkspaceDirector workspaceDirector, IActionHandler actionHandler, IDataSource dataSource, 
                    ILogger logger, IBuiltinFactory builtinFactory, CommProtocolEnum protocol);
        /// <summary>
        /// Checks a batch of item ids in one call and returns a sequence of booleans.
        /// </summary>
        IEnumerable<bool> DoItemsExist(IEnumerable<ItemId> itemIds, CallHandleContext context);
        IEnumerable<EddServiceReference> GetChildren(EddChildrenSpecifier childrenSpecifier);
        /// <summary>
        /// This method and the next convert between symbol names and item ids in both directions.
        /// </summary>
        ItemId GetItemIdFromSymbolName(String symbolName, CallHandleContext context);
        String GetSymbolNameFromItemId(ItemId itemid, CallHandleContext context);
        IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier);
        IEnumerable<EddServiceReference> GetParameterSet(ReferenceIdentifier id, CallHandleContext context);
        IEnumerable<EddServiceReference> GetReferenceArraySet(GetReferenceArraySetSpecifier setSpecifier, CallHandleContext context);
        /// <summary>
        /// This lookup and the next two each resolve one child through their own specifier: by
        /// attribute keyword, by name or by index.
        /// </summary>
        EddServiceReference GetChildByAttributeKeyword(EddChildByAttributeKeywordSpecifier childSpecifier);
        EddServiceReference GetChildByName(EddChildByNameSpecifier childSpecifier);
        EddServiceReference GetChildByIndex(EddChildByIndexSpecifier childByIndexSpecifier);
        IEnumerable<EddServiceReference> GetCriticalParameters(GetCriticalParametersSpecifier critSpecifier, CallHandleContext context);
        /// <summary>
        /// The two GetItemById overloads differ in input: this one takes a full item reference, the
        /// next a parent reference plus a numeric item id.
        /// </summary>
        EddServiceReference GetItemById(DdItemReferenceIdentifier ddItemReferenceIdentifier, CallHandleContext context);
        EddServiceReference GetItemById(ReferenceIdentifier parentReferenceIdentifier, uint itemId, CallHandleContext context);
        EddServiceReference GetChildByMemberNameId(uint memberNameId, DdItemReferenceIdentifier ddItemReferenceIdentifier, CallHandleContext context);
        /// <summary>
        /// Locates a parameter the same way, by parent reference and numeric item id.
        /// </summary>
        EddServiceReference GetParameterById(ReferenceIdentifier parentReferenceIdentifier, uint itemId, CallHandleContext context);
        /// <summary>
        /// Returns type and size together for one value item.
        /// </summary>
        ParameterTypeAndSize GetParameterTypeAndSize(IdedValueItemReferenceIdentifier ddItemReferenceIdentifier, CallHandleContext context);
        /// <summary>
        /// Reports the outcome through a Status and returns the units identifier through an out
        /// parameter.
        /// </summary>
        Status GetUnitsId(CallHandleContext context, DdItemReferenceIdentifier unitsUpdateRefId, out EddServiceReferenceIdentifier unitsRefId);
        /// <summary>
        /// Tests one class value against an item, while GetParameterClass returns the class value
        /// itself.
        /// </summary>
        bool IsThisClassDefined(IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, CallHandleContext contexte, ClassEnum testedClassValue);
        ClassEnum GetParameterClass(IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, CallHandleContext contexte);
        /// <summary>
        /// Returns the commands tied to a value item for the given request operation.
        /// </summary>
        IEnumerable<CommandListElement> GetCommandList(IdedValueItemReferenceIdentifier referenceIdentifier, RequestOperation operation, CallHandleContext context);
        /// <summary>
        /// Transaction definitions are found by command item id or by command number, and
        /// GetCommandItemIdByCommandNumber converts a number to an item id; every one of these
        /// lookups also takes a transaction number.
        /// </summary>
        EddServiceCommandTransactionDefinition GetCommandTransactionDefinitionByItemId(CallHandleContext context, uint commandItemId, uint transactionNumber);
        uint GetCommandItemIdByCommandNumber(CallHandleContext context, uint commandNumber, uint transactionNumber);
        EddServiceCommandTransactionDefinition GetCommandTransactionDefinitionByCommandNumber(CallHandleContext context, uint commandNumber, uint transactionNumber);
        /// <summary>
        /// Returns the parameter's offset as a 16-bit value, located by parameter reference and
        /// item id.
        /// </summary>
        ushort GetParamOffset(CallHandleContext context, IdedItemReferenceIdentifier parameterRefId, uint parameterItemId);
        /// <summary>
        /// Looks up a response code definition from a command item id, a transaction number and a
        /// single response code byte.
        /// </summary>
        CommandResponseCode GetCommandResponseCodeByCommandItemId(CallHandleContext context, uint commandItemId, uint transactionNumber, byte responseCodeValue);
        EddServiceReference GetReferenceArrayByName(EddReferenceArrayByNameSpecifier referenceArrayByNameSpecifier);
        IEnumerable<EddServiceReference> GetGridVectors(EddChildrenSpecifier childrenSpecifier);

        /// <summary>
        /// Returns image data located through an attribute specifier.
        /// </summary>
        ImageData GetImageData(EddAttributesSpecifier attributesSpecifier);
        EddServiceReference GetParameterByName(EddParameterByNameSpecifier parameterByNameSpecifier);

        /// <summary>
        /// This method and the next two return a set of one kind under a reference: write-as-one
        /// items, methods or templates.
        /// </summary>
        IEnumerable<EddServiceReference> GetWriteAsOneSet(ReferenceIdentifier referenceIdentifier, CallHandleContext context);
        IEnumerable<EddServiceReference> GetMethodSet(ReferenceIdentifier referenceIdentifier, CallHandleContext context);
        IEnumerable<EddServiceReference> GetTemplateSet(ReferenceIdentifier referenceIdentifier, CallHandleContext context);
        EddServiceReference GetActionByName(EddActionByNameSpecifier actionByNameSpecifier);
      
        EddServiceReference GetDdTemplateByName(EddTemplateByNameSpecifier templateByNameSpecifier);
        IEnumerable<DdTemplateDefault> GetDdTemplateDefaults(DdItemReferenceIdentifier referenceIdentifier, CallHandleContext contexte);

        /// <summary>
        /// Returns elements of a list reference for the given count.
        /// </summary>
        IEnumerable<EddServiceReference> GetListElements(DdItemReferenceIdentifier listRid, uint count, CallHandleContext context);

        /// <summary>
        /// Returns the count attribute as a number, whereas GetListCount returns a reference
        /// identifier and passes the count back through an out parameter.
        /// </summary>
        uint GetListCountAttribute(DdItemReferenceIdentifier listRid, CallHandleContext context);
        EddServiceReferenceIdentifier GetListCount(DdItemReferenceIdentifier referenceIdentifier, CallHandleContext context, out uint count);
        /// <summary>
        /// Actions run in steps: this call returns the definition string, StartAction or
        /// StartVariableAction begins the action with it and returns a callback plus an opaque
        /// async result object, and that object goes to EndAction to collect the result or to
        /// CancelMethod to stop it.
        /// </summary>
        string GetActionDefinition(DdItemReferenceIdentifier actionReferenceIdentifier, CallHandleContext context);
        /// <summary>
        /// Unlike StartAction, this one also receives the variable's current value, type and size.
        /// </summary>
        IWrapperActionCallback StartVariableAction(DdItemReferenceIdentifier referenceIdentifier, string definition, CallHandleContext context, IActionHandler actionHandler, out Object wrapperMethodAsyncResult, object actionValue, VariableTypeEnum type, uint size);
        IWrapperActionCallback StartAction(DdItemReferenceIdentifier referenceIdentifier, string definition, CallHandleContext context, IActionHandler actionHandler, out Object wrapperMethodAsyncResult);
        EddServiceActionResult EndAction(Object asyncResult, CallHandleContext context);
        void CancelMethod(Object asyncResult, CallHandleContext context);
        /// <summary>
        /// Returns the identifiers watched by the relation named by relationUpdateRefId.
        /// </summary>
        IEnumerable<EddServiceReferenceIdentifier> GetRelationWatchRefIds(CallHandleContext context, IdedValueItemReferenceIdentifier relationUpdateRefId);
        /// <summary>
        /// Returns the identifiers updated through the given units item.
        /// </summary>
        IEnumerable<EddServiceReferenceIdentifier> GetUpdateRefIds(CallHandleContext context, IdedValueItemReferenceIdentifier unitsRefId);
        /// <summary>
        /// Translates a string into the language given by the language code.
        /// </summary>
        string GetStringTranslation(string inputString, string languageCode);
        IEnumerable<EddServiceReference> GetFileSet(ReferenceIdentifier referenceIdentifier, CallHandleContext context);
        /// <summary>
        /// Returns file elements as strings keyed by item reference.
        /// </summary>
        Dictionary<IdedItemReferenceIdentifier, string> GetFileElements(CallHandleContext context, bool bWrite);

        /// <summary>
        /// Adds blocks from block info; the following calls return them as a set, by name, by
        /// instance or from a reference.
        /// </summary>
        void AddBlocks(IEnumerable<BlockInfo> blockList, CallHandleContext context);
        IEnumerable<EddServiceReference> GetBlockSet(CallHandleContext context);

        EddServiceReference GetBlockByName(string blockName, CallHandleContext context);

        IEnumerable<EddServiceReference> GetFfBlockTopLevelMenus(ReferenceIdentifier referenceIdentifier, CallHandleContext contexte);
        /// <summary>
        /// Returns two unsigned numbers for a block instance.
        /// </summary>
        Tuple<uint, uint> GetBlockInfo(int blockInstance, CallHandleContext context);
        IEnumerable<EddServiceReference> GetCollectionSet(EddCollectionSetSpecifier collectionSetSpecifier);
        /// <summary>
        /// Reports a Status and returns, through an out list, triples of attribute name, value
        /// object and reference identifier.
        /// </summary>
        Status GetAxisMinMaxValue(EddAttributesSpecifier attributesSpecifier, out List<Tuple<AttributeNameEnum, object, EddServiceReferenceIdentifier>> resultList);
        String GetParameterMemberName(IdedValueItemReferenceIdentifier parameterRid, CallHandleContext context);
        IEnumerable<ListAndCountParameter> GetListCountVariableTable(ReferenceIdentifier referenceIdentifier, CallHandleContext context);
        /// <summary>
        /// Reads the block instance from a reference identifier alone, without a call context.
        /// </summary>
        int GetBlockInstanceFromRefId(ReferenceIdentifier referenceIdentifier);
        /// <summary>
        /// Unit and refresh relations are fetched as sets through one specifier each or singly by
        /// name.
        /// </summary>
        IEnumerable<EddServiceReference> GetUnitRelationSet(GetUnitRelationSetSpecifier unitSpecifier, CallHandleContext context);
        IEnumerable<EddServiceReference> GetRefreshRelationSet(GetRefreshRelationSetSpecifier refreshSpecifier, CallHandleContext context);
        EddServiceReference GetUnitRelationByName(EddUnitRelationByNameSpecifier unitRelationByNameSpecifier);
        EddServiceReference GetRefreshRelationByName(EddRefreshRelationByNameSpecifier refreshRelationByNameSpecifier);
        EddServiceReference GetChildByRecordMemberName(EddChildByNameSpecifier childSpecifier);
        IEnumerable<EddServiceReference> GetVariableListSet(IdedItemReferenceIdentifier referenceIdentifier, CallHandleContext context);
        IEnumerable<EddServiceReference> GetVariableListById(IdedNonValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context);
        /// <summary>
        /// Returns the characteristics record for a block index, and the next call returns that
        /// record's item id.
        /// </summary>
        CharacteristicsRecord GetCharacteristics(uint blockIndex, CallHandleContext context);
        bool IsVariableLocal(IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, CallHandleContext context);
        uint GetCharacteristicsItemId(uint blockIndex, CallHandleContext context);
        /// <summary>
        /// Tells whether an item belongs to a characteristics record.
        /// </summary>
        bool IsMemberOfCharacteristicRecord(IdedValueItemReferenceIdentifier identifier, CallHandleContext context);
    }
}
