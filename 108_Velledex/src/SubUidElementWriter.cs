/*
 * Writes a WriteAsOne element for a reference into a parent XML element in three ways.
 * WriteElement adds a review node id when the sub-UID rules treat WriteAsOne as a sub-UID, and
 * otherwise writes the reference's WriteAsOneItems children. UpdateUiElement always writes the
 * children and returns the element. UpdateElementReference writes validity first and stops before
 * inserting anything if validity is disabled. Each path that completes ends by adding a bookmark
 * element through SetStatus.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Framework.Common;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

public class SubUidElementWriter : ReferenceWriterBase, IElementWriter, IUiElementUpdater, IElementRefUpdater
{
    private readonly ISubUidRules subUidRules;
    private readonly IXmlReferenceWriter referenceWriter;
    private readonly IUidAttributeWriter attributeWriter;
    /// <summary>
    /// One dictionary instance, created empty, is handed to every attribute and child-item call
    /// this writer makes; the shown code adds no entries to it.
    /// </summary>
    private readonly IDictionary<AttributeNameEnum, string> attributes = new Dictionary<AttributeNameEnum, string>();

    public SubUidElementWriter(
        IDdElementWriterFactory writerFactory,
        IStatusXmlFactory statusReporter,
        ISubUidRules subUidRules,
        IReferenceStore uidContext,
        IXmlReferenceWriter referenceWriter,
        IProviderLookup providerLookup,
        IValidityRule validityRule,
        IDdItemTypeFilter childTypeChecker,
        IReferenceValidator referenceValidator,
        ILogger logger,
        IUidAttributeWriter attributeWriter)
        : base(writerFactory, statusReporter, uidContext, providerLookup, validityRule, childTypeChecker, referenceValidator,
            logger)
    {
        this.subUidRules = subUidRules;
        this.referenceWriter = referenceWriter;
        this.attributeWriter = attributeWriter;
    }

    public void WriteElement(XElement variableMetadataNode, XElement insertNode,
        Reference referenceToItem, NodeContext resolutionContext,
        ref AttributeReadInfo readInfo)
    {
        XElement writeAsOneNode = new XElement("WriteAsOne");

        // In this branch the element is attached after its content is written; in the else branch
        // it is attached first and the children are written into it afterwards.
        if (subUidRules.IsSubUid(UidType.WriteAsOne))
        {
            AddReviewNodeId(referenceToItem, resolutionContext, attributes, false, ref writeAsOneNode, ref readInfo);
            insertNode.Add(writeAsOneNode);
        }
        else
        {
            // Children are read through the WriteAsOneItems keyword. Whether the metadata node already
            // references this item is passed in as the discreteSubIndex flag.
            bool isUidRequestFactory = resolutionContext.UidNode is UidRequestNode;
            insertNode.Add(writeAsOneNode);
            WriteChildItems(referenceToItem, resolutionContext, attributes, AttributeKeyword.WriteAsOneItems,
                referenceWriter.HasReference(variableMetadataNode, referenceToItem),
                isUidRequestFactory, ref writeAsOneNode, ref readInfo);
        }
        // By this point the element is already in insertNode on both branches, so the bookmark is
        // added to the inserted element.
        SetStatus(referenceToItem, ref writeAsOneNode);
    }

    public XElement UpdateUiElement(XElement variableMetadataNode, XElement insertNode,
        Reference referenceToItem, NodeContext resolutionContext,
        ref AttributeReadInfo readInfo)
    {
        // Unlike WriteElement, this path skips the sub-UID rule check and always writes children,
        // returning the element so the caller can work with it further.
        XElement writeAsOneNode = new XElement("WriteAsOne");
        insertNode.Add(writeAsOneNode);
        bool isUidRequestFactory = resolutionContext.UidNode is UidRequestNode;
        WriteChildItems(referenceToItem, resolutionContext, attributes, AttributeKeyword.WriteAsOneItems,
            referenceWriter.HasReference(variableMetadataNode, referenceToItem),
            isUidRequestFactory, ref writeAsOneNode, ref readInfo);
        SetStatus(referenceToItem, ref writeAsOneNode);
        return writeAsOneNode;
    }

    public void UpdateElementReference(IUidSourceNode sourceNode, XElement insertNode,
        Reference referenceToItem, NodeContext resolutionContext,
        ref AttributeReadInfo readInfo)
    {
        XElement writeAsOneNode = new XElement("WriteAsOne");
        var validityAttributes = new Dictionary<AttributeNameEnum, string>
        {
            { AttributeNameEnum.Validity, "Validity" }
        };

        // Only the Validity attribute is written at first, so IsValidityEnabled can read it from
        // the element before the remaining attributes are added.
        AddAttributeElements(validityAttributes, resolutionContext, referenceToItem, ref writeAsOneNode, ref readInfo);

        // When validity is disabled the method returns before insertNode.Add, so nothing at all is
        // written for this reference and no bookmark is added.
        if (!IsValidityEnabled(writeAsOneNode, referenceToItem.DdItem))
        {
            return;
        }

        AddAttributeElements(attributes, resolutionContext, referenceToItem, ref writeAsOneNode, ref readInfo);
        // The cast throws InvalidCastException if the source node does not implement INode.
        writeAsOneNode.SetAttributeValue("NodeId", ((INode)sourceNode).NodeId.ToString());
        SetStatus(referenceToItem, ref writeAsOneNode);
        // The element is attached to insertNode only once its attributes, NodeId and bookmark are
        // all in place.
        insertNode.Add(writeAsOneNode);
    }

    private void SetStatus(Reference referenceToItem,
        ref XElement writeAsOneNode)
    {
        // The bookmark records this writer's own runtime type, the DD item's type and the
        // reference identifier.
        attributeWriter.AddBookmarkElement(writeAsOneNode, GetType(), referenceToItem.DdItem.GetType(),
                                    referenceToItem.Identifier);
    }
}
