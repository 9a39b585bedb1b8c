/*
 * Builds an "Axis" XML element that holds the NodeId of the node a reference points to, and
 * appends it to the container. The reference is first stored against the current node under its
 * access key, because the lookup that follows resolves the NodeId through that key. A
 * StatusException from any step is written into the container as an "ElementStatus" entry in place
 * of the Axis element.
 */
using System.Xml.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

public class AxisReferenceWriter : IElementUpdater
{
    private readonly IReferenceStore _uidContext;
    private readonly IStatusXmlFactory _statusXmlFactory;

    public AxisReferenceWriter(IReferenceStore uidContext, IStatusXmlFactory statusXmlFactory)
    {
        _uidContext = uidContext;
        _statusXmlFactory = statusXmlFactory;
    }

    public void UpdateElement(XElement parentItem, XElement container, Reference reference, NodeContext nodeContext, ref AttributeReadInfo attributeReadInfo)
    {
        XElement xItem;
        string axisName;
        AttributeAccessEntry accessEntry;
        NodeId referenceNodeId;

        xItem = new XElement("Axis");

        try
        {
            axisName = ((IFilterableDdAttributeAccessIdentifier)reference.Identifier).GetAttributeAccessKeyWithoutIndexAsString();

            accessEntry = new AttributeAccessEntry(reference, ((IConfigurationNode)nodeContext.UidNode).WorkspaceHandle, axisName);
            // Registering the entry first lets GetReference on the next step resolve axisName to a
            // target node.
            _uidContext.AddReference((INode)nodeContext.UidNode, accessEntry);

            referenceNodeId = ((INode)nodeContext.UidNode).GetReference(axisName, nodeContext.CallContext).Target.NodeId;

            xItem.Add(new XAttribute("NodeId", referenceNodeId));

            // This is the last step in the try, so a StatusException leaves the container without
            // an Axis element and with only the status entry.
            container.Add(xItem);
        }
        catch (StatusException exception)
        {
            _statusXmlFactory.AddStatus(container, "ElementStatus", exception.Status);
        }
    }
}
