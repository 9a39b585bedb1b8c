/*
 * Resolves the First, Last and ElementCount attributes of list items, whose resolved type is
 * RecordCollection, by reading them from the call's workspace or, through SetAttribute, writing an
 * element into it. CanResolve claims those three attribute names. GetAttributes and SetAttribute
 * both reject non-list items and fetch the workspace from the call context of the handle. First
 * and Last go through CreateElementRid, which turns the list identifier into the identifier of its
 * first or last element. ElementCount comes from the EDD service, with the workspace count under
 * the director's view used instead in some cases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Fdi.Core;
using ConfigurationStatusCode = Velledex.CCS.Common.Status.StatusCodes.ConfigurationStatusCode;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    /// <summary>
    /// Resolves the dynamic list attributes (max, min, elementcount)
    /// </summary>
    public class ListDynamicAttributesResolver :WritableAttributeResolver, IListDynamicAttributesResolver
    {
        #region Variables
        /// <summary>
        /// ICallContextManager instance
        /// </summary>
        private readonly ICallContextManager _callContextManager;
        /// <summary>
        /// IWorkspaceDirector instance
        /// </summary>
        private readonly IWorkspaceDirector _workspaceDirector;
        #endregion

        #region Public Method
        /// <summary>
        /// ListDynamicAttributesResolver constructor
        /// </summary>
        /// <param name="eddService">The eddService Instance</param>
        /// <param name="callContextManager">ICallContextManager instance</param>
        /// <param name="workspaceDirector">IWorkspaceDirector instance</param>
        /// <param name="errorHandlerLocator">IAttributeValueErrorHandlerLocator instance</param>
        /// <param name="logger">ILogger instance</param>
        public ListDynamicAttributesResolver(IEddService eddService,
                                             ICallContextManager callContextManager,
                                             IWorkspaceDirector workspaceDirector,
                                             IAttributeValueErrorHandlerLocator errorHandlerLocator,
                                             ILogger logger)
            : base(eddService, errorHandlerLocator, logger)
        {
            // The call context manager supplies the per-call workspace, and the workspace director
            // supplies the view SystemId that every workspace list-count read in this class uses.
            _callContextManager = callContextManager;
            _workspaceDirector = workspaceDirector;
        }

        /// <summary>
        /// Determines whether this instance can resolve the specified attribute name.
        /// </summary>
        /// <param name="ddAttributeAccessIdentifier">The attribute reference identifier.</param>
        /// <param name="attributeName">Name of the attribute.</param>
        /// <returns>
        /// A value indicating whether this instance can resolve the specified attribute name.
        /// </returns>
        public override Boolean CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            // The identifier is not inspected here, so any item with one of these names passes;
            // the list-type check happens later in GetAttributes and SetAttribute.
            switch (attributeName)
            {
                case AttributeNameEnum.First:
                case AttributeNameEnum.Last:
                case AttributeNameEnum.ElementCount:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Sets the attribute by writing the value of the list element that holds it into the workspace.
        /// </summary>
        /// <param name="attributeSpecifier">The attribute specfier</param>
        /// <param name="context">The call handle context</param>
        /// <returns>Returns the result of setting the attribute</returns>
        public override SetAttributeResult SetAttribute(SetAttributeSpecifier attributeSpecifier, CallHandleContext context)
        {
            // Anything that is not a RecordCollection raises a StatusException with NotAListItem
            // before any cast or workspace access.
            if (attributeSpecifier.DdItemReferenceIdentifier.ResolvedItemType != ItemTypeEnum.RecordCollection)
                throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.NotAListItem), "List item expected.");

            var ddItemReferenceIdentifier = (IdedNonValueItemReferenceIdentifier) attributeSpecifier.DdItemReferenceIdentifier;
            // The workspace is cast to ICommitWorkspace because CreateElementRid reads the
            // list count through its IDataSource side.
            var workspace = (ICommitWorkspace) _callContextManager.GetCallContext(context.CallHandle).Workspace;
            // Any attribute name other than First makes CreateElementRid target the last element,
            // using the list count read from the workspace.
            var elementRid = CreateElementRid(workspace, ddItemReferenceIdentifier, attributeSpecifier.Attribute.AttributeName, context);

            ((IWritableWorkspace) workspace).SetValue(elementRid, context, attributeSpecifier.Value);

            // A default ConfigurationStatus is returned once SetValue has run; nothing from the
            // write is inspected.
            return new SetAttributeResult(new ConfigurationStatus());
        }

        /// <summary>
        /// Gets the dynamic list attributes (maximum, minimum, element count).
        /// </summary>
        /// <param name="attributesSpecifier">The attribute specfier</param>
        /// <param name="context">The call handle context</param>
        /// <returns>Returns the dynamic List attribute</returns>
        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            if (attributesSpecifier.DdItemReferenceIdentifier.ResolvedItemType != ItemTypeEnum.RecordCollection)
            {
                throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.NotAListItem), "List item expected.");
            }

            var listRid = (IdedNonValueItemReferenceIdentifier) attributesSpecifier.DdItemReferenceIdentifier;
            // Only the first requested attribute is resolved and any others are ignored; an empty
            // Attributes sequence makes First throw InvalidOperationException.
            var attributeSpecifier = attributesSpecifier.Attributes.First();
            var callContext = _callContextManager.GetCallContext(context.CallHandle);
            var workspace = callContext.Workspace;
            Value value;
            AttributeResult attributeResult;
            uint cntView = 0;
            switch (attributeSpecifier.AttributeName)
            {
                case AttributeNameEnum.ElementCount:
                    var countVariableRid = _eddService.GetListCount(listRid, context, out cntView);
                    // With no count variable, the count from the service's out parameter is kept
                    // unless it is 0, in which case the workspace is asked. For example, a null
                    // rid with 5 keeps 5, and a null rid with 0 reads the workspace. With a count
                    // variable, the workspace count replaces the service value only when that
                    // variable is local; otherwise the out value stands.
                    if (countVariableRid == null)
                    {
                        if (cntView == 0)
                        {
                            cntView = ((IDataSource) workspace).GetListCount(listRid, _workspaceDirector.View.SystemId, context);
                        }
                    }
                    else if (_eddService.IsVariableLocal(new IdedValueItemReferenceIdentifier(ItemTypeEnum.VariableList, countVariableRid.AttributeAccessKey, countVariableRid.AttributeAccessKey), context))
                    {
                        cntView = ((IDataSource) workspace).GetListCount(listRid, _workspaceDirector.View.SystemId, context);
                    }
                    // Both timestamp fields get the current UTC time and the quality is a new
                    // DataQuality, since the count is computed here rather than read as a stored
                    // value.
                    value = new Value(cntView,new Timestamp(DateTime.UtcNow,DateTime.UtcNow),new DataQuality());
                    break;

                case AttributeNameEnum.First:
                case AttributeNameEnum.Last:
                    var elementRid = CreateElementRid(workspace, listRid, attributeSpecifier.AttributeName, context);
                    // EndGetValue is called straight after BeginGetValue, so the read is awaited
                    // in line and the empty callback plays no part in the result.
                    var iasyncorResult = workspace.BeginGetValue(elementRid, context, asyncResult => { }, null);
                    value = workspace.EndGetValue(iasyncorResult);
                    break;

                default:
                    // Reached when the first specifier names an attribute other than the three
                    // handled above; it raises a StatusException with NotAList.
                    throw new StatusException(new Status(ConfigurationStatusCode.NotAList, StatusType.Error, false), "Unsupport dynamic attribute");
            }
            // An error quality becomes an error status built from the quality's
            // AdditionalInformation, with a null value; otherwise the data is returned with a
            // default ConfigurationStatus.
            if (value.Quality.IsError)
            {
                attributeResult = new AttributeResult(new Status(value.Quality.AdditionalInformation, StatusType.Error, false), null, attributeSpecifier.AttributeName);
            }
            else
            {
                attributeResult = new AttributeResult(new ConfigurationStatus(), value.Data, attributeSpecifier.AttributeName);
            }

            // Exactly one result is returned, matching the single attribute resolved above.
            return new List<AttributeResult> {attributeResult};
        }

        /// <summary>
        /// Creates the element rid from list rid.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="listRid">The list rid.</param>
        /// <param name="attributeName">Name of the attribute.</param>
        /// <param name="context">The context.</param>
        /// <returns>Returns the element identifier</returns>
        private IdedValueItemReferenceIdentifier CreateElementRid(IWorkspace workspace,
                                                                  IdedNonValueItemReferenceIdentifier listRid,
                                                                  AttributeNameEnum attributeName,
                                                                  CallHandleContext context)
        {
            // The list's key elements are copied into a new list so the list rid's key stays
            // unchanged, and a ListElementAccess element with index 0 is appended.
            var keyElements = new List<ReferenceIdentifierElement>(listRid.AttributeAccessKey.KeyElements);
            keyElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.ListElementAccess, 0));

            // First always uses record index 0. Last uses the workspace count minus one, so a
            // count of 4 gives index 3.
            if (attributeName == AttributeNameEnum.First)
            {
                keyElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.RecordDefinition, 0));
            }
            else
            {
                var cntView = ((IDataSource) (ICommitWorkspace) workspace).GetListCount(listRid, _workspaceDirector.View.SystemId, context);

                keyElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.RecordDefinition, cntView - 1));
            }

            // Reads the list's Wrapper attribute from the EDD service and converts its value to a
            // uint item id; First throws if no result carries the Wrapper name.
            var attributesSpecifier = new List<AttributeSpecifier> { new AttributeSpecifier(AttributeNameEnum.Wrapper) };
            EddAttributesSpecifier wrapperAttributesSpecifier = new EddAttributesSpecifier(listRid, attributesSpecifier, context);
            var wrapperResults = _eddService.GetAttributes(wrapperAttributesSpecifier).ToList();
            var wrapperItemId = Convert.ToUInt32(wrapperResults.First(result => result.AttributeName == AttributeNameEnum.Wrapper).Value);

            // The wrapper item is looked up by that id, and the final element of its key is
            // appended. The key then reads as the list key, element access, record index, and the
            // wrapper's last element.
            ReferenceIdentifierElement lastReferenceIndentifierElement = _eddService.GetItemById(listRid, wrapperItemId, context).EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.Last();
            keyElements.Add(lastReferenceIndentifierElement);

            var assembledKey = new CompoundKey(keyElements);

            // The element rid is derived from the list rid, typed by the appended element's item
            // type, and carries the assembled key.
            return new ReferenceIdentifierBuilder().CreateValueAppendedReferenceIdentifier(listRid, lastReferenceIndentifierElement.ItemType, assembledKey);
        }
    #endregion
    }
}
