/*
 * Translates builtin codes that come from the interpreter wrapper into the matching
 * configuration-layer codes. The constructor fills a private dictionary with a single entry per
 * supported wrapper code, and Resolve answers each request with one lookup against it. Because the
 * table is built in the constructor, a resolver can be used as soon as it exists, and each
 * instance holds its own copy of the same table. An unknown code raises KeyNotFoundException
 * instead of producing a fallback value.
 */
using System.Collections.Generic;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.BuiltinSupport
{
    /// <summary>
    /// Translates the interpreter's builtin type codes into the configuration layer's builtin type
    /// codes through a fixed one-to-one table.
    /// </summary>
    public class BuiltinTypeResolver
    {
        /// <summary>
        /// Filled once in the constructor and never changed afterwards, so lookups need no locking
        /// after construction.
        /// </summary>
        private readonly IDictionary<WrapperBuiltinEnumerations, ConfigurationBuiltinTypeEnums> _builtinTypes =
            new Dictionary<WrapperBuiltinEnumerations, ConfigurationBuiltinTypeEnums>();

        /// <summary>
        /// Each wrapper code appears once; Dictionary.Add throws ArgumentException on a duplicate
        /// key, so adding a code twice breaks construction of every resolver.
        /// </summary>
        public BuiltinTypeResolver()
        {
            // The invalid code has its own entry, so resolving it returns CBT_NOT_VALID rather
            // than throwing. A caller therefore cannot rely on an exception to detect an invalid
            // wrapper code and must compare the result itself.
            _builtinTypes.Add(WrapperBuiltinEnumerations.WRAPPER_BUILTIN_NOT_VALID, ConfigurationBuiltinTypeEnums.CBT_NOT_VALID);
            _builtinTypes.Add(WrapperBuiltinEnumerations.WRAPPER_BUILTIN_INDEX_ITEM_ARRAY, ConfigurationBuiltinTypeEnums.CBT_INDEX_ITEM_ARRAY);
            _builtinTypes.Add(WrapperBuiltinEnumerations.WRAPPER_BUILTIN_VARIABLE_LIST, ConfigurationBuiltinTypeEnums.CBT_VARIABLE_LIST);
            _builtinTypes.Add(WrapperBuiltinEnumerations.WRAPPER_BUILTIN_VARIABLE_ITEM_ARRAY, ConfigurationBuiltinTypeEnums.CBT_VARIABLE_ITEM_ARRAY);
            _builtinTypes.Add(WrapperBuiltinEnumerations.WRAPPER_BUILTIN_OLD_VAR_REF_COMPL, ConfigurationBuiltinTypeEnums.CBT_OLD_VAR_REF_COMPL);
            // The reference and selector codes come in plain and LOCAL variants, and each variant
            // has its own target here. For example, WRAPPER_BUILTIN_RESOLVE_RECORD_REFERENCE gives
            // CBT_RESOLVE_RECORD_REFERENCE, while its LOCAL form gives
            // CBT_RESOLVE_LOCAL_RECORD_REFERENCE, so the table keeps that distinction intact for
            // the configuration side.
            _builtinTypes.Add(WrapperBuiltinEnumerations.WRAPPER_BUILTIN_RESOLVE_RECORD_REFERENCE, ConfigurationBuiltinTypeEnums.CBT_RESOLVE_RECORD_REFERENCE);
            _builtinTypes.Add(WrapperBuiltinEnumerations.WRAPPER_BUILTIN_RESOLVE_ARRAY_REFERENCE, ConfigurationBuiltinTypeEnums.CBT_RESOLVE_ARRAY_REFERENCE);
            _builtinTypes.Add(WrapperBuiltinEnumerations.WRAPPER_BUILTIN_RESOLVE_BLOCK_REFERENCE, ConfigurationBuiltinTypeEnums.CBT_RESOLVE_BLOCK_REFERENCE);
            _builtinTypes.Add(WrapperBuiltinEnumerations.WRAPPER_BUILTIN_FIND_RECORD_SELECTOR, ConfigurationBuiltinTypeEnums.CBT_FIND_RECORD_SELECTOR);
            _builtinTypes.Add(WrapperBuiltinEnumerations.WRAPPER_BUILTIN_FIND_ARRAY_SELECTOR, ConfigurationBuiltinTypeEnums.CBT_FIND_ARRAY_SELECTOR);
            _builtinTypes.Add(WrapperBuiltinEnumerations.WRAPPER_BUILTIN_FIND_LOCAL_RECORD_SELECTOR, ConfigurationBuiltinTypeEnums.CBT_FIND_LOCAL_RECORD_SELECTOR);
            _builtinTypes.Add(WrapperBuiltinEnumerations.WRAPPER_BUILTIN_FIND_LOCAL_ARRAY_SELECTOR, ConfigurationBuiltinTypeEnums.CBT_FIND_LOCAL_ARRAY_SELECTOR);
            _builtinTypes.Add(WrapperBuiltinEnumerations.WRAPPER_BUILTIN_FIND_BLOCK_SELECTOR, ConfigurationBuiltinTypeEnums.CBT_FIND_BLOCK_SELECTOR);
            _builtinTypes.Add(WrapperBuiltinEnumerations.WRAPPER_BUILTIN_BLOCK_INSTANCE, ConfigurationBuiltinTypeEnums.CBT_BLOCK_INSTANCE);
            _builtinTypes.Add(WrapperBuiltinEnumerations.WRAPPER_BUILTIN_RESOLVE_LOCAL_RECORD_REFERENCE, ConfigurationBuiltinTypeEnums.CBT_RESOLVE_LOCAL_RECORD_REFERENCE);
            _builtinTypes.Add(WrapperBuiltinEnumerations.WRAPPER_BUILTIN_RESOLVE_LOCAL_ARRAY_REFERENCE, ConfigurationBuiltinTypeEnums.CBT_RESOLVE_LOCAL_ARRAY_REFERENCE);
            _builtinTypes.Add(WrapperBuiltinEnumerations.WRAPPER_BUILTIN_FIND_LOCAL_BLOCK_SELECTOR, ConfigurationBuiltinTypeEnums.CBT_FIND_LOCAL_BLOCK_SELECTOR);
            _builtinTypes.Add(WrapperBuiltinEnumerations.WRAPPER_BUILTIN_DEVICE_INSTANCE, ConfigurationBuiltinTypeEnums.CBT_DEVICE_INSTANCE);
            // The list entries follow the same pattern as the record and array entries, with
            // resolve and find codes each in a plain and a LOCAL form. A new item kind added on
            // the wrapper side would need all four of these rows to resolve fully.
            _builtinTypes.Add(WrapperBuiltinEnumerations.WRAPPER_BUILTIN_RESOLVE_LIST_REFERENCE, ConfigurationBuiltinTypeEnums.CBT_RESOLVE_LIST_REFERENCE);
            _builtinTypes.Add(WrapperBuiltinEnumerations.WRAPPER_BUILTIN_FIND_LIST_SELECTOR, ConfigurationBuiltinTypeEnums.CBT_FIND_LIST_SELECTOR);
            _builtinTypes.Add(WrapperBuiltinEnumerations.WRAPPER_BUILTIN_RESOLVE_LOCAL_LIST_REFERENCE, ConfigurationBuiltinTypeEnums.CBT_RESOLVE_LOCAL_LIST_REFERENCE);
            _builtinTypes.Add(WrapperBuiltinEnumerations.WRAPPER_BUILTIN_FIND_LOCAL_LIST_SELECTOR, ConfigurationBuiltinTypeEnums.CBT_FIND_LOCAL_LIST_SELECTOR);
            _builtinTypes.Add(WrapperBuiltinEnumerations.WRAPPER_BUILTIN_LIST_ITEM_ARRAY, ConfigurationBuiltinTypeEnums.CBT_LIST_ITEM_ARRAY);
            _builtinTypes.Add(WrapperBuiltinEnumerations.WRAPPER_BUILTIN_RESOLVE_PARAM_REFERENCE, ConfigurationBuiltinTypeEnums.CBT_RESOLVE_PARAM_REFERENCE);
            _builtinTypes.Add(WrapperBuiltinEnumerations.WRAPPER_BUILTIN_RESOLVE_PROGRAM_REFERENCE, ConfigurationBuiltinTypeEnums.CBT_RESOLVE_PROGRAM_REFERENCE);
            // The only entry whose target name differs in form from its source, so a search by
            // name for the UI interaction code will not find its configuration counterpart.
            _builtinTypes.Add(WrapperBuiltinEnumerations.WRAPPER_BUILTIN_UI_INTERACTION, ConfigurationBuiltinTypeEnums.CBT_UI);
            // From here on the names follow the pattern Wrapper_X_Builtin to
            // Configuration_X_Builtin, with X the same on both sides. A new code of this family is
            // therefore paired by swapping the prefix, unlike the upper-case entries above, which
            // drop WRAPPER_BUILTIN_ and add CBT_.
            _builtinTypes.Add(WrapperBuiltinEnumerations.Wrapper_GetParamValue_Builtin, ConfigurationBuiltinTypeEnums.Configuration_GetParamValue_Builtin);
            _builtinTypes.Add(WrapperBuiltinEnumerations.Wrapper_SetParamValue_Builtin, ConfigurationBuiltinTypeEnums.Configuration_SetParamValue_Builtin);
            _builtinTypes.Add(WrapperBuiltinEnumerations.Wrapper_OnMethodExiting_Builtin, ConfigurationBuiltinTypeEnums.Configuration_OnMethodExiting_Builtin);
            _builtinTypes.Add(WrapperBuiltinEnumerations.Wrapper_AbortRequested_Builtin, ConfigurationBuiltinTypeEnums.Configuration_AbortRequested_Builtin);
            _builtinTypes.Add(WrapperBuiltinEnumerations.Wrapper_LogMessage_Builtin, ConfigurationBuiltinTypeEnums.Configuration_LogMessage_Builtin);
            _builtinTypes.Add(WrapperBuiltinEnumerations.Wrapper_SendCmdTrans_Builtin, ConfigurationBuiltinTypeEnums.Configuration_SendCmdTrans_Builtin);
            _builtinTypes.Add(WrapperBuiltinEnumerations.Wrapper_GetMoreStatus_Builtin, ConfigurationBuiltinTypeEnums.Configuration_GetMoreStatus_Builtin);
            _builtinTypes.Add(WrapperBuiltinEnumerations.Wrapper_ListInsert_Builtin, ConfigurationBuiltinTypeEnums.Configuration_ListInsert_Builtin);
            _builtinTypes.Add(WrapperBuiltinEnumerations.Wrapper_ListDeleteElementAt_Builtin, ConfigurationBuiltinTypeEnums.Configuration_ListDeleteElementAt_Builtin);
            _builtinTypes.Add(WrapperBuiltinEnumerations.Wrapper_AssignParamValue_Builtin, ConfigurationBuiltinTypeEnums.Configuration_AssignParamValue_Builtin);
            _builtinTypes.Add(WrapperBuiltinEnumerations.Wrapper_ProcessChangedValues_Builtin, ConfigurationBuiltinTypeEnums.Configuration_ProcessChangedValues_Builtin);
            _builtinTypes.Add(WrapperBuiltinEnumerations.Wrapper_AcknowledgementRequest_Builtin, ConfigurationBuiltinTypeEnums.Configuration_AcknowledgementRequest_Builtin);
            _builtinTypes.Add(WrapperBuiltinEnumerations.Wrapper_InfoRequest_Builtin, ConfigurationBuiltinTypeEnums.Configuration_InfoRequest_Builtin);
            // Both ParameterInputRequest and InputRequest have separate entries with separate
            // targets, so the two request kinds stay distinguishable after resolution.
            _builtinTypes.Add(WrapperBuiltinEnumerations.Wrapper_ParameterInputRequest_Builtin, ConfigurationBuiltinTypeEnums.Configuration_ParameterInputRequest_Builtin);
            _builtinTypes.Add(WrapperBuiltinEnumerations.Wrapper_InputRequest_Builtin, ConfigurationBuiltinTypeEnums.Configuration_InputRequest_Builtin);
            _builtinTypes.Add(WrapperBuiltinEnumerations.Wrapper_DelayMessageRequest_Builtin, ConfigurationBuiltinTypeEnums.Configuration_DelayMessageRequest_Builtin);
            _builtinTypes.Add(WrapperBuiltinEnumerations.Wrapper_SelectionRequest_Builtin, ConfigurationBuiltinTypeEnums.Configuration_SelectionRequest_Builtin);
            _builtinTypes.Add(WrapperBuiltinEnumerations.Wrapper_UIDRequest_Builtin, ConfigurationBuiltinTypeEnums.Configuration_UIDRequest_Builtin);
            _builtinTypes.Add(WrapperBuiltinEnumerations.Wrapper_SendCommand_Builtin, ConfigurationBuiltinTypeEnums.Configuration_SendCommand_Builtin);
            _builtinTypes.Add(WrapperBuiltinEnumerations.Wrapper_GetDynamicAttribute_Builtin, ConfigurationBuiltinTypeEnums.Configuration_GetDynamicAttribute_Builtin);
            _builtinTypes.Add(WrapperBuiltinEnumerations.Wrapper_SetDynamicAttribute_Builtin, ConfigurationBuiltinTypeEnums.Configuration_SetDynamicAttribute_Builtin);
            _builtinTypes.Add(WrapperBuiltinEnumerations.Wrapper_ReadValue_Builtin, ConfigurationBuiltinTypeEnums.Configuration_ReadValue_Builtin);
            _builtinTypes.Add(WrapperBuiltinEnumerations.Wrapper_WriteValue_Builtin, ConfigurationBuiltinTypeEnums.Configuration_WriteValue_Builtin);
            _builtinTypes.Add(WrapperBuiltinEnumerations.Wrapper_GetResponseCode_Builtin, ConfigurationBuiltinTypeEnums.Configuration_GetResponseCode_Builtin);
            _builtinTypes.Add(WrapperBuiltinEnumerations.Wrapper_IsOffline_Builtin, ConfigurationBuiltinTypeEnums.Configuration_IsOffline_Builtin);
            // Dictionary lookup does not depend on insertion order, so the order of these Add
            // calls affects only readability, and a new entry may go anywhere in the list as long
            // as its key is not already present.
            _builtinTypes.Add(WrapperBuiltinEnumerations.Wrapper_GetCommError_Builtin, ConfigurationBuiltinTypeEnums.Configuration_GetCommError_Builtin);
        }

        /// <summary>
        /// Codes not registered in the constructor are never passed through or defaulted; a newly
        /// added wrapper code must be added to the table before it can be resolved.
        /// </summary>
        public ConfigurationBuiltinTypeEnums Resolve(WrapperBuiltinEnumerations wrapperBuiltinType)
        {
            // TryGetValue does the presence check and the fetch in one hash lookup, instead of a
            // ContainsKey call followed by the indexer. When the key is missing, result holds the
            // enum's default value, but that value is never returned because the branch throws.
            if (!_builtinTypes.TryGetValue(wrapperBuiltinType, out var result))
            {
                // The message names the unmapped code, so the log shows which table entry is
                // missing.
                throw new KeyNotFoundException($"WrapperBuiltinEnumerations {wrapperBuiltinType} not found");
            }

            // The result is an enum value, so a caller gets a copy and cannot change the table's
            // contents through it.
            return result;
        }
    }
}
