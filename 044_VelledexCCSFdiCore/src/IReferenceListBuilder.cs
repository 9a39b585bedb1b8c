/*
 * Declares the lookups that turn a request specifier into a result describing the item structure:
 * menus, blocks, children, parameters, reference arrays, collections, actions, templates,
 * relations and command definitions. Every method takes a CallHandleContext. GetDeviceIcon is the
 * only one that takes nothing else; every other method also takes a specifier. Most return a
 * result type of their own, and the shared ones are noted below.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

namespace Velledex.CCS.Fdi.Core
{
    public interface IReferenceListBuilder
    {
        GetTopLevelMenusResult GetTopLevelMenus(GetTopLevelMenuSpecifier getTopLevelMenuSpecifier, CallHandleContext context);

        GetBlockSetResult GetBlockSet(GetBlockSetSpecifier getBlockSetSpecifier, CallHandleContext context);

        GetBlockByNameResult GetBlockByName(GetBlockByNameSpecifier getBlockByNameSpecifier, CallHandleContext context);

        GetChildrenResult GetChildren(GetChildrenSpecifier getChildrenSpecifier, CallHandleContext context);

        GetParameterSetResult GetParameterSet(GetParameterSetSpecifier parameterSetSpecifier, CallHandleContext context);

        GetReferenceArraySetResult GetReferenceArraySet(GetReferenceArraySetSpecifier referenceArraySetSpecifier, CallHandleContext context);

        /// <summary>
        /// GetChildByAttributeKeyword, GetChildByName and GetChildByIndex all return
        /// GetChildResult, so a caller can handle a child found by any of the three routes the same
        /// way.
        /// </summary>
        GetChildResult GetChildByAttributeKeyword(GetChildByAttributeKeywordSpecifier childSpecifier, CallHandleContext context);

        GetChildResult GetChildByName(GetChildByNameSpecifier childSpecifier, CallHandleContext context);

        GetChildResult GetChildByIndex(GetChildByIndexSpecifier childByIndexSpecifier, CallHandleContext context);

        GetCriticalParametersResult GetCriticalParameters(GetCriticalParametersSpecifier criticalParametersSpecifier, CallHandleContext context);

        GetParameterAncestorResult GetParameterAncestor(GetParameterAncestorSpecifier parameterAncestorSpecifier, CallHandleContext context);

        GetReferenceArrayByNameResult GetReferenceArrayByName(GetReferenceArrayByNameSpecifier referenceArrayByNameSpecifier, CallHandleContext context);

        GetParameterByNameResult GetParameterByName(GetParameterByNameSpecifier parameterByNameSpecifier, CallHandleContext context);

        GetWriteAsOneSetResult GetWriteAsOneSet(GetWriteAsOneSetSpecifier writeAsOneSetSpecifier, CallHandleContext context);

        GetTopLevelMenuByNameResult GetTopLevelMenuByName(GetTopLevelMenuByNameSpecifier topLevelMenuByNameSpecifier, CallHandleContext context);

        GetCollectionSetResult GetCollectionSet(GetCollectionSetSpecifier collectionSetSpecifier, CallHandleContext context);

        /// <summary>
        /// Takes only the context, so nothing but the context can select which icon is returned.
        /// </summary>
        GetDeviceIconResult GetDeviceIcon(CallHandleContext context);

        GetActionSetResult GetActionSet(GetActionSetSpecifier actionSetSpecifier, CallHandleContext context);

        GetDdTemplateSetResult GetDdTemplateSet(GetDdTemplateSetSpecifier actionSetSpecifier, CallHandleContext context);

        GetActionByNameResult GetActionByName(GetActionByNameSpecifier actionByNameSpecifier, CallHandleContext context);

        GetUnitRelationSetResult GetUnitRelationSet(GetUnitRelationSetSpecifier specifier, CallHandleContext context);

        GetRefreshRelationSetResult GetRefreshRelationSet(GetRefreshRelationSetSpecifier specifier, CallHandleContext context);

        /// <summary>
        /// The unit-relation and refresh-relation name lookups share GetItemByNameSpecifier and
        /// GetItemByNameResult. The other by-name lookups each take a specifier type of their own.
        /// </summary>
        GetItemByNameResult GetUnitRelationByName(GetItemByNameSpecifier unitRelationByNameSpecifier, CallHandleContext context);

        GetItemByNameResult GetRefreshRelationByName(GetItemByNameSpecifier refreshRelationByNameSpecifier, CallHandleContext context);

        GetDdTemplateByNameResult GetDdTemplateByName(GetDdTemplateByNameSpecifier actionByNameSpecifier, CallHandleContext context);

        /// <summary>
        /// A lookup by moniker goes through the moniker translation types,
        /// TranslateMonikerSpecifier in and TranslateMonikerResult out, rather than through the
        /// GetParameter types.
        /// </summary>
        TranslateMonikerResult GetParameterByMoniker(TranslateMonikerSpecifier translateMonikerSpecifier, CallHandleContext context);


        /// <summary>
        /// Finds a command definition from a command number and a transaction taken together, as
        /// the specifier type names.
        /// </summary>
        GetCommandDefinitionByNumberAndTransactionResult GetCommandDefinitionByNumberAndTransaction(GetCommandDefinitionByNumberAndTransactionSpecifier translateMonikerSpecifier, CallHandleContext context);
    }
}
