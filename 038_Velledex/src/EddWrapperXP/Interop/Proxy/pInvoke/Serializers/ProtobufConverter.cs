/*
 * Translates between interop structures and protobuf messages. Each Build method copies caller
 * arguments into a new request message, converting items and references with ToProtobuf and
 * casting enums by numeric value. Each response reader walks the reply message and rebuilds
 * interop objects with ToInterop or ToWrapperReferenceInterop, wrapping the arrays in the matching
 * Class types. All methods are static and share no state, so a request builder and its response
 * reader can be called in any order. Missing nested messages usually become empty arrays, empty
 * strings or zero values, but the single-reference readers and a few array readers return null
 * instead. The only explicit throw is NullResponseException, raised when a command transaction
 * response carries no transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EddWrapperXP.Interop.Proxy.pInvoke.Exceptions;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using EddWrapperXP.Interop.Proxy.pInvoke.Helpers;
using EddWrapperXP.Interop.Proxy.pInvoke.shared.Helpers;
using EddWrapperXProto;
using ItemSpec = Velledex.CCS.Configuration.EddWrapper.Interop.ItemSpec;
using WrapperWorkspaceInformation = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperWorkspaceInformation;
using WrapperAttributeEnum = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperAttributeEnum;
using WrapperAttributeResponse = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperAttributeResponse;
using AttributeRowMember = Velledex.CCS.Configuration.EddWrapper.Interop.AttributeRowMember;
using EddWrapperErrorStruct = Velledex.CCS.Configuration.EddWrapper.Interop.EddWrapperErrorStruct;
using ErrorType = Velledex.CCS.Configuration.EddWrapper.Interop.ErrorType;
using WrapperReference = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperReference;
using WrapperReferenceList = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperReferenceList;
using WrapperVectors = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperVectors;
using WrapperVector = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperVector;
using WrapperImageData = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperImageData;
using ParamType = Velledex.CCS.Configuration.EddWrapper.Interop.ParamType;
using WrapperDefaultValues = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperDefaultValues;
using WrapperDefaultValue = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperDefaultValue;
using WrapperCommandType = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperCommandType;
using WrapperCommandList = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperCommandList;
using WrapperResponseCode = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperResponseCode;
using WrapperResponseCodeType = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperResponseCodeType;
using WrapperHeaderInfo = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperHeaderInfo;
using WrapperEddProfile = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperEddProfile;
using WrapperLayoutType = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperLayoutType;
using WrapperValueArgument = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperValueArgument;
using BlockReferenceList = Velledex.CCS.Configuration.EddWrapper.Interop.BlockReferenceList;
using WrapperMethodAsyncResult = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperMethodAsyncResult;
using WrapperArgumentTypeEnumerations = Velledex.CCS.Configuration.EddWrapper.Interop.WrapperArgumentTypeEnumerations;

namespace EddWrapperXP.Interop.Proxy.pInvoke.Serializers
{
    /// <summary>
    /// Every member is static and the class has no fields, so nothing carries over from a request
    /// it builds to the response it later reads; callers pair the two themselves.
    /// </summary>
    public class ProtobufConverter
    {
        /// <summary>
        /// Builds the request that reads several attributes of one item at once. The workspace
        /// block instance, call handle and maximum age are copied field by field into a new
        /// protobuf workspace message. The requested attribute kinds are appended only after the
        /// request object exists.
        /// </summary>
        public static GetAttributesExRequest2 BuildGetAttributesExRequest2(ItemSpec item, WrapperWorkspaceInformation wsInfo,
            WrapperAttributeEnum[] attributeTypes, string languageName)
        {
            // Each interop attribute enum is cast to the protobuf enum by its underlying number,
            // so both enum definitions must keep the same numeric values. The Select is lazy, so
            // the casts actually run when AddRange enumerates it below.
            var attributesEnums =
                attributeTypes.Select(x => (EddWrapperXProto.WrapperAttributeEnum) x);
            var ws = new EddWrapperXProto.WrapperWorkspaceInformation()
            {
                BlockInstance = wsInfo.BlockInstance,
                CallHandle = wsInfo.callHandle,
                WsMaxAge = wsInfo.wsMaxAge
            };
            var request = new GetAttributesExRequest2()
            {
                LanguageName = languageName,
                Item = item.ToProtobuf(),
                WsInfo = ws
            };
            // Attribute types are a repeated field that the object initializer cannot assign, so
            // they are appended here. An empty attributeTypes array gives a request with no
            // attribute types, while a null array already throws in the Select above.
            request.AttributeTypes.AddRange(attributesEnums);
            return request;
        }

        /// <summary>
        /// Turns the attribute response into the interop result object. If the response has no
        /// attribute container, or the container has no member list, the rows become an empty array
        /// rather than null.
        /// </summary>
        public static WrapperAttributeResponse GetNativeGetAttributesResponse(GetAttributesExResponse protoResponse)
        {
            var attrReqMembers =
                protoResponse.AttributeTypes?.ListOfAttrRequestMembers?.Select(
                    m => m.ToInterop()).ToArray() ?? Array.Empty<AttributeRowMember>();
            // A missing attribute container is read as success: the error falls back to code 0
            // with type ErType_None instead of being left unset.
            var err = protoResponse.AttributeTypes?.RequestErr.ToInterop() ?? new EddWrapperErrorStruct()
            {
                ercode = 0,
                erType = ErrorType.ErType_None
            };
            return new WrapperAttributeResponseClass(attrReqMembers, err);
        }

        /// <summary>
        /// This request carries only the block instance and the item id; no call handle or language
        /// name is sent.
        /// </summary>
        public static GetItemByItemIdExRequest BuildGetItemByItemIdExRequest(int blockInstance, uint itemId)
        {
            return new GetItemByItemIdExRequest()
            {
                BlockInstance = blockInstance,
                ItemId = itemId
            };
        }

        /// <summary>
        /// Follows the response, the reference wrapper and the reference member with null
        /// propagation and returns null if any of them is missing. Unlike the list readers there is
        /// no empty fallback, so callers must check the result for null.
        /// </summary>
        public static WrapperReference GetNativeGetItemByIdResponse(GetItemByItemIdExResponse protoResponse)
        {
            return protoResponse?.WrapperReference?.ReferenceMember?.ToWrapperReferenceInterop();
        }

        /// <summary>
        /// The attribute enum is cast by number to the protobuf enum, as in the other builders, and
        /// the item is converted with ToProtobuf.
        /// </summary>
        public static GetChildrenExRequest BuildGetChildrenRequest(int blockInstance, ItemSpec item, uint callHandle,
            WrapperAttributeEnum attrEnum, string languageName)
        {
            return new GetChildrenExRequest()
            {
                BlockInstance = blockInstance,
                Item = item.ToProtobuf(),
                AttrEnum = (EddWrapperXProto.WrapperAttributeEnum) attrEnum,
                CallHandle = callHandle,
                LanguageName = languageName
            };
        }

        /// <summary>
        /// Each child reference is converted on its own, so the order of the result follows the
        /// order of the children in the response.
        /// </summary>
        public static WrapperReferenceList GetNativeGetChildrenResponse(GetChildrenExResponse protoResponse)
        {
            // Convert returned listOfChildren to array of WrapperReference or if null return empty array
            var listOfChildren =
                protoResponse.ListOfChildren?.ListOfChildren?.Select(c => c.ToWrapperReferenceInterop()).ToArray() ??
                Array.Empty<WrapperReference>();
            // Create a new class instance and return it in the API response
            return new WrapperReferenceListClass(listOfChildren);
        }

        /// <summary>
        /// Sends the watched reference in its protobuf form together with the block instance, call
        /// handle and language name.
        /// </summary>
        public static GetUpdateParameterIdsExRequest BuildGetUpdateParameterIdsExRequest(
            WrapperReference watchReference,
            int blockInstance, uint callHandle, string languageName)
        {
            return new GetUpdateParameterIdsExRequest()
            {
                BlockInstance = blockInstance,
                CallHandle = callHandle,
                LanguageName = languageName,
                WatchReference = watchReference.ToProtobuf()
            };
        }

        /// <summary>
        /// Does the same conversion as the children reader but reads the update parameter list. A
        /// missing list gives an empty WrapperReferenceListClass instead of null.
        /// </summary>
        public static WrapperReferenceList GetUpdateParameterIdsExResponse(GetUpdateParameterIdsExResponse protoResponse)
        {
            var wrapperReferences =
                protoResponse.UpdateParameterList?.ListOfChildren?.Select(c => c.ToWrapperReferenceInterop()).ToArray() ??
                Array.Empty<WrapperReference>();
            return new WrapperReferenceListClass(wrapperReferences);
        }

        public static GetGridVectorsExRequest BuildGetGridVectorsExRequest(ItemSpec itemSpec, int blockInstance,
            uint callHandle, string languageName)
        {
            return new GetGridVectorsExRequest()
            {
                BlockInstance = blockInstance,
                ItemSpec = itemSpec.ToProtobuf(),
                CallHandle = callHandle,
                LanguageName = languageName
            };
        }

        /// <summary>
        /// Converts every vector with ToInterop. If VectorsContainer is missing, the whole chain
        /// yields null and the constructor receives an empty array instead.
        /// </summary>
        public static WrapperVectors GetNativeGridVectorsResponse(GetGridVectorsExResponse protoResponse)
        {
            var vectors = protoResponse.VectorsContainer?.Vectors.Select(v => v.ToInterop()).ToArray();
            return new WrapperVectorsClass(vectors ?? Array.Empty<WrapperVector>());
        }

        public static GetImageDataExRequest BuildGetImageDataExRequest(ItemSpec itemSpec, int blockInstance,
            uint callHandle, string languageName)
        {
            return new GetImageDataExRequest()
            {
                BlockInstance = blockInstance,
                Item = itemSpec.ToProtobuf(),
                CallHandle = callHandle,
                LanguageName = languageName
            };
        }

        /// <summary>
        /// The image bytes are copied out of the protobuf byte string into a new array. If the
        /// response has no image struct, both the data and the path come back empty, never null.
        /// </summary>
        public static WrapperImageData GetNativeGetImageDataResponse(GetImageDataExResponse protoResponse)
        {
            byte[] data = protoResponse.ImageDataStruct?.Data?.ToByteArray() ?? Array.Empty<byte>();
            string path = protoResponse.ImageDataStruct?.Path ?? string.Empty;
            return new WrapperImageDataClass(data, path);
        }

        /// <summary>
        /// Only the block instance and the watched reference are sent; this request carries no call
        /// handle or language name.
        /// </summary>
        public static GetParamTypeAndSizeExRequest BuildGetParamTypeAndSizeExRequest(int blockInstance,
            WrapperReference watchReference)
        {
            return new GetParamTypeAndSizeExRequest
            {
                BlockInstance = blockInstance,
                WatchReference = watchReference.ToProtobuf()
            };
        }

        /// <summary>
        /// Returns type and size through out parameters. The type is cast by its numeric value into
        /// ParamType.
        /// </summary>
        public static void GetNativeGetParamTypeAndSizeExResponse(GetParamTypeAndSizeExResponse protoResponse,
            out ParamType type, out UInt16 size)
        {
            type = (ParamType) protoResponse.Type;
            // For an integer size, the explicit cast keeps only the low 16 bits in the default
            // unchecked context. For example, a size of 70000 would arrive as 4464.
            size = (UInt16) protoResponse.Size;
        }

        public static GetRelationWatchParameterIdsExRequest BuildGetRelationWatchParameterIdsExRequest(
            WrapperReference updateReference,
            int blockInstance, uint callHandle, string languageName)
        {
            return new GetRelationWatchParameterIdsExRequest()
            {
                BlockInstance = blockInstance,
                CallHandle = callHandle,
                LanguageName = languageName,
                UpdateReference = updateReference.ToProtobuf()
            };
        }

        /// <summary>
        /// Has the same shape as the update-parameter reader but reads WatchParameterList. A
        /// missing list yields an empty reference list.
        /// </summary>
        public static WrapperReferenceList GetGetRelationWatchParameterIdsExResponse(
            GetRelationWatchParameterIdsExResponse response)
        {
            var wrapperReferences =
                response.WatchParameterList?.ListOfChildren?.Select(c => c.ToWrapperReferenceInterop()).ToArray() ??
                Array.Empty<WrapperReference>();
            return new WrapperReferenceListClass(wrapperReferences);
        }

// GetStringTranslationEx
        public static GetStringTranslationExRequest BuildGetStringTranslationExRequest(string input, string languageName)
        {
            return new GetStringTranslationExRequest()
            {
                Input = input,
                LanguageName = languageName
            };
        }

        /// <summary>
        /// Returns OutBuf exactly as received, with no fallback applied here.
        /// </summary>
        public static string GetGetStringTranslationExResponse(GetStringTranslationExResponse response)
        {
            return response.OutBuf;
        }

// GetTemplateDefaultValuesEx
        public static GetTemplateDefaultValuesExRequest BuildGetTemplateDefaultValuesExRequest(int blockInstance,
            ref ItemSpec item, uint callHandle, string languageName)
        {
            return new GetTemplateDefaultValuesExRequest()
            {
                BlockInstance = blockInstance,
                CallHandle = callHandle,
                ItemSpec = item.ToProtobuf(),
                LanguageName = languageName
            };
        }

        /// <summary>
        /// Each default value is converted with ToInterop in the order received. A missing
        /// container or list gives an empty WrapperDefaultValuesClass.
        /// </summary>
        public static WrapperDefaultValues GetGetTemplateDefaultValuesExResponse(
            GetTemplateDefaultValuesExResponse response)
        {
            var defaultValues =
                response.DefaultValuesContainer?.DefaultValues?.Select(dv => dv.ToInterop()).ToArray() ??
                Array.Empty<WrapperDefaultValue>();
            return new WrapperDefaultValuesClass(defaultValues);
        }

// GetWriteAsOneSetEx
        public static GetWriteAsOneSetExRequest BuildGetWriteAsOneSetExRequest(int blockInstance, string languageName)
        {
            return new GetWriteAsOneSetExRequest()
            {
                BlockInstance = blockInstance,
                LanguageName = languageName
            };
        }

        /// <summary>
        /// Converts the child list of the write-as-one set into interop references. If the list is
        /// absent, it falls back to an empty array.
        /// </summary>
        public static WrapperReferenceList GetGetWriteAsOneSetExResponse(GetWriteAsOneSetExResponse response)
        {
            var childList =
                response.ChildList?.ListOfChildren?.Select(c => c.ToWrapperReferenceInterop()).ToArray() ??
                Array.Empty<WrapperReference>();
            return new WrapperReferenceListClass(childList);
        }

// GetCharacteristicsItemIdByBlockEx
        public static GetCharacteristicsItemIdByBlockExRequest BuildGetCharacteristicsItemIdByBlockExRequest(
            int blockInstance,
            string languageName)
        {
            return new GetCharacteristicsItemIdByBlockExRequest()
            {
                BlockInstance = blockInstance,
                LanguageName = languageName
            };
        }

        /// <summary>
        /// Returns the item id as received; nothing here checks it for zero.
        /// </summary>
        public static uint GetGetCharacteristicsItemIdByBlockExResponse(GetCharacteristicsItemIdByBlockExResponse response)
        {
            return response.ItemIdInDic;
        }

// GetMethodSetEx 
        public static GetMethodSetExRequest BuildGetMethodSetExRequest(int blockInstance, uint callHandle,
            string languageName)
        {
            return new GetMethodSetExRequest()
            {
                BlockInstance = blockInstance,
                LanguageName = languageName,
                CallHandle = callHandle
            };
        }

// GetTemplateSetEx
        public static GetTemplateSetExRequest BuildGetTemplateSetExRequest(int blockInstance, uint callHandle,
            string languageName)
        {
            return new GetTemplateSetExRequest()
            {
                BlockInstance = blockInstance,
                CallHandle = callHandle,
                LanguageName = languageName
            };
        }

// GetParameterSetEx
        public static GetParameterSetExRequest BuildGetParameterSetExRequest(int blockInstance,
            string languageName)
        {
            return new GetParameterSetExRequest()
            {
                BlockInstance = blockInstance,
                LanguageName = languageName
            };
        }

// GetUnitsIdEx
        public static GetUnitsIdExRequest BuildGetUnitsIdExRequest(WrapperReference itemReference, int blockInstance,
            uint callHandle, string languageName)
        {
            return new GetUnitsIdExRequest()
            {
                BlockInstance = blockInstance,
                CallHandle = callHandle,
                ItemReference = itemReference.ToProtobuf(),
                LanguageName = languageName
            };
        }

        /// <summary>
        /// Returns null when the unit reference wrapper or its member is absent, the same as the
        /// item-by-id reader does.
        /// </summary>
        public static WrapperReference GetGetUnitsIdExResponse(GetUnitsIdExResponse response)
        {
            return response.WrapperUnitReference?.ReferenceMember?.ToWrapperReferenceInterop();
        }

// GetCriticalParameterSetEx
        public static GetCriticalParameterSetExRequest BuildGetCriticalParameterSetExRequest(int blockInstance,
            string languageName)
        {
            return new GetCriticalParameterSetExRequest()
            {
                BlockInstance = blockInstance,
                LanguageName = languageName
            };
        }

// GetFFTopLevelMenusEx
        public static GetFFTopLevelMenusExRequest BuildGetFFTopLevelMenusExRequest(int blockInstance,
            string languageName)
        {
            return new GetFFTopLevelMenusExRequest()
            {
                BlockInstance = blockInstance,
                LanguageName = languageName
            };
        }

        public static WrapperReferenceList GetGetFFTopLevelMenusResponse(GetFFTopLevelMenusExResponse protoResponse)
        {
            // A response without the outer or the inner list gives an empty array, so the list
            // class always receives an array.
            var listOfChildren =
                protoResponse.ListOfChildren?.ListOfChildren?.Select(c => c.ToWrapperReferenceInterop()).ToArray() ??
                Array.Empty<WrapperReference>();
            // Create a new class instance and return it in the API response
            return new WrapperReferenceListClass(listOfChildren);
        }

// GetVariableListByIdEx
        public static GetVariableListByIdExRequest BuildGetVariableListByIdExRequest(int blockInstance, string languageName,
            uint callHandle, uint variableListId)
        {
            return new GetVariableListByIdExRequest()
            {
                BlockInstance = blockInstance,
                LanguageName = languageName,
                CallHandle = callHandle,
                VariableListId = variableListId
            };
        }

        public static WrapperReferenceList GetGetVariableListByIdResponse(GetVariableListByIdExResponse protoResponse)
        {
            // Has the same fallback as the other list readers: a missing variable list turns into
            // an empty reference list.
            var listOfChildren =
                protoResponse.ListOfChildren?.ListOfChildren?.Select(c => c.ToWrapperReferenceInterop()).ToArray() ??
                Array.Empty<WrapperReference>();
            return new WrapperReferenceListClass(listOfChildren);
        }


// GetReferenceArraySetEx
        public static GetReferenceArraySetExRequest BuildGetReferenceArraySetExRequest(int blockInstance,
            string languageName)
        {
            return new GetReferenceArraySetExRequest
            {
                BlockInstance = blockInstance,
                LanguageName = languageName
            };
        }

// GetXxxSetEx
        public static WrapperReferenceList GetGetXxxSetExResponse(GetXxxSetExResponse response)
        {
            // Reads the reference list from the Xxx set response and returns an empty list when it
            // is absent, so the caller can iterate the result without a null check.
            var listOfChildren =
                response.WrapperReferenceList?.ListOfChildren?.Select(c => c.ToWrapperReferenceInterop()).ToArray() ??
                Array.Empty<WrapperReference>();
            return new WrapperReferenceListClass(listOfChildren);
        }

// GetCollectionSetEx
        public static GetCollectionSetExRequest BuildGetCollectionSetExRequest(int blockInstance, string languageName)
        {
            return new GetCollectionSetExRequest()
            {
                BlockInstance = blockInstance,
                LanguageName = languageName
            };
        }

// GetFileSetEx
        public static GetFileSetExRequest BuildGetFileSetExRequest(int blockInstance)
        {
            // Only the block instance is sent; this request and the list set request below carry
            // no language name or call handle.
            return new GetFileSetExRequest()
            {
                BlockInstance = blockInstance
            };
        }

// GetListSetEx
        public static GetListSetExRequest BuildGetListSetExRequest(int blockInstance)
        {
            return new GetListSetExRequest()
            {
                BlockInstance = blockInstance
            };
        }

// GetRefreshRelationSetEx
        public static GetRefreshRelationSetExRequest BuildGetRefreshRelationSetExRequest(int blockInstance,
            string languageName)
        {
            return new GetRefreshRelationSetExRequest()
            {
                BlockInstance = blockInstance,
                LanguageName = languageName
            };
        }

// GetUnitRelationSetEx
        public static GetUnitRelationSetExRequest BuildGetUnitRelationSetExRequest(int blockInstance,
            string languageName)
        {
            return new GetUnitRelationSetExRequest()
            {
                BlockInstance = blockInstance,
                LanguageName = languageName
            };
        }

// GetParameterListSetEx
        public static GetParameterListSetExRequest BuildGetParameterListSetExRequest(int blockInstance,
            uint callHandle,
            string languageName)
        {
            return new GetParameterListSetExRequest()
            {
                BlockInstance = blockInstance,
                CallHandle = callHandle,
                LanguageName = languageName
            };
        }

        /// <summary>
        /// The command type is cast by number to the protobuf enum, and the parameter reference is
        /// converted with ToProtobuf.
        /// </summary>
        public static GetCommandListExRequest BuildGetCommandListExRequest(WrapperReference parameterRefId,
            WrapperCommandType type)
        {
            return new GetCommandListExRequest()
            {
                ParameterRefId = parameterRefId.ToProtobuf(),
                WrapperCommandType = (EddWrapperXProto.WrapperCommandType) type
            };
        }

        public static WrapperCommandList GetGetCommandListExResponse(GetCommandListExResponse response)
        {
            // The sequence given to the command list class is deferred, so ToInterop runs for each
            // command only when the sequence is enumerated. The value is null when the response or
            // either command list level is missing; there is no empty fallback here.
            var commandList = response?.CommandList?.CommandList?.Select(c => c.ToInterop());
            return new WrapperCommandListClass(commandList);
        }

        public static GetCommandTransactionExRequest BuildGetCommandTransactionExRequest(ItemSpec item,
            uint transactionNumber, uint callHandle)
        {
            return new GetCommandTransactionExRequest()
            {
                CallHandle = callHandle,
                Item = item.ToProtobuf(),
                TransactionNumber = transactionNumber
            };
        }

        /// <summary>
        /// Builds one of two transaction classes, chosen by the command type in the response.
        /// </summary>
        public static IWrapperCommandTransaction GetGetCommandTransactionExResponse(
            GetCommandTransactionExResponse response)
        {
            // Both reference lists are collected before the null check below. Each one becomes a
            // List, or null when any link in its chain is missing, and a null list is replaced
            // with an empty one when it is passed on.
            var requestDataReferences =
                response?.WrapperCommandTransaction?.RequestDataReferences?.ListOfChildren?.Select(ch =>
                    ch.ToWrapperReferenceInterop()).ToList();
            var replyDataReferences =
                response?.WrapperCommandTransaction?.ReplyDataReferences?.ListOfChildren?.Select(ch =>
                    ch.ToWrapperReferenceInterop()).ToList();
            // A response without a transaction has nothing to convert, so NullResponseException is
            // thrown instead of returning a partial object.
            if (response.WrapperCommandTransaction == null)
                throw new NullResponseException("WrapperCommandTransaction is null");
            // A GpeCommand transaction is built with the command header. Every other command type
            // falls through to the Hart transaction class, which uses the command identifier
            // instead.
            if (response.WrapperCommandTransaction.CommandType == WrapperCommandTransactionType.GpeCommand)
                return new WrapperGpeCommandTransaction(response.WrapperCommandTransaction.CommandOperation.ToInterop(),
                    response.WrapperCommandTransaction.CommandHeader, requestDataReferences ?? new List<WrapperReference>(),
                    replyDataReferences ?? new List<WrapperReference>());
            return new WrapperHartCommandTransactionClass(
                response.WrapperCommandTransaction.CommandOperation.ToInterop(),
                response.WrapperCommandTransaction.CommandIdentifier, requestDataReferences ?? new List<WrapperReference>(),
                replyDataReferences ?? new List<WrapperReference>());
        }

        public static GetCommandItemIdByNumberExRequest BuildGetCommandItemIdByNumberExRequest(uint commandNumber)
        {
            return new GetCommandItemIdByNumberExRequest()
            {
                CommandNumber = commandNumber
            };
        }

        public static uint GetGetCommandItemIdByNumberExResponse(GetCommandItemIdByNumberExResponse response)
        {
            return response.CommandItemId;
        }

        /// <summary>
        /// The response code to look up travels as Code, together with the transaction number, the
        /// item and the call handle.
        /// </summary>
        public static GetCmdTransactionResponseCodeDefinitionExRequest
            BuildGetCmdTransactionResponseCodeDefinitionExRequest(ItemSpec item, uint transactionNumber, ushort code,
                uint callHandle)
        {
            return new GetCmdTransactionResponseCodeDefinitionExRequest()
            {
                CallHandle = callHandle,
                Code = code,
                Item = item.ToProtobuf(),
                TransactionNumber = transactionNumber
            };
        }

        /// <summary>
        /// Fills a response code, a description and a help text through out parameters. Every
        /// output is assigned on every path, so a null response still produces a zero code and
        /// empty strings.
        /// </summary>
        public static void GetGetCmdTransactionResponseCodeDefinitionResponse(
            GetCmdTransactionResponseCodeDefinitionExResponse protoResponse, out WrapperResponseCode resCode, out string desc,
            out string help)
        {
            // Both values are read as nullables, so a missing response or response code leaves
            // them null instead of throwing.
            var type = protoResponse?.ResponseCode?.Type;
            uint? value = protoResponse?.ResponseCode?.Value;

            // A missing type becomes default(WrapperResponseCodeType), which is the numeric value
            // 0. A present type is cast by its number.
            resCode.type = type.HasValue ? (WrapperResponseCodeType) type : default(WrapperResponseCodeType);
            // The value is narrowed with Convert.ToByte, which is checked. For example, 200 stays
            // 200, but 300 throws OverflowException instead of wrapping.
            resCode.value = value.HasValue ? Convert.ToByte(protoResponse.ResponseCode.Value) : (byte) 0;
            // Null and empty strings both become string.Empty, so callers never receive null text.
            desc = string.IsNullOrEmpty(protoResponse?.Desc) ? string.Empty : protoResponse.Desc;
            help = string.IsNullOrEmpty(protoResponse?.Help) ? string.Empty : protoResponse.Help;
        }

        /// <summary>
        /// Reads each header field through null propagation. With a missing response or header,
        /// every Convert call receives a null object, which Convert turns into 0, so the header
        /// holds zeros instead of throwing.
        /// </summary>
        public static WrapperHeaderInfo GetGetWrapperHeaderInfoResponse(GetHeaderInformationExResponse protoResponse)
        {
            var header = new WrapperHeaderInfo();

            // For a value that is present, Convert.ToByte is checked. For example, a revision of
            // 255 is kept but 256 throws OverflowException; the other byte fields below follow the
            // same rule.
            header.DdRev = Convert.ToByte(protoResponse?.WrapperHeaderInfo?.DdRev);
            header.DeviceRev = Convert.ToByte(protoResponse?.WrapperHeaderInfo?.DeviceRev);
            // DeviceType is narrowed to 16 bits in the same checked way, so a value above 65535
            // throws OverflowException. MfrId below is converted to 32 bits.
            header.DeviceType = Convert.ToUInt16(protoResponse?.WrapperHeaderInfo?.DeviceType);
            header.DeviceTypeExt = protoResponse?.WrapperHeaderInfo?.DeviceTypeExt;
            var eddProfile = protoResponse?.WrapperHeaderInfo?.EddProfile;
            // A missing profile gives the proto enum's default of 0, which is then cast by number
            // into WrapperEddProfile. The layout below follows the same rule.
            header.EddProfile = (WrapperEddProfile) eddProfile.GetValueOrDefault();
            var layout = protoResponse?.WrapperHeaderInfo?.Layout;
            header.Layout = (WrapperLayoutType) layout.GetValueOrDefault();
            header.MajorRev = Convert.ToByte(protoResponse?.WrapperHeaderInfo?.MajorRev);
            header.ManufacturerExt = protoResponse?.WrapperHeaderInfo?.ManufacturerExt;
            header.MfrId = Convert.ToUInt32(protoResponse?.WrapperHeaderInfo?.MfrId);
            header.MinorRev = Convert.ToByte(protoResponse?.WrapperHeaderInfo?.MinorRev);
            header.ToolRelease = Convert.ToByte(protoResponse?.WrapperHeaderInfo?.ToolRelease);
            return header;
        }

        public static GetAxisMinMaxExRequest BuildGetAxisMinMaxExRequest(int blockInstance, uint itemId,
            WrapperAttributeEnum attributeEnum, uint callHandle, string languageName)
        {
            return new GetAxisMinMaxExRequest()
            {
                AttrEnum = (EddWrapperXProto.WrapperAttributeEnum) attributeEnum,
                BlockInstance = blockInstance,
                ItemId = itemId,
                CallHandle = callHandle,
                LanguageName = languageName
            };
        }

        /// <summary>
        /// Each output is converted on its own and is null when its nested message is missing, so
        /// one output may be set while the other is null.
        /// </summary>
        public static void GetGetAxisMinMaxExResponse(GetAxisMinMaxExResponse protoResponse,
            out WrapperValueArgument wrapperValueArgument, out WrapperReference wrapperReference)
        {
            wrapperReference = protoResponse?.WrapperReference?.ReferenceMember?.ToWrapperReferenceInterop();
            wrapperValueArgument = protoResponse?.WrapperValueArgument?.ToInterop();
        }

        public static GetParameterMemberNameByParamIdExRequest BuildGetParameterMemberNameByParamIdExRequest(
            int blockInstance, uint paramId, string language)
        {
            return new GetParameterMemberNameByParamIdExRequest()
            {
                BlockInstance = blockInstance,
                Language = language,
                ParamId = paramId
            };
        }

        public static string GetGetParameterMemberNameByParamIdExResponse(
            GetParameterMemberNameByParamIdExResponse protoResponse)
        {
            // Returns the member name, or null when the response itself is null.
            return protoResponse?.MemberName;
        }

        public static GetListCountExRequest BuildGetListCountExRequest(int blockInstance, uint itemId,
            uint callHandle, string languageName)
        {
            return new GetListCountExRequest()
            {
                BlockInstance = blockInstance,
                CallHandle = callHandle,
                ItemId = itemId,
                LanguageName = languageName
            };
        }

        /// <summary>
        /// A missing count parameter gives a null reference, and a null response gives a count of
        /// 0. A count of zero alone therefore does not show whether a response arrived.
        /// </summary>
        public static void GetGetListCountExResponse(GetListCountExResponse protoResponse, out uint count,
            out WrapperReference countParam)
        {
            countParam = protoResponse?.CountParam?.ReferenceMember?.ToWrapperReferenceInterop();
            count = protoResponse?.Count ?? 0;
        }

        public static DoItemsExistExRequest BuildDoItemsExistExRequest(uint[] idListSafeArray)
        {
            var request = new DoItemsExistExRequest();
            // A null id array is replaced by an empty one, so the request is still built, with an
            // empty id list.
            request.IdListSafeArray.AddRange(idListSafeArray ?? Array.Empty<uint>());
            return request;
        }

        public static Int32[] GetDoItemsExistExResponse(DoItemsExistExResponse protoResponse)
        {
            // Each element is converted to Int32 with Convert. A null response returns null rather
            // than an empty array, unlike the id list builder above.
            return protoResponse?.ExistListSafeArray?.Select(el => Convert.ToInt32(el)).ToArray();
        }

        public static AddFFBlocksExRequest BuildAddFFBlocksExRequest(BlockReferenceList blocklist)
        {
            return new AddFFBlocksExRequest()
            {
                Blocklist = blocklist.ToProtobuf()
            };
        }

        public static Int32[] GetAddFFBlocksExResponse(AddFFBlocksExResponse response)
        {
            var instanceArray = response?.InstanceArray;
            // Converts each returned block instance to Int32. A null response returns null rather
            // than an empty array.
            return instanceArray?.Select(el => Convert.ToInt32(el)).ToArray();
        }

        public static BeginInvokeActionExRequest BuildBeginInvokeActionExRequest(int BlockInstance, uint callHandle,
            string languageName, string Definition,
            object asyncState)
        {
            return new BeginInvokeActionExRequest()
            {
                AsyncState = VariantHelper.GetXPVariant(asyncState),
                BlockInstance = BlockInstance,
                CallHandle = callHandle,
                Definition = Definition,
                LanguageName = languageName
            };
        }

        /// <summary>
        /// Rebuilds the async result from three values. The action value keeps its declared
        /// argument type, while the async state and the end result are always wrapped as variants.
        /// </summary>
        public static WrapperMethodAsyncResult GetBeginInvokeActionExResponse(BeginInvokeActionExResponse protoResponse)
        {
            // The declared type is read through a nullable cast, so a missing async result gives
            // null, which then defaults to the variant type below.
            var valueArgumentType =
                (WrapperArgumentTypeEnumerations?) protoResponse.WrapperMethodAsyncResult?.ActionValue
                    .ArgumentTypeEnumeration;
            return new WrapperMethodAsyncResultClass(
                WrapperValueArgumentClass.FromType(valueArgumentType ?? WrapperArgumentTypeEnumerations.WrapperArgumentTypeVariant,
                    protoResponse?.WrapperMethodAsyncResult?.ActionValue.Value),
                WrapperValueArgumentClass.FromType(WrapperArgumentTypeEnumerations.WrapperArgumentTypeVariant,
                    protoResponse?.WrapperMethodAsyncResult?.AsyncState),
                WrapperValueArgumentClass.FromType(WrapperArgumentTypeEnumerations.WrapperArgumentTypeVariant,
                    protoResponse?.WrapperMethodAsyncResult?.EndResult));
        }

        public static WrapperVariantArgumentClass GetValueArgumentFromProtoVariant(VariantXP protoVariant)
        {
            // A null variant is replaced by a new empty VariantXP, so the returned argument always
            // wraps an instance.
            if (protoVariant == null) return new WrapperVariantArgumentClass(new VariantXP());
            return new WrapperVariantArgumentClass(protoVariant);
        }

        public static BeginInvokeVariableActionExRequest BuildBeginInvokeVariableActionExRequest(int blockInstance,
            uint callHandle, string languageName,
            WrapperValueArgument pActionValue, ParamType pType, ushort nSize, string definition, object asyncState)
        {
            // The parameter type is cast by number to the protobuf enum, the size travels
            // unchanged as NSize, and the async state is converted through VariantHelper like the
            // plain action request.
            return new BeginInvokeVariableActionExRequest()
            {
                AsyncState = VariantHelper.GetXPVariant(asyncState),
                BlockInstance = blockInstance,
                CallHandle = callHandle,
                Definition = definition,
                LanguageName = languageName,
                NSize = nSize,
                PActionValue = pActionValue != null ? pActionValue.ToProtobuf() : null,
                PType = (EddWrapperXProto.ParamType) pType
            };
        }

        /// <summary>
        /// Converts the variable action response in the same way as the plain action response: the
        /// action value uses its declared type, and the async state and end result are wrapped as
        /// variants.
        /// </summary>
        public static WrapperMethodAsyncResult GetBeginInvokeVariableActionExResponse(
            BeginInvokeVariableActionExResponse protoResponse)
        {
            var valueArgumentType =
                (WrapperArgumentTypeEnumerations?) protoResponse.WrapperMethodAsyncResult?.ActionValue
                    .ArgumentTypeEnumeration;
            return new WrapperMethodAsyncResultClass(
                WrapperValueArgumentClass.FromType(valueArgumentType ?? WrapperArgumentTypeEnumerations.WrapperArgumentTypeVariant,
                    protoResponse?.WrapperMethodAsyncResult?.ActionValue.Value),
                WrapperValueArgumentClass.FromType(WrapperArgumentTypeEnumerations.WrapperArgumentTypeVariant,
                    protoResponse?.WrapperMethodAsyncResult?.AsyncState),
                WrapperValueArgumentClass.FromType(WrapperArgumentTypeEnumerations.WrapperArgumentTypeVariant,
                    protoResponse?.WrapperMethodAsyncResult?.EndResult));
        }


        public static EndActionExRequest BuildEndActionExRequest(WrapperMethodAsyncResult asyncResult)
        {
            // Converts the async result back into its protobuf form so that it can travel in the
            // end request.
            return new EndActionExRequest()
            {
                WrapperMethodAsyncResult = asyncResult.ToProtobuf()
            };
        }
    }
}
