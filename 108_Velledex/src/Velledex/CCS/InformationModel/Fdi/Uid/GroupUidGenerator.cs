/*
 * Builds the "Group" XML element for a group reference in a UID definition, with the same three
 * entry points as GridUidGenerator: first-time writing, UI update and element-reference update.
 * Child items come from the base class WriteChildItems, which this class extends with six action
 * keyword lists. The flag returned by TryGetReference is passed on to those calls as grpReview.
 * WriteElement and UpdateElementReference gate on the Validity attribute written first and attach
 * nothing for a disabled group, and each completed path ends with the bookmark element from the
 * UID attribute writer.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Uid
{
  public class GroupUidGenerator :
    ReferenceWriterBase, IElementWriter, IUiElementUpdater, IElementRefUpdater

  {
    #region Private Fields

    private readonly ISubUidRules _subUidRules;
    private readonly IXmlReferenceWriter _xmlReferenceWriter;
    private readonly IKeywordApplier _keywordApplier;
    private readonly IUidAttributeWriter _uidAttributeWriter;
    /// <summary>
    /// Label, help and visibility element names, used by every entry point: through AddReviewNodeId
    /// on the sub-UID path and through WriteChildItems on the full path.
    /// </summary>
    private readonly IDictionary<AttributeNameEnum, string> _groupAttributeMapping = new Dictionary<AttributeNameEnum, string>();

    #endregion Private Fields

    #region Constructor

    public GroupUidGenerator(IDdElementWriterFactory ddElementWriterFactory, IStatusXmlFactory statusXmlFactory, ISubUidRules subUidRules, IReferenceStore uidContext, IXmlReferenceWriter xmlReferenceWriter, IProviderLookup providerLookup, IValidityRule validityRule, IDdItemTypeFilter ddItemTypeFilter, IReferenceValidator referenceValidator, IKeywordApplier keywordApplier,
      ILogger logger, IUidAttributeWriter uidAttributeWriter)
      : base(ddElementWriterFactory, statusXmlFactory, uidContext, providerLookup, validityRule, ddItemTypeFilter, referenceValidator, logger)
    {
      _subUidRules = subUidRules;
      _xmlReferenceWriter = xmlReferenceWriter;
      _keywordApplier = keywordApplier;
      _uidAttributeWriter = uidAttributeWriter;

      _groupAttributeMapping.Add(AttributeNameEnum.Label, "Label");
      _groupAttributeMapping.Add(AttributeNameEnum.Help, "Help");
      _groupAttributeMapping.Add(AttributeNameEnum.Visibility, "Visibility");
    }

    #endregion Constructor

    #region Public Methods

    public void WriteElement(XElement nodeTypeTerminalNode, XElement uidDefinitionBuilder, Reference reference, NodeContext nodeContext, ref AttributeReadInfo readInfo)
    {
      var groupNodeTypeDefinitionElement = new XElement("Group");
      // TryGetReference receives the element by ref and runs before Validity, so anything it
      // writes comes first. Its result is kept as grpReview and passed on as the isReview
      // argument.
      bool grpReview = _xmlReferenceWriter.TryGetReference(nodeTypeTerminalNode, reference, ref groupNodeTypeDefinitionElement);
      AddAttributeElements(new Dictionary<AttributeNameEnum, string> { { AttributeNameEnum.Validity, "Validity" } }, nodeContext, reference, ref groupNodeTypeDefinitionElement, ref readInfo);
      ProcessElement(nodeTypeTerminalNode, _groupAttributeMapping, reference, nodeContext, readInfo, groupNodeTypeDefinitionElement);

      // A disabled group returns before being attached to uidDefinitionBuilder, so it adds nothing
      // to the output.
      if (!IsValidityEnabled(groupNodeTypeDefinitionElement, reference.DdItem))
      {
        return;
      }

      // As a Method sub-UID the group gets only its review and node id details and no item
      // children.
      if (_subUidRules.IsSubUid(UidType.Group))
      {
        AddReviewNodeId(reference, nodeContext, _groupAttributeMapping, grpReview, ref groupNodeTypeDefinitionElement, ref readInfo);
        uidDefinitionBuilder.Add(groupNodeTypeDefinitionElement);
      }
      else
      {
        // Records whether the UID node is a UidRequestNode; WriteChildItems receives this as
        // isUIDRequest.
        bool isUidRequest = nodeContext.UidNode is UidRequestNode;
        // The element is attached before its children are written. Because it has no parent yet,
        // Add keeps this same object, so children written afterwards show up in the builder.
        uidDefinitionBuilder.Add(groupNodeTypeDefinitionElement);
        WriteChildItems(reference, nodeContext, _groupAttributeMapping,
        AttributeKeyword.Items, grpReview, isUidRequest, ref groupNodeTypeDefinitionElement, ref readInfo);
      }

      // Shared by both branches, so the bookmark follows the items and action lists, or the node
      // id details on the sub-UID path.
      AddModificationAllowedElement(reference, ref groupNodeTypeDefinitionElement);
    }

    /// <summary>
    /// Skips both the validity check and the sub-UID branch, so items are always written.
    /// </summary>
    public XElement UpdateUiElement(XElement nodeTypeTerminalNode, XElement uidDefinitionBuilder, Reference reference, NodeContext nodeContext, ref AttributeReadInfo readInfo)
    {
      var groupNodeTypeDefinitionElement = new XElement("Group");
      uidDefinitionBuilder.Add(groupNodeTypeDefinitionElement);
      // Here the element is attached before TryGetReference runs, and ProcessElement isn't called
      // at all.
      bool grpReview = _xmlReferenceWriter.TryGetReference(nodeTypeTerminalNode, reference, ref groupNodeTypeDefinitionElement);
      bool isUidRequest = nodeContext.UidNode is UidRequestNode;
      AddAttributeElements(new Dictionary<AttributeNameEnum, string> { { AttributeNameEnum.Validity, "Validity" } }, nodeContext, reference, ref groupNodeTypeDefinitionElement, ref readInfo);
      WriteChildItems(reference, nodeContext, _groupAttributeMapping,
      AttributeKeyword.Items, grpReview, isUidRequest, ref groupNodeTypeDefinitionElement, ref readInfo);
      AddModificationAllowedElement(reference, ref groupNodeTypeDefinitionElement);
      return groupNodeTypeDefinitionElement;
    }

    public void UpdateElementReference(IUidSourceNode uidSourceNode, XElement uidDefinitionBuilder, Reference reference, NodeContext nodeContext, ref AttributeReadInfo readInfo)
    {
      var groupNodeTypeDefinitionElement = new XElement("Group");

      // A Review element set to false becomes the first child, ahead of Validity, in place of the
      // TryGetReference result the other entry points use.
      groupNodeTypeDefinitionElement.Add(new XElement("Review", false));

      AddAttributeElements(new Dictionary<AttributeNameEnum, string> { { AttributeNameEnum.Validity, "Validity" } }, nodeContext, reference, ref groupNodeTypeDefinitionElement, ref readInfo);

      if (!IsValidityEnabled(groupNodeTypeDefinitionElement, reference.DdItem))
      {
        return;
      }

      // Only the mapped attributes, a NodeId from the source node and the bookmark are written
      // here; no items or action lists are added. The cast throws InvalidCastException if the
      // source node isn't an INode.
      AddAttributeElements(_groupAttributeMapping, nodeContext, reference, ref groupNodeTypeDefinitionElement, ref readInfo);
      groupNodeTypeDefinitionElement.SetAttributeValue("NodeId", ((INode)uidSourceNode).NodeId.ToString());
      AddModificationAllowedElement(reference, ref groupNodeTypeDefinitionElement);
      // The element is attached only at the end, so an early return on disabled validity leaves
      // the builder untouched.
      uidDefinitionBuilder.Add(groupNodeTypeDefinitionElement);
    }

    /// <summary>
    /// Adds the six edit, read and write action lists after the items. Each one is written onto the
    /// group element itself.
    /// </summary>
    protected override void WriteChildItems(Reference reference, NodeContext nodeContext, IDictionary<AttributeNameEnum, string> attributeMapping, AttributeKeyword attributeToGenerate, bool isReview, bool isUIDRequest, ref XElement groupNodeElement, ref AttributeReadInfo readInfo)
    {
      base.WriteChildItems(reference, nodeContext, attributeMapping, attributeToGenerate, isReview, isUIDRequest, ref groupNodeElement, ref readInfo);
      // The base call must run first for the action lists to follow the items. The six calls go
      // edit, then read, then write, with each pre list before its post list, and all of them
      // share readInfo.
      _keywordApplier.ApplyKeyword(groupNodeElement, groupNodeElement, reference, nodeContext, AttributeKeyword.PreEditActions, ref readInfo);
      _keywordApplier.ApplyKeyword(groupNodeElement, groupNodeElement, reference, nodeContext, AttributeKeyword.PostEditActions, ref readInfo);
      _keywordApplier.ApplyKeyword(groupNodeElement, groupNodeElement, reference, nodeContext, AttributeKeyword.PreReadActions, ref readInfo);
      _keywordApplier.ApplyKeyword(groupNodeElement, groupNodeElement, reference, nodeContext, AttributeKeyword.PostReadActions, ref readInfo);
      _keywordApplier.ApplyKeyword(groupNodeElement, groupNodeElement, reference, nodeContext, AttributeKeyword.PreWriteActions, ref readInfo);
      _keywordApplier.ApplyKeyword(groupNodeElement, groupNodeElement, reference, nodeContext, AttributeKeyword.PostWriteActions, ref readInfo);
    }

    private void AddModificationAllowedElement(Reference reference, ref XElement gridNodeTypeDefinitionElement)
    {
      // Same bookmark call as the grid generator: it passes this generator's runtime type, the
      // item's type and the reference identifier.
      _uidAttributeWriter.AddBookmarkElement(gridNodeTypeDefinitionElement, GetType(), reference.DdItem.GetType(), reference.Identifier);
    }

    #endregion Public Methods
  }
}
