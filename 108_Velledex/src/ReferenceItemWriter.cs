/*
 * Writes an "Action" XML element for a reference, or leaves it out when the item counts as
 * invalid. Inside a Menu or Table, a Visibility of false first marks the item invalid with a
 * temporary Validity child. When invalid items are not to be kept, the Validity attribute is read
 * as well. Each attempted attribute read is logged in attributeReadInfo. For an item that is kept,
 * the reference is registered under its access key and resolved to a node in the address space.
 * That node's NodeId and a bookmark are then added to the Action element. UpdateElementReference
 * sends its element through the same path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

public class ReferenceItemWriter : IElementWriter, IElementRefUpdater
{
    private readonly IReferenceStore _uidContext;
    private readonly IAddressSpace _addressSpace;
    private readonly IValidityRule _validityRule;
    private readonly IActionTypeReader _actionTypeReader;
    private readonly IStatusXmlFactory _statusXmlFactory;
    private readonly IUidAttributeWriter _uidAttributeWriter;
    private readonly ILogger _logger;

    public ReferenceItemWriter(IReferenceStore uidContext, IAddressSpace addressSpace, IValidityRule validityRule, IActionTypeReader actionTypeReader, IStatusXmlFactory statusXmlFactory, ILogger logger, IUidAttributeWriter uidAttributeWriter)
    {
        _uidContext = uidContext;
        _addressSpace = addressSpace;
        _validityRule = validityRule;
        _actionTypeReader = actionTypeReader;
        _statusXmlFactory = statusXmlFactory;
        _logger = logger;
        _uidAttributeWriter = uidAttributeWriter;
    }

    public void WriteElement(XElement parentItem, XElement container, Reference reference, NodeContext nodeContext, ref AttributeReadInfo attributeReadInfo)
    {
        GetAttributesResult getValidityResult;
        AttributeResult validityResult;
        bool shouldAdd;
        XElement xAction;

        try
        {
            shouldAdd = true;
            xAction = new XElement("Action");

            // Runs before the validity read so a hidden item in a Menu or Table is handled first:
            // it counts as invalid, and its temporary Validity child is removed again.
            ApplyVisibilityToValidity(parentItem, reference, nodeContext, attributeReadInfo, xAction);
            // The Validity child exists only when the item was found hidden in a Menu or Table.
            // Inclusion then depends only on whether invalid items are kept, and the marker is
            // removed so it never reaches the output.
            if (xAction.Element("Validity") != null)
            {
                shouldAdd = _validityRule.ShouldAddInvalidItems(reference.DdItem);
                xAction.Element("Validity").Remove();
            }

            // When invalid items are kept, nothing is read here and shouldAdd keeps its earlier
            // value. For a hidden item with ShouldAddInvalidItems false, shouldAdd is already
            // false, and this read cannot set it back to true.
            if (_validityRule.ShouldAddInvalidItems(reference.DdItem) == false)
            {
                getValidityResult = ConfigurationSynchronousWrapper.GetAttributes(((IConfigurationNode)nodeContext.UidNode).ConfigurationManager, reference, ((IConfigurationNode)nodeContext.UidNode).WorkspaceHandle, new List<AttributeSpecifier>() { new AttributeSpecifier(AttributeNameEnum.Validity) }, nodeContext.CallContext);
                if (getValidityResult.Status.IsSuccessful == true)
                {
                    // Single expects exactly one result, matching the one attribute requested.
                    validityResult = getValidityResult.AttributeResults.Single();
                    if (validityResult.Status.IsSuccessful == true)
                    {
                        try
                        {
                            // A value that is not a bool throws here and is only logged, so
                            // shouldAdd stays as it was and a visible item is still added.
                            if ((bool)validityResult.Value == false)
                            {
                                shouldAdd = false;
                            }
                        }
                        catch (Exception exception)
                        {
                            LogEntry logEntry = new LogEntry("Unhandled exception parsing validity.", new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
                            logEntry.ExtendedProperties.Add("Exception", exception);
                            _logger.Log(logEntry);
                        }
                    }
                }

                // The Validity entry is recorded whenever the read was attempted, whether or not
                // it succeeded.
                attributeReadInfo.Add(new AttributeFailure(AttributeNameEnum.Validity, reference.Identifier));
            }

            if (shouldAdd == true)
            {
                string actionName = ((IFilterableDdAttributeAccessIdentifier)reference.Identifier).GetAttributeAccessKeyWithoutIndexAsString();
                // The action type is read from the container element, not from the reference.
                AccessKeyItem actionItem = new AccessKeyItem(actionName, reference, _actionTypeReader.ReadActionType(container));
                // The reference must be registered before GetReference below can resolve
                // actionName.
                _uidContext.AddReference((INode)nodeContext.UidNode, actionItem);

                var actionReference = ((INode)nodeContext.UidNode).GetReference(actionName, nodeContext.CallContext);
                // The NodeId written out is taken from the node fetched from the address space by
                // the reference target's id.
                ConfigurationNode4 referenceNode = (ConfigurationNode4)_addressSpace.GetNode(actionReference.Target.NodeId);

                xAction.Add(new XAttribute("NodeId", ((INode)referenceNode).NodeId));

                // The bookmark is added after NodeId and before the element is appended to the
                // container.
                AddUidAttributes(reference, ref xAction);

                container.Add(xAction);
            }
        }
        catch (StatusException exception)
        {
            // A StatusException from any step leaves only the status in the container and no
            // Action element.
            _statusXmlFactory.AddStatus(container, "ElementStatus", exception.Status);
        }
    }

    // A Visibility of false within a Menu or Table means the Validity needs to be treated as false.
    private void ApplyVisibilityToValidity(XElement parentItem, Reference reference, NodeContext nodeContext, AttributeReadInfo attributeReadInfo, XElement xAction)
    {
        GetAttributesResult getVisibility;
        AttributeResult visibility;
        XElement validityElement;

        // Other parents skip the Visibility read, and no Visibility entry is recorded for them.
        if ((parentItem.Name == "Menu") ||
            (parentItem.Name == "Table"))
        {
            getVisibility = ConfigurationSynchronousWrapper.GetAttributes(((IConfigurationNode)nodeContext.UidNode).ConfigurationManager, reference, ((IConfigurationNode)nodeContext.UidNode).WorkspaceHandle, new List<AttributeSpecifier>() { new AttributeSpecifier(AttributeNameEnum.Visibility) }, nodeContext.CallContext);
            if (getVisibility.Status.IsSuccessful == true)
            {
                visibility = getVisibility.AttributeResults.Single();
                if ((visibility.Status.IsSuccessful == true) && ((bool)visibility.Value == false))
                {
                    validityElement = xAction.Element("Validity");

                    // Reusing an existing Validity child avoids adding a second one.
                    if (validityElement == null)
                    {
                        validityElement = new XElement("Validity");
                        xAction.Add(validityElement);
                    }

                    // WriteElement only checks that this child is present, so the "false" text
                    // marks the intent and is not parsed.
                    validityElement.Value = "false";

                    LogEntry logEntry = new LogEntry("Resetting Validity to false due to Visibility being false within a Menu or Table.", new List<string>() { "General", "Information Model" }, null, TraceEventType.Information);
                    _logger.Log(logEntry);
                }
            }

            // Recorded for every Menu or Table parent, whatever the outcome of the read.
            attributeReadInfo.Add(new AttributeFailure(AttributeNameEnum.Visibility, reference.Identifier));
        }
    }

    public void UpdateElementReference(IUidSourceNode sourceNode, XElement element, Reference reference, NodeContext nodeContext, ref AttributeReadInfo attributeReadInfo)
    {
        // Passing element as both parent and container means the visibility rule applies when the
        // element itself is a Menu or Table, and the Action is appended inside it.
        WriteElement(element, element, reference, nodeContext, ref attributeReadInfo);
    }

    private void AddUidAttributes(Reference reference, ref XElement xItem)
    {
        // The bookmark is keyed by this writer's type, the runtime type of the DdItem and the
        // reference identifier.
        _uidAttributeWriter.AddBookmarkElement(xItem, GetType(), reference.DdItem.GetType(), reference.Identifier);
    }
}
